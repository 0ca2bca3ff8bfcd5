// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider: each gives
// its world axis-aligned box (through the transform's position, rotation and lossy scale), which Physics uses
// for trigger overlaps and raycasts.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>The Rigidbody on this object or the nearest parent, as Unity attaches child colliders.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		/// <summary>World box; a plain Collider is a unit box.</summary>
		public virtual Bounds bounds
		{
			get { return TransformBox(transform, Vector3.zero, Vector3.one); }
		}

		/// <summary>World box as a centre and three half-edge vectors; a collider without a local box gives its
		/// axis-aligned one.</summary>
		internal virtual Vector3[] OrientedBox()
		{
			Bounds b = bounds;
			return new[] { b.center, new Vector3(b.extents.x, 0f, 0f), new Vector3(0f, b.extents.y, 0f), new Vector3(0f, 0f, b.extents.z) };
		}

		internal static Vector3[] OrientedBox(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 c = t.TransformPoint(center);
			Vector3 e = size * 0.5f;
			return new[] { c, t.TransformPoint(center + new Vector3(e.x, 0f, 0f)) - c, t.TransformPoint(center + new Vector3(0f, e.y, 0f)) - c, t.TransformPoint(center + new Vector3(0f, 0f, e.z)) - c };
		}

		/// <summary>World AABB of the local box (center, size) under transform t.</summary>
		internal static Bounds TransformBox(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				b.Encapsulate(t.TransformPoint(center + corner));
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get { return TransformBox(transform, center, size); }
		}

		internal override Vector3[] OrientedBox()
		{
			return OrientedBox(transform, center, size);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		/// <summary>The axis the capsule runs along: 0 x, 1 y, 2 z.</summary>
		public int direction = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(radius, radius, radius) * 2f;
				size[direction] = Mathf.Max(height, radius * 2f);
				return TransformBox(transform, center, size);
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		/// <summary>The mesh's box, else the renderer's world box, else a unit box.</summary>
		public override Bounds bounds
		{
			get
			{
				if (sharedMesh != null)
				{
					return TransformBox(transform, sharedMesh.bounds.center, sharedMesh.bounds.size);
				}
				Renderer r = GetComponent<Renderer>();
				return r != null ? r.bounds : TransformBox(transform, Vector3.zero, Vector3.one);
			}
		}
	}
}
