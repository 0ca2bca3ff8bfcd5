// Stand-in for UnityEngine.Physics, ForceMode and RaycastHit: plain physics over world boxes. Each fixed step
// (Physics.Simulate, called by the engine loop) moves every non-kinematic Rigidbody, then sends OnTriggerEnter
// to both objects of each collider pair whose boxes (a box collider's turns with its object) start to overlap,
// as Unity does for triggers: at least one collider is a trigger, at least one has a Rigidbody, they do not
// belong to the same Rigidbody, and the pair (or their layers) is not ignored. Solid bodies do not push each
// other apart.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		private static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>(new PairComparer());
		private static readonly bool[,] ignoredLayers = new bool[32, 32];
		private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());

		private class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) a, (Collider, Collider) b)
			{
				return (ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2)) || (ReferenceEquals(a.Item1, b.Item2) && ReferenceEquals(a.Item2, b.Item1));
			}

			public int GetHashCode((Collider, Collider) p)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item1) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item2);
			}
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			IgnoreCollision(collider1, collider2, true);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore)
			{
				ignoredPairs.Add((collider1, collider2));
			}
			else
			{
				ignoredPairs.Remove((collider1, collider2));
			}
		}

		/// <summary>The layer collision matrix of the project settings; the player sets it.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			ignoredLayers[layer1, layer2] = ignore;
			ignoredLayers[layer2, layer1] = ignore;
		}

		/// <summary>Every enabled collider on an active object in layerMask whose world box the ray enters
		/// within distance (triggers too, as in Unity 4).</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in ActiveColliders())
			{
				float d;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.IntersectRay(ray, out d) && d <= distance)
				{
					RaycastHit hit = new RaycastHit();
					hit.collider = c;
					hit.distance = d;
					hit.point = ray.GetPoint(d);
					hit.normal = -ray.direction;
					hits.Add(hit);
				}
			}
			return hits.ToArray();
		}

		private static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && c.gameObject.activeInHierarchy)
				{
					list.Add(c);
				}
			}
			return list;
		}

		/// <summary>One fixed step of dt seconds: moves bodies, then reports triggers that start to overlap.</summary>
		internal static void Simulate(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody body = (Rigidbody)o;
				if (body.gameObject.activeInHierarchy)
				{
					body.Integrate(dt);
				}
			}

			List<Collider> colliders = ActiveColliders();
			Bounds[] boxes = new Bounds[colliders.Count];
			Rigidbody[] bodies = new Rigidbody[colliders.Count];
			for (int i = 0; i < colliders.Count; i++)
			{
				boxes[i] = colliders[i].bounds;
				bodies[i] = colliders[i].attachedRigidbody;
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(new PairComparer());
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					if (!(a.isTrigger || b.isTrigger) || (bodies[i] == null && bodies[j] == null) || ReferenceEquals(bodies[i], bodies[j]))
					{
						continue;
					}
					if (ignoredPairs.Contains((a, b)) || ignoredLayers[a.gameObject.layer, b.gameObject.layer] || !Overlap(boxes[i], boxes[j]) || !Overlap(a.OrientedBox(), b.OrientedBox()))
					{
						continue;
					}
					now.Add((a, b));
					if (!touching.Contains((a, b)))
					{
						entered.Add((a, b));
					}
				}
			}
			touching = now;
			foreach ((Collider a, Collider b) in entered)
			{
				if (a != null && b != null)
				{
					a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
				}
				if (a != null && b != null)
				{
					b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		private static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min;
			Vector3 amax = a.max;
			Vector3 bmin = b.min;
			Vector3 bmax = b.max;
			return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
		}

		/// <summary>Whether two oriented boxes (centre, three half-edge vectors) overlap: no separating axis among
		/// their edge directions and the cross products of those.</summary>
		private static bool Overlap(Vector3[] a, Vector3[] b)
		{
			Vector3 d = b[0] - a[0];
			for (int i = 1; i < 4; i++)
			{
				if (Separates(a[i], a, b, d) || Separates(b[i], a, b, d))
					return false;
				for (int j = 1; j < 4; j++)
					if (Separates(Vector3.Cross(a[i], b[j]), a, b, d))
						return false;
			}
			return true;
		}

		private static bool Separates(Vector3 axis, Vector3[] a, Vector3[] b, Vector3 d)
		{
			if (axis.sqrMagnitude < 1e-8f)
				return false;
			float reach = 0f;
			for (int i = 1; i < 4; i++)
				reach += Mathf.Abs(Vector3.Dot(a[i], axis)) + Mathf.Abs(Vector3.Dot(b[i], axis));
			return Mathf.Abs(Vector3.Dot(d, axis)) >= reach;
		}

		/// <summary>Forgets ignored collider pairs and touching pairs and restores gravity, for Engine.Reset (the
		/// layer matrix stays: it is project settings).</summary>
		internal static void Reset()
		{
			ignoredPairs.Clear();
			touching.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}
	}
}
