/*
 * Blends a material color channel from m_from toward m_to on this renderer or on every renderer in
 * its hierarchy. Restart records the original colors and arms a countdown. Update advances the
 * countdown and, at zero, stops, repeats or bounces according to m_loop.
 */
using UnityEngine;

public class AnimateMatColor : MonoBehaviour {

	public enum eLoopType {
		None,
		Repeat,
		PingPong
	}

	public eLoopType m_loop;
	public Color m_from = Color.white;
	public Color m_to = Color.white;
	public string m_colorChannel = "_Color";
	public float m_animTime;
	public bool m_bApplyToChildren;
	public bool m_bReturnToOriginal;

	float		m_currTime;

	public float m_delayTime;
	Color[] m_origColors;
	Renderer[] m_renderers;
	/// <summary>
	/// Set while a PingPong cycle counts back up from zero, and cleared once the time passes
	/// m_animTime.
	/// </summary>
	bool m_bReverse;

	void Start() {
		Restart();
		}

	public void Restart() {
		// The delay is counted only here, because colors are written only once the countdown drops
		// to m_animTime; for example, animTime 2 and delay 1 leave the color untouched for one
		// second.
		m_currTime = m_animTime + m_delayTime;
		if ( ! m_bApplyToChildren ) {
			m_origColors = new Color[1];
			if(renderer.material.HasProperty(m_colorChannel))
			{
				m_origColors[0] = renderer.material.GetColor(m_colorChannel);
			}
			}
		else {
			m_renderers = GetComponentsInChildren<Renderer>();
			m_origColors = new Color[m_renderers.Length];
			for (int i = 0; i < m_renderers.Length; ++i) {
				if(m_renderers[i].material.HasProperty(m_colorChannel))
				{
					m_origColors[i] = m_renderers[i].material.GetColor(m_colorChannel);
				}
			}
		}
	}

	void Update () {
		if ( m_currTime > 0.0f) {
			if ( m_bReverse ) 
				m_currTime += Time.deltaTime;
			else
				m_currTime -= Time.deltaTime;
				
			if ( m_currTime <= 0.0f) {
				switch(m_loop) {
					case eLoopType.None:
						m_currTime = 0;
						enabled = false;
						if ( m_bReturnToOriginal) {
							if ( m_bApplyToChildren ) {
								for (int i = 0; i < m_renderers.Length; ++i) {
									if ( null != m_renderers[i]) {
										m_renderers[i].material.SetColor(m_colorChannel, m_origColors[i]);
									}
								}
							} else {
								if ( null != renderer)
									renderer.material.SetColor(m_colorChannel, m_origColors[0]);
							}
						}
						break;
					case eLoopType.Repeat:
						// Repeat rearms without the delay.
						m_currTime = m_animTime;
						break;
					case eLoopType.PingPong:
						// A countdown of exactly zero becomes 0.1, since the outer > 0 check would
						// otherwise freeze the animation; an overshoot such as -0.03 mirrors to
						// 0.03.
						if ( m_currTime == 0.0f) {
							m_currTime = 0.1f;
						} else {
							m_currTime = -m_currTime;
						}
						m_bReverse = true;
						break;
				}
			} else if ( m_bReverse && m_currTime > m_animTime) {
				// The count has climbed back past m_animTime, so it counts down again, and no
				// color is written this frame.
				m_bReverse = false;
			} else if ( m_currTime <= m_animTime) {
				// With t = m_currTime / m_animTime, t of 1 gives m_from and t of 0 gives m_to.
				if ( m_bApplyToChildren ) {
					foreach (Renderer r in m_renderers)
					{
						if ( null != r) {
							r.material.SetColor (m_colorChannel, 
							                 Color.Lerp (m_to, m_from, m_currTime / m_animTime));
						}
					}
				} else {
					if ( null != renderer)
						renderer.material.SetColor (m_colorChannel, 
							                 Color.Lerp (m_to, m_from, m_currTime / m_animTime));
				}				
			}
		}
	}
}
