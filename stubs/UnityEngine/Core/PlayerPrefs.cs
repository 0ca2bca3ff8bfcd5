// Stand-in for UnityEngine.PlayerPrefs: int and string values by key, kept in
// <Application.persistentDataPath>/PlayerPrefs.json. The file is read on first use (again when the
// folder changes) and written by Save and by Engine.SendApplicationQuit.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		static Store store;
		static string storeFile;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Store Data
		{
			get
			{
				string file = FilePath;
				if (store == null || storeFile != file)
				{
					store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), options) : new Store();
					storeFile = file;
				}
				return store;
			}
		}

		static void Remove(string key)
		{
			Data.ints.Remove(key);
			Data.strings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Data.ints[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Data.strings[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Data.strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options));
		}

		/// <summary>Forgets the values read (Engine.Reset); the next use reads the file again.</summary>
		internal static void Reset()
		{
			store = null;
		}
	}
}
