// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: no sound is made; a source knows what it
// plays and for how long. Audio runs on unscaled time as in Unity (Time.realtimeSinceStartup, which is
// simulated here), so a clip plays on while the game's time scale is 0.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		private int sampleCount;
		private int sampleRate = 44100;

		public float length { get { return sampleCount / (float)sampleRate; } }

		/// <summary>A silent clip of lengthSamples samples at frequency Hz (the player makes placeholders with it).</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.sampleCount = lengthSamples;
			clip.sampleRate = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		private float currentPitch = 1f;
		private bool playing;
		private bool paused;
		private float startClock;
		private float startPosition;

		private static float Clock { get { return Time.realtimeSinceStartup; } }

		public float pitch
		{
			get { return currentPitch; }
			set
			{
				startPosition = RawTime;
				startClock = Clock;
				currentPitch = value;
			}
		}

		private float RawTime { get { return playing ? startPosition + (Clock - startClock) * currentPitch : startPosition; } }

		/// <summary>True from Play until the clip has played through (always, while looping).</summary>
		public bool isPlaying
		{
			get { return playing && clip != null && (loop || RawTime < clip.length); }
		}

		/// <summary>Starts from the beginning, or resumes after Pause.</summary>
		public void Play()
		{
			if (!paused)
			{
				startPosition = 0f;
			}
			startClock = Clock;
			playing = true;
			paused = false;
		}

		/// <summary>Starts from the beginning after delay seconds (isPlaying already while waiting).</summary>
		public void PlayDelayed(float delay)
		{
			startPosition = -delay;
			startClock = Clock;
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			startPosition = 0f;
		}

		/// <summary>Keeps the position for the next Play.</summary>
		public void Pause()
		{
			startPosition = RawTime;
			playing = false;
			paused = true;
		}
	}

	public class AudioListener : Behaviour
	{
		/// <summary>Master volume of all sound, 0..1.</summary>
		public static float volume = 1f;
	}
}
