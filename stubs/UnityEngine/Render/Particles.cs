// Stand-in for UnityEngine.ParticleEmitter (legacy particles) and ParticleSystem (Shuriken). No particles are
// drawn; the emitter counts live particles in game time and the system knows how long it plays, so emit and
// IsAlive behave as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit = true;
		public float minEmission = 50f;
		public float maxEmission = 50f;
		public float minEnergy = 3f;
		public float maxEnergy = 3f;
		public Vector3 localVelocity;
		private List<float> deaths = new List<float>();
		private float lastTime = -1f;
		private float carry;

		internal override Object InstantiateCopy()
		{
			ParticleEmitter copy = (ParticleEmitter)base.InstantiateCopy();
			copy.deaths = new List<float>(deaths);
			return copy;
		}

		/// <summary>Live particles now: each second an emitting, enabled emitter adds minEmission..maxEmission
		/// particles that live minEnergy..maxEnergy seconds.</summary>
		public int particleCount
		{
			get
			{
				float now = Time.time;
				if (lastTime >= 0f && emit && enabled && now > lastTime)
				{
					carry += (now - lastTime) * Random.Range(minEmission, maxEmission);
					int n = (int)carry;
					carry -= n;
					for (int i = 0; i < n; i++)
					{
						deaths.Add(now + Random.Range(minEnergy, maxEnergy));
					}
				}
				lastTime = now;
				deaths.RemoveAll(d => d <= now);
				return deaths.Count;
			}
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		private float playStart = -1f;
		private float lastParticleDeath = -1f;
		private bool stopped;

		/// <summary>Playing since Play(), or, with playOnAwake, since first asked (there is no awake hook here).</summary>
		public bool isPlaying
		{
			get
			{
				if (playStart < 0f && !stopped && playOnAwake)
				{
					Play();
				}
				return playStart >= 0f && (loop || Time.time < playStart + duration);
			}
		}

		public void Play()
		{
			playStart = Time.time;
			stopped = false;
		}

		/// <summary>Stops emitting; particles already out live on for startLifetime.</summary>
		public void Stop()
		{
			if (isPlaying)
			{
				lastParticleDeath = Time.time + startLifetime;
			}
			playStart = -1f;
			stopped = true;
		}

		/// <summary>True while playing or while emitted particles still live.</summary>
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying)
			{
				return true;
			}
			float end = lastParticleDeath;
			if (playStart >= 0f)
			{
				end = Mathf.Max(end, playStart + duration + startLifetime);
			}
			return Time.time < end;
		}
	}
}
