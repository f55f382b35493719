// Stand-in for the DLC download service. Offline: every download is answered at once with a null
// bundle. Requests lists "name version" of each download asked for.
using System;
using System.Collections.Generic;
using UnityEngine;

public class RRGDLCManager : AutoCreatedSingleton<RRGDLCManager>
{
	public string m_serviceURL;

	public readonly List<string> Requests = new List<string>();

	public void GetDLC(string name, int version, Action<AssetBundle> onDone)
	{
		Requests.Add(name + " " + version);
		onDone(null);
	}
}
