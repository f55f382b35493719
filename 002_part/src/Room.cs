/*
 * Times the search of one room. Reset draws a random search time, and Update counts it down only
 * between StartSearch and StopSearch while tinting the room. When the search finishes, the room
 * turns green and hands out either an inventory item or a pizza pickup.
 */
using UnityEngine;

public class Room : MonoBehaviour
{
	public float m_searchTime;
	
	private Material m_mat;
	private bool m_searching;
	private float m_totalSearchTime;
	private float m_initialSearchTime;

	public static System.Action<InventoryItem, Vector3> s_onItemGet;

	[HideInInspector]
	public Building m_building;
	
	public bool IsSearched
	{
		get { return m_searchTime <= 0f; }
	}
	
	void Awake()
	{
		// Captured in Awake, before Start's Reset scales the search time, so each Reset starts
		// from the inspector value.
		m_initialSearchTime = m_searchTime;
	}
	
	// Use this for initialization
	void Start ()
	{
		m_mat = transform.GetChild(0).renderer.material;
		Reset();
	}
	
	public void Reset()
	{
		m_searchTime = m_initialSearchTime;
		m_searchTime *= Random.Range(0.3f, 1.5f);
		m_searching = false;
		m_totalSearchTime = m_searchTime;
		if(m_mat != null)
		{
			m_mat.color = Color.white;
		}
	}
	
	void OnDestroy()
	{
		GameObject.Destroy(m_mat);
	}
	
	// Update is called once per frame
	public void Update ()
	{
		if(m_searching)
		{
			m_searchTime -= Time.deltaTime;
			if (IsSearched)
			{
				m_searching = false;
				m_searchTime = 0f;
				m_mat.color = Color.green;
				// The item roll wins with chance m_initialSearchTime / 2, so a 1-second room gives
				// 50% and rooms of 2 seconds or more always roll for an item.
				if (Random.Range(0f, 2f) < m_initialSearchTime)
				{
					//gib powerup
					InventoryItem.RollForItem(delegate(InventoryItem item)
					{
						Debug.Log("GOT ITEM" + item.FullName);
						AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AddToInventory(item);
						if (s_onItemGet != null)
							s_onItemGet(item, Vector3.zero);
					});
				}
				else
				{
					MonoSingleton<PizzaSpawnManager>.Instance.PickupRandomItem();
				}
			}
			else
			{
				// The ratio falls from 1 to 0, so the room fades from white toward red as the
				// search nears its end.
				m_mat.color = Color.Lerp(Color.red, Color.white, m_searchTime/m_totalSearchTime);
			}
		}
	}
	
	public void StartSearch()
	{
		if(IsSearched==false)
		{
			m_searching = true;
		}
	}
	
	public void StopSearch()
	{
		m_searching = false;
	}
}
