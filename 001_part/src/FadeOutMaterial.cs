/*
 * Fades a renderer's alpha from its shared material color to zero over m_time seconds, then hides
 * the renderer and either disables the component or deactivates the object. Each enable restarts
 * the fade.
 */
using UnityEngine;

public class FadeOutMaterial : MonoBehaviour {
	public Renderer m_overrideRenderer;
	public float m_time;
	public bool m_bAlsoSetInactive;
	public bool m_bResetOnEnable;
	float m_timer = 0;
	Color m_baseColor;
	Renderer m_renderer;
	bool m_bRan = false;
	public void Awake() {
	    m_renderer = null != m_overrideRenderer ? m_overrideRenderer : GetComponentInChildren<Renderer>();
		m_baseColor = m_renderer.sharedMaterial.color;
	}

	void Start() {
	   Reset ();
	}

	public void Reset() {
		m_timer = m_time;         
        m_renderer.enabled = true;
	}
	void OnEnable() {
		Reset ();
	}
	void OnDestroy() {
		if (m_bRan) {
			// Writing rend.material makes a per-object material instance, so it is destroyed here
			// only if the fade wrote one.
			DestroyImmediate (m_renderer.material);
		}
	}
	void Update () {
		if (m_timer > 0.0f) {
			var rend = m_renderer;
			if (null != rend) {
				m_timer -= Time.deltaTime;
				if (m_timer > 0.0f) {
					// For example, m_time 2 with 0.5 s left scales the base alpha by 0.25.
					var deltaAlpha = m_timer / m_time;
					var col = m_baseColor;
					col.a *= deltaAlpha;
					rend.material.color = col; 
					m_bRan = true;
				} else {
					if (m_bAlsoSetInactive)
							gameObject.SetActive (false);
					else
						enabled = false;
					rend.enabled = false;
				}
			}
		}
	}
}
