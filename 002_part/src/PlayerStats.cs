/*
 * Keeps the player's running totals and XP level, works out per-level rewards and day tuning, and
 * loads the nine data sheets these values come from. Awake starts InitialLoad, which passes each
 * sheet's cached download, or nothing, to its loader at one sheet per frame. Later A/B test data
 * can change a sheet's URL; the old copy is then cleared and the new one downloaded.
 * m_activeDownloads counts loads still in flight, and item types are initialized only when that
 * count is zero and updates are allowed. Totals are stored in the save data's "totals" node, keyed
 * by TotalStat names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerStats : AutoCreatedSingleton<PlayerStats>
{
	/// <summary>
	/// Static, so it outlives any one instance. While false, downloads still run and are cached,
	/// but their loaders are not called, TryInitializeItems does nothing and EverythingLoaded
	/// reports true.
	/// </summary>
	private static bool m_bIsSafeToUpdate = true;
	public static bool IsSafeToUpdateData {
		set { m_bIsSafeToUpdate = value; }
		get { return m_bIsSafeToUpdate; }
	}
	
	/// <summary>
	/// Each name's ToString() is the key looked up in the save data's "totals" node, so renaming a
	/// member stops it from finding its saved value. INVALID is -1, so PLAYER_CURRENT_XP is 0 and
	/// NUM_TOTALS equals the number of real stats.
	/// </summary>
	public enum TotalStat
	{
		INVALID = -1,
		PLAYER_CURRENT_XP,
		SCORE,
		DISTANCE,
		CIVILIANS_COLLECTED,
		CIVILIANS_SAVED,
		POWERUPS_USED,
		LEVELS,
		SUPPLIES,
		SUPPLIES_TOOLS,
		SUPPLIES_MEDS,
		SUPPLIES_FOOD,
		SUPPLIES_FUEL,
		ZOMBIES_KILLED,
		TRAMPOLINES,
		COINS_COLLECTED,
		COINS_SPENT,
		ITEMS_COLLECTED,
		ITEMS_MAXED,
		TIMES_KNOCKED_BACK,
		DEATHS,
		NO_RAGE_AREAS,
		NUM_MISSION_SLOTS,
		STAMINA,
		NO_KNOCKBACK_AREAS,
		ZOMBIES_ALERTED,
		GIANTS_KILLED,
		MAX_DAY_COMPLETED,
		ITEMS_FROM_CIVILIANS,
		NUM_TOTALS
	}
	/// <summary>
	/// The currency ids in the order LANBEVO_GameInfo sets them up: Cash (soft), then Coins (hard).
	/// </summary>
	public enum Resource
	{
		SCore,
		HCore
	}
	//separating this out so we don't have to resave savedata with a lot of empty stats that won't ever be used
	private static Dictionary<TotalStat, LocalizedString> s_statStrings;
	/// <summary>
	/// Returns the enum name for any stat without an entry, such as SUPPLIES_TOOLS, and for every
	/// stat before Awake has built the table. The LocalizedString is returned through its
	/// conversion to string.
	/// </summary>
	public static string GetTotalStatString(TotalStat stat)
	{
		LocalizedString loc;
		if(s_statStrings == null || !s_statStrings.TryGetValue(stat, out loc))
			return stat.ToString();
		
		return loc;
	}
	
	/// <summary>
	/// Called from Awake. Stats left out here fall back to their enum names in GetTotalStatString.
	/// </summary>
	private static void InitTotalStatStrings()
	{
		s_statStrings = new Dictionary<TotalStat, LocalizedString>();
		s_statStrings.Add(TotalStat.PLAYER_CURRENT_XP, new LocalizedString("Experience"));
		s_statStrings.Add(TotalStat.SCORE, new LocalizedString("Score"));
		s_statStrings.Add(TotalStat.DISTANCE, new LocalizedString("Distance Run"));
		s_statStrings.Add(TotalStat.CIVILIANS_COLLECTED, new LocalizedString("Civilians Collected"));
		s_statStrings.Add(TotalStat.CIVILIANS_SAVED, new LocalizedString("Civilians Saved"));
		s_statStrings.Add(TotalStat.POWERUPS_USED, new LocalizedString("Powerups Used"));
		s_statStrings.Add(TotalStat.LEVELS, new LocalizedString("Days Completed"));
		s_statStrings.Add(TotalStat.SUPPLIES, new LocalizedString("Toppings Collected"));
		s_statStrings.Add(TotalStat.ZOMBIES_KILLED, new LocalizedString("Zombies Killed"));
		s_statStrings.Add(TotalStat.GIANTS_KILLED, new LocalizedString("Giants Killed"));
		s_statStrings.Add(TotalStat.TRAMPOLINES, new LocalizedString("Parkour Moves"));
		s_statStrings.Add(TotalStat.COINS_COLLECTED, new LocalizedString("Cash Collected"));
		s_statStrings.Add(TotalStat.COINS_SPENT, new LocalizedString("Cash Spent"));
		s_statStrings.Add(TotalStat.ITEMS_COLLECTED, new LocalizedString("Items Acquired"));
		s_statStrings.Add(TotalStat.ITEMS_MAXED, new LocalizedString("Items At Max Level"));
		s_statStrings.Add(TotalStat.TIMES_KNOCKED_BACK, new LocalizedString("Times Knocked Back"));
		s_statStrings.Add(TotalStat.DEATHS, new LocalizedString("Deaths"));
		s_statStrings.Add(TotalStat.NO_RAGE_AREAS, new LocalizedString("Days Completed Without Rage"));
		s_statStrings.Add(TotalStat.NUM_MISSION_SLOTS, new LocalizedString("Mission Slots Unlocked"));
		s_statStrings.Add(TotalStat.STAMINA, new LocalizedString("Energy"));
		s_statStrings.Add(TotalStat.NO_KNOCKBACK_AREAS, new LocalizedString("Days Completed Without Damage"));
		s_statStrings.Add(TotalStat.ZOMBIES_ALERTED, new LocalizedString("Zombies Alerted"));
		s_statStrings.Add(TotalStat.MAX_DAY_COMPLETED, new LocalizedString("Days Completed In Calendar"));
	}
	
	/// <summary>
	/// Matching ignores case. An unknown name logs an error and returns INVALID instead of
	/// throwing.
	/// </summary>
	public static TotalStat ParseStat(string str)
	{
		try {
			return (TotalStat)System.Enum.Parse(typeof(TotalStat), str, true);
		} catch(System.ArgumentException /*e*/) {
			Debug.LogError("Invalid TotalStat: " + str);
			return TotalStat.INVALID;
		}
	}
	
	/// <summary>
	/// Indexed in parallel with m_dataItems and m_currentURLs. Entry i loads sheet m_dataItems[i]
	/// and takes (success, text).
	/// </summary>
	System.Action<bool, string>[] m_loadDataFuncs;
	
	/// <summary>
	/// Count of pending work. Each DownloadUrlToCSV adds one and removes it when the download
	/// completes, and InitialLoad and OnABTestReceived each hold one extra while they loop.
	/// TryInitializeItems and EverythingLoaded treat zero or less as done.
	/// </summary>
	private int m_activeDownloads;
	
	public static System.Action MissionsLoaded;
	public static System.Action PlayerProgressionLoaded;
	
	[HideInInspector] public List<LANBEVO_AchievementsAndMissions.MissionDef> m_currentMissions;
	
	public Inventory m_inventory;
	
	/// <summary>
	/// Rows of the progression sheet, where row i describes reaching level i+2. It stays null until
	/// LoadProgressionInfo runs, and most of the level methods below index it without checking for
	/// null.
	/// </summary>
	private List<EvvolorNode> m_playerProgression = null;
	
	/// <summary>
	/// NUM_TOTALS returns 0 without a lookup. Any other stat whose key is missing from "totals"
	/// logs an error and returns 0, which happens before the save data is set up.
	/// </summary>
	public static int GetTotalStat(TotalStat stat)
	{
		if(stat == TotalStat.NUM_TOTALS)
			return 0;
		EvvolorNode totalDict = JALVANEXPlayer.Instance.PlayerData["totals"];
		if(totalDict.ContainsKey(stat.ToString()))
			return totalDict[stat.ToString()].AsInt();
		else {
			Debug.LogError("SaveData not loaded yet - Totals Dictionary not initialized in savedata");
			return 0;
		}
	}
	
	/// <summary>
	/// Mirrors GetTotalStat: a missing key logs an error and the value is dropped. It overwrites
	/// the total, so callers that add to it must read it first.
	/// </summary>
	public static void SetTotalStat(TotalStat stat, int val)
	{
		if(stat == TotalStat.NUM_TOTALS)
			return;
		EvvolorNode totalDict = JALVANEXPlayer.Instance.PlayerData["totals"];
		if(totalDict.ContainsKey(stat.ToString()))
			totalDict[stat.ToString()].SetValue(val);
		else {
			Debug.LogError("SaveData not loaded yet - Totals Dictionary not initialized in savedata");
			return;
		}
	}
	
	/// <summary>
	/// Needs at least 8 progression rows. Row 7's threshold, the XP to reach level 9, picks between
	/// a sheet search below level 9 and a formula at or above it.
	/// </summary>
	public int GetPlayerLevel()
	{
		if(m_playerProgression == null)
			return 0;
		
		int playerXP = GetTotalStat(TotalStat.PLAYER_CURRENT_XP);
		int nextLevel = m_playerProgression[7]["Total XP Req"].AsInt();
		if(playerXP < nextLevel)
		{
			// Checks the thresholds for levels 2 through 8 in turn and returns the first level
			// whose next threshold the XP has not reached. For example, with XP under row 0's
			// value the result is level 1.
			for(int i=1;i<8;++i)
			{
				nextLevel = m_playerProgression[i-1]["Total XP Req"].AsInt(); //i-1 because level index starts at 1, and "Total Xp Req" stuff starts at 2
				if(playerXP < nextLevel)
					return i;
			}
			//this will be equal to 8 here, so the next level is technically 9 (loop stuff below starts at 9)
			return 8;
		}
		else
		{
			// Above the sheet each level costs 900 + 300 * level more. If row 7 holds 10000, level
			// 10 needs 13600 and level 11 needs 17500, so 12000 XP gives 9 and 14000 XP gives 10.
			int curLevel = 9;
			while(true)
			{
				nextLevel = nextLevel + (900 + 300 * curLevel);
				if(playerXP < nextLevel)
					return curLevel;
				
				curLevel++;
			}
		}
	}
	
	// Cumulative XP needed to reach a level: sheet rows up to level 9, the GetPlayerLevel formula beyond.
	private int LevelXPThreshold(int level)
	{
		// Level 1 and below start from zero XP because they have no row. Levels 2 to 9 read row
		// level-2, and higher levels add the formula steps for levels 9 through level-1 to row 7's
		// value.
		if(level < 2)
			return 0;
		if(level <= 9)
			return m_playerProgression[level-2]["Total XP Req"].AsInt();
		int xp = m_playerProgression[7]["Total XP Req"].AsInt();
		for(int l = 9; l < level; ++l)
			xp += 900 + 300 * l;
		return xp;
	}
	
	/// <summary>
	/// Returns XP earned since the current level began. It reads the same thresholds GetPlayerLevel
	/// uses, so the result falls between 0 and that level's XPToNextLevel.
	/// </summary>
	public int XPThisLevel()
	{
		if(m_playerProgression == null)
			return 0;
		int playerXP = GetTotalStat(TotalStat.PLAYER_CURRENT_XP);
		int curLevel = GetPlayerLevel();
		// This is the cumulative XP needed to reach the current level. Level 1 starts
		// from 0 because it has no row.
		int curLevelXP = LevelXPThreshold(curLevel);
		return playerXP - curLevelXP;
	}
	
	/// <summary>
	/// Returns the width of one level's XP band. For level 9 it is 3600, the first formula step,
	/// and for level 1 it is row 0's threshold. Without progression data it returns 1, which keeps
	/// a division by this value from dividing by zero.
	/// </summary>
	public int XPToNextLevel(int level)
	{
		if(m_playerProgression == null)
			return 1;
		// Thresholds follow the sheet rows and then the formula in GetPlayerLevel.
		int curLevelXP = LevelXPThreshold(level);
		int nextLevelXP = LevelXPThreshold(level + 1);
		return nextLevelXP - curLevelXP;
	}
	
	public int XPToNextLevel()
	{
		return XPToNextLevel(GetPlayerLevel());
	}
	
	/// <summary>
	/// Zero or negative amounts are ignored. The XP node is read directly from "totals", so the
	/// save data must already hold PLAYER_CURRENT_XP.
	/// </summary>
	public void AddPlayerXP(int amount)
	{
		if(amount <= 0)
			return;
		int oldLevel = GetPlayerLevel();
		EvvolorNode xpNode = JALVANEXPlayer.Instance.PlayerData["totals"][TotalStat.PLAYER_CURRENT_XP.ToString()];
		xpNode.SetValue(xpNode.AsInt() + amount);
		
		int newLevel = GetPlayerLevel();
		// Each level crossed gets its bonus once, in order. A large gain from level 3 to 5 calls
		// GiveLevelUpBonus(3) and then GiveLevelUpBonus(4). XP is already saved, so every call
		// sees the final level.
		for(int i = oldLevel; i < newLevel; ++i)
		{
			Debug.Log("Level Up! (" + i + "-" + (i+1) + ")", "game");
			GiveLevelUpBonus(i);
		}
		
		// Checking oldLevel as well makes these two reports fire only on the gain that first
		// reaches level 4, not on later gains past it.
		if(newLevel >= 4 && oldLevel < 4)
		{
			TapjoyAndroid.actionComplete("YOUR_TAPJOY_ACTION_ID");
			NativeXAndroid.actionTaken(479);
		}
	}
	
	/// <summary>
	/// Parsed, ignoring case, from the first ';' section of a progression row's "Levelup Bonus"
	/// column. EQUIPMENT_SLOT rows carry the slot name in the second section.
	/// </summary>
	public enum LevelUpBonus
	{
		INVALID = -1,
		MISSION_SLOT,
		SOFT_CURRENCY,
		HARD_CURRENCY,
		EQUIPMENT_SLOT,
		STAMINA,
		HEAD_START,
		NUM_BONUSES
	}
	
	/// <summary>
	/// Trims the input before parsing, so a bonus cell written with spaces around its name still
	/// matches.
	/// </summary>
	public static LevelUpBonus ParseLevelUpBonus(string str)
	{
		try {
			return (LevelUpBonus)System.Enum.Parse(typeof(LevelUpBonus), str.Trim(), true);
		} catch(System.ArgumentException /*e*/) {
			Debug.LogError("Invalid LevelUpBonus: " + str);
			return LevelUpBonus.INVALID;
		}
	}
	
	//return a list of levels that the player has unlocked head start for
	public List<int> HeadStartLevelUnlocks()
	{
		List<int> ret = new List<int>();
		// Level 0 is always in the list, whatever the sheet holds.
		ret.Add(0);
		for(int i=0; i<m_playerProgression.Count; ++i)
		{
			string[] bonusStrings = m_playerProgression[i]["Levelup Bonus"].AsString().Split(';');
			string headStartCheck = bonusStrings[0].Trim();
			if(string.IsNullOrEmpty(headStartCheck))
				continue;
			LevelUpBonus lub = ParseLevelUpBonus(headStartCheck);
			if(lub == LevelUpBonus.HEAD_START)
				ret.Add(i+2);
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the first level whose row unlocks this slot, or -1 when no row does. The &amp;&amp;
	/// order means bonusStrings[1] is read only for EQUIPMENT_SLOT rows.
	/// </summary>
	public int EquipmentSlotLevelUnlock(Inventory.Slot slot)
	{
		for(int i=0; i<m_playerProgression.Count; ++i)
		{
			string[] bonusStrings = m_playerProgression[i]["Levelup Bonus"].AsString().Split(';');
			string headStartCheck = bonusStrings[0].Trim();
			if(string.IsNullOrEmpty(headStartCheck))
				continue;
			LevelUpBonus lub = ParseLevelUpBonus(headStartCheck);
			if(lub == LevelUpBonus.EQUIPMENT_SLOT && slot == Inventory.ParseSlot(bonusStrings[1]))
				return i+2;
		}
		return -1;
	}
	
	/// <summary>
	/// Builds the display list for reaching a level, in this order: soft currency, hard currency,
	/// stamina, then a mission or equipment slot. Head start rows add no entry here. Levels without
	/// a row get an empty list, not null.
	/// </summary>
	public void GetLevelUpBonuses(int level, out List<KeyValuePair<LevelUpBonus, string>> bonuses)
	{
		bonuses = new List<KeyValuePair<LevelUpBonus, string>>();
		if(level < 2 || level-2 >= m_playerProgression.Count)
			return;
		EvvolorNode levelInfo = m_playerProgression[level-2];
		
		int tempVal = levelInfo["SC Awarded"].AsInt();
		if(tempVal > 0)
			bonuses.Add(new KeyValuePair<LevelUpBonus, string>(LevelUpBonus.SOFT_CURRENCY, tempVal.ToString()));
		
		tempVal = levelInfo["HC Awarded"].AsInt();
		if(tempVal > 0)
			bonuses.Add(new KeyValuePair<LevelUpBonus, string>(LevelUpBonus.HARD_CURRENCY, tempVal.ToString()));
		
		tempVal = levelInfo["Stamina Added"].AsInt();
		if(tempVal > 0)
			bonuses.Add(new KeyValuePair<LevelUpBonus, string>(LevelUpBonus.STAMINA, JALVANEXMiscTools.StringFormat(m_LocAwardStaminaAdded, tempVal)));
		
		string[] bonusStrings = levelInfo["Levelup Bonus"].AsString().Split(';');
		string headStartCheck = bonusStrings[0].Trim();
		if(string.IsNullOrEmpty(headStartCheck))
			return;
		
		string resultStr = string.Empty;
		LevelUpBonus lub = ParseLevelUpBonus(headStartCheck);
		switch(lub)
		{
			case LevelUpBonus.MISSION_SLOT: resultStr = m_LocAwardMissionSlot; break;
			case LevelUpBonus.EQUIPMENT_SLOT: resultStr = m_LocAwardEquipmentSlot; break;
		}
		
		// Other bonus kinds leave resultStr empty, so they add nothing.
		if(resultStr != string.Empty) //breaking out of the switch with nothing has same effect, but this way is more clear
			bonuses.Add(new KeyValuePair<LevelUpBonus, string>(lub, resultStr));
	}
	
	private LocalizedString m_LocAwardStaminaAdded = new LocalizedString("Maximum energy increased by {0}!");
	private LocalizedString m_LocAwardMissionSlot = new LocalizedString("Unlocked a new mission slot!");
	private LocalizedString m_LocAwardEquipmentSlot = new LocalizedString("Unlocked a new equipment slot!");
	private LocalizedString m_LocAwardHeadStart = new LocalizedString("Unlocked day {0} head start!");
	
	/// <summary>
	/// Takes the level being left. Row oldLevel-1 describes reaching oldLevel+1, matching the
	/// level-2 indexing used elsewhere. Levels past the last row give nothing.
	/// </summary>
	public void GiveLevelUpBonus(int oldLevel)
	{
		if(oldLevel < 1 || oldLevel-1 >= m_playerProgression.Count)
			return;
		EvvolorNode levelInfo = m_playerProgression[oldLevel-1];
		
		int tempVal = levelInfo["Stamina Added"].AsInt();
		if(tempVal > 0)
		{
			EvvolorNode totalDict = JALVANEXPlayer.Instance.PlayerData["totals"];
			// Raises the stored STAMINA total directly. The RefreshStamina call at the end brings
			// the stamina state up to date with it.
			totalDict[TotalStat.STAMINA.ToString()].SetValue(totalDict[TotalStat.STAMINA.ToString()].AsInt() + tempVal);
		}
		
		tempVal = levelInfo["SC Awarded"].AsInt();
		if(tempVal > 0)
		{
			JALVANEXAnalytics.LogGivenCurrency(JALVANEXCurrency.SOFT, tempVal);
			Singleton<JALVANEXCurrency>.Instance.AddCurrency(JALVANEXCurrency.SOFT, tempVal);
		}
		
		tempVal = levelInfo["HC Awarded"].AsInt();
		if(tempVal > 0)
		{
			JALVANEXAnalytics.LogGivenCurrency(JALVANEXCurrency.HARD, tempVal);
			Singleton<JALVANEXCurrency>.Instance.AddCurrency(JALVANEXCurrency.HARD, tempVal);
		}
		
		string bonusStrings = levelInfo["Levelup Bonus"].AsString();
		if(!string.IsNullOrEmpty(bonusStrings.Trim()))
		{
			string[] sections = bonusStrings.Split(';');
			// ParseLevelUpBonus trims, so the untrimmed section still parses here.
			LevelUpBonus lub = ParseLevelUpBonus(sections[0]);
			switch(lub)
			{
				case LevelUpBonus.MISSION_SLOT:
					EvvolorNode msNode = JALVANEXPlayer.Instance.PlayerData["totals"][TotalStat.NUM_MISSION_SLOTS.ToString()];
					msNode.SetValue(msNode.AsInt() + 1);
					break;
				case LevelUpBonus.EQUIPMENT_SLOT:
					Inventory.Slot slot = Inventory.ParseSlot(sections[1]);
					// Slot names that don't parse are skipped, so no INVALID slot is unlocked.
					if(slot != Inventory.Slot.INVALID)
						m_inventory.UnlockSlot(slot);
					break;
			}
		}
		
		// Called once per level crossed, always with the level after the XP gain.
		LANBEVO_AchievementsAndMissions.GetNewMissions(GetPlayerLevel(), ref m_currentMissions);
		StaminaManager.Instance.RefreshStamina();
	}
	
	public string BestNextLevelUnlock()
	{
		return BestLevelUnlock(GetPlayerLevel() + 1);
	}
	
	/// <summary>
	/// Gives one headline reward for a level. A slot or head start in the bonus column wins, then
	/// extra stamina, then hard currency, then soft currency. Levels without a row, or rows with
	/// nothing to show, return an empty string.
	/// </summary>
	public string BestLevelUnlock(int level)
	{
		if(level < 2 || level-2 >= m_playerProgression.Count)
			return string.Empty;
		EvvolorNode levelInfo = m_playerProgression[level-2];
		string bonusStrings = levelInfo["Levelup Bonus"].AsString();
		if(!string.IsNullOrEmpty(bonusStrings.Trim()))
		{
			string[] sections = bonusStrings.Split(';');
			LevelUpBonus lub = ParseLevelUpBonus(sections[0]);
			switch(lub)
			{
				case LevelUpBonus.MISSION_SLOT: return m_LocMissionSlot;
				case LevelUpBonus.EQUIPMENT_SLOT: return m_LocEquipmentSlot;
				case LevelUpBonus.HEAD_START: return m_LocHeadStart;
			}
		}

		int tempVal = levelInfo["Stamina Added"].AsInt();
		if(tempVal > 0)
			return JALVANEXMiscTools.StringFormat(m_LocStaminaAdded, tempVal);
		
		tempVal = levelInfo["HC Awarded"].AsInt();
		if(tempVal > 0)
			return JALVANEXMiscTools.StringFormat(m_LocHCAward, tempVal);
		
		tempVal = levelInfo["SC Awarded"].AsInt();
		if(tempVal > 0)
			return JALVANEXMiscTools.StringFormat(m_LocSCAward, tempVal);
		
		return string.Empty;
	}
	
	private LocalizedString m_LocMissionSlot = new LocalizedString("A New Mission Slot");
	private LocalizedString m_LocEquipmentSlot = new LocalizedString("A New Equipment Slot");
	private LocalizedString m_LocHeadStart = new LocalizedString("A New Head Start Tier");
	private LocalizedString m_LocStaminaAdded = new LocalizedString("+{0} Max Energy");
	private LocalizedString m_LocHCAward = new LocalizedString("+{0} Pizza Coins");
	private LocalizedString m_LocSCAward = new LocalizedString("+{0} Cash");
	
	/// <summary>
	/// Sheet names in the order m_loadDataFuncs expects. They are also the A/B data keys and, with
	/// a "PS_" prefix, the PlayerPrefs keys that hold each sheet's current URL.
	/// </summary>
	string[] m_dataItems = new string[]{"Level", "Player", "Item", "Attribute", "Rarity", "AffectedStat", "Mission", "Achievement", "Progression"};
	/// <summary>
	/// In-memory URL per sheet. Entries start null, so on the first A/B callback every sheet key
	/// present counts as a change, even one with an empty URL.
	/// </summary>
	string[] m_currentURLs = new string[9];
	/// <summary>
	/// Runs when A/B test data arrives. For each sheet it names, the new URL is stored in
	/// PlayerPrefs, and the sheet is downloaded only if the URL differs from the one held in
	/// memory. When offline, nothing is stored or downloaded.
	/// </summary>
	void OnABTestReceived()
	{
		Dictionary<string, string> gameDataMap = RRGABTestManager.Instance.GetTestData(LANBEVO_GameInfo.kGameDataKey);
		if(gameDataMap != null)
		{
			m_activeDownloads++; //this ensures that the finally block doesn't get called early if the first part of the loop executes quickly
			int numChanges = 0;
			//only refresh data if the files have changed
			if(JALVANEXMiscTools.IsOnTheInternet()) //if we're not online, don't even bother, just re-use the old stuff
			{
				for(int i = 0; i < m_dataItems.Length; i++)
				{
					if(gameDataMap.ContainsKey(m_dataItems[i]))
					{
						string newUrl = gameDataMap.SafeGetString(m_dataItems[i]);
						// A URL starting with "!" turns the override off, so the sheet falls back
						// to what the repository already holds.
						if(newUrl.StartsWith("!"))
							newUrl = string.Empty;
						//See if we need to wipe out our local cache
						string currUrl = PlayerPrefs.GetString("PS_" + m_dataItems[i], string.Empty);
						// Only a URL that was stored before and has now changed clears the loaded
						// data and the cached file. A first-time URL has nothing to remove.
						if(currUrl != string.Empty && currUrl != newUrl)
						{
							Debug.Log("Removing downloaded sheet " + m_dataItems[i], "Swrve");
							m_loadDataFuncs[i](true, string.Empty); //clears the info in memory about the old url
							WWWCachedData.DestroyData(currUrl);
						}
						PlayerPrefs.SetString("PS_" + m_dataItems[i], newUrl);
						if(newUrl != m_currentURLs[i])
						{
							//Data has been updated
							m_currentURLs[i] = newUrl;
							numChanges++;
							if(newUrl != string.Empty)
							{
								Debug.Log("Got url for sheet " + m_dataItems[i], "Swrve");
								if(m_bIsSafeToUpdate)
									DownloadUrlToCSV(newUrl, m_loadDataFuncs[i], false);
								else
									DownloadUrlToCSV(newUrl, null, false);
							}
						}
					}
				}
			}
			m_activeDownloads--; //decrement for that extra increment above
			// TryInitializeItems still waits until the downloads started above have finished.
			if(numChanges > 0)
				TryInitializeItems();
		}
	}

	/// <summary>
	/// InitTotalStatStrings runs before base.Awake, so the string table exists whatever the base
	/// class does during Awake.
	/// </summary>
	protected override void Awake()
	{
		InitTotalStatStrings();
		
		base.Awake();

		if(m_loadDataFuncs == null)
			m_loadDataFuncs = new System.Action<bool, string>[]{LoadLevelInfo, LoadPlayerInfo, LoadItemInfo, LoadAttributeInfo, LoadRarityInfo, LoadAffectedStatInfo, LoadMissionInfo, LoadAchievementInfo, LoadProgressionInfo};
		
		// Static, so the initial load starts once per run even if this singleton is created again.
		if(!s_startedLoading)
		{
			s_startedLoading = true;
			StartCoroutine(InitialLoad());
		}
		
		RRGABTestManager.Instance.RegisterForABData(OnABTestReceived);

		m_inventory = new Inventory();
		// The currency singleton is not created here. If it doesn't exist yet, coins spent are not
		// tracked.
		if(Singleton<JALVANEXCurrency>.Exists())
			Singleton<JALVANEXCurrency>.Instance.AddChangeDelegate(0, OnCurrencyChange);
	}
	
	IEnumerator InitialLoad()
	{
		// Waits one frame at a time until the player has an ID.
		while(string.IsNullOrEmpty(JALVANEXPlayer.Instance.PID))
			yield return 1;
		
		m_activeDownloads++; //because they can finish before we even get to the bottom of this and end up calling tryDestroySheets
		for(int i = 0; i < m_loadDataFuncs.Length; ++i)
		{
			string curUrl = PlayerPrefs.GetString("PS_" + m_dataItems[i], string.Empty);
			string data = null;
			if(curUrl != string.Empty)
			{
				//check if it's a valid file, and that the file's hash hasn't been tampered with
				data = WWWCachedData.CheckForCached(curUrl);
				if(data != null && !JALVANEXCrypt.ValidateFileHash(ref data, true))
				{
					Debug.LogError("double hash fail");
					data = null;
				}
			}
			// A sheet with no valid cached copy gets (false, null), so its loader keeps what
			// SpreadSheetRepository already holds.
			m_loadDataFuncs[i](data != null, data);
			yield return 0; //don't load everything at once
		}
		m_activeDownloads--;
		TryInitializeItems();
	}
	
	void OnDestroy()
	{
		if(Singleton<JALVANEXCurrency>.Exists())
			Singleton<JALVANEXCurrency>.Instance.RemoveChangeDelegate(0, OnCurrencyChange);
	}
	
	/// <summary>
	/// Only decreases count, and the drop is added to COINS_SPENT. For example, going from 150 to
	/// 100 adds 50. Gains are ignored.
	/// </summary>
	void OnCurrencyChange(int oldVal, int newVal)
	{
		if(newVal < oldVal)
		{
			EvvolorNode spentNode = JALVANEXPlayer.Instance.PlayerData["totals"][TotalStat.COINS_SPENT.ToString()];
			spentNode.SetValue(spentNode.AsInt() + oldVal - newVal);
		}
	}

	private static bool s_startedLoading = false;
	/// <summary>
	/// Same value as EverythingLoaded.
	/// </summary>
	public bool ProgressionLoaded { get { return EverythingLoaded; } }
	public bool EverythingLoaded
	{
		get
		{
			return (m_activeDownloads <= 0 || !m_bIsSafeToUpdate);
		}
	}
	
	/// <summary>
	/// Releases the repository's sheet texts only once no load is pending, or while updates are not
	/// allowed.
	/// </summary>
	public void TryDestroySheets()
	{
		if(EverythingLoaded && SingletonResource<SpreadSheetRepository>.Exists())
			SingletonResource<SpreadSheetRepository>.StaticDestroy();
	}
	
	/// <summary>
	/// Runs after every download and after each load pass, but only does work when nothing is
	/// pending and updates are allowed. It creates the repository if item assets are needed, then
	/// initializes AffectedStat, Rarity, Attribute and InventoryItem in that order.
	/// </summary>
	void TryInitializeItems()
	{
		if(m_activeDownloads <= 0 && m_bIsSafeToUpdate)
		{
			if(SpreadSheetRepository.NeedItemAssets && !SingletonResource<SpreadSheetRepository>.Exists())
				SingletonResource<SpreadSheetRepository>.CreateInstance();
			
			AffectedStat.InitializeAffectedStat();
			Rarity.InitializeRarity();
			Attribute.InitializeAttribute();
			InventoryItem.InitializeInventoryItem();
		}
	}
	
	public void LoadItemInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.Items = text;
	}

	/// <summary>
	/// When the current mission list loads empty, the player is given one mission slot and level 1
	/// missions before MissionsLoaded is raised.
	/// </summary>
	public void LoadMissionInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.Missions = text;
		
		if(SpreadSheetRepository.NeedMissionsAsset && !SingletonResource<SpreadSheetRepository>.Exists())
			SingletonResource<SpreadSheetRepository>.CreateInstance();
		
		LANBEVO_AchievementsAndMissions.LoadCSV(SpreadSheetRepository.Missions, true);
		m_currentMissions = LANBEVO_AchievementsAndMissions.LoadCurrentMissions();
		if(m_currentMissions.Count == 0) //This only happens the very first time the app is run
		{
			JALVANEXPlayer.Instance.PlayerData["totals"][TotalStat.NUM_MISSION_SLOTS.ToString()].SetValue(1);
			LANBEVO_AchievementsAndMissions.GetNewMissions(1, ref m_currentMissions);
		}
		
		if(MissionsLoaded != null)
			MissionsLoaded();
	}
	
	public void LoadAchievementInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.Achievements = text;
		
		if(SpreadSheetRepository.NeedAchievementsAsset && !SingletonResource<SpreadSheetRepository>.Exists())
			SingletonResource<SpreadSheetRepository>.CreateInstance();
		
		LANBEVO_AchievementsAndMissions.LoadCSV(SpreadSheetRepository.Achievements, false);
		JALVANEXAchievements.RefreshAchievements();
	}
	
	/// <summary>
	/// Replaces every progression row, so level methods called after this use the new sheet.
	/// PlayerProgressionLoaded is raised after the rows are in place.
	/// </summary>
	public void LoadProgressionInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.Progression = text;
		
		if(SpreadSheetRepository.NeedProgressionAsset && !SingletonResource<SpreadSheetRepository>.Exists())
			SingletonResource<SpreadSheetRepository>.CreateInstance();
		
		m_playerProgression = CSVParser.LoadCSV(SpreadSheetRepository.Progression);
		Debug.Log("Level = " + GetPlayerLevel(), "game");
		
		if(PlayerProgressionLoaded != null)
			PlayerProgressionLoaded();
	}
	
	public void LoadAttributeInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.Attributes = text;
	}
	
	public void LoadRarityInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.Rarities = text;
	}
	
	public void LoadAffectedStatInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.AffectedStats = text;
	}
	
	
	private List<EvvolorNode> m_levelInfo = null;
	/// <summary>
	/// Row level-1 describes a given day for the getters below, while SetLevelStats uses its
	/// argument as a row index directly.
	/// </summary>
	public void LoadLevelInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.LevelStats = text;
		
		if(SpreadSheetRepository.NeedLevelAsset && !SingletonResource<SpreadSheetRepository>.Exists())
			SingletonResource<SpreadSheetRepository>.CreateInstance();
		
		m_levelInfo = CSVParser.LoadCSV(SpreadSheetRepository.LevelStats);
		
		//hack to make this work during the first movie... 
		//because the ZombieManager has already been awakened and is looking for this info to display its name...
		if(MonoSingleton<LANBEVOZombieManager>.Exists())
			SetLevelStats(SingletonResource<ProgressionManager>.Instance.GetStatThisArea(TotalStat.LEVELS));
	}
	
	public void LoadPlayerInfo(bool success, string text)
	{
		if(success)
			SpreadSheetRepository.PlayerStats = text;
					
		if(SpreadSheetRepository.NeedPlayerAsset && !SingletonResource<SpreadSheetRepository>.Exists())
			SingletonResource<SpreadSheetRepository>.CreateInstance();
		
		// Only the first row is read, for health and speed. The base stats update every time, and
		// the player is set up again only when a LevelSetup exists.
		List<EvvolorNode> playerStats = CSVParser.LoadCSV(SpreadSheetRepository.PlayerStats);
		
		//only 1 entry for the entire CSV... but things need to be like this for ease of other CSV loading ;)
		SetBaseStat(AffectedStat.Stat.HEALTH, playerStats[0]["health"].AsFloat());
		SetBaseStat(AffectedStat.Stat.SPEED, playerStats[0]["speed"].AsFloat());
		
		if(MonoSingleton<LevelSetup>.Exists())
			InitPlayerStats();
	}
	
	IndexedDictionary<AffectedStat.Stat, float> m_baseStats;
	
	public void InitPlayerStats()
	{
		var dude = MonoSingleton<LevelSetup>.Instance.GetVIP(0);
		if (dude != null)
			dude.Heal(-1);
	}
	
	/// <summary>
	/// True when level is less than the number of level rows.
	/// </summary>
	public bool ExistsNextLevel(int level)
	{
		if(m_levelInfo == null)
			return false;
		if(level >= m_levelInfo.Count)
			return false;
		return true;
	}
	
	/// <summary>
	/// Levels above the sheet reuse the last row, so level 12 with 10 rows reads row 9. Level 0
	/// costs 1 without reading the sheet, and -1 means no level data is loaded.
	/// </summary>
	public int GetStaminaCost(int level)
	{
		if(m_levelInfo == null)
			return -1;
		if(level == 0) //for the tutorial, it's level -1 from the player's perspective... and -1 from the sheet's perspective if it exists.  Need to account for that
			return 1;
		if(level > m_levelInfo.Count)
			level = m_levelInfo.Count;
		level--;
		return m_levelInfo[level]["stamina"].AsInt();
	} 
	
	public string GetMap(int level)
	{
		if(m_levelInfo == null)
			return string.Empty;
		if(level > m_levelInfo.Count)
			level = m_levelInfo.Count;
		level--;
		return m_levelInfo[level]["map"].AsString();
	}
	
	public string GetSpecialPowerup(int level)
	{
		if(m_levelInfo == null || SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
			return string.Empty;
		if(level > m_levelInfo.Count)
			level = m_levelInfo.Count;
		level--;
		if(m_levelInfo[level].ContainsKey("specialPowerup"))
			return m_levelInfo[level]["specialPowerup"].AsString();
		else
			return string.Empty;
	}
	
	public int GetKillTarget(int level)
	{
		if(m_levelInfo == null || SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
			return 0;
		if(level > m_levelInfo.Count)
			level = m_levelInfo.Count;
		level--;
		if(m_levelInfo[level].ContainsKey("killTarget"))
			return m_levelInfo[level]["killTarget"].AsInt();
		else
			return 0;
	}
	
	/// <summary>
	/// Reads columns pizza1, pizza2 and so on until one is missing. Zero values are skipped, so
	/// {5,0,8} gives [5,8]. With no data, or on a tutorial level, the list is [10].
	/// </summary>
	public List<int> GetPizzaToppings(int level)
	{
		if(m_levelInfo == null || SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
			return new List<int>(new int[]{10});
		if(level > m_levelInfo.Count)
			level = m_levelInfo.Count;
		level--;
		List<int> ret = new List<int>(3);
		string rowName = "pizza1";
		int column = 1;
		while(m_levelInfo[level].ContainsKey(rowName))
		{
			int val = m_levelInfo[level][rowName].AsInt();
			if(val > 0) //allow for 0 as a stand-in for "empty"
				ret.Add(val);
			
			column++;
			rowName = "pizza" + column;
		}
		return ret;
	}
	
	/// <summary>
	/// Level is used as a zero-based row index and clamped to the last row. It copies the row's
	/// zombie, rage, item chance and giant values into the zombie manager, the level setup and the
	/// base stats.
	/// </summary>
	public void SetLevelStats(int level)
	{
		if(m_levelInfo == null)
			return;
		if(level >= m_levelInfo.Count)
			level = m_levelInfo.Count - 1;
		Debug.Log("LoadLevelStats: " + level, "game");
		LANBEVOZombieManager zm = MonoSingleton<LANBEVOZombieManager>.Instance;
		zm.m_minStartZombies = m_levelInfo[level]["min_start_zombies"].AsInt();
		zm.m_maxStartZombies = m_levelInfo[level]["max_start_zombies"].AsInt();
		zm.m_minNewZombieTime = m_levelInfo[level]["min_spawn_rate"].AsFloat();
		zm.m_maxNewZombieTime = m_levelInfo[level]["max_spawn_rate"].AsFloat();
		zm.m_chaseAheadScalar = m_levelInfo[level]["zombie_chase_ahead"].AsFloat();
		zm.m_zombieNoticeRad = m_levelInfo[level]["zombie_notice_rad"].AsFloat();
		zm.m_zombieWanders = m_levelInfo[level]["zombie_wanders"].AsFloat();
		zm.m_zombieDamagePerSecond = m_levelInfo[level]["zombie_dmg_per_sec"].AsFloat();
		MonoSingleton<LevelSetup>.Instance.m_rageStart = m_levelInfo[level]["rage_start"].AsFloat();
		AreaTransitionController.m_itemChance = m_levelInfo[level]["civilian_item_chance"].AsFloat();
		// The spawn rate base stat is the midpoint of the two spawn times. For example, 2 and 4
		// seconds give 3.
		SetBaseStat(AffectedStat.Stat.ZOMBIE_SPAWN_RATE, (zm.m_minNewZombieTime + zm.m_maxNewZombieTime) / 2.0f);
		SetBaseStat(AffectedStat.Stat.ENEMY_SPEED, m_levelInfo[level]["zombie_speed"].AsFloat());
		SetBaseStat(AffectedStat.Stat.GIANT_CHANCE, m_levelInfo[level]["giant_chance"].AsFloat());
		SetBaseStat(AffectedStat.Stat.GIANT_DMG, m_levelInfo[level]["giant_damage"].AsFloat());
		SetBaseStat(AffectedStat.Stat.GIANT_SPEED, m_levelInfo[level]["giant_speed"].AsFloat());
	}
	
	/// <summary>
	/// The counter goes up before the request is sent and comes down in the callback, so
	/// EverythingLoaded stays false while it is in flight. Text that fails the hash check is passed
	/// on as (false, "").
	/// </summary>
	void DownloadUrlToCSV(string url, System.Action<bool, string> onComplete, bool bUniqueURL = true)
	{
		m_activeDownloads++;
		
		WWWProcessor wwwP = WWWProcessor.CreateInstance();
		// bUniqueURL false selects CachedResults, which keeps the download under its URL so the
		// next InitialLoad finds it with WWWCachedData.CheckForCached.
		wwwP.m_behavior = bUniqueURL ? WWWProcessor.Behavior.UniqueURL : WWWProcessor.Behavior.CachedResults;
		wwwP.GetURL(url, delegate(bool bSuccess, string text)
		{
			m_activeDownloads--;
			if(onComplete != null)
			{
				if(bSuccess && !JALVANEXCrypt.ValidateFileHash(ref text, true))
				{
					Debug.LogError("online cfg failed validation");
					bSuccess = false;
					text = string.Empty;
				}
				
				onComplete(bSuccess, text);
			}
			// Runs even without a callback, so a download made only for caching still lets
			// initialization go ahead once the count reaches zero.
			TryInitializeItems();
		});
	}
	
	public void SetBaseStat(AffectedStat.Stat stat, float val)
	{
		if(m_baseStats == null) m_baseStats = new IndexedDictionary<AffectedStat.Stat, float>();
		m_baseStats[stat] = val;
	}
	
	/// <summary>
	/// Returns only the added amount: base times the inventory's fraction. A base of 10 with a
	/// bonus of 0.2 gives 2. Stats without a base give 0.
	/// </summary>
	public float GetStatBonus(AffectedStat.Stat stat)
	{
		float stat_val;
		if(m_baseStats == null || !m_baseStats.TryGetValue(stat, out stat_val))
			stat_val = 0.0f;
		return stat_val * m_inventory.GetStatBonus(stat);
	}

	/// <summary>
	/// Returns the full value: base times one plus the inventory bonus. The same 10 and 0.2 give
	/// 12.
	/// </summary>
	public float GetStatValue(AffectedStat.Stat stat)
	{
		float stat_val;
		if(m_baseStats == null || !m_baseStats.TryGetValue(stat, out stat_val))
			stat_val = 0.0f;
		return stat_val * (1.0f + m_inventory.GetStatBonus(stat));
	}
	
	public float GetBaseStat(AffectedStat.Stat stat)
	{
		float stat_val;
		if(m_baseStats == null || !m_baseStats.TryGetValue(stat, out stat_val))
			stat_val = 0.0f;
		return stat_val;
	}
	
	public void UpdateAnalyticsUser()
	{
		Dictionary<string, string> userData = new Dictionary<string, string>();
		userData["Cash"] = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.SOFT).ToString();
		userData["Coins"] = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.HARD).ToString();
		userData["level"] = GetPlayerLevel().ToString();
		userData["xp"] = GetTotalStat(TotalStat.PLAYER_CURRENT_XP).ToString();
		
		userData["age"] = GetTotalStat(TotalStat.MAX_DAY_COMPLETED).ToString();
		int totalCollected = GetTotalStat(TotalStat.CIVILIANS_COLLECTED);
		// The civilians ratio is "0" when no civilians were collected, so nothing is divided by
		// zero.
		userData["civRatio"] = totalCollected > 0 ? ((float)GetTotalStat(TotalStat.CIVILIANS_SAVED)/totalCollected).ToString() : "0";
		userData["deaths"] = GetTotalStat(TotalStat.DEATHS).ToString();
		userData["itemsCollected"] = GetTotalStat(TotalStat.ITEMS_COLLECTED).ToString();
		
		JALVANEXAnalytics.LogUserInfo(userData);
	}
	
	
	public void _unusedMethod()
	{
		Dictionary<AffectedStat.Stat, int> 	m_playerPetStats = new Dictionary<AffectedStat.Stat, int>();
		Dictionary<Rarity, int> rarityList = new Dictionary<Rarity, int>();
		Dictionary<string, int> m_playerAttributes = new Dictionary<string, int>();
		List<AffectedStat.Stat> affectedStatList = new List<AffectedStat.Stat>();
		List<float> AffectList =  new List<float>();
		List<Attribute> attiList = new List<Attribute>();
		List<List<Attribute>> myatts = new List<List<Attribute>>();
		List<List<InventoryItem>> items = new List<List<InventoryItem>>();
		List<string> stateDescriptionList = new List<string>();
		List<Rarity> m_myitems = new List<Rarity>();
		List<InventoryItem> myitems = new List<InventoryItem>();
	}
}
