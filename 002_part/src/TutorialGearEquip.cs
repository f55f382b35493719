/*
 * While fewer than minEquipped items are equipped, this step turns itself off and reactivates
 * m_prevTutorial, which sends the player back one step; the base Update still runs afterwards.
 */
using UnityEngine;

public class TutorialGearEquip : TutorialMenuButton 
{
	
	public int minEquipped;
	public TutorialBase m_prevTutorial;
	
	public override void Update ()
	{
		if(PlayerStats.Instance.m_inventory.CountEquipped() < minEquipped)
		{
			gameObject.SetActive(false);
			enabled = false;

			m_prevTutorial.gameObject.SetActive(true);
			m_prevTutorial.enabled = true;
		}
		
		base.Update ();
	}
	
}
