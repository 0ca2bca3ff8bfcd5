using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Runs a scene through the player in-process, with a fresh persistentDataPath, and records what the game prints.
	/// </summary>
	public abstract class SceneTest : IDisposable
	{
		protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		private readonly StringWriter output = new StringWriter();
		private readonly TextWriter console = Console.Out;

		protected SceneTest()
		{
			Directory.CreateDirectory(dataPath);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
			GameStateBase.currentLevel = -1;
			Time.timeScale = 1f;
			Console.SetOut(output);
		}

		/// <summary>Loads the scene as `dotnet run --project player -- scene` does.</summary>
		protected void Start(string scene)
		{
			GamePlayer.Start(scene);
		}

		/// <summary>One typed command.</summary>
		protected void Do(params string[] lines)
		{
			foreach (string line in lines)
				GamePlayer.Command(line);
		}

		/// <summary>Everything printed so far; Take clears it.</summary>
		protected string Printed => output.ToString();

		protected string Take()
		{
			string text = output.ToString();
			output.GetStringBuilder().Clear();
			return text;
		}

		protected static GameObject Find(string nameOrPath) => GamePlayer.Find(nameOrPath);

		protected static T Get<T>(string nameOrPath) where T : Component => GamePlayer.Find(nameOrPath).GetComponent<T>();

		/// <summary>Starts the player again on the same saved data, as a second run would.</summary>
		protected void Restart(string scene)
		{
			Engine.SendApplicationQuit();
			GameStateBase.currentLevel = -1;
			GameStateBase.levels.Clear();
			Start(scene);
		}

		public virtual void Dispose()
		{
			Engine.Reset();
			Console.SetOut(console);
			try
			{
				Directory.Delete(dataPath, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
