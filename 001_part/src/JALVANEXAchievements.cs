/*
 * Defines achievements as a progress counter with an unlock threshold, and keeps every constructed
 * definition in one static list that the static methods walk. Progress lives in m_currentVal and
 * is persisted in the player's PlayerExtra store under each definition's DataString key.
 * RefreshAchievements loads it, SaveOutAchievementData pushes progress percentages and then writes
 * it, and ResetAchievements zeroes it in memory only. SetValue and Add detect the step from below
 * the threshold to at or above it, and report that step to JALVANEXAchievementTracker.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

using System.Text;

using System;



public class JALVANEXAchievements
{
	public class AchievementDef
	{
		int m_id;
		int m_triggeredVal;
		
		int m_currentVal;
		
		LocalizedString m_name;
		LocalizedString m_desc;
		public int m_iconID;
		public int m_target;
		
		bool m_bNotOnline;
		bool m_bNotOnlineGCOF;
		
		/// <summary>
		/// Registers itself in the shared list, so constructing the same name twice gives two
		/// entries. This form marks the definition offline, so DataString uses the "ach_" key and
		/// an unlock does not call SubmitAchievement.
		/// </summary>
		public AchievementDef(string achName, string desc, int reward, int iconID, int triggeredAt)
		{
			m_bNotOnline = true;
			
			m_id = JALVANEXCrypt.StableHash(achName);
			m_triggeredVal = triggeredAt;
			
			ms_achievementData.Add(this);
			
			m_name = new LocalizedString(achName);
			m_desc = new LocalizedString(desc);
			
			m_iconID = iconID;
			m_target = reward;
			
			m_bNotOnlineGCOF = true;
		}
		
		/// <summary>
		/// Leaves m_bNotOnline false and the name null, so DataString takes the form
		/// "achieve___default_" plus the id (42 gives "achieve___default_42"), Name returns null
		/// and UpdatePercentages skips it.
		/// </summary>
		public AchievementDef(int id, int triggeredAt)
		{
			m_id = id;
			m_triggeredVal = triggeredAt;
			ms_achievementData.Add(this);
		}
		
		public string Name
		{
			get
			{
				if(m_name == null) return null;
				return (string)m_name;
			}
		}
		
		public string Desc
		{
			get
			{
				if(m_name == null) return null;
				return (string)m_desc;
			}
		}
		
		public string DataString
		{
			get
			{
				if(m_bNotOnline == true)
					return "ach_" + m_id;
				
				string playerFragment = string.Empty;
				if( playerFragment == string.Empty )
					playerFragment = "__default";
				
				return "achieve_" + playerFragment + "_" + m_id;
			}
		}
		
		/// <summary>
		/// Keeps letters, digits, symbols and hyphens, and drops other punctuation and all
		/// whitespace, so "Top-Gun Ace!" becomes "Top-GunAce". The hyphen needs its own test
		/// because char.IsPunctuation counts it as punctuation.
		/// </summary>
		string StripPunctuation(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in s)
			{
				if (c == '-' || !char.IsPunctuation(c) && !char.IsWhiteSpace(c))
					sb.Append(c);
			}
			return sb.ToString();
		}
		
		public void ResetValue()
		{
			m_currentVal = 0;
		}
		
		public void RefreshValue()
		{
			m_currentVal = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[DataString].AsInt();
		}
		
		public void SaveValue()
		{
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[DataString].SetValue( m_currentVal );
		}
		
		public void DebugUnlock()
		{
			OnscreenLog.m_bEnableLog = true;
			OnscreenLog.LogData("CHEATER", "Debug unlock achievement was called!");
			SetValue(m_triggeredVal);
		}
		
		//will return a true if the achievement has just crossed the threshold for unlocking
		public bool SetValue(int newVal)
		{
			// Example with threshold 10: from 8, SetValue(11) returns true and notifies. A later
			// SetValue(12) returns false, because the old value is no longer below 10. Dropping to
			// 3 and rising to 10 again reports a fresh unlock.
			if(newVal == m_currentVal) return false;
			
			bool bJustUnlocked = false;
			if(m_currentVal < m_triggeredVal)
			{
				if(newVal >= m_triggeredVal)
				{
					Debug.Log("Achievement unlocked: [" + m_id + "] = " + newVal, "ACH");
					bJustUnlocked = true;
					
					if(Singleton<JALVANEXAchievementTracker>.Exists() == true)
					{ 
						Singleton<JALVANEXAchievementTracker>.Instance.NotifyUnlocked(this); 
					}
					
					if(m_bNotOnline == false)
					{
						SubmitAchievement();
					}
				}
			}
			
			// The new value is stored even when it is lower, so progress can move backwards and
			// IsUnlocked can turn false again.
			m_currentVal = newVal;
			return bJustUnlocked;
		}
		
		public void SubmitAchievement()
		{
		}
		
		//returns if the achievement newly unlocked
		public bool Add(int amount)
		{
			int newVal = m_currentVal + amount;
			return SetValue(newVal);
		}
		
		public void UpdatePercentages()
		{
			// calculate progress
			float progress = Mathf.Min(100.0f, (float)m_currentVal / (float)m_triggeredVal * 100.0f);
			
			// Progress is capped at 100, so 15 of 10 gives 100 and 3 of 10 gives 30. It is sent
			// only when m_bUseGameCircle is set and a name exists.
			if(m_bUseGameCircle == true && m_name != null && m_name.m_string != null)
			{
				string stripped = StripPunctuation(m_name.m_string);
				AGSAchievementsClient.UpdateAchievementProgress(stripped, progress);
			}
		}
		
		public override string ToString()
		{
			return m_id.ToString();
		}
		
		public int ToInt()
		{
			return m_id;
		}
		
		public int GetCurrentVal()
		{
			return m_currentVal;
		}
		
		public int GetReward()
		{
			return m_target;
		}
		
		public int GetNeededVal()
		{
			return m_triggeredVal;
		}
		
		public float GetPercentComplete()
		{
			// Returns a fraction from 0 to 1, not a percentage: 5 of 10 gives 0.5.
			return Mathf.Clamp01((float)m_currentVal / (float)m_triggeredVal);
		}
		
		public bool IsUnlocked()
		{
			return m_currentVal >= m_triggeredVal;
		}
		
		public void OverrideID(int id)
		{
			m_id = id;
		}
	}
	
	public static string ms_GCPostFix = string.Empty;
	public static bool m_bUseOF = true;
	public static bool m_bUseGameCircle = false;
	
	/// <summary>
	/// Filled by the AchievementDef constructors in construction order; each static method below
	/// walks it.
	/// </summary>
	private static List<AchievementDef> ms_achievementData = new List<AchievementDef>();
	public static List<AchievementDef> GetAchievements()
	{
		return ms_achievementData;
	}
	
	public static void RefreshAchievements()
	{
		foreach(var ach in ms_achievementData)
		{
			ach.RefreshValue();
		}
	}
	
	public static void ResetAchievements()
	{
		foreach(var ach in ms_achievementData)
		{
			ach.ResetValue();
		}
	}
	
	public static void SaveOutAchievementData()
	{
		foreach(var ach in ms_achievementData)
		{
			ach.UpdatePercentages();
			ach.SaveValue();
		}
	}
	
	public static void ResubmitAchievements()
	{
		foreach(var ach in ms_achievementData)
		{
			if(ach.IsUnlocked() == true)
			{
				ach.SubmitAchievement();
			}
		}
	}
	
	public static void CheckBackwardsCompat()
	{
		foreach(var ach in ms_achievementData)
		{
			// Copies only positive PlayerPrefs values into PlayerExtra under the same key.
			// m_currentVal is untouched, so RefreshAchievements has to follow for the copy to take
			// effect.
			int val = PlayerPrefs.GetInt(ach.DataString, 0);
			if(val > 0)
			{
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ach.DataString].SetValue(val);
			}
		}
	}
	
	public static void DebugUnlockAll()
	{
		foreach(var ach in ms_achievementData)
		{
			ach.DebugUnlock();
		}
	}
}
