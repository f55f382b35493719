/*
 * Shows and orders a UIGrid's children from an arrangement string of '|'-separated indices, which
 * an A/B test value can replace. Awake caches the grid's objects, marks the grid dirty when an
 * arrangement is set and registers for A/B data when a tag is set. A dirty grid is refreshed when
 * enabled: listed children are activated and renamed with a position prefix, the rest are hidden
 * and the grid is told to reposition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGridArrange : MonoBehaviour
{

	public string m_ABDataTag;

    public string m_arrangement;

    public UIGrid m_grid;

    /// <summary>
    /// Cached once in Awake, so indices in the arrangement refer to this order.
    /// </summary>
    List<Transform> m_items;

    bool m_bDirty;

    void Awake()
    {
        m_items = m_grid.GetGridObjects();

        if (m_arrangement != string.Empty)
        {
            m_bDirty = true;
        }
        if (m_ABDataTag != string.Empty)
		{
			AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(OnReceiveABData);
		}
    }
    
    void OnEnable()
    {
        if (m_bDirty)
        {
            // Deferred with Invoke rather than called directly.
            Invoke("Refresh", 0f);
        }
    }
    
    private IEnumerator DelayeRefresh()
    {
        yield return 1;
        Refresh();
    }

    void OnDestroy()
    {
        AutoCreatedSingleton<RRGABTestManager>.Instance.UnregisterForABData(OnReceiveABData);
    }

	void OnReceiveABData()
	{
		string testValue = (AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue(m_ABDataTag));
		// A null or empty test value keeps the current arrangement; a new one marks the grid
		// dirty, and it is applied on the next enable.
		if (testValue != null && testValue != string.Empty)
		{
			m_arrangement = testValue;
			m_bDirty = true;
		}
	}
	
	void Refresh()
    {
        List<Transform> remainingItems = new List<Transform>(m_items);
        string[] items = m_arrangement.Split('|');
        for (int i = 0; i < items.Length; i++)
        {
            int index;
            // Entries that are not integers, or are not below the item count, are skipped.
            if (int.TryParse(items[i], out index) && index < m_items.Count)
            {
                if (m_items[index] != null && m_items[index].gameObject != null)
                {
                    m_items[index].gameObject.SetActive(true);
                    // Example: arrangement "2|0" renames item 2 to "000"+name and item 0 to
                    // "001"+name, so the position shows in the name.
                    m_items[index].name = i.ToString("D3") + m_items[index].name;
                }
                remainingItems.Remove(m_items[index]);
            }
        }
        for (int i = 0; i < remainingItems.Count; i++)
        {
            if (remainingItems[i] != null && remainingItems[i].gameObject != null)
            {
                // Items not listed in the arrangement are deactivated.
                remainingItems[i].gameObject.SetActive(false);
            }
        }
        m_bDirty = false;
        // Asks the grid to lay out its children again.
        m_grid.repositionNow = true;
    }
}
