/*
 * Shows or hides its GameObject by one A/B test value, staying visible only while the value for
 * m_ABValueID equals m_onValue. Start uses the manager's value when it is ready, and otherwise the
 * copy last cached in PlayerPrefs. It then subscribes to later updates.
 */
using UnityEngine;

public class RRGABTestComponent : MonoBehaviour
{
	public string m_ABValueID;
	public string m_onValue;
	
	bool m_bForcedHidden = false;

	public enum HideAction
	{
		Destroy,
		Scale0
	}
	
	public HideAction m_hideAction = HideAction.Destroy;
		
	// Use this for initialization
	void Start ()
	{
		string testData;
		if(AutoCreatedSingleton<RRGABTestManager>.Instance.IsTestDataReady == true)
		{
			testData = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue(m_ABValueID);
			PlayerPrefs.SetString("ab_"+m_ABValueID, testData);
		}
		else
		{
			testData = PlayerPrefs.GetString("ab_"+m_ABValueID, string.Empty);
		}
		UpdateHidden(testData != m_onValue);
		
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(ApplyABTestData);
	}
	
	void OnDestroy()
	{
		AutoCreatedSingleton<RRGABTestManager>.Instance.UnregisterForABData(ApplyABTestData);
	}
	
	public void ForceHidden(bool bForced)
	{
		m_bForcedHidden = bForced;
		// Clearing the force does not unhide at once; the next UpdateHidden call decides.
		if(bForced == true)
		{
			UpdateHidden(true);
		}
	}
	
	/// <summary>
	/// With Destroy, a hidden object is gone for good, so a later matching value cannot bring it
	/// back. Only Scale0 toggles both ways.
	/// </summary>
	void UpdateHidden(bool bHide)
	{
		if(m_bForcedHidden == true)
		{
			bHide = true;
		}
		switch(m_hideAction)
		{
		case HideAction.Scale0:
			if(bHide == true)
			{
				transform.localScale = Vector3.zero;
			}
			else
			{
				transform.localScale = Vector3.one;
			}
			break;
		default:
			if(bHide == true)
			{
				Destroy( gameObject );
			}
			break;
		}
	}
	
	void ApplyABTestData()
	{
		string testData = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue(m_ABValueID);
		PlayerPrefs.SetString("ab_"+m_ABValueID, testData);
		UpdateHidden(testData != m_onValue);
	}
}
