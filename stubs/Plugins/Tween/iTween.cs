// Stand-in for the iTween plug-in: MoveTo, ScaleTo, ValueTo, Stop and Hash with the arguments the
// game passes, tweening for real through TweenDriver and calling handlers by name (SendMessage).
using System;
using System.Collections;
using UnityEngine;

public class iTween
{
	public enum EaseType
	{
		easeInSine,
		easeOutSine,
		easeInExpo,
		easeOutExpo,
		easeOutElastic
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	/// <summary>
	/// Moves to "x"/"y"/"z" (missing axes stay), in world space unless "islocal".
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Hashtable a = Lower(args);
		Transform t = target.transform;
		bool local = a["islocal"] is bool && (bool)a["islocal"];
		Vector3 from = Vector3.zero;
		Vector3 to = Vector3.zero;
		Start(target, a, () =>
		{
			from = local ? t.localPosition : t.position;
			to = Axes(a, from);
		}, e =>
		{
			Vector3 p = from + (to - from) * e;
			if (local)
			{
				t.localPosition = p;
			}
			else
			{
				t.position = p;
			}
		});
	}

	/// <summary>
	/// Scales the local scale to "x"/"y"/"z" (missing axes stay).
	/// </summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Hashtable a = Lower(args);
		Transform t = target.transform;
		Vector3 from = Vector3.zero;
		Vector3 to = Vector3.zero;
		Start(target, a, () =>
		{
			from = t.localScale;
			to = Axes(a, from);
		}, e => t.localScale = from + (to - from) * e);
	}

	/// <summary>
	/// Sends "onupdate" with a float going from "from" to "to" to "onupdatetarget" (default target).
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Hashtable a = Lower(args);
		float from = Convert.ToSingle(a["from"]);
		float to = Convert.ToSingle(a["to"]);
		string method = a["onupdate"] as string;
		GameObject receiver = a["onupdatetarget"] as GameObject ?? target;
		Start(target, a, null, e =>
		{
			if (method != null)
			{
				receiver.SendMessage(method, from + (to - from) * e);
			}
		});
	}

	/// <summary>
	/// Stops the object's iTweens without their completion handlers.
	/// </summary>
	public static void Stop(GameObject target)
	{
		TweenDriver.Stop(target, true);
	}

	private static Hashtable Lower(Hashtable args)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			a[((string)entry.Key).ToLowerInvariant()] = entry.Value;
		}
		return a;
	}

	private static Vector3 Axes(Hashtable a, Vector3 v)
	{
		if (a.ContainsKey("x"))
		{
			v.x = Convert.ToSingle(a["x"]);
		}
		if (a.ContainsKey("y"))
		{
			v.y = Convert.ToSingle(a["y"]);
		}
		if (a.ContainsKey("z"))
		{
			v.z = Convert.ToSingle(a["z"]);
		}
		return v;
	}

	private static Func<float, float> Curve(EaseType type)
	{
		switch (type)
		{
			case EaseType.easeInSine: return Easing.InSine;
			case EaseType.easeOutSine: return Easing.OutSine;
			case EaseType.easeInExpo: return Easing.InExpo;
			case EaseType.easeOutElastic: return Easing.OutElastic;
			default: return Easing.OutExpo;
		}
	}

	/// <summary>
	/// Common arguments: "time" (default 1 s), "delay", "easetype" (default easeOutExpo),
	/// "ignoretimescale", "onstart"/"onstarttarget" and "oncomplete"/"oncompletetarget" (method
	/// names, sent to the tweened object unless a target is given).
	/// </summary>
	private static void Start(GameObject target, Hashtable a, Action start, Action<float> apply)
	{
		TweenJob job = new TweenJob();
		job.target = target;
		job.isITween = true;
		job.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
		job.delay = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		job.ease = Curve(a["easetype"] is EaseType ? (EaseType)a["easetype"] : EaseType.easeOutExpo);
		job.ignoreTimeScale = a["ignoretimescale"] is bool && (bool)a["ignoretimescale"];
		job.apply = apply;
		job.start = start;
		string onStart = a["onstart"] as string;
		if (onStart != null)
		{
			GameObject receiver = a["onstarttarget"] as GameObject ?? target;
			job.start += () => receiver.SendMessage(onStart);
		}
		string onComplete = a["oncomplete"] as string;
		if (onComplete != null)
		{
			GameObject receiver = a["oncompletetarget"] as GameObject ?? target;
			job.complete = () => receiver.SendMessage(onComplete);
		}
		TweenDriver.Add(job);
	}
}
