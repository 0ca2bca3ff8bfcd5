// Stand-in for UnityEngine.Resources and UnityEngine.TextAsset: assets by path, either registered by
// the player (prefabs) or read from the Resources folder copied next to the program (text files as
// TextAsset, PNG/JPG images as Texture2D). A missing asset is null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] data = new byte[0];

		public string text
		{
			get { return Encoding.UTF8.GetString(data); }
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".html", ".htm", ".xml", ".bytes" };
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

		/// <summary>Makes asset loadable by path; a GameObject is taken out of the scene as a prefab.</summary>
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go && go.inScene)
				Engine.MakePrefab(go);
			registered[path] = asset;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (!registered.TryGetValue(path, out asset) && !loaded.TryGetValue(path, out asset))
			{
				asset = LoadFile(path);
				if (asset != null)
					loaded[path] = asset;
			}
			return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		/// <summary>The file under Resources/ with that path and any known extension (name case ignored).</summary>
		static Object LoadFile(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string folder = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(folder))
				return null;
			foreach (string file in Directory.GetFiles(folder))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
					continue;
				string extension = Path.GetExtension(file).ToLowerInvariant();
				if (Array.IndexOf(textExtensions, extension) >= 0)
				{
					TextAsset text = new TextAsset { data = File.ReadAllBytes(file) };
					text.name = name;
					return text;
				}
				if (Array.IndexOf(imageExtensions, extension) >= 0)
				{
					Texture2D texture = new Texture2D(2, 2);
					texture.LoadImage(File.ReadAllBytes(file));
					texture.name = name;
					return texture;
				}
			}
			return null;
		}

		/// <summary>Nothing to free here; returns an operation that is already done.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.progressValue = 1f;
			operation.done = true;
			return operation;
		}

		internal static void Reset()
		{
			registered.Clear();
			loaded.Clear();
		}
	}
}
