/*
 * Each time this component is enabled, sets every non-null listed GameObject active and every
 * listed script enabled to m_bActivate; null arrays are skipped.
 */
using UnityEngine;

public class OnEnableAction : MonoBehaviour
{
	public GameObject[] m_gameObjects;
	public MonoBehaviour[] m_scripts;
	public bool m_bActivate = true;
	
	void OnEnable()
	{
		if(m_gameObjects != null)
		foreach(GameObject obj in m_gameObjects)
		{
			if(obj != null)
			{
				obj.SetActive(m_bActivate);
			}
		}
		
		if(m_scripts != null)
		foreach(MonoBehaviour script in m_scripts)
		{
			if(script != null)
			{
				script.enabled = m_bActivate;
			}
		}
	}
}
