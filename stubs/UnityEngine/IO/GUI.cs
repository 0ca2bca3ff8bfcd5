// Stand-in for Unity 4's immediate-mode GUI (UnityEngine.GUI): the controls the OnGUI screens draw,
// with no pixels. Drawn texts are recorded so the player can print the screen, and buttons and text
// fields take typed input from the player.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Typed input for OnGUI screens:
	/// - <see cref="Click"/>(label): the next Button drawn with exactly that text returns true once.
	/// - <see cref="Type"/>(name, text): during the next frame every TextField whose name matches
	///   returns that text (several names may be pending at once). A field's name is the text of the Label drawn last before it in the same
	///   frame (as the screens put a "Email:" label above each field); names match ignoring case,
	///   spaces and a trailing ':' (so "email", "Email:" and "GameId" all match their fields).
	/// Both are dropped at the end of the next frame if nothing drew a matching control.
	/// <see cref="FrameText"/> lists what the last completed frame drew, in drawing order: a Label's
	/// text as is, a Button as "[text]", a TextField as "{text}".
	/// </summary>
	public static class GUI
	{
		static string pendingClick;
		static readonly Dictionary<string, string> pendingTexts = new Dictionary<string, string>();
		static string lastLabel;
		static List<string> drawn = new List<string>();

		public static IList<string> FrameText { get; private set; } = new List<string>();

		public static void Label(Rect position, string text)
		{
			drawn.Add(text);
			lastLabel = text;
		}

		public static bool Button(Rect position, string text)
		{
			drawn.Add("[" + text + "]");
			if (pendingClick == null || pendingClick != text)
				return false;
			pendingClick = null;
			return true;
		}

		public static string TextField(Rect position, string text)
		{
			string typed;
			if (lastLabel != null && pendingTexts.TryGetValue(Normalize(lastLabel), out typed))
				text = typed;
			drawn.Add("{" + text + "}");
			return text;
		}

		public static void Click(string label)
		{
			pendingClick = label;
		}

		public static void Type(string name, string text)
		{
			pendingTexts[Normalize(name)] = text;
		}

		static string Normalize(string name)
		{
			return name.Replace(" ", "").TrimEnd(':').ToLowerInvariant();
		}

		internal static void EndFrame()
		{
			FrameText = drawn;
			drawn = new List<string>();
			lastLabel = null;
			pendingClick = null;
			pendingTexts.Clear();
		}
	}
}
