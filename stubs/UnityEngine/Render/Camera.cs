// Stand-in for UnityEngine.Camera and GeometryUtility: real perspective and orthographic projection over the
// whole screen (Screen.width x Screen.height), frustum planes and box tests. Nothing is drawn: Render() does
// nothing.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;

		/// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		/// <summary>Width over height of the target.</summary>
		public float aspect
		{
			get { return pixelWidth / (float)pixelHeight; }
		}

		/// <summary>Camera space looks down -z (OpenGL style), as Unity's.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * cameraToWorldUnflipped.inverse; }
		}

		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		private Matrix4x4 cameraToWorldUnflipped
		{
			get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one); }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (orthographic)
				{
					float h = orthographicSize;
					float w = h * aspect;
					return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
		}

		/// <summary>Draws into targetTexture in Unity; no pixels are made here.</summary>
		public void Render()
		{
		}

		/// <summary>x, y in 0..1 across the view, z the distance in front of the camera in world units.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, -c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		/// <summary>The world point at viewport x, y and at distance z in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverseProjection = projectionMatrix.inverse;
			Vector3 onNear = inverseProjection.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, -1f));
			Vector3 c = orthographic ? new Vector3(onNear.x, onNear.y, -position.z) : onNear * (position.z / -onNear.z);
			return cameraToWorldMatrix.MultiplyPoint3x4(c);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		/// <summary>Ray from the near plane through the viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}

	public static class GeometryUtility
	{
		/// <summary>The six frustum planes (left, right, bottom, top, near, far), normals pointing inwards.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
		}

		public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
		{
			Vector4 r0 = worldToProjectionMatrix.GetRow(0);
			Vector4 r1 = worldToProjectionMatrix.GetRow(1);
			Vector4 r2 = worldToProjectionMatrix.GetRow(2);
			Vector4 r3 = worldToProjectionMatrix.GetRow(3);
			Vector4[] p = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				Vector3 n = new Vector3(p[i].x, p[i].y, p[i].z);
				float m = n.magnitude;
				planes[i] = new Plane(n, p[i].w / m);
			}
			return planes;
		}

		/// <summary>False when the box lies wholly behind any one plane.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center;
			Vector3 e = bounds.extents;
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal;
				float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
				if (plane.GetDistanceToPoint(c) + reach < 0f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
