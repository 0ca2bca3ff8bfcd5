// Stand-in for UnityEngine.Renderer, MeshRenderer, Mesh, MeshFilter and Skybox: renderers hold materials and
// world bounds but draw nothing. As in Unity, renderer.material(s) makes this renderer its own copy of the
// shared material on first access, while sharedMaterial(s) changes the shared asset. A renderer that was given
// no material gets a blank one of its own on first access (placeholder art).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		private Material[] mats;

		public Material[] sharedMaterials
		{
			get
			{
				if (mats == null || mats.Length == 0)
				{
					Material blank = new Material(Shader.Find("Diffuse"));
					blank.name = "Default-Diffuse";
					mats = new Material[] { blank };
				}
				return (Material[])mats.Clone();
			}
			set { mats = value == null ? null : (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return sharedMaterials[0]; }
			set
			{
				Material[] m = sharedMaterials;
				m[0] = value;
				mats = m;
			}
		}

		/// <summary>This renderer's own copies of its materials, made on first access.</summary>
		public Material[] materials
		{
			get
			{
				Material[] m = sharedMaterials;
				for (int i = 0; i < m.Length; i++)
				{
					if (m[i] != null && m[i].owner != this)
					{
						Material copy = new Material(m[i]);
						copy.name = m[i].name + " (Instance)";
						copy.owner = this;
						m[i] = copy;
					}
				}
				mats = m;
				return (Material[])m.Clone();
			}
			set { sharedMaterials = value; }
		}

		public Material material
		{
			get { return materials[0]; }
			set { sharedMaterial = value; }
		}

		/// <summary>World box of the mesh (from a MeshFilter beside it) or of a unit box, through the transform.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null)
				{
					Bounds b = filter.sharedMesh.bounds;
					return Collider.TransformBox(transform, b.center, b.size);
				}
				return Collider.TransformBox(transform, Vector3.zero, Vector3.one);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Skybox : Behaviour
	{
		public Material material;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		/// <summary>The filter that made this mesh as its own copy (see MeshFilter.mesh).</summary>
		internal MeshFilter owner;

		public int vertexCount { get { return vertices.Length; } }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		/// <summary>This filter's own copy of the shared mesh, made on first access (an empty mesh if none).</summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || sharedMesh.owner != this)
				{
					Mesh copy = new Mesh();
					if (sharedMesh != null)
					{
						copy.name = sharedMesh.name + " Instance";
						copy.vertices = (Vector3[])sharedMesh.vertices.Clone();
						copy.uv = (Vector2[])sharedMesh.uv.Clone();
						copy.colors = (Color[])sharedMesh.colors.Clone();
						copy.triangles = (int[])sharedMesh.triangles.Clone();
						copy.bounds = sharedMesh.bounds;
					}
					copy.owner = this;
					sharedMesh = copy;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
