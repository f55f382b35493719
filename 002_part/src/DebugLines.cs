using UnityEngine;

/// <summary>
/// Debug lines drawn for a frame in the scene view.
/// </summary>
public static class DebugLines
{
	public static void Line(Vector3 start, Vector3 end, Color color, bool depthTest)
	{
		UnityEngine.Debug.DrawLine(start, end, color, 0f, depthTest);
	}
}
