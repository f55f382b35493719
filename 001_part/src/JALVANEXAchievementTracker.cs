/*
 * Collects achievement definitions that SetValue reports as just unlocked, until ClearRecent
 * empties the list. An unlock is recorded only while this singleton exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class JALVANEXAchievementTracker : Singleton<JALVANEXAchievementTracker>
{
	private List<JALVANEXAchievements.AchievementDef> m_recentlyAchieved = new List<JALVANEXAchievements.AchievementDef>();
	
	public void ClearRecent()
	{
		m_recentlyAchieved.Clear();
	}
	
	public void NotifyUnlocked( JALVANEXAchievements.AchievementDef achievement )
	{
		m_recentlyAchieved.Add(achievement);
	}
	
	public JALVANEXAchievements.AchievementDef[] GetRecentlyAchieved()
	{
		// Returns a copy, so a caller can keep the array across ClearRecent.
		return m_recentlyAchieved.ToArray();
	}
}
