/*
 * Inventory-item step that, after the base setup, watches every object in the inventory grid, so a
 * click on any item passes CheckTutorialActive.
 */
using UnityEngine;

public class TutorialMenu_InventoryItemButton : TutorialMenuButton 
{
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		m_watchedButtons = MonoSingleton<MainMenuControl>.Instance.m_invControl.m_itemGrid.GetGridObjects();
	}
}
