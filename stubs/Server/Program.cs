// Stands in for the game's online server and the statistics server: starts GameServer on the port
// of "serverUrl" in src/Resources/Env.txt (or --port N) and runs until Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

internal static class Program
{
	private static void Main(string[] args)
	{
		int port = args.Length == 2 && args[0] == "--port"
			? int.Parse(args[1])
			: new Uri(JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Env.txt"))).RootElement.GetProperty("serverUrl").GetString()).Port;
		using (GameServer server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "seed.json")))
		{
			server.Start();
			Console.WriteLine("Server on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.WaitOne();
		}
	}
}
