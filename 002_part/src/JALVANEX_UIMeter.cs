using UnityEngine;

/// <summary>
/// A UI bar scaled along one axis (m_scaleAxisBar: 0 = x, 1 = y). The frame is TotalLength plus
/// m_innerScaleOffset long (its end caps); the fill inside it is m_percentage of TotalLength.
/// Subclasses work out TotalLength themselves and call OnChangeLength/OnChangePercentage to redraw.
/// </summary>
public class JALVANEX_UIMeter : MonoBehaviour
{
	public int m_length;			//!< Length of the bar, in the meter's local units.
	public float m_percentage = 1f;	//!< Filled part of the bar, 0..1.
	public int m_scaleAxisBar;
	public float m_innerScaleOffset;

	public Transform m_frame;		//!< Scaled to the whole length.
	public Transform m_fill;		//!< Scaled to the filled part.

	public virtual int TotalLength
	{
		get { return m_length; }
	}

	protected virtual void Start()
	{
		OnChangeLength();
		OnChangePercentage();
	}

	public void OnChangeLength()
	{
		ScaleAlongAxis(m_frame, TotalLength + m_innerScaleOffset);
	}

	public void OnChangePercentage()
	{
		ScaleAlongAxis(m_fill, TotalLength * Mathf.Clamp01(m_percentage));
	}

	private void ScaleAlongAxis(Transform bar, float length)
	{
		if (bar == null)
		{
			return;
		}
		Vector3 scale = bar.localScale;
		if (m_scaleAxisBar == 0)
		{
			scale.x = length;
		}
		else if (m_scaleAxisBar == 1)
		{
			scale.y = length;
		}
		bar.localScale = scale;
	}
}
