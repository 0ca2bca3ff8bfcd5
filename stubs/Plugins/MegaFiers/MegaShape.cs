// Stand-in for the MegaFiers spline shapes (MegaShape, MegaSpline, MegaKnot, MegaShapeCircle): Bezier
// splines of knots in the shape's local space, measured by sampling and walked by a length fraction
// (alpha 0..1; it wraps round a closed spline and is clamped on an open one).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A knot: its point and the handles before (invec) and after (outvec) it, all in local space.
/// </summary>
[Serializable]
public class MegaKnot
{
	public Vector3 p;
	public Vector3 invec;
	public Vector3 outvec;

	public MegaKnot()
	{
	}

	public MegaKnot(Vector3 p, Vector3 invec, Vector3 outvec)
	{
		this.p = p;
		this.invec = invec;
		this.outvec = outvec;
	}
}

[Serializable]
public class MegaSpline
{
	private const int SAMPLES = 32;

	public List<MegaKnot> knots = new List<MegaKnot>();
	public bool closed;

	// Length from the start to each sample point, SAMPLES per segment.
	[NonSerialized]
	private float[] lengths;

	/// <summary>
	/// A spline through the points: straight segments, or a smooth curve (Catmull-Rom handles).
	/// </summary>
	public static MegaSpline Through(Vector3[] points, bool closed, bool smooth)
	{
		MegaSpline spline = new MegaSpline();
		spline.closed = closed;
		int n = points.Length;
		for (int i = 0; i < n; i++)
		{
			Vector3 p = points[i];
			Vector3 prev = closed || i > 0 ? points[(i + n - 1) % n] : p;
			Vector3 next = closed || i < n - 1 ? points[(i + 1) % n] : p;
			Vector3 before = smooth ? (next - prev) * 0.5f : p - prev;
			Vector3 after = smooth ? before : next - p;
			if (smooth && !(closed || (i > 0 && i < n - 1)))
			{
				before = after = next - prev;
			}
			spline.knots.Add(new MegaKnot(p, p - before * (1f / 3f), p + after * (1f / 3f)));
		}
		return spline;
	}

	internal float Length
	{
		get
		{
			Measure();
			return lengths[lengths.Length - 1];
		}
	}

	private int Segments
	{
		get { return closed ? knots.Count : knots.Count - 1; }
	}

	private Vector3 Bezier(int segment, float t)
	{
		MegaKnot a = knots[segment];
		MegaKnot b = knots[(segment + 1) % knots.Count];
		float u = 1f - t;
		return a.p * (u * u * u) + a.outvec * (3f * u * u * t) + b.invec * (3f * u * t * t) + b.p * (t * t * t);
	}

	private void Measure()
	{
		if (lengths != null)
		{
			return;
		}
		int count = Segments * SAMPLES;
		lengths = new float[count + 1];
		Vector3 last = Bezier(0, 0f);
		for (int i = 1; i <= count; i++)
		{
			Vector3 p = Bezier((i - 1) / SAMPLES, (float)((i - 1) % SAMPLES + 1) / SAMPLES);
			lengths[i] = lengths[i - 1] + (p - last).magnitude;
			last = p;
		}
	}

	/// <summary>
	/// The point at a fraction of the length, in local space.
	/// </summary>
	internal Vector3 Interp(float alpha)
	{
		Measure();
		alpha = closed ? alpha - (float)Math.Floor(alpha) : Mathf.Clamp(alpha, 0f, 1f);
		float d = alpha * lengths[lengths.Length - 1];
		int lo = 0;
		int hi = lengths.Length - 1;
		while (hi - lo > 1)
		{
			int mid = (lo + hi) / 2;
			if (lengths[mid] <= d)
			{
				lo = mid;
			}
			else
			{
				hi = mid;
			}
		}
		float span = lengths[hi] - lengths[lo];
		float u = (lo + (span > 0f ? (d - lengths[lo]) / span : 0f)) / SAMPLES;
		int segment = Math.Min((int)u, Segments - 1);
		return Bezier(segment, u - segment);
	}

	/// <summary>
	/// The direction of travel at a fraction of the length, in local space, unit length.
	/// </summary>
	internal Vector3 Tangent(float alpha)
	{
		float step = 0.001f;
		if (!closed)
		{
			alpha = Mathf.Clamp(alpha, step, 1f - step);
		}
		return (Interp(alpha + step) - Interp(alpha - step)).normalized;
	}

	/// <summary>
	/// The same curve run backwards; a closed spline keeps its first knot as its start.
	/// </summary>
	internal MegaSpline Reversed()
	{
		MegaSpline spline = new MegaSpline();
		spline.closed = closed;
		int n = knots.Count;
		for (int i = 0; i < n; i++)
		{
			MegaKnot k = knots[closed ? (n - i) % n : n - 1 - i];
			spline.knots.Add(new MegaKnot(k.p, k.outvec, k.invec));
		}
		return spline;
	}
}

/// <summary>
/// A shape: one or more splines in this object's local space.
/// </summary>
public class MegaShape : MonoBehaviour
{
	public List<MegaSpline> splines = new List<MegaSpline>();

	/// <summary>
	/// Fills splines for shapes made from parameters (MegaShapeCircle); a plain shape is set by hand.
	/// </summary>
	public virtual void MakeShape()
	{
	}

	internal MegaSpline Spline(int curve)
	{
		if (splines.Count == 0)
		{
			MakeShape();
		}
		return splines[curve];
	}

	/// <summary>
	/// Length of the first spline, in local units.
	/// </summary>
	public float CalcLength()
	{
		return Spline(0).Length;
	}

	public void Reverse(int curve)
	{
		// A new list, so a copy of this shape that shares the old one is left as it was.
		MegaSpline reversed = Spline(curve).Reversed();
		List<MegaSpline> list = new List<MegaSpline>(splines);
		list[curve] = reversed;
		splines = list;
	}

	/// <summary>
	/// The world point at a fraction of the spline's length.
	/// </summary>
	public Vector3 InterpCurve3D(int curve, float alpha)
	{
		return transform.TransformPoint(Spline(curve).Interp(alpha));
	}

	/// <summary>
	/// The world direction of travel at a fraction of the spline's length.
	/// </summary>
	internal Vector3 Tangent3D(int curve, float alpha)
	{
		return transform.TransformDirection(Spline(curve).Tangent(alpha)).normalized;
	}
}

/// <summary>
/// A closed circle of the radius in the local XZ plane, centred on the object, starting at +X and
/// running counter-clockwise seen from above (+X towards +Z).
/// </summary>
public class MegaShapeCircle : MegaShape
{
	public float radius = 1f;

	public override void MakeShape()
	{
		// Handle length that makes a quarter-circle Bezier.
		float h = radius * 0.5522848f;
		MegaSpline spline = new MegaSpline();
		spline.closed = true;
		for (int i = 0; i < 4; i++)
		{
			float angle = i * Mathf.PI / 2f;
			Vector3 dir = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
			Vector3 tangent = new Vector3(-dir.z, 0f, dir.x);
			Vector3 p = dir * radius;
			spline.knots.Add(new MegaKnot(p, p - tangent * h, p + tangent * h));
		}
		splines = new List<MegaSpline>();
		splines.Add(spline);
	}
}
