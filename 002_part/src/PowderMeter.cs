using UnityEngine;

/// <summary>
/// Keep track of powder and update meter.
/// Default inheritance isn't good enough - we need max and current, not just current!
/// </summary>
public class PowderMeter : JALVANEX_UIMeter
{

	public Transform m_maxMeterEdge; //!< Location where max powder meter would be.
	public float m_maxPowderAmount; //!< Maximum amount of powder consumable.

	//==========================================================================

	public int m_currWidth;
	public int m_currHeight;

	//==========================================================================
	// PUBLIC METHODS

	public override int TotalLength
	{
		get
		{
			// This is the current amount over the maximum, clamped to 0..1. For example, 30 of 120
			// gives 0.25. m_maxPowderAmount must be above zero.
			float percent = Mathf.Clamp01(base.TotalLength / m_maxPowderAmount);

			float maxCurr;

			if (m_scaleAxisBar == 0)
			{
				// On the horizontal axis, the full span runs from the meter to the screen's right
				// edge plus the edge marker's offset, converted into the meter's local units.
				maxCurr = (Screen.width - this.gameObject.transform.localPosition.x) + m_maxMeterEdge.localPosition.x;
				maxCurr /= this.gameObject.transform.localScale.x;
			}
			else if (m_scaleAxisBar == 1)
			{
				maxCurr = m_maxMeterEdge.localPosition.y - this.gameObject.transform.localPosition.y;
				maxCurr /= this.gameObject.transform.localScale.y;
			}
			else
			{
				// On any other axis, maxCurr equals the offset, so the length is always 0.
				maxCurr = m_innerScaleOffset;
			}

			// For example, a span of 400, an offset of 20 and a ratio of 0.25 give 95.
			return Mathf.RoundToInt((maxCurr - m_innerScaleOffset) * percent);
		}
	}

	/// <summary>
	/// The meter is redrawn only when the screen size on its scaled axis changes, not every frame.
	/// </summary>
	public void Update()
	{
		// force needles to redraw in case of screen size change - only when needed
		if (m_scaleAxisBar == 0 && m_currWidth != Screen.width)
		{
			OnChangeLength();
			OnChangePercentage();

			m_currWidth = Screen.width;
		}
		else if (m_scaleAxisBar == 1 && m_currHeight != Screen.height)
		{
			OnChangeLength();
			OnChangePercentage();

			m_currHeight = Screen.height;
		}
	}

}
