// Stand-in for UnityEngine.Mesh and MeshFilter (Unity 4 API): a mesh keeps its vertex arrays and
// bounds (recomputed for real); MeshFilter.mesh gives the filter its own copy on first access.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector4[] m_tangents = new Vector4[0];
		Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];
		Bounds m_bounds;
		[System.NonSerialized] internal MeshFilter m_owner;

		public Mesh() { }
		internal Mesh(Mesh src)
		{
			name = src.name;
			m_vertices = src.vertices; m_normals = src.normals; m_tangents = src.tangents;
			m_uv = src.uv; m_uv2 = src.uv2; m_colors = src.colors; m_triangles = src.triangles;
			m_bounds = src.m_bounds;
		}

		/// <summary>Setting the vertices recalculates the bounds, as Unity does.</summary>
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); RecalculateBounds(); } }
		/// <summary>
		/// Unity refuses, with an error, a normals, tangents, uv, uv2 or colors array that is not
		/// as long as the vertices; these stub setters keep any length.
		/// </summary>
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
		public Vector4[] tangents { get { return (Vector4[])m_tangents.Clone(); } set { m_tangents = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
		public Vector2[] uv2 { get { return (Vector2[])m_uv2.Clone(); } set { m_uv2 = Copy(value); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }
		/// <summary>
		/// Unity refuses triangles with out-of-range vertex indices; this stub keeps them.
		/// </summary>
		public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = Copy(value); } }
		public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			m_bounds = b;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh { m_owner = this };
				else if (sharedMesh.m_owner != this)
				{
					sharedMesh = new Mesh(sharedMesh) { name = sharedMesh.name + " Instance" };
					sharedMesh.m_owner = this;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
