/*
 * Turns an inventory item into display fields for an item card: name, rarity, level, cost,
 * material, slot icon, three stat lines with colors, a level requirement with its color and a
 * rare-text flag. SetFromItem computes every field from the item and the player's current level,
 * then stores them in EZData properties that bound widgets read; each plain property reads and
 * writes its readonly Property object. HUDViewModel gives the HUD two instances of this class, one
 * for gained items and one for picked-up items.
 */
using EZData;
using System;
using UnityEngine;
public class UIItemGained : Context {
	/// <summary>
	/// Holds the source item; SetFromItem writes it last, and sets it to null for a null item.
	/// </summary>
	private readonly EZData.Property<InventoryItem> _privateItemDataProperty = new Property<InventoryItem>();
	private readonly EZData.Property<string> _privateItemNameProperty = new Property<string>();
	private readonly EZData.Property<string> _privateItemRarityNameProperty = new Property<string>();
	private readonly EZData.Property<int> _privateItemLevelProperty = new Property<int>();
	private readonly EZData.Property<Material> _privateItemMaterialProperty = new Property<Material>();
	private readonly EZData.Property<int> _privateItemCostProperty = new Property<int>();
	private readonly EZData.Property<bool> _privateRequestedItemProperty = new Property<bool>();
	private readonly EZData.Property<Color> _privateItemColorProperty = new Property<Color>();
	private readonly EZData.Property<string> _privateItemTypeSpriteProperty = new Property<string>();
	private readonly EZData.Property<string> _privatePrimaryItemAttributeProperty = new Property<string>();
	private readonly EZData.Property<Color> _privatePrimaryItemAttributeColorProperty = new Property<Color>();
	private readonly EZData.Property<string> _privateSecondaryItemAttributeProperty = new Property<string>();
	private readonly EZData.Property<Color> _privateSecondaryItemAttributeColorProperty = new Property<Color>();
	private readonly EZData.Property<string> _privateTertiaryItemAttributeProperty = new Property<string>();
	private readonly EZData.Property<Color> _privateTertiaryItemAttributeColorProperty = new Property<Color>();
	private readonly EZData.Property<int> _privateRequiredPlayerLevelProperty = new Property<int>();
	private readonly EZData.Property<Color> _privateRequiredPlayerLevelColorProperty = new Property<Color>();
	private readonly EZData.Property<bool> _privateRareGainedTextDisplayProperty = new Property<bool>();
	public UIItemGained() {
	}
	/// <summary>
	/// Fills every display property from item in one pass; being virtual, a subclass can replace
	/// how an item maps to display fields.
	/// </summary>
	public virtual void SetFromItem(InventoryItem item)
	{
		// For null, only ItemData is cleared; every other property keeps the previous item's
		// values, so only ItemData tells whether the remaining fields are current.
		if (item == null)
		{
			this.ItemData = null;
			return;
		}
		// Exactly three stat slots are read, indexes 0 to 2, which land in the primary, secondary
		// and tertiary fields below; stats beyond index 2 are not shown.
		string[] statStrings = new string[3];
		UnityEngine.Color[] statColors = new UnityEngine.Color[3];
		int statIndex = 0;
		while (statIndex < 3)
		{
			// Each stat gets the positive color when the item reports that stat as beneficial,
			// otherwise the negative color, so the color depends only on IsStatBeneficial, not on
			// the display string.
			if (item.IsStatBeneficial(statIndex))
			{
				statColors[statIndex] = InventoryItem.kPositiveColor;
			}
			else
			{
				statColors[statIndex] = InventoryItem.kNegativeColor;
			}
			statStrings[statIndex] = item.GetStatDisplayString(statIndex);
			statIndex++;
		}
		UnityEngine.Color levelColor;
		// Strictly greater means too high: requirement 12 at player level 10 gives the over color,
		// while 10 at level 10 gives the under color, so meeting the level exactly counts as
		// allowed.
		if (item.PlayerLevelReq > AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel())
		{
			levelColor = InventoryItem.kRequiredLevelOverColor;
		}
		else
		{
			levelColor = InventoryItem.kRequiredLevelUnderColor;
		}
		bool showRareText = false;
		if (item.PrimaryRarity.ShouldDisplay)
		{
			showRareText = true;
		}
		// Slots are tested in a fixed order, head, torso, feet, MISC1, MISC2, MISC3, and the first
		// match wins: an item allowed in both torso and MISC1 gets the shirt icon.
		var slotSprite = string.Empty;
		if (item.AllowedSlots.Contains(Inventory.Slot.HEAD))
		{
			slotSprite = "InvIcon_hat";
		}
		else
		{
			if (item.AllowedSlots.Contains(Inventory.Slot.TORSO))
			{
				slotSprite = "InvIcon_shirt";
			}
			else
			{
				if (item.AllowedSlots.Contains(Inventory.Slot.FEET))
				{
					slotSprite = "InvIcon_shoes";
				}
				else
				{
					if (item.AllowedSlots.Contains(Inventory.Slot.MISC1))
					{
						slotSprite = "InvIcon_pocket";
					}
					else
					{
						if (item.AllowedSlots.Contains(Inventory.Slot.MISC2))
						{
							slotSprite = "InvIcon_healing";
						}
						else
						{
							if (item.AllowedSlots.Contains(Inventory.Slot.MISC3))
							{
								slotSprite = "InvIcon_hands";
							}
							else
							{
								// With none of the six slots the icon stays empty and only a
								// warning is logged; the rest of the fields are still filled.
								UnityEngine.Debug.LogWarning("No slot found on item! Shouldn't be possible! Run for your life!");
							}
						}
					}
				}
			}
		}
		// All values are computed before any property is set, so each property is written once per
		// call.
		this.ItemName = item.FullName;
		this.ItemRarityName = (string)item.PrimaryRarity.Name;
		this.ItemColor = item.NameColor;
		this.PrimaryItemAttribute = statStrings[0];
		this.PrimaryItemAttributeColor = statColors[0];
		this.SecondaryItemAttribute = statStrings[1];
		this.SecondaryItemAttributeColor = statColors[1];
		this.TertiaryItemAttribute = statStrings[2];
		this.TertiaryItemAttributeColor = statColors[2];
		this.ItemCost = item.TotalValue;
		this.RareGainedTextDisplay = showRareText;
		// Any requested mark from a previous item is cleared; nothing in this method sets it to
		// true.
		this.RequestedItem = false;
		this.ItemMaterial = item.ItemMaterial;
		this.ItemTypeSprite = slotSprite;
		this.RequiredPlayerLevel = item.PlayerLevelReq;
		this.RequiredPlayerLevelColor = levelColor;
		this.ItemLevel = item.Level;
		// Written last, so by the time ItemData changes every other property already holds this
		// item's values.
		this.ItemData = item;
	}
	public Property<InventoryItem> ItemDataProperty {
		get {
			return this._privateItemDataProperty;
		}
	}
	public InventoryItem ItemData {
		get {
			return this.ItemDataProperty.GetValue();
		}
		set {
			this.ItemDataProperty.SetValue(value);
		}
	}
	public Property<string> ItemNameProperty {
		get {
			return this._privateItemNameProperty;
		}
	}
	public string ItemName {
		get {
			return this.ItemNameProperty.GetValue();
		}
		set {
			this.ItemNameProperty.SetValue(value);
		}
	}
	public Property<string> ItemRarityNameProperty {
		get {
			return this._privateItemRarityNameProperty;
		}
	}
	public string ItemRarityName {
		get {
			return this.ItemRarityNameProperty.GetValue();
		}
		set {
			this.ItemRarityNameProperty.SetValue(value);
		}
	}
	public Property<int> ItemLevelProperty {
		get {
			return this._privateItemLevelProperty;
		}
	}
	public int ItemLevel {
		get {
			return this.ItemLevelProperty.GetValue();
		}
		set {
			this.ItemLevelProperty.SetValue(value);
		}
	}
	public Property<Material> ItemMaterialProperty {
		get {
			return this._privateItemMaterialProperty;
		}
	}
	public Material ItemMaterial {
		get {
			return this.ItemMaterialProperty.GetValue();
		}
		set {
			this.ItemMaterialProperty.SetValue(value);
		}
	}
	public Property<int> ItemCostProperty {
		get {
			return this._privateItemCostProperty;
		}
	}
	/// <summary>
	/// Copied from the item's TotalValue with no adjustment.
	/// </summary>
	public int ItemCost {
		get {
			return this.ItemCostProperty.GetValue();
		}
		set {
			this.ItemCostProperty.SetValue(value);
		}
	}
	public Property<bool> RequestedItemProperty {
		get {
			return this._privateRequestedItemProperty;
		}
	}
	/// <summary>
	/// SetFromItem always writes false; only a direct set through this property makes it true.
	/// </summary>
	public bool RequestedItem {
		get {
			return this.RequestedItemProperty.GetValue();
		}
		set {
			this.RequestedItemProperty.SetValue(value);
		}
	}
	public Property<Color> ItemColorProperty {
		get {
			return this._privateItemColorProperty;
		}
	}
	public Color ItemColor {
		get {
			return this.ItemColorProperty.GetValue();
		}
		set {
			this.ItemColorProperty.SetValue(value);
		}
	}
	public Property<string> ItemTypeSpriteProperty {
		get {
			return this._privateItemTypeSpriteProperty;
		}
	}
	/// <summary>
	/// Empty string when SetFromItem found none of the six known slots.
	/// </summary>
	public string ItemTypeSprite {
		get {
			return this.ItemTypeSpriteProperty.GetValue();
		}
		set {
			this.ItemTypeSpriteProperty.SetValue(value);
		}
	}
	public Property<string> PrimaryItemAttributeProperty {
		get {
			return this._privatePrimaryItemAttributeProperty;
		}
	}
	public string PrimaryItemAttribute {
		get {
			return this.PrimaryItemAttributeProperty.GetValue();
		}
		set {
			this.PrimaryItemAttributeProperty.SetValue(value);
		}
	}
	public Property<Color> PrimaryItemAttributeColorProperty {
		get {
			return this._privatePrimaryItemAttributeColorProperty;
		}
	}
	/// <summary>
	/// Primary, secondary and tertiary map to stat indexes 0, 1 and 2.
	/// </summary>
	public Color PrimaryItemAttributeColor {
		get {
			return this.PrimaryItemAttributeColorProperty.GetValue();
		}
		set {
			this.PrimaryItemAttributeColorProperty.SetValue(value);
		}
	}
	public Property<string> SecondaryItemAttributeProperty {
		get {
			return this._privateSecondaryItemAttributeProperty;
		}
	}
	public string SecondaryItemAttribute {
		get {
			return this.SecondaryItemAttributeProperty.GetValue();
		}
		set {
			this.SecondaryItemAttributeProperty.SetValue(value);
		}
	}
	public Property<Color> SecondaryItemAttributeColorProperty {
		get {
			return this._privateSecondaryItemAttributeColorProperty;
		}
	}
	public Color SecondaryItemAttributeColor {
		get {
			return this.SecondaryItemAttributeColorProperty.GetValue();
		}
		set {
			this.SecondaryItemAttributeColorProperty.SetValue(value);
		}
	}
	public Property<string> TertiaryItemAttributeProperty {
		get {
			return this._privateTertiaryItemAttributeProperty;
		}
	}
	public string TertiaryItemAttribute {
		get {
			return this.TertiaryItemAttributeProperty.GetValue();
		}
		set {
			this.TertiaryItemAttributeProperty.SetValue(value);
		}
	}
	public Property<Color> TertiaryItemAttributeColorProperty {
		get {
			return this._privateTertiaryItemAttributeColorProperty;
		}
	}
	public Color TertiaryItemAttributeColor {
		get {
			return this.TertiaryItemAttributeColorProperty.GetValue();
		}
		set {
			this.TertiaryItemAttributeColorProperty.SetValue(value);
		}
	}
	public Property<int> RequiredPlayerLevelProperty {
		get {
			return this._privateRequiredPlayerLevelProperty;
		}
	}
	/// <summary>
	/// Raw requirement number; whether the player meets it is carried by RequiredPlayerLevelColor.
	/// </summary>
	public int RequiredPlayerLevel {
		get {
			return this.RequiredPlayerLevelProperty.GetValue();
		}
		set {
			this.RequiredPlayerLevelProperty.SetValue(value);
		}
	}
	public Property<Color> RequiredPlayerLevelColorProperty {
		get {
			return this._privateRequiredPlayerLevelColorProperty;
		}
	}
	public Color RequiredPlayerLevelColor {
		get {
			return this.RequiredPlayerLevelColorProperty.GetValue();
		}
		set {
			this.RequiredPlayerLevelColorProperty.SetValue(value);
		}
	}
	public Property<bool> RareGainedTextDisplayProperty {
		get {
			return this._privateRareGainedTextDisplayProperty;
		}
	}
	/// <summary>
	/// Mirrors the primary rarity's ShouldDisplay as of the last non-null SetFromItem call.
	/// </summary>
	public bool RareGainedTextDisplay {
		get {
			return this.RareGainedTextDisplayProperty.GetValue();
		}
		set {
			this.RareGainedTextDisplayProperty.SetValue(value);
		}
	}
}
