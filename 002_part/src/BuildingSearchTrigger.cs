/*
 * Calls the static start-search callback with this object's collider when the first VIP enters the
 * trigger; OnReset re-enables that collider.
 */
using UnityEngine;


public class BuildingSearchTrigger : MonoBehaviour, JALVANEXNotifyReset
{
	private Collider m_myCollider;
	
	public static System.Action<Collider> s_startSearchFunc;

	
	// Use this for initialization
	void Start ()
	{
		m_myCollider = collider;
	}
	
	public void OnReset()
	{
		m_myCollider.enabled = true;
	}
	
	void OnTriggerEnter(Collider c)
	{
		// Nothing happens until some code assigns s_startSearchFunc.
		if(c != null && s_startSearchFunc != null)
		{
			HumanVIP human = c.GetComponent<HumanVIP>();
			if(human == MonoSingleton<LevelSetup>.Instance.GetVIP(0))
				s_startSearchFunc(m_myCollider);
		}
	}

}
