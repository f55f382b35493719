/*
 * Lays pickup copies at even spacing along a path that runs from this object through the local
 * offsets in m_toEnds. Awake measures the path, sets NumSupportedToppings to how many spacings
 * fit, registers with PizzaSpawnManager and makes the shared Toppings parent. The manager later
 * calls ClearToppings, SpawnBunch and NotifyGoalComplete on it, and OnDrawGizmos previews the
 * spacing in the editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class ToppingBunch : MonoBehaviour 
{
	/// <summary>
	/// Waypoints in this object's local space, turned into world space with TransformPoint each
	/// time they are read.
	/// </summary>
	public List<Vector3> m_toEnds;
	float m_totalDist;

	public int NumSupportedToppings { get; private set; }

	List<GameObject> m_toppings;
	
	/// <summary>
	/// True when no topping is still alive and active in the hierarchy; an empty list gives true.
	/// </summary>
	public bool AllCollected
	{
		get
		{
			bool anyleft = false;
			for(int i = 0; i < m_toppings.Count; ++i)
			{
				if(m_toppings[i] != null && m_toppings[i].activeInHierarchy)
				{
					anyleft = true;
					break;
				}
			}
			
			if(anyleft)
			{
				return false;
			}
			
			return true;
		}
	}

	public bool HasItems
	{
		get { return m_toppings.Count > 0; }
	}
	
	/// <summary>
	/// Warns when the snap moved the bunch more than about 3.16 units, as the check compares
	/// squared distance with 10.
	/// </summary>
	public void ClampToNavMesh()
	{
		Vector3 orig = transform.position;
		transform.position = NavMesh.Instance.ClosestOnMesh(orig);
		if((orig - transform.position).sqrMagnitude > 10.0f)
		{
			Debug.LogWarning("WARNING: toppingsbunch named: " + name + " is placed quite far away from valid nav mesh");
		}
	}

	public static GameObject ms_ToppingsParent;
	public static GameObject ms_ToppingsMiniMapParent;

    /// <summary>
    /// Item name of the prefab last passed to SpawnBunch, compared in NotifyGoalComplete.
    /// </summary>
    string m_activeItemName;

	public void Awake()
	{
		m_toppings = new List<GameObject>();
		
		//Cache the dist the pathfinding will take us
		m_totalDist = 0.0f;
		Transform t = transform;
		Vector3 start = transform.position;
		// Example: segments of 20 and 25 units with a spacing of 15 give 45 / 15, so three
		// supported toppings.
		for(int i = 0; i < m_toEnds.Count; ++i)
		{
			Vector3 end = t.TransformPoint(m_toEnds[i]);
			m_totalDist += (end - start).magnitude;
			start = end;
		}
		
		//Figure out how many toppings we'll need this position
		NumSupportedToppings = Mathf.FloorToInt(m_totalDist / PizzaSpawnManager.Instance.m_spaceBetween);
		
		// PizzaSpawnManager.Instance must already exist here, since both the spacing above and
		// this registration use it.
		PizzaSpawnManager.Instance.AddBunch(this);
		if (ms_ToppingsParent == null)
        {
            ms_ToppingsParent = new GameObject("Toppings");
            UIPanel panel = ms_ToppingsParent.AddComponent<UIPanel>();
            panel.generateNormals = true;
        }
	}
	
	//removing items at end of day
	public void ClearToppings()
	{
		// Null checks cover toppings already destroyed elsewhere.
		foreach(GameObject topping in m_toppings)
		{
			if(topping != null)
			{
				Destroy(topping);
			}
		}

		m_toppings.Clear();
	}

	public void NotifyGoalComplete(string which)
	{
        // Only a bunch whose last spawned item has this name switches its toppings to unimportant.
        if (m_activeItemName == which)
        {
            for (int i = 0; i < m_toppings.Count; ++i)
            {
                GameObject topping = m_toppings[i];
                if (topping != null)
                {
                    topping.GetComponent<LevelGoalItem>().SwitchToUnimportant();
                }
            }
        }
	}

	//We're done placing points along our line, spawn our random toppings randomly
	public int SpawnBunch(float distBetween, GameObject toppingPrefab)
	{
		// Places a copy at the path start and then every distBetween units, carrying distance
		// across segments; returns all toppings the bunch holds, which counts only this call when
		// ClearToppings ran first.
		m_toppingPrefab = toppingPrefab;
        m_activeItemName = (string)toppingPrefab.GetComponent<LevelGoalItem>().m_ItemName;
		float distOffArr = 0.0f;

        // Every copy shares one rotation, a yaw taken from SkyCam.Instance.Camrot.
        Quaternion q = Quaternion.Euler(0, SkyCam.Instance.Camrot, 0);
		Transform trans = transform;
		Vector3 start = transform.position;
		for(int i = 0; i < m_toEnds.Count; ++i)
		{
			Vector3 end = trans.TransformPoint(m_toEnds[i]);
			Vector3 diff = end - start;
			float dist = diff.magnitude;
			
			float percentadd = distBetween / dist;
			
			// Turns the carried world distance into a fraction of this segment. With a 20-unit
			// segment and spacing 15, copies go at 0 and 0.75; 1.5 ends the loop and 0.5 of 20
			// carries 10 units into the next segment, keeping 15 units between copies along the
			// path.
			distOffArr /= dist;
			while(distOffArr <= 1.0f)
			{
				Vector3 pos = start + distOffArr * diff;
				GameObject clone = Instantiate(toppingPrefab, pos, q) as GameObject;
				// All copies are parented under the shared Toppings object made in Awake.
				clone.transform.parent = ms_ToppingsParent.transform;
				m_toppings.Add(clone);
				distOffArr += percentadd;
			}
			
			distOffArr = (distOffArr - 1.0f) * dist;
			start += diff;
		}
		
		return m_toppings.Count;
	}

    //Reference to the pizza we respawn
    public GameObject m_toppingPrefab;
	
	//First day this set of toppings is available
	//Allows us to load the same level at different levels, and have different
	//pizza bunches spawn
	public int m_earliestDayAvailable;

	void OnDrawGizmos()
	{
        // Draws when no manager exists or when the manager's m_showToppings is on.
        if (!PizzaSpawnManager.Exists() || PizzaSpawnManager.Instance.m_showToppings)
        {
            Gizmos.color = Color.yellow;
            float distOffArr = 0.0f;

            // Fixed spacing of 15, the same as the default of PizzaSpawnManager.m_spaceBetween.
            float distBetween = 15.0f;

            Transform trans = transform;
            Vector3 start = transform.position;
            for (int i = 0; i < m_toEnds.Count; ++i)
            {
                Vector3 end = trans.TransformPoint(m_toEnds[i]);
                Vector3 diff = end - start;
                float dist = diff.magnitude;

                float percentadd = distBetween / dist;

                distOffArr /= dist;
                while (distOffArr <= 1.0f)
                {
                    Vector3 pos = start + distOffArr * diff;
                    Gizmos.DrawSphere(pos, 3.0f);
                    distOffArr += percentadd;
                }

                distOffArr = (distOffArr - 1.0f) * dist;
                start += diff;
            }
        }
	}
}
