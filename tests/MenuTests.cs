using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menus' jobs, played by taps on the buttons of the start's main menu scene
/// (example/MainMenuScene.cs): tabs and Back, a day and the endless mode played, the shop's tiles,
/// the inventory, the options, the popups, the offers and the news ticker; and bindings and pause.</summary>
public class MenuTests : GameTest
{
	static PopupManager Popups { get { return MonoSingleton<PopupManager>.Instance; } }
	static JALVANEXCurrency Currency { get { return Singleton<JALVANEXCurrency>.Instance; } }
	static Inventory Inventory { get { return AutoCreatedSingleton<PlayerStats>.Instance.m_inventory; } }
	static JALVANEXEtcetera Alerts { get { return AutoCreatedSingleton<JALVANEXEtcetera>.Instance; } }
	static JALVANEXStoreItem Item(string name) { return SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem(name); }

	/// <summary>A profile at the tutorial state (past the tutorial unless told), set up further by
	/// profile once the services have started, booted from the splash into the start's main menu,
	/// with the day's level and the HUD that it loads behind it (the start's scenes).</summary>
	internal static MainMenuControl BootToMenu(TutorialManager.eState state = TutorialManager.eState.Complete, System.Action profile = null)
	{
		Engine.SceneLoader = Program.SceneFor;
		LANBEVO_GameInfo.StaticInitialize();
		Run(1f);
		while (TutorialManager.CurrentState < state)
			TutorialManager.CompleteTutorial(TutorialManager.CurrentState);
		if (profile != null)
			profile();
		Program.BuildSplash();
		Run(3f);
		return MainMenuControl.Instance;
	}

	/// <summary>The object at path under the menu's root (or under the popups' root for a path
	/// starting with "Popups/").</summary>
	internal static GameObject Find(string path)
	{
		GameObject root = path.StartsWith("Popups/") ? Popups.gameObject : MainMenuControl.Instance.transform.parent.gameObject;
		Transform t = root.transform.Find(path.StartsWith("Popups/") ? path.Substring(7) : path);
		Assert.True(t != null, "no " + path);
		return t.gameObject;
	}

	/// <summary>A tap on the button at path, then a fifth of a second of frames (past a store tile's
	/// debounce).</summary>
	internal static void Tap(string path)
	{
		UICamera.Click(Find(path));
		Run(0.2f);
	}

	/// <summary>The screens of the menu that are open.</summary>
	static string[] Open(MainMenuControl menu)
	{
		GameObject[] panels = { menu.m_mainTitlePanel, menu.m_inventoryPanel, menu.m_shopPanel, menu.m_achievementPanel, menu.m_statsPanel,
			menu.m_optionsPanel, menu.m_profilePanel, menu.m_leaderboardPanel, menu.m_daySelectPanel };
		return panels.Where(p => p.activeSelf).Select(p => p.name).ToArray();
	}

	[Fact]
	public void TabsOpenTheirScreensAndBackOrTheBackKeyGoesBackThroughThemOrAsksToExit()
	{
		List<string> exceptions = new List<string>();
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); });
		MainMenuControl menu = BootToMenu();
		Assert.Equal(new[] { "MainTitle" }, Open(menu));
		Assert.False(menu.m_backButton.activeSelf);

		// Each tap opens its screen alone, with Back; Back goes back through them to the title.
		string[] taps = { "MainTitle/DaySelect", "Tabs/Shop", "Tabs/Inventory", "Tabs/Options", "Tabs/Profile", "Profile/Achievements" };
		foreach (string tap in taps)
		{
			Tap(tap);
			Assert.Equal(new[] { tap.Substring(tap.IndexOf('/') + 1) }, Open(menu));
			Assert.True(menu.m_backButton.activeSelf);
		}
		Assert.Equal(1f, menu.m_achievementPanel.GetComponent<UIPanel>().alpha);
		Tap("BackButton");
		Tap("Profile/Stats");
		Assert.Equal(new[] { "Stats" }, Open(menu));
		Tap("BackButton");
		Tap("Profile/Leaderboard");
		Assert.Equal(new[] { "Leaderboard" }, Open(menu));
		foreach (string back in new[] { "Profile", "Options", "Inventory", "Shop", "DaySelect", "MainTitle" })
		{
			Tap("BackButton");
			Assert.Equal(new[] { back }, Open(menu));
		}
		Assert.False(menu.m_backButton.activeSelf);

		// More games asks the ad service for its page.
		Tap("MainTitle/MoreGames");
		Assert.Contains("ContentRequest more_games", PlayHaven.PlayHavenManager.Calls);

		// Back on the title, reached by its tab, asks first; No stays, Yes quits.
		Tap("Tabs/Shop");
		Tap("Tabs/Deliver");
		Tap("BackButton");
		Assert.Equal("Really Exit?", Alerts.m_openAlerts[0].title);
		Alerts.SimulateButtonClick(1);
		Run(0.5f);
		Assert.False(Engine.QuitRequested);
		Assert.Equal(new[] { "MainTitle" }, Open(menu));

		// The device's back key does what Back does, also on the title, where Back is hidden: from
		// the shop to the title, then it asks; Yes quits.
		Tap("Tabs/Shop");
		Input.PressKey(FrontEndBase.BACK_ARROW);
		Run(0.5f);
		Assert.Equal(new[] { "MainTitle" }, Open(menu));
		Assert.Empty(Alerts.m_openAlerts);
		Input.PressKey(FrontEndBase.BACK_ARROW);
		Run(0.5f);
		Assert.Equal("Really Exit?", Alerts.m_openAlerts.Single().title);
		Alerts.SimulateButtonClick(0);
		Run(0.5f);
		Assert.True(Engine.QuitRequested);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	[Fact]
	public void ADayPickedOnTheCalendarIsPlayed()
	{
		MainMenuControl menu = BootToMenu(profile: () => PlayerStats.SetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED, 4));
		MainMenuUi ui = menu.m_menuViewModel.Context;
		Tap("MainTitle/DaySelect");
		// Past day three the day select tells once that days can be played again.
		Tap("Popups/ReplayLevelsInfo/OK");
		Assert.False(Popups.m_replayLevelsInfoPopup.activeSelf);

		// Today (the fifth day) is checked; a day after it is locked, a day before it is played again.
		Assert.True(Find("DaySelect/CalendarDays/004").GetComponent<UICheckbox>().isChecked);
		Assert.Equal("Play", ui.PlayButtonText);
		Tap("DaySelect/CalendarDays/006");
		Assert.False(menu.m_playButton.activeSelf);
		Tap("DaySelect/CalendarDays/001");
		Assert.True(menu.m_playButton.activeSelf);
		Assert.Equal("Replay", ui.PlayButtonText);
		Assert.False(Find("DaySelect/CalendarDays/004").GetComponent<UICheckbox>().isChecked);

		int stamina = StaminaManager.GetStaminaLeft();
		Tap("DaySelect/PlayButton");
		Assert.Equal(stamina - AutoCreatedSingleton<PlayerStats>.Instance.GetStaminaCost(2), StaminaManager.GetStaminaLeft());
		Run(3f);
		Assert.False(menu.IsActive);
		Assert.Equal(2, SingletonResource<ProgressionManager>.Instance.GetCurrentLevel());
		Assert.True(LevelSetup.Instance.IsLevelLive);
	}

	[Fact]
	public void EndlessIsLockedUntilBoughtThenPlayedAndLeftForTheMenuWhosePlayPlaysTheSelectedDay()
	{
		MainMenuControl menu = BootToMenu();
		Tap("MainTitle/DaySelect");
		Tap("DaySelect/EndlessButton");
		Assert.True(Popups.m_endlessModePopupPanel.activeSelf);
		Assert.Equal("Or unlock it by completing day 10.", Find("Popups/EndlessMode/EndlessMode/Unlock").GetComponent<UILabel>().text);
		Tap("Popups/EndlessMode/No");
		Assert.False(Popups.m_endlessModePopupPanel.activeSelf);
		Assert.True(menu.IsActive);

		// Bought with Coins from the popup, endless starts at once for one stamina.
		int stamina = StaminaManager.GetStaminaLeft();
		Tap("DaySelect/EndlessButton");
		Currency.AddCurrency(JALVANEXCurrency.HARD, Item("EndlessMode").GetCost());
		Tap("Popups/EndlessMode/EndlessMode");
		Assert.True(Item("EndlessMode").IsFullyOwned());
		Assert.False(Popups.m_endlessModePopupPanel.activeSelf);
		Assert.False(Popups.m_processingPanel.activeSelf);
		Assert.Equal(stamina - 1, StaminaManager.GetStaminaLeft());
		Run(3f);
		Assert.False(menu.IsActive);
		Assert.True(SingletonResource<ProgressionManager>.Instance.IsEndlessMode);
		Assert.Equal("Endless", Application.loadedLevelName);
		Assert.True(LevelSetup.Instance.IsLevelLive);

		// Left from the pause, the menu comes back (and resets, reloading the level) with a row an
		// achievement; Play on the day still selected, tapped during that reload, plays that day's
		// level, not the endless one.
		InGameHUDControl hud = InGameHUDControl.Instance;
		UICamera.Click(hud.m_HUDPauseButton);
		UICamera.Click(hud.m_pauseButtons.transform.Find("MainMenu").gameObject);
		UICamera.Click(hud.m_exitConfirmPanel.transform.Find("Yes").gameObject);
		Assert.True(menu.IsActive);
		UICamera.Click(Find("Tabs/Profile"));
		Tap("Profile/Achievements");
		Assert.Equal(JALVANEXAchievements.GetAchievements().Count, Find("Achievements/List").transform.childCount);
		UICamera.Click(Find("Tabs/Deliver"));
		Tap("MainTitle/DaySelect");
		Tap("DaySelect/PlayButton");
		Run(3f);
		Assert.False(menu.IsActive);
		Assert.False(SingletonResource<ProgressionManager>.Instance.IsEndlessMode);
		Assert.Equal(AutoCreatedSingleton<PlayerStats>.Instance.GetMap(1), Application.loadedLevelName);
		Assert.True(LevelSetup.Instance.IsLevelLive);
	}

	[Fact]
	public void ShopTilesBuyAnUpgradeToItsTopACrateKeptInTheProfileAndATierUnpaidAndAskForMoreCash()
	{
		MainMenuControl menu = BootToMenu();
		UILabel cash = Find("MainTitle/Cash").GetComponent<UILabel>();
		Assert.Equal("0", cash.text);
		Tap("Tabs/Shop");

		// A locked upgrade takes no tap; an unlocked one is bought a level a tap up to its top, and
		// then goes from the shop.
		StoreButton_Upgrade bomb = Find("Shop/Tiles/UpgBomb").GetComponent<StoreButton_Upgrade>();
		JALVANEXStoreItemUpgradable bombItem = (JALVANEXStoreItemUpgradable)bomb.m_storeItem;
		Currency.AddCurrency(JALVANEXCurrency.SOFT, 11000);
		Tap("Shop/Tiles/UpgBomb");
		Assert.Equal(0, bombItem.PurchasedLevel());
		Assert.Equal(Color.grey, bomb.m_itemSprite.color);
		bombItem.Unlock();
		Assert.Equal(Color.white, bomb.m_itemSprite.color);
		Assert.False(bomb.m_lockedObject.activeSelf);
		int[] costs = { 500, 1500, 3000, 6000 };
		for (int level = 0; level < costs.Length; level++)
		{
			Assert.Equal(costs[level].ToString(), bomb.m_cost.text);
			Tap("Shop/Tiles/UpgBomb");
			Assert.Equal(level + 1, bombItem.PurchasedLevel());
			Assert.False(Popups.m_processingPanel.activeSelf);
			Assert.Equal(Enumerable.Range(0, 4).Select(i => i <= level), bomb.m_powerupMarks.Select(m => m.activeSelf));
		}
		Assert.True(bombItem.IsFullyOwned());
		Assert.False(bomb.gameObject.activeSelf);
		Assert.Equal("0", cash.text);

		// Too little Cash for a crate: the player is asked to get more, and back with enough, the
		// crate is bought, recorded and given, and the inventory shows it.
		int items = Inventory.NumItems;
		Tap("Shop/Tiles/ItemSC");
		Assert.True(Popups.m_notEnoughCoinsPopupPanel.activeSelf);
		Assert.False(Popups.m_processingPanel.activeSelf);
		Assert.Equal("Cash", Popups.m_notEnoughCurrencySprite.spriteName);
		Tap("Popups/NotEnoughCoins/GetMore");
		Assert.True(Popups.m_getCurrencyPopupPanel.activeSelf);
		Currency.AddCurrency(JALVANEXCurrency.SOFT, 1500);
		Tap("Popups/GetCurrency/Back");
		Assert.False(Popups.m_getCurrencyPopupPanel.activeSelf);
		Assert.Equal("500", cash.text);
		Assert.Equal(1, Item("ItemSC").GetPurchased());
		Assert.Equal(items + 1, Inventory.NumItems);
		Assert.True(Popups.m_itemGainedPanel.activeSelf);
		Assert.True(menu.m_inventoryPanel.activeSelf);
		Tap("Popups/ItemGained/OK");

		// A tier is bought with real money: answered unpaid, the processing panel closes and the
		// player is told.
		Tap("Tabs/Shop");
		UICamera.Click(Find("Shop/Tiles/Tier_Gold"));
		Assert.True(Popups.m_processingPanel.activeSelf);
		Run(0.5f);
		Assert.False(Popups.m_processingPanel.activeSelf);
		Assert.Equal("Purchase Incomplete.", Alerts.m_openAlerts.Last().title);
		Assert.Equal(0, Item("Tier_Gold").GetPurchased());

		// The profile keeps what was bought.
		Restart();
		BootToMenu();
		Assert.Equal(1, Item("ItemSC").GetPurchased());
		Assert.True(Item("UpgBomb").IsFullyOwned());
		Assert.Equal(500, Currency.GetCurrencyAmount(JALVANEXCurrency.SOFT));
		Assert.Equal(items + 1, Inventory.NumItems);
	}

	[Fact]
	public void InventoryRowsAreSelectedEquippedOnTheDollSoldAfterAskingAndCombined()
	{
		MainMenuControl menu = BootToMenu();
		InventoryItem cap = InventoryItem.GenerateSpecific("Baseball Cap", 1, "Common");
		InventoryItem shirt = InventoryItem.GenerateSpecific("T-Shirt", 2, "Common");
		InventoryItem shoes = InventoryItem.GenerateSpecific("Sneakers", 3, "Common");
		Inventory.AddToInventory(cap);
		Inventory.AddToInventory(shirt);
		Inventory.AddToInventory(shoes);
		Tap("Tabs/Inventory");
		Run(0.3f);
		MainMenuUi ui = menu.m_menuViewModel.Context;
		System.Func<InventoryItem, string> row = item => "Inventory/Items/" + ui.PlayerInventoryItems.Items.ToList().FindIndex(i => i.ItemData == item).ToString("D3");

		// Picked, the cap goes on the doll's head slot.
		Tap(row(cap));
		Assert.True(menu.m_invControl.m_selectedItemPopup.activeSelf);
		Tap("Inventory/EquipSlots/HEAD");
		Assert.Equal(Inventory.Slot.HEAD, cap.EquippedSlot);
		Assert.Same(cap, Inventory.m_equippedItems[(int)Inventory.Slot.HEAD]);
		Tap("Inventory/SelectedItem/Cancel");
		Assert.False(menu.m_invControl.m_selectedItemPopup.activeSelf);

		// Selling the equipped cap asks first.
		Tap(row(cap));
		Tap("Inventory/SelectedItem/Sell");
		Assert.True(Popups.m_reallySellItemPopupPanel.activeSelf);
		Assert.Equal(3, Inventory.NumItems);
		Tap("Popups/ReallySellItem/Yes");
		Assert.False(Popups.m_reallySellItemPopupPanel.activeSelf);
		Assert.Equal(2, Inventory.NumItems);
		Assert.Null(Inventory.m_equippedItems[(int)Inventory.Slot.HEAD]);
		Assert.Equal(cap.TotalValue, Currency.GetCurrencyAmount(JALVANEXCurrency.SOFT));

		// The shirt takes in the sneakers for 100 Cash.
		Currency.AddCurrency(JALVANEXCurrency.SOFT, 100 - cap.TotalValue);
		Tap(row(shirt));
		Tap("Inventory/SelectedItem/Combine");
		Assert.True(menu.m_combinePanel.activeSelf);
		Assert.False(Find("Combine/CombineStart").GetComponent<UIButton>().isEnabled);
		Tap("Combine/CombineItems/000");
		Tap("Combine/CombineAdd");
		Tap("Combine/CombineStart");
		Assert.True(menu.m_combineConfirmPanel.activeSelf);
		Tap("CombineConfirm/Yes");
		Run(8f);
		Assert.Equal(1, Inventory.NumItems);
		Assert.Equal(-1, shoes.InventoryIndex);
		Assert.True(shirt.Experience > 0);
		Assert.Equal(0, Currency.GetCurrencyAmount(JALVANEXCurrency.SOFT));
		Tap("CombineProcess");
		Assert.False(menu.m_combineProcessPopupPanel.activeSelf);
	}

	[Fact]
	public void OptionsTogglesAreKeptForTheNextStartAndRestoreAnswersEachTap()
	{
		BootToMenu();
		Tap("Tabs/Options");
		UICheckbox music = Find("Options/OptionsControl/Music").GetComponent<UICheckbox>();
		UICheckbox sound = Find("Options/OptionsControl/Sound").GetComponent<UICheckbox>();
		Assert.True(music.isChecked && sound.isChecked);
		Tap("Options/OptionsControl/Music");
		Assert.False(OptionsHandler.IsMusicOn);
		Assert.False(music.isChecked);
		Assert.True(OptionsHandler.IsSFXOn);
		Tap("Options/OptionsControl/Sound");
		Assert.False(OptionsHandler.IsSFXOn);
		Assert.False(sound.isChecked);

		// Facebook: a sign-in is asked for (this phone has no account).
		Tap("Options/OptionsControl/Facebook");
		Assert.Contains(FacebookCombo.Calls, c => c.StartsWith("loginWithReadPermissions"));

		// Each Restore waits for one answer and shows one alert, also when the store holds nothing.
		Tap("Options/OptionsControl/Restore");
		Tap("Options/OptionsControl/Restore");
		Assert.Equal(new[] { "Restore Failed", "Restore Failed" }, Alerts.m_openAlerts.Select(a => a.title));

		Restart();
		BootToMenu();
		Tap("Tabs/Options");
		Assert.False(OptionsHandler.IsMusicOn || OptionsHandler.IsSFXOn);
		Assert.False(Find("Options/OptionsControl/Music").GetComponent<UICheckbox>().isChecked);
		Assert.False(Find("Options/OptionsControl/Sound").GetComponent<UICheckbox>().isChecked);
		Tap("Options/OptionsControl/Music");
		Assert.True(OptionsHandler.IsMusicOn);
		Assert.True(Find("Options/OptionsControl/Music").GetComponent<UICheckbox>().isChecked);
	}

	[Fact]
	public void TheLeaderboardsSignInAnswersNotSignedInOfflineAndTheBoardStaysUp()
	{
		MainMenuControl menu = BootToMenu();
		Tap("Tabs/Profile");
		Tap("Profile/Leaderboard");
		Tap("Leaderboard/SignIn");
		JALVANEXFacebook fb = AutoCreatedSingleton<JALVANEXFacebook>.Instance;
		Assert.Contains(FacebookCombo.Calls, c => c.StartsWith("loginWithReadPermissions"));
		Assert.False(fb.IsLoggedIn());
		Assert.Null(fb.m_reauthFinishedEvent);
		Assert.Equal(new[] { "Leaderboard" }, Open(menu));
		Assert.Empty(Alerts.m_openAlerts);
	}

	[Fact]
	public void ARestoredPaidTierComesBackOnceAndTurnsTheAdsOff()
	{
		BootToMenu(profile: () => BillingService.SimulateOwned("tier_bronze"));
		Tap("Tabs/Options");
		Tap("Options/OptionsControl/Restore");
		Assert.Equal(1, Item("Tier_Bronze").GetPurchased());
		Assert.True(AutoCreatedSingleton<JALVANEXAdManager>.Instance.AreAdsDisabled);
		Assert.Equal(new[] { "Done restoring" }, Alerts.m_openAlerts.Select(a => a.title));
	}

	[Fact]
	public void PopupsButtonsLeadToTheShopAndToMoreCashAndAddSlotsToAFullInventory()
	{
		MainMenuControl menu = BootToMenu();
		// Get more items: its Shop button opens the shop.
		Tap("MainTitle/GetMoreItems");
		Assert.True(Popups.m_getMoreItemsPopupPanel.activeSelf);
		Tap("Popups/GetMoreItems/Shop");
		Assert.False(Popups.m_getMoreItemsPopupPanel.activeSelf);
		Assert.True(menu.m_shopPanel.activeSelf);

		// Short of Cash, getting more: free gold opens the offer wall; multipliers scroll the shop
		// to its upgrades.
		Tap("Shop/Tiles/ItemSC");
		Tap("Popups/NotEnoughCoins/GetMore");
		Tap("Popups/GetCurrency/FreeGold");
		Assert.Contains("showOfferWall", SuperSonicAndroid.Calls);
		List<string> exceptions = new List<string>();
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); });
		Tap("Popups/GetCurrency/Multipliers");
		Run(0.5f);
		Assert.False(Popups.m_getCurrencyPopupPanel.activeSelf);
		Assert.True(menu.m_shopPanel.activeSelf);
		Assert.Empty(exceptions);

		// A full inventory keeps Play from starting: No stays, Sell opens the inventory, Add slots
		// offers more slots for Coins.
		while (!Inventory.AboveMaxSize)
			Inventory.AddToInventory(InventoryItem.GenerateSpecific("T-Shirt", Inventory.NumItems, "Common"));
		Tap("Tabs/Deliver");
		Tap("MainTitle/DaySelect");
		Tap("DaySelect/PlayButton");
		Assert.True(Popups.m_invSlotsFullPopupPanel.activeSelf);
		Tap("Popups/InvSlotsFull/No");
		Assert.False(Popups.m_invSlotsFullPopupPanel.activeSelf);
		Tap("DaySelect/PlayButton");
		Tap("Popups/InvSlotsFull/Sell");
		Assert.False(Popups.m_invSlotsFullPopupPanel.activeSelf);
		Assert.True(menu.m_inventoryPanel.activeSelf);
		Tap("BackButton");
		Tap("DaySelect/PlayButton");
		Tap("Popups/InvSlotsFull/AddSlots");
		Assert.False(Popups.m_invSlotsFullPopupPanel.activeSelf);
		Assert.True(Popups.m_addMoreSlotsPopupPanel.activeSelf);
		int slots = Inventory.MaxItems;
		Currency.AddCurrency(JALVANEXCurrency.HARD, Item("InvSlots").GetCost());
		Tap("Popups/AddMoreSlots/InvSlots");
		Assert.Equal(slots + 5, Inventory.MaxItems);
		Assert.False(Popups.m_addMoreSlotsPopupPanel.activeSelf);
		Assert.False(Popups.m_processingPanel.activeSelf);
	}

	[Fact]
	public void PlayWithNoStaminaOffersARefillAndOnceItIsBoughtPlaysTheDayChosen()
	{
		// Day 1 is loaded behind the menu; day 2 is chosen.
		MainMenuControl menu = BootToMenu(profile: () => PlayerStats.SetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED, 1));
		Assert.Equal(1, SingletonResource<ProgressionManager>.Instance.GetCurrentLevel());
		Tap("MainTitle/DaySelect");
		Tap("DaySelect/CalendarDays/001");

		// With no stamina left Play offers a refill: No keeps the menu; bought with Coins, the day
		// chosen starts.
		int full = StaminaManager.GetStaminaLeft();
		AutoCreatedSingleton<StaminaManager>.Instance.UseStamina(full);
		Tap("DaySelect/PlayButton");
		Assert.True(Popups.m_getMoreStaminaPopupPanel.activeSelf);
		Tap("Popups/GetMoreStamina/No");
		Assert.False(Popups.m_getMoreStaminaPopupPanel.activeSelf);
		Tap("DaySelect/PlayButton");
		Currency.AddCurrency(JALVANEXCurrency.HARD, Item("Stamina").GetCost());
		Tap("Popups/GetMoreStamina/Refill");
		Assert.False(Popups.m_getMoreStaminaPopupPanel.activeSelf);
		Assert.Equal(0, Currency.GetCurrencyAmount(JALVANEXCurrency.HARD));
		Assert.Equal(full - AutoCreatedSingleton<PlayerStats>.Instance.GetStaminaCost(2), StaminaManager.GetStaminaLeft());
		Run(3f);
		Assert.False(menu.IsActive);
		Assert.Equal(2, SingletonResource<ProgressionManager>.Instance.GetCurrentLevel());
	}

	[Fact]
	public void SpecialOfferClosedComesBackFromItsButtonAndGivesItsItemWhenBought()
	{
		BootToMenu();
		Run(1f);
		// A new courier's first offer: the sneakers of the noob offer.
		Assert.True(Popups.m_noobOfferPanel.activeSelf);
		InventoryItem offered = MonoSingleton<PopupViewModel>.Instance.Context.OfferedItem.ItemData;
		Assert.Equal("Sneakers", offered.Name);
		GameObject offerButton = Find("MainTitle/SpecialOffer");
		Assert.False(offerButton.collider.enabled);

		// Closed, it waits behind the title's offer button.
		Tap("Popups/NoobOffer/Close");
		Assert.False(Popups.IsOfferShowing());
		Assert.True(offerButton.collider.enabled);
		Tap("MainTitle/SpecialOffer");
		Assert.True(Popups.m_noobOfferPanel.activeSelf);
		Assert.False(offerButton.collider.enabled);

		Currency.AddCurrency(JALVANEXCurrency.HARD, 5);
		Tap("Popups/NoobOffer/Buy");
		Assert.False(Popups.IsOfferShowing());
		Assert.False(Popups.m_processingPanel.activeSelf);
		Assert.Contains(offered, Inventory.m_itemList);
		Assert.True(Popups.m_itemGainedPanel.activeSelf);
		Assert.Same(offered, MonoSingleton<PopupViewModel>.Instance.Context.GainedItem.ItemData);
		Tap("Popups/ItemGained/OK");
		Assert.False(Popups.m_itemGainedPanel.activeSelf);
		Assert.False(offerButton.collider.enabled);
	}

	[Fact]
	public void AStoreItemOfferBoughtPaysItsBonusCoins()
	{
		// A player who has seen the noob offer is offered a tier, by the A/B data's chance.
		BootToMenu(profile: () =>
		{
			TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.NoobOffer, true);
			AutoCreatedSingleton<RRGABTestManager>.Instance.ReceiveABTestData(new Dictionary<string, Dictionary<string, string>> {
				{ "SpecialOffers", new Dictionary<string, string> { { "SIChance", "1" }, { "SIOptions", "Tier_Silver" } } } });
		});
		Run(1f);
		Assert.True(Popups.m_storeItemOfferPanel.activeSelf);
		Assert.Equal("5", Find("Popups/StoreItemOffer/Bonus").GetComponent<UILabel>().text);
		int stamina = StaminaManager.GetTotalStamina();

		// Paid, the tier applies at once.
		BillingService.SimulateNextPurchasePaid();
		Tap("Popups/StoreItemOffer/Buy");
		Run(0.5f);
		Assert.True(Item("Tier_Silver").IsFullyOwned());
		Assert.Equal(3f, PlayerTier.CoinsMultiplier);
		Assert.Equal(stamina + 10, StaminaManager.GetTotalStamina());
		Assert.Equal(5, Currency.GetCurrencyAmount(JALVANEXCurrency.HARD));
		Assert.False(Popups.IsOfferShowing());
		Assert.False(MonoSingleton<SpecialOfferManager>.Instance.HasActiveOffer);
	}

	[Fact]
	public void NewsTickerScrollsItsMessagesInTurnFromTheFirstTitle()
	{
		BootToMenu();
		UILabel news = Find("MainTitle/News/Text").GetComponent<UILabel>();
		Assert.Equal("Deliver the goods and bring the survivors home.", news.text);
		Run(2f);
		Assert.Equal("Supply crates hold new gear for the road.", news.text);
	}

	[Fact]
	public void AMultiBindingOnABoolTintsItsWidgetAndFollowsTheChange()
	{
		UIAreaStartButton day = new UIAreaStartButton();
		UISprite icon = null;
		Engine.BuildScene(() =>
		{
			GameObject root = new GameObject("DayButton");
			root.AddComponent<NguiRootContext>().SetContext(day);
			icon = new GameObject("Lock").AddComponent<UISprite>();
			icon.transform.parent = root.transform;
			JALVANEX_NGUIMultiColorBinding tint = icon.gameObject.AddComponent<JALVANEX_NGUIMultiColorBinding>();
			tint.CheckType = JALVANEX_NGUIMultiBinding.CHECK_TYPE.BOOLEAN;
			tint.Paths.Add("ButtonLocked");
			tint.m_Color1 = Color.red;
			tint.m_Color2 = Color.green;
		});
		Run(0.1f);
		Assert.Equal(Color.green, icon.color);
		day.ButtonLocked = true;
		Assert.Equal(Color.red, icon.color);
	}
}
