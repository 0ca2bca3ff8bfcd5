using System;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Unity player's part: loads a scene (default Menu), then reads typed commands from standard input,
	/// one a line, until the input ends or the game quits.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.OutputEncoding = System.Text.Encoding.UTF8;
			GamePlayer.Start(args.Length > 0 ? args[0] : "Menu");
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
					continue;
				Console.WriteLine("> " + line.Trim());
				try
				{
					GamePlayer.Command(line);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
			}
			if (!Engine.QuitRequested)
				Engine.SendApplicationQuit();
			return 0;
		}
	}
}
