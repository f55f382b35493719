/*
 * Singleton that creates the popup data context in Awake, attaches it to the assigned view and
 * fills the default item, sprite, version and, in QA builds, ID values. SetGainedItem and
 * SetOfferItem change the existing item objects in place.
 */
using UnityEngine;

//==============================================================================
/**
 * 	class PopupViewModel
 *
 ***/
//==============================================================================

public class PopupViewModel : MonoSingleton<PopupViewModel>
{
	public NguiRootContext View;
	public PopupContext Context;


	//==========================================================================

	//==========================================================================

	protected override void Awake()
	{
		base.Awake();

		// The context must exist before any SetGainedItem or SetOfferItem call, and View must
		// already be assigned.
		Context = new PopupContext();
		View.SetContext(Context);

		Context.GainedItem = new UIItemGained();
		Context.OfferedItem = new UIItemGained();
		Context.VersionString = JALVANEXMiscTools.GetBundleVersion();
		Context.GainedItemBoxSprite = "Item";
		if(JALVANEXMiscTools.IsQABuild())
		{
			Context.UIDString = JALVANEXMiscTools.GetUniqueID();
		}
	}

	/// <summary>
	/// Copies the item into the existing UIItemGained instead of replacing it.
	/// </summary>
	public void SetGainedItem( InventoryItem item )
	{
		Context.GainedItem.SetFromItem( item );
	}

	public void SetOfferItem( InventoryItem item )
	{
		Context.OfferedItem.SetFromItem( item );
	}

}
