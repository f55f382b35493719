/*
 * Holds the bindable state for one item-combining slot: an empty flag, the item's material and
 * level, and the UIInvItem placed in it. Each is kept in a readonly EZData Property behind a
 * forwarding C# property.
 */
using UnityEngine;
using EZData;

public class UICombineItemSlot : Context
{
    /// <summary>
    /// SlotEmpty is not derived from ItemEquipped. Clearing a slot means setting SlotEmpty and also
    /// resetting ItemEquipped, ItemMaterial and ItemLevel, or the view may keep showing the
    /// previous item's data.
    /// </summary>
    readonly Property<bool> _privateSlotEmptyProperty = new Property<bool>();
    readonly Property<Material> _privateItemMaterialProperty = new Property<Material>();
    readonly Property<int> _privateItemLevelProperty = new Property<int>();
    readonly Property<UIInvItem> _privateItemEquippedProperty = new Property<UIInvItem>();

    public Property<bool> SlotEmptyProperty { get { return _privateSlotEmptyProperty; } }
    public bool SlotEmpty { get { return SlotEmptyProperty.GetValue(); } set { SlotEmptyProperty.SetValue(value); } }

    public Property<Material> ItemMaterialProperty { get { return _privateItemMaterialProperty; } }
    public Material ItemMaterial { get { return ItemMaterialProperty.GetValue(); } set { ItemMaterialProperty.SetValue(value); } }

    public Property<int> ItemLevelProperty { get { return _privateItemLevelProperty; } }
    public int ItemLevel { get { return ItemLevelProperty.GetValue(); } set { ItemLevelProperty.SetValue(value); } }

    public Property<UIInvItem> ItemEquippedProperty { get { return _privateItemEquippedProperty; } }
    public UIInvItem ItemEquipped { get { return ItemEquippedProperty.GetValue(); } set { ItemEquippedProperty.SetValue(value); } }
}
