using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The HUD scene over a day of the start's day scene, played by touches and taps on its buttons: the
/// in-run HUD and its steering, pause and building search, the upsells, the day's results and the
/// end of the run.
/// </summary>
public class HudTests : GameTest
{
	static ProgressionManager PM { get { return SingletonResource<ProgressionManager>.Instance; } }
	static HUDUi Hud { get { return HUDViewModel.Instance.Context; } }

	LevelSetup Level;
	HumanVIPPlayer Player;

	/// <summary>
	/// The boot, the inventory and the HUD scene as the main menu loads them, then the given day with
	/// the test's own objects, played until the player has come in and has control.
	/// </summary>
	void StartDay(int day, Action extra = null)
	{
		LoadDay(day, extra);
		Level = LevelSetup.Instance;
		Player = Level.GetPlayer();
		for (int i = 0; i < 300 && !Level.HasControl; i++)
			Engine.Step(1f / 30f);
		Assert.True(Level.HasControl);
	}

	/// <summary>The menu's Play plays the selected day, until the player has control.</summary>
	void PlayTheMenusDay()
	{
		MenuTests.Tap("MainTitle/DaySelect");
		MenuTests.Tap("DaySelect/PlayButton");
		Run(3f);
		Level = LevelSetup.Instance;
		Player = Level.GetPlayer();
		RunUntil(() => Level.HasControl, 10f);
	}

	/// <summary>The player dies once the shield he came in with is gone; plays until the HUD has
	/// taken the death.</summary>
	void Die()
	{
		Run(2.5f);
		Player.TakeDamage(10000f, null);
		InGameHUDControl hud = InGameHUDControl.Instance;
		for (int i = 0; i < 300 && hud.m_mainHUDPanel.activeSelf; i++)
			Engine.Step(1f / 30f);
		Assert.False(hud.m_mainHUDPanel.activeSelf);
	}

	/// <summary>A tap on the named button of a panel.</summary>
	static void Tap(GameObject panel, string button)
	{
		UICamera.Click(panel.transform.Find(button).gameObject);
	}

	/// <summary>The player is past the tutorial.</summary>
	static void PastTheTutorial()
	{
		JALVANEXPlayer.Instance.PlayerExtra["tutNew"].SetValue((int)TutorialManager.eState.Complete);
	}

	/// <summary>A finger on the screen for a frame.</summary>
	static void Touch(TouchPhase phase, Vector2 position, Vector2 delta)
	{
		Input.SetTouches(new Touch { phase = phase, position = position, deltaPosition = delta });
		Engine.Step(1f / 30f);
	}

	[Fact]
	public void ADragFromTheThumbAreaSteersThePlayerOverACreepUnderTheFinger()
	{
		StartDay(1);
		// A general in the corner of the map at the world's origin, where the UI camera is: his
		// recruit area lies under the finger.
		LANBEVOZombieManager zm = LANBEVOZombieManager.Instance;
		zm.m_emitter.transform.position = new Vector3(2f, 0f, 2f);
		zm.m_emitter.EmitCreep(zm.m_creepPrefabs[2].prefab);
		Engine.Step(1f / 30f);
		// The player runs south, to the right of the screen (on day 1 the sky camera has east at its
		// top). A finger goes down on the thumb area, low on the left of the screen, and drags up.
		Vector2 thumb = InGameHUDControl.Instance.m_uiCamera.camera.WorldToScreenPoint(HUDViewModel.Instance.m_thumbAreaLoc.position);
		Vector3 start = Player.transform.position;
		Touch(TouchPhase.Began, thumb, Vector2.zero);
		for (int i = 1; i <= 30; i++)
			Touch(TouchPhase.Moved, thumb + new Vector2(0f, 2f * i), new Vector2(0f, 2f));
		Touch(TouchPhase.Ended, thumb + new Vector2(0f, 60f), Vector2.zero);
		Assert.True(Player.transform.position.x > start.x + 3f);
	}

	[Fact]
	public void TheHUDShowsTheRunsTimerScoreCoinsAndHealthAsTheyChange()
	{
		StartDay(1);
		Assert.True(Hud.HaveShield);
		// A hit on the shield he came in with shows on the shield.
		Player.TakeDamage(4f, null);
		Level.m_rageStart = Level.m_elapsedTime + 20.2f - PlayerStats.Instance.GetStatBonus(AffectedStat.Stat.TIME);
		Run(0.5f);
		Assert.Equal(0.6f, Hud.CurrentShieldPercent, 3);
		Assert.Equal("0:20", Hud.TimeRemaining);
		Assert.Equal(Color.yellow, Hud.TimeColor);

		// The shield is gone after 3 s; then a hit shows on the health.
		Run(2.5f);
		Assert.False(Hud.HaveShield);
		float health, total;
		Player.GetHealthParams(out health, out total);
		Player.TakeDamage(10f, null);
		Run(0.1f);
		Assert.Equal((int)total, Hud.TotalHealth);
		// The day's zombies may have bitten him too since.
		Assert.InRange(Hud.CurrentHealthPercent, Player.m_currHealth / total, (health - 10f) / total);

		// Meanwhile the player has delivered the goal items, which pays and scores.
		Run(7.5f);
		Assert.Equal("0:10", Hud.TimeRemaining);
		Assert.Equal(Color.red, Hud.TimeColor);
		Assert.Equal(3 * LANBEVO_GameInfo.SC_per_DeliveredGoalItem, Hud.CoinsGained);
		Assert.Equal(PickupCollector.m_staticscore, Hud.Score);
		Assert.True(Hud.Score >= PickupCollector.SCORE_DELIVERY_BONUS_PER_TOPPING);
	}

	[Fact]
	public void DeathOffersTheRespawnUpsellWhosePurchaseAnswersUnpaidAndWhoseNoEndsTheRunWithTheDeathUpsell()
	{
		// The upsell is offered from day 3 on; the day is the fourth failed in a row. It is played from
		// the main menu, whose popups stay up over the day.
		MenuTests.BootToMenu(profile: () => PlayerStats.SetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED, 2));
		EndOfGameController.s_deathCounter = EndOfGameController.s_deathCounterMax - 1;
		PlayTheMenusDay();
		PopupManager popups = MonoSingleton<PopupManager>.Instance;
		Die();
		InGameHUDControl hud = InGameHUDControl.Instance;
		Assert.True(hud.m_respawnUpsellPanel.activeSelf);
		Assert.Equal(3, Hud.RespawnCost);

		// No coins: the player is sent to get some; the coin pack he buys is not paid.
		Tap(hud.m_respawnUpsellPanel, "Yes");
		Assert.True(popups.m_notEnoughCoinsPopupPanel.activeSelf);
		MenuTests.Tap("Popups/NotEnoughCoins/GetMore");
		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.PurchaseProduct("coins_100");
		Run(0.1f);
		Assert.Contains("Purchase coins_100", BillingService.Calls);
		MenuTests.Tap("Popups/GetCurrency/Back");
		// The retry fails too, and says nothing more.
		Run(1f);
		Assert.False(popups.m_notEnoughCoinsPopupPanel.activeSelf);
		Assert.True(Level.AreaEnded);
		Assert.True(hud.m_respawnUpsellPanel.activeSelf);

		Tap(hud.m_respawnUpsellPanel, "No");
		Run(1.1f);
		Assert.True(hud.m_endOfGamePanel.activeSelf);
		Run(1f);
		Assert.False(hud.m_respawnUpsellPanel.activeSelf);
		Run(3f);
		Assert.Equal(1, PlayerStats.GetTotalStat(PlayerStats.TotalStat.DEATHS));
		Assert.Equal(3, Hud.RestartAreaNum);
		Assert.True(hud.m_endOfGamePanel.GetComponent<EndOfGameController>().m_buttonRestart.activeSelf);

		// The fourth failure offers the death upsell too; its No puts it away.
		Assert.True(hud.m_deathUpsellPanel.activeInHierarchy);
		Tap(hud.m_deathUpsellPanel, "No");
		Run(2.1f);
		Assert.False(hud.m_deathUpsellPanel.activeSelf);
	}

	[Fact]
	public void ThePausesAndTheRunsEndsSpecialOfferButtonsBringBackTheOfferTheMenuRolled()
	{
		MenuTests.BootToMenu();
		Run(1f);
		MenuTests.Tap("Popups/NoobOffer/Close");
		PlayTheMenusDay();
		InGameHUDControl hud = InGameHUDControl.Instance;
		GameObject offer = MonoSingleton<PopupManager>.Instance.m_noobOfferPanel;
		UICamera.Click(hud.m_HUDPauseButton);
		Tap(hud.m_pauseButtons, "SpecialOffer");
		Assert.True(offer.activeSelf);
		MenuTests.Tap("Popups/NoobOffer/Close");
		Tap(hud.m_pauseButtons, "Resume");

		Die();
		GameObject buttons = hud.m_endOfGamePanel.GetComponent<EndOfGameController>().m_buttonGroup;
		RunUntil(() => buttons.activeInHierarchy, 10f);
		Assert.False(offer.activeSelf);
		Tap(buttons, "SpecialOffer");
		Assert.True(offer.activeSelf);
	}

	/// <summary>
	/// Day 1, with a civilian on the way in if one is given, who follows the player on to the delivery
	/// and back out through the exit; plays until the area has ended. Gives the cash the day counted.
	/// </summary>
	int LeaveDayOne(Action<HumanVIP> civilian)
	{
		HumanVIP civ = null;
		StartDay(1, civilian == null ? null : (Action)(() => civ = DayScene.Civilian(DayScene.At(new GameObject("Civilian"), 30, 54))));
		if (civilian != null)
			civilian(civ);
		Run(5.5f);
		Level.ChooseExit();
		// Left steers north, back to the exit.
		Input.SetKey(KeyCode.LeftArrow, true);
		for (int i = 0; i < 300 && !Level.AreaEnded; i++)
			Engine.Step(1f / 30f);
		Input.SetKey(KeyCode.LeftArrow, false);
		return PickupCollector.m_staticcoins;
	}

	/// <summary>Day 1 with a civilian saved (see LeaveDayOne); plays the day's results until the
	/// collect button is up. Gives the cash the day counted.</summary>
	int SaveACivilianAndLeave(Action<HumanVIP> civilian)
	{
		int dayCash = LeaveDayOne(civilian);
		RunUntil(() => InGameHUDControl.Instance.m_areaTransitionController.m_collectButton.activeInHierarchy, 30f);
		Run(1.5f);
		Assert.Equal(1, PlayerStats.GetTotalStat(PlayerStats.TotalStat.CIVILIANS_SAVED));
		return dayCash;
	}

	[Fact]
	public void TheDaysResultsCountUpItsCashAndASavedFriendShowsAndBringsACashBonus()
	{
		int dayCash = SaveACivilianAndLeave(civ => { civ.m_fbID = "f1"; civ.m_fbName = "Ann"; });
		AreaTransitionController results = InGameHUDControl.Instance.m_areaTransitionController;
		// No premium coin yet: the first can come 12 hours after the first saved civilian (its clock
		// starts 24 - 12 hours back). The cash for the civilian has the 15% friend bonus.
		DateTime clock = DateTime.Parse(JALVANEXPlayer.Instance.PlayerExtra["lastCoinTime"].AsString(), CultureInfo.InvariantCulture);
		Assert.Equal(12.0, (DateTime.UtcNow - clock).TotalHours, 1);
		Assert.Equal("Cash", Hud.survivorGivenCurrency);
		Assert.Equal(115, Hud.survivorGivenAmount);
		Assert.True(dayCash > 0);
		Assert.Equal(dayCash + 115, Hud.CoinsGained);
		Assert.True(results.m_FBFriendFaces[0].gameObject.activeSelf);
		Assert.Equal("Ann", results.m_FBFriendFaces[0].m_nameLabel.text);
		Assert.False(results.m_FBFriendFaces[1].gameObject.activeSelf);

		int coins = Hud.PlayerCoins;
		UICamera.Click(results.m_collectButton);
		Run(2f);
		Assert.Equal(coins + dayCash + 115, Hud.PlayerCoins);
		Assert.False(results.m_currencyGainedLabel.activeSelf);
		Assert.True(results.m_dayEndButtons[0].activeSelf);
	}

	[Fact]
	public void ASavedCivilianCanBringAnItem()
	{
		int items = 0;
		SaveACivilianAndLeave(civ =>
		{
			// Every saved civilian rolls for an item (the day's sheet row set its chance).
			AreaTransitionController.m_itemChance = 1f;
			items = PlayerStats.Instance.m_inventory.NumItems;
		});
		Assert.Equal(items + 1, PlayerStats.Instance.m_inventory.NumItems);
		Assert.NotNull(Hud.GainedItem.ItemData);
		Assert.True(InGameHUDControl.Instance.m_areaTransitionController.m_itemGained.activeSelf);
		Assert.Equal(1, PlayerStats.GetTotalStat(PlayerStats.TotalStat.ITEMS_FROM_CIVILIANS));
	}

	[Fact]
	public void ASavedCivilianBringsAPremiumCoinOnceItsCooldownIsOver()
	{
		int dayCash = SaveACivilianAndLeave(civ =>
		{
			LANBEVO_GameInfo.HC_per_civ_randChance = 1f;
			JALVANEXPlayer.Instance.PlayerExtra["lastCoinTime"].SetValue(
				Convert.ToString(DateTime.UtcNow.AddHours(-LANBEVO_GameInfo.HC_per_Saved_Cooldown - 1), CultureInfo.InvariantCulture));
		});
		Assert.Equal("Coins", Hud.survivorGivenCurrency);
		Assert.Equal(LANBEVO_GameInfo.HC_per_Saved_Amount, Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.HARD));
		// The coin is not counted with the cash.
		Assert.Equal(dayCash, Hud.CoinsGained);
		DateTime clock = DateTime.Parse(JALVANEXPlayer.Instance.PlayerExtra["lastCoinTime"].AsString(), CultureInfo.InvariantCulture);
		Assert.InRange((DateTime.UtcNow - clock).TotalMinutes, 0, 1);
	}

	[Fact]
	public void TheEndOfTheRunShowsItsStatsAddsTheMissionXPAndLevelsThePlayerUp()
	{
		StartDay(1);
		// A player past the tutorial, 50 XP short of level 2, whose mission is done.
		PastTheTutorial();
		PlayerStats.SetTotalStat(PlayerStats.TotalStat.PLAYER_CURRENT_XP, 450);
		LANBEVO_AchievementsAndMissions.MissionDef mission = PlayerStats.Instance.m_currentMissions[0];
		PlayerStats.SetTotalStat(mission.Stat, mission.AdjustedTarget);
		Die();
		EndOfGameController end = InGameHUDControl.Instance.m_endOfGamePanel.GetComponent<EndOfGameController>();
		for (int i = 0; i < 600 && !end.m_levelupTapToContinueLabel.activeSelf; i++)
			Engine.Step(1f / 30f);
		Assert.Equal("Day 1", Hud.AreasSurvived);
		Assert.Equal(1, Hud.RestartAreaNum);
		Assert.Equal(1, PlayerStats.GetTotalStat(PlayerStats.TotalStat.DEATHS));
		Assert.Equal(450 + mission.XP_Reward, PlayerStats.GetTotalStat(PlayerStats.TotalStat.PLAYER_CURRENT_XP));
		Assert.Equal(2, PlayerStats.Instance.GetPlayerLevel());
		Assert.Equal(2, Hud.PlayerLevel);
		Assert.NotEqual(0, Hud.UILevelUpRewards.Count);

		// A tap closes the level-up and asks for a review.
		UICamera.Click(end.m_frontClickCollider);
		Run(1f);
		Assert.False(end.m_levelUpPopupPanel.activeSelf);
		Assert.Equal(1, AskForReview.AskCount);
		Run(3f);
		Assert.True(end.m_buttonGroup.activeSelf);
	}

	[Fact]
	public void AfterTheLastMissionOfHisLevelThePlayerHasNoneShownAndRestartsTheDay()
	{
		StartDay(1);
		PastTheTutorial();
		Engine.SceneLoader = Program.SceneFor;
		// Level 1 has three missions: the other two were done before, the one in the slot is done now.
		LANBEVO_AchievementsAndMissions.MissionDef mission = PlayerStats.Instance.m_currentMissions[0];
		foreach (int id in new[] { 1, 2, 3 })
			if (id != mission.Id)
				JALVANEXPlayer.Instance.PlayerData["missions"][id.ToString()].SetValue(1);
		PlayerStats.SetTotalStat(mission.Stat, mission.AdjustedTarget);
		Die();
		Run(5f);
		Assert.Equal(1, PlayerStats.Instance.GetPlayerLevel());
		Assert.Null(PlayerStats.Instance.m_currentMissions[0]);

		UICamera.Click(InGameHUDControl.Instance.m_endOfGamePanel.GetComponent<EndOfGameController>().m_buttonRestart);
		Run(3f);
		Assert.True(LevelSetup.Instance.IsLevelLive);
		Assert.Equal(0, Hud.UIMissionsInGame.Count);
	}

	[Fact]
	public void AnEndlessRunSubmitsItsScoreAndListsTheNeighbouringScores()
	{
		// The board as the menu fetched it, the player signed in to the game service.
		Engine.Online = true;
		new GameObject("GameCircle").AddComponent<GameCircleManager>();
		JALVANEXLeaderboards boards = Singleton<JALVANEXLeaderboards>.Instance;
		AGSLeaderboard online = new AGSLeaderboard { id = "EndlessLB" };
		string[] above = { "ann", "cat", "dan", "eve" };
		for (int i = 0; i < above.Length; i++)
			online.scores.Add(new AGSScore { playerAlias = above[i], scoreValue = 90000 - 10000 * i, rank = i + 1 });
		online.scores.Add(new AGSScore { playerAlias = "bob", scoreValue = 1, rank = 5 });
		AGSLeaderboardsClient.SimulatedLeaderboards = new List<AGSLeaderboard> { online };
		AGSClient.SimulateSignIn("me");
		Run(0.1f);
		boards.CombineLeaderboards("EndlessLB", true);
		Run(0.1f);

		PM.IsEndlessMode = true;
		StartDay(1);
		Die();
		Run(6f);
		int score = PlayerStats.GetTotalStat(PlayerStats.TotalStat.SCORE);
		Assert.Contains("SubmitScore EndlessLB " + score, AGSClient.Calls);
		Assert.Equal(score, boards.GetMyHighscore("EndlessLB"));
		// The neighbours shown are the records just above and just below the score; and the board
		// fetched once the submit was done, the player's own row in it, marked.
		Assert.Equal("eve", Hud.EOGNextFriend.PlayerName);
		Assert.Equal("bob", Hud.EOGPrevFriend.PlayerName);
		Assert.Equal(new[] { "ann", "cat", "dan", "eve", "me", "bob" }, Hud.LeaderboardList.Items.Select(i => i.PlayerName));
		LeaderboardItem mine = Hud.LeaderboardList.Items.ElementAt(4);
		Assert.Equal(5, mine.Rank);
		Assert.Equal(score, mine.Score);
		Assert.Equal(MainMenuModel.kleaderboardMeColor, mine.IsMe);
		Assert.Equal(Color.white, Hud.LeaderboardList.Items.First().IsMe);
		Assert.True(InGameHUDControl.Instance.m_endOfGamePanel.GetComponent<EndOfGameController>().m_leaderboardGroup.activeSelf);
	}

	[Fact]
	public void RestartingTheDaySpendsItsStaminaAndBringsBackTheDefendersItRemoved()
	{
		StartDay(2);
		PastTheTutorial();
		Engine.SceneLoader = Program.SceneFor;
		// A defender killed is removed from the day.
		GameObject grenadier = GameObject.Find("Grenadier");
		grenadier.GetComponent<HumanBase>().TakeDamage(1000f, null);
		Run(0.1f);
		Assert.False(grenadier.activeSelf);
		// A friend saved in the failed run, as a civilian's rescue tells it.
		EOG_FBFriendFace.AddSavedFriend("f1", "Ann");
		Die();
		Run(5f);
		int stamina = StaminaManager.GetStaminaLeft();
		LevelSetup failed = Level;
		UICamera.Click(InGameHUDControl.Instance.m_endOfGamePanel.GetComponent<EndOfGameController>().m_buttonRestart);
		Assert.Equal(stamina - PlayerStats.Instance.GetStaminaCost(2), StaminaManager.GetStaminaLeft());

		// The day is loaded again and starts over under the HUD, with the defender back.
		Run(3f);
		Assert.True(failed == null);
		Assert.True(LevelSetup.Instance.IsLevelLive);
		Assert.Equal(2, PM.GetCurrentLevel());
		Assert.False(InGameHUDControl.Instance.m_endOfGamePanel.activeSelf);
		Assert.True(InGameHUDControl.Instance.m_mainHUDPanel.activeSelf);
		Assert.Equal(0, EOG_FBFriendFace.HowManySavedFriends());
		Assert.True(GameObject.Find("Grenadier").GetComponent<HumanBase>().m_currHealth > 0f);
	}

	[Fact]
	public void ADayLeftWithNoSurvivorIsMarkedOnTheCalendarAndItsNextDayButtonStartsDay2WithItsShieldShown()
	{
		LeaveDayOne(null);
		Engine.SceneLoader = Program.SceneFor;
		InGameHUDControl hud = InGameHUDControl.Instance;
		AreaTransitionController results = hud.m_areaTransitionController;
		EndOfGameController end = hud.m_endOfGamePanel.GetComponent<EndOfGameController>();
		// The first day beaten: the end of the run marks its X on the calendar (and shows no endless
		// reward).
		Transform day1 = end.m_calendarButtonGrid.transform.Find("0");
		RunUntil(() => day1.childCount > 0, 10f);
		Assert.True(end.gameObject.activeInHierarchy);
		Assert.False(end.m_endlessModeRewardPanel.activeInHierarchy);

		// The results show no survivor, and no friend's face.
		RunUntil(() => results.m_collectButton.activeInHierarchy, 30f);
		Assert.True(results.m_noSurvivorRescuedGroup.activeInHierarchy);
		Assert.DoesNotContain(results.m_FBFriendFaces, face => face.gameObject.activeInHierarchy);

		UICamera.Click(results.m_collectButton);
		RunUntil(() => results.m_dayEndButtons[0].activeInHierarchy, 3f);
		UICamera.Click(results.m_dayEndButtons[0]);
		RunUntil(() => LevelSetup.Exists() && LevelSetup.Instance != Level && LevelSetup.Instance.HasControl, 10f);
		Assert.Equal(2, PM.GetCurrentLevel());
		Assert.True(hud.m_mainHUDPanel.activeInHierarchy);
		Assert.True(Hud.HaveShield);
	}

	[Fact]
	public void ThePauseButtonStopsTheDayAndItsMusicUntilResumedAndItsMainMenuButtonAsksBeforeLeaving()
	{
		StartDay(1);
		PastTheTutorial();
		Engine.SceneLoader = Program.SceneFor;
		InGameHUDControl hud = InGameHUDControl.Instance;
		AudioSource music = SingletonResource<MusicPlayer>.Instance.audio;
		Assert.True(music.isPlaying);
		UICamera.Click(hud.m_HUDPauseButton);
		Assert.True(hud.m_pauseButtons.activeInHierarchy);
		Assert.False(hud.m_mainHUDPanel.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Run(1f);
		Assert.False(music.isPlaying);
		Tap(hud.m_pauseButtons, "Resume");
		Run(0.1f);
		Assert.False(hud.m_pausePanel.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(music.isPlaying);

		// Main Menu asks first: No stays, Yes leaves for the main menu.
		UICamera.Click(hud.m_HUDPauseButton);
		Tap(hud.m_pauseButtons, "MainMenu");
		Tap(hud.m_exitConfirmPanel, "No");
		Assert.False(hud.m_exitConfirmPanel.activeSelf);
		Assert.True(hud.m_pausePanel.activeSelf);
		Tap(hud.m_pauseButtons, "MainMenu");
		Tap(hud.m_exitConfirmPanel, "Yes");
		RunUntil(() => MainMenuControl.Exists() && MainMenuControl.Instance.IsActive, 5f);
		Assert.False(hud.gameObject.activeInHierarchy);
		Assert.Equal(1f, Time.timeScale);
	}
}
