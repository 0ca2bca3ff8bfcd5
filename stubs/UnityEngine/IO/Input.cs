// Stand-in for Unity 4's UnityEngine.Input and KeyCode: keyboard and mouse state fed by the player's
// typed input instead of a device. Only the members the game's scripts call, plus the player's feeders.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Unity's key codes (same numbers) for the keys the scripts and the player use.</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>
	/// Input as the scripts read it during a frame. The player feeds it between frames:
	/// <see cref="PressKey"/> makes GetKeyDown true for the next frame, <see cref="SetMouseButton"/>
	/// moves mouse button 0 and the pointer. The engine loop calls EndFrame after each frame, which
	/// clears the one-frame flags.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseHeld, mouseDown, mouseUp;

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseUp;
		}

		/// <summary>The key reads as pressed (GetKeyDown) during the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
		}

		/// <summary>
		/// Button 0 goes down or up at a screen point (pixels, origin bottom left). GetMouseButtonDown
		/// is true on the next frame after it goes down, GetMouseButton while it is held,
		/// GetMouseButtonUp on the next frame after it is released. mousePosition follows.
		/// </summary>
		public static void SetMouseButton(bool down, Vector3 screenPosition)
		{
			mousePosition = screenPosition;
			if (down && !mouseHeld)
				mouseDown = true;
			if (!down && mouseHeld)
				mouseUp = true;
			mouseHeld = down;
		}

		/// <summary>Called by the engine loop at the end of every frame.</summary>
		internal static void EndFrame()
		{
			keysDown.Clear();
			mouseDown = false;
			mouseUp = false;
			GUI.EndFrame();
		}
	}
}
