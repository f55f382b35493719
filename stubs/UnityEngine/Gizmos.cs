// Stand-in for UnityEngine.GL and Gizmos (Unity 4 API): immediate drawing calls, all no-ops since
// nothing is drawn; Gizmos.color keeps its value.
namespace UnityEngine
{
	public sealed class GL
	{
		public const int LINES = 1;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex(Vector3 v) { }
		public static void Color(Color c) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void MultMatrix(Matrix4x4 mat) { }
	}

	public sealed class Gizmos
	{
		public static Color color = UnityEngine.Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
