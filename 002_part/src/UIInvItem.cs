/*
 * Extends the gained-item row with inventory state, filling the extra fields from an InventoryItem
 * after the base class has filled its own.
 */
using UnityEngine;
using EZData;

public class UIInvItem : UIItemGained
{
	readonly Property<bool> _privateisEquippedProperty = new Property<bool>();
	
	public Property<bool> isEquippedProperty { get { return _privateisEquippedProperty; } }
	
	public bool isEquipped { get { return isEquippedProperty.GetValue(); } set { isEquippedProperty.SetValue(value); } }

	readonly Property<string> _privateExpToNextLevelProperty = new Property<string>();
	
	public Property<string> ExpToNextLevelProperty { get { return _privateExpToNextLevelProperty; } }
	
	/// <summary>
	/// Set-only: a value of zero or below shows as MAX and anything else as its number, so 0
	/// becomes "MAX" and 250 becomes "250".
	/// </summary>
	public int ExpToNextLevel
	{
		set
		{
			if (value <= 0)
			{
				ExpToNextLevelProperty.SetValue("MAX");
			}
			else
			{
				ExpToNextLevelProperty.SetValue(value.ToString());
			}
		}
	} 

	readonly Property<float> _privateExpProgressToNextLevelPercentageProperty = new Property<float>();
	
	public Property<float> ExpProgressToNextLevelPercentageProperty { get { return _privateExpProgressToNextLevelPercentageProperty; } }
	
	public float ExpProgressToNextLevelPercentage { get { return ExpProgressToNextLevelPercentageProperty.GetValue(); } set { ExpProgressToNextLevelPercentageProperty.SetValue(value); } }

	readonly Property<bool> _privateSelectedForCombineProperty = new Property<bool>();
	
	public Property<bool> SelectedForCombineProperty { get { return _privateSelectedForCombineProperty; } }
	
	public bool SelectedForCombine { get { return SelectedForCombineProperty.GetValue(); } set { SelectedForCombineProperty.SetValue(value); } }

	readonly Property<bool> _privateIsNewItemProperty = new Property<bool>();
	
	public Property<bool> IsNewItemProperty { get { return _privateIsNewItemProperty; } }
	
	public bool IsNewItem { get { return IsNewItemProperty.GetValue(); } set { IsNewItemProperty.SetValue(value); } }
	
	public override void SetFromItem(InventoryItem item)
	{
		// The item must not be null; the base fill runs first, then the XP, equip and new-item
		// fields are set.
		base.SetFromItem(item);
		ExpToNextLevel = item.XPToNextLevel;
		// The bar is kept at 0.01 or more, so 0 becomes 0.01 while 0.5 stays 0.5.
		ExpProgressToNextLevelPercentage = Mathf.Max(item.XPPercentageOfCurrentLevel, 0.01f);
		// Equipped means any slot other than Inventory.Slot.INVALID.
		isEquipped = item.EquippedSlot == Inventory.Slot.INVALID ? false : true;
		IsNewItem = ItemData.IsNew;
	}
	

}
