// Stand-in for NGUI's NGUITools helpers and UICamera (the camera that turns touches into
// OnPress/OnDrag messages; a test's UICamera.Click stands for a tap).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Activates go; if all its children are inactive it activates them too, down the tree
	/// (NGUI's rule for hierarchies built with the Unity 3 active state). Deactivates go alone.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	/// <summary>The first camera that draws the layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
			if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>Stand-in helper for UIGrid/UITable: active children ordered by name.</summary>
	internal static List<Transform> ActiveChildrenByName(Transform parent)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
			if (parent.GetChild(i).gameObject.activeSelf) list.Add(parent.GetChild(i));
		return list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
	}
}

public class UICamera : MonoBehaviour
{
	/// <summary>Receives the touches that hit no widget.</summary>
	public static GameObject fallThrough;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	// The object each finger pressed, which gets the rest of its touch.
	readonly Dictionary<int, GameObject> mPressed = new Dictionary<int, GameObject>();

	/// <summary>As NGUI does, the first UI camera sends each of Input's touches to the collider under
	/// it, or else to fallThrough: OnPress(true) as it begins, OnDrag(delta) as it moves, OnPress(false)
	/// as it ends.</summary>
	void Update()
	{
		if (Object.FindObjectOfType(typeof(UICamera)) != this) return;
		foreach (Touch touch in Input.touches)
		{
			GameObject go;
			if (touch.phase == TouchPhase.Began) mPressed[touch.fingerId] = Raycast(touch.position) ?? fallThrough;
			if (!mPressed.TryGetValue(touch.fingerId, out go) || go == null) continue;
			if (touch.phase == TouchPhase.Began) go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			else if (touch.phase == TouchPhase.Moved) go.SendMessage("OnDrag", touch.deltaPosition, SendMessageOptions.DontRequireReceiver);
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				mPressed.Remove(touch.fingerId);
			}
		}
	}

	/// <summary>The object of an enabled collider on a layer the camera draws whose box, seen through
	/// the (orthographic) camera within its clip planes, holds the screen point; null if none.</summary>
	GameObject Raycast(Vector2 pos)
	{
		Camera cam = cachedCamera;
		foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
		{
			if (!c.enabled || (cam.cullingMask & (1 << c.gameObject.layer)) == 0) continue;
			Vector3 a = cam.WorldToScreenPoint(c.bounds.min), b = cam.WorldToScreenPoint(c.bounds.max);
			if (pos.x >= Mathf.Min(a.x, b.x) && pos.x <= Mathf.Max(a.x, b.x) && pos.y >= Mathf.Min(a.y, b.y) && pos.y <= Mathf.Max(a.y, b.y)
				&& Mathf.Max(a.z, b.z) >= cam.nearClipPlane && Mathf.Min(a.z, b.z) <= cam.farClipPlane) return c.gameObject;
		}
		return null;
	}

	/// <summary>The UI camera whose camera draws the layer.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uic in Object.FindObjectsOfType(typeof(UICamera)))
		{
			Camera cam = uic.cachedCamera;
			if (cam != null && (cam.cullingMask & mask) != 0) return uic;
		}
		return null;
	}

	/// <summary>Stand-in only: a tap on go. As with a real touch, only an active object with an
	/// enabled collider gets OnClick.</summary>
	public static void Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider col = go.GetComponent<Collider>();
		if (col != null && col.enabled) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
