using System;
using System.Collections;
using System.Collections.Generic;
using Kapi;
using System.Globalization;
using JALVANEXMetro;
using UnityEngine;

/// <summary>
/// Stamina is stored only as the time it will be full again ("stamina_refresh"); the current amount
/// is derived from how far away that time is.
/// </summary>
public class StaminaManager : AutoCreatedSingleton<StaminaManager>
{
	public static Action OnStaminaChange;	// use to know when to update giant "ENERGY LEFT" countdown text
	
	private DateTime m_nextIncreaseTime;
	
	// MESSAGES
	LocalizedString m_fullText = new LocalizedString("Your stamina is full!");
	LocalizedString m_actionText = new LocalizedString("Deliver pizzas now");

	//METRO MESSAGES
	public static JALVANEXMetroBridge.MetroFuncIntArg _MetroStaminaReady;


	// "fraction left & notify" Settings
	float m_maxPercLeftToNotify = 0.5f;

	public static int GetStartingStamina()
	{
		return s_defaultStamina;
	}

	// ----------------------------
	// DATA
	// ----------------------------

	static int s_secondsPerStamina = 900;	// default to 15 min
	static int s_defaultStamina = 16;	// for if you have no stamina stat at all...
	
	protected override void Awake ()
	{
		base.Awake ();
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(ApplyABTestData);
	}
	// run the initial update upon startup to check elapsed time
	private void Start () {
		StartCoroutine("NotifyIncrease");
	}
	
	// ==0 take 1, otherwise use the level's stamina cost, <0 cost always fails
	public bool SkipAhead(int startLevel)
	{
		if(!PlayerStats.Exists()) return false;

		if(startLevel == 0) return UseStamina(1);

		int cost = AutoCreatedSingleton<PlayerStats>.Instance.GetStaminaCost(startLevel);
		if( cost < 0)
			return false;
		return UseStamina(cost);
	}
	
	/// <summary>
	/// Waits until PlayerStats is no longer updating, then fires OnStaminaChange once per
	/// regenerated point until stamina is full.
	/// </summary>
	IEnumerator NotifyIncrease () {
		// this basically always notifies immediately
		// otherwise you'd have to check the time span between the call to start the countdown and notification to 
		// base our wait upon...  
		
		// not a problem with progresison logic.... since progression only looks for GetStaminaLeft on a new pizza...
		
		while(PlayerStats.IsSafeToUpdateData) {
			yield return 0;
		}
		if(OnStaminaChange != null)
			OnStaminaChange();
		
		int seconds = GetSecondsTilStaminaIncrease();
		// Negative means stamina is already full, so there is nothing to count down.
		if(seconds < 0)
			yield break;
		
		// Zero comes from the modulo landing on an exact boundary, which means a full interval
		// remains.
		if(seconds == 0)
			seconds = s_secondsPerStamina;
		
		DateTime firstNow = DateTime.UtcNow;
		DateTime start = DateTime.UtcNow;
		int count = 1;
		while(firstNow < GetStaminaFullTime()) {
			m_nextIncreaseTime = start.AddSeconds(seconds * count);
			while(firstNow < m_nextIncreaseTime)
			{
				yield return 0;
				firstNow = DateTime.UtcNow;
				// may not match, since we reset timer on apply
				seconds = s_secondsPerStamina;
			}
			if(OnStaminaChange != null)
				OnStaminaChange();
			
			firstNow = DateTime.UtcNow;
			++count;
		}
	}

	public bool UseStamina(int amount)
	{
		// Fails without side effects when there is not enough stamina.
		int staminaLeft = GetStaminaLeft();

		if(staminaLeft < amount)
			return false;

		staminaLeft -= amount;
		
		

		// Getting the time at which they'll be back to the full amount
		DateTime nextThresholdTime = GetStaminaFullTime();
		DateTime now = DateTime.UtcNow;
		bool fireChangeSignal = false;
		// stamina hasn't been used in a while 
		if(nextThresholdTime <= now)
		{
			fireChangeSignal = true;
			nextThresholdTime = now;
		}
		
		// Add time to the lastUseTime
		nextThresholdTime = nextThresholdTime.AddSeconds(amount * s_secondsPerStamina);
		
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["stamina_refresh"].SetValue(Convert.ToString(nextThresholdTime));		
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();

		if(fireChangeSignal)
		{
			StopCoroutine("NotifyIncrease");
			StartCoroutine("NotifyIncrease");
		}
		else if(OnStaminaChange != null)
		{
			OnStaminaChange();
		}

		// Cancel all energy notifications because they are invalid now (whether we
		//		scheduled them or not).
		AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ClearNotifications();
		
		int totalStamina = GetTotalStamina();


		// Notifies only when the fraction left is at or below the threshold, e.g. 8 of 16 at 0.5;
		// a zero total skips the division.
		if (totalStamina != 0 && (float)staminaLeft / (float)totalStamina <= m_maxPercLeftToNotify)
		{
			//Schedule energy replenish notification.  We don't want to send a notification unless the player's current energy is at or below the notify threshold
			AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ScheduleNotification(Mathf.RoundToInt((float)(nextThresholdTime - now).TotalSeconds),
			                                                                m_fullText, m_actionText, m_fullText);
		}
		
		return true;
	}
	public void RefreshStamina()
	{
		StopCoroutine("NotifyIncrease");
		
		// Setting the full time to now makes stamina read as full immediately.
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["stamina_refresh"].SetValue(Convert.ToString(DateTime.UtcNow));		
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();

		if(OnStaminaChange != null)
		{
			OnStaminaChange();
		}

		// Cancel all energy notifications because they are invalid now (whether we
		//		scheduled them or not).
		AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ClearNotifications();
		
	}

	public static DateTime GetStaminaFullTime()
	{
		if(!JALVANEXPlayer.Exists())
		{
			return DateTime.MaxValue;
		}
		
		KapiNode node = JALVANEXPlayer.Instance.PlayerData["stamina_refresh"];
		string nodeData = node.AsString();
		if(string.IsNullOrEmpty(nodeData))
		{
			// no refresh time stored yet, so store and return now
			DateTime now = DateTime.UtcNow;
			// The first read stores now, so a new player starts with full stamina.
			node.SetValue(Convert.ToString(now));
			return now;
		}

		return Convert.ToDateTime(JALVANEXPlayer.Instance.PlayerData["stamina_refresh"].AsString());
	}

	public static int GetTotalStamina()
	{
		// Returns 0 while stats are updating; callers treat a zero total as "don't compute yet".
		if(!JALVANEXPlayer.Exists() || !StaminaManager.Exists() || PlayerStats.IsSafeToUpdateData)
			return 0;

		int val = PlayerStats.GetTotalStat(PlayerStats.TotalStat.STAMINA);
		// A missing stamina stat is written back as the default so later reads agree.
		if(val == 0)
		{
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["totals"][PlayerStats.TotalStat.STAMINA.ToString()].SetValue(s_defaultStamina);
			val = s_defaultStamina;
			if (OnStaminaChange != null)
				OnStaminaChange();
		}
		return val + PlayerTier.EnergyExtra;
	}

	public static int GetStaminaLeft()
	{
		if (!JALVANEXPlayer.Exists())
		{
			return 0;
		}

		DateTime time;
		int count;
		GetStamina(out count, out time);
		return count;
	}

	public static int GetSecondsTilStaminaReachesValue(int amount)
	{
		DateTime time;
		int count;
		GetStamina(out count, out time);
		// if we already have the stamina
		if (count >= amount)
		{
			return 0;
		}
		if (time <= DateTime.UtcNow)	// belt-n-suspenders
		{
			// very likely a code-level bug with no bearing on server-state
			return -1;
		}

		// The next point arrives after GetSecondsTilStaminaIncrease; each further point costs one
		// interval. E.g. 3 of 5 needed, next in 100 s at 900 s: 100 + 1*900 = 1000.
		int remaining = amount - count - 1;

		return GetSecondsTilStaminaIncrease() + remaining * s_secondsPerStamina;
	}

	public static int GetSecondsTilStaminaIncrease()
	{
		
		DateTime refreshTime = GetStaminaFullTime();
		
		if (refreshTime <= DateTime.UtcNow)
		{
			return -1;
		}
		TimeSpan timeLeft = (refreshTime - DateTime.UtcNow);
		
		// Seconds to the next single point: with 2000 s until full at 900 s each, 2000 % 900 =
		// 200.
		return Mathf.CeilToInt((float)timeLeft.TotalSeconds) % s_secondsPerStamina;
	}

	public static void GetStamina(out int stamina, out DateTime timeFull)
	{
		if (!JALVANEXPlayer.Exists())
		{
			stamina = 0;
			timeFull = DateTime.UtcNow;
			return;
		}
		
		int totalStamina = GetTotalStamina ();
		timeFull = GetStaminaFullTime();
		if (timeFull <= DateTime.UtcNow)
		{
		
			stamina = totalStamina;
			return;
		}
		TimeSpan timeLeft = (timeFull - DateTime.UtcNow);
		
		// Points still owed, rounded up so a partly regenerated point is not counted; e.g. 1000 s
		// left at 900 s gives 2 owed, so 16 total leaves 14.
		stamina = Mathf.Clamp(Mathf.CeilToInt ((float)(timeLeft.TotalSeconds / s_secondsPerStamina)), 0,totalStamina);
		stamina = totalStamina - stamina;
	}

	public static string GetTimeTilStaminaIncreaseAsString()
	{
		
		int curcount = GetSecondsTilStaminaIncrease();
		
		if (curcount >= 0)
		{
			TimeSpan tmp = new TimeSpan(0, 0, curcount);
			// Only minutes and seconds are shown, so intervals of an hour or more lose the hours.
			return JALVANEXMiscTools.StringFormat("{0}:{1:00}", tmp.Minutes, tmp.Seconds);
		}
		return string.Empty;
	}

	// converted to new ab test 5/7/2013
	public void ApplyABTestData()
	{
		JALVANEXStoreItem stIt = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Stamina");
		if(stIt == null)
		{
			Debug.LogError("Invalid Stamina AB setup.  expected storeitem not found");
			return;
		}

		// the settings specific for Stamina
		Dictionary<string, string> details = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData(stIt.Key);
		if(details == null)
		{
			// no AB test settings
			return;
		}
		
		//Rates we can override
		// "maxToNotify" - when to notify on stamina coming back
		// "secPer" = seconds per stamina pt
		// "startVal" - starting value of stamina

		// ------
		// Notify %
		// -------------------
		if(details.ContainsKey("maxToNotify"))
			float.TryParse(details.SafeGetString("maxToNotify"), NumberStyles.Float, CultureInfo.InvariantCulture, out m_maxPercLeftToNotify);

		// ------
		// Seconds Per stamina pt
		// --------------------
		if(!details.ContainsKey("secPer") || !int.TryParse(details["secPer"].ToString(), out s_secondsPerStamina))
			s_secondsPerStamina = 900;

		// -------
		// starting value of stamina
		// -------------------
		if(!details.ContainsKey("startVal") || !int.TryParse(details["startVal"].ToString(), out s_defaultStamina))
			s_defaultStamina = 16;

	}
}
