using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store catalogue, loaded from its resource prefab: every JALVANEXStoreItem on its child
/// objects, found by the object's name. Each item gets its A/B test data (under its Key) when the
/// data arrives.
/// </summary>
public class JALVANEXStoreRegistry : SingletonResource<JALVANEXStoreRegistry>
{
	private Dictionary<string, JALVANEXStoreItem> m_items = new Dictionary<string, JALVANEXStoreItem>();

	void Awake()
	{
		foreach (JALVANEXStoreItem item in GetComponentsInChildren<JALVANEXStoreItem>(true))
		{
			m_items[item.name] = item;
		}

		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(ApplyABTestData);
	}

	void OnDestroy()
	{
		if (AutoCreatedSingleton<RRGABTestManager>.Exists())
		{
			AutoCreatedSingleton<RRGABTestManager>.Instance.UnregisterForABData(ApplyABTestData);
		}
	}

	/// <summary>
	/// Null when no item has that name.
	/// </summary>
	public JALVANEXStoreItem GetItem(string key)
	{
		JALVANEXStoreItem item;
		m_items.TryGetValue(key, out item);
		return item;
	}

	private void ApplyABTestData()
	{
		foreach (JALVANEXStoreItem item in m_items.Values)
		{
			Dictionary<string, string> itemData = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData(item.Key);
			if (itemData != null)
			{
				item.ApplyABData(itemData);
			}
		}
	}
}
