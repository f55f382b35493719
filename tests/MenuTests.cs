using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menus' jobs: tabs and Back, play, store, inventory, options, bindings, offers, pause,
/// the news ticker and the exit alert.</summary>
public class MenuTests : GameTest
{
	/// <summary>A text asset read by Resources.Load from a file of this test's data folder.</summary>
	TextAsset Text(string name, string text)
	{
		string original = Engine.ResourcesPath;
		Engine.ResourcesPath = Path.Combine(DataDir, "Resources");
		Directory.CreateDirectory(Engine.ResourcesPath);
		File.WriteAllText(Path.Combine(Engine.ResourcesPath, name + ".txt"), text);
		try { return (TextAsset)Resources.Load(name, typeof(TextAsset)); }
		finally { Engine.ResourcesPath = original; }
	}

	/// <summary>A tappable button under parent that sends function to target; a toggle button
	/// flips its checkbox first.</summary>
	static GameObject Button(string name, GameObject parent, GameObject target, string function, bool toggle = false)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<BoxCollider>();
		if (toggle) go.AddComponent<UICheckbox>();
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return go;
	}

	readonly List<string> m_exceptions = new List<string>();

	/// <summary>A profile past the tutorial, booted from the splash into the main menu (the HUD and
	/// the day's level that the menu loads behind it are empty here); the exceptions logged on the
	/// way are kept.</summary>
	MainMenuControl BootToMenu()
	{
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) m_exceptions.Add(text); });
		Engine.SceneLoader = scene => scene == "MainMenu" ? MainMenuScene.Build : () => { };
		LANBEVO_GameInfo.StaticInitialize();
		Run(1f);
		TutorialManager.DebugSetState(TutorialManager.eState.Complete);
		Engine.BuildScene(() =>
		{
			SplashScreen splash = new GameObject("SplashScreen").AddComponent<SplashScreen>();
			splash.m_ContinueButton = new GameObject("ContinueButton").AddComponent<UIButton>();
			splash.m_loading = new GameObject("Loading");
		});
		Run(3f);
		return MainMenuControl.Instance;
	}

	[Fact]
	public void ProfilePastTheTutorialBootsToTheMainMenu()
	{
		MainMenuControl menu = BootToMenu();
		Assert.True(menu.m_mainTitlePanel.activeInHierarchy);
		Assert.True(m_exceptions.Count == 0, string.Join("\n", m_exceptions));
	}

	static PopupManager Popups { get { return MonoSingleton<PopupManager>.Instance; } }
	static JALVANEXCurrency Currency { get { return Singleton<JALVANEXCurrency>.Instance; } }

	/// <summary>A tap on the named button of a popup.</summary>
	static void Tap(GameObject popup, string button)
	{
		UICamera.Click(popup.transform.Find(button).gameObject);
	}

	[Fact]
	public void MenuTabOpensItsPanelAndBackPopsTheStack()
	{
		MainMenuControl menu = BootToMenu();
		menu.ShopButtonPressed();
		Assert.True(menu.m_shopPanel.activeSelf);
		Assert.False(menu.m_mainTitlePanel.activeSelf);
		Assert.True(menu.m_backButton.activeSelf);
		menu.InventoryButtonPressed();
		Run(0.5f);
		Assert.True(menu.m_inventoryPanel.activeSelf);
		Assert.False(menu.m_shopPanel.activeSelf);
		Assert.Equal(1f, menu.m_inventoryPanel.GetComponent<UIPanel>().alpha);

		menu.BackHideBackButton();
		Assert.True(menu.m_shopPanel.activeSelf);
		Assert.False(menu.m_inventoryPanel.activeSelf);
		Assert.True(menu.m_backButton.activeSelf);
		menu.BackHideBackButton();
		Assert.True(menu.m_mainTitlePanel.activeSelf);
		Assert.False(menu.m_shopPanel.activeSelf);
		Assert.False(menu.m_backButton.activeSelf);
	}

	[Fact]
	public void PlaySpendsStaminaAndStartsTheDayOrOffersARefillThatStartsIt()
	{
		MainMenuControl menu = BootToMenu();
		int full = StaminaManager.GetStaminaLeft();
		int cost = AutoCreatedSingleton<PlayerStats>.Instance.GetStaminaCost(1);
		menu.PlayButtonPressed();
		Run(2f);
		Assert.Equal(full - cost, StaminaManager.GetStaminaLeft());
		Assert.False(menu.IsActive);

		// Back in the menu with no stamina left.
		menu.ShowMainMenu(true);
		AutoCreatedSingleton<StaminaManager>.Instance.UseStamina(StaminaManager.GetStaminaLeft());
		menu.PlayButtonPressed();
		Run(1f);
		Assert.True(menu.IsActive);
		Assert.True(Popups.m_getMoreStaminaPopupPanel.activeSelf);
		Assert.Equal(full, MonoSingleton<PopupViewModel>.Instance.Context.RefillStaminaAmount);

		// The refill is bought with coins and the day starts.
		Currency.AddCurrency(JALVANEXCurrency.HARD, 10);
		Tap(Popups.m_getMoreStaminaPopupPanel, "Refill");
		Assert.False(Popups.m_getMoreStaminaPopupPanel.activeSelf);
		Assert.Equal(0, Currency.GetCurrencyAmount(JALVANEXCurrency.HARD));
		Run(2f);
		Assert.Equal(full - cost, StaminaManager.GetStaminaLeft());
		Assert.False(menu.IsActive);
	}

	[Fact]
	public void ARealMoneyPurchaseAnsweredUnpaidClosesTheProcessingPanelAndSaysItFailed()
	{
		MainMenuControl menu = BootToMenu();
		JALVANEXStoreItem gold = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Tier_Gold");
		StoreButton tile = null;
		Engine.BuildScene(() =>
		{
			tile = new GameObject("GoldTile").AddComponent<StoreButton>();
			tile.transform.parent = menu.m_shopPanel.transform;
			tile.gameObject.AddComponent<BoxCollider>();
			tile.m_storeItem = gold;
			tile.m_cost = new GameObject("Cost").AddComponent<UILabel>();
		});
		menu.ShopButtonPressed();
		Run(0.5f);

		UICamera.Click(tile.gameObject);
		Assert.True(Popups.m_processingPanel.activeSelf);
		Run(0.5f);
		Assert.False(Popups.m_processingPanel.activeSelf);
		Assert.Single(JALVANEXEtcetera.Instance.m_openAlerts);
		Assert.Equal(0, gold.GetPurchased());
	}

	[Fact]
	public void StoreButtonBuysAnUpgradeWithCashOrShowsNotEnoughCoinsAndRetriesAfterATopUp()
	{
		MainMenuControl menu = BootToMenu();
		JALVANEXStoreItemUpgradable bomb = (JALVANEXStoreItemUpgradable)SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("UpgBomb");
		bomb.Unlock();
		StoreButton_Upgrade tile = null;
		Engine.BuildScene(() =>
		{
			tile = new GameObject("BombTile").AddComponent<StoreButton_Upgrade>();
			tile.transform.parent = menu.m_shopPanel.transform;
			tile.gameObject.AddComponent<BoxCollider>();
			tile.m_storeItem = bomb;
			tile.m_cost = new GameObject("Cost").AddComponent<UILabel>();
			tile.m_itemSprite = new GameObject("Icon").AddComponent<UISprite>();
			tile.m_thingsToDimOnLock = new UIWidget[0];
			tile.m_powerupMarks = new[] { new GameObject("Mark1"), new GameObject("Mark2") };
		});
		menu.ShopButtonPressed();
		Run(0.5f);
		Assert.Equal("500", tile.m_cost.text);

		Currency.AddCurrency(JALVANEXCurrency.SOFT, 600);
		UICamera.Click(tile.gameObject);
		Assert.Equal(1, bomb.PurchasedLevel());
		Assert.Equal(100, Currency.GetCurrencyAmount(JALVANEXCurrency.SOFT));
		Assert.Equal("1500", tile.m_cost.text);
		Assert.True(tile.m_powerupMarks[0].activeSelf);
		Assert.False(tile.m_powerupMarks[1].activeSelf);

		Run(0.5f);
		UICamera.Click(tile.gameObject);
		Assert.Equal(1, bomb.PurchasedLevel());
		Assert.False(Popups.m_processingPanel.activeSelf);
		Assert.True(Popups.m_notEnoughCoinsPopupPanel.activeSelf);
		Assert.Equal("Cash", Popups.m_notEnoughCurrencySprite.spriteName);

		// Getting more: the currency popup; back from it with enough Cash, the upgrade is bought.
		Tap(Popups.m_notEnoughCoinsPopupPanel, "GetMore");
		Assert.True(Popups.m_getCurrencyPopupPanel.activeSelf);
		Currency.AddCurrency(JALVANEXCurrency.SOFT, 1400);
		Run(0.5f);
		Tap(Popups.m_getCurrencyPopupPanel, "Back");
		Assert.False(Popups.m_getCurrencyPopupPanel.activeSelf);
		Assert.Equal(2, bomb.PurchasedLevel());
		Assert.Equal(0, Currency.GetCurrencyAmount(JALVANEXCurrency.SOFT));
	}

	[Fact]
	public void InventorySelectsEquipsSellsAfterAskingAndCombinesItems()
	{
		MainMenuControl menu = BootToMenu();
		Inventory inventory = AutoCreatedSingleton<PlayerStats>.Instance.m_inventory;
		InventoryItem cap = InventoryItem.GenerateSpecific("Baseball Cap", 1, "Common");
		InventoryItem shirt = InventoryItem.GenerateSpecific("T-Shirt", 2, "Common");
		InventoryItem shoes = InventoryItem.GenerateSpecific("Sneakers", 3, "Common");
		inventory.AddToInventory(cap);
		inventory.AddToInventory(shirt);
		inventory.AddToInventory(shoes);
		menu.InventoryButtonPressed();
		Run(0.5f);
		MainMenuUi ui = menu.m_menuViewModel.Context;
		InventoryControlUI screen = menu.m_invControl;
		System.Func<InventoryItem, int> indexOf = item => ui.PlayerInventoryItems.Items.ToList().FindIndex(i => i.ItemData == item);

		ui.PlayerInventoryItems.SelectItem(indexOf(cap));
		Assert.True(screen.m_selectedItemPopup.activeSelf);
		screen.EquipButtonPressed();
		Assert.Equal(Inventory.Slot.HEAD, cap.EquippedSlot);
		Assert.Same(cap, inventory.m_equippedItems[(int)Inventory.Slot.HEAD]);
		Run(0.1f);

		// Selling the equipped cap asks first.
		ui.PlayerInventoryItems.SelectItem(indexOf(cap));
		screen.SellButtonPressed();
		Assert.True(Popups.m_reallySellItemPopupPanel.activeSelf);
		Assert.Equal(3, inventory.NumItems);
		Tap(Popups.m_reallySellItemPopupPanel, "Yes");
		Assert.False(Popups.m_reallySellItemPopupPanel.activeSelf);
		Assert.Equal(2, inventory.NumItems);
		Assert.Null(inventory.m_equippedItems[(int)Inventory.Slot.HEAD]);
		Assert.Equal(cap.TotalValue, Currency.GetCurrencyAmount(JALVANEXCurrency.SOFT));
		Run(0.1f);

		// The shirt takes in the sneakers for 100 Cash.
		Currency.AddCurrency(JALVANEXCurrency.SOFT, 100 - cap.TotalValue);
		ui.PlayerInventoryItems.SelectItem(indexOf(shirt));
		screen.CombineButtonPressed();
		Assert.True(menu.m_combinePanel.activeSelf);
		ui.PlayerInventoryCombineItems.SelectItem(0);
		screen.CombineAddButtonPressed();
		screen.StartCombinePressed();
		Assert.True(menu.m_combineConfirmPanel.activeSelf);
		screen.CombineConfirmPressed();
		Run(8f);
		Assert.Equal(1, inventory.NumItems);
		Assert.Equal(-1, shoes.InventoryIndex);
		Assert.True(shirt.Experience > 0);
		Assert.Equal(0, Currency.GetCurrencyAmount(JALVANEXCurrency.SOFT));
	}

	[Fact]
	public void BindingShowsAViewModelPropertyAndFollowsItsChange()
	{
		MainMenuControl menu = BootToMenu();
		UILabel cash = null;
		Engine.BuildScene(() =>
		{
			cash = new GameObject("Cash").AddComponent<UILabel>();
			cash.transform.parent = menu.m_mainTitlePanel.transform;
			cash.gameObject.AddComponent<NguiBinding>().Path = "PlayerCoins";
		});
		Run(0.1f);
		Assert.Equal("0", cash.text);
		Currency.AddCurrency(JALVANEXCurrency.SOFT, 250);
		Assert.Equal("250", cash.text);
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

	[Fact]
	public void SpecialOfferPopupShowsTheOfferedItemAndGivesItWhenBought()
	{
		BootToMenu();
		Run(1f);
		// A new courier's first offer: the sneakers of the noob offer.
		Assert.True(Popups.IsOfferShowing());
		Assert.True(Popups.m_noobOfferPanel.activeSelf);
		InventoryItem offered = MonoSingleton<PopupViewModel>.Instance.Context.OfferedItem.ItemData;
		Assert.Equal("Sneakers", offered.Name);

		Currency.AddCurrency(JALVANEXCurrency.HARD, 5);
		Tap(Popups.m_noobOfferPanel, "Buy");
		Assert.False(Popups.IsOfferShowing());
		Assert.Contains(offered, AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.m_itemList);
		Assert.True(Popups.m_itemGainedPanel.activeSelf);
		Assert.Same(offered, MonoSingleton<PopupViewModel>.Instance.Context.GainedItem.ItemData);
		Tap(Popups.m_itemGainedPanel, "OK");
		Assert.False(Popups.m_itemGainedPanel.activeSelf);
	}

	[Fact]
	public void ExitAlertAnswerQuitsOrStays()
	{
		MainMenuControl menu = BootToMenu();
		JALVANEXEtcetera alerts = AutoCreatedSingleton<JALVANEXEtcetera>.Instance;
		// Back on the title asks.
		menu.BackHideBackButton();
		Assert.Equal("Really Exit?", alerts.m_openAlerts[0].title);
		alerts.SimulateButtonClick(1);
		Run(0.5f);
		Assert.False(Engine.QuitRequested);

		menu.BackHideBackButton();
		alerts.SimulateButtonClick(0);
		Run(0.5f);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void OptionsButtonsToggleMusicAndSound()
	{
		GameObject music = null, sound = null;
		Engine.BuildScene(() =>
		{
			OptionsControlUI options = new GameObject("Options").AddComponent<OptionsControlUI>();
			music = Button("Music", options.gameObject, options.gameObject, "MusicButtonToggle", true);
			sound = Button("Sound", options.gameObject, options.gameObject, "SoundButtonToggle", true);
			options.m_musicButton = music;
			options.m_soundButton = sound;
		});
		Run(0.1f);
		Assert.True(music.GetComponent<UICheckbox>().isChecked);

		UICamera.Click(music);
		Assert.False(OptionsHandler.IsMusicOn);
		Assert.False(music.GetComponent<UICheckbox>().isChecked);
		Assert.True(OptionsHandler.IsSFXOn);

		UICamera.Click(sound);
		Assert.False(OptionsHandler.IsSFXOn);
		Assert.False(sound.GetComponent<UICheckbox>().isChecked);

		UICamera.Click(music);
		Assert.True(OptionsHandler.IsMusicOn);
		Assert.True(music.GetComponent<UICheckbox>().isChecked);
		Assert.Equal(1, PlayerPrefs.GetInt("music", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("sfx", -1));
	}

	[Fact]
	public void PauseStopsTheGameClockAndTheAudio()
	{
		AudioSource music = null;
		Engine.BuildScene(() =>
		{
			GameObject go = new GameObject("Music");
			music = go.AddComponent<AudioSource>();
			music.clip = AudioClip.Create("Theme", 44100 * 60, 1, 44100, false, false);
			music.loop = true;
			go.AddComponent<AudioSourceExtras>().m_SoundType = AudioSourceExtras.eType.MUSIC;
		});
		Run(0.5f);
		Assert.True(music.isPlaying);

		PauseHandler.PauseGame();
		float paused = Time.time;
		Run(1f);
		Assert.Equal(paused, Time.time);
		Assert.False(music.isPlaying);

		PauseHandler.UnpauseGame();
		Run(0.5f);
		Assert.True(Time.time > paused);
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void NewsTickerScrollsItsMessagesInTurn()
	{
		UILabel label = null;
		TextAsset bulletins = Text("Bulletins", "First news\n\"Second news\"");
		Engine.BuildScene(() =>
		{
			Transform track = new GameObject("Ticker").transform;
			Transform left = new GameObject("Left").transform;
			left.parent = track;
			left.localPosition = new Vector3(-100f, 0f, 0f);
			Transform right = new GameObject("Right").transform;
			right.parent = track;
			right.localPosition = new Vector3(100f, 0f, 0f);
			GameObject news = new GameObject("News");
			news.transform.parent = track;
			label = news.AddComponent<UILabel>();
			BulletinLabel ticker = news.AddComponent<BulletinLabel>();
			ticker.m_bulletins = bulletins;
			ticker.m_leftmost = left;
			ticker.m_rightmost = right;
			ticker.m_scrollRate = 420f;
			ticker.m_xPerCharacter = 0f;
		});
		Run(0.1f);
		// The ticker starts when its panel is opened.
		label.gameObject.SetActive(false);
		label.gameObject.SetActive(true);
		Assert.Equal("First news", label.text);
		Run(0.5f);
		Assert.InRange(label.transform.localPosition.x, -10f, 10f);
		Run(0.6f);
		Assert.Equal("Second news", label.text);
		Run(1f);
		Assert.Equal("First news", label.text);
	}
}
