using UnityEngine;

public class ItemPickup : PickupBase {

	void OnEnable()
	{
		// Do nothing, but keep the collider disabled until this is landed.
		collider.enabled = false;
	}

	/// Handles it being collected! Creates an actuall InventoryItem!
	override public void OnCollect(PickupCollector collector) {	
		// The pickup collider stays off until OnLanded, so items still falling cannot be
		// collected.
		base.OnCollect(collector);

		InGameHUDControl.Instance.m_HUDViewModel.Context.InvItemsPickedUp++;

		// The HUD effect plays only for the first item picked up in this run.
		if (InGameHUDControl.Instance.m_HUDViewModel.Context.InvItemsPickedUp == 1)
		{
			InGameHUDControl.Instance.CollectItemEffect();
		}

		// we have to do a "catch-up" when an item drops, don't reward a duplicate.
		bool bCatchup = JALVANEXPlayer.Instance.PlayerExtra["GotFirstItem"].AsInt() < 2;
		if (bCatchup)
		{
			JALVANEXPlayer.Instance.PlayerExtra["GotFirstItem"].SetValue(2);
		}

		if (bCatchup)
		{
			InventoryItem.LocalRollForItem(ReceiveInventoryItem, Rarity.GetRarity(RarityIndex.BETTER));
		}
		else
		{
			InventoryItem.RollForItem(ReceiveInventoryItem);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// The item may arrive after this pickup is destroyed, so the HUD is checked through Exists.
	/// </summary>
	void ReceiveInventoryItem(InventoryItem item) {
		//At this point we should have our item!
		if (InGameHUDControl.Exists() && InGameHUDControl.Instance.m_HUDViewModel.Context.InvItemsPickedUp > 0)
		{
			InGameHUDControl.Instance.m_HUDViewModel.Context.InvItemPickedUpItem.SetFromItem(item);
		}
	}

	public void OnLanded() {
		collider.enabled = true;
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).rotation = Quaternion.identity;
		}
	}

}
