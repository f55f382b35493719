using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
	public Vector3 m_rotateRates;
	public bool m_bRealtime = false;
	
	
	float m_timeStamp;
	Vector3 m_eulerAngles;
	
	// Use this for initialization
	void Start ()
	{
		m_timeStamp = Time.realtimeSinceStartup;
		m_eulerAngles = transform.localRotation.eulerAngles;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float delta;
		
		if(m_bRealtime)
		{
			// Wall-clock time between frames, so rotation continues when Time.timeScale is zero.
			delta = Time.realtimeSinceStartup - m_timeStamp;
			m_timeStamp = Time.realtimeSinceStartup;
		}
		else
		{
			delta = Time.deltaTime;
		}
		
		// Rates are degrees per second per axis, added to the accumulated Euler angles.
		m_eulerAngles += m_rotateRates * delta;
		transform.localRotation = Quaternion.Euler(m_eulerAngles);
	}
}
