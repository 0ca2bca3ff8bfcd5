// Stand-in for UnityEngine.ParticleEmitter (legacy particles) and ParticleSystem (Shuriken). No particles are
// drawn; the emitter only holds its settings, and the system knows how long it plays, so IsAlive behaves as
// in Unity.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit = true;
		public float minEmission = 50f;
		public float maxEmission = 50f;
		public Vector3 localVelocity;
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		private float playStart = -1f;

		/// <summary>Playing since Play(), or, with playOnAwake, since first asked (there is no awake hook here).</summary>
		public bool isPlaying
		{
			get
			{
				if (playStart < 0f && playOnAwake)
				{
					Play();
				}
				return playStart >= 0f && (loop || Time.time < playStart + duration);
			}
		}

		public void Play()
		{
			playStart = Time.time;
		}

		/// <summary>True while playing or while emitted particles still live.</summary>
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying)
			{
				return true;
			}
			return playStart >= 0f && Time.time < playStart + duration + startLifetime;
		}
	}
}
