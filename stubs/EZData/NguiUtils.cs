// Stand-in for EZData (NData)'s NguiUtils helpers.
using UnityEngine;

public static class NguiUtils
{
	/// <summary>The first T on go or above it.</summary>
	public static T GetComponentInParents<T>(GameObject go) where T : Component
	{
		return NGUITools.FindInParents<T>(go);
	}

	/// <summary>The stand-in has no NGUI localisation table, so a format is used as written.</summary>
	public static string LocalizeFormat(string format) { return format; }

	/// <summary>Shows or hides go and its children by enabling their widgets and colliders; the
	/// objects stay active, so their scripts and bindings keep running.</summary>
	public static void SetVisible(GameObject go, bool visible)
	{
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.enabled = visible;
		foreach (Collider c in go.GetComponentsInChildren<Collider>(true)) c.enabled = visible;
	}
}
