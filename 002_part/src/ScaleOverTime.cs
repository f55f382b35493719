/*
 * Grows the object's x and y scale from 0 toward m_scaleTo over m_duration seconds, optionally
 * multiplied by the main camera's SkyCam height ratio. It can also fade the alpha of the
 * material's _TintColor, or its main color, from the starting alpha to zero. Once the time is up
 * and no attached audio is playing, the object is destroyed.
 */
using UnityEngine;

/// <summary>
/// Attach to game object with particle system.
/// It will get deleted after set amount of time.
/// </summary>
public class ScaleOverTime : MonoBehaviour {

	public float m_scaleTo;
	public float m_duration;
	public bool m_fadeOut = true;
	public bool m_scaleVsSkyCam = true;

	//==========================================================================
	
	private float m_remain;
	
	private float m_startingAlpha;
	
	private Material m_mat;
	
	//==========================================================================
	// MONOBEHAVIOUR
	
	void Start() {
		
		m_mat = renderer.material;
		if (m_mat.HasProperty("_TintColor")) {
			m_startingAlpha = m_mat.GetColor("_TintColor").a;
		}
		else {
			m_startingAlpha = renderer.material.color.a;
		}
	}
	
	void Update() {
		
		m_remain += Time.deltaTime;
		
		// While attached audio is still playing, the method returns early, so scale and alpha stay
		// frozen until the audio stops.
		if (m_remain >= m_duration) {
			
			if (audio != null && audio.isPlaying) {
				
				return;
			}
			Destroy(gameObject);
		}
		
		// For example, 0.5 seconds into a 2-second run with m_scaleTo 4 gives a scale of 1, before
		// any SkyCam factor.
		float curr = (m_remain) / m_duration * m_scaleTo;
		
		if (m_scaleVsSkyCam) {
			
			// scale with sky cam
			Camera cam = Camera.main;
			if (cam != null) {
				SkyCam sky = cam.GetComponent<SkyCam>();
				
				curr *= (1.0f + sky.m_heightRatio);
			}			
		}
		
		transform.localScale = new Vector3(curr, curr, 1);
		
		if (m_fadeOut) {
			
			Color toSet;
			
			if (m_mat.HasProperty("_TintColor")) {
				toSet = m_mat.GetColor("_TintColor");
				toSet.a = (1.0f - (m_remain / m_duration)) * m_startingAlpha;
				m_mat.SetColor("_TintColor", toSet);
			}
			else {
				toSet = m_mat.color;
				toSet.a = (1.0f - (m_remain / m_duration)) * m_startingAlpha;
				m_mat.color = toSet;
			}
		}
	}
}
