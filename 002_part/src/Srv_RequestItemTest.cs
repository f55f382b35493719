/*
 * A debug OnGUI panel for editing a player level and a request count. On button press it sends
 * that many Srv_RequestItem requests. It lists each callback result in cyan, "Failed" for null or
 * the item as JSON, in arrival order, and clears the list on each press.
 */
using System.Collections.Generic;
using UnityEngine;

public class Srv_RequestItemTest : MonoBehaviour {
	int playerLevel = 10;
	int maxRarity = 6;
	int numRequests = 3;

	List<string> results = new List<string>();

	void Start()
	{
		Debug.EnableChannel("SRV",true);
	}

	void OnGUI() {
		GUILayout.BeginHorizontal();
			GUILayout.Label("Playerlevel");
			string numString = GUILayout.TextField(playerLevel.ToString());
			// TryParse writes 0 on text it cannot parse, so an emptied field resets the value to
			// 0.
			int.TryParse(numString, out playerLevel);
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
			GUILayout.Label("numSimultaneous requests");
			numString = GUILayout.TextField(numRequests.ToString());
			int.TryParse(numString, out numRequests);
		GUILayout.EndHorizontal();

		OnscreenLog.m_bEnableLog = true;

		if (GUILayout.Button("RequestItem")) {
			results.Clear();

			for (int i = 0; i < numRequests; i++)
			{
				Srv_RequestItem.Send(playerLevel, (Dictionary<string, object> itemDict) => {
					if (itemDict == null)
					{
						results.Add("Failed");
					}
					else
					{
						results.Add(itemDict.toJson());
					}
				} );
			}
        }
		GUI.color = Color.cyan;
		foreach (string res in results)
		{
			GUILayout.Label(res);
		}
	}

}
