/*
 * Holds A/B test data as a map from location key to a string-to-string entry map, set by
 * ReceiveABTestData. It notifies subscribed callbacks when non-empty data arrives. Until data
 * exists, lookups return an empty string, null or an empty list. The static TryGet helpers read
 * single entries and parse numbers with the invariant culture.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RRGABTestManager : AutoCreatedSingleton<RRGABTestManager>
{
	public bool IsTestDataReady { get; private set;}
	Dictionary<string, Dictionary<string, string> > m_abTestData;
	Action m_dataDelegate;
	
	public string GetTestValue(string location)
	{
		Dictionary<string, string> thisData = GetTestData(location);
		if(thisData != null)
		{
			// A location's test value is its "description" entry.
			return thisData.SafeGetString("description");
		}
		return string.Empty;
	}
	
	public Dictionary<string, string> GetTestData(string location)
	{
		Dictionary<string, string> ansData = null;
		if(m_abTestData != null)
		{
			m_abTestData.TryGetValue(location, out ansData);
		}
		return ansData;
	}
	
	//get all the data for a particular category
	public List<Dictionary<string, string> > GetAllInCategory(string category)
	{
		List<Dictionary<string, string> > ansList = new List<Dictionary<string, string>>();
		if(m_abTestData == null)
		{
			return ansList;
		}
		
		// The trailing dot matches whole segments: category "shop" picks "shop.banner" but not
		// "shopping.x".
		string testStr = category + ".";
		foreach( var data in m_abTestData)
		{
			if(data.Key.StartsWith(testStr) == true)
			{
				ansList.Add(data.Value);
			}
		}
		
		return ansList;
	}
	
	// Use this for initialization
	void Start ()
	{	
	}
	
	// following a SafeGet pattern below
	public static void TryGetIntValue(Dictionary<string, string> data, string key, ref int val)
	{
		if(data != null && data.ContainsKey(key) == true)
		{
			// A missing key leaves val unchanged. A present value that fails to parse sets val to
			// 0, because TryParse writes its out argument either way.
			int.TryParse(data.SafeGetString(key), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out val);
		}
	}
	
	public static void TryGetFloatValue(Dictionary<string, string> data, string key, ref float val)
	{
		if(data != null && data.ContainsKey(key) == true)
		{
			float.TryParse(data.SafeGetString(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val);
		}
	}
	
	public static void TryGetStringValue(Dictionary<string, string> data, string key, ref string val)
	{
		if(data != null && data.ContainsKey(key) == true)
		{
			val = data.SafeGetString(key);
		}
	}
	
	public void ReceiveABTestData(Dictionary<string, Dictionary<string, string> >in_data)
	{
		m_abTestData = in_data;
		// Marked ready even for null or empty data, though callbacks do not run in that case.
		IsTestDataReady = true;
		if(m_dataDelegate != null && m_abTestData != null && m_abTestData.Count > 0)
		{
			m_dataDelegate();
		}
	}
	
	public void RegisterForABData(Action onABInfoReceived)
	{
		// A callback registered after data has arrived runs at once. Registering the same callback
		// twice makes it run twice per update.
		m_dataDelegate += onABInfoReceived;
		//if we're already got ABData, then just call that delegate..
		if(m_abTestData != null && m_abTestData.Count > 0)
		{
			onABInfoReceived();
		}
	}
	
	public void UnregisterForABData(Action oldDelegate)
	{
		m_dataDelegate -= oldDelegate;
	}
}
