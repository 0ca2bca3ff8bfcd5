// Stand-in for the frame loop of the LeanTween and iTween plug-ins: one hidden object, made on demand
// and kept across scene loads, that advances every running tween each frame and the easing curves
// they share.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running tween. The plug-in front ends (LTDescr, iTween) fill in what it does.
/// </summary>
internal class TweenJob
{
	internal GameObject target;
	internal bool isITween;
	internal float time;
	internal float delay;
	internal float elapsed;
	internal bool ignoreTimeScale;
	internal bool started;
	internal bool done;
	internal Func<float, float> ease = Easing.Linear;
	// Runs once when the delay is over: takes the start values.
	internal Action start;
	// Gets the eased fraction, 0 at the start and exactly 1 at the end.
	internal Action<float> apply;
	internal Action complete;

	internal void Advance(float dt)
	{
		if (target == null)
		{
			done = true;
			return;
		}
		// iTween tweens live on their object in Unity, so they wait while it is inactive.
		if (isITween && !target.activeInHierarchy)
		{
			return;
		}
		elapsed += dt;
		if (elapsed < delay)
		{
			return;
		}
		if (!started)
		{
			started = true;
			if (start != null)
			{
				start();
			}
		}
		float t = time > 0f ? (elapsed - delay) / time : 1f;
		if (t >= 1f)
		{
			done = true;
			apply(1f);
			if (complete != null)
			{
				complete();
			}
		}
		else
		{
			apply(ease(t));
		}
	}
}

internal class TweenDriver : MonoBehaviour
{
	private static TweenDriver instance;
	private readonly List<TweenJob> jobs = new List<TweenJob>();
	private float lastRealTime;

	internal static TweenDriver Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("~TweenDriver");
				UnityEngine.Object.DontDestroyOnLoad(go);
				instance = go.AddComponent<TweenDriver>();
				instance.lastRealTime = Time.realtimeSinceStartup;
			}
			return instance;
		}
	}

	internal static void Add(TweenJob job)
	{
		Instance.jobs.Add(job);
	}

	/// <summary>
	/// Stops the tweens of one plug-in on an object; no completion handler runs.
	/// </summary>
	internal static void Stop(GameObject target, bool isITween)
	{
		foreach (TweenJob job in Instance.jobs)
		{
			if (job.target == target && job.isITween == isITween)
			{
				job.done = true;
			}
		}
	}

	private void Update()
	{
		float realDelta = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		// Handlers may start or stop tweens, so the loop runs over a copy.
		foreach (TweenJob job in jobs.ToArray())
		{
			if (!job.done)
			{
				try
				{
					job.Advance(job.ignoreTimeScale ? realDelta : Time.deltaTime);
				}
				catch (Exception e)
				{
					job.done = true;
					Debug.LogError(e.ToString());
				}
			}
		}
		jobs.RemoveAll(j => j.done);
	}
}

/// <summary>
/// Easing curves on a 0..1 fraction, 0 at 0 and 1 at 1.
/// </summary>
internal static class Easing
{
	private const float BACK = 1.70158f;

	internal static float Linear(float t) => t;
	internal static float InQuad(float t) => t * t;
	internal static float OutQuad(float t) => t * (2f - t);
	internal static float InSine(float t) => 1f - (float)Math.Cos(t * Math.PI / 2);
	internal static float OutSine(float t) => (float)Math.Sin(t * Math.PI / 2);
	internal static float InCirc(float t) => 1f - (float)Math.Sqrt(1f - t * t);
	internal static float OutCirc(float t) => (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
	internal static float InExpo(float t) => t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
	internal static float OutExpo(float t) => t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
	internal static float InBack(float t) => t * t * ((BACK + 1f) * t - BACK);
	internal static float OutBack(float t) => (t - 1f) * (t - 1f) * ((BACK + 1f) * (t - 1f) + BACK) + 1f;

	internal static float OutElastic(float t)
	{
		if (t <= 0f || t >= 1f)
		{
			return t <= 0f ? 0f : 1f;
		}
		const double period = 0.3;
		return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * 2 * Math.PI / period) + 1);
	}
}
