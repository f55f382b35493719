/*
 * Runs the end-of-day results screen once a run ends. StartEndSequence starts a coroutine that
 * hides every panel and fills the HUD view model with level, XP, stamina, currency and restart-day
 * values. It then saves the run's stats and awards mission XP, plays the calendar,
 * mission-complete and level-up animations, and finally reveals labels and buttons. Whether the
 * day was beaten (a transition screen is pending and the mode is not endless) decides between the
 * next-day path and the restart path, which adds the death upsell, leaderboard submission and
 * endless delivery cash. ClickedThrough shares state flags with the running coroutines, and
 * leaderboard submit and update events are hooked around each score submission.
 */
using System.Collections;
using UnityEngine;

using Parse;

public class EndOfGameController : MonoBehaviour
{
    /// <summary>
    /// Static, so it counts qualifying restart-path deaths across every instance and scene reload.
    /// When it reaches s_deathCounterMax, the death upsell panel opens and the counter returns to
    /// zero. With the default of 4, the fourth qualifying death shows the panel.
    /// </summary>
    public static int s_deathCounter;
    /// <summary>
    /// Static, so Unity does not show it in the inspector, and a change here changes the threshold
    /// for every instance.
    /// </summary>
    public static int s_deathCounterMax = 4;

    public HUDViewModel m_HUDViewModel;
    public GameObject m_AdRequester;
    public GameObject m_buttonGroup;
    public GameObject m_buttonRestart;
    public GameObject m_buttonNextDay;
    public GameObject m_tutorialButtonGroup;
    public GameObject m_survivedLabel;
    public GameObject m_scoreLabelGroup;
    public GameObject m_civilanSavedGroup;
    public GameObject m_coinGroup;
    public GameObject m_newItemLabel;
    public GameObject m_leaderboardGroup;
    public GameObject m_lbSignedInGroup;
    public GameObject m_lbSignedOutGroup;
    public GameObject m_frontClickCollider;
    public GameObject m_missionGroup;
    public GameObject m_missionCompletePopupPanel;
    public GameObject m_missionCompleteItemGroup;
    public GameObject m_levelUpPopupPanel;
    public GameObject m_levelupLevelGroup;
    public GameObject m_levelupRewardGroup;
    public GameObject m_levelupTapToContinueLabel;
    public UILabel m_dayCompleteLabel;
    public Color m_staminaOkColor;
    public Color m_staminaNotEnoughColor;
    public UIPanel m_calendarPanel;
    public GameObject m_calendarGroup;
    public GameObject m_dustFXPrefab;
    public GameObject m_dayXAnim;
    public GameObject m_calendarButtonGrid;
    public GameObject m_calendarCompleteStamp;
    public GameObject m_stampDustGameobject;

    // Local variables
    private bool m_levelupSequenceInProgress;
    /// <summary>
    /// Set just before the calendar and mission animations and cleared once the buttons appear.
    /// ClickedThrough only sets m_clickedThrough while this is true.
    /// </summary>
    private bool m_endOfGameSequenceInProgress;
    /// <summary>
    /// Once true, every remaining WaitForTime returns at once and the guarded reveal pauses are
    /// skipped. This class only ever sets it to true.
    /// </summary>
    private bool m_clickedThrough;
    /// <summary>
    /// LevelUpSequence clears this when it starts and polls it every frame. ClickedThrough sets it
    /// while m_levelupSequenceInProgress is true, which dismisses the level-up popup.
    /// </summary>
    private bool m_levelupClickToContinue;

    // Endless Mode stuff
    public GameObject m_endlessModeRewardPanel;
    /// <summary>
    /// Shown and counted up only on the endless failure path.
    /// </summary>
    public GameObject m_endlessModeRewardCashlabel;

    /// <summary>
    /// Seconds waited in place of the mission popup when no mission was completed this run.
    /// </summary>
    public float m_endGamePanelAppearDelay = 0.0f;
    /// <summary>
    /// Length of each of the four skippable pauses between result reveals on the restart path.
    /// </summary>
    public float m_endGameSequenceDelay = 0.0f;
    /// <summary>
    /// Seconds between automatic swaps of the missions and leaderboard groups in EOGToggleInfo.
    /// </summary>
    public float m_autoSwitchInfoTime = 3f;

    // Mission local crap
    private int m_totalExpGainedFromMissions;
    /// <summary>
    /// The player level before mission XP was added. MissionCompletePanelSequence raises it by one
    /// each time an animated reward crosses a level, so it follows the level the animation has
    /// reached and is what XPToNextLevel is asked about.
    /// </summary>
    private int m_oldPlayerLevel;
    private int m_newPlayerLevel;
    /// <summary>
    /// Duration in seconds passed to every CountUpNum call in the mission panel.
    /// </summary>
    private float m_missionCompleteNumCountSpeed = 1.0f;
    /// <summary>
    /// A copy of the current missions taken after CheckMissions and before GetNewMissions replaces
    /// p.m_currentMissions, so the panel can still show the missions completed this run.
    /// </summary>
    private System.Collections.Generic.List<LANBEVO_AchievementsAndMissions.MissionDef> currMissions;

    /// <summary>
    /// Hides every result element so a repeated sequence starts from a blank screen. The endless
    /// reward panel is not touched here; EndlessModeCollect hides it.
    /// </summary>
    public void ResetEndSequence()
    {
        m_buttonGroup.SetActive(false);
        m_tutorialButtonGroup.SetActive(false);
        m_survivedLabel.SetActive(false);
        m_scoreLabelGroup.SetActive(false);
        m_civilanSavedGroup.SetActive(false);
        m_coinGroup.SetActive(false);
        m_newItemLabel.SetActive(false);
        m_leaderboardGroup.SetActive(false);
        m_missionGroup.SetActive(false);
        m_levelUpPopupPanel.SetActive(false);
        m_levelupRewardGroup.SetActive(false);
        m_levelupLevelGroup.SetActive(false);
        m_levelupTapToContinueLabel.SetActive(false);
        m_missionCompletePopupPanel.SetActive(false);
        m_calendarPanel.gameObject.SetActive(false);
        m_calendarCompleteStamp.SetActive(false);
    }

    /// <summary>
    /// The sequence runs as a coroutine on this component, so deactivating or destroying its
    /// GameObject stops it partway.
    /// </summary>
    public void StartEndSequence()
    {
        this.StartCoroutine(this.EndOfGameSequence());
    }

    /// <summary>
    /// The order matters. The HUD XP values are captured before AddPlayerXP so the mission panel
    /// can animate from the pre-mission state, and the stats are added and saved before the mission
    /// XP is granted.
    /// </summary>
    public IEnumerator EndOfGameSequence()
    {
        this.ResetEndSequence();
        // One more than the LEVELS stat for this area. It feeds the day label, the stamina cost,
        // the restart day and the special powerup lookup.
        int currentDay = SingletonResource<ProgressionManager>.Instance.GetStatThisArea(PlayerStats.TotalStat.LEVELS) + 1;
        // Read before AddThisRunToSaveData, so comparing it with currentDay shows whether this run
        // reached a day beyond the saved maximum.
        int maxDay = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);

        // Let the players drop so everything decends properly
        yield return 1;
        // Only a pending transition screen outside endless mode counts as beating the level; every
        // other ending takes the restart path.
        bool beatLevel = SingletonResource<ProgressionManager>.Instance.m_waitForTransitionScreen && !SingletonResource<ProgressionManager>.Instance.IsEndlessMode;
        // Exactly one of the two buttons is visible: next day when the level was beaten, restart
        // otherwise.
        m_buttonNextDay.SetActive(beatLevel);
        m_buttonRestart.SetActive(!beatLevel);
		
		//Update Fackbook sign in status
		MonoSingleton<HUDViewModel>.Instance.UpdateSignInStatus();

        // Raised for the whole sequence and lowered again once the buttons are shown.
        m_frontClickCollider.SetActive(true);

        // Setup mission stuff
        PlayerStats p = AutoCreatedSingleton<PlayerStats>.Instance;
        if (this.currMissions != null)
        {
            this.currMissions.Clear();
        }
        // CheckMissions evaluates the missions against this run before they are copied, so
        // IsCompleted on the copy reflects the run.
        LANBEVO_AchievementsAndMissions.CheckMissions(SingletonResource<ProgressionManager>.Instance, p.m_currentMissions);
        // A new list, so the later ref replacement by GetNewMissions cannot change what
        // MissionCompletePanelSequence iterates.
        this.currMissions = new System.Collections.Generic.List<LANBEVO_AchievementsAndMissions.MissionDef>(p.m_currentMissions);

        StaminaManager s = AutoCreatedSingleton<StaminaManager>.Instance;
        int currStamina = StaminaManager.GetStaminaLeft();
        int totalStamina = StaminaManager.GetTotalStamina();
        // The cost of the day the restart button leads to. If day 7 was beaten this is the cost of
        // day 8; if it was failed, the cost of day 7.
        int staminaCost = p.GetStaminaCost(currentDay + (beatLevel ? 1 : 0));

        // Update the HUD model
        if (!beatLevel)
        {
            // On failure, the pickup counters and the picked-up item shown on this screen are
            // cleared.
            m_HUDViewModel.Context.PeopleSaved = 0;
            m_HUDViewModel.Context.InvItemsPickedUp = 0;
            m_HUDViewModel.Context.InvItemPickedUpItem.SetFromItem(null);
        }

        m_HUDViewModel.Context.PlayerLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();
        
        m_HUDViewModel.Context.PlayerExp = AutoCreatedSingleton<PlayerStats>.Instance.XPThisLevel();
        m_HUDViewModel.Context.ExpNeededToNextLevelTotal = AutoCreatedSingleton<PlayerStats>.Instance.XPToNextLevel();
        
        // Fraction of the way through the current level. For example, 30 XP of 120 needed gives
        // 0.25. MissionCompletePanelSequence animates from this value.
        m_HUDViewModel.Context.ExpCurrentPercentage = (float)m_HUDViewModel.Context.PlayerExp / (float)m_HUDViewModel.Context.ExpNeededToNextLevelTotal;
        
        m_HUDViewModel.Context.PlayerStamina = currStamina;
        
        // A total of zero gives 0 rather than dividing by zero.
        m_HUDViewModel.Context.PlayerStaminaCurrPercentage = totalStamina == 0 ? 0 : (float)currStamina / (float)totalStamina;
        
        m_HUDViewModel.Context.RestartAreaStaminaCost = staminaCost;
        
        // The day the restart button leads to. It is written to m_startingArea later, so the next
        // run starts there. For example, beating day 7 gives 8 and failing it gives 7.
        m_HUDViewModel.Context.RestartAreaNum = currentDay + (beatLevel ? 1 : 0);
        
        m_HUDViewModel.Context.PlayerCoins = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount((int)GameEntities.CurrencyType.COINS);
        m_HUDViewModel.Context.PlayerHC = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount((int)GameEntities.CurrencyType.HARD_CURRENCY);
        // The cost is shown in the OK colour when the current stamina covers it, for example a
        // cost of 5 with 5 stamina left.
        if (staminaCost <= currStamina)
        {
            m_HUDViewModel.Context.RestartAreaStaminaColor = m_staminaOkColor;
        }
        else
        {
            m_HUDViewModel.Context.RestartAreaStaminaColor = m_staminaNotEnoughColor;
        }

        // Package up the score for leaderboard tracking
        ProgressionManager pm = SingletonResource<ProgressionManager>.Instance;

        // Called before the area stats below are read.
        pm.EndOfAreaAddStats();

        // Track it
        int endlessHS = PickupCollector.m_staticscore;
        
        // Two frames pass before the area stats are read.
        yield return 0;
        yield return 0;

        int oldCoins = 0;
        int newCoins = pm.GetStatThisArea(PlayerStats.TotalStat.COINS_COLLECTED);
        
        int oldScore = 0;
        int newScore = pm.GetStatThisArea(PlayerStats.TotalStat.SCORE);
        // oldScore is always 0, so this equals this area's score. It is only used to look up
        // nearby leaderboard records.
        int totalNewScore = oldScore + newScore;

        // Only fill out the leaderboard info when the player fails
        MonoSingleton<HUDViewModel>.Instance.Context.LeaderboardList.Clear();
        // Only an endless-mode failure submits a score; the list is cleared for every ending so
        // old entries never show.
        if (!beatLevel)
        {

            bool bHasValidScoreInfo = false;
            if (SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
            {
                // Both handlers are hooked before the submit so they receive its results.
                // OnScoreSubmitDone unhooks itself, while OnScoresReceived stays subscribed.
                Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += OnScoresReceived;
                Singleton<JALVANEXLeaderboards>.Instance.m_SubmitsDone += OnScoreSubmitDone;

                // The leaderboard id is chosen by the IsAmazon flag. Every leaderboard call in
                // this class uses the same pair of ids.
                if (LANBEVO_GameInfo.IsAmazon)
                    Singleton<JALVANEXLeaderboards>.Instance.SubmitHighScore("DoDEndless", endlessHS);
                else
                    Singleton<JALVANEXLeaderboards>.Instance.SubmitHighScore("EndlessLB", endlessHS);

                // Fills the next and previous rival slots from records already near this score.
                bHasValidScoreInfo = FillLeaderboardInfo(totalNewScore);
            }
        }

        // Update the HUD for powerets stuff
        MonoSingleton<HUDViewModel>.Instance.Context.InvNewItems = AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.NumNewItems;
        
        // Update the HUD for the areas and tutorial levels
        if (TutorialManager.CurrentState <= TutorialManager.eState.NoobOfferWaitDay2)
        {
            // Every tutorial state up to and including NoobOfferWaitDay2 shows the tutorial label
            // instead of a day.
            m_HUDViewModel.Context.AreasSurvived = "Tutorial";
        }
        else
        {
            // The day wraps every 30 days: day 30 shows Day 30, day 31 shows Day 1 and day 45
            // shows Day 15.
            m_HUDViewModel.Context.AreasSurvived = "Day " + (((currentDay - 1) % 30) + 1);
        }
        
        // Log day end
        pm.LogDayEnd(beatLevel);

        // Save off the stats
        pm.AddThisRunToSaveData(beatLevel);

        // GetNewMissions returns the XP of completed missions and replaces them through the ref.
        // The XP is scaled by the tier multiplier and rounded, so 150 at a multiplier of 1.5 gives
        // 225. The level is read before and after AddPlayerXP.
        int xpGained = LANBEVO_AchievementsAndMissions.GetNewMissions(p.GetPlayerLevel(), ref p.m_currentMissions);
        xpGained = Mathf.RoundToInt((float)xpGained * PlayerTier.XPMultiplier);
        this.m_totalExpGainedFromMissions = xpGained;
        this.m_oldPlayerLevel = p.GetPlayerLevel();
        p.AddPlayerXP(xpGained);
        this.m_newPlayerLevel = p.GetPlayerLevel();

        // Time to show 'em what they got...
        m_endOfGameSequenceInProgress = true;

        // The calendar plays only the first time a new day is beaten outside the tutorial, for
        // example day 8 when the saved maximum is 7.
        if (beatLevel && currentDay > maxDay && !SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
        {
            yield return StartCoroutine(ShowDayCompleteAnim());
        }

        bool missionComplete = false;
        // True if at least one non-null mission in the snapshot is completed.
        for (var i = 0; i < this.currMissions.Count; i++)
        {
            if (this.currMissions[i] == null || !this.currMissions[i].IsCompleted)
                continue;
            missionComplete = true;
            break;
        }

        // The mission panel, including any level-up popups, finishes before the results appear.
        // Otherwise a fixed delay stands in for it.
        if (missionComplete)
            yield return StartCoroutine(MissionCompletePanelSequence());
        else
            yield return new WaitForSeconds(m_endGamePanelAppearDelay);

        // HACK - clear out the in game hud missions so the completed ones won't show up beind the EOG scrren
        m_HUDViewModel.Context.UIMissionsInGame.Clear();
        // The in-game mission list is refreshed after the missions are cleared.
        MonoSingleton<InGameHUDControl>.Instance.RefreshMissionItems();

		// The remaining reveals and the buttons belong to the restart path only.
		if (!beatLevel)
		{
        m_survivedLabel.SetActive(true);

        /*
         * End of Game Waitings
        */
        if (!m_clickedThrough)
        {
            // WaitForTime is stepped by hand so each frame's yield passes through this coroutine.
            // A tap ends the current wait and skips the guarded ones after it. These three pauses
            // run back to back, so together they last three times the delay.
            IEnumerator enumerator = WaitForTime(m_endGameSequenceDelay);
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }

        if (!m_clickedThrough)
        {
            IEnumerator enumerator = WaitForTime(m_endGameSequenceDelay);
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }

        if (!m_clickedThrough)
        {
            IEnumerator enumerator = WaitForTime(m_endGameSequenceDelay);
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }

        // The signed-in or signed-out leaderboard group is chosen by the social login state at
        // this moment.
        bool bNeedsSignin = !AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn();
        m_lbSignedInGroup.SetActive(!bNeedsSignin);
        m_lbSignedOutGroup.SetActive(bNeedsSignin);

        // Endless runs show the leaderboard group; other modes show the missions group.
        if (SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
        {
            m_leaderboardGroup.SetActive(true);
        }
        else
        {
            m_missionGroup.SetActive(true);
        }

        if (!m_clickedThrough)
        {
            IEnumerator enumerator = WaitForTime(m_endGameSequenceDelay);
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }

        m_newItemLabel.SetActive(true);
		}
        // Reaching the results in this tutorial state completes the tutorial.
        if (TutorialManager.CurrentState == TutorialManager.eState.NoobOfferWaitDay2)
        {
            TutorialManager.CompleteTutorial(TutorialManager.eState.NoobOfferWaitDay2);
        }

        // The next run starts at the restart day set in the HUD earlier.
        SingletonResource<ProgressionManager>.Instance.m_startingArea = m_HUDViewModel.Context.RestartAreaNum;
		if (!beatLevel)
		{
	        // Players still in the tutorial get the tutorial button group instead of the normal
	        // one.
	        if (TutorialManager.CurrentState <= TutorialManager.eState.NoobOfferWaitDay2)
	        {
	            m_tutorialButtonGroup.SetActive(true);
	        }
	        else
	        {
	            m_buttonGroup.SetActive(true);
	        }
	
	        // Only show upsell if player has stamina or
	        // there's nothing else showing like an unlock message.
			bool showedDeathPanel = false;
	        // The transition flag is read again here, after the yields. Endless runs never advance
	        // the counter.
	        if (!SingletonResource<ProgressionManager>.Instance.m_waitForTransitionScreen && !SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
	        {
	            s_deathCounter++;
	            // On reaching the threshold the counter resets before the panel opens, so the next
	            // upsell needs another full count.
	            if (s_deathCounter >= s_deathCounterMax)
	            {
	                s_deathCounter = 0;
	                
	                // Reset the Max amount of times get more items panel can open
	                if(MonoSingleton<MainMenuControl>.Exists())
	                {
	                    // The main menu's get-more-items counter is reset only if that menu
	                    // exists.
	                    MonoSingleton<MainMenuControl>.Instance.ResetShowGetMoreItemsPopupCounter();
	                }
	                
	                MonoSingleton<InGameHUDControl>.Instance.ShowDeathUpsellPanel();
	                showedDeathPanel = true;
	            }
	        }

			// The shop affordability check runs only when the death upsell did not open.
			if (!showedDeathPanel)
			{
				//because the super mode sale popup does not follow the same rules as shown above I call this from here
				//to make sure the super mode can pop up and prompt the player to buy it again
				//and it also check if the player can afford anything in the store when this is closed
				if (MonoSingleton<MainMenuControl>.Exists())
				{
					MonoSingleton<MainMenuControl>.Instance.CheckIfPlayerCanPurchaseShopItem();
				}
			}
		}
		
        // After this, taps no longer set m_clickedThrough, because ClickedThrough checks
        // m_endOfGameSequenceInProgress.
        m_frontClickCollider.SetActive(false);
        m_endOfGameSequenceInProgress = false;

        // Check special powerups - unlock will kick in on day increment in ProgressionManager
        // Only for the player - no endless and no restarts.
        // m_waitForTransitionScreen - is only true for the player, ugh.
        if (beatLevel)
        {
            // Looks up the special powerup for the day just beaten. Its store item id is "Upg"
            // followed by the powerup name, and it is unlocked and announced only if it is still
            // locked.
            string sPowerup = AutoCreatedSingleton<PlayerStats>.Instance.GetSpecialPowerup(currentDay);
            if (!string.IsNullOrEmpty(sPowerup))
            {
                // Get the loc'd name
                JALVANEXStoreItem item = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Upg" + sPowerup);
                if (!item.IsUnlocked())
                {
                    item.Unlock();
                    MonoSingleton<PopupManager>.Instance.ShowPowerupUnlockedPanel();
                }
            }
        }
        
        // On a restart or endless mode, check deliveries and add cash for it (endless only).
        if (!beatLevel && SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
        {
            // Deliveries are read from the PickupCollector on VIP index 0 of the current level
            // setup.
            int numDeliveries = MonoSingleton<LevelSetup>.Instance.GetVIP(0).GetComponent<PickupCollector>().NumDelivered;
            Debug.Log("Endless deliveries: " + numDeliveries, "Game");
            if (numDeliveries > 0)
            {
                // Cash is a fixed amount per delivery times the count; for example, 25 per
                // delivery and 3 deliveries gives 75.
                int cash = SingletonResource<ProgressionManager>.Instance.EndlessCashForDeliveries * numDeliveries;
                m_HUDViewModel.Context.EndlessModeCoinsGained = cash;

                // Show panel and count up
                m_endlessModeRewardPanel.SetActive(true);
                Animation a = m_endlessModeRewardPanel.GetComponentInChildren<Animation>();
                if (a != null)
                {
                    SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
                    a.Play("AreaCompleteAnimEnter");
                }
                // One frame passes before the currency is added. The on-screen count-up waits
                // until the OK button calls EndlessModeOkPressed.
                yield return 1;

                Debug.Log("endless cash reward: " + cash, "Game");
                Singleton<JALVANEXCurrency>.Instance.AddCurrency("Cash", cash);
            }
        }
		//check if we can show super mode offer
		else if (!beatLevel && MonoSingleton<SpecialOfferManager>.Exists())
		{
			MonoSingleton<SpecialOfferManager>.Instance.EOGCheckForOffer();
		}
	}

    /// <summary>
    /// Bound to the OK button of the endless reward panel.
    /// </summary>
    public void EndlessModeOkPressed()
    {
        StartCoroutine(EndlessModeCollect());
    }

    private IEnumerator EndlessModeCollect()
    {
        // The coins shown count up from the HUD value while the reward label counts down to zero,
        // both over one second.
        int oldCoins = m_HUDViewModel.Context.PlayerCoins;
        int newCoins = m_HUDViewModel.Context.EndlessModeCoinsGained + oldCoins;
        IEnumerator count1 = MainMenuViewModel.CountUpNum(m_HUDViewModel.Context.PlayerCoinsProperty, oldCoins, newCoins, 1f, false, false);
        IEnumerator count2 = MainMenuViewModel.CountUpNum(m_HUDViewModel.Context.EndlessModeCoinsGainedProperty, m_HUDViewModel.Context.EndlessModeCoinsGained, 0, 1f, false, false);
        // Both counters step together. Because && short-circuits, the loop ends as soon as either
        // finishes. A tap jumps both values to their final amounts at once.
        while (count1.MoveNext() && count2.MoveNext())
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                m_HUDViewModel.Context.PlayerCoinsProperty.SetValue(newCoins);
                m_HUDViewModel.Context.EndlessModeCoinsGainedProperty.SetValue(0);
                break;
            }
            yield return count1.Current;
        }

        // After a short pause the exit animation plays, and the panel is hidden one second later.
        yield return new WaitForSeconds(0.2f);
        Animation a = m_endlessModeRewardPanel.GetComponentInChildren<Animation>();
        if (a != null)
        {
            SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
            a.Play("AreaCompleteAnimExit");
        }
        
        yield return new WaitForSeconds(1.0f);
        m_endlessModeRewardPanel.SetActive(false);
    }
    
    //
    // leaderboard info
    //
    private void OnScoreSubmitDone()
    {
        // The handler unhooks itself first, so a later submit does not combine the leaderboards
        // twice.
        Singleton<JALVANEXLeaderboards>.Instance.m_SubmitsDone -= OnScoreSubmitDone;
        if (LANBEVO_GameInfo.IsAmazon)
            Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards("DoDEndless", true);
        else
            Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards("EndlessLB", true);
    }
    /// <summary>
    /// Rebuilds the HUD leaderboard list from up to 50 records around the player every time the
    /// leaderboards report an update.
    /// </summary>
    private void OnScoresReceived()
    {
        System.Collections.Generic.List<JALVANEXLeaderboards.PlayerRec> nearbyRecords;
        if(LANBEVO_GameInfo.IsAmazon)
            nearbyRecords = Singleton<JALVANEXLeaderboards>.Instance.GetNAroundMe("DoDEndless", 50);
        else
            nearbyRecords = Singleton<JALVANEXLeaderboards>.Instance.GetNAroundMe("EndlessLB", 50);
        
        // Cleared first, so repeated updates replace the list instead of adding to it.
        MonoSingleton<HUDViewModel>.Instance.Context.LeaderboardList.Clear();
        if (nearbyRecords != null)
        {
            for (int i = 0; i < nearbyRecords.Count; ++i)
            {
                LeaderboardItem li = new LeaderboardItem();
                li.SetFromPlayerRec(nearbyRecords[i], MainMenuModel.kleaderboardMeColor);
                MonoSingleton<HUDViewModel>.Instance.Context.LeaderboardList.Add(li);
            }
        }
    }

    /// <summary>
    /// Each record above the score that is not the player overwrites the next slot, and the first
    /// record below it fills the previous slot and stops the loop. For a score of 250 with records
    /// 500, 300 and 200, the next slot gets 300 and the previous slot gets 200. Returns true if
    /// either slot was filled.
    /// </summary>
    private bool FillLeaderboardInfo(int totalNewScore)
    {
        // Both slots are emptied in white first, so a missing neighbour shows nothing.
        m_HUDViewModel.Context.EOGNextFriend.SetFromPlayerRec(null, Color.white);
        m_HUDViewModel.Context.EOGPrevFriend.SetFromPlayerRec(null, Color.white);

        bool bHasValidScoreInfo = false;
        System.Collections.Generic.List<JALVANEXLeaderboards.PlayerRec> nearbyRecords;
        if (LANBEVO_GameInfo.IsAmazon)
            nearbyRecords = Singleton<JALVANEXLeaderboards>.Instance.GetNAroundScore("DoDEndless", 3, totalNewScore);
        else
            nearbyRecords = Singleton<JALVANEXLeaderboards>.Instance.GetNAroundScore("EndlessLB", 3, totalNewScore);

        if(nearbyRecords != null && nearbyRecords.Count > 0)
        {
            for (int i = 0; i < nearbyRecords.Count; ++i)
            {
                JALVANEXLeaderboards.PlayerRec rec = nearbyRecords[i];
                // A record whose score equals the player's score fills neither slot.
                if (rec.score > totalNewScore && !rec.IsMe)
                {
                    bHasValidScoreInfo = true;
                    m_HUDViewModel.Context.EOGNextFriend.SetFromPlayerRec(rec, Color.green);
                }
                if (rec.score < totalNewScore && !rec.IsMe)
                {
                    bHasValidScoreInfo = true;
                    m_HUDViewModel.Context.EOGPrevFriend.SetFromPlayerRec(rec, Color.green);
                    break;
                }
            }
        }
        return bHasValidScoreInfo;
    }
    
    /// <summary>
    /// Plays the day-complete calendar: it sets day states for the current month, fades in the
    /// calendar, drops it with dust and sound, stamps it, marks the day with an X, then fades it
    /// all out.
    /// </summary>
    private IEnumerator ShowDayCompleteAnim()
    {
        m_stampDustGameobject.SetActive(false);
        m_calendarCompleteStamp.SetActive(false);
        
        // Read again at this point, after the run was added to the save data.
        int maxDay = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);
        float currDay = SingletonResource<ProgressionManager>.Instance.GetCurrentLevel();
        
        //This is minus 1 because GetCurrentLevel returns 1 greater than the actual day so we will calculated the days on hte calendar based on 'yesterday'.
        int currentDayJustCompleted = 0;
        int currentMonthJustCompleted = 0;

        currentDayJustCompleted = m_HUDViewModel.Context.CurrentArea;
        // The month comes from the current level: 30 gives month 1, 31 gives month 2 and 61 gives
        // month 3.
        currentMonthJustCompleted = Mathf.FloorToInt((currDay - 1f) / 30f + 1f);
        
        m_HUDViewModel.Context.CalendarDaySelected = currentDayJustCompleted;
        m_HUDViewModel.Context.CalendarMonthSelected = currentMonthJustCompleted;
        
        m_calendarPanel.alpha = 0.0f;
        m_calendarPanel.gameObject.SetActive(true);

        //This code does 2 things: 
        //1) completley locks or checks off all the days before the current day - 1
        //2) unlocks the current day - 1
        //a side affect is the very last day befor the current day is the only day that will have the option to open-and-close-the-day popup
        for(int i = ((currentMonthJustCompleted - 1) * 30); i < 30 * currentMonthJustCompleted; i++)
        {
            int monthDay = i - ((currentMonthJustCompleted - 1) * 30);
            if(maxDay - 1 > i) //This is the iteration of the days BEFORE one less than the day the user just beat.
            {
                m_HUDViewModel.Context.UICalendarDays.GetItem(monthDay).DayIsComplete = true;
            }
            else if(maxDay - 1 == i) //This is the ACTUAL day we want to unlock so the glow effect will be displayed when the panel opens.
            {
                m_HUDViewModel.Context.UICalendarDays.GetItem(monthDay).DayIsLocked = false;
            }
            else //These are ALL the dates after the day we want to unlock. Locked and not complete.
            {
                m_HUDViewModel.Context.UICalendarDays.GetItem(monthDay).DayIsComplete = false;
                m_HUDViewModel.Context.UICalendarDays.GetItem(monthDay).DayIsLocked = true;
            }
        }
        
        yield return new WaitForSeconds(0.2f);

        //Fade in Calendar Panel
        StartCoroutine(MainMenuViewModel.FadePanel(m_calendarPanel.gameObject, true, 0.4f));

        //play anim for calendar slamming down onto table, play sound as well
        m_calendarGroup.animation.Play();
        SingletonResource<UISounds>.Instance.PlayCalendarWhoosh();
        SingletonResource<UISounds>.Instance.PlayCalendarWhoosh();
        yield return new WaitForSeconds(0.3f);

        //create prefub of burt of smoke flying up and play sound effect
        GameObject dustFX = Instantiate(m_dustFXPrefab) as GameObject;
        dustFX.transform.parent = m_calendarGroup.transform;
        dustFX.transform.localPosition = Vector3.zero;
        dustFX.transform.localScale = Vector3.one;
        
        yield return new WaitForSeconds(0.2f);

        //play sound effect of it slamming on the end of the calendar
        SingletonResource<UISounds>.Instance.PlayCalendarImpact();
        yield return new WaitForSeconds(1.25f);

        //Fade in Stamp
        m_calendarCompleteStamp.GetComponent<UIPanel>().alpha = 0.0f;
        m_calendarCompleteStamp.SetActive(true);
        StartCoroutine(MainMenuViewModel.FadePanel(m_calendarCompleteStamp, true, 0.4f));

        //Anim the stamp
        iTween.ScaleFrom(
            m_calendarCompleteStamp,
            iTween.Hash( 
            "scale", new Vector3 (6f, 6f, 1f),
            "time", 0.2f,
            "easetype", iTween.EaseType.easeInOutQuad,
            "islocal", true));
        
        yield return new WaitForSeconds(0.28f);

        //Play sound effect when the stamp impacts the end of the table
        SingletonResource<UISounds>.Instance.PlayCalendarDayComplete();
        yield return new WaitForSeconds(1.0f);

        GameObject xMarkFX = new GameObject();
        // Matches the checkbox whose GameObject name is the completed day minus one, so
        // CurrentArea 5 selects the checkbox named "4".
        UICheckbox[] calGrid = m_calendarButtonGrid.GetComponentsInChildren<UICheckbox>();
        foreach (UICheckbox day in calGrid)
        {
            if(day.gameObject.name == ((currentDayJustCompleted - 1)).ToString())
            {
                //Play X marker
                xMarkFX = Instantiate(m_dayXAnim) as GameObject;
                xMarkFX.transform.parent = day.transform;
                xMarkFX.transform.localPosition = Vector3.zero;
                xMarkFX.transform.localScale = new Vector3(1.31f, 1.31f, 1f);
                xMarkFX.transform.Rotate(Vector3.one);
                SingletonResource<UISounds>.Instance.PlayCalendarMarker();
                yield return new WaitForSeconds(0.3f);
                SingletonResource<UISounds>.Instance.PlayCalendarMarker();
            }
        }

        yield return new WaitForSeconds(1.5f);
        
        //Fade out Calendar ChildPanel
        StartCoroutine(MainMenuViewModel.FadePanel(m_calendarPanel.gameObject, false, 0.4f));
        
        //Fade out Stamp
        StartCoroutine(MainMenuViewModel.FadePanel(m_calendarCompleteStamp, false, 0.4f));
        
        yield return new WaitForSeconds(0.4f);
        Destroy(xMarkFX);
    }

    /// <summary>
    /// Shows each completed mission in turn in HUD slot 0, animating the XP bar, the reward counter
    /// and any level-up popups. Each mission after the first slides the panel out 2000 units to the
    /// left, swaps the slot contents, places the panel 2000 units right of where the tween left it
    /// and tweens it to the local origin.
    /// </summary>
    IEnumerator MissionCompletePanelSequence()
    {
        m_missionCompletePopupPanel.SetActive(true);
        Animation a = m_missionCompletePopupPanel.GetComponentInChildren<Animation>();
        if (a != null)
        {
            SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
            a.Play("AreaCompleteAnimEnter");
        }

        HUDUi hud = m_HUDViewModel.Context;
        Vector3 originalPos = m_missionCompletePopupPanel.transform.localPosition;

        bool firstMission = true;
        for (int i = 0; i < this.currMissions.Count; i++)
        {
            LANBEVO_AchievementsAndMissions.MissionDef mission = this.currMissions[i];

            if (mission == null || !mission.IsCompleted)
                continue;

            // Progress shown is the stat total minus the value recorded when the mission started.
            int currentNum = PlayerStats.GetTotalStat(mission.Stat);
            if (!firstMission)
            {
                SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
                iTween.MoveTo(m_missionCompletePopupPanel,
                    iTween.Hash("time", 0.5f,
                                "position", new Vector3(m_missionCompletePopupPanel.transform.localPosition.x - 2000f, m_missionCompletePopupPanel.transform.localPosition.y, m_missionCompletePopupPanel.transform.localPosition.z),
                                "easetype", iTween.EaseType.easeOutCubic,
                                "islocal", true));
                yield return new WaitForSeconds(0.4f);
            }

            hud.UIMissionsInGameComplete.GetItem(0).MissionDesc = mission.Objective;
            hud.UIMissionsInGameComplete.GetItem(0).MissionComplete = true;
            hud.UIMissionsInGameComplete.GetItem(0).MissionProgressBarEnabled = false;
            hud.UIMissionsInGameComplete.GetItem(0).MissionProgressNumCurrent = currentNum - mission.StartingValue;
            hud.UIMissionsInGameComplete.GetItem(0).MissionProgressPercentage = 1f;
            hud.UIMissionsInGameComplete.GetItem(0).MissionExpReward = mission.XP_Reward;
            hud.UIMissionsInGameComplete.GetItem(0).MissionProgressNumTotalNeeded = mission.Target;
            hud.UIMissionsInGameComplete.GetItem(0).MissionExpShow = true;

            if (!firstMission)
            {
                m_missionCompletePopupPanel.transform.localPosition = new Vector3(m_missionCompletePopupPanel.transform.localPosition.x + 2000f, m_missionCompletePopupPanel.transform.localPosition.y, m_missionCompletePopupPanel.transform.localPosition.z);
                yield return new WaitForSeconds(0.2f);
                SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
                iTween.MoveTo(m_missionCompletePopupPanel,
                    iTween.Hash("time", 0.5f,
                                "position", Vector3.zero,
                                "easetype", iTween.EaseType.easeOutCubic,
                                "islocal", true));
                yield return new WaitForSeconds(1.5f);
            }
            else
            {
                yield return new WaitForSeconds(1.5f);
            }
            SingletonResource<UISounds>.Instance.PlayFanfare2Sound();
            // The same scaling as in EndOfGameSequence, so the animated gain matches the XP
            // already granted.
            int missionXpGain = Mathf.RoundToInt((float)mission.XP_Reward * PlayerTier.XPMultiplier);
            // Level-up case. With 80 of 100 XP and a gain of 50, 50 is at least 20, so the
            // leftover is 80 - 100 + 50 = 30. The bar fills to 100 and resets, the popup runs,
            // then the bar counts from 0 to 30. The reward label falls from XP_Reward to the
            // leftover divided by the multiplier.
            if (missionXpGain >= (hud.ExpNeededToNextLevelTotal - hud.PlayerExp))
            {
                this.m_oldPlayerLevel++;
                int remainingExp = hud.PlayerExp - hud.ExpNeededToNextLevelTotal + missionXpGain;

                StartCoroutine(MainMenuViewModel.CountUpNum(hud.UIMissionsInGameComplete.GetItem(0).MissionExpRewardProperty, mission.XP_Reward, Mathf.RoundToInt((float)remainingExp / PlayerTier.XPMultiplier), this.m_missionCompleteNumCountSpeed, false, true));
                StartCoroutine(MainMenuViewModel.CountUpNum(hud.PlayerExpProperty, hud.PlayerExp, hud.ExpNeededToNextLevelTotal, this.m_missionCompleteNumCountSpeed, false, true));
                yield return StartCoroutine(MainMenuViewModel.CountUpNum(hud.ExpCurrentPercentageProperty, hud.ExpCurrentPercentage, 1f, this.m_missionCompleteNumCountSpeed, true, true));

                // An exact fill leaves no leftover, so the reward label is hidden at once.
                if (remainingExp == 0)
                {
                    hud.UIMissionsInGameComplete.GetItem(0).MissionExpShow = false;
                }

                hud.PlayerExpProperty.SetValue(0);
                
                // m_oldPlayerLevel was already raised, so this is the XP needed for the level just
                // reached.
                hud.ExpNeededToNextLevelTotal = AutoCreatedSingleton<PlayerStats>.Instance.XPToNextLevel(this.m_oldPlayerLevel);
                
                hud.ExpCurrentPercentageProperty.SetValue(0f);
                yield return new WaitForSeconds(0.15f);

                yield return StartCoroutine(this.LevelUpSequence());

                if (remainingExp > 0)
                {
                    yield return new WaitForSeconds(0.5f);

                    // Fraction of the new level covered by the leftover, for example 30 of 150
                    // gives 0.2.
                    float percentage = (float)remainingExp / (float)AutoCreatedSingleton<PlayerStats>.Instance.XPToNextLevel(this.m_oldPlayerLevel);
                    StartCoroutine(MainMenuViewModel.CountUpNum(hud.UIMissionsInGameComplete.GetItem(0).MissionExpRewardProperty, Mathf.RoundToInt((float)remainingExp / PlayerTier.XPMultiplier), 0, this.m_missionCompleteNumCountSpeed, false, true));
                    StartCoroutine(MainMenuViewModel.CountUpNum(hud.PlayerExpProperty, 0, remainingExp, this.m_missionCompleteNumCountSpeed, false, true));
                    yield return StartCoroutine(MainMenuViewModel.CountUpNum(hud.ExpCurrentPercentageProperty, 0f, percentage, this.m_missionCompleteNumCountSpeed, true, true));

                    hud.ExpNeededToNextLevelTotal = AutoCreatedSingleton<PlayerStats>.Instance.XPToNextLevel(this.m_oldPlayerLevel);

                    hud.UIMissionsInGameComplete.GetItem(0).MissionExpShow = false;

                    yield return new WaitForSeconds(0.5f);
                }
            }
            else
            {
                // No level-up: the bar moves to the new fraction, for example (40 + 30) / 100 =
                // 0.7.
                float expPercentage = ((float)hud.PlayerExp + (float)missionXpGain) / (float)hud.ExpNeededToNextLevelTotal;
                StartCoroutine(MainMenuViewModel.CountUpNum(hud.UIMissionsInGameComplete.GetItem(0).MissionExpRewardProperty, mission.XP_Reward, 0, this.m_missionCompleteNumCountSpeed, false, true));
                StartCoroutine(MainMenuViewModel.CountUpNum(hud.PlayerExpProperty, hud.PlayerExp, hud.PlayerExp + missionXpGain, this.m_missionCompleteNumCountSpeed, false, true));
                yield return StartCoroutine(MainMenuViewModel.CountUpNum(hud.ExpCurrentPercentageProperty, hud.ExpCurrentPercentage, expPercentage, this.m_missionCompleteNumCountSpeed, true, true));

                hud.UIMissionsInGameComplete.GetItem(0).MissionExpShow = false;
                yield return new WaitForSeconds(0.5f);
                
                hud.ExpNeededToNextLevelTotal = AutoCreatedSingleton<PlayerStats>.Instance.XPToNextLevel(this.m_oldPlayerLevel);
            }
            
            hud.UIMissionsInGameComplete.GetItem(0).MissionExpShow = false;
            
            firstMission = false;
        }

        if (a != null)
        {
            SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
            a.Play("AreaCompleteAnimExit");
        }
        
        yield return new WaitForSeconds(1.0f);
        this.m_missionCompletePopupPanel.SetActive(false);
    }

    /// <summary>
    /// Moves the mission panel to (0, -400), fades in the level-up popup and raises the HUD level
    /// by one. It then lists the bonuses, waits for a tap, moves the panel back and calls
    /// AskForReview.Ask.
    /// </summary>
    IEnumerator LevelUpSequence()
    {
        yield return new WaitForSeconds(0.5f);

        // Move the missions panel up to make room for the level up panel
        Vector3 cachedMissionCompletePos = m_missionCompletePopupPanel.transform.localPosition;
        iTween.MoveTo(m_missionCompletePopupPanel,
            iTween.Hash("time", 0.5f,
                        "position", new Vector3(0f, -400f, 0f),
                        "easetype", iTween.EaseType.easeOutCubic,
                        "islocal", true));
        yield return new WaitForSeconds(0.7f);
        // HACK - the player level at this point should be 1 greater than it was at the beginning of the day

        HUDUi hud = this.m_HUDViewModel.Context;

        hud.UILevelUpRewards.Clear();

        m_levelupSequenceInProgress = true;
        m_levelupClickToContinue = false;

        // Get new loot and "show" it
        m_levelUpPopupPanel.GetComponent<UIPanel>().alpha = 0.0f;
        m_levelUpPopupPanel.SetActive(true);
        StartCoroutine(MainMenuViewModel.FadePanel(m_levelUpPopupPanel, true, 0.5f));
        yield return new WaitForSeconds(0.5f);

        m_levelupLevelGroup.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        hud.PlayerLevel = hud.PlayerLevel + 1;
        SingletonResource<UISounds>.Instance.PlayFanfare1Sound();
        
        yield return new WaitForSeconds(1.0f);
        m_levelupRewardGroup.SetActive(true);

        // Now the rewards
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<PlayerStats.LevelUpBonus, string>> bonuses;
        // The bonuses are for the level PlayerStats reports now, which already includes all
        // mission XP.
        AutoCreatedSingleton<PlayerStats>.Instance.GetLevelUpBonuses(AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel(), out bonuses);
        // Iterates backwards, so the rewards appear in the reverse of the order returned.
        for (int i = bonuses.Count - 1; i >= 0; --i)
        {
            PlayerStats.LevelUpBonus levelupBonusType = bonuses[i].Key;
            string rewardString = bonuses[i].Value;
            switch (levelupBonusType)
            {
                // If it's a currency, set flags to switch between currency & text group
                case PlayerStats.LevelUpBonus.SOFT_CURRENCY:
                // A hard currency bonus uses the "Coins" sprite and a soft one uses "Cash".
                // int.Parse throws a FormatException if the reward string is not a whole number.
                case PlayerStats.LevelUpBonus.HARD_CURRENCY:
                    hud.UILevelUpRewards.Add(
                    new UILevelUpRewardGroup()
                    {
                        isRewardText = false,
                        currencySpriteName = (levelupBonusType == PlayerStats.LevelUpBonus.HARD_CURRENCY) ? "Coins" : "Cash",
                        currencyRewardAmount = int.Parse(rewardString)
                    });
                    break;
                default:
                    hud.UILevelUpRewards.Add(
                    new UILevelUpRewardGroup()
                    {
                        isRewardText = true,
                        rewardText = rewardString,
                    });
                    break;  
            }
        }

        // Currency totals are refreshed after the bonuses are listed.
        hud.PlayerHC = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount((int)GameEntities.CurrencyType.HARD_CURRENCY);
        hud.PlayerCoins = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount((int)GameEntities.CurrencyType.COINS);
    
        m_levelupTapToContinueLabel.SetActive(true);

        // Polled every frame until ClickedThrough sets the flag.
        while (!m_levelupClickToContinue)
        {
            yield return 0;
        }
        m_levelUpPopupPanel.SetActive(false);
        m_levelupSequenceInProgress = false;

        // Move the missions panel back down
        iTween.MoveTo(m_missionCompletePopupPanel,
            iTween.Hash("time", 0.5f,
                        "position", cachedMissionCompletePos,
                        "easetype", iTween.EaseType.easeOutCubic,
                        "islocal", true));
        yield return new WaitForSeconds(0.5f);

        AskForReview.Ask();
    }

    /// <summary>
    /// Counts down with the frame delta time and returns early once m_clickedThrough is set. A
    /// delay of zero or less yields nothing.
    /// </summary>
    private IEnumerator WaitForTime(float delay)
    {
        float time = delay;
        
        while (time > 0.0f && !m_clickedThrough)
        {
            time -= Time.deltaTime;
            yield return 0;                
        }
    }

    /// <summary>
    /// One tap can set both flags if both sequences are running.
    /// </summary>
    public void ClickedThrough()
    {
        if (m_levelupSequenceInProgress)
        {
            m_levelupClickToContinue = true;
        }
        if (m_endOfGameSequenceInProgress)
        {
            m_clickedThrough = true;
        }
    }

    /// <summary>
    /// Swaps the info groups every m_autoSwitchInfoTime seconds of real time, so timeScale does not
    /// affect it, and stops at the first mouse press.
    /// </summary>
    private IEnumerator EOGToggleInfo()
    {
        float timeStamp = Time.realtimeSinceStartup + m_autoSwitchInfoTime;
        while (!Input.GetKeyDown(KeyCode.Mouse0))
        {
            yield return 1;
            if (Time.realtimeSinceStartup >= timeStamp)
            {
                ToggleInfoGroup();
                timeStamp = Time.realtimeSinceStartup + m_autoSwitchInfoTime;
            }
        }
    }

    /// <summary>
    /// With missions shown and the leaderboard hidden, it swaps them. With both shown it does
    /// nothing. With missions hidden, it shows missions and hides the leaderboard.
    /// </summary>
    public void ToggleInfoGroup()
    {
        if (m_missionGroup.activeSelf)
        {
            if (!m_leaderboardGroup.activeSelf)
            {
                JALVANEXMenuTools.ZoomSetActive(m_missionGroup, false);
                JALVANEXMenuTools.ZoomSetActive(m_leaderboardGroup, true);
                // The leaderboard table is repositioned only when signed in.
                if (AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn())
                    StartCoroutine(HackLeaderboardFix());
            }
        }
        else
        {
            JALVANEXMenuTools.ZoomSetActive(m_missionGroup, true);
            JALVANEXMenuTools.ZoomSetActive(m_leaderboardGroup, false);
        }
    }

    private IEnumerator HackLeaderboardFix()
    {
        // Keep repositioning the leaderboard table while its zoom tween is running.
        while (m_leaderboardGroup.activeInHierarchy && m_leaderboardGroup.GetComponent<iTween>() != null)
        {
            UITable table = m_leaderboardGroup.GetComponentInChildren<UITable>();
            if (table != null)
            {
                table.Reposition();
            }
            else
            {
                Debug.Log("No grid", "game");
            }

            // Scrollbars are refreshed every frame along with the table.
            m_leaderboardGroup.GetComponentInChildren<UIDraggablePanel>().UpdateScrollbars(true);
            yield return 0;
        }
    }

    // Button callbacks
    private void FBReauthComplete(bool bSuccess)
    {
        // The handler unhooks itself first, so each sign-in attempt is handled once.
        AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_reauthFinishedEvent -= FBReauthComplete;
        m_lbSignedInGroup.SetActive(bSuccess);
        m_lbSignedOutGroup.SetActive(!bSuccess);

        if (bSuccess)
        {
            ProgressionManager pm = SingletonResource<ProgressionManager>.Instance;
            
            // Resubmits the endless score from PickupCollector's static score with the same
            // handlers and ids as EndOfGameSequence.
            int totalNewScore = 0 + Mathf.RoundToInt((float)PickupCollector.m_staticscore);
            MonoSingleton<HUDViewModel>.Instance.Context.LeaderboardList.Clear();
            
            Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += OnScoresReceived;
            Singleton<JALVANEXLeaderboards>.Instance.m_SubmitsDone += OnScoreSubmitDone;

            if (LANBEVO_GameInfo.IsAmazon)
                Singleton<JALVANEXLeaderboards>.Instance.SubmitHighScore("DoDEndless", totalNewScore);
            else
                Singleton<JALVANEXLeaderboards>.Instance.SubmitHighScore("EndlessLB", totalNewScore);

            StartCoroutine(HackLeaderboardFix());
        }
    }
    
    /// <summary>
    /// Does nothing if already signed in. Otherwise it hooks FBReauthComplete before requesting
    /// login with the game's permissions.
    /// </summary>
    public void OnSignIn()
    {
        if (AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn())
            return;

        AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_reauthFinishedEvent += FBReauthComplete;
        // First time connect via FB
        if (!AutoCreatedSingleton<JALVANEXFacebook>.Instance.LoginWithRequestedPermissions(delegate(bool bSuccess, string token)
            {
                // On success the groups are swapped, but only while the signed-out group is still
                // visible.
                if (bSuccess)
                {
                    if (m_lbSignedOutGroup.activeInHierarchy)
                    {
                        m_lbSignedInGroup.SetActive(true);
                        m_lbSignedOutGroup.SetActive(false);
                    }
                }            
            }
        , LANBEVO_GameInfo.kFBPermissions))
        {
            // A false return from the login call shows the no-internet alert.
            AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(LANBEVO_GameInfo.ms_NoInet, string.Empty, LANBEVO_GameInfo.ms_OK);
        }
    }

    /// <summary>
    /// Logs the tap. When the IsAmazon flag is set, it shows the ad SDK's cached more-apps page or
    /// an alert if none is cached; otherwise it requests the "more_games_end" content.
    /// </summary>
    public void MoreGamesPressed()
    {
        JALVANEXAnalytics.LogEvent("EOG_MoreGames", false, false);
        if (LANBEVO_GameInfo.IsAmazon)
        {
            // Amazon SDK (chartboost)
            if (ChartboostAndroid.hasCachedMoreApps())
            {
                ChartboostAndroid.showMoreApps();
            }
            else
            {
                AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton("No new games right now", "Try again later", "OK");
            }
        }
        else
        {
            PlayHaven.PlayHavenManager.instance.ContentRequest("more_games_end");
        }
    }
}
