using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The day manager. It owns the run in progress: the day it starts on (m_startingArea, 1-based; 0
/// is the tutorial), the tutorial and endless flags and the stats gathered this area, whose LEVELS
/// entry is the number of days completed, so the day played is GetCurrentLevel(). A reset waits for
/// the transition screen, then loads the level of the run through the empty level; the level
/// starts itself (SkyCam) or is started by the menu. At the day's end the run's stats go into the
/// profile totals and its cash into the soft currency.
/// </summary>
public class ProgressionManager : SingletonResource<ProgressionManager>
{
	public static Action s_onTransitionLevelEvent;		// the day is beaten: the transition screen comes up
	public static Action s_onFinishedTransitionEvent;	// the next day is loaded
	
	// A/B values of the respawn upsell (StoreItemRspawnUpsell): the first day it is offered on, and
	// the endless score it needs.
	public static int s_respawnUpsellAfterDay = 3;
	public static int s_respawnEndlessAfterScore = 5000;
	
	public int m_startingArea = 1;
	public bool m_waitForTransitionScreen = false;
	public string m_tutorialLevel = "Tutorial";
	public string m_endlessLevel = "Endless";
	public int m_endlessCashForDeliveries = 25;
	
	private int[] m_statsThisArea = new int[(int)PlayerStats.TotalStat.NUM_TOTALS];
	private bool m_bResetting = false;
	private int m_resetArea;
	private bool m_resetEndless;
	
	public bool IsEndlessMode { get; set; }
	public bool IsTutorialLevel { get; private set; }
	public bool ResetIsGoingToNewLevel { get; private set; }
	public int EndlessCashForDeliveries { get { return m_endlessCashForDeliveries; } }
	
	public int GetCurrentLevel()
	{
		return m_statsThisArea[(int)PlayerStats.TotalStat.LEVELS] + 1;
	}
	
	public int GetStatThisArea(PlayerStats.TotalStat stat)
	{
		return m_statsThisArea[(int)stat];
	}
	
	public void AddStatThisArea(PlayerStats.TotalStat stat, int amount)
	{
		m_statsThisArea[(int)stat] += amount;
	}
	
	public void Reset()
	{
		StartCoroutine(ResetCoroutine(false));
	}
	
	/// <summary>
	/// Waits while the transition screen is up, starts the area's stats over and reloads the level
	/// of the run. A reset asked for while one runs waits for it, then runs with the settings it
	/// finds, unless they are the ones that reset has just loaded (the menu's reset on the empty level).
	/// </summary>
	public IEnumerator ResetCoroutine(bool bTransition)
	{
		bool bWaited = m_bResetting;
		while (m_bResetting)
		{
			yield return 0;
		}
		if (!bWaited || m_resetArea != m_startingArea || m_resetEndless != IsEndlessMode)
		{
			m_bResetting = true;
			while (m_waitForTransitionScreen)
			{
				yield return 0;
			}
			m_resetArea = m_startingArea;
			m_resetEndless = IsEndlessMode;
			
			IsTutorialLevel = m_startingArea == 0;
			Array.Clear(m_statsThisArea, 0, m_statsThisArea.Length);
			m_statsThisArea[(int)PlayerStats.TotalStat.LEVELS] = IsEndlessMode || IsTutorialLevel ? 0 : m_startingArea - 1;
			
			// The level's objects are reset before they go, with no new day set up in them.
			ResetIsGoingToNewLevel = true;
			if (AutoCreatedSingleton<JALVANEXLevelResetManager>.Exists())
			{
				AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance.Reset();
			}
			ResetIsGoingToNewLevel = false;
			
			string level = IsTutorialLevel ? m_tutorialLevel : (IsEndlessMode ? m_endlessLevel : AutoCreatedSingleton<PlayerStats>.Instance.GetMap(m_startingArea));
			LevelLoader loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
			DontDestroyOnLoad(loader.gameObject);
			yield return loader.StartCoroutine(loader.Load(level));
			
			m_bResetting = false;
		}
		
		if (bTransition && s_onFinishedTransitionEvent != null)
		{
			s_onFinishedTransitionEvent();
		}
	}
	
	public IEnumerator LoadEndlessSceneAsync()
	{
		IsEndlessMode = true;
		return ResetCoroutine(false);
	}
	
	public IEnumerator GotoTutorial()
	{
		IsEndlessMode = false;
		m_startingArea = 0;
		return ResetCoroutine(false);
	}
	
	/// <summary>
	/// The player has left the area: the transition screen comes up, and the next day (set by the
	/// results screen in m_startingArea) loads once it is gone.
	/// </summary>
	public void LevelTransition()
	{
		if (s_onTransitionLevelEvent != null)
		{
			s_onTransitionLevelEvent();
		}
		StartCoroutine(ResetCoroutine(true));
	}
	
	/// <summary>
	/// The score, cash and distance the player's collector counted go into this area's stats; the
	/// collector starts them over on its next frame.
	/// </summary>
	public void EndOfAreaAddStats()
	{
		AddStatThisArea(PlayerStats.TotalStat.SCORE, PickupCollector.m_staticscore);
		AddStatThisArea(PlayerStats.TotalStat.COINS_COLLECTED, PickupCollector.m_staticcoins);
		AddStatThisArea(PlayerStats.TotalStat.DISTANCE, Mathf.FloorToInt(PickupCollector.m_staticdistance));
		PickupCollector.s_staticsDirty = true;
	}
	
	public void LogDayStart()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["day"] = GetCurrentLevel().ToString();
		JALVANEXAnalytics.OnLevelStart(IsTutorialLevel ? "Tutorial" : (IsEndlessMode ? "Endless" : GetCurrentLevel().ToString()), data);
	}
	
	public void LogDayEnd(bool beatLevel)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["score"] = GetStatThisArea(PlayerStats.TotalStat.SCORE).ToString();
		data["cash"] = GetStatThisArea(PlayerStats.TotalStat.COINS_COLLECTED).ToString();
		data["saved"] = GetStatThisArea(PlayerStats.TotalStat.CIVILIANS_SAVED).ToString();
		data["deaths"] = GetStatThisArea(PlayerStats.TotalStat.DEATHS).ToString();
		if (beatLevel)
		{
			JALVANEXAnalytics.OnLevelBeat(data);
		}
		else
		{
			JALVANEXAnalytics.OnLevelFailed(data);
		}
	}
	
	/// <summary>
	/// Adds this area's stats to the profile totals and starts them over (LEVELS stays: it is where
	/// the run is, and a beaten day moves it on by one). The cash collected, scaled by the player
	/// tier, goes into the soft currency.
	/// </summary>
	public void AddThisRunToSaveData(bool beatLevel)
	{
		int day = GetCurrentLevel();
		for (int i = 0; i < m_statsThisArea.Length; ++i)
		{
			PlayerStats.TotalStat stat = (PlayerStats.TotalStat)i;
			if (stat != PlayerStats.TotalStat.LEVELS && m_statsThisArea[i] != 0)
			{
				PlayerStats.SetTotalStat(stat, PlayerStats.GetTotalStat(stat) + m_statsThisArea[i]);
			}
		}
		
		if (beatLevel)
		{
			PlayerStats.SetTotalStat(PlayerStats.TotalStat.LEVELS, PlayerStats.GetTotalStat(PlayerStats.TotalStat.LEVELS) + 1);
			if (!IsTutorialLevel && day > PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED))
			{
				PlayerStats.SetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED, day);
			}
			if (GetStatThisArea(PlayerStats.TotalStat.TIMES_KNOCKED_BACK) == 0)
			{
				PlayerStats.SetTotalStat(PlayerStats.TotalStat.NO_KNOCKBACK_AREAS, PlayerStats.GetTotalStat(PlayerStats.TotalStat.NO_KNOCKBACK_AREAS) + 1);
			}
			if (MonoSingleton<LevelSetup>.Exists() && !MonoSingleton<LevelSetup>.Instance.IsRaging)
			{
				PlayerStats.SetTotalStat(PlayerStats.TotalStat.NO_RAGE_AREAS, PlayerStats.GetTotalStat(PlayerStats.TotalStat.NO_RAGE_AREAS) + 1);
			}
		}
		
		int cash = Mathf.RoundToInt(GetStatThisArea(PlayerStats.TotalStat.COINS_COLLECTED) * PlayerTier.CoinsMultiplier);
		if (cash > 0)
		{
			Singleton<JALVANEXCurrency>.Instance.AddCurrency(JALVANEXCurrency.SOFT, cash);
		}
		
		int levels = m_statsThisArea[(int)PlayerStats.TotalStat.LEVELS] + (beatLevel ? 1 : 0);
		Array.Clear(m_statsThisArea, 0, m_statsThisArea.Length);
		m_statsThisArea[(int)PlayerStats.TotalStat.LEVELS] = levels;
		
		LANBEVO_AchievementsAndMissions.CheckAchievements();
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
	}
	
	/// <summary>
	/// The respawn upsell is offered from its day on, or in endless once the score has reached its
	/// mark; never in the tutorial.
	/// </summary>
	public bool CheckRespawnUpsell()
	{
		if (IsTutorialLevel)
		{
			return false;
		}
		if (IsEndlessMode)
		{
			return PickupCollector.m_staticscore >= s_respawnEndlessAfterScore;
		}
		return GetCurrentLevel() >= s_respawnUpsellAfterDay;
	}
	
	/// <summary>
	/// Runs LoadingHelpers' switch through the empty level on an object of its own, which removes
	/// itself once the level is loaded.
	/// </summary>
	private class LevelLoader : LoadingHelpers
	{
		public IEnumerator Load(string level)
		{
			return LoadThroughEmptyLevel_impl(level);
		}
	}
}
