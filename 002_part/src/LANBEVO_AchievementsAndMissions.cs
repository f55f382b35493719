/*
 * Loads mission and achievement definitions from CSV text and tracks their progress in the
 * player's saved "missions" data node. LoadCSV must run first, because it binds that node and
 * builds the static lookups every other method reads: missions by ID, missions sorted by minimum
 * level, and achievements grouped by stat. A mission in progress keeps a snapshot of its stat
 * under "Current", so its goal is measured from the value the player had when the mission was
 * given. Callers keep a list of mission slots: LoadCurrentMissions restores it, CheckMissions
 * marks goals reached, and GetNewMissions pays out XP and refills the slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LANBEVO_AchievementsAndMissions
{
	public class MissionDef
	{
		public int Id { get; private set; }
		public int Target { get; private set; }
		/// <summary>
		/// The stat total that completes the mission, for example Target 500 with a snapshot of
		/// 1200 gives 1700.
		/// </summary>
		public int AdjustedTarget { get { return Target + StartingValue; } }
		/// <summary>
		/// Reads the snapshot stored when the mission entered progress, or 0 if it is not in
		/// progress.
		/// </summary>
		public int StartingValue { get { return m_isInProgress ? missionKapiNode["Current"][Id.ToString()].AsInt() : 0; } }
		public string Objective { get; private set; }
		public PlayerStats.TotalStat Stat { get; private set; }
		public int LevelMin { get; private set; }
		public int XP_Reward { get; private set; }

		public bool IsInProgress
		{
			get { return m_isInProgress; }
			// Setting true stores a snapshot and setting false deletes it, so StartingValue always
			// follows this flag. Setting the same value again does nothing.
			set
			{
				if (value != m_isInProgress)
				{
					m_isInProgress = value;
					
					if (value)
					{
						// An existing snapshot is kept, so restoring saved missions does not reset
						// the player's progress.
						if (!missionKapiNode["Current"].ContainsKey(Id.ToString()))
						{
							missionKapiNode["Current"][Id.ToString()].SetValue(PlayerStats.GetTotalStat(Stat));
						}
					}
					else
					{
						missionKapiNode["Current"].DeleteKey(Id.ToString());
					}
				}
			}
		}
		public bool IsCompleted
		{
			get { return missionKapiNode[Id.ToString()].AsBool(); }
			// True stores the player's play count (levels plus deaths plus one) and false stores
			// 0; the getter reads this number back through AsBool.
			set
			{
				int currentCount = PlayerStats.GetTotalStat(PlayerStats.TotalStat.LEVELS) + PlayerStats.GetTotalStat(PlayerStats.TotalStat.DEATHS) + 1;
				missionKapiNode[Id.ToString()].SetValue(value ? currentCount : 0);
			}
		}

		bool m_isInProgress;

		public MissionDef(int id, int target, string obj, PlayerStats.TotalStat stat, int level, int xp)
		{
			Id = id;
			Target = target;
			Objective = obj;
			Stat = stat;
			LevelMin = level;
			XP_Reward = xp;
			m_isInProgress = false;
		}
	}
	
	/// <summary>
	/// Saved "missions" node, bound by LoadCSV. It holds completion entries keyed by mission ID,
	/// the "Current" snapshots and "ACHIEVEMENTS_TEMP".
	/// </summary>
	private static KapiNode missionKapiNode;

	private static Dictionary<PlayerStats.TotalStat, List<JALVANEXAchievements.AchievementDef>> s_achievementsByStat;

	/// <summary>
	/// Both mission lookups are rebuilt together by LoadCSV with isMissions set.
	/// </summary>
	private static Dictionary<int, MissionDef> s_missionsById;
	private static List<MissionDef> s_missionsSortedByLevel;

	public static void LoadCSV(string text, bool isMissions)
	{
		// Each call rebinds the node and replaces a non-dictionary value with an empty one,
		// marking the player data dirty so it gets saved.
		missionKapiNode = JALVANEXPlayer.Instance.PlayerData["missions"];
		if (!(missionKapiNode.Value is Dictionary<string, KapiNode>))
		{
			missionKapiNode.SetValue(new Dictionary<string, KapiNode>());
			JALVANEXPlayer.Instance.SetDirty();
		}
		if (!(missionKapiNode["ACHIEVEMENTS_TEMP"].Value is Dictionary<string, KapiNode>))
		{
			missionKapiNode["ACHIEVEMENTS_TEMP"].SetValue(new Dictionary<string, KapiNode>());
			JALVANEXPlayer.Instance.SetDirty();
		}

		List<KapiNode> rows = CSVParser.LoadCSV(text);

		if (isMissions)
		{
			s_missionsSortedByLevel = new List<MissionDef>();
			s_missionsById = new Dictionary<int, MissionDef>();
		}
		else
		{
			s_achievementsByStat = new Dictionary<PlayerStats.TotalStat, List<JALVANEXAchievements.AchievementDef>>();
		}
		
		for (int i = 0; i < rows.Count; i++)
		{
			KapiNode entry = rows[i];
			string challengeTypeString = entry["Challenge Type"].AsString();
			// Rows without a challenge type are skipped, as are rows whose type parses to INVALID.
			if (string.IsNullOrEmpty(challengeTypeString))
				continue;

			int id = entry["ID"].AsInt();
			int target = entry["Target"].AsInt();
			string objective = JALVANEXMiscTools.StringFormat(entry["Objective Text"].AsString(), target);

			PlayerStats.TotalStat statType = PlayerStats.ParseStat(challengeTypeString);
			if (statType != PlayerStats.TotalStat.INVALID)
			{
				if (isMissions)
				{
					int levelMin = entry["Level Min"].AsInt();
					int xp = entry["EXP Reward"].AsInt();
					MissionDef m = new MissionDef(id, target, objective, statType, levelMin, xp);

					// Dictionary.Add throws on a duplicate ID, which stops the load partway.
					s_missionsById.Add(id, m);
					s_missionsSortedByLevel.Add(m);
				}
				else
				{
					JALVANEXAchievements.AchievementDef a = new JALVANEXAchievements.AchievementDef(id.ToString(), objective, target, id, 1);
					List<JALVANEXAchievements.AchievementDef> achievementsForThisStat;
					if (!s_achievementsByStat.TryGetValue(statType, out achievementsForThisStat))
					{
						achievementsForThisStat = new List<JALVANEXAchievements.AchievementDef>();
						s_achievementsByStat.Add(statType, achievementsForThisStat);
					}
					achievementsForThisStat.Add(a);
				}
			}
		}
		if (isMissions)
		{
			// GetNewMission depends on this ascending LevelMin order to stop early.
			s_missionsSortedByLevel.Sort((MissionDef x, MissionDef y) => x.LevelMin.CompareTo(y.LevelMin));
		}
	}

	public static void CheckAchievements()
	{
		// Casts each index from 0 through 27 to a stat. This needs the achievements CSV loaded, or
		// s_achievementsByStat is null.
		for (int i = 0; i < 28; ++i)
		{
			PlayerStats.TotalStat stat = (PlayerStats.TotalStat)i;
			// Adds the progress made in the current area to the saved total, except for LEVELS.
			int statettl = PlayerStats.GetTotalStat(stat) + (stat == PlayerStats.TotalStat.LEVELS ? 0 : ProgressionManager.Instance.GetStatThisArea(stat));
			List<JALVANEXAchievements.AchievementDef> achievementsOfThisStat;
			if (s_achievementsByStat.TryGetValue(stat, out achievementsOfThisStat))
			{
				for (int j = 0; j < achievementsOfThisStat.Count; ++j)
				{
					// Only locked achievements are checked, so each one pays out only once.
					if (!achievementsOfThisStat[j].IsUnlocked() && statettl >= achievementsOfThisStat[j].m_target)
					{
						achievementsOfThisStat[j].Add(1);
						// Same play count that IsCompleted stores for missions.
						int levelWhenAchievementReached = PlayerStats.GetTotalStat(PlayerStats.TotalStat.LEVELS) + PlayerStats.GetTotalStat(PlayerStats.TotalStat.DEATHS) + 1;
						missionKapiNode["ACHIEVEMENTS_TEMP"][achievementsOfThisStat[j].Name].SetValue(levelWhenAchievementReached);
						// "ACHIEVEMENTS_TEMP" contains the number of levels the player has played when they complete the achievement.
						JALVANEXAnalytics.LogGivenCurrency(JALVANEXCurrency.HARD, LANBEVO_GameInfo.HC_per_Achievement);
						Singleton<JALVANEXCurrency>.Instance.AddCurrency(JALVANEXCurrency.HARD, LANBEVO_GameInfo.HC_per_Achievement);
					}
				}
			}
		}
	}

	public static void CheckMissions(ProgressionManager pm, List<MissionDef> missions)
	{
		for (int i = 0; i < missions.Count; ++i)
		{
			MissionDef m = missions[i];
			// Null slots are empty and are skipped.
			if (m != null && !m.IsCompleted)
			{
				int val = GetMissionVal(pm, m);
				// Compares against the target adjusted by the snapshot, not the raw Target.
				if (val >= m.AdjustedTarget)
				{
					m.IsCompleted = true;
				}
			}
		}
	}
	
	public static void GetAllMissions(ref List<MissionDef> missions)
	{
		// Marks every mission that is neither completed nor in progress as in progress, then
		// replaces the caller's list.
		List<MissionDef> newMissions = new List<MissionDef>();

		for (int i = 0; i < s_missionsSortedByLevel.Count; i++)
		{
			MissionDef a = s_missionsSortedByLevel[i];
			if (!a.IsCompleted && !a.IsInProgress)
			{
				newMissions.Add(a);
				a.IsInProgress = true;
			}
		}

		missions = newMissions;
	}

	public static int GetNewMissions(int playerLevel, ref List<MissionDef> missions)
	{
		int numXpEarned = 0;
		int numMissions = PlayerStats.GetTotalStat(PlayerStats.TotalStat.NUM_MISSION_SLOTS);

		// The slot count comes from a player stat. The list grows by one null at a time until it
		// covers every slot, and entries past the slot count are left alone.
		for (int i = 0; i < numMissions; ++i)
		{
			if (i == missions.Count)
			{
				missions.Add(null);
			}
			MissionDef m = missions[i];
			if (m == null)
			{
				missions[i] = GetNewMission(playerLevel);
			}
			else if (m.IsCompleted)
			{
				// Clearing IsInProgress deletes the snapshot before the slot is refilled.
				// GetNewMission can return null, which leaves the slot empty.
				numXpEarned += m.XP_Reward;
				m.IsInProgress = false;
				missions[i] = GetNewMission(playerLevel);
			}
		}
		return numXpEarned;
	}

	public static List<MissionDef> LoadCurrentMissions()
	{
		List<MissionDef> currentMissions = new List<MissionDef>();

		if (!(missionKapiNode["Current"].Value is Dictionary<string, KapiNode>))
		{
			missionKapiNode["Current"].SetValue(new Dictionary<string, KapiNode>());
		}

		Dictionary<string, KapiNode> missionDict = missionKapiNode["Current"].AsDictionary();
		foreach (string key in missionDict.Keys)
		{
			// int.Parse or the lookup throws if a saved key is not numeric or is not a loaded
			// mission ID.
			MissionDef m = s_missionsById[int.Parse(key)];
			// The key already exists, so the original snapshot is kept.
			m.IsInProgress = true;
			currentMissions.Add(m);
		}

		int numMissions = PlayerStats.GetTotalStat(PlayerStats.TotalStat.NUM_MISSION_SLOTS);
		// Pads the list with empty slots up to the slot count.
		for (int i = currentMissions.Count; i < numMissions; ++i)
		{
			currentMissions.Add(null);
		}
		return currentMissions;
	}

	static MissionDef GetNewMission(int playerLevel)
	{
		List<MissionDef> possibleMissions = new List<MissionDef>();
		for (int i = 0; i < s_missionsSortedByLevel.Count; i++)
		{
			MissionDef a = s_missionsSortedByLevel[i];
			// Because the list is sorted, no later mission can be eligible.
			if (a.LevelMin > playerLevel)
			{
				break;
			}
			if (!a.IsCompleted && !a.IsInProgress)
			{
				possibleMissions.Add(a);
			}
		}
		if (possibleMissions.Count == 0)
			return null;

		// Random.Range with integer bounds excludes the upper bound, so each eligible mission is
		// equally likely. Marking it in progress takes its snapshot.
		MissionDef result = possibleMissions[UnityEngine.Random.Range(0, possibleMissions.Count)];
		result.IsInProgress = true;
		return result;
	}

	public static int GetMissionVal(ProgressionManager pm, MissionDef m)
	{
		if (m != null)
		{
			int val = PlayerStats.GetTotalStat(m.Stat);
			// Run values are added only while a live level is being played outside endless mode.
			if (pm != null && LevelSetup.Exists() && LevelSetup.Instance.IsLevelLive && !pm.IsEndlessMode)
			{
				switch (m.Stat)
				{
					case PlayerStats.TotalStat.SCORE:
						val += PickupCollector.m_staticscore + ProgressionManager.Instance.GetStatThisArea(PlayerStats.TotalStat.SCORE);
						break;

					case PlayerStats.TotalStat.COINS_COLLECTED:
						val += PickupCollector.m_staticcoins + ProgressionManager.Instance.GetStatThisArea(PlayerStats.TotalStat.COINS_COLLECTED);
						break;

					case PlayerStats.TotalStat.DISTANCE:
						val += Mathf.FloorToInt(PickupCollector.m_staticdistance) + ProgressionManager.Instance.GetStatThisArea(PlayerStats.TotalStat.DISTANCE);
						break;
					// LEVELS uses the saved total alone.
					case PlayerStats.TotalStat.LEVELS:
						break;
					default:
						val += pm.GetStatThisArea(m.Stat);
						break;
				}
			}
			return val;
		}
		return 0;
	}

	public static float GetMissionPercentage(ProgressionManager pm, MissionDef m)
	{
		if (m != null)
		{
			int val = GetMissionVal(pm, m);
			int startVal = m.StartingValue;
			// Progress as a fraction of Target, for example a start of 1200, a current value of
			// 1450 and a Target of 500 give 0.5.
			return Mathf.Clamp01((val - startVal) / (float)m.Target);
		}
		return 0;
	}
}
