/*
 * Draws an on-screen form whose button points the DLC manager at the typed URL, requests the named
 * DLC at the chosen version, and loads the typed scene when the callback runs.
 */
using UnityEngine;

public class RRGDLCTester : MonoBehaviour {

    int verNum = 0;
	string url = string.Empty;
	string dlcname = string.Empty;
	string sceneName = string.Empty;
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}	
	
	void OnGUI() {
		url = GUILayout.TextField(url);
		dlcname = GUILayout.TextField(dlcname);
		sceneName = GUILayout.TextField(sceneName);
		
		// The float slider value is cast to int, truncating it, so versions run 0 to 1000.
		verNum = (int)GUILayout.HorizontalSlider(verNum, 0f, 1000f);
		
        if (GUILayout.Button("Download DLC"))
        {
            AutoCreatedSingleton<RRGDLCManager>.Instance.m_serviceURL =  url;			
            AutoCreatedSingleton<RRGDLCManager>.Instance.GetDLC(dlcname, verNum, OnAssetDone);
        }
    }
    void OnAssetDone(AssetBundle b)
    {
       Application.LoadLevel(sceneName);
    }
}
