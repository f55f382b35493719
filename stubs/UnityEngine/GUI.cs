// Stand-in for UnityEngine's immediate-mode GUI (Unity 4 API): GUI, GUILayout and GUISkin. State only:
// nothing is drawn, no button is ever clicked, text fields and sliders keep the value they are given.
namespace UnityEngine
{
	public sealed class GUISkin : Object { }

	public class GUI
	{
		public static GUISkin skin;
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;

		public static void Label(Rect position, string text) { }
		public static void Box(Rect position, string text) { }
	}

	public class GUILayout
	{
		public static void Label(string text) { }
		public static bool Button(string text) { return false; }
		public static string TextField(string text) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue) { return value; }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
	}
}
