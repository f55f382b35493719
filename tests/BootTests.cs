/*
 * Each test drives the game through two helpers: Boot, which builds the splash and calls Run(3f),
 * and StartServices, which initialises the game info and calls Run(1f). Singletons are reached
 * through getters that look them up on every use. Tests that check what is kept save the profile,
 * call Restart, boot again and read the values back. Scenes a test needs are put together inline
 * with Engine.BuildScene. The ad plug-ins' Calls lists show which plug-in a request reached.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The program's start: the splash scene, the boot services, the day manager, options and
/// music, the ad set-up.</summary>
public class BootTests : GameTest
{
	/// <summary>
	/// Both getters fetch Instance on every use rather than keeping a reference, so after Restart
	/// they ask the singleton classes again instead of holding an object from before.
	/// </summary>
	static JALVANEXPlayer Player { get { return AutoCreatedSingleton<JALVANEXPlayer>.Instance; } }
	static ProgressionManager PM { get { return SingletonResource<ProgressionManager>.Instance; } }

	/// <summary>The splash scene, played until the splash goes on.</summary>
	static void Boot()
	{
		Program.BuildSplash();
		Run(3f);
	}

	/// <summary>The boot services and the sheets, as a scene's controller starts them.</summary>
	static void StartServices()
	{
		LANBEVO_GameInfo.StaticInitialize();
		Run(1f);
	}

	[Fact]
	public void FirstBootCreatesTheProfileAndTheSecondLoadsIt()
	{
		Boot();
		var data = Player.PlayerData;
		// The totals dictionary must hold as many entries as the value of NUM_TOTALS, so adding a
		// stat ahead of NUM_TOTALS changes the count this test expects.
		Assert.Equal((int)PlayerStats.TotalStat.NUM_TOTALS, data["totals"].AsDictionary().Count);
		Assert.NotNull(data["inventory"]["ITEM_LIST"].AsDictionary());
		// A new profile has the MISC2 slot marked with 1 under LOCKED_SLOTS.
		Assert.Equal(1, data["inventory"]["LOCKED_SLOTS"]["MISC2"].AsInt());
		Assert.True(AutoCreatedSingleton<StaminaManager>.Exists());
		// A new player is sent to the tutorial, which is day 0.
		Assert.True(PM.IsTutorialLevel);
		// The score 1234 is saved here and read back after Restart and a second Boot, which shows
		// that the second start loads the stored profile rather than creating a new one.
		PlayerStats.SetTotalStat(PlayerStats.TotalStat.SCORE, 1234);
		Player.SaveData();

		Restart();
		Boot();
		Assert.Equal(1234, PlayerStats.GetTotalStat(PlayerStats.TotalStat.SCORE));
	}

	/// <summary>Boots with the A/B service naming version 1.1.0 as the current one (this build is
	/// 1.0.0).</summary>
	static SplashScreen BootWithNewVersion()
	{
		SplashScreen splash = Program.BuildSplash();
		// One frame of 1/30 second lets the splash start before the A/B reply arrives, and the Run
		// that follows gives the splash time to act on that reply.
		Engine.Step(1f / 30f);
		// The current version is read from the "description" field of the "currVer.gp" entry.
		AutoCreatedSingleton<RRGABTestManager>.Instance.ReceiveABTestData(new Dictionary<string, Dictionary<string, string>>
		{
			{ "currVer.gp", new Dictionary<string, string> { { "description", "1.1.0" } } },
		});
		Run(3f);
		return splash;
	}

	[Fact]
	public void NewVersionAlertShowsOncePerVersionAndLaterGoesOn()
	{
		Boot();
		// The profile is taken past the basic tutorial and saved before the reboot that sees the
		// new version.
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialBasics);
		Player.SaveData();
		Restart();

		SplashScreen splash = BootWithNewVersion();
		JALVANEXEtcetera alerts = AutoCreatedSingleton<JALVANEXEtcetera>.Instance;
		// Exactly one alert opens, and its first button is "Later", the one SimulateButtonClick(0)
		// presses below.
		Assert.Single(alerts.m_openAlerts);
		Assert.Equal("Later", alerts.m_openAlerts[0].buttons[0]);
		// The splash waits for the answer.
		Assert.True(SplashScreen.s_isUp);
		Assert.True(splash.m_ContinueButton.gameObject.activeSelf);

		// "Later": the main menu, loaded meanwhile, hears that the splash is gone.
		GameObject menuButtons = null;
		// The menu is built while the alert is still up. menuButtons starts inactive, so seeing it
		// active afterwards shows that the control received the splash-gone notice.
		Engine.BuildScene(() =>
		{
			MainMenuControl control = new GameObject("MainMenuControl").AddComponent<MainMenuControl>();
			control.transform.parent = new GameObject("MainMenu").transform;
			menuButtons = new GameObject("MenuButtons");
			menuButtons.SetActive(false);
			control.m_thingsToEnableOnSplashGone = new GameObject[] { menuButtons };
		});
		alerts.SimulateButtonClick(0);
		Run(1f);
		Assert.False(SplashScreen.s_isUp);
		// The splash component itself has been destroyed, not only hidden.
		Assert.True(splash == null);
		Assert.True(menuButtons.activeSelf);

		// A second boot naming the same 1.1.0 version opens no alert and leaves the splash down.
		// The answer from the first run was therefore kept across Restart.
		Restart();
		BootWithNewVersion();
		Assert.Empty(AutoCreatedSingleton<JALVANEXEtcetera>.Instance.m_openAlerts);
		Assert.False(SplashScreen.s_isUp);
	}

	[Fact]
	public void MusicAndSoundOptionsPersistAndMuteTheMusicPlayer()
	{
		// A one-minute mono clip at 44100 Hz, long enough to still be playing after 0.1 seconds of
		// Run.
		AudioClip[] clips = { AudioClip.Create("Menu", 44100 * 60, 1, 44100, false, false) };
		MusicPlayer music = SingletonResource<MusicPlayer>.Instance;
		music.PlayClips(clips, false);
		Run(0.1f);
		Assert.True(music.audio.isPlaying);

		// There is no Run between the option change and the check, so setting IsMusicOn to false
		// must stop the playing clip at once.
		OptionsHandler.IsMusicOn = false;
		OptionsHandler.IsSFXOn = false;
		Assert.False(music.audio.isPlaying);

		// After Restart both options are still off: PlayClips leaves the music silent, and
		// UISounds.PlaySound returns null.
		Restart();
		music = SingletonResource<MusicPlayer>.Instance;
		music.PlayClips(clips, false);
		Run(0.1f);
		Assert.False(music.audio.isPlaying);
		Assert.Null(SingletonResource<UISounds>.Instance.PlaySound(clips[0], false, 1f));
	}

	[Fact]
	public void DayStatsAddUpAndGoIntoTheProfileAtTheDayEnd()
	{
		StartServices();
		// Reset takes the current level from m_startingArea, giving 4.
		PM.m_startingArea = 4;
		PM.Reset();
		Assert.Equal(4, PM.GetCurrentLevel());
		// Two additions to the same stat add up: 2 + 3 gives the 5 kills checked in the totals
		// below.
		PM.AddStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED, 2);
		PM.AddStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED, 3);
		// The static pickup counters feed the day end. EndOfAreaAddStats turns the 900 score into
		// the area's SCORE stat, and the 120 coins reach currency 0 when the run is saved.
		PickupCollector.m_staticcoins = 120;
		PickupCollector.m_staticscore = 900;
		// The currency is read before the day end, so the check below tests an increase of exactly
		// 120, whatever the profile held.
		int cash = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0);

		PM.EndOfAreaAddStats();
		Assert.Equal(900, PM.GetStatThisArea(PlayerStats.TotalStat.SCORE));
		// AddThisRunToSaveData copies the area stats into the profile totals: the 5 kills and 900
		// score, one more LEVELS, and day 4 as MAX_DAY_COMPLETED.
		PM.AddThisRunToSaveData(true);

		Assert.Equal(5, PlayerStats.GetTotalStat(PlayerStats.TotalStat.ZOMBIES_KILLED));
		Assert.Equal(900, PlayerStats.GetTotalStat(PlayerStats.TotalStat.SCORE));
		Assert.Equal(1, PlayerStats.GetTotalStat(PlayerStats.TotalStat.LEVELS));
		Assert.Equal(4, PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED));
		Assert.Equal(cash + 120, Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0));
		// The area starts over on the next day.
		Assert.Equal(0, PM.GetStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED));
		Assert.Equal(5, PM.GetCurrentLevel());
	}

	[Fact]
	public void AnAchievementUnlockedAtADayEndIsKeptUnderTheSameKeyAndPaidOnceAfterARestart()
	{
		Boot();
		// A hundred kills in one day unlock achievement "1" when the run is saved.
		PM.AddStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED, 100);
		PM.AddThisRunToSaveData(true);
		// The HARD currency is read after the unlock, so an equal amount after the second day end
		// below means the reward was not paid again.
		int coins = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.HARD);
		Player.SaveData();
		// The key of achievement "1" is the same in every process.
		Assert.Equal(1, Player.PlayerExtra["ach_49"].AsInt());

		Restart();
		Boot();
		Assert.True(JALVANEXAchievements.GetAchievements().Find(a => a.Name == "1").IsUnlocked());
		// This is a second day end after Restart, with the achievement already unlocked in the
		// saved profile. It must leave the currency and the stored ach_49 value as they were.
		PM.AddThisRunToSaveData(true);
		Player.SaveData();
		Assert.Equal(coins, Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.HARD));
		Assert.Equal(1, Player.PlayerExtra["ach_49"].AsInt());
	}

	[Fact]
	public void NextDayStartsOnlyOnceTheTransitionScreenIsGone()
	{
		StartServices();
		PM.m_startingArea = 2;
		PM.Reset();
		Run(1f);
		bool finished = false;
		// The transition handler makes the manager wait by setting m_waitForTransitionScreen.
		// Until the test clears it, the level stays 2 and the finished event is not raised.
		ProgressionManager.s_onTransitionLevelEvent += () => PM.m_waitForTransitionScreen = true;
		ProgressionManager.s_onFinishedTransitionEvent += () => finished = true;

		PM.LevelTransition();
		PM.m_startingArea = 3;
		Run(1f);
		Assert.Equal(2, PM.GetCurrentLevel());
		Assert.False(finished);

		// Clearing the flag lets the waiting transition finish within the next second of Run: the
		// level becomes 3 and the finished event fires.
		PM.m_waitForTransitionScreen = false;
		Run(1f);
		Assert.Equal(3, PM.GetCurrentLevel());
		Assert.True(finished);
	}

	[Fact]
	public void ADayLoadedByTheResetStartsItselfWithItsGoalItems()
	{
		StartServices();
		// With Program.SceneFor as the scene loader, a scene load asked for by Reset builds a real
		// day scene. The HUD scene is built before it.
		Engine.SceneLoader = Program.SceneFor;
		Engine.BuildScene(HudScene.Build);
		PM.m_startingArea = 2;
		PM.Reset();
		// Two seconds of Run let the loaded day start itself: LevelSetup reports it live and at
		// least one LevelGoalItem exists, without the test starting anything.
		Run(2f);
		Assert.True(LevelSetup.Instance.IsLevelLive);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(LevelGoalItem)));
	}

	[Fact]
	public void AdSetUpRegistersUnitsPerLocationAndNoneShowsWhileAnOfferIsUp()
	{
		StartServices();
		JALVANEXAdManager ads = AutoCreatedSingleton<JALVANEXAdManager>.Instance;
		// Offerwall requests reach the SuperSonic plug-in, whose Calls list then holds only
		// showOfferWall, while Banner requests reach AppLovin.
		ads.ShowAd("Offerwall", true);
		Assert.Equal(new[] { "showOfferWall" }, SuperSonicAndroid.Calls);
		ads.ShowAd("Banner", true);
		Assert.Contains("ShowAd", AppLovin.Calls);
		// The banner is hidden again before the offer part of the test.
		ads.ShowAd("Banner", false);

		// Day 2 of a new player: the noob offer (a store item) comes up.
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialBasics);
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialShop_GiveItem);
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialEquip);
		SpecialOfferManager offers = null;
		// The scene gives SpecialOfferManager every object it refers to: the noob item, the bonus
		// label, the offer button, and a PopupManager with an offer panel. CheckForOffer can then
		// raise the noob offer.
		Engine.BuildScene(() =>
		{
			offers = new GameObject("SpecialOffers").AddComponent<SpecialOfferManager>();
			offers.m_noobItem = new GameObject("NoobOffer").AddComponent<JALVANEXStoreItem>();
			offers.m_offerBonusAmount = new GameObject("Bonus").AddComponent<UILabel>();
			offers.m_storeItemOfferButton = new GameObject("OfferButton").AddComponent<StoreButton>();
			new GameObject("Popups").AddComponent<PopupManager>().m_storeItemOfferPanel = new GameObject("StoreItemOffer");
		});
		offers.CheckForOffer();
		Assert.True(offers.HasActiveOffer);
		// AppLovin.Calls is cleared so that only calls from the next ShowAd count. The manager
		// records the banner as showing but does not pass the request to AppLovin while the offer
		// is active.
		AppLovin.Calls.Clear();
		ads.ShowAd("Banner", true);
		Assert.True(ads.IsShowing("Banner"));
		Assert.DoesNotContain("ShowAd", AppLovin.Calls);
	}
}
