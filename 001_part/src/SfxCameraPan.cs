using UnityEngine;

public class SfxCameraPan : MonoBehaviour
{
	public bool m_bMoves = false; // are we moving towards/away from the camera?
	
	public float m_panFactor = 1.0f;
    
	// Use this for initialization
	void Start ()
	{
        // Pans once at start. Only moving objects with an AudioSource stay enabled to follow the
        // screen position.
        if(audio != null)
        {
            Update();
        }
        
		if(!m_bMoves || audio == null)
        {
            enabled = false;
        }
	}
	
	// Update is called once per frame
	void Update ()
	{
        Vector3 xy = RRGUITools.WorldToScreenCenteredNormalized(transform.position);
        
        // The clamp keeps pan within the AudioSource range of -1 to 1.
        audio.pan = Mathf.Clamp(xy.x * m_panFactor, -1.0f, 1.0f);
	}
}
