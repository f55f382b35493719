// Stand-in for the DLC download service. Offline: every download is answered at once with a null
// bundle.
using System;
using UnityEngine;

public class RRGDLCManager : AutoCreatedSingleton<RRGDLCManager>
{
	public string m_serviceURL;

	public void GetDLC(string name, int version, Action<AssetBundle> onDone)
	{
		onDone(null);
	}
}
