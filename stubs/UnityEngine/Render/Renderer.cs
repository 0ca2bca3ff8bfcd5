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

	/// <summary>Only the local box of a mesh: nothing here reads or draws its geometry.</summary>
	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}
}
