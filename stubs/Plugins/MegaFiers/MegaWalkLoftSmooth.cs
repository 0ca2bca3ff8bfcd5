// Stand-in for the MegaFiers walkers: MegaWalkLoftSmooth (stands its object on a loft layer at alpha
// along and crossalpha across), MegaShapeFollow (moves its object along a shape) and MegaPathFollow
// (drives its object round a shape at a speed).
using System;
using System.Collections.Generic;
using UnityEngine;

public class MegaWalkLoftSmooth : MonoBehaviour
{
	public MegaShapeLoft surfaceLoft;
	public int surfaceLayer;
	// Fraction of the path length; values past 0..1 wrap round a closed path.
	public float alpha;
	// Fraction of the section length, 0 at the section's first knot.
	public float crossalpha;
	// Extra rotation (Euler degrees) after facing along the path.
	public Vector3 rotate;
	// 0 stands on the surface normal, 1 stands upright (world up).
	public float upright;

	public Vector3 GetPos(float alpha)
	{
		return GetPos(alpha, crossalpha);
	}

	public Vector3 GetPos(float alpha, float crossalpha)
	{
		Vector3 forward;
		Vector3 up;
		return surfaceLoft.Layers[surfaceLayer].GetPos(alpha, crossalpha, out forward, out up);
	}

	/// <summary>
	/// Places the object now, whether enabled or not.
	/// </summary>
	public void ForceUpdate()
	{
		Vector3 forward;
		Vector3 up;
		transform.position = surfaceLoft.Layers[surfaceLayer].GetPos(alpha, crossalpha, out forward, out up);
		up = Vector3.Lerp(up, Vector3.up, upright);
		transform.rotation = Quaternion.LookRotation(forward, up) * Quaternion.Euler(rotate);
	}

	/// <summary>
	/// After each fixed step too, where its script moves alpha, so that physics sees its collider where
	/// alpha is: a box moved only once a frame stands still through a frame's second step.
	/// </summary>
	private void FixedUpdate()
	{
		LateUpdate();
	}

	private void LateUpdate()
	{
		if (surfaceLoft != null)
		{
			ForceUpdate();
		}
	}
}

[Serializable]
public class MegaShapeTarget
{
	public MegaShape shape;
}

/// <summary>
/// Puts its object (position only) at Alpha along its target shapes, averaged over them.
/// </summary>
public class MegaShapeFollow : MonoBehaviour
{
	public List<MegaShapeTarget> Targets = new List<MegaShapeTarget>();
	public float Alpha;

	private void LateUpdate()
	{
		Vector3 sum = Vector3.zero;
		int count = 0;
		foreach (MegaShapeTarget target in Targets)
		{
			if (target.shape != null)
			{
				sum = sum + target.shape.InterpCurve3D(0, Alpha);
				count++;
			}
		}
		if (count > 0)
		{
			transform.position = sum * (1f / count);
		}
	}
}

/// <summary>
/// Drives its object along the target's first spline at speed units a second, facing the way it goes;
/// percent (0..100) is where it is.
/// </summary>
public class MegaPathFollow : MonoBehaviour
{
	public MegaShape target;
	public float percent;
	public float speed = 5f;

	private void Update()
	{
		if (target == null)
		{
			return;
		}
		percent = Mathf.Repeat(percent + speed * Time.deltaTime / target.CalcLength() * 100f, 100f);
		transform.position = target.InterpCurve3D(0, percent / 100f);
		transform.rotation = Quaternion.LookRotation(target.Tangent3D(0, percent / 100f), target.transform.up);
	}
}
