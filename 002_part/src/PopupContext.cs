/*
 * Holds the values a popup screen binds to, each kept in its own EZData Property<T> created along
 * with the context. Every value has two accessors: an XProperty getter that returns the Property
 * object itself, which binders can subscribe to, and a plain getter and setter that go through
 * GetValue and SetValue. PopupViewModel creates one instance, hands it to its view and fills
 * several of the values.
 */
using EZData;
using UnityEngine;

//==============================================================================
//
// class  PopupContext
//
//==============================================================================
public class PopupContext : Context
{

	/// <summary>
	/// These fields are readonly, so each Property object stays the same for the context's lifetime
	/// and only its stored value changes.
	/// </summary>
	readonly Property<UIItemGained> _privateGainedItemProperty = new Property<UIItemGained>();
	readonly Property<string> _privateGainedItemBoxSprite = new Property<string>();
	readonly Property<string> _privateSpecialOfferTimeLeft = new Property<string>();
	readonly Property<UIItemGained> _privateOfferedItemProperty = new Property<UIItemGained>();
	readonly Property<string> _privateVersionString = new Property<string>();
	readonly Property<string> _privateUIDStringProperty = new Property<string>();
	readonly Property<string> _privateRefillStaminaButtonProperty = new Property<string>();
	readonly Property<string> _privateRefillStaminaTitleProperty = new Property<string>();
	readonly Property<int> _privateRefillStaminaAmountProperty = new Property<int>();
	readonly Property<bool> _privateSpecialOfferIsNoobOfferProperty = new Property<bool>();
	readonly Property<int> _privateKillAmountProperty = new Property<int>();
	readonly Property<string> _privateSpecialPowerupSpriteProperty = new Property<string>();
	readonly Property<bool> _privateSpecialPowerupIsLockedProperty = new Property<bool>();

	/// <summary>
	/// The setter replaces the stored UIItemGained. PopupViewModel sets it once in Awake and
	/// afterwards changes the object's contents through SetFromItem, so the stored reference stays
	/// the same.
	/// </summary>
	public Property<UIItemGained> GainedItemProperty { get { return _privateGainedItemProperty; } }
	public UIItemGained GainedItem { get { return GainedItemProperty.GetValue(); } set { GainedItemProperty.SetValue(value); } }

	/// <summary>
	/// PopupViewModel.Awake sets this to "Item".
	/// </summary>
	public Property<string> GainedItemBoxSpriteProperty { get { return _privateGainedItemBoxSprite; } }
	public string GainedItemBoxSprite { get { return GainedItemBoxSpriteProperty.GetValue(); } set { GainedItemBoxSpriteProperty.SetValue(value); } }

	/// <summary>
	/// Stored as ready-made text, and nothing here formats or counts it down.
	/// </summary>
	public Property<string> SpecialOfferTimeLeftProperty { get { return _privateSpecialOfferTimeLeft; } }
	public string SpecialOfferTimeLeft { get { return SpecialOfferTimeLeftProperty.GetValue(); } set { SpecialOfferTimeLeftProperty.SetValue(value); } }

	/// <summary>
	/// Handled the same way as GainedItem: created in PopupViewModel.Awake and then filled through
	/// SetFromItem.
	/// </summary>
	public Property<UIItemGained> OfferedItemProperty { get { return _privateOfferedItemProperty; } }
	public UIItemGained OfferedItem { get { return OfferedItemProperty.GetValue(); } set { OfferedItemProperty.SetValue(value); } }

	/// <summary>
	/// Filled from JALVANEXMiscTools.GetBundleVersion in PopupViewModel.Awake.
	/// </summary>
	public Property<string> VersionStringProperty { get { return _privateVersionString; } }
	public string VersionString { get { return VersionStringProperty.GetValue(); } set { VersionStringProperty.SetValue(value); } }
	
	/// <summary>
	/// PopupViewModel.Awake sets this from GetUniqueID when IsQABuild returns true, and otherwise
	/// leaves it untouched.
	/// </summary>
	public Property<string> UIDStringProperty { get { return _privateUIDStringProperty; } }
	public string UIDString { get { return UIDStringProperty.GetValue(); } set { UIDStringProperty.SetValue(value); } }
	
	public Property<string> RefillStaminaButtonProperty { get { return _privateRefillStaminaButtonProperty; } }
	public string RefillStaminaButton { get { return RefillStaminaButtonProperty.GetValue(); } set { RefillStaminaButtonProperty.SetValue(value); } }
	
	public Property<string> RefillStaminaTitleProperty { get { return _privateRefillStaminaTitleProperty; } }
	public string RefillStaminaTitle { get { return RefillStaminaTitleProperty.GetValue(); } set { RefillStaminaTitleProperty.SetValue(value); } }
	
	/// <summary>
	/// Nothing in this class sets the int and bool values, so they hold whatever Property&lt;T&gt;
	/// starts with until a caller writes them.
	/// </summary>
	public Property<int> RefillStaminaAmountProperty { get { return _privateRefillStaminaAmountProperty; } }
	public int RefillStaminaAmount { get { return RefillStaminaAmountProperty.GetValue(); } set { RefillStaminaAmountProperty.SetValue(value); } }
	
	/// <summary>
	/// Plain flag that binders such as a BOOLEAN check can read.
	/// </summary>
	public Property<bool> SpecialOfferIsNoobOfferProperty { get { return _privateSpecialOfferIsNoobOfferProperty; } }
	public bool SpecialOfferIsNoobOffer { get { return SpecialOfferIsNoobOfferProperty.GetValue(); } set { SpecialOfferIsNoobOfferProperty.SetValue(value); } }
	
	public Property<int> KillAmountProperty { get { return _privateKillAmountProperty; } }
	public int KillAmount { get { return KillAmountProperty.GetValue(); } set { KillAmountProperty.SetValue(value); } }
	
	public Property<string> SpecialPowerupSpriteProperty { get { return _privateSpecialPowerupSpriteProperty; } }
	public string SpecialPowerupSprite { get { return SpecialPowerupSpriteProperty.GetValue(); } set { SpecialPowerupSpriteProperty.SetValue(value); } }
	
	/// <summary>
	/// Plain flag that binders such as a BOOLEAN check can read.
	/// </summary>
	public Property<bool> SpecialPowerupIsLockedProperty { get { return _privateSpecialPowerupIsLockedProperty; } }
	public bool SpecialPowerupIsLocked { get { return SpecialPowerupIsLockedProperty.GetValue(); } set { SpecialPowerupIsLockedProperty.SetValue(value); } }
	
}
