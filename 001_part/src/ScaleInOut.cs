/*
 * Shows or hides an object with a scale animation. Show starts a countdown from m_scaleTime, and
 * Update turns the remaining time into a uniform scale with a sine bounce past the ends. At the
 * end, Update enables or disables the renderer and optionally the GameObject, disables itself and
 * runs any completion callback. An optional random delay holds the animation before it starts.
 */
using UnityEngine;

public class ScaleInOut : MonoBehaviour
{
	public float m_scaleTime = 0.25f;
	public float m_randomDelay = 0.1f;
	public float m_bounceTime = 0.05f;
	public float m_bounceAmount = 0.1f;
	public bool m_bStartVisible = false;
	public bool m_bControlActive = false;
	public bool m_bStartupAnim = false;
	public Renderer m_overrideRenderer;
	
	float m_delayTimer;
	float m_timer;
	bool m_bScalingIn;
	
	System.Action m_onScaleComplete;
	
	#region MonoBehaviour implementation
	void Awake ()
	{
		Reset();
	}
	
	void Update ()
	{
		// While a delay is pending the scale is left as it is; when the delay runs out the
		// renderer is enabled and the animation goes on in the same frame.
		if(m_delayTimer > 0.0f)
		{
			m_delayTimer -= Time.deltaTime;
			
			if(m_delayTimer <= 0.0f)
			{
				DelayedStart();
			}
			else
			{
				return;
			}
		}
		
		if(m_timer > -m_bounceTime)
		{
			m_timer -= Time.deltaTime;
			
			float amount;
			
			if((m_bScalingIn && m_timer <= -m_bounceTime)
				|| (!m_bScalingIn && m_timer <= 0.0f))
			{
				if(m_bControlActive)
					gameObject.SetActive(m_bScalingIn);
				
				if(m_overrideRenderer != null)
					m_overrideRenderer.enabled = m_bScalingIn;
				else
					renderer.enabled = m_bScalingIn;
				
				amount = 1.0f;
				
				enabled = false;
				
				if(m_onScaleComplete != null)
				{
					m_onScaleComplete();
					m_onScaleComplete = null;
				}
			}
			else if(m_timer < 0.0f || m_timer > m_scaleTime)
			{
				amount = Mathf.Sin(Mathf.Abs(m_timer / m_bounceTime) * Mathf.PI) * m_bounceAmount + 1.0f;
			}
			else if(m_bScalingIn)
			{
				// Scaling in, the factor goes from 0.01 at m_timer = m_scaleTime to 1 at zero.
				// Scaling out runs the reverse, then hides the renderer and sets the scale back to
				// 1.
				amount = Mathf.Lerp(1.0f, 0.01f, m_timer / m_scaleTime);
			}
			else
			{
				amount = Mathf.Lerp(0.01f, 1.0f, m_timer / m_scaleTime);
			}
			
			transform.localScale = new Vector3(amount,amount,amount);
		}
	}
	#endregion
	
	void DelayedStart()
	{
		if(m_overrideRenderer != null)
			m_overrideRenderer.enabled = true;
		else
			renderer.enabled = true;
	}
	
	public void OverrideDelay(float amount)
	{
		m_delayTimer = amount;
	}
	
	public void Reset()
	{
		if(m_bStartupAnim)
		{
			m_bScalingIn = m_bStartVisible;
			// The state is set opposite to the request so that Show always acts: start-visible
			// objects scale out, and all others scale in.
			Show(!m_bStartVisible, null);
		}
		else if(!m_bStartVisible)
		{
			if(m_bControlActive)
				gameObject.SetActive(false);
			
			if(m_overrideRenderer != null)
				m_overrideRenderer.enabled = false;
			else
				renderer.enabled = false;
			
			m_bScalingIn = false;
		}
		else
		{
			m_bScalingIn = true;
		}
	}
	
	public void Show(bool bShow, System.Action onComplete)
	{
		// A request for the current state is ignored, and a null callback keeps any callback
		// already stored.
		if(m_bScalingIn != bShow)
		{
			if(onComplete != null)
			{
				m_onScaleComplete = onComplete;
			}
			
			enabled = true;
			
			if(m_bControlActive)
				gameObject.SetActive(true);
			
			m_timer = m_scaleTime;
			
			m_bScalingIn = bShow;
			
			if(bShow)
			{
				transform.localScale = new Vector3(0.01f,0.01f,0.01f);
				
				if(m_overrideRenderer != null)
					m_overrideRenderer.enabled = true;
				else
					renderer.enabled = true;
			}
			
			if(m_randomDelay > 0)
			{
				m_delayTimer = Random.Range(0.01f, m_randomDelay);
			}
			
			if(!bShow)
			{
				m_timer += m_bounceTime;
			}
			
			Update();
		}
	}
}
