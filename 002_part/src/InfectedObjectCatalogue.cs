/*
 * Keeps the catalogue of player units and the zombie and other prefab arrays. It also tracks each
 * unit's unlock, purchase, consumable and upgrade state, which lives in the player data's "extra"
 * node. Each ObjectInfoBase builds its keys by joining a tag constant with the object name, so
 * renaming a prefab loses its saved state. GameConfig fills the cost and unlock fields from CSV
 * and calls FindPrefab and GetUnitInfo. An upgrade starts with StartUpgrading, which records the
 * unit, attribute and remaining count. Each game end then runs UpdateUpgrading, which counts down
 * and then calls CompleteUpgrade. CompleteUpgrade raises the stored level and has GameConfig
 * reconfigure that unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfectedObjectCatalogue : SingletonResource<InfectedObjectCatalogue> {

	public abstract class ObjectInfoBase
	{
		public delegate void ConsumableChangeDelegate();

		/// <summary>
		/// Key prefixes into the player's "extra" node; the object name is appended to each, and
		/// for upgrades "_upg" is followed by the attribute number.
		/// </summary>
		public const string unlocked_tag="_unlock_";
		public const string bought_tag="_btUnit_";
		public const string consumable_tag="_consCnt_";
		public const string upgrade_tag="_upg";
		
		public int unlockedAtLevel;				//determines what level this unit becomes available to use in the inventory
		public int costZollars;					//how much in-game currency ("zollars") it takes to obtain this unit.
		public int costSpecials;				//how much premium currency ("ziomonds") it takes to obtain this unit without the related goal. 
		public int costSpecialsForceUnlock;		// the cost to unlock unit and skip the goal requirement
		public int consumableCount;
		public bool bWhaleItem;
		public string unlockedByMission;		//what mission a related goal exists for this unit. alternative to level unlock.
		public string unlockedByGoal;			//what goal we have for this unit. alternative to level unlock.
		public int inventoryOrder;
		public abstract string GetObjectName();
		public abstract string GetObjectDisplayName();

		public bool RequiresPurchase
		{
			get
			{
				return costZollars > 0 || costSpecials > 0;
			}
		}

		public int CurrentConsumableCount
		{
			get
			{
				// The count lives in player data rather than in this object, so every info with
				// the same object name shares it.
				return AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][consumable_tag+GetObjectName()].AsInt();
			}
			set
			{
				// Negative values are stored as 0, and listeners are notified on every set.
				int thevalue = Mathf.Max(0,value);
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][consumable_tag+GetObjectName()].SetValue(thevalue);
				if (m_consumableChangeDelegate != null)
				{
					m_consumableChangeDelegate();
				}
			}
		}

		public ConsumableChangeDelegate m_consumableChangeDelegate = null;

		public bool IsConsumable
		{
			get
			{
				return consumableCount > 0;
			}
		}

		/// <summary>
		/// Marks the item as bought and adds one pack of consumableCount to the stored count; items
		/// that are not consumable add 0.
		/// </summary>
		public void Bought()
		{
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][bought_tag+GetObjectName()].SetValue(1);
			CurrentConsumableCount += consumableCount;
		}
		
		/// <summary>
		/// The unlock key is set to 1 by an unlock, and ClearRecentlyUnlocked moves it to 2, so
		/// only 1 means recently unlocked.
		/// </summary>
		public bool IsRecentlyUnlocked
		{
			get
			{
				return AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][unlocked_tag+GetObjectName()].AsInt()==1;
			}
		}
		public void ClearRecentlyUnlocked()
		{
			if (IsRecentlyUnlocked)
			{
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][unlocked_tag+GetObjectName()].SetValue(2);
			}
		}

		bool UnlockHelper()
		{
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][unlocked_tag+GetObjectName()].SetValue(1);
			return true;	
		}

		/// <summary>
		/// Sets the unlock key only when the item is not already unlocked, then also buys it when
		/// it has a price.
		/// </summary>
		public void ForceUnlock()
		{
			EvvolorNode extra = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"];
			
			if (!IsUnlocked())
			{
				extra[unlocked_tag+GetObjectName()].SetValue(1);
			}

			if (IsPurchasable()) {
				Bought();
			}
		}

		/// <summary>
		/// Items with no mission unlock only when the level crosses the threshold in this step. For
		/// example, with unlockedAtLevel 5, the pair oldLevel 4 and level 5 unlocks it, while 5 and
		/// 6 does not. Mission items unlock on a matching goal or a matching mission name.
		/// </summary>
		public bool TryUnlock(int oldLevel, int level,string mission,string[] goals)
		{
			if (IsAvailable(true))
			{
				return false;	//already unlocked
			}
			if (unlockedByMission.Length == 0)
			{
				if (level >= unlockedAtLevel && oldLevel < unlockedAtLevel)
				{
					return UnlockHelper();
				}
				return false;			
			}
			if (unlockedByGoal.Length > 0 && goals!=null)
			{
				foreach(string goal in goals)
				{
					if (goal==unlockedByGoal)
					{
						return UnlockHelper();				
					}
				}
			}
			if (unlockedByMission.Length > 0 && unlockedByMission == mission)
			{
				return UnlockHelper();
			}
			return false;
		}

		public bool IsUnlocked()
		{
			// always unlocked if purchased
			if (HasPurchased()) return true;

			// always unlocked if hack indicates so
			if (AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][unlocked_tag + GetObjectName()].AsBool()) {
				return true;
			}

			// level based unlock
			if (unlockedByMission.Length > 0)
				return false;			//mission-based unlocks are never available through level (or time)

			// Level stays 0 when player data is null, so only items with unlockedAtLevel 0 or less
			// pass this check.
			int level = 0;
			if (AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData != null) {
				level = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["level"].AsInt();
			}

			if (level >= unlockedAtLevel)
			{
				return true;
			}
			return false;
		}

		public bool HasPurchased()
		{
			return AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][bought_tag+GetObjectName()].AsBool();
		}

		/// <summary>
		/// Priced items count as available only once bought, and free ones once unlocked. Unless
		/// bIgnoreConsumable is set, a consumable with no stock left is unavailable.
		/// </summary>
		public bool IsAvailable(bool bIgnoreConsumable)
		{
			if (!bIgnoreConsumable)
			{
				if (IsConsumable && CurrentConsumableCount <= 0)
				{
					return false;
				}
			}
			if (costZollars > 0 || costSpecials > 0)
			{
				return HasPurchased();
			}
			return IsUnlocked();
		}
		
		public bool IsPurchasable()
		{
			if (costZollars <= 0 && costSpecials <= 0) return false;
			return IsUnlocked();
		}

		protected string GetGoalsDesc()
		{
			return string.Empty;
		}

		public virtual string GetFullDesc()
		{
			return string.Empty;
		}
		
		public virtual void CleanUp()
		{
			;
		}

		public abstract void UnlockSpecialHack();
	}
	
	// timings are in humanbase

	[System.Serializable]
	public class UnitInfo : ObjectInfoBase
	{
		public HumanBase unit;

 		public HumanBase maskedByUnit;
		private UnitInfo maskedByUnitInfo = null;

		public UnitInfo(HumanBase obj)
		{
			unit = obj;
		}

		public override string GetObjectName()
		{
			return unit.name;
		}

		public override string GetObjectDisplayName()
		{
			return unit.UnitName;
		}

		public override string GetFullDesc()
		{
			if (unlockedByGoal.Length > 0)
			{
				return GetGoalsDesc();
			}
			return (string)unit.m_unitDesc;
		}

		public override void UnlockSpecialHack()
		{
		}

		// special unlock abilities
		// instant unlocking
		public int upgradeAccelZiomonds;
		public int upgradeNumMissions;
		public float upgradeCostMultPerLevel;

		public enum eUpgradeAttributes
		{
			Health,
			Range,
			Damage,

			NUMATTRIBUTES
		}

		/// <summary>
		/// Cost is based on the next level: upgradeAccelZiomonds times upgradeCostMultPerLevel to
		/// the power of the current level plus one. With 10 ziomonds, a factor of 1.5 and current
		/// level 1, the result is 10 × 2.25, truncated to 22.
		/// </summary>
		public int GetUpgradeNowCost(eUpgradeAttributes attribute)
		{
			int lvl = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][unit.name + upgrade_tag + (int)attribute].AsInt();
			lvl++;

			float mult = Mathf.Pow(upgradeCostMultPerLevel, lvl);

			return (int)(upgradeAccelZiomonds * mult);
		}

		/// <summary>
		/// Only one upgrade can be pending, because the unit, attribute and progress keys are
		/// shared. The mission count uses the current level, so with 3 missions, a factor of 2 and
		/// level 1 it is 6.
		/// </summary>
		public void StartUpgrading(eUpgradeAttributes attribute)
		{			
			EvvolorNode extra = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"];
			int lvl = extra[unit.name + upgrade_tag + (int)attribute].AsInt();
			float mult = Mathf.Pow(upgradeCostMultPerLevel, lvl);
			
			extra[upgrade_progress].SetValue((int)(upgradeNumMissions * mult));
			extra[upgrade_unit_tag].SetValue(unit.name);
			extra[upgrade_unit_attr_tag].SetValue((int)attribute);
		}

		public void CompleteUpgrade(eUpgradeAttributes attribute)
		{			
			EvvolorNode extra = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"];
			int lvl = extra[unit.name + upgrade_tag + (int)attribute].AsInt();
			lvl++;
			extra[unit.name + upgrade_tag + (int)attribute].SetValue(lvl);
			// Re-runs the CSV setup for this unit alone so that its stats pick up the new level.
			SingletonResource<GameConfig>.Instance.UpdateFightingUnits(unit.name);	 // reconfigure the units with the new attribute values
		}

		// doesn't work for masked units
		public int GetUpgradedLevel(eUpgradeAttributes attribute)
		{			
			EvvolorNode extra = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"];
			return extra[unit.name + upgrade_tag + (int)attribute].AsInt();
		}

		// doesn't work for masked units
		public float GetUpgradedMult(eUpgradeAttributes attribute)
		{
			EvvolorNode extra = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"];
			float mult = 1.0f;
			int lvl = extra[unit.name + upgrade_tag + (int)attribute].AsInt();

			switch (attribute)
			{
			case eUpgradeAttributes.Health:
				mult += upgradeHealthPercIncr * lvl;
				break;

			case eUpgradeAttributes.Damage:
				mult += upgradeDmgPercIncr * lvl;
				break;

			case eUpgradeAttributes.Range:
				mult += upgradeRangePercIncr * lvl;
				break;
			}

			return mult;
		}

		public float upgradeHealthPercIncr;
		public float upgradeDmgPercIncr;
		public float upgradeRangePercIncr;

		/// <summary>
		/// Follows the chain of masking units recursively and caches each link's info. It returns
		/// true if the given unit appears anywhere up the chain.
		/// </summary>
		public bool IsMaskedBy(HumanBase unit)
		{
			if (maskedByUnit != null)
			{
				if (unit == maskedByUnit)
				{
					return true;
				}
				if (maskedByUnitInfo == null)
				{
					maskedByUnitInfo = SingletonResource<InfectedObjectCatalogue>.Instance.GetUnitInfo(maskedByUnit);
				}
				if (maskedByUnitInfo == null)
				{
					return false;
				}
				return maskedByUnitInfo.IsMaskedBy(unit);
			}
			return false;
		}

		/// <summary>
		/// A unit is masked when its masking unit is available, ignoring consumable stock, or is
		/// itself masked, checked up the chain.
		/// </summary>
		public bool IsMasked()
		{
			if (maskedByUnit != null)
			{
				if (maskedByUnitInfo == null)
				{
					maskedByUnitInfo = SingletonResource<InfectedObjectCatalogue>.Instance.GetUnitInfo(maskedByUnit);
				}
				if (maskedByUnitInfo == null)
				{
					return false;
				}
				return (maskedByUnitInfo.IsAvailable(true) || maskedByUnitInfo.IsMasked());
			}
			return false;
		}


		public override void CleanUp()
		{
			base.CleanUp();
			unit = null;
			maskedByUnit = null;
			maskedByUnitInfo = null;
		}
	}

	//
	// end inner classes
	//

	public const string upgrade_progress = "upgprog";
	public const string upgrade_unit_tag = "upgunit";
	public const string upgrade_unit_attr_tag = "upgunitattr";

	/// <summary>
	/// Upgrade keys stored in the "extra" node: remaining missions, upgrading unit name and
	/// attribute number.
	/// </summary>
	public int m_maxUpgrades;
	
	public UnitInfo[] m_units;
    public GameObject[] m_infectedUnits;
    public GameObject[] m_otherObjects;

	Dictionary<string, GameObject> m_prefabLookup;  // cache the prefabs by name

	void OnDestroy()
    {
		foreach (UnitInfo info in m_units)
		{
			info.CleanUp();
		}
        m_units = null;
        m_infectedUnits = null;
        m_otherObjects = null;
		if (m_prefabLookup != null)
		{
			m_prefabLookup.Clear();
			m_prefabLookup = null;
		}
    }

    /// <summary>
    /// Linear search by prefab name; returns null when no unit matches.
    /// </summary>
    public UnitInfo GetUnitInfo(string unitName)
    {
        foreach (UnitInfo info in m_units)
        {            
            if(info.unit.name==unitName) return info;
        }
        return null;
    }

	public ObjectInfoBase GetInfo(string name)
	{
		return GetUnitInfo(name);
	}

    public UnitInfo GetUnitInfo(HumanBase unit)
    {
        foreach (UnitInfo info in m_units)
        {
            if (info.unit == unit) return info;
        }
        return null;
    }

	/// <summary>
	/// Ascending by inventoryOrder; Array.Sort is not stable, so entries with equal orders may
	/// swap.
	/// </summary>
	void Resort(ObjectInfoBase[] itemList)
	{
		System.Array.Sort(itemList, delegate(ObjectInfoBase info1, ObjectInfoBase info2)
		{
			return info1.inventoryOrder.CompareTo(info2.inventoryOrder);
		});
	}

	public void ResortLists()
	{
		Resort(m_units);
	}

	/// <summary>
	/// Find the prefab with the given name.
	/// </summary>
	/// <returns>The prefab.</returns>
	/// <param name="name">Name.</param>
	/// <remarks>
	/// The names given in the parameter have been cut off at the 20 character limit, but they are unique.
	/// </remarks>
	public GameObject FindPrefab(string name) {

		// build the lookup cache if needed
		if (m_prefabLookup == null) {
			m_prefabLookup = new Dictionary<string, GameObject>(m_units.Length + m_infectedUnits.Length + m_otherObjects.Length);

			// team military
			foreach (UnitInfo unit in m_units) {
				m_prefabLookup.Add(unit.unit.name, unit.unit.gameObject);
			}

			// zombies
			foreach (var prefab in m_infectedUnits) {
				m_prefabLookup.Add(prefab.name, prefab);
			}

			// other objects (currently lootables, only)
			foreach (var prefab in m_otherObjects) {
				m_prefabLookup.Add(prefab.name, prefab);
			}
		}

		// A missing name is logged and null is returned, which callers such as GameConfig skip
		// over.
		var obj = m_prefabLookup.ContainsKey(name) ? m_prefabLookup[name] : null;
		if (obj == null) {
			Debug.Log("Prefab registry can't find " + name);
		}

		return obj;
	}

	/// <summary>
	/// Call this at the end of the game.. Returns the unit that just got fixed.. Decrements the count
	/// </summary>
	public HumanBase UpdateUpgrading()
    {
        EvvolorNode extra = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"];
        string testName = extra[upgrade_unit_tag].AsString();
        // The attribute is read before the name check, but it is only used when an upgrade is
        // pending.
        UnitInfo.eUpgradeAttributes attribute = (UnitInfo.eUpgradeAttributes)extra[upgrade_unit_attr_tag].AsInt();
		if (testName.Length > 0)
		{
			int progress = extra[upgrade_progress].AsInt();
			progress--;
			// For example, a stored progress of 1 drops to 0, so the pending upgrade is cleared
			// and completed, and its unit is returned. A progress of 3 is stored back as 2, and
			// null is returned.
			if (progress <= 0)
			{
				extra[upgrade_unit_tag].SetValue(string.Empty);
				extra[upgrade_progress].SetValue(0);
                UnitInfo info = GetUnitInfo(testName);
				if (info != null)
				{
                    info.CompleteUpgrade(attribute);
					return info.unit;
				}
			}
			else
			{
				extra[upgrade_progress].SetValue(progress);
			}
		}
		return null;
	}

	// cheat function
	/// <summary>
	/// Completes all the current fixing actions
	/// </summary>
	public void ForceUpgradeNow()
	{
		// Each pass counts one game down, so the loop ends once the pending unit name is cleared.
		while (AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["extra"][upgrade_unit_tag].AsString().Length > 0)
		{
			UpdateUpgrading();       // will clear upgrade_unit after a bunch of loops
		}
	}


}
