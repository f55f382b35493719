/*
 * Scales the object by a cosine pulse around the local scale captured in Awake or by
 * ResetBaseScale, and restores that base scale when disabled.
 */
using UnityEngine;

public class PulsateScale : MonoBehaviour
{
	public float m_scaleAmount = 0.1f;
	public float m_pulsateSpeed = 8.0f;
	public bool m_bRealTime = false;
	public bool m_bGrowOnly = false;
	
	float m_pulseTimer = 0.0f;
	Vector3 m_baseScale;
	float m_lastTime;
	
	void Awake()
	{
		m_baseScale = transform.localScale;
		m_lastTime = JALVANEXTime.realtimeSinceStartup;
	}
	
	public void ResetBaseScale()
	{
		m_baseScale = transform.localScale;
	}
	
	void OnDisable()
	{
		transform.localScale = m_baseScale;
	}
	
	void Update()
	{
		if(m_bRealTime)
		{
			m_pulseTimer += JALVANEXTime.realtimeSinceStartup - m_lastTime;
			m_lastTime = JALVANEXTime.realtimeSinceStartup;
		}
		else
		{
			m_pulseTimer += Time.deltaTime;
		}
		
		// With m_scaleAmount 0.1 the factor swings between 0.8 and 1.0, starting at 1.0; grow-only
		// shifts this range to 0.9 to 1.1.
		float amount = Mathf.Cos(m_pulseTimer * m_pulsateSpeed) * m_scaleAmount + 1.0f - m_scaleAmount;
		
		if(m_bGrowOnly)
			amount += m_scaleAmount;
		
		transform.localScale = m_baseScale * amount;
	}
}
