/*
 * Holds the in-game HUD's displayable state on a Context subclass, as a fixed set of EZData
 * Property and Collection objects. Each value has a private readonly backing field, an accessor
 * ending in Property that hands out that Property object itself, and a typed property whose getter
 * and setter go through GetValue and SetValue. Game code that writes the typed property and a view
 * or listener holding the Property object therefore work on the same instance. The constructor
 * keeps the InGameHUDControl it receives and, when a MainMenuViewModel singleton exists, seeds
 * SpecialOfferTimeLeft from it. CurrentArea is the only setter that changes what it stores; every
 * other setter stores its argument unchanged.
 */
using EZData;
using Parse;
using UnityEngine;

/// <summary>
/// Adds Property and Collection members to EZData's Context and overrides nothing. Values are
/// exposed in pairs: the Property accessor for binding or observing, and the plain property for
/// reading or writing the current value.
/// </summary>
public class HUDUi : Context
{
    
    /// <summary>
    /// Assigned once, from the constructor argument; the constructor does not check it for null.
    /// </summary>
    InGameHUDControl m_model;

    /// <summary>
    /// Backing store for Score. It is readonly and created with the instance, so the object
    /// returned by ScoreProperty is the same one Score reads and writes for this HUD's whole life.
    /// A listener attached to it never has to be moved to a new instance.
    /// </summary>
    private readonly Property<int> _privateScoreProperty = new Property<int>();


    /// <summary>
    /// Backing store for HighScore. This class never compares it with Score; whoever sets the two
    /// values decides how they relate.
    /// </summary>
    private readonly Property<int> _privateHighScoreProperty = new Property<int>();


    /// <summary>
    /// Holds the remaining time as ready-made text, so the caller chooses the format. Nothing here
    /// converts a number into this string.
    /// </summary>
    private readonly Property<string> _privateTimeRemainingProperty = new Property<string>();

    /// <summary>
    /// Colour shown with TimeRemaining. It is stored separately, so changing the time text leaves
    /// the colour as it was until it is set too.
    /// </summary>
    private readonly Property<Color> _privateTimeColorProperty = new Property<Color>();

    /// <summary>
    /// Backing store for PlayerCoins, an int with no clamping here. Negative values are stored as
    /// given.
    /// </summary>
    private readonly Property<int> _privatePlayerCoinsProperty = new Property<int>();

    /// <summary>
    /// Backing store for PlayerHC; the name is used as it stands.
    /// </summary>
    private readonly Property<int> _privatePlayerHCProperty = new Property<int>();


    /// <summary>
    /// Backing store for RespawnCost. This class does not compare it with PlayerCoins or PlayerHC,
    /// so whether the player can afford it is decided elsewhere.
    /// </summary>
    private readonly Property<int> _privateRespawnCostProperty = new Property<int>();


    /// <summary>
    /// Backing store for PlayerLevel. It has no link to PlayerExp or ExpNeededToNextLevelTotal
    /// inside this class.
    /// </summary>
    private readonly Property<int> _privatePlayerLevelProperty = new Property<int>();


    /// <summary>
    /// Raw experience value. The percentage kept in ExpCurrentPercentage is not recomputed from it
    /// when it changes.
    /// </summary>
    private readonly Property<int> _privatePlayerExpProperty = new Property<int>();


    /// <summary>
    /// Integer stamina value. PlayerStaminaCurrPercentage is a separate Property, so the caller
    /// must set both to keep them in step.
    /// </summary>
    private readonly Property<int> _privatePlayerStaminaProperty = new Property<int>();

    /// <summary>
    /// Float companion to PlayerStamina. No range is enforced here, so whatever scale the caller
    /// uses (for example 0 to 1 or 0 to 100) is stored unchanged.
    /// </summary>
    private readonly Property<float> _privatePlayerStaminaCurrPercentageProperty = new Property<float>();

    /// <summary>
    /// Total experience figure for the next level. Like the other experience fields, it is set
    /// independently and never used to derive anything in this class.
    /// </summary>
    private readonly Property<int> _privateExpNeededToNextLevelTotalProperty = new Property<int>();

    /// <summary>
    /// Experience progress as a float. The caller computes it from PlayerExp and
    /// ExpNeededToNextLevelTotal, because this class performs no division or clamping.
    /// </summary>
    private readonly Property<float> _privateExpCurrentPercentageProperty = new Property<float>();

    /// <summary>
    /// Colour for the powerup button, held apart from HavePowerup. Toggling that flag does not
    /// change this colour.
    /// </summary>
    private readonly Property<Color> _privatePowerupButtonColorProperty = new Property<Color>();

    /// <summary>
    /// Name text for the current powerup. It stays at its last value when HavePowerup is set to
    /// false, unless the caller clears it.
    /// </summary>
    private readonly Property<string> _privatePowerupNameProperty = new Property<string>();


    /// <summary>
    /// Flag for whether a powerup is held. It is independent of PowerupName and PowerupCharges,
    /// which are not reset when it changes.
    /// </summary>
    private readonly Property<bool> _privateHavePowerupProperty = new Property<bool>();

    /// <summary>
    /// Charges kept as a string, so the caller formats the count (or any other text) before storing
    /// it.
    /// </summary>
    private readonly Property<string> _privatePowerupChargesProperty = new Property<string>();

    /// <summary>
    /// Shield flag, separate from CurrentShieldPercent and TotalShield. Nothing here ties them
    /// together.
    /// </summary>
    private readonly Property<bool> _privateHaveShieldProperty = new Property<bool>();

    /// <summary>
    /// Health as a float alongside the integer TotalHealth. Neither is derived from the other in
    /// this class.
    /// </summary>
    private readonly Property<float> _privateCurrentHealthPercentProperty = new Property<float>();

    /// <summary>
    /// Backing store for RestartAreaNum, stored as given. Unlike CurrentArea, it gets no wrap or
    /// offset.
    /// </summary>
    private readonly Property<int> _privateRestartAreaNumProperty = new Property<int>();

    /// <summary>
    /// Backing store for RestartAreaStaminaCost. It is not compared with PlayerStamina here;
    /// RestartAreaStaminaColor is set separately by the caller.
    /// </summary>
    private readonly Property<int> _privateRestartAreaStaminaCostProperty = new Property<int>();

    /// <summary>
    /// Colour associated with the restart stamina cost, chosen by the caller and stored unchanged.
    /// </summary>
    private readonly Property<Color> _privateRestartAreaStaminaColorProperty = new Property<Color>();

    /// <summary>
    /// Backing store for SignedInForLB, a plain flag with no sign-in logic in this class.
    /// </summary>
    private readonly Property<bool> _privateSignedInForLBProperty = new Property<bool>();

    /// <summary>
    /// Backing store for EnoughCurrencyForShopPurchase. The caller works out the answer; this class
    /// only holds it.
    /// </summary>
    private readonly Property<bool> _privateEnoughCurrencyForShopPurchaseProperty = new Property<bool>();

    /// <summary>
    /// Selected calendar day and, below, month, both stored as given with no range check.
    /// UICalendarDays holds the day entries themselves.
    /// </summary>
    private readonly Property<int> _privateCalendarDaySelectedProperty = new Property<int>();

    private readonly Property<int> _privateCalendarMonthSelectedProperty = new Property<int>();

    /// <summary>
    /// Coins gained in endless mode, kept apart from CoinsGained and CoinsGainedPlaythrough.
    /// </summary>
    private readonly Property<int> _privateEndlessModeCoinsGainedProperty = new Property<int>();

    /// <summary>
    /// One of two endless flags. IsEndless further down has its own Property object, so setting
    /// isEndlessMode does not change IsEndless, and the reverse is also true.
    /// </summary>
    private readonly Property<bool> _privateisEndlessModeProperty = new Property<bool>();

    /// <summary>
    /// Backing store for UseThumbArea, a plain flag.
    /// </summary>
    private readonly Property<bool> _privateUseThumbAreaProperty = new Property<bool>();

    /// <summary>
    /// Backing store for MoveDirection. Any Vector3 is stored as given, without normalising.
    /// </summary>
    private readonly Property<Vector3> _privateMoveDirectionProperty = new Property<Vector3>();

    /// <summary>
    /// Per-run counters for people saved, zombies killed, coins gained and inventory items picked
    /// up. Each is a separate Property and is distinct from the Playthrough counters declared
    /// further down.
    /// </summary>
    private readonly Property<int> _privatePeopleSavedProperty = new Property<int>();

    private readonly Property<int> _privateZombiesKilledProperty = new Property<int>();

    private readonly Property<int> _privateCoinsGainedProperty = new Property<int>();

    private readonly Property<int> _privateInvItemsPickedUpProperty = new Property<int>();

    /// <summary>
    /// Last inventory item picked up. It is a different Property object from GainedItem, so setting
    /// one does not update the other.
    /// </summary>
    private readonly Property<UIItemGained> _privateInvItemPickedUpItemProperty = new Property<UIItemGained>();

    /// <summary>
    /// Survived areas are held as text, so the caller formats them.
    /// </summary>
    private readonly Property<string> _privateAreasSurvivedProperty = new Property<string>();

    /// <summary>
    /// Playthrough totals for people saved, zombies killed and coins gained. Nothing in this class
    /// adds the per-run counters into them.
    /// </summary>
    private readonly Property<int> _privatePeopleSavedPlaythroughProperty = new Property<int>();

    private readonly Property<int> _privateZombiesKilledPlaythroughProperty = new Property<int>();

    private readonly Property<int> _privateCoinsGainedPlaythroughProperty = new Property<int>();

    /// <summary>
    /// Holds the value CurrentArea computed, not the raw value passed to its setter.
    /// </summary>
    private readonly Property<int> _privateCurrentAreaProperty = new Property<int>();

    /// <summary>
    /// Integer health and shield totals, set independently of their percentage companions.
    /// </summary>
    private readonly Property<int> _privateTotalHealthProperty = new Property<int>();

    private readonly Property<float> _privateCurrentShieldPercentProperty = new Property<float>();

    private readonly Property<int> _privateTotalShieldProperty = new Property<int>();

    /// <summary>
    /// Backing store for FPS, a float stored as given.
    /// </summary>
    private readonly Property<float> _privateFPSProperty = new Property<float>();

    /// <summary>
    /// Backing store for LevelName, as text.
    /// </summary>
    private readonly Property<string> _privateLevelNameProperty = new Property<string>();

    /// <summary>
    /// Vector3 count tied to collectible items. Its components are set by the caller and are not
    /// derived from the number of entries in ItemsToCollect.
    /// </summary>
    private readonly Property<Vector3> _privateItemsToCollectNumProperty = new Property<Vector3>();

    /// <summary>
    /// The collections are created once, with the argument false, and exposed through getters
    /// without setters. Callers change their contents in place; they cannot swap in a new
    /// Collection.
    /// </summary>
    private readonly Collection<UICollectItem> _privateItemsToCollect = new Collection<UICollectItem>(false);


    /// <summary>
    /// Missions shown in game, completed missions and the respawn upsell list. These are three
    /// separate Collection objects, so moving an item between them is up to the caller.
    /// </summary>
    private readonly Collection<UIMissionItem> _privateUIMissionsInGame = new Collection<UIMissionItem>(false);

    private readonly Collection<UIMissionItem> _privateUIMissionsInGameComplete = new Collection<UIMissionItem>(false);

    private readonly Collection<UIMissionItem> _privateUIMissionRespawnUpsell = new Collection<UIMissionItem>(false);


    /// <summary>
    /// Level-up reward groups, held in the same fixed-instance way as the other collections.
    /// </summary>
    private readonly Collection<UILevelUpRewardGroup> _privateUILevelUpRewards =
        new Collection<UILevelUpRewardGroup>(false);

    /// <summary>
    /// Calendar day entries. The selection itself lives in CalendarDaySelected and
    /// CalendarMonthSelected.
    /// </summary>
    private readonly Collection<UICalendarDayInGame> _privateUICalendarDays = new Collection<UICalendarDayInGame>(false);

    /// <summary>
    /// Room timer total as an int and its progress as a float. As with the other value and
    /// percentage pairs, neither is computed from the other here.
    /// </summary>
    private readonly Property<int> _privateTotalRoomTimerProperty = new Property<int>();

    private readonly Property<float> _privateRoomTimerPercentProperty = new Property<float>();

    /// <summary>
    /// Backing store for GainedItem, independent of InvItemPickedUpItem.
    /// </summary>
    private readonly Property<UIItemGained> _privateGainedItemProperty = new Property<UIItemGained>();

    /// <summary>
    /// Backing store for InvNewItems, an int count stored as given.
    /// </summary>
    private readonly Property<int> _privateInvNewItemsProperty = new Property<int>();

    /// <summary>
    /// Currency text and amount given by a survivor. They are two Properties, so the caller sets
    /// both.
    /// </summary>
    private readonly Property<string> _privatesurvivorGivenCurrencyProperty = new Property<string>();

    private readonly Property<int> _privatesurvivorGivenAmountProperty = new Property<int>();

    /// <summary>
    /// Backing store for SpecialOfferTimeLeft. Unlike its neighbours, its name has no Property
    /// suffix, but its accessor is still SpecialOfferTimeLeftProperty.
    /// </summary>
    private readonly Property<string> _privateSpecialOfferTimeLeft = new Property<string>();

    /// <summary>
    /// Next and previous leaderboard entries, set separately from LeaderboardList. They need not be
    /// members of that collection.
    /// </summary>
    private readonly Property<LeaderboardItem> _privateEOGNextFriendProperty = new Property<LeaderboardItem>();

    private readonly Property<LeaderboardItem> _privateEOGPrevFriendProperty = new Property<LeaderboardItem>();


    /// <summary>
    /// Leaderboard entries, mutated in place like the other collections.
    /// </summary>
    private readonly Collection<LeaderboardItem> _privateLeaderboardList = new Collection<LeaderboardItem>(false);

    /// <summary>
    /// Second endless flag, distinct from isEndlessMode. Code that checks one will not see changes
    /// made to the other.
    /// </summary>
    private readonly Property<bool> _privateIsEndlessProperty = new Property<bool>();

    /// <summary>
    /// Backing store for EndlessMult, an int stored as given.
    /// </summary>
    private readonly Property<int> _privateEndlessMultProperty = new Property<int>();

    /// <summary>
    /// Keeps the model, then copies the main menu's special-offer text when that singleton is
    /// present. No other setup runs here; all other Properties start at their initial values.
    /// </summary>
    public HUDUi(InGameHUDControl model)
    {
        m_model = model;

        // Checks Exists so Instance is only read when a MainMenuViewModel is present. Otherwise
        // SpecialOfferTimeLeft keeps its Property's initial value.
        if (MonoSingleton<MainMenuViewModel>.Exists())
        {
            // Copies the current value once, through the setter. Nothing in this class subscribes
            // to the main menu's value, so later changes there do not reach this HUD unless
            // SpecialOfferTimeLeft is set again.
            SpecialOfferTimeLeft = MonoSingleton<MainMenuViewModel>.Instance.Context.SpecialOfferTimeLeft;    
        }
        
    }

    /// <summary>
    /// Returns the Property object itself rather than its value. The other Property accessors in
    /// this class follow the same pattern.
    /// </summary>
    public Property<int> ScoreProperty
    {
        get
        {
            return this._privateScoreProperty;
        }
    }

    /// <summary>
    /// Reads and writes go straight to ScoreProperty, so a value set here is seen by anything
    /// holding that Property, with no copy kept in this class.
    /// </summary>
    public int Score
    {
        get
        {
            return this.ScoreProperty.GetValue();
        }
        set
        {
            this.ScoreProperty.SetValue((int)value);
        }
    }

    public Property<int> HighScoreProperty
    {
        get
        {
            return this._privateHighScoreProperty;
        }
    }

    public int HighScore
    {
        get
        {
            return this.HighScoreProperty.GetValue();
        }
        set
        {
            this.HighScoreProperty.SetValue((int)value);
        }
    }

    public Property<string> TimeRemainingProperty
    {
        get
        {
            return this._privateTimeRemainingProperty;
        }
    }

    /// <summary>
    /// Stores the string reference as given; null is passed through to SetValue unchanged.
    /// </summary>
    public string TimeRemaining
    {
        get
        {
            return this.TimeRemainingProperty.GetValue();
        }
        set
        {
            this.TimeRemainingProperty.SetValue((string)value);
        }
    }

    public Property<Color> TimeColorProperty
    {
        get
        {
            return this._privateTimeColorProperty;
        }
    }

    public Color TimeColor
    {
        get
        {
            return this.TimeColorProperty.GetValue();
        }
        set
        {
            this.TimeColorProperty.SetValue((Color)value);
        }
    }

    public Property<int> PlayerCoinsProperty
    {
        get
        {
            return this._privatePlayerCoinsProperty;
        }
    }

    public int PlayerCoins
    {
        get
        {
            return this.PlayerCoinsProperty.GetValue();
        }
        set
        {
            this.PlayerCoinsProperty.SetValue((int)value);
        }
    }

    public Property<int> PlayerHCProperty
    {
        get
        {
            return this._privatePlayerHCProperty;
        }
    }

    public int PlayerHC
    {
        get
        {
            return this.PlayerHCProperty.GetValue();
        }
        set
        {
            this.PlayerHCProperty.SetValue((int)value);
        }
    }

    public Property<int> RespawnCostProperty
    {
        get
        {
            return this._privateRespawnCostProperty;
        }
    }

    public int RespawnCost
    {
        get
        {
            return this.RespawnCostProperty.GetValue();
        }
        set
        {
            this.RespawnCostProperty.SetValue((int)value);
        }
    }

    public Property<int> PlayerLevelProperty
    {
        get
        {
            return this._privatePlayerLevelProperty;
        }
    }

    public int PlayerLevel
    {
        get
        {
            return this.PlayerLevelProperty.GetValue();
        }
        set
        {
            this.PlayerLevelProperty.SetValue((int)value);
        }
    }

    public Property<int> PlayerExpProperty
    {
        get
        {
            return this._privatePlayerExpProperty;
        }
    }

    public int PlayerExp
    {
        get
        {
            return this.PlayerExpProperty.GetValue();
        }
        set
        {
            this.PlayerExpProperty.SetValue((int)value);
        }
    }

    public Property<int> PlayerStaminaProperty
    {
        get
        {
            return this._privatePlayerStaminaProperty;
        }
    }

    /// <summary>
    /// Stamina as an int; setting it leaves PlayerStaminaCurrPercentage untouched.
    /// </summary>
    public int PlayerStamina
    {
        get
        {
            return this.PlayerStaminaProperty.GetValue();
        }
        set
        {
            this.PlayerStaminaProperty.SetValue((int)value);
        }
    }

    public Property<float> PlayerStaminaCurrPercentageProperty
    {
        get
        {
            return this._privatePlayerStaminaCurrPercentageProperty;
        }
    }

    public float PlayerStaminaCurrPercentage
    {
        get
        {
            return this.PlayerStaminaCurrPercentageProperty.GetValue();
        }
        set
        {
            this.PlayerStaminaCurrPercentageProperty.SetValue((float)value);
        }
    }

    public Property<int> ExpNeededToNextLevelTotalProperty
    {
        get
        {
            return this._privateExpNeededToNextLevelTotalProperty;
        }
    }

    public int ExpNeededToNextLevelTotal
    {
        get
        {
            return this.ExpNeededToNextLevelTotalProperty.GetValue();
        }
        set
        {
            this.ExpNeededToNextLevelTotalProperty.SetValue((int)value);
        }
    }

    public Property<float> ExpCurrentPercentageProperty
    {
        get
        {
            return this._privateExpCurrentPercentageProperty;
        }
    }

    /// <summary>
    /// No clamping on the way in. A value above the caller's full-bar scale is stored as it is.
    /// </summary>
    public float ExpCurrentPercentage
    {
        get
        {
            return this.ExpCurrentPercentageProperty.GetValue();
        }
        set
        {
            this.ExpCurrentPercentageProperty.SetValue((float)value);
        }
    }

    public Property<Color> PowerupButtonColorProperty
    {
        get
        {
            return this._privatePowerupButtonColorProperty;
        }
    }

    public Color PowerupButtonColor
    {
        get
        {
            return this.PowerupButtonColorProperty.GetValue();
        }
        set
        {
            this.PowerupButtonColorProperty.SetValue((Color)value);
        }
    }

    public Property<string> PowerupNameProperty
    {
        get
        {
            return this._privatePowerupNameProperty;
        }
    }

    public string PowerupName
    {
        get
        {
            return this.PowerupNameProperty.GetValue();
        }
        set
        {
            this.PowerupNameProperty.SetValue((string)value);
        }
    }

    public Property<bool> HavePowerupProperty
    {
        get
        {
            return this._privateHavePowerupProperty;
        }
    }

    /// <summary>
    /// Setting this to false leaves PowerupName and PowerupCharges at their previous values.
    /// </summary>
    public bool HavePowerup
    {
        get
        {
            return this.HavePowerupProperty.GetValue();
        }
        set
        {
            this.HavePowerupProperty.SetValue((bool)value);
        }
    }

    public Property<string> PowerupChargesProperty
    {
        get
        {
            return this._privatePowerupChargesProperty;
        }
    }

    public string PowerupCharges
    {
        get
        {
            return this.PowerupChargesProperty.GetValue();
        }
        set
        {
            this.PowerupChargesProperty.SetValue((string)value);
        }
    }

    public Property<bool> HaveShieldProperty
    {
        get
        {
            return this._privateHaveShieldProperty;
        }
    }

    public bool HaveShield
    {
        get
        {
            return this.HaveShieldProperty.GetValue();
        }
        set
        {
            this.HaveShieldProperty.SetValue((bool)value);
        }
    }

    public Property<float> CurrentHealthPercentProperty
    {
        get
        {
            return this._privateCurrentHealthPercentProperty;
        }
    }

    public float CurrentHealthPercent
    {
        get
        {
            return this.CurrentHealthPercentProperty.GetValue();
        }
        set
        {
            this.CurrentHealthPercentProperty.SetValue((float)value);
        }
    }

    public Property<int> RestartAreaNumProperty
    {
        get
        {
            return this._privateRestartAreaNumProperty;
        }
    }

    public int RestartAreaNum
    {
        get
        {
            return this.RestartAreaNumProperty.GetValue();
        }
        set
        {
            this.RestartAreaNumProperty.SetValue((int)value);
        }
    }

    public Property<int> RestartAreaStaminaCostProperty
    {
        get
        {
            return this._privateRestartAreaStaminaCostProperty;
        }
    }

    public int RestartAreaStaminaCost
    {
        get
        {
            return this.RestartAreaStaminaCostProperty.GetValue();
        }
        set
        {
            this.RestartAreaStaminaCostProperty.SetValue((int)value);
        }
    }

    public Property<Color> RestartAreaStaminaColorProperty
    {
        get
        {
            return this._privateRestartAreaStaminaColorProperty;
        }
    }

    public Color RestartAreaStaminaColor
    {
        get
        {
            return this.RestartAreaStaminaColorProperty.GetValue();
        }
        set
        {
            this.RestartAreaStaminaColorProperty.SetValue((Color)value);
        }
    }

    public Property<bool> SignedInForLBProperty
    {
        get
        {
            return this._privateSignedInForLBProperty;
        }
    }

    public bool SignedInForLB
    {
        get
        {
            return this.SignedInForLBProperty.GetValue();
        }
        set
        {
            this.SignedInForLBProperty.SetValue((bool)value);
        }
    }

    public Property<bool> EnoughCurrencyForShopPurchaseProperty
    {
        get
        {
            return this._privateEnoughCurrencyForShopPurchaseProperty;
        }
    }

    public bool EnoughCurrencyForShopPurchase
    {
        get
        {
            return this.EnoughCurrencyForShopPurchaseProperty.GetValue();
        }
        set
        {
            this.EnoughCurrencyForShopPurchaseProperty.SetValue((bool)value);
        }
    }

    public Property<int> CalendarDaySelectedProperty
    {
        get
        {
            return this._privateCalendarDaySelectedProperty;
        }
    }

    public int CalendarDaySelected
    {
        get
        {
            return this.CalendarDaySelectedProperty.GetValue();
        }
        set
        {
            this.CalendarDaySelectedProperty.SetValue((int)value);
        }
    }

    public Property<int> CalendarMonthSelectedProperty
    {
        get
        {
            return this._privateCalendarMonthSelectedProperty;
        }
    }

    public int CalendarMonthSelected
    {
        get
        {
            return this.CalendarMonthSelectedProperty.GetValue();
        }
        set
        {
            this.CalendarMonthSelectedProperty.SetValue((int)value);
        }
    }

    public Property<int> EndlessModeCoinsGainedProperty
    {
        get
        {
            return this._privateEndlessModeCoinsGainedProperty;
        }
    }

    public int EndlessModeCoinsGained
    {
        get
        {
            return this.EndlessModeCoinsGainedProperty.GetValue();
        }
        set
        {
            this.EndlessModeCoinsGainedProperty.SetValue((int)value);
        }
    }

    public Property<bool> isEndlessModeProperty
    {
        get
        {
            return this._privateisEndlessModeProperty;
        }
    }

    /// <summary>
    /// Reads isEndlessModeProperty, not IsEndlessProperty; the two endless flags never mirror each
    /// other.
    /// </summary>
    public bool isEndlessMode
    {
        get
        {
            return this.isEndlessModeProperty.GetValue();
        }
        set
        {
            this.isEndlessModeProperty.SetValue((bool)value);
        }
    }

    public Property<bool> UseThumbAreaProperty
    {
        get
        {
            return this._privateUseThumbAreaProperty;
        }
    }

    public bool UseThumbArea
    {
        get
        {
            return this.UseThumbAreaProperty.GetValue();
        }
        set
        {
            this.UseThumbAreaProperty.SetValue((bool)value);
        }
    }

    public Property<Vector3> MoveDirectionProperty
    {
        get
        {
            return this._privateMoveDirectionProperty;
        }
    }

    /// <summary>
    /// Returns the stored Vector3 by value, so changing a component of the result does not change
    /// the Property; set the whole vector again instead.
    /// </summary>
    public Vector3 MoveDirection
    {
        get
        {
            return this.MoveDirectionProperty.GetValue();
        }
        set
        {
            this.MoveDirectionProperty.SetValue((Vector3)value);
        }
    }

    public Property<int> PeopleSavedProperty
    {
        get
        {
            return this._privatePeopleSavedProperty;
        }
    }

    public int PeopleSaved
    {
        get
        {
            return this.PeopleSavedProperty.GetValue();
        }
        set
        {
            this.PeopleSavedProperty.SetValue((int)value);
        }
    }

    public Property<int> ZombiesKilledProperty
    {
        get
        {
            return this._privateZombiesKilledProperty;
        }
    }

    public int ZombiesKilled
    {
        get
        {
            return this.ZombiesKilledProperty.GetValue();
        }
        set
        {
            this.ZombiesKilledProperty.SetValue((int)value);
        }
    }

    public Property<int> CoinsGainedProperty
    {
        get
        {
            return this._privateCoinsGainedProperty;
        }
    }

    public int CoinsGained
    {
        get
        {
            return this.CoinsGainedProperty.GetValue();
        }
        set
        {
            this.CoinsGainedProperty.SetValue((int)value);
        }
    }

    public Property<int> InvItemsPickedUpProperty
    {
        get
        {
            return this._privateInvItemsPickedUpProperty;
        }
    }

    public int InvItemsPickedUp
    {
        get
        {
            return this.InvItemsPickedUpProperty.GetValue();
        }
        set
        {
            this.InvItemsPickedUpProperty.SetValue((int)value);
        }
    }

    public Property<UIItemGained> InvItemPickedUpItemProperty
    {
        get
        {
            return this._privateInvItemPickedUpItemProperty;
        }
    }

    public UIItemGained InvItemPickedUpItem
    {
        get
        {
            return this.InvItemPickedUpItemProperty.GetValue();
        }
        set
        {
            this.InvItemPickedUpItemProperty.SetValue((UIItemGained)value);
        }
    }

    public Property<string> AreasSurvivedProperty
    {
        get
        {
            return this._privateAreasSurvivedProperty;
        }
    }

    public string AreasSurvived
    {
        get
        {
            return this.AreasSurvivedProperty.GetValue();
        }
        set
        {
            this.AreasSurvivedProperty.SetValue((string)value);
        }
    }

    public Property<int> PeopleSavedPlaythroughProperty
    {
        get
        {
            return this._privatePeopleSavedPlaythroughProperty;
        }
    }

    public int PeopleSavedPlaythrough
    {
        get
        {
            return this.PeopleSavedPlaythroughProperty.GetValue();
        }
        set
        {
            this.PeopleSavedPlaythroughProperty.SetValue((int)value);
        }
    }

    public Property<int> ZombiesKilledPlaythroughProperty
    {
        get
        {
            return this._privateZombiesKilledPlaythroughProperty;
        }
    }

    public int ZombiesKilledPlaythrough
    {
        get
        {
            return this.ZombiesKilledPlaythroughProperty.GetValue();
        }
        set
        {
            this.ZombiesKilledPlaythroughProperty.SetValue((int)value);
        }
    }

    public Property<int> CoinsGainedPlaythroughProperty
    {
        get
        {
            return this._privateCoinsGainedPlaythroughProperty;
        }
    }

    public int CoinsGainedPlaythrough
    {
        get
        {
            return this.CoinsGainedPlaythroughProperty.GetValue();
        }
        set
        {
            this.CoinsGainedPlaythroughProperty.SetValue((int)value);
        }
    }

    public Property<int> CurrentAreaProperty
    {
        get
        {
            return this._privateCurrentAreaProperty;
        }
    }

    /// <summary>
    /// The getter returns the stored, already shifted value. Reading straight after a write
    /// therefore does not give back what was written.
    /// </summary>
    public int CurrentArea
    {
        get
        {
            return this.CurrentAreaProperty.GetValue();
        }
        set
        {
            // Stores value modulo 30, plus one, so non-negative input maps into 1 to 30. For
            // example, 0 gives 1, 29 gives 30, 30 gives 1 and 45 gives 16. Because C# remainder
            // keeps the sign of the dividend, -1 gives 0 and -29 gives -28. Setting 5 and then
            // reading CurrentArea yields 6.
            this.CurrentAreaProperty.SetValue((int)(value % 30 + 1));
        }
    }

    public Property<int> TotalHealthProperty
    {
        get
        {
            return this._privateTotalHealthProperty;
        }
    }

    public int TotalHealth
    {
        get
        {
            return this.TotalHealthProperty.GetValue();
        }
        set
        {
            this.TotalHealthProperty.SetValue((int)value);
        }
    }

    public Property<float> CurrentShieldPercentProperty
    {
        get
        {
            return this._privateCurrentShieldPercentProperty;
        }
    }

    public float CurrentShieldPercent
    {
        get
        {
            return this.CurrentShieldPercentProperty.GetValue();
        }
        set
        {
            this.CurrentShieldPercentProperty.SetValue((float)value);
        }
    }

    public Property<int> TotalShieldProperty
    {
        get
        {
            return this._privateTotalShieldProperty;
        }
    }

    public int TotalShield
    {
        get
        {
            return this.TotalShieldProperty.GetValue();
        }
        set
        {
            this.TotalShieldProperty.SetValue((int)value);
        }
    }

    public Property<float> FPSProperty
    {
        get
        {
            return this._privateFPSProperty;
        }
    }

    public float FPS
    {
        get
        {
            return this.FPSProperty.GetValue();
        }
        set
        {
            this.FPSProperty.SetValue((float)value);
        }
    }

    public Property<string> LevelNameProperty
    {
        get
        {
            return this._privateLevelNameProperty;
        }
    }

    public string LevelName
    {
        get
        {
            return this.LevelNameProperty.GetValue();
        }
        set
        {
            this.LevelNameProperty.SetValue((string)value);
        }
    }

    public Property<Vector3> ItemsToCollectNumProperty
    {
        get
        {
            return this._privateItemsToCollectNumProperty;
        }
    }

    /// <summary>
    /// Whole-vector replacement, as with MoveDirection, because Vector3 is a value type.
    /// </summary>
    public Vector3 ItemsToCollectNum
    {
        get
        {
            return this.ItemsToCollectNumProperty.GetValue();
        }
        set
        {
            this.ItemsToCollectNumProperty.SetValue((Vector3)value);
        }
    }

    /// <summary>
    /// Getter only, so the returned Collection is the fixed backing instance. The other collection
    /// accessors below behave the same way.
    /// </summary>
    public Collection<UICollectItem> ItemsToCollect
    {
        get
        {
            return this._privateItemsToCollect;
        }
    }

    /// <summary>
    /// Unlike the accessors around it, this one reads the field without "this.", which makes no
    /// difference to the result.
    /// </summary>
    public Collection<UIMissionItem> UIMissionsInGame
    {
        get
        {
            return _privateUIMissionsInGame;
        }
    }

    public Collection<UIMissionItem> UIMissionsInGameComplete
    {
        get
        {
            return this._privateUIMissionsInGameComplete;
        }
    }

    public Collection<UIMissionItem> UIMissionRespawnUpsell
    {
        get
        {
            return this._privateUIMissionRespawnUpsell;
        }
    }

    public Collection<UILevelUpRewardGroup> UILevelUpRewards
    {
        get
        {
            return this._privateUILevelUpRewards;
        }
    }

    public Collection<UICalendarDayInGame> UICalendarDays
    {
        get
        {
            return this._privateUICalendarDays;
        }
    }

    public Property<int> TotalRoomTimerProperty
    {
        get
        {
            return this._privateTotalRoomTimerProperty;
        }
    }

    public int TotalRoomTimer
    {
        get
        {
            return this.TotalRoomTimerProperty.GetValue();
        }
        set
        {
            this.TotalRoomTimerProperty.SetValue((int)value);
        }
    }

    public Property<float> RoomTimerPercentProperty
    {
        get
        {
            return this._privateRoomTimerPercentProperty;
        }
    }

    public float RoomTimerPercent
    {
        get
        {
            return this.RoomTimerPercentProperty.GetValue();
        }
        set
        {
            this.RoomTimerPercentProperty.SetValue((float)value);
        }
    }

    public Property<UIItemGained> GainedItemProperty
    {
        get
        {
            return this._privateGainedItemProperty;
        }
    }

    /// <summary>
    /// Separate from InvItemPickedUpItem; setting one leaves the other holding its old item.
    /// </summary>
    public UIItemGained GainedItem
    {
        get
        {
            return this.GainedItemProperty.GetValue();
        }
        set
        {
            this.GainedItemProperty.SetValue((UIItemGained)value);
        }
    }

    public Property<int> InvNewItemsProperty
    {
        get
        {
            return this._privateInvNewItemsProperty;
        }
    }

    public int InvNewItems
    {
        get
        {
            return this.InvNewItemsProperty.GetValue();
        }
        set
        {
            this.InvNewItemsProperty.SetValue((int)value);
        }
    }

    public Property<string> survivorGivenCurrencyProperty
    {
        get
        {
            return this._privatesurvivorGivenCurrencyProperty;
        }
    }

    /// <summary>
    /// Setting the currency text does not touch survivorGivenAmount, so the caller updates both
    /// together.
    /// </summary>
    public string survivorGivenCurrency
    {
        get
        {
            return this.survivorGivenCurrencyProperty.GetValue();
        }
        set
        {
            this.survivorGivenCurrencyProperty.SetValue((string)value);
        }
    }

    public Property<int> survivorGivenAmountProperty
    {
        get
        {
            return this._privatesurvivorGivenAmountProperty;
        }
    }

    public int survivorGivenAmount
    {
        get
        {
            return this.survivorGivenAmountProperty.GetValue();
        }
        set
        {
            this.survivorGivenAmountProperty.SetValue((int)value);
        }
    }

    public Property<string> SpecialOfferTimeLeftProperty
    {
        get
        {
            return this._privateSpecialOfferTimeLeft;
        }
    }

    /// <summary>
    /// Seeded by the constructor from the main menu when that exists. After that it changes only
    /// when this setter is called.
    /// </summary>
    public string SpecialOfferTimeLeft
    {
        get
        {
            return this.SpecialOfferTimeLeftProperty.GetValue();
        }
        set
        {
            this.SpecialOfferTimeLeftProperty.SetValue((string)value);
        }
    }

    public Property<LeaderboardItem> EOGNextFriendProperty
    {
        get
        {
            return this._privateEOGNextFriendProperty;
        }
    }

    /// <summary>
    /// Holds whatever LeaderboardItem reference is set, including null. It is not looked up in
    /// LeaderboardList.
    /// </summary>
    public LeaderboardItem EOGNextFriend
    {
        get
        {
            return this.EOGNextFriendProperty.GetValue();
        }
        set
        {
            this.EOGNextFriendProperty.SetValue((LeaderboardItem)value);
        }
    }

    public Property<LeaderboardItem> EOGPrevFriendProperty
    {
        get
        {
            return this._privateEOGPrevFriendProperty;
        }
    }

    public LeaderboardItem EOGPrevFriend
    {
        get
        {
            return this.EOGPrevFriendProperty.GetValue();
        }
        set
        {
            this.EOGPrevFriendProperty.SetValue((LeaderboardItem)value);
        }
    }

    /// <summary>
    /// Exposed without a setter, so leaderboard entries are replaced by changing the collection's
    /// contents.
    /// </summary>
    public Collection<LeaderboardItem> LeaderboardList
    {
        get
        {
            return this._privateLeaderboardList;
        }
    }

    public Property<bool> IsEndlessProperty
    {
        get
        {
            return this._privateIsEndlessProperty;
        }
    }

    /// <summary>
    /// Goes to the backing field directly rather than through IsEndlessProperty. Both reach the
    /// same object, so the effect matches the other properties.
    /// </summary>
    public bool IsEndless
    {
        get
        {
            return this._privateIsEndlessProperty.GetValue();
        }
        set
        {
            this._privateIsEndlessProperty.SetValue(value);
        }
    }

    public Property<int> EndlessMultProperty
    {
        get
        {
            return this._privateEndlessMultProperty;
        }
    }

    /// <summary>
    /// Like IsEndless, reads and writes the field directly; the value is stored as given, with no
    /// range check.
    /// </summary>
    public int EndlessMult
    {
        get
        {
            return this._privateEndlessMultProperty.GetValue();
        }
        set
        {
            this._privateEndlessMultProperty.SetValue(value);
        }
    }
}
