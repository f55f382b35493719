// Stand-in for UnityEngine's renderers (Unity 4 API): Renderer, MeshRenderer, SkinnedMeshRenderer,
// LineRenderer, TrailRenderer and Projector. State only, nothing draws. Reading material/materials
// gives the renderer its own copies of the shared materials on first access, as Unity does.

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		/// <summary>Stand-in: visible while enabled on an active object (no culling is done).</summary>
		public bool isVisible { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { Material[] m = m_materials.Length > 0 ? (Material[])m_materials.Clone() : new Material[1]; m[0] = value; m_materials = m; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
		public Material material
		{
			get { return m_materials.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++) Instance(i);
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		/// <summary>The material in slot i, copied for this renderer first if it is still shared.</summary>
		Material Instance(int i)
		{
			Material m = m_materials[i];
			if (m == null || m.m_owner == this) return m;
			Material copy = new Material(m) { name = m.name + " (Instance)" };
			copy.m_owner = this;
			Material[] arr = (Material[])m_materials.Clone();
			arr[i] = copy;
			m_materials = arr;
			return copy;
		}

		public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }

		/// <summary>World-space box around the mesh (MeshFilter or skinned), or a point at the position.</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = LocalMesh();
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				return world;
			}
		}

		internal virtual Mesh LocalMesh()
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			return mf != null ? mf.sharedMesh : null;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		internal override Mesh LocalMesh() { return sharedMesh; }
	}

	public class LineRenderer : Renderer
	{
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		bool m_autodestruct;
		/// <summary>Switched on, the trail's points fade out over its time and then its object is
		/// destroyed, as Unity does for a trail left behind.</summary>
		public bool autodestruct
		{
			get { return m_autodestruct; }
			set { m_autodestruct = value; if (value) Object.Destroy(gameObject, time); }
		}
	}

	public class Projector : Behaviour
	{
		public float orthoGraphicSize = 10f;
	}
}
