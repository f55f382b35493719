using UnityEngine;

/// <summary>
/// A UI bar along one axis (m_scaleAxisBar: 0 = x, 1 = y), with m_innerScaleOffset for its end
/// caps. Subclasses work out TotalLength themselves and call OnChangeLength/OnChangePercentage when
/// it changes; the bar has no art of its own to redraw.
/// </summary>
public class JALVANEX_UIMeter : MonoBehaviour
{
	public int m_scaleAxisBar;
	public float m_innerScaleOffset;

	public virtual int TotalLength
	{
		get { return 0; }
	}

	public void OnChangeLength()
	{
	}

	public void OnChangePercentage()
	{
	}
}
