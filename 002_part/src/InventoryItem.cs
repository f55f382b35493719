/*
 * Defines inventory items: InitializeInventoryItem loads a static catalog of template items from a
 * CSV, and every live item is a copy of one template plus a random seed and an optional Attribute.
 * Assigning PrimaryAttribute, which happens only inside the private constructors, seeds a
 * System.Random from RandomSeed. It then rolls the template's base stat bonuses and the
 * attribute's bonuses from that same generator, so Serialize stores only the name, seed and
 * attribute, and Deserialize rebuilds the item from them. Level, XP progress, value and stat
 * display strings are derived on demand from Experience, LevelMax, XPCurveModifier and the
 * attribute's ValueMultiplier. RollForItem asks a server for a seed, level and rarity when online
 * and otherwise rolls locally over the level-sorted catalog. InitializeInventoryItem must run
 * before any item is built or loaded, because the constructors and lookups read its static
 * collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryItem : IDisposable
{
    //a bunch of constants for serialization
    public const string SLOT = "SLOT";
    public const string NAME = "NAME";
    public const string XP = "XP";

    public const string ATTRIBUTE = "ATTRIBUTE";
    public const string UNIQUELIST = "UNIQUELIST";
    public const string SEED = "SEED";
    public const string NEW = "NEW";
 
	private const float XP_SCALAR = 100;  //we set up our item DBs and such to make sense at level 0 first, and then apply multipliers for scaling above 1. "Nominal" level being 1 (first), not 0. so we need our XP to still operate as if level 1st is actually 0'th
    private const float STAT_NORMALIZE = 100;     //our stats never go above a value of 1, which means that normalized to "percent" they range to just one, which gets a little annoying to look at, so we scale up for visuals

    private Material m_itemMat;
    /// <summary>
    /// Null means a plain item with no attribute: value multiplier 1, COMMON rarity and a white
    /// name.
    /// </summary>
    private Attribute m_primaryAttribute;

    /// <summary>
    /// Per-instance rolled bonuses (base plus attribute), kept in insertion order so GetItemStat
    /// can address them by index; null when the template has no StatBonus.
    /// </summary>
    private IndexedDictionary<AffectedStat.Stat, float> m_statBonuses;
    private string m_fullName = string.Empty;

    public LocalizedString Name { get; private set; }
    public LocalizedString Desc { get; private set; }

    public HashSet<Inventory.Slot> AllowedSlots { get; private set; }

    public Inventory.Slot EquippedSlot { get; set; }
    public int InventoryIndex { get; set; }
    public int BaseValue { get; private set; }
    public int Experience { get; private set; }
    public int PlayerLevelReq { get; private set; }
    public int LevelMax { get; private set; }

    /// <summary>
    /// Every bonus roll draws from one System.Random seeded with this value, which is why the seed
    /// is saved in place of the bonus values.
    /// </summary>
    public int RandomSeed { get; private set; }
    public float XPCurveModifier { get; private set; }

    public bool IsNew { get; set; }

    /// <summary>
    /// Template-level bonus definition parsed from the CSV "Stats" column and shared by reference
    /// with every copy made from the template.
    /// </summary>
    private StatBonus MyBonus { get; set; }


    #region hacks
    public int CombineXPValue
    {
        get
        {
            // Base combine worth is 100 XP scaled by the attribute multiplier; with a multiplier
            // of 1.5 this rounds to 150, and at level 3 the property returns 450.
            int value = Mathf.RoundToInt(PrimaryAttribute == null ? XP_SCALAR : PrimaryAttribute.ValueMultiplier * XP_SCALAR);

            //xp gain from other items is scaled off of the equipped item's current "level" according to formula.
            value *= Level; 

            return value;
        }

    }

    public float XPPercentageOfCurrentLevel
    {
        get
        {
            // At max level there is no next threshold, so the bar reads as full instead of
            // dividing by a zero-width range.
            if (Level == LevelMax)
            {
                return 1.0f;
            }

            int minXP = TotalXPAtLevel(Level);
            int maxXP = TotalXPAtLevel(Level + 1);
            // Example with XPCurveModifier 2 and no attribute: levels 2 and 3 start at 200 and 500
            // XP, so 350 XP gives (350-200)/(500-200) = 0.5.
            return (float)(Experience - minXP) / (maxXP - minXP);
        }
    }

    public int Level
	{
		get
		{
            if (Experience == 0)
            {
                return 1;
            }
            else
            {
                // Inverts TotalXPAtLevel: solving (L+m)(L-1)*100*s/2 = XP for L gives L = ((1-m) +
                // sqrt((1-m)^2 + 4(m + 2XP/(100s))))/2, where m is XPCurveModifier and s the
                // multiplier.
                int calculatedLevel;
                float scalar = PrimaryAttribute != null ? PrimaryAttribute.ValueMultiplier : 1.0f;
                float a = (1 - XPCurveModifier);
                float b = (XPCurveModifier + ((float) 2 * Experience / XP_SCALAR / scalar));
                // Example with m = 2 and s = 1: at 200 XP, a = -1 and b = 6, sqrt(25) = 5, so the
                // level is 2; at 350 XP, b = 9 and the result 2.54 floors to 2.
                calculatedLevel = Mathf.FloorToInt((a + Mathf.Sqrt(a * a + 4 * b)) / 2);

                // The clamp keeps the level in 1..LevelMax even when XP goes past the last
                // threshold or the square root lands slightly low.
                return Mathf.Clamp(calculatedLevel, 1, LevelMax);
            }
		}
	}

    /// <summary>
    /// Cumulative XP needed to reach a level: (level + m)(level - 1) * 100 * multiplier / 2,
    /// rounded up; level 1 and below need 0, and levels above LevelMax are treated as LevelMax.
    /// </summary>
    private int TotalXPAtLevel(int level)
    {
        if(level <= 1)
        {
            return 0;
        }
        else if(level > LevelMax)
        {
            level = LevelMax;
        }

        float scalar = PrimaryAttribute != null ? PrimaryAttribute.ValueMultiplier : 1.0f;
        return Mathf.CeilToInt((level + XPCurveModifier) * (level - 1) * XP_SCALAR * scalar / 2);
	}

    /// <summary>
    /// XP span from level to level+1; at LevelMax both ends clamp to the same total, so it returns
    /// 0.
    /// </summary>
    public int XPToLevel(int level)
    {
        return TotalXPAtLevel(level + 1) - TotalXPAtLevel(level);
    }

    public int XPToNextLevel
	{
		get 
		{
			int itemLevel = Level;
            if (itemLevel == LevelMax)
			{
				return 0;
			}

            // With the example curve, 350 XP at level 2 needs 500 - 350 = 150 more; the zero floor
            // covers XP that the Level clamp already counts as reached.
            int remainingXP = TotalXPAtLevel(itemLevel + 1) - Experience;

            return remainingXP > 0 ? remainingXP : 0;
        }
    }
    #endregion

    public UnityEngine.Material ItemMaterial
    {
        get
        {
            // Built lazily on first use and cached; Dispose hands it back to the registry and
            // clears the cache, so a later read builds a new one.
            if (m_itemMat == null)
            {
                m_itemMat = SingletonResource<InvItemImgRegistry>.Instance.BuildMaterial(this);
            }
            return m_itemMat;
        }
    }

    public Attribute PrimaryAttribute 
    {
        get
        {
            return m_primaryAttribute;
        }

        private set
        {
            // Reassigning the same non-null attribute is a no-op, while null always re-rolls the
            // base bonuses; the constructors depend on this so that a plain item still gets its
            // base stats.
            if (m_primaryAttribute != value || value == null)
            {
                // Base bonuses are drawn before the attribute's, from the same generator, so both
                // depend only on RandomSeed; swapping the order would change every roll for a
                // given seed.
                System.Random rnd = new System.Random(RandomSeed);
                // Looks up the template by name in the static catalog, so Name and RandomSeed must
                // be set before this setter runs, and the catalog must be loaded.
                InitBaseStatBonuses(s_itemDictionary[Name.m_string], rnd);

                m_primaryAttribute = value;
                if (value != null)
                {
                    if(m_primaryAttribute == Attribute.GetAttribute("Unique"))
                    {
                        // Unique attributes roll only over the stat list in UniqueStats, which
                        // must be filled before the attribute is assigned.
                        value.GenerateRandomNewBonuses(ref m_statBonuses, rnd, UniqueStats);
                    }
                    else
                    {
                        value.GenerateNewBonuses(ref m_statBonuses, rnd);
                    }
                }
            }
        }
    }

    public Rarity PrimaryRarity {
        get
        {
            return PrimaryAttribute == null ? Rarity.GetRarity(RarityIndex.COMMON) : PrimaryAttribute.MyRarity;
        }
    }

    public int TotalValue
    {
        get
        {
            float scalar = PrimaryAttribute != null ? PrimaryAttribute.ValueMultiplier : 1.0f;
            // Each level above 1 adds 10% of base value: with BaseValue 100, level 11 and
            // multiplier 1.5, this gives 100 * 2.0 * 1.5 = 300.
            float lvlScalar = ((Level - 1) / 10f);
            return Mathf.RoundToInt(BaseValue * (1.0f + lvlScalar) * scalar);
        }
    }

    public string FullName 
    { 
        get 
        {
            // Composed once and cached in m_fullName; later reads return the cached text.
            if (string.IsNullOrEmpty(m_fullName))
            {
                m_fullName = PrimaryAttribute != null ? (string)PrimaryAttribute.Name + " " + (string)Name : (string)Name;
            }

            return m_fullName;
        }
    }

    /// <summary>
    /// Stats a Unique item may roll over; these are generated, or restored from a save, before
    /// PrimaryAttribute is assigned.
    /// </summary>
    public List<AffectedStat.Stat> UniqueStats { get; private set; }

    public Color NameColor
    {
        get 
        {
            return PrimaryAttribute != null ? PrimaryAttribute.MyRarity.Color : Color.white;
        }
    }

    /// <summary>
    /// Used only for catalog templates; -1 and INVALID mark an item that is neither in an inventory
    /// slot nor equipped.
    /// </summary>
    private InventoryItem()
    {
        InventoryIndex = -1;
        EquippedSlot = Inventory.Slot.INVALID;
    }


    //create a full-detail copy of another inventory item
    private InventoryItem(InventoryItem _item, int seed) : this(_item, seed, null as Attribute)
    {}

    //create a full-detail copy of another inventory item using the provided random seed
    private InventoryItem(InventoryItem _item, int seed, Attribute primaryAttribute)
    {
        // Copies template data; AllowedSlots is the template's own set object, shared rather than
        // duplicated, and Experience comes from the template before Deserialize overwrites it.
        Name = _item.Name;
        Desc = _item.Desc;
        InventoryIndex = _item.InventoryIndex;
        AllowedSlots = _item.AllowedSlots;
        Experience = _item.Experience;
        BaseValue = _item.BaseValue;
        LevelMax = _item.LevelMax;
        XPCurveModifier = _item.XPCurveModifier;
        PlayerLevelReq = _item.PlayerLevelReq;
        MyBonus = _item.MyBonus;
        IsNew = _item.IsNew;

        RandomSeed = seed;
        if(primaryAttribute == Attribute.GetAttribute("Unique"))
        {
            // Unique needs its two candidate stats ready before the PrimaryAttribute setter rolls
            // bonuses from them.
            UniqueStats = AffectedStat.GenerateRandomStatsForUnique(2);
        }
        // Assigning through the setter rolls all bonuses from the seed; a null attribute still
        // produces base bonuses.
        PrimaryAttribute = primaryAttribute;
        EquippedSlot = Inventory.Slot.INVALID;
    }

    //create a full-detail copy of another inventory item using the provided random seed and predefined stats
    private InventoryItem(InventoryItem _item, int seed, List<AffectedStat.Stat> stats)
    {
        // Restores a Unique item with a known stat list, so a saved Unique item rolls the same
        // bonuses again from its seed.
        Name = _item.Name;
        Desc = _item.Desc;
        InventoryIndex = _item.InventoryIndex;
        AllowedSlots = _item.AllowedSlots;
        Experience = _item.Experience;
        BaseValue = _item.BaseValue;
        LevelMax = _item.LevelMax;
        XPCurveModifier = _item.XPCurveModifier;
        PlayerLevelReq = _item.PlayerLevelReq;
        MyBonus = _item.MyBonus;
        IsNew = _item.IsNew;
        RandomSeed = seed;
        UniqueStats = stats;

        // UniqueStats is already set above, which the setter needs for the Unique roll.
        PrimaryAttribute = Attribute.GetAttribute("Unique");
        EquippedSlot = Inventory.Slot.INVALID;
    }

    /// <summary>
    /// Releases only the lazily built material; calling this twice is harmless because the field is
    /// cleared.
    /// </summary>
    public void Dispose()
    {
        if(m_itemMat != null)
        {
            SingletonResource<InvItemImgRegistry>.Instance.DerefMaterial(m_itemMat);
            m_itemMat = null;
        }
    } 


    /// <summary>
    /// Saves only what is needed to rebuild the item: template name, slot, XP and seed, with
    /// bonuses re-rolled on load.
    /// </summary>
    public Dictionary<string, EvvolorNode> Serialize()
    {
        Dictionary<string, EvvolorNode> dict = new Dictionary<string, EvvolorNode>();
        dict[NAME] = new EvvolorNode(Name.m_string);
        dict[SLOT] = new EvvolorNode((int)EquippedSlot);
        dict[XP] = new EvvolorNode(Experience);
        dict[SEED] = new EvvolorNode(RandomSeed);
        

        // NEW is written only when true; Deserialize treats the key's presence as the flag.
        if(IsNew)
        {
            dict[NEW] = new EvvolorNode(1);
        }

        var attr = PrimaryAttribute;
        if (attr != null)
        {
            dict[ATTRIBUTE] = new EvvolorNode(attr.Name.m_string);
            if (attr == Attribute.GetAttribute("Unique"))
            {
                // Unique stats are stored as a dictionary keyed "0", "1", and so on, holding each
                // stat's integer value.
                dict[UNIQUELIST] = new EvvolorNode();
                dict[UNIQUELIST].SetValue(new Dictionary<string, EvvolorNode>());

                var stats = UniqueStats;
                for (int i = 0; i < stats.Count; i++)
                {
                    dict[UNIQUELIST][i.ToString()].SetValue((int)stats[i]);
                }
            }
        }
        return dict;
    }

    /// <summary>
    /// Returns null when the node is not a dictionary, has no NAME, or names a template that is not
    /// in the catalog.
    /// </summary>
    public static InventoryItem Deserialize(EvvolorNode node)
    {
        InventoryItem item = null;
        if (node.Value != null && node.Value is Dictionary<string, EvvolorNode>)
        {
            var dict = node.AsDictionary();
            if(dict == null || !dict.ContainsKey(NAME))
            {
                Debug.LogWarning("Trying to deserialize invalid inventoryitem");
                return null;
            }

            InventoryItem b;
            if (s_itemDictionary.TryGetValue(dict[NAME].AsString(), out b))
            {
                EvvolorNode n;
                int seed;
                if (dict.TryGetValue(SEED, out n))
                {
                    seed = n.AsInt();
                }
                else
                {
                    // Saves without a seed get a fresh random one, so their bonuses come out
                    // different from before.
                    seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
                }
                if (dict.TryGetValue(ATTRIBUTE, out n))
                {
                    Attribute attr = Attribute.GetAttribute(n.AsString());
                    if (attr == Attribute.GetAttribute("Unique"))
                    {
                        List<AffectedStat.Stat> uniqueStats;
                        // A Unique save without a stat list gets two freshly generated stats.
                        if(!dict.TryGetValue(UNIQUELIST, out n))
                        {
                            uniqueStats = AffectedStat.GenerateRandomStatsForUnique(2);
                        }
                        else
                        {
                            uniqueStats = new List<AffectedStat.Stat>();
                            var statList = n.AsDictionary();
                            foreach (var pair in statList)
                            {
                                uniqueStats.Add((AffectedStat.Stat)pair.Value.AsInt());
                            }
                        }
                        item = new InventoryItem(b, seed, uniqueStats);
                    }
                    else
                    {
                        item = new InventoryItem(b, seed, attr);
                    }
                }
                else
                {
                    // No ATTRIBUTE key means a plain item; this overload passes a null attribute.
                    item = new InventoryItem(b, seed);
                }
                // Slot and XP are applied after construction and read with the indexer, so both
                // keys must be present; the bonus rolls do not depend on Experience, so setting it
                // late changes nothing.
                item.IsNew = dict.ContainsKey(NEW);
                item.EquippedSlot = (Inventory.Slot)dict[SLOT].AsInt();
                item.Experience = dict[XP].AsInt();
            }
            else 
            {
                Debug.LogError("INVALID SAVED ITEM FOUND!!!! " + dict[NAME].AsString());
            }
            
        }

        return item;
    }

    /// <summary>
    /// Builds an item from a catalog name, seed and attribute name; returns null with an error for
    /// an unknown base name.
    /// </summary>
    public static InventoryItem GenerateSpecific(string baseName, int seed, string attribute)
    {
        InventoryItem b;
        if (s_itemDictionary.TryGetValue(baseName, out b))
        {
            return new InventoryItem(b, seed, Attribute.GetAttribute(attribute));
        }
        else
        {
            Debug.LogError("Invalid inventoryitem name specified: " + baseName);
            return null;
        }
    }


    #region Stat Bonutes

    /// <summary>
    /// Replaces m_statBonuses with a fresh dictionary filled from the template's StatBonus using
    /// the caller's generator; without a template bonus the item ends up with no stats.
    /// </summary>
    public void InitBaseStatBonuses(InventoryItem _item, System.Random r)
    {
        if (_item.MyBonus != null)
        {
            m_statBonuses = new IndexedDictionary<AffectedStat.Stat, float>();
            _item.MyBonus.GenerateNewBonuses(ref m_statBonuses, r);
        }
        else
        {
            m_statBonuses = null;
        }
    }

    public float GetStatBonus(AffectedStat.Stat s)
    {
        return GetStatBonus(s, Level);
    }

    /// <summary>
    /// Returns 0 for stats the item lacks; for the rest, beneficial bonuses grow linearly from x1
    /// at level 1 to x2 at LevelMax.
    /// </summary>
    public float GetStatBonus(AffectedStat.Stat s, int level)
    {
        float result;
        if (m_statBonuses == null || !m_statBonuses.TryGetValue(s, out result))
        {
            return 0f;
        }
        // Only bonuses whose sign matches the stat's polarity are scaled, so harmful bonuses stay
        // fixed as the item levels; the LevelMax > 1 guard avoids dividing by zero.
        if (LevelMax > 1 && level >= 1 && ((result > 0) == AffectedStat.GetAffectedStat(s).IsPositiveStat))
        {
            // Example with LevelMax 10 at level 4: the factor is 1 + 3/9 = 1.333, so a 0.06 bonus
            // becomes 0.08.
            result *= (1.0f + ((float)(level - 1) / (LevelMax - 1)));
        }
        return result;
    }

    /// <summary>
    /// Gain from newLevel-1 to newLevel, in display units rounded to tenths.
    /// </summary>
    public float GetStatDisplayIncrease(AffectedStat.Stat s, int newLevel)
    {
        float newStat = GetStatBonus(s, newLevel) * STAT_NORMALIZE;
        float oldStat = GetStatBonus(s, newLevel - 1) * STAT_NORMALIZE;
        // Example with LevelMax 10 and a 0.06 bonus: level 4 gives 8.0 and level 3 gives 7.33, so
        // round(80) - round(73.3) = 7, shown as 0.7.
        int newStatRound = Mathf.RoundToInt(newStat*10) - Mathf.RoundToInt(oldStat*10);
        return newStatRound / 10f;
    }


    #endregion
    #region Actions

    /// <summary>
    /// No cap is applied here; Level and the related getters clamp at LevelMax instead.
    /// </summary>
    public void AddXP(int amount)
    {
        Experience += amount;
    }

    public bool IsAllowedInSlot(Inventory.Slot s)
    {
        var allowedSlots = AllowedSlots;
        // A null set allows every slot, while an empty set allows none; catalog items always have
        // a set, because ParseAllowedSlots never returns null.
        return allowedSlots == null || allowedSlots.Contains(s);
    }

    public static InventoryItem DEBUG_GetItemForSlot(Inventory.Slot s, int level)
    {
        return null;
    }

    #endregion
   
    #region Random Item Gen

    /// <summary>
    /// The callback may run later, after the server replies, or immediately when offline.
    /// </summary>
    public static void RollForItem(System.Action<InventoryItem> onGetItem, int minRarity = 0, bool bMatchPlayerLevel = false)
    {
        int playerLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();
        // Outside endless mode the level is capped at current progression; then a jitter of 0 up
        // to min(6, level) - 1 is added, so level 3 rolls 3..5 and level 10 rolls 10..15.
        if (!bMatchPlayerLevel)
        {
            if (!SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
            {
                playerLevel = Mathf.Min(playerLevel, SingletonResource<ProgressionManager>.Instance.GetCurrentLevel());
            }

            //add a random amount here so player can't depend on sm specific shop levels
            playerLevel += UnityEngine.Random.Range(0, Mathf.Min(6, playerLevel));
        }


        // The server path sends its own un-jittered level; a null reply falls back to a local roll
        // using the jittered level computed above.
        if(JALVANEXMiscTools.IsOnTheInternet())
        {
            GenerateFromServer(minRarity, bMatchPlayerLevel, (InventoryItem item) =>
            {
                if (item == null)
                {
                    //use local...
                    item = LocalRollForItem(UnityEngine.Random.Range(int.MinValue, int.MaxValue), playerLevel, Rarity.Roll(minRarity));
                }
                onGetItem(item);
            });
        }
        else
        {
            onGetItem(LocalRollForItem(UnityEngine.Random.Range(int.MinValue, int.MaxValue), playerLevel, Rarity.Roll(minRarity)));
        }
    }

    public static void LocalRollForItem(System.Action<InventoryItem> onGetItem, int minRarity)
    {
        LocalRollForItem(onGetItem, Rarity.Roll(minRarity));
    }

    /// <summary>
    /// Same level cap and jitter as RollForItem, but always rolls locally with a rarity chosen by
    /// the caller.
    /// </summary>
    public static void LocalRollForItem(System.Action<InventoryItem> onGetItem, Rarity r)
    {
        int playerLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();

        if (!SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
        {
            playerLevel = Mathf.Min(playerLevel, SingletonResource<ProgressionManager>.Instance.GetCurrentLevel());
        }
        playerLevel += UnityEngine.Random.Range(0, Mathf.Min(6, playerLevel));
        onGetItem(LocalRollForItem(UnityEngine.Random.Range(int.MinValue, int.MaxValue), playerLevel, r));
    }

    /// <summary>
    /// The seed fixes only the bonuses; the base item is picked with UnityEngine.Random and the
    /// attribute by GetRandomAttribute.
    /// </summary>
    private static InventoryItem LocalRollForItem(int seed, int level, Rarity r)
    {
        // In this tutorial shop state the raw player level is used, discarding the cap and jitter.
        if (TutorialManager.CurrentState == TutorialManager.eState.TutorialShop_HC)
        {
            level = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();
        }
        int levelindex;
        // Counts the leading items whose requirement is within level; this only works because
        // s_itemsByLevel is sorted by PlayerLevelReq.
        for (levelindex = 0; levelindex < s_itemsByLevel.Count && s_itemsByLevel[levelindex].PlayerLevelReq <= level; levelindex++)
        {
        }

        // Uniform pick among qualifying items; with levelindex 0, Range(0, 0) yields 0, so the
        // lowest-requirement item is used.
        return new InventoryItem(s_itemsByLevel[UnityEngine.Random.Range(0, levelindex)], seed, Attribute.GetRandomAttribute(r));
    }

    public static void GenerateFromServer(int minRarity, bool bMatchPlayerLevel, Action<InventoryItem> receiveItem)
    {
        int playerLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();
        if (!SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
        {
            playerLevel = Mathf.Min(playerLevel, SingletonResource<ProgressionManager>.Instance.GetCurrentLevel());
        }
        // The reply must contain "seed" and "rarity", and also "level" unless bMatchPlayerLevel;
        // otherwise the callback gets null.
        Srv_RequestItem.Send(playerLevel, (Dictionary<string, object> in_data) =>
        {
            if (in_data != null)
            {
                object seedObj;
                // Preset to the boxed local level so that, when bMatchPlayerLevel short-circuits
                // the lookup, levelObj still holds an Int32, which is why the Int32 branch exists.
                object levelObj = playerLevel;
                if (in_data.TryGetValue("seed", out seedObj))
                {
                    if ((bMatchPlayerLevel || in_data.TryGetValue("level", out levelObj)))
                    {
                        object rarityObj;
                        if (in_data.TryGetValue("rarity", out rarityObj))
                        {

                            // Parsed numbers may arrive as Int64 or double, so each value is
                            // unboxed by its runtime type.
                            int rarity = 0;
                            if (rarityObj.GetType() == typeof(System.Int64))
                            {
                                rarity = (int)(long)rarityObj;
                            }
                            else if (rarityObj.GetType() == typeof(double))
                            {
                                rarity = Mathf.FloorToInt((float)(double)rarityObj);
                            }
                            else
                            {
                                Debug.LogError("WTF, invalid number type");
                            }
                            // Raises the server rarity to the caller's minimum; an index with no
                            // Rarity falls back to COMMON.
                            rarity = Mathf.Max(minRarity, rarity);
                            Rarity sentRarity = Rarity.GetRarity(rarity);
                            if (sentRarity == null)
                            {
                                sentRarity = Rarity.GetRarity(RarityIndex.COMMON);
                            }

                            int level = 0;
                            if (levelObj.GetType() == typeof(System.Int64))
                            {
                                level = (int)(long)levelObj;
                            }
                            else if (levelObj.GetType() == typeof(System.Int32))
                            {
                                level = (int)levelObj;
                            }
                            else if (levelObj.GetType() == typeof(double))
                            {
                                level = Mathf.FloorToInt((float)(double)levelObj);
                            }
                            else
                            {
                                Debug.LogError("WTF, invalid number type, is instead: " + levelObj.GetType().ToString());
                            }
                            int groundLevel = bMatchPlayerLevel? playerLevel : level;
                            int seed = (int)UnityEngine.Random.value;
                            if (seedObj.GetType() == typeof(System.Int64))
                            {
                                seed = (int)(long)seedObj;
                            }
                            else if (seedObj.GetType() == typeof(double))
                            {
                                seed = Mathf.FloorToInt((float)(double)seedObj);
                            }
                            else
                            {
                                Debug.LogError("WTF, invalid number type");
                            }
                            Debug.Log("Server delivered item, seed: " + seed + "  level: " + groundLevel + "  rarity: " + sentRarity.Name.m_string, "item");
                            // The reply is turned into an item by the same local roll, using the
                            // server seed, level and rarity.
                            var item = LocalRollForItem(seed, groundLevel, sentRarity);

                            receiveItem(item);
                            return;
                        }
                    }
                }
            }
            receiveItem(null);

        });
    }

    private static bool s_initialized = false;

    private static IndexedDictionary<string, InventoryItem> s_itemDictionary;

    private static List<InventoryItem> s_itemsByLevel;

    /// <summary>
    /// Must be called before any item is created or loaded; calling it again logs a warning and
    /// replaces both collections.
    /// </summary>
    public static void InitializeInventoryItem()
    {
        //sanity
        if(s_initialized)
        {
            Debug.LogWarning("Reinitializing InventoryItem", "game");
        }
        s_initialized = true;

        var rows = CSVParser.LoadCSV(SpreadSheetRepository.Items);

        s_itemDictionary = new IndexedDictionary<string, InventoryItem>();
        s_itemsByLevel = new List<InventoryItem>();
        for (int i = 0; i < rows.Count; i++)
        {
            var row = rows[i];

            //parse name first, make sure it's there
            string nameString = row["Name"].AsString();
            // Rows whose name is empty after removing spaces are skipped, which lets blank
            // spreadsheet rows through.
            if (string.IsNullOrEmpty(AffectedStat.stripSpaces.Replace(nameString, string.Empty)))
            {
                continue;
            }

            InventoryItem item = new InventoryItem();

            //parse the rest
            item.AllowedSlots = ParseAllowedSlots(row["Slots"].AsString());
            item.Name = new LocalizedString(nameString);
            item.Desc = new LocalizedString(row["Description"].AsString());
            item.EquippedSlot = Inventory.Slot.INVALID;
            item.InventoryIndex = -1;

            item.Experience = 0;

            item.XPCurveModifier = row["XPCurveMultiplier"].AsFloat();
            item.LevelMax = row["LevelMax"].AsInt();
            item.PlayerLevelReq = row["Player Level Req"].AsInt();

            // Templates are flagged new and copies inherit the flag, so freshly rolled items start
            // as new.
            item.IsNew = true;

            if(item.LevelMax < 1)
            {
                // A missing or non-positive LevelMax gets a random multiple of 5 from 10 to 95,
                // since Range(2, 20) yields 2..19.
                item.LevelMax = UnityEngine.Random.Range(2, 20) * 5;
            }
            if(item.XPCurveModifier == 0.0f)
            {
                // A zero curve modifier gets a random whole number from 1 to 5.
                item.XPCurveModifier = UnityEngine.Random.Range(1, 6);
            }
            item.BaseValue = row["Value"].AsInt();

            item.MyBonus = new StatBonus(row["Stats"].AsString(), nameString + "(Item)");

            //NOTE: this add can throw if item name is duplicated in the CSV. Fix by renaming one or the other of the dupe names.
            s_itemDictionary.Add(item.Name.m_string, item);

            s_itemsByLevel.Add(item);
        }

        // LocalRollForItem depends on this ascending order by PlayerLevelReq.
        s_itemsByLevel.Sort((x, y) =>
        {
            return x.PlayerLevelReq.CompareTo(y.PlayerLevelReq);
        });
    }

    /// <summary>
    /// Splits on '|', drops empty entries and any name ParseSlot maps to INVALID; for example
    /// "A||B" gives the slots for A and B, and an empty string gives an empty set.
    /// </summary>
    private static HashSet<Inventory.Slot> ParseAllowedSlots(string s)
    {
        HashSet<Inventory.Slot> allowedSlots = new HashSet<Inventory.Slot>();

        var splits = s.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < splits.Length; i++)
        {
            Inventory.Slot slot = Inventory.ParseSlot(splits[i]);
            if (slot != Inventory.Slot.INVALID)
            {
                allowedSlots.Add(slot);
            }
        }
        return allowedSlots;
    }

    #endregion

    public override string ToString()
    {
        string toString = "Name: " + FullName +
                          "\nValue: " + TotalValue +
                          "\nDesc: " + (string)Desc +
                          "\nColor: " + NameColor +
                          "\nPlayerLevelReq: " + PlayerLevelReq +
                          "\nLevelMax: " + LevelMax +
                          "\nLevel: " + Level +
                          "\nXPToNextLevel: " + XPToNextLevel +
                          "\nValue: " + TotalValue +
                          "\nPrimary Stats: ";
        // Lists each rolled bonus as its raw stored value, before level scaling and display
        // normalization.
        if (m_statBonuses != null)
        {
            for (int i = 0; i < m_statBonuses.Count; i++)
            {
                var bonus = m_statBonuses.GetPairAtIndex(i);
                toString += "\n    " + bonus.Key + ": " + bonus.Value;
            }
        }
        else
        {
            toString += "None";
        }
        return toString;
    }

    /// <summary>
    /// Looks up the stat at a position in the rolled bonus order; returns INVALID when there are no
    /// bonuses or the index is past the end.
    /// </summary>
    public AffectedStat.Stat GetItemStat(int statNum)
    {
        AffectedStat.Stat stat = AffectedStat.Stat.INVALID;

        if(m_statBonuses != null && m_statBonuses.Count > statNum)
        {
            stat = m_statBonuses.GetPairAtIndex(statNum).Key;
        }

        return stat;
    }

    public bool IsStatBeneficial(int statNum)
    {
        AffectedStat.Stat stat = GetItemStat(statNum);
        if (stat == AffectedStat.Stat.INVALID)
        {
            return false;
        }

        var aStat = AffectedStat.GetAffectedStat(stat);
        
        // Beneficial when the sign of the current-level bonus matches the stat's polarity; a zero
        // bonus counts as non-positive.
        return aStat.IsPositiveStat == (GetStatBonus(stat) > 0f);
    }

    public string GetStatDisplayString(int statNum)
    {
        return GetStatDisplayString(statNum, Level);
    }

    public string GetStatDisplayString(int statNum, int level)
    {
        string statDislpay = string.Empty;

        AffectedStat.Stat stat = GetItemStat(statNum);
        if (stat == AffectedStat.Stat.INVALID)
        {
            return statDislpay;
        }

        var aStat = AffectedStat.GetAffectedStat(stat);

        float bonusValue = GetStatBonus(stat, level);

        if (bonusValue > 0)
        {
            // "#.#" with the invariant culture keeps one decimal and drops a trailing zero: 0.125
            // shows as "+ 12.5" and 0.1 as "+ 10".
            statDislpay = "+ " + (bonusValue * STAT_NORMALIZE).ToString("#.#", System.Globalization.CultureInfo.InvariantCulture) + " " + (string)aStat.Name;
        }
        else
        {
            //formatting: "- XX.X xxxxxx"
            statDislpay = "- " + ((bonusValue * STAT_NORMALIZE).ToString("#.#", System.Globalization.CultureInfo.InvariantCulture) + " " + (string)aStat.Name).Substring(1);
        }

        return statDislpay;
    }

    /// <summary>
    /// Current-level bonus scaled by STAT_NORMALIZE for display, or 0 when the index has no stat.
    /// </summary>
    public float GetStatBonusDisplayNum(int statNum)
    {
        AffectedStat.Stat stat = GetItemStat(statNum);
        if (stat == AffectedStat.Stat.INVALID)
        {
            return 0.0f;
        }

        var aStat = AffectedStat.GetAffectedStat(stat);

        float bonusValue = GetStatBonus(stat);

        return bonusValue*STAT_NORMALIZE;
    }

    /// <summary>
    /// UI colors given as 0-255 RGB and divided into Unity's 0-1 range.
    /// </summary>
    public static UnityEngine.Color kPositiveColor = new UnityEngine.Color(71/255.0f, 199/255.0f, 65/255.0f);
    public static UnityEngine.Color kNegativeColor = new UnityEngine.Color(200/255.0f, 65/255.0f, 65/255.0f);
    public static UnityEngine.Color kRequiredLevelOverColor = new UnityEngine.Color(201/255.0f, 65/255.0f, 65/255.0f);
    public static UnityEngine.Color kRequiredLevelUnderColor = new UnityEngine.Color(65/255.0f, 148/255.0f, 199/255.0f);
}
