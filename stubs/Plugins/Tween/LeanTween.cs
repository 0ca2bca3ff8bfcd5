// Stand-in for the LeanTween plug-in (LeanTween, LTDescr, LeanTweenType): the calls the game makes,
// tweening for real over game time (or real time with setUseEstimatedTime) through TweenDriver.
using System;
using System.Collections;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeOutQuad,
	easeOutSine,
	easeInCirc,
	easeOutCirc,
	easeInBack,
	easeOutBack,
	easeOutElastic
}

/// <summary>
/// A running LeanTween; the setters change it and return it for chaining.
/// </summary>
public class LTDescr
{
	internal readonly TweenJob job;

	internal LTDescr(TweenJob job)
	{
		this.job = job;
	}

	public LTDescr setEase(LeanTweenType type)
	{
		job.ease = LeanTween.Curve(type);
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		job.delay = delay;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		job.complete = onComplete;
		return this;
	}

	public LTDescr setUseEstimatedTime(bool useEstimatedTime)
	{
		job.ignoreTimeScale = useEstimatedTime;
		return this;
	}

	public void cancel()
	{
		job.done = true;
	}
}

public static class LeanTween
{
	internal static Func<float, float> Curve(LeanTweenType type)
	{
		switch (type)
		{
			case LeanTweenType.easeInQuad: return Easing.InQuad;
			case LeanTweenType.easeOutQuad: return Easing.OutQuad;
			case LeanTweenType.easeOutSine: return Easing.OutSine;
			case LeanTweenType.easeInCirc: return Easing.InCirc;
			case LeanTweenType.easeOutCirc: return Easing.OutCirc;
			case LeanTweenType.easeInBack: return Easing.InBack;
			case LeanTweenType.easeOutBack: return Easing.OutBack;
			case LeanTweenType.easeOutElastic: return Easing.OutElastic;
			default: return Easing.Linear;
		}
	}

	private static LTDescr Start(GameObject go, float time, Action start, Action<float> apply)
	{
		TweenJob job = new TweenJob();
		job.target = go;
		job.time = time;
		job.start = start;
		job.apply = apply;
		TweenDriver.Add(job);
		return new LTDescr(job);
	}

	/// <summary>
	/// Stops every LeanTween on the object, without completion handlers.
	/// </summary>
	public static void cancel(GameObject go)
	{
		TweenDriver.Stop(go, false);
	}

	/// <summary>
	/// Moves to a world position. Options: "ease" (LeanTweenType), "onComplete" (method name sent to
	/// "onCompleteTarget", by default the moved object).
	/// </summary>
	public static LTDescr move(GameObject go, Vector3 to, float time, Hashtable args)
	{
		Transform t = go.transform;
		Vector3 from = Vector3.zero;
		LTDescr d = Start(go, time, () => from = t.position, e => t.position = from + (to - from) * e);
		if (args["ease"] is LeanTweenType)
		{
			d.setEase((LeanTweenType)args["ease"]);
		}
		string method = args["onComplete"] as string;
		if (method != null)
		{
			GameObject receiver = args["onCompleteTarget"] as GameObject ?? go;
			d.setOnComplete(() => receiver.SendMessage(method));
		}
		return d;
	}

	public static LTDescr moveLocalX(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		float from = 0f;
		return Start(go, time, () => from = t.localPosition.x, e =>
		{
			Vector3 p = t.localPosition;
			p.x = from + (to - from) * e;
			t.localPosition = p;
		});
	}

	public static LTDescr moveLocalY(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		float from = 0f;
		return Start(go, time, () => from = t.localPosition.y, e =>
		{
			Vector3 p = t.localPosition;
			p.y = from + (to - from) * e;
			t.localPosition = p;
		});
	}

	public static LTDescr scale(GameObject go, Vector3 to, float time)
	{
		Transform t = go.transform;
		Vector3 from = Vector3.zero;
		return Start(go, time, () => from = t.localScale, e => t.localScale = from + (to - from) * e);
	}

	/// <summary>
	/// Calls onUpdate each frame with a value going from from to to.
	/// </summary>
	public static LTDescr value(GameObject go, Action<float> onUpdate, float from, float to, float time)
	{
		return Start(go, time, null, e => onUpdate(from + (to - from) * e));
	}
}
