/*
 * Gathers the bindable values the main menu shows into one EZData Context. These cover player
 * profile and currency figures, stamina and experience progress, lifetime stats, endless-mode
 * unlock state, item-combining state, and lists for inventory, powerups, achievements, missions,
 * leaderboard, area buttons and calendar months. Each scalar sits in a readonly Property<T>: its
 * public XProperty accessor hands out that object for binding, and the matching plain property
 * forwards to GetValue or SetValue. Collections are exposed get-only, so the code driving the menu
 * edits their contents in place. Nothing here computes or checks a value; all derivation happens
 * in whatever sets them.
 */
using System;
using EZData;
using UnityEngine;

public class MainMenuUi : Context
{
    /// <summary>
    /// The fields are readonly, so each Property object lasts as long as this context. Anything
    /// that captured one through its accessor keeps seeing later SetValue calls rather than holding
    /// a replaced instance.
    /// </summary>
    readonly Property<string> _privateVersionProperty = new Property<string>();
    readonly Property<string> _privateUIDStringProperty = new Property<string>();
    /// <summary>
    /// The coin and HC balances are plain ints that the caller writes. Nothing here clamps them, so
    /// a negative value would reach the view as given.
    /// </summary>
    readonly Property<int> _privatePlayerCoinsProperty = new Property<int>();
    readonly Property<int> _privatePlayerHCProperty = new Property<int>();
    /// <summary>
    /// The item count and the slot count are independent. Nothing here stops PlayerInvItemNum from
    /// exceeding PlayerInvItemSlots, so callers must keep the pair consistent.
    /// </summary>
    readonly Property<int> _privatePlayerInvItemNumProperty = new Property<int>();
    readonly Property<int> _privatePlayerInvItemSlotsProperty = new Property<int>();
    readonly Property<int> _privatePlayerLevelProperty = new Property<int>();
    readonly Property<string> _privatePlayerNameProperty = new Property<string>();
    /// <summary>
    /// Tier is split into display text and a UnityEngine Color, the one UnityEngine type this class
    /// uses. Set both together, or the label and its tint can disagree.
    /// </summary>
    readonly Property<string> _privatePlayerTierValueProperty = new Property<string>();
    readonly Property<Color> _privatePlayerTierColorProperty = new Property<Color>();
    /// <summary>
    /// Experience is carried three ways: the raw PlayerExp, the ExpNeededToNextLevelTotal target
    /// and the ExpCurrentPercentage fill. None is derived from the others here. With 150 of 600,
    /// for example, the caller must also supply the fill itself, as 0.25 or 25 depending on the
    /// scale the bound view uses.
    /// </summary>
    readonly Property<int> _privatePlayerExpProperty = new Property<int>();
    readonly Property<int> _privatePlayerStaminaProperty = new Property<int>();
    /// <summary>
    /// Stamina also pairs a count with a separate float fill. StaminaCost is stored apart from
    /// both, so comparing the cost against the current stamina is left to the caller.
    /// </summary>
    readonly Property<float> _privatePlayerStaminaCurrPercentageProperty = new Property<float>();
    readonly Property<int> _privateStaminaCostProperty = new Property<int>();
    readonly Property<string> _privateNextRankUnlockProperty = new Property<string>();
    readonly Property<int> _privateExpNeededToNextLevelTotalProperty = new Property<int>();
    readonly Property<float> _privateExpCurrentPercentageProperty = new Property<float>();
    readonly Property<string> _privateCharacterAbility1Property = new Property<string>();
    readonly Property<string> _privateCharacterAbility2Property = new Property<string>();
    /// <summary>
    /// These four stat ints are standalone scalar bindings, independent of the StatCategories and
    /// PlayerStatsUI collections declared further down.
    /// </summary>
    readonly Property<int> _privateFurthestRunStatProperty = new Property<int>();
    readonly Property<int> _privateHighestScoreStatProperty = new Property<int>();
    readonly Property<int> _privateTotalAreasExploredStatProperty = new Property<int>();
    readonly Property<int> _privateNumberOfZombiesKilledStatProperty = new Property<int>();
    readonly Property<bool> _privateTapAnywhereLabelShowProperty = new Property<bool>();
    readonly Property<bool> _privateFBLoggedInProperty = new Property<bool>();
    readonly Property<int> _privateTutorialSCAwardProperty = new Property<int>();
    readonly Property<int> _privateTutorialHCAwardProperty = new Property<int>();
    readonly Property<int> _privateInvNewItemsProperty = new Property<int>();
    /// <summary>
    /// This field's name lacks the Property suffix the others carry, but it is exposed as
    /// SpecialOfferTimeLeftProperty like the rest. The time left arrives as ready-made text, so the
    /// caller does all formatting and countdown updates.
    /// </summary>
    readonly Property<string> _privateSpecialOfferTimeLeft = new Property<string>();
    /// <summary>
    /// Endless-mode unlock state is three values: the flag, the unlock day and the purchase price
    /// text. The flag is not computed from the day, so the caller sets it when its own unlock
    /// condition is met.
    /// </summary>
    readonly Property<bool> _privateEndlessModeUnlockedProperty = new Property<bool>();
    readonly Property<int> _privateEndlessModeDayUnlockedProperty = new Property<int>();
    readonly Property<string> _privateEndlessModeUnlockPurchasePriceProperty = new Property<string>();
    readonly Property<string> _privatePlayButtonTextProperty = new Property<string>();
    /// <summary>
    /// Combine state is the cost as preformatted text, how many items are picked, and their summed
    /// experience. CombinationItemsSelectedNum is not tied to the size of CombineItemSlots or
    /// CombineSelectedItem, so changing a selection means updating this number and
    /// CombineTotalSelectedExp as well.
    /// </summary>
    readonly Property<string> _privateCombineCostProperty = new Property<string>();
    readonly Property<int> _privateCombinationItemsSelectedNumProperty = new Property<int>();
    readonly Property<int> _privateCombineTotalSelectedExpProperty = new Property<int>();
    /// <summary>
    /// Each collection is created once, empty, and never reassigned. The get-only accessors return
    /// these same instances, so callers add and remove items instead of swapping lists, and
    /// bindings to the collections stay attached.
    /// </summary>
    readonly Collection<UIInvItem> _privatePlayerInventoryItems = new Collection<UIInvItem>(false);
    readonly Collection<UIPlayerInventoryEquipSlots> _privatePlayerInventorySlots = new Collection<UIPlayerInventoryEquipSlots>(false);
    readonly Collection<UIPowerupItem> _privatePowerups = new Collection<UIPowerupItem>(false);
    /// <summary>
    /// Powerups and PowerupScreenSlots both hold UIPowerupItem. The screen-slot list relies on that
    /// type's SlotOpen and Locked flags, while the main list uses its name, cost and count fields.
    /// </summary>
    readonly Collection<UIPowerupItem> _privatePowerupScreenSlots = new Collection<UIPowerupItem>(false);
    readonly Collection<UIAchievementItem> _privateAchievementList = new Collection<UIAchievementItem>(false);
    readonly Collection<UIStatItem> _privateStatCategories = new Collection<UIStatItem>(false);
    readonly Collection<UIMissionItem> _privateUIMissions = new Collection<UIMissionItem>(false);
    /// <summary>
    /// Three collections share the UIInvItem type: the full inventory, the items offered for
    /// combining, and CombineSelectedItem. Whether one object appears in more than one list is up
    /// to the caller. A change made through a shared instance shows in every list that holds it.
    /// </summary>
    readonly Collection<UIInvItem> _privatePlayerInventoryCombineItems = new Collection<UIInvItem>(false);
    /// <summary>
    /// Each UICombineItemSlot also refers to a UIInvItem through its ItemEquipped property. Slot
    /// contents and the selection lists around them are therefore separate records that the caller
    /// must keep in step.
    /// </summary>
    readonly Collection<UICombineItemSlot> _privateCombineItemSlots = new Collection<UICombineItemSlot>(false);
    readonly Collection<UIInvItem> _privateCombineSelectedItem = new Collection<UIInvItem>(false);
    /// <summary>
    /// Holds the level-up stat lines for the combine view, one ItemLevelUpStats string per entry.
    /// </summary>
    readonly Collection<ItemLevelUpStats> _privateCombineItemLevelUpStats = new Collection<ItemLevelUpStats>(false);
    readonly Collection<UIAreaStartButton> _privateAreaStartButtons = new Collection<UIAreaStartButton>(false);
    readonly Collection<LeaderboardItem> _privateLeaderboardList = new Collection<LeaderboardItem>(false);
    readonly Collection<UIPlayerStat> _privatePlayerStatsUI = new Collection<UIPlayerStat>(false);
    /// <summary>
    /// Calendar months nest further Contexts. Each CalendarMonthUI carries its own CalendarDays
    /// list of UICalendarDay, giving a three-level tree from this menu down to single days.
    /// </summary>
    readonly Collection<CalendarMonthUI> _privateCalendarMonths = new Collection<CalendarMonthUI>(false);

    public Property<string> VersionProperty { get { return _privateVersionProperty; } }
    /// <summary>
    /// Every pair in this class follows one pattern: XProperty returns the stored Property object
    /// for binding, and X reads through GetValue and writes through SetValue. Code that sets X and
    /// a view bound to XProperty therefore work on the same value.
    /// </summary>
    public string Version { get { return VersionProperty.GetValue(); } set { VersionProperty.SetValue(value); } }

    public Property<string> UIDStringProperty { get { return _privateUIDStringProperty; } }
    public string UIDString { get { return UIDStringProperty.GetValue(); } set { UIDStringProperty.SetValue(value); } }

    public Property<int> PlayerCoinsProperty { get { return _privatePlayerCoinsProperty; } }
    public int PlayerCoins { get { return PlayerCoinsProperty.GetValue(); } set { PlayerCoinsProperty.SetValue(value); } }

    public Property<int> PlayerHCProperty { get { return _privatePlayerHCProperty; } }
    public int PlayerHC { get { return PlayerHCProperty.GetValue(); } set { PlayerHCProperty.SetValue(value); } }

    public Property<int> PlayerInvItemNumProperty { get { return _privatePlayerInvItemNumProperty; } }
    public int PlayerInvItemNum { get { return PlayerInvItemNumProperty.GetValue(); } set { PlayerInvItemNumProperty.SetValue(value); } }

    public Property<int> PlayerInvItemSlotsProperty { get { return _privatePlayerInvItemSlotsProperty; } }
    public int PlayerInvItemSlots { get { return PlayerInvItemSlotsProperty.GetValue(); } set { PlayerInvItemSlotsProperty.SetValue(value); } }

    public Property<int> PlayerLevelProperty { get { return _privatePlayerLevelProperty; } }
    public int PlayerLevel { get { return PlayerLevelProperty.GetValue(); } set { PlayerLevelProperty.SetValue(value); } }

    public Property<string> PlayerNameProperty { get { return _privatePlayerNameProperty; } }
    public string PlayerName { get { return PlayerNameProperty.GetValue(); } set { PlayerNameProperty.SetValue(value); } }

    public Property<string> PlayerTierValueProperty { get { return _privatePlayerTierValueProperty; } }
    public string PlayerTierValue { get { return PlayerTierValueProperty.GetValue(); } set { PlayerTierValueProperty.SetValue(value); } }

    public Property<Color> PlayerTierColorProperty { get { return _privatePlayerTierColorProperty; } }
    public Color PlayerTierColor { get { return PlayerTierColorProperty.GetValue(); } set { PlayerTierColorProperty.SetValue(value); } }

    public Property<int> PlayerExpProperty { get { return _privatePlayerExpProperty; } }
    public int PlayerExp { get { return PlayerExpProperty.GetValue(); } set { PlayerExpProperty.SetValue(value); } }

    public Property<int> PlayerStaminaProperty { get { return _privatePlayerStaminaProperty; } }
    public int PlayerStamina { get { return PlayerStaminaProperty.GetValue(); } set { PlayerStaminaProperty.SetValue(value); } }

    public Property<float> PlayerStaminaCurrPercentageProperty { get { return _privatePlayerStaminaCurrPercentageProperty; } }
    /// <summary>
    /// Float fills are stored exactly as given, with no range check, so a value outside the
    /// expected scale reaches the view unchanged.
    /// </summary>
    public float PlayerStaminaCurrPercentage { get { return PlayerStaminaCurrPercentageProperty.GetValue();  } set { PlayerStaminaCurrPercentageProperty.SetValue(value); } }

    public Property<int> StaminaCostProperty { get { return _privateStaminaCostProperty; } }
    public int StaminaCost { get { return StaminaCostProperty.GetValue(); } set { StaminaCostProperty.SetValue(value); } }

    public Property<string> NextRankUnlockProperty { get { return _privateNextRankUnlockProperty; } }
    public string NextRankUnlock { get { return NextRankUnlockProperty.GetValue(); } set { NextRankUnlockProperty.SetValue(value); } }

    public Property<int> ExpNeededToNextLevelTotalProperty { get { return _privateExpNeededToNextLevelTotalProperty; } }
    public int ExpNeededToNextLevelTotal { get { return ExpNeededToNextLevelTotalProperty.GetValue(); } set { ExpNeededToNextLevelTotalProperty.SetValue(value); } }

    public Property<float> ExpCurrentPercentageProperty { get { return _privateExpCurrentPercentageProperty; } }
    public float ExpCurrentPercentage { get { return ExpCurrentPercentageProperty.GetValue(); } set { ExpCurrentPercentageProperty.SetValue(value); } }

    public Property<string> CharacterAbility1Property { get { return _privateCharacterAbility1Property; } }
    public string CharacterAbility1 { get { return CharacterAbility1Property.GetValue(); } set { CharacterAbility1Property.SetValue(value); } }

    public Property<string> CharacterAbility2Property { get { return _privateCharacterAbility2Property; } }
    public string CharacterAbility2 { get { return CharacterAbility2Property.GetValue(); } set { CharacterAbility2Property.SetValue(value); } }

    public Property<int> FurthestRunStatProperty { get { return _privateFurthestRunStatProperty; } }
    public int FurthestRunStat { get { return FurthestRunStatProperty.GetValue(); } set { FurthestRunStatProperty.SetValue(value); } }

    public Property<int> HighestScoreStatProperty { get { return _privateHighestScoreStatProperty; } }
    public int HighestScoreStat { get { return HighestScoreStatProperty.GetValue(); } set { HighestScoreStatProperty.SetValue(value); } }

    public Property<int> TotalAreasExploredStatProperty { get { return _privateTotalAreasExploredStatProperty; } }
    public int TotalAreasExploredStat { get { return TotalAreasExploredStatProperty.GetValue(); } set { TotalAreasExploredStatProperty.SetValue(value); } }

    public Property<int> NumberOfZombiesKilledStatProperty { get { return _privateNumberOfZombiesKilledStatProperty; } }
    public int NumberOfZombiesKilledStat { get { return NumberOfZombiesKilledStatProperty.GetValue(); } set { NumberOfZombiesKilledStatProperty.SetValue(value); } }

    public Property<bool> TapAnywhereLabelShowProperty { get { return _privateTapAnywhereLabelShowProperty; } }
    public bool TapAnywhereLabelShow { get { return TapAnywhereLabelShowProperty.GetValue(); } set { TapAnywhereLabelShowProperty.SetValue(value); } }

    public Property<bool> FBLoggedInProperty { get { return _privateFBLoggedInProperty; } }
    public bool FBLoggedIn { get { return FBLoggedInProperty.GetValue(); } set { FBLoggedInProperty.SetValue(value); } }

    public Property<int> TutorialSCAwardProperty { get { return _privateTutorialSCAwardProperty; } }
    public int TutorialSCAward { get { return TutorialSCAwardProperty.GetValue(); } set { TutorialSCAwardProperty.SetValue(value); } }

    public Property<int> TutorialHCAwardProperty { get { return _privateTutorialHCAwardProperty; } }
    public int TutorialHCAward { get { return TutorialHCAwardProperty.GetValue(); } set { TutorialHCAwardProperty.SetValue(value); } }

    public Property<int> InvNewItemsProperty { get { return _privateInvNewItemsProperty; } }
    public int InvNewItems { get { return InvNewItemsProperty.GetValue(); } set { InvNewItemsProperty.SetValue(value); } }

    public Property<string> SpecialOfferTimeLeftProperty { get { return _privateSpecialOfferTimeLeft; } }
    public string SpecialOfferTimeLeft { get { return SpecialOfferTimeLeftProperty.GetValue(); } set { SpecialOfferTimeLeftProperty.SetValue(value); } }

    public Property<bool> EndlessModeUnlockedProperty { get { return _privateEndlessModeUnlockedProperty; } }
    public bool EndlessModeUnlocked { get { return EndlessModeUnlockedProperty.GetValue(); } set { EndlessModeUnlockedProperty.SetValue(value); } }

    public Property<int> EndlessModeDayUnlockedProperty { get { return _privateEndlessModeDayUnlockedProperty; } }
    public int EndlessModeDayUnlocked { get { return EndlessModeDayUnlockedProperty.GetValue(); } set { EndlessModeDayUnlockedProperty.SetValue(value); } }

    public Property<string> EndlessModeUnlockPurchasePriceProperty { get { return _privateEndlessModeUnlockPurchasePriceProperty; } }
    /// <summary>
    /// The price is a string, not a number, so any currency formatting or localisation happens
    /// before it is set here.
    /// </summary>
    public string EndlessModeUnlockPurchasePrice { get { return EndlessModeUnlockPurchasePriceProperty.GetValue(); } set { EndlessModeUnlockPurchasePriceProperty.SetValue(value); } }

    public Property<string> PlayButtonTextProperty { get { return _privatePlayButtonTextProperty; } }
    public string PlayButtonText { get { return PlayButtonTextProperty.GetValue(); } set { PlayButtonTextProperty.SetValue(value); } }

    public Property<string> CombineCostProperty { get { return _privateCombineCostProperty; } }
    public string CombineCost { get { return CombineCostProperty.GetValue(); } set { CombineCostProperty.SetValue(value); } }

    public Property<int> CombinationItemsSelectedNumProperty { get { return _privateCombinationItemsSelectedNumProperty; } }
    public int CombinationItemsSelectedNum { get { return CombinationItemsSelectedNumProperty.GetValue(); } set { CombinationItemsSelectedNumProperty.SetValue(value); } }

    public Property<int> CombineTotalSelectedExpProperty { get { return _privateCombineTotalSelectedExpProperty; } }
    public int CombineTotalSelectedExp { get { return CombineTotalSelectedExpProperty.GetValue(); } set { CombineTotalSelectedExpProperty.SetValue(value); } }

    /// <summary>
    /// This has no setter, so the only way to change what the view lists is to edit this
    /// collection's contents.
    /// </summary>
    public Collection<UIInvItem> PlayerInventoryItems { get { return _privatePlayerInventoryItems; } }

    public Collection<UIPlayerInventoryEquipSlots> PlayerInventorySlots { get { return _privatePlayerInventorySlots; } }

    public Collection<UIPowerupItem> Powerups { get { return _privatePowerups; } }

    public Collection<UIPowerupItem> PowerupScreenSlots { get { return _privatePowerupScreenSlots; } }

    public Collection<UIAchievementItem> AchievementList { get { return _privateAchievementList; } }

    public Collection<UIStatItem> StatCategories { get { return _privateStatCategories; } }

    public Collection<UIMissionItem> UIMissions { get { return _privateUIMissions; } }

    public Collection<UIInvItem> PlayerInventoryCombineItems { get { return _privatePlayerInventoryCombineItems; } }

    public Collection<UICombineItemSlot> CombineItemSlots { get { return _privateCombineItemSlots; } }

    public Collection<UIInvItem> CombineSelectedItem { get { return _privateCombineSelectedItem; } }

    public Collection<ItemLevelUpStats> CombineItemLevelUpStats { get { return _privateCombineItemLevelUpStats; } }

    public Collection<UIAreaStartButton> AreaStartButtons { get { return _privateAreaStartButtons; } }

    public Collection<LeaderboardItem> LeaderboardList { get { return _privateLeaderboardList; } }

    public Collection<UIPlayerStat> PlayerStatsUI { get { return _privatePlayerStatsUI; } }

    public Collection<CalendarMonthUI> CalendarMonths { get { return _privateCalendarMonths; } }
}
