using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Starts a scene and carries out the typed commands of DESIGN.md; the tests drive it with the same calls.
	/// </summary>
	public static class GamePlayer
	{
		/// <summary>Resets the engine, registers the scene builders and the prefabs that Resources serves, loads the scene.</summary>
		public static void Start(string scene)
		{
			Engine.Reset();
			Fill.Reset();
			Engine.SceneLoader = Scenes.Build;
			Scenes.RegisterResources();
			// A direct start loads the save as the menu would on the way there (the Menu loads it itself),
			// and plays the level that Game picks for a fresh start.
			if (scene != "Menu")
			{
				if (GameStateBase.levels.Count == 0)
					GameStateBase.Init();
				if (GameStateBase.currentLevel < 0)
					GameStateBase.currentLevel = 0;
			}
			Engine.LoadScene(scene, false);
			Engine.Step();
		}

		/// <summary>Runs one typed command; each runs at least one frame.</summary>
		public static void Command(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0].ToLowerInvariant())
			{
				case "tap":
					Tap(rest);
					break;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
					break;
				case "touch":
				case "release":
					float[] xy = rest.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
					Input.SetMouseButton(words[0] == "touch", new Vector3(xy[0], xy[1], 0f));
					break;
				case "type":
					string[] nameText = rest.Split(new[] { ' ' }, 2);
					Type(nameText[0], nameText.Length > 1 ? nameText[1] : "");
					break;
				case "click":
					GUI.Click(rest);
					break;
				case "wait":
					// Frames take no real time: each waits for the server's answers to requests made so far.
					int frames = Math.Max(1, (int)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / Engine.FrameTime - 1e-3));
					for (int i = 0; i < frames; i++)
					{
						WWW.WaitAll(10000);
						Engine.Step();
					}
					return;
				case "show":
					Console.Write(Show(rest));
					break;
				case "pause":
				case "resume":
					Engine.SendApplicationPause(words[0] == "pause");
					break;
				default:
					throw new ArgumentException("unknown command: " + words[0]);
			}
			Engine.Step();
		}

		/// <summary>The scene object with that name or path ("a/b" matches the end of its path); active ones first.</summary>
		public static GameObject Find(string nameOrPath)
		{
			return FindAll(nameOrPath).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();
		}

		public static IEnumerable<GameObject> FindAll(string nameOrPath)
		{
			return Engine.AllObjects.Where(o => o != null && ("/" + PathOf(o)).EndsWith("/" + nameOrPath, StringComparison.Ordinal));
		}

		public static string PathOf(GameObject o)
		{
			return o.transform.parent == null ? o.name : PathOf(o.transform.parent.gameObject) + "/" + o.name;
		}

		/// <summary>
		/// Taps the active control whose object has that name or path as a finger would: a touch and a release at its
		/// screen point, which the scene's UIManager takes. A control off screen or behind another is not reached.
		/// </summary>
		public static void Tap(string nameOrPath)
		{
			string why = "no active control named " + nameOrPath;
			foreach (GameObject o in FindAll(nameOrPath).Where(o => o.activeInHierarchy))
			{
				AutoSpriteControlBase control = o.GetComponent<AutoSpriteControlBase>();
				Vector3? point = control != null ? UIManager.ScreenPoint(control) : null;
				if (point == null)
				{
					if (control != null)
						why = nameOrPath + " has no size on the screen";
					continue;
				}
				bool onScreen = new Rect(0f, 0f, Screen.width, Screen.height).Contains(point.Value);
				AutoSpriteControlBase front = onScreen ? UIManager.ControlAt(point.Value) : null;
				if (front == control)
				{
					Input.SetMouseButton(true, point.Value);
					Engine.Step();
					Input.SetMouseButton(false, point.Value);
					return;
				}
				why = string.Format(CultureInfo.InvariantCulture, "{0} at ({1:0}, {2:0}) is {3}", nameOrPath, point.Value.x, point.Value.y,
					!onScreen ? "off screen" : front != null ? "behind " + PathOf(front.gameObject) : "hidden or out of its list's view");
			}
			throw new ArgumentException(why);
		}

		/// <summary>Text into a UITextField of that name, else into an OnGUI text field.</summary>
		public static void Type(string name, string text)
		{
			GameObject o = FindAll(name).FirstOrDefault(f => f.activeInHierarchy && f.GetComponent<UITextField>() != null);
			if (o != null)
				o.GetComponent<UITextField>().SimulateTyping(text);
			else
				GUI.Type(name, text);
		}

		/// <summary>That object's subtree: name, active, text, value, position; the OnGUI screen when no name is given.</summary>
		public static string Show(string nameOrPath)
		{
			StringBuilder sb = new StringBuilder();
			if (nameOrPath.Length == 0)
			{
				foreach (string text in GUI.FrameText)
					sb.AppendLine(text);
				return sb.ToString();
			}
			GameObject o = Find(nameOrPath);
			if (o == null)
				return "no object named " + nameOrPath + "\n";
			Describe(o.transform, 0, sb);
			return sb.ToString();
		}

		private static void Describe(Transform t, int depth, StringBuilder sb)
		{
			sb.Append(new string(' ', depth * 2)).Append(t.name);
			if (!t.gameObject.activeSelf)
				sb.Append(" (inactive)");
			foreach (MonoBehaviour b in t.GetComponents<MonoBehaviour>())
			{
				object text = Member(b, "Text") ?? Member(b, "text");
				if (text is string s)
					sb.Append(" text=\"").Append(s.Replace("\n", "\\n")).Append('"');
				if (Member(b, "Value") is float v)
					sb.Append(" value=").Append(v.ToString("0.###", CultureInfo.InvariantCulture));
			}
			Vector3 p = t.position;
			sb.AppendFormat(CultureInfo.InvariantCulture, " pos=({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z).AppendLine();
			for (int i = 0; i < t.childCount; i++)
				Describe(t.GetChild(i), depth + 1, sb);
		}

		private static object Member(object o, string name)
		{
			PropertyInfo p = o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (p != null && p.GetIndexParameters().Length == 0)
				return p.GetValue(o);
			FieldInfo f = o.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
			return f != null ? f.GetValue(o) : null;
		}
	}
}
