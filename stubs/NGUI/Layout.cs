// Stand-in for NGUI's layout pieces: UIGrid and UITable (lay out their active children, sorted by
// name), UIDraggablePanel, SpringPanel (springs a panel to a position over frames), UIRoot, and
// UIViewport, UIAnchor and UISlider, which the game only holds or enables.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Places the active children in cells, maxPerLine to a line (0 = one line).</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in NGUITools.ActiveChildrenByName(transform))
		{
			float depth = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, depth);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}

	/// <summary>The project's addition: every child of the grid, active or not, in child order.</summary>
	public List<Transform> GetGridObjects()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
		return list;
	}
}

/// <summary>Stacks the active children left to right, columns to a row (0 = one row), each as
/// large as its widgets (a widget's size is its scale in NGUI 2), rows going down.</summary>
public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;

	public void Reposition()
	{
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in NGUITools.ActiveChildrenByName(transform))
		{
			Vector2 size = Vector2.zero;
			foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
				size = Vector2.Max(size, new Vector2(w.transform.localScale.x, w.transform.localScale.y));
			t.localPosition = new Vector3(x + padding.x, -y - padding.y, t.localPosition.z);
			x += size.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, size.y + padding.y * 2f);
			if (++col >= columns && columns > 0) { col = 0; x = 0f; y += rowHeight; rowHeight = 0f; }
		}
	}
}

/// <summary>A panel moved by dragging. With no clip area in the stand-in nothing drags it, so
/// onDragFinished is never raised.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;

	public void SetDragAmount(float x, float y, bool updateScrollbars) { }

	/// <summary>The stand-in has no scroll bars to update.</summary>
	public void UpdateScrollbars(bool recalculateBounds) { }
}

/// <summary>Springs its object's local position to target, faster with a higher strength.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	float mThreshold;

	void Update()
	{
		float delta = Mathf.Min(Time.unscaledDeltaTime, 1f);
		Vector3 before = transform.localPosition;
		if (mThreshold == 0f) mThreshold = (target - before).magnitude * 0.005f;
		// NGUI's spring: per millisecond the position closes 0.1% x strength of the gap.
		float closed = 1f - Mathf.Pow(1f - 0.001f * strength, Mathf.RoundToInt(delta * 1000f));
		Vector3 after = Vector3.Lerp(before, target, closed);
		if (mThreshold >= (after - target).magnitude) { after = target; enabled = false; }
		transform.localPosition = after;
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.mThreshold = 0f;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>Scales the UI so that manualHeight units fill the screen height.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight { get { return Mathf.Max(2, manualHeight); } }

	void Update()
	{
		float size = 2f / activeHeight;
		transform.localScale = new Vector3(size, size, size);
	}
}

public class UIViewport : MonoBehaviour { }

public class UIAnchor : MonoBehaviour { }

public class UISlider : MonoBehaviour { }
