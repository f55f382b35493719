/*
 * Holds the bindable state for one powerup entry, used by MainMenuUi both for the powerup list and
 * for the powerup screen slots. It carries a name, description, sprite name, cost, two counts and
 * three flags. Each value sits in a readonly EZData Property, exposed through an XProperty
 * accessor for binding and a plain property that forwards to GetValue and SetValue.
 */
using UnityEngine;
using EZData;

public class UIPowerupItem : Context
{
    readonly Property<string> _privatePowerupNameProperty = new Property<string>();
    /// <summary>
    /// SlotOpen, PowerupEquipped and Locked are independent booleans. Nothing here stops an entry
    /// from being both Locked and PowerupEquipped, for example, so callers decide which
    /// combinations are valid for list entries and for screen slots.
    /// </summary>
    readonly Property<bool> _privateSlotOpenProperty = new Property<bool>();
    readonly Property<bool> _privatePowerupEquippedProperty = new Property<bool>();
    /// <summary>
    /// The owned count and the purchase count are separate ints with no range check. A negative
    /// value would be stored and shown as given, and neither count is updated when the other
    /// changes.
    /// </summary>
    readonly Property<int> _privatePowerupOwnedNumProperty = new Property<int>();
    readonly Property<string> _privatePowerupDescProperty = new Property<string>();
    /// <summary>
    /// The sprite is held as a name string rather than a sprite object, so the bound view resolves
    /// it. A name that matches nothing is not detected here.
    /// </summary>
    readonly Property<string> _privatePowerupSpriteProperty = new Property<string>();
    /// <summary>
    /// Cost is an int, while MainMenuUi keeps its other prices as preformatted strings. This value
    /// therefore reaches the view as a raw number.
    /// </summary>
    readonly Property<int> _privatePowerupCostProperty = new Property<int>();
    readonly Property<int> _privatePowerupNumOfPurchaseProperty = new Property<int>();
    readonly Property<bool> _privateLockedProperty = new Property<bool>();

    public Property<string> PowerupNameProperty { get { return _privatePowerupNameProperty; } }
    public string PowerupName { get { return PowerupNameProperty.GetValue(); } set { PowerupNameProperty.SetValue(value); } }

    public Property<bool> SlotOpenProperty { get { return _privateSlotOpenProperty; } }
    public bool SlotOpen { get { return SlotOpenProperty.GetValue(); } set { SlotOpenProperty.SetValue(value); } }

    public Property<bool> PowerupEquippedProperty { get { return _privatePowerupEquippedProperty; } }
    public bool PowerupEquipped { get { return PowerupEquippedProperty.GetValue(); } set { PowerupEquippedProperty.SetValue(value); } }

    public Property<int> PowerupOwnedNumProperty { get { return _privatePowerupOwnedNumProperty; } }
    public int PowerupOwnedNum { get { return PowerupOwnedNumProperty.GetValue(); } set { PowerupOwnedNumProperty.SetValue(value); } }

    public Property<string> PowerupDescProperty { get { return _privatePowerupDescProperty; } }
    public string PowerupDesc { get { return PowerupDescProperty.GetValue(); } set { PowerupDescProperty.SetValue(value); } }

    public Property<string> PowerupSpriteProperty { get { return _privatePowerupSpriteProperty; } }
    public string PowerupSprite { get { return PowerupSpriteProperty.GetValue(); } set { PowerupSpriteProperty.SetValue(value); } }

    public Property<int> PowerupCostProperty { get { return _privatePowerupCostProperty; } }
    public int PowerupCost { get { return PowerupCostProperty.GetValue(); } set { PowerupCostProperty.SetValue(value); } }

    public Property<int> PowerupNumOfPurchaseProperty { get { return _privatePowerupNumOfPurchaseProperty; } }
    public int PowerupNumOfPurchase { get { return PowerupNumOfPurchaseProperty.GetValue(); } set { PowerupNumOfPurchaseProperty.SetValue(value); } }

    public Property<bool> LockedProperty   { get { return _privateLockedProperty; } }
    public bool Locked { get { return LockedProperty.GetValue(); } set { LockedProperty.SetValue(value); }  }
}
