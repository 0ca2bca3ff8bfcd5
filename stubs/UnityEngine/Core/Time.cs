// Stand-in for UnityEngine.Time: simulated clocks advanced by Engine.Step (nothing sleeps).
// Game time moves by Engine.FrameTime * timeScale a frame; realtimeSinceStartup by Engine.FrameTime.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;       // game time at the start of this frame
		internal static double fixedNow;  // game time of the current fixed step
		internal static double realNow;
		internal static float frameDelta;
		internal static bool inFixedStep;
		static float fixedDelta = 0.02f;
		static float scale = 1f;
		static int frames;

		/// <summary>Game time; inside FixedUpdate the time of the fixed step, as in Unity.</summary>
		public static float time
		{
			get { return (float)(inFixedStep ? fixedNow : now); }
		}

		/// <summary>Scaled seconds of this frame; inside FixedUpdate it is fixedDeltaTime, as in Unity.</summary>
		public static float deltaTime
		{
			get { return inFixedStep ? fixedDelta : frameDelta; }
		}

		public static float fixedDeltaTime
		{
			get { return fixedDelta; }
			set { fixedDelta = value; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)realNow; }
		}

		public static int frameCount
		{
			get { return frames; }
			internal set { frames = value; }
		}

		internal static void Reset()
		{
			now = fixedNow = realNow = 0;
			frameDelta = 0f;
			inFixedStep = false;
			fixedDelta = 0.02f;
			scale = 1f;
			frames = 0;
		}
	}
}
