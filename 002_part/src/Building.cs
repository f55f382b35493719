/*
 * Runs a building search. StartSearch resets the countdown and every Room, links each room back to
 * this building and hides the first VIP. Update drains the timer and reports its fraction to the
 * HUD, and EndSearch shows the VIP again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Building : MonoBehaviour
{
	public List<Room> m_rooms;
	public HUDViewModel m_hvm;
	public float m_timeRemaining;
	public float m_damagePerSecond;
	
	private float m_initialTimeRemaining;

	private HumanVIP m_player;
	private bool m_searching;
	
	private HUDUi m_hudUI;
	
	public void Awake()
	{
		m_hudUI = m_hvm.Context;
		m_initialTimeRemaining = m_timeRemaining;
	}
	
	public void Update()
	{
		if (m_searching)
		{
			m_timeRemaining -= Time.deltaTime;
			// Once the timer reaches zero, the VIP is damaged on every frame until EndSearch stops
			// the search.
			if (m_timeRemaining <= 0f)
			{
				m_player.TakeDamagePerSecond(m_damagePerSecond, null);
			}
			m_hudUI.RoomTimerPercent = m_timeRemaining / m_initialTimeRemaining;
		}
	}
	
	public void StartSearch()
	{
		m_timeRemaining = m_initialTimeRemaining;
		m_searching = true;
		for(int i = 0; i < m_rooms.Count; i++)
		{
			m_rooms[i].Reset();
			m_rooms[i].m_building = this;
		}
		
		m_player = MonoSingleton<LevelSetup>.Instance.GetVIP(0); 
		m_player.gameObject.SetActive(false);

		m_hudUI.TotalRoomTimer = Mathf.RoundToInt(m_initialTimeRemaining);
	}
	
	public void EndSearch()
	{
		m_player.gameObject.SetActive(true);
		m_searching = false;
	}
	
	
}
