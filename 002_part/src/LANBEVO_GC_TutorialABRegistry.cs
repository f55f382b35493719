/*
 * Lets A/B test data replace tutorial titles, descriptions, rewards and panel timing.
 * TutorialABRegistry maps each TutorialABObj by object name in Awake and registers ApplyABTestData
 * with the A/B manager. When data arrives, it sets the shared click-through and auto-close times
 * from "Tut.InGamePanels", then gives each object the test entry under its Key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class TutorialABObj : MonoBehaviour
{
	public const string kTutPrefix = "Tut.";
	
	public LocalizedString m_displayName = null;
	public LocalizedString m_desc = null;
	/// <summary>
	/// -1 means "not overridden". A value that fails to parse becomes 0 instead, because TryParse
	/// writes 0 on failure.
	/// </summary>
	public int m_SCawarded = -1;
	public int m_HCawarded = -1;
	
	protected string m_key = null;
	
	public string Key {
		get {
			// The key is built once from the object name and cached, so an object named "Civ"
			// looks up "Tut.Civ".
			if( string.IsNullOrEmpty( m_key ) ) {
				m_key = kTutPrefix + gameObject.name;
			}
			return m_key;
		}
	}
	
	public virtual void ApplyABData( Dictionary<string, string> itemData)
	{
		if( itemData.ContainsKey("title") ) {
			m_displayName.SetString(itemData["title"].ToString());
		}
		if( itemData.ContainsKey("description") ) {
			m_desc.SetString(itemData["description"].ToString());
		}
		if( itemData.ContainsKey("SC") ) {
			int.TryParse(itemData["SC"].ToString(), out m_SCawarded);
		}
		if( itemData.ContainsKey("HC") ) {
			int.TryParse(itemData["HC"].ToString(), out m_HCawarded);
		}
	}
}

class TutorialABRegistry : SingletonResource<TutorialABRegistry>
{
	public TutorialABObj[] m_tutObjs = null;
	private Dictionary<string, TutorialABObj> m_tutObjMap = new Dictionary<string, TutorialABObj>();
	
	void Awake() {
		for(int i = 0; i < m_tutObjs.Length; ++i) {
			var obj = m_tutObjs[i];
			// The map uses the plain name, without the "Tut." prefix. When two objects share a
			// name, the later one wins.
			m_tutObjMap[obj.name] = obj;
		}
		
		// setup ab testing values
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(ApplyABTestData);
	}
	
	public TutorialABObj GetItem(string objName) {
		if( m_tutObjMap.ContainsKey(objName) ) {
			return m_tutObjMap[objName];
		}
		return null;
	}
	
	private void ApplyABTestData() {
		
		var nestedDict = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData("Tut.InGamePanels");
		if( nestedDict != null ) {

			if (nestedDict.ContainsKey("clickafter")) {
				// The invariant culture makes "1.5" parse the same in any device locale. A failed
				// parse sets the shared time to 0.
				float.TryParse(nestedDict["clickafter"].ToString(), 
								NumberStyles.Float, 
								CultureInfo.InvariantCulture, out TutorialWithPanel.s_timeToClickthrough);
			}
			
			if (nestedDict.ContainsKey("autoclick")) {
				float.TryParse(nestedDict["autoclick"].ToString(), 
								NumberStyles.Float, 
								CultureInfo.InvariantCulture, out TutorialWithPanel.s_timeToAutoClose);
			}
		}
		
		// Each tutorial object looks up its own entry; objects with no entry keep their current
		// values.
		foreach( var kvp in m_tutObjMap ) {
			var testItem = kvp.Value;
			var testKey = testItem.Key;
			nestedDict = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData(testKey);
			if( nestedDict != null ) {
				testItem.ApplyABData(nestedDict);
			}
		}
	}
}
