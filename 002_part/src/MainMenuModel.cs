/*
 * Fills a main-menu UI context with calendar days, area start buttons, combine and inventory
 * slots, stat lists, missions, achievements, player level and stamina. Start takes the context
 * from the view model, hooks PlayerStats and StaminaManager events, and builds the fixed
 * collections. If PlayerStats already reports everything loaded, it also fills player and mission
 * data at once. RefreshStaminaUI reads and edits the calendar days built in Start, so it is hooked
 * only after they exist, and OnDestroy removes the same four handlers. FillLeaderboardData and
 * GenerateRandomItems write into the same context when called from outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuModel : MonoBehaviour
{
	public MainMenuViewModel m_menuViewModel;
	
	private MainMenuUi m_menuUI;
	public Color m_staminaOkColor;
	public Color m_staminaNotEnoughColor;

	public string[] m_statCategoryNames;
	public Color[] m_statCategoryColors;
	public PlayerStats.TotalStat[] statsPlayer;
	public PlayerStats.TotalStat[] statsItems;
	public PlayerStats.TotalStat[] statsMisc;
	
	/// <summary>
	/// Colour handed to every leaderboard record built in FillLeaderboardData.
	/// </summary>
	public static Color kleaderboardMeColor = new Color(0.89411765f,0.49411765f,0.105882354f,1);
	void Start ()
	{
		m_menuUI = m_menuViewModel.Context;
		
		// Handlers are attached before the loaded check, so data that arrives later still reaches
		// the UI, while data already loaded is applied by the direct calls below.
		PlayerStats.MissionsLoaded += SetMissionData;
		PlayerStats.PlayerProgressionLoaded += SetPlayerData;

		if (AutoCreatedSingleton<PlayerStats>.Instance.EverythingLoaded)
		{
			SetPlayerData();
			SetMissionData();
		}
		
		//setup data:
		//2 months, 30 days each
		for (var j = 0; j < 2; j++)
		{
			m_menuUI.CalendarMonths.Add(new CalendarMonthUI
			{
				CalendarDaySelected = 1
			});
			
			
			// Each month holds 30 days: for j = 1, i runs 30..59, giving DayNum 1..30 and
			// RealDayNum 30..59; the kill target is looked up for the 1-based day i + 1.
			for (int i = 30*j; i < (j+1)*30; i++)
			{
				m_menuUI.CalendarMonths.GetItem(j).CalendarDays.Add(new UICalendarDay{
					DayNum = i+1-30*j,
					RealDayNum = i,
					DayIsComplete = false,
					DayIsCurrent =  false,
					DayIsLocked = false,
					DayHasUnlock = AutoCreatedSingleton<PlayerStats>.Instance.GetKillTarget(i+1) > 0
				});
			}
		}
		// RefreshStaminaUI writes the selected day into the month at SelectedIndex, so a month
		// must be selected first.
		m_menuUI.CalendarMonths.SelectItem(0);
		
		//area select
		//3 start buttons
		for (int i = 0; i < 3; i++)
		{
			// All three buttons start unlocked with a stamina cost of 1.
			m_menuUI.AreaStartButtons.Add(new UIAreaStartButton
			{
				ButtonLocked = false,
				StaminaCost = 1,
				UnlockedAtLevelNum = string.Empty,
				StaminaCostColor = m_staminaOkColor,
				AreaStartNum = "1"
			});
		}
		
		// Hooked only now because RefreshStaminaUI indexes the calendar months filled above.
		PlayerStats.PlayerProgressionLoaded+=RefreshStaminaUI;
		StaminaManager.OnStaminaChange +=RefreshStaminaUI;
		RefreshStaminaUI();
		
		//combine
		//5 item slots
		for (int i = 0; i < 5; i++)
		{
			m_menuUI.CombineItemSlots.Add(new UICombineItemSlot
			{
				SlotEmpty = true,
				ItemEquipped = null
			});
		}
		
		//inventory
		for (int i = 0; i < 6; i++)
		{
			// Each index 0 to 5 is turned into its Inventory.Slot name and parsed back into a slot
			// value.
			var name = System.Enum.GetName(typeof (Inventory.Slot), i);
			Inventory.Slot slotType = Inventory.ParseSlot(name);
			
			m_menuUI.PlayerInventorySlots.Add(new UIPlayerInventoryEquipSlots
			{
				isEmpty = true,
				SlotType = slotType
			});
		}
		
		StatCreation();
	}
	
	/// <summary>
	/// The events are static, so handlers must be removed or a destroyed menu would keep being
	/// called.
	/// </summary>
	void OnDestroy()
	{
		PlayerStats.MissionsLoaded-= SetMissionData;
		PlayerStats.PlayerProgressionLoaded-= SetPlayerData;
		PlayerStats.PlayerProgressionLoaded-= RefreshStaminaUI;
		StaminaManager.OnStaminaChange-=RefreshStaminaUI;
	}

	public void FillLeaderboardData()
	{
		// The board name depends on the platform flag; a null result leaves the list cleared and
		// empty.
		List<JALVANEXLeaderboards.PlayerRec> buildings;
		
		if(LANBEVO_GameInfo.IsAmazon) buildings = Singleton<JALVANEXLeaderboards>.Instance.GetNAroundMe("DoDEndless" , 50);
		else buildings = Singleton<JALVANEXLeaderboards>.Instance.GetNAroundMe("EndlessLB", 50);	
		
		m_menuUI.LeaderboardList.Clear();
		
		if(buildings != null)
		{
			for (int i = 0; i < buildings.Count; i++) {
				
				var record = new LeaderboardItem();
				record.SetFromPlayerRec(buildings[i],kleaderboardMeColor);
				m_menuUI.LeaderboardList.Add(record);
			}
		}
		
    }
	


	/// <summary>
	/// Rebuilds the stat list: three headlines take entries 0 to 2 of the name and colour arrays,
	/// so each needs at least three. The headlines are then walked in order, with index 0, 1 and 2
	/// picking statsPlayer, statsItems and statsMisc, and each headline gets one sub stat per entry
	/// in its headline colour.
	/// </summary>
	public void StatCreation()
	{
		int index = 0;
		m_menuUI.StatCategories.Clear();


		//set up headlines
		m_menuUI.StatCategories.Add(new UIStatItem
		                            {
			isHeadline = true,
			CategoryColor = m_statCategoryColors[0],
			CategoryName = m_statCategoryNames[0]
		});
		
		m_menuUI.StatCategories.Add(new UIStatItem
		                            {
			isHeadline = true,
			CategoryColor = m_statCategoryColors[1],
			CategoryName = m_statCategoryNames[1]
		});
		
		m_menuUI.StatCategories.Add(new UIStatItem
		                            {
			isHeadline = true,
			CategoryColor = m_statCategoryColors[2],
			CategoryName = m_statCategoryNames[2]
		});


		foreach (var stat in m_menuUI.StatCategories.Items)
		{
			//choose appropriate stat category array to copy from:
			var statRefArray = statsPlayer;
			switch (index)
			{
			case 0:
				statRefArray = statsPlayer;
				break;
			case 1:
				statRefArray = statsItems;
				break;
			case 2:
				statRefArray = statsMisc;
				break;
			default:
				break;
			}

			for (int j = 0; j < statRefArray.Length; j++)
			{
				var statName = PlayerStats.GetTotalStatString(statRefArray[j]);
				var val = PlayerStats.GetTotalStat(statRefArray[j]);
				var color = stat.CategoryColor;
				
				//add sub stat
				stat.SubStat.Add(new UIStatItem
				                 {
					isHeadline = false,
					CategoryColor = color,
					StatName = statName,
					StatNum = val,
				});
			}
			index++;
		}
	}
	
	
	/// <summary>
	/// Shows at most the first three missions; null entries are skipped, so fewer may appear.
	/// Progress is the mission value minus StartingValue: with Target 10, value 7 and start 4,
	/// current is 3 and the bar shows, since Target is above 1 and progress is positive.
	/// </summary>
	public void SetMissionData()
	{
		m_menuUI.UIMissions.Clear();
		
		//missions
		var missions = AutoCreatedSingleton<PlayerStats>.Instance.m_currentMissions;
		for (int i = 0; i < missions.Count; i++)
		{
			if(i >= 3)
				break;
			
			if (missions[i] != null)
			{
				m_menuUI.UIMissions.Add(new UIMissionItem
				{
					MissionComplete = false,
					MissionDesc = missions[i].Objective,
					MissionProgressBarEnabled = (missions[i].Target > 1 && LANBEVO_AchievementsAndMissions.GetMissionVal(SingletonResource<ProgressionManager>.Instance, missions[i]) - missions[i].StartingValue > 0),
					MissionProgressNumCurrent = (LANBEVO_AchievementsAndMissions.GetMissionVal(SingletonResource<ProgressionManager>.Instance, missions[i]) - missions[i].StartingValue),
					MissionProgressNumTotalNeeded = missions[i].Target,
					MissionProgressPercentage = (LANBEVO_AchievementsAndMissions.GetMissionPercentage(SingletonResource<ProgressionManager>.Instance, missions[i])),
					MissionExpReward = missions[i].XP_Reward,
					MissionExpShow = true
				});
			}
		}
		
		//achievements
		var achievements = JALVANEXAchievements.GetAchievements();

		Debug.Log("achievements count: " + achievements.Count);

		m_menuUI.AchievementList.Clear();
		for(int i = 0;i < achievements.Count;i++)
		{
			// Achievements with a target of 1 get no progress bar.
			bool showProgress = achievements[i].m_target > 1;

			m_menuUI.AchievementList.Add(new UIAchievementItem
			                          {
				AchName = achievements[i].Name,
				AchDesc = achievements[i].Desc,
				AchProgBarEnabled = showProgress,
				AchSprite = "magnifyingGlass1",
				AchProgressPercentage = achievements[i].GetPercentComplete(),
				AchCurrNum = achievements[i].GetCurrentVal()
				
			});
			
			
		}	
		
	}

	public void SetPlayerData()
	{	
		// player
		m_menuUI.PlayerInvItemSlots = AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.MaxItems;

		m_menuUI.PlayerLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();
		m_menuUI.PlayerExp =  AutoCreatedSingleton<PlayerStats>.Instance.XPThisLevel();
		m_menuUI.ExpNeededToNextLevelTotal = AutoCreatedSingleton<PlayerStats>.Instance.XPToNextLevel();
		// Fraction of this level's XP earned, for example 50 of 200 gives 0.25.
		m_menuUI.ExpCurrentPercentage = (float)m_menuUI.PlayerExp/(float)m_menuUI.ExpNeededToNextLevelTotal;
	}
	
	public void RefreshStaminaUI()
	{
		// Returns early until both singletons exist and progression is loaded, so stamina events
		// fired earlier change nothing.
		if (!AutoCreatedSingleton<StaminaManager>.Exists() || !AutoCreatedSingleton<PlayerStats>.Exists())
			return;
		
		StaminaManager staminaManager = AutoCreatedSingleton<StaminaManager>.Instance;
		PlayerStats playerStats = AutoCreatedSingleton<PlayerStats>.Instance;
		
		
		if (!playerStats.ProgressionLoaded)
			return;
		
		int statLeft = StaminaManager.GetStaminaLeft();
		int statTotal = StaminaManager.GetTotalStamina();
		
		m_menuUI.PlayerStamina = statLeft; 
		// A zero total shows 0 instead of dividing; 3 left of 5 gives 0.6.
		m_menuUI.PlayerStaminaCurrPercentage = statTotal == 0 ? 0 : (float)statLeft/(float)statTotal;
		
		// calendar calc
		int selectedDay = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["SelArea"].AsInt();
		var currDay = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);
		// The saved area is clamped to 0..currDay: with a saved 12 and currDay 8 it becomes 8, and
		// the calendar then selects day 9, as it is 1-based.
		if (selectedDay < 0 || selectedDay > currDay)
			selectedDay = currDay;


		int staminaCost = AutoCreatedSingleton<PlayerStats>.Instance.GetStaminaCost(selectedDay + 1);
		
		m_menuUI.CalendarMonths.GetItem(m_menuUI.CalendarMonths.SelectedIndex).CalendarDaySelected = selectedDay + 1;
		
		JALVANEXStoreItem endlessMode = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("EndlessMode");
		// Endless mode opens either by reaching the unlock day or by owning the store item.
		m_menuUI.EndlessModeUnlocked = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED) >= StoreButton_Endless.day_unlocked || (endlessMode != null && endlessMode.IsFullyOwned());
		
		// setting planning calendar days unlocked/not
		for (int m = 0; m < m_menuUI.CalendarMonths.Count; m++)
		{
			CalendarMonthUI month = m_menuUI.CalendarMonths.GetItem(m);
			for (int i = 0; i < month.CalendarDays.Count; i++)
			{
				if (month.CalendarDays.GetItem(i) != null)
				{
					if (currDay > month.CalendarDays.GetItem(i).RealDayNum)
					{
						month.CalendarDays.GetItem(i).DayIsComplete = true;
						month.CalendarDays.GetItem(i).DayIsLocked = false;
					}
					else if (currDay == month.CalendarDays.GetItem(i).RealDayNum)
					{
						month.CalendarDays.GetItem(i).DayIsLocked = false;
					}
					else
					{
						month.CalendarDays.GetItem(i).DayIsComplete = false;
						month.CalendarDays.GetItem(i).DayIsLocked = true;
					}
				}
			}
		}
		// The flag is saved before the reveal, so the area select reveal runs once per player.
		if (!AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["bRevealedAreas"].AsBool())
		{
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["bRevealedAreas"].SetValue(1);
			MonoSingleton<MainMenuControl>.Instance.RevealAreaSelect();
		}
				
	}
	
	/// <summary>
	/// Waits one frame, then rolls itemCount items; each item reaches the UI list only if the
	/// inventory accepts it.
	/// </summary>
	public IEnumerator GenerateRandomItems(int itemCount)
	{
		yield return null;
		
		for (var t = 0; t < itemCount; t++)
		{
			InventoryItem.RollForItem(item => {
				if (!AutoCreatedSingleton< PlayerStats>.Instance.m_inventory.AddToInventory(item, true))
					return;
				
				var invItem = new UIInvItem();
				invItem.SetFromItem(item);
				m_menuUI.PlayerInventoryItems.Add(invItem);
			},0,false);

		}
	}
}
