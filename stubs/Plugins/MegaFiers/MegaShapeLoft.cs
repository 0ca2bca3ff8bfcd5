// Stand-in for the MegaFiers loft (MegaShapeLoft and its layers MegaLoftLayerBase, MegaLoftLayerSimple,
// MegaLoftLayerCloneRules): a layer sweeps its section shape along its path shape, and the walkers
// (MegaWalkLoftSmooth) stand on that surface. No mesh is built.
using UnityEngine;

public class MegaShapeLoft : MonoBehaviour
{
	public MegaLoftLayerBase[] Layers = new MegaLoftLayerBase[0];
	public bool rebuild;

	/// <summary>
	/// Measures every layer's path and section again.
	/// </summary>
	public void BuildMeshFromLayersNew()
	{
		foreach (MegaLoftLayerBase layer in Layers)
		{
			layer.layerPath.CalcLength();
			if (layer.layerSection != null)
			{
				layer.layerSection.CalcLength();
			}
		}
		rebuild = false;
	}
}

/// <summary>
/// A loft layer: the section (its local X across, Y up) is carried along spline curve of the path
/// (laid in the path's local XZ plane, its local Y up); the section's local origin sits on the path.
/// </summary>
public class MegaLoftLayerBase : MonoBehaviour
{
	public MegaShape layerPath;
	public MegaShape layerSection;
	public int curve;

	/// <summary>
	/// The world point at alpha along the path and crossalpha across the section, with the path's
	/// direction of travel and the surface normal there.
	/// </summary>
	internal Vector3 GetPos(float alpha, float crossalpha, out Vector3 forward, out Vector3 up)
	{
		Vector3 p = layerPath.InterpCurve3D(curve, alpha);
		forward = layerPath.Tangent3D(curve, alpha);
		Vector3 right = Vector3.Cross(layerPath.transform.up, forward).normalized;
		Vector3 pathUp = Vector3.Cross(forward, right);
		up = pathUp;
		if (layerSection == null)
		{
			return p;
		}
		MegaSpline section = layerSection.Spline(0);
		Vector3 s = section.Interp(crossalpha);
		Vector3 across = section.Tangent(crossalpha);
		up = Vector3.Cross(forward, right * across.x + pathUp * across.y).normalized;
		if (Vector3.Dot(up, pathUp) < 0f)
		{
			up = -up;
		}
		return p + right * s.x + pathUp * s.y;
	}
}

public class MegaLoftLayerSimple : MegaLoftLayerBase
{
}

/// <summary>
/// A layer that lays copies of objects along the path at CrossAlpha across the section; here only
/// CrossAlpha is kept (no copies are made).
/// </summary>
public class MegaLoftLayerCloneRules : MegaLoftLayerBase
{
	public float CrossAlpha;
}
