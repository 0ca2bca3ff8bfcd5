// Stand-in for UnityEngine.Application: level loading handed to Engine (at the end of the frame, as in
// Unity), OpenURL and Quit printed as one line each, the persistent data folder, and device facts.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		Czech = 7,
		Dutch = 9,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Polish = 27,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Unknown = 42
	}

	public static class Application
	{
		public static string loadedLevelName
		{
			get { return Engine.loadedLevelName; }
		}

		/// <summary>Loads the level at the end of this frame; everything not kept by DontDestroyOnLoad goes.</summary>
		public static void LoadLevel(string name)
		{
			Engine.QueueLoad(name, false, null);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.QueueLoad(name, true, null);
		}

		/// <summary>Progress rises over a few frames, then the level loads and isDone turns true.</summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			Engine.QueueLoad(name, false, operation);
			return operation;
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			Engine.QuitRequested = true;
		}

		/// <summary>The UNITY_PERSISTENT_DATA_PATH environment variable, else ./persistent; created.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "persistent" : path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}
	}
}
