/*
 * Loads the game's CSV tables and copies their values onto unit, zombie and catalogue data, and
 * answers lookups about missions and player levels. Awake runs ReadConfig, which parses every
 * TextAsset in m_configs into m_csvData. It then writes per-unit stats and unlock and cost data
 * onto the catalogue's prefabs and infos, writes zombie stats, and resorts the catalogue by the
 * inventory order it just set. All later lookups read the parsed tables, so m_csvData must exist
 * before any of them is called. DiscountValues is a standalone price helper driven by the two
 * discount factors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameConfig : SingletonResource<GameConfig> {

	/// <summary>
	/// CSV assets to parse; each one is stored in m_csvData under its asset name, which is the
	/// table key the lookups use, such as "Missions".
	/// </summary>
	public TextAsset[] m_configs;
	public Util_CSV m_csvData;
	static EvvolorNode m_cachedOffers;
	DateTime m_lastUpdate;				// time we successfully got the pricing info

	// viral costs of ziomonds
	public Dictionary<string, int> m_viralCosts = new Dictionary<string, int>();

	// offer data dictionary
	public Dictionary<string, EvvolorNode> m_offerData = new Dictionary<string, EvvolorNode>();

	// new unit discounts
	[HideInInspector]
	public float m_ZollarsToZiomonds = 0.0075f;

	[HideInInspector]
	public float m_NewUnitZollarsDiscount = 0.90f;  // 10% off

	[HideInInspector]
	public float m_NewUnitZiomondsDiscount = 0.90f; // 10% off

    void OnDestroy() 
    {
        m_offerData.Clear();
        m_csvData = null; 
        m_configs = null; 
    }

	/// <summary>
	/// The config is read before offers are refreshed, and the refresh is forced so that the
	/// four-hour window is skipped.
	/// </summary>
	void Awake() {

		ReadConfig();

		RefreshOffers(true);
	}

	/// <summary>
	/// Each price is scaled by its factor and rounded, but is lowered by one whenever rounding
	/// leaves a price above 1 unchanged. For example, 100 zollars at 0.9 becomes 90. A price of 3
	/// gives 2.7, which rounds back to 3, so it becomes 2. A price of 1 stays 1.
	/// </summary>
	public void DiscountValues(ref int zollars, ref int ziomonds) {

		// determine new costs (apply some discount)
		int newZollars = Mathf.RoundToInt((float)zollars * m_NewUnitZollarsDiscount);
		if (newZollars == zollars && newZollars > 1) {
			newZollars = zollars - 1;
		}

		int newZiomonds = Mathf.RoundToInt((float)ziomonds * m_NewUnitZiomondsDiscount);
		if (newZiomonds == ziomonds && newZiomonds > 1) {
			newZiomonds = ziomonds - 1;
		}

		zollars = newZollars;
		ziomonds = newZiomonds;
	}

	/// <summary>
	/// Refreshes the offers. Data is cached because offers don't change often.
	/// </summary>
	public void RefreshOffers(
		bool bForceUpdate
		) {

		// only update if we're online and we haven't updated in the last 4 hours
		if (!JALVANEXMiscTools.IsOnTheInternet()) {
			return;
		}

		// A forced call sets a large span so that it always falls past the four-hour window;
		// otherwise the span since m_lastUpdate decides.
		double diffHours = 0;
		if (bForceUpdate) {
			diffHours = 10000;
		}

		if (diffHours <= 0)
			diffHours = (DateTime.Now - m_lastUpdate).TotalHours;

		if (diffHours <= 4) {
			// return cached data
			return;
		} else {
			if (m_offerData != null) {
				// do nothing
			} else {
				return;
			}
		}
	}

	public void ReadConfig() {
		// Runs only while m_csvData is null, so a second call after a successful parse does
		// nothing.
		if ((m_csvData == null) && (m_configs != null)) {
			// parse the config
			m_csvData = new Util_CSV();
			foreach (TextAsset txt in m_configs) {
				m_csvData.LoadCSV(txt.name, txt);
			}
			// An empty unit name tells UpdateFightingUnits to configure every row instead of one
			// unit.
			UpdateFightingUnits(string.Empty);
			UpdateZombies();
			// Must follow the unit update, because the sort keys on inventoryOrder values that
			// ParseUnlockInfo has just written.
			SingletonResource<InfectedObjectCatalogue>.Instance.ResortLists();
		}
	}

	/// <summary>
	/// Resets the unlock fields before parsing the "Unlocked" cell, so at most one of level, goal
	/// or mission remains set. A cell such as "Level:5" gives unlockedAtLevel 5, and "Goal:x"
	/// stores x.
	/// </summary>
	void ParseUnlockInfo(DataDictionary row, InfectedObjectCatalogue.ObjectInfoBase info) {
		if (info != null) {

			var unlockString = row.GetValue("Unlocked");
			info.unlockedAtLevel = 0;
			info.unlockedByGoal = string.Empty;
			info.unlockedByMission = string.Empty;
			if (unlockString.StartsWith("Level:", StringComparison.CurrentCultureIgnoreCase)) {
				int.TryParse(unlockString.Split(':')[1], out info.unlockedAtLevel);
			} else if (unlockString.StartsWith("Goal:", StringComparison.CurrentCultureIgnoreCase)) {
				info.unlockedByGoal = unlockString.Split(':')[1];
			} else if (unlockString.StartsWith("Mission:", StringComparison.CurrentCultureIgnoreCase)) {
				info.unlockedByMission = unlockString.Split(':')[1];
			}
			info.inventoryOrder = row.GetInt("Inventory Position");
			info.costZollars = row.GetInt("Zollars");
			info.costSpecials = row.GetInt("Ziomonds");
			// The force-unlock price is the larger of the table value and 110% of the ziomond cost
			// (truncated), and never below 9. With 20 ziomonds and no table value it is 22; with 5
			// ziomonds it is 9.
			info.costSpecialsForceUnlock = Mathf.Max(row.GetInt("UnlockNBuy"), (int)(info.costSpecials * 1.1f));
			info.costSpecialsForceUnlock = Mathf.Max(info.costSpecialsForceUnlock, 9);
			info.consumableCount = row.GetInt("Consumable");
		}
	}

	/// <summary>
	/// With an empty name every FightingUnits row is applied; with a name, only the matching row is
	/// applied and the loop stops after it.
	/// </summary>
	public void UpdateFightingUnits(string inUnit) {
		bool singleUnit = inUnit.Length > 0;

		if (m_csvData.m_data.ContainsKey("FightingUnits")) {
			List<DataDictionary> heros = m_csvData.m_data["FightingUnits"];
			foreach (DataDictionary row in heros) {
				string unitName = row.GetValue("name");
				if (!singleUnit || unitName == inUnit) {
					GameObject prefab = SingletonResource<InfectedObjectCatalogue>.Instance.FindPrefab(row.GetValue("name"));
					if (prefab != null) {
						HumanBase human = prefab.GetComponent<HumanBase>();
						if (human != null) {
							InfectedObjectCatalogue.UnitInfo info = SingletonResource<InfectedObjectCatalogue>.Instance.GetUnitInfo(human);
							if (info != null) {
							    ParseUnlockInfo(row, info);
							}
							// Stored health is the table value scaled by the unit's health upgrade
							// level, so it is recomputed when CompleteUpgrade calls back in here.
							var upgMult = info.GetUpgradedMult(InfectedObjectCatalogue.UnitInfo.eUpgradeAttributes.Health);
							human.m_cost = row.GetInt("Cost");
							human.Health = row.GetFloat("Health") * upgMult;
							human.m_TurnSpeed = row.GetFloat("Turn Speed");

							// Upgrade cost and time pairs are written only when the first upgrade
							// cost is positive. The array is grown to two slots if it is shorter,
							// and is set to null otherwise.
							if (row.GetInt("Cost Up 1") > 0) {
								if (human.m_upgradeCostsTime.Length < 2) {
									human.m_upgradeCostsTime = new HumanBase.UpgradeCostsTime[2];
								}
								human.m_upgradeCostsTime[0] = new HumanBase.UpgradeCostsTime(row.GetInt("Cost Up 1"), row.GetFloat("Upgrade Time 1"));
								human.m_upgradeCostsTime[1] = new HumanBase.UpgradeCostsTime(row.GetInt("Cost Up 2"), row.GetFloat("Upgrade Time 2"));
							} else {
								human.m_upgradeCostsTime = null;
							}

							// Each HumanBaseComponent on the unit receives the same row and info,
							// so it can read its own columns.
							HumanBaseComponent[] comps = human.GetComponents<HumanBaseComponent>();
							foreach (HumanBaseComponent comp in comps) {
								comp.GameConfigure(row, info);
							}
						}
					}
					if (singleUnit)
						break;
				}
			}
		}
	}

	/// <summary>
	/// Writes CampaignZombies stats onto the InfectedBase and NavFollower components of each
	/// matching prefab; a prefab that lacks either component skips that part.
	/// </summary>
	void UpdateZombies() {
		if (m_csvData.m_data.ContainsKey("CampaignZombies")) {
			List<DataDictionary> heros = m_csvData.m_data["CampaignZombies"];
			foreach (DataDictionary row in heros) {
				GameObject prefab = SingletonResource<InfectedObjectCatalogue>.Instance.FindPrefab(row.GetValue("name"));
				if (prefab != null) {
					InfectedBase human = prefab.GetComponent<InfectedBase>();
					if (human != null) {
						human.m_CashValue = row.GetInt("Cash Value");

						human.Health = row.GetFloat("Health");
						human.GameConfig_SetDamage(row.GetFloat("Damage Amount"));
						human.m_fireDmgMult = row.GetFloat("Fire Dmg Mult");
					}
					NavFollower navFollowner = prefab.GetComponent<NavFollower>();
					if (navFollowner != null) {
						navFollowner.m_speed = row.GetFloat("Speed");
						navFollowner.m_speedMod = row.GetFloat("Speed Mod");
						navFollowner.m_marchSpeedScale = row.GetFloat("March Speed Scale");
						navFollowner.m_maxFacingDelta = row.GetFloat("Max Facing Delta");
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the multiplier of the first row whose name matches, or logs a warning and returns 0
	/// when there is no match.
	/// </summary>
	public float GetZMultiplierForMission(string missionName) {
		if (m_csvData.m_data.ContainsKey("Missions")) {
			List<DataDictionary> heros = m_csvData.m_data["Missions"];
			foreach (DataDictionary row in heros) {
				if (row.GetValue("name") == missionName) {
					return row.GetFloat("zombie multiplier");
				}
			}
		}

		Debug.LogWarning("No mission entry in game config for mission " + missionName);
		return 0.0f;
	}

	public int GetExpForMission(string missionName) {
		if (m_csvData.m_data.ContainsKey("Missions")) {
			List<DataDictionary> heros = m_csvData.m_data["Missions"];
			foreach (DataDictionary row in heros) {
				if (row.GetValue("name") == missionName) {
					return row.GetInt("exp");
				}
			}
		}

		Debug.LogWarning("No mission entry in game config for mission " + missionName);
		return 0;
	}

	/// <summary>
	/// Get the string array that indicates the new zombies that get introduced when this missions is first completed
	/// </summary>
	/// <returns>The new zombie types for mission.</returns>
	/// <param name="missionName">Mission name.</param>
	/// <param name="bEndless">true if in endless mode.</param>
	public string[] GetNewZombieTypesForMission(string missionName, bool bEndless) {
		if (m_csvData.m_data.ContainsKey("Missions")) {
			List<DataDictionary> heros = m_csvData.m_data["Missions"];
			foreach (DataDictionary row in heros) {
				if (row.GetValue("name") == missionName) {
					// this string is a comma separated listing (with quotes) of the zombies for this mission
					string newZombieTypes;
					if (bEndless) {
						// in endless mode, get the endless list
						newZombieTypes = row.GetValue("Endless Zombies");
					} else {
						// otherwise get the campaign list
						newZombieTypes = row.GetValue("New Zombies");
					}

					// remove the quotes
					newZombieTypes = newZombieTypes.Replace("\"", string.Empty);

					// split the list
					var list = newZombieTypes.Split(',');
					for (int ii = 0; ii < list.Length; ++ii) {
						list[ii] = list[ii].Trim();	// remove the whitespace around the strings
					}

					return list;
				}
			}
		}

		// Returns null rather than an empty array when the mission is missing, so callers must
		// check for it.
		Debug.LogWarning("No mission entry in game config for mission " + missionName);
		return null;
	}

	/// <summary>
	/// Only the first PlayerLevels row is read, and the level number itself is the column name; the
	/// float value is truncated to int.
	/// </summary>
	public int GetExpForLevel(int lvl) {
		if (m_csvData.m_data.ContainsKey("PlayerLevels")) {
			List<DataDictionary> data = m_csvData.m_data["PlayerLevels"];
			if (data.Count > 0) {
				var exp = data[0].GetFloat(lvl.ToString());
				return (int)exp;
			}
		}

		Debug.LogWarning("No entry for exp for player level " + lvl);
		return 0;
	}
}
