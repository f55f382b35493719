using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The back-navigation stack of menu panels. Pushing a panel opens it and, unless it is an overlay,
/// closes the panel under it; popping closes the top panel and opens the one under it again.
/// </summary>
public class JALVANEX_UIPanelStack
{
	private List<GameObject> m_panels = new List<GameObject>();

	/// <summary>
	/// Forgets every panel without opening or closing any.
	/// </summary>
	public void ClearStack()
	{
		m_panels.Clear();
	}

	public void PushPanelOpen(GameObject panel)
	{
		PushPanelOpen(panel, false);
	}

	/// <summary>
	/// Opens the panel on top of the stack. An overlay keeps the panel under it open (a dialog over
	/// its screen). Pushing the panel that is already on top only keeps it open.
	/// </summary>
	public void PushPanelOpen(GameObject panel, bool bOverlay)
	{
		GameObject top = Peek();
		if (top != panel)
		{
			if (top != null && !bOverlay)
			{
				NGUITools.SetActive(top, false);
			}
			m_panels.Add(panel);
		}
		NGUITools.SetActive(panel, true);
	}

	/// <summary>
	/// Closes the top panel and opens the one under it, which it returns; null when none is left.
	/// </summary>
	public GameObject PopPanel()
	{
		if (m_panels.Count == 0)
		{
			return null;
		}
		NGUITools.SetActive(m_panels[m_panels.Count - 1], false);
		m_panels.RemoveAt(m_panels.Count - 1);

		GameObject top = Peek();
		if (top != null)
		{
			NGUITools.SetActive(top, true);
		}
		return top;
	}

	/// <summary>
	/// The panel on top of the stack, or null when the stack is empty.
	/// </summary>
	public GameObject Peek()
	{
		return m_panels.Count > 0 ? m_panels[m_panels.Count - 1] : null;
	}
}
