/*
 * Extends the gained-item row to describe an equipment slot: whether it is empty, which slot it
 * is, whether it is selected or locked, and the rank text shown for unlocking it.
 */
using UnityEngine;
using EZData;

public class UIPlayerInventoryEquipSlots : UIItemGained
{
	readonly Property<bool> _privateisEmptyProperty = new Property<bool>();
	
	public Property<bool> isEmptyProperty { get { return _privateisEmptyProperty; } }
	
	public bool isEmpty { get { return isEmptyProperty.GetValue(); } set { isEmptyProperty.SetValue(value); } }

	/// <summary>
	/// SlotType holds an Inventory.Slot value, the same enum that UIInvItem compares
	/// InventoryItem.EquippedSlot against.
	/// </summary>
	readonly Property<Inventory.Slot> _privateSlotTypeProperty = new Property<Inventory.Slot>();
	
	public Property<Inventory.Slot> SlotTypeProperty { get { return _privateSlotTypeProperty; } }
	
	public Inventory.Slot SlotType { get { return SlotTypeProperty.GetValue(); } set { SlotTypeProperty.SetValue(value); } }
	
	readonly Property<bool> _privateIsSelectedProperty = new Property<bool>();
	
	public Property<bool> IsSelectedProperty { get { return _privateIsSelectedProperty; } }
	
	public bool IsSelected { get { return IsSelectedProperty.GetValue(); } set { IsSelectedProperty.SetValue(value); } }
	
	
	/// <summary>
	/// Locked and empty are independent flags; nothing here keeps them consistent.
	/// </summary>
	readonly Property<bool> _privateSlotLockedProperty = new Property<bool>();
	
	public Property<bool> SlotLockedProperty { get { return _privateSlotLockedProperty; } }
	
	public bool SlotLocked { get { return SlotLockedProperty.GetValue(); } set { SlotLockedProperty.SetValue(value); } }
	
	
	/// <summary>
	/// The unlock rank is a string, so the caller formats the number before setting it.
	/// </summary>
	readonly Property<string> _privateRankToUnlockSlotProperty = new Property<string>();
	
	public Property<string> RankToUnlockSlotProperty { get { return _privateRankToUnlockSlotProperty; } }
	
	public string RankToUnlockSlot { get { return RankToUnlockSlotProperty.GetValue(); } set { RankToUnlockSlotProperty.SetValue(value); } }

}
