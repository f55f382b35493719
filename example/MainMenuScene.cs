using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "MainMenu" scene, as the start builds it and the tests use it: the menu's controllers
/// (MainMenuControl under the root it keeps across loads, the view models and the model, the
/// inventory screen, the options screen, the popups and the special offers), the objects their code
/// looks up, and a button for each tap a player makes (a collider and the message the code
/// expects). The root is the UI root, scaled for the screen's orientation (MainMenuOrientate, with
/// the UI camera and the filler camera). Always up: the tabs (deliver, inventory, shop, profile,
/// options) and Back, which the device's back key sends too. The title: the day select's button,
/// more games, get more items, the special offer's button (shown while an offer waits unseen), the
/// Cash label and the news ticker. The day select: a checkbox a day of the selected month, Play and
/// Endless. The profile: achievements (a row each), stats and leaderboard (with its Facebook
/// sign-in). The shop: a dragged panel with a tile for each item it sells. The inventory: the grid's
/// item rows, the selected item's buttons, the paper doll's six slots and the combine screens. The
/// menu's tutorials, one object a tutorial state, each with its chain of steps: the free gift, the
/// inventory, the Coins gift and the shop. Art and music are blank; the news is
/// Resources/Bulletins.txt.
/// </summary>
public static class MainMenuScene
{
	static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	/// <summary>A tappable button that sends function to target.</summary>
	static GameObject Button(GameObject parent, string name, GameObject target, string function)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		Message(go, target, function);
		return go;
	}

	/// <summary>One more message that a tap on go sends.</summary>
	static void Message(GameObject go, GameObject target, string function)
	{
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
	}

	/// <summary>A button that the tutorials can switch off (a UIButton is enabled with its collider).</summary>
	static UIButton Tab(GameObject parent, string name, GameObject target, string function)
	{
		return Button(parent, name, target, function).AddComponent<UIButton>();
	}

	/// <summary>A checkbox button: a tap flips it, then sends function to target.</summary>
	static UICheckbox Toggle(GameObject parent, string name, GameObject target, string function)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		UICheckbox checkbox = go.AddComponent<UICheckbox>();
		Message(go, target, function);
		return checkbox;
	}

	static GameObject Panel(GameObject parent, string name)
	{
		GameObject go = Child(parent, name, false);
		go.AddComponent<UIPanel>();
		return go;
	}

	/// <summary>
	/// A list shown by an items-source binding: a copy of the template (a row that a tap selects)
	/// for each item of the collection at path.
	/// </summary>
	static GameObject Rows(GameObject grid, string path, GameObject templates, string rowName)
	{
		NguiItemsSourceBinding rows = grid.AddComponent<NguiItemsSourceBinding>();
		rows.Path = path;
		rows.Template = Child(templates, rowName);
		rows.Template.AddComponent<BoxCollider>();
		return rows.Template;
	}

	public static void Build()
	{
		GameObject root = new GameObject("MainMenu");
		root.AddComponent<NguiRootContext>();
		MainMenuViewModel viewModel = root.AddComponent<MainMenuViewModel>();
		viewModel.View = root.GetComponent<NguiRootContext>();

		MainMenuOrientate orientate = root.AddComponent<MainMenuOrientate>();
		orientate.m_mainRoot = root.AddComponent<UIRoot>();
		orientate.m_UICamera = Child(root, "Camera").AddComponent<Camera>();
		orientate.m_UICamera.orthographic = true;
		orientate.m_UICamera.gameObject.AddComponent<UICamera>();
		orientate.m_UICamera.gameObject.AddComponent<UIViewport>();
		orientate.m_FillerCameraObject = Child(root, "FillerCamera", false);
		orientate.m_FillerCameraObject.AddComponent<Camera>();
		orientate.m_anchorsToModify = new UIAnchor[0];
		GameObject templates = Child(root, "Templates", false);

		MainMenuModel model = root.AddComponent<MainMenuModel>();
		model.m_menuViewModel = viewModel;
		model.m_staminaOkColor = Color.white;
		model.m_staminaNotEnoughColor = Color.red;
		model.m_statCategoryNames = new[] { "Player", "Items", "Misc" };
		model.m_statCategoryColors = new[] { Color.white, Color.green, Color.yellow };
		model.statsPlayer = new[] { PlayerStats.TotalStat.SCORE, PlayerStats.TotalStat.MAX_DAY_COMPLETED };
		model.statsItems = new[] { PlayerStats.TotalStat.ITEMS_COLLECTED, PlayerStats.TotalStat.ITEMS_MAXED };
		model.statsMisc = new[] { PlayerStats.TotalStat.ZOMBIES_KILLED, PlayerStats.TotalStat.CIVILIANS_SAVED };

		// The title, on at load, and its news ticker, built before the menu's control, whose Start
		// shows the title: the ticker has started by then, so its first message runs on the first
		// title. The bundled messages scroll across it from right to left, one after the other.
		GameObject title = Child(root, "MainTitle");
		title.AddComponent<UIPanel>();
		GameObject news = Child(title, "News");
		BulletinLabel ticker = Child(news, "Text").AddComponent<BulletinLabel>();
		ticker.gameObject.AddComponent<UILabel>();
		ticker.m_bulletins = (TextAsset)Resources.Load("Bulletins", typeof(TextAsset));
		ticker.m_leftmost = Child(news, "Left").transform;
		ticker.m_leftmost.localPosition = new Vector3(-400f, 0f, 0f);
		ticker.m_rightmost = Child(news, "Right").transform;
		ticker.m_rightmost.localPosition = new Vector3(400f, 0f, 0f);
		ticker.m_scrollRate = 800f;
		ticker.m_xPerCharacter = 10f;

		MainMenuControl menu = Child(root, "MainMenuControl").AddComponent<MainMenuControl>();
		GameObject control = menu.gameObject;
		menu.m_menuViewModel = viewModel;
		menu.m_menuModel = model;
		menu.m_mainTitlePanel = title;
		menu.m_inventoryPanel = Panel(root, "Inventory");
		menu.m_shopPanel = Panel(root, "Shop");
		menu.m_achievementPanel = Panel(root, "Achievements");
		Rows(Child(menu.m_achievementPanel, "List"), "AchievementList", templates, "Achievement");
		menu.m_statsPanel = Panel(root, "Stats");
		menu.m_optionsPanel = Panel(root, "Options");
		menu.m_profilePanel = Panel(root, "Profile");
		menu.m_leaderboardPanel = Panel(root, "Leaderboard");
		menu.m_combinePanel = Panel(root, "Combine");
		menu.m_daySelectPanel = Panel(root, "DaySelect");
		menu.m_combineProcessPopupPanel = Panel(root, "CombineProcess");
		menu.m_combineConfirmPanel = Panel(root, "CombineConfirm");
		menu.m_backButton = Button(root, "BackButton", control, "BackHideBackButton");
		menu.m_backButton.SetActive(false);
		root.AddComponent<MenuBackKey>().m_target = control;
		menu.m_getMoreItemsButton = Child(menu.m_mainTitlePanel, "GetMoreItems");
		menu.m_shopItemsNotificationBadge = Child(menu.m_mainTitlePanel, "ShopBadge");
		menu.m_invCountGroup = Child(menu.m_mainTitlePanel, "InvCount");
		menu.m_screenDimBehindControlsPanel = Child(root, "ScreenDim", false);
		menu.m_screenDimBehindControlsPanel.AddComponent<TweenAlpha>();
		menu.m_shopTierNameColors = new[] { Color.gray, Color.white, new Color(0.8f, 0.5f, 0.2f), Color.gray, Color.yellow };
		menu.m_thingsToEnableOnSplashGone = new GameObject[0];
		menu.m_music = new[] { (AudioClip)Resources.Load("Music/MainMenu", typeof(AudioClip)) };
		menu.m_cheapestHCStoreItem = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("ItemHC") as JALVANEXStoreItemConsumable;
		menu.m_cheapestSCStoreItem = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("ItemSC") as JALVANEXStoreItemConsumable;

		// The tabs, and the buttons of the title and the profile that open the other screens.
		GameObject tabs = Child(root, "Tabs");
		Tab(tabs, "Deliver", control, "MainMenuButtonPressed");
		UIButton inventoryTab = Tab(tabs, "Inventory", control, "InventoryButtonPressed");
		UIButton shopTab = Tab(tabs, "Shop", control, "ShopButtonPressed");
		Tab(tabs, "Profile", control, "ProfileButtonPressed");
		Tab(tabs, "Options", control, "OptionsButtonPressed");
		UIButton daySelect = Tab(menu.m_mainTitlePanel, "DaySelect", control, "DaySelectButtonPressed");
		menu.m_moreGamesButton = Button(menu.m_mainTitlePanel, "MoreGames", control, "MoreGamesPressed");
		Button(menu.m_profilePanel, "Achievements", control, "AchievementButtonPressed");
		Button(menu.m_profilePanel, "Stats", control, "StatsButtonPressed");
		Button(menu.m_profilePanel, "Leaderboard", control, "LeaderboardButtonPressed");
		Button(menu.m_leaderboardPanel, "SignIn", control, "OnFBLBSignin");
		UILabel cash = Child(menu.m_mainTitlePanel, "Cash").AddComponent<UILabel>();
		cash.gameObject.AddComponent<NguiBinding>().Path = "PlayerCoins";

		// The day select: a checkbox for each day of the selected month, Play and Endless.
		menu.m_calendarDayGrid = Child(menu.m_daySelectPanel, "CalendarDays");
		menu.m_calendarDayGrid.AddComponent<UIGrid>().maxPerLine = 7;
		Rows(menu.m_calendarDayGrid, "CalendarMonths.SelectedItem.CalendarDays", templates, "Day").AddComponent<UICheckbox>().startsChecked = false;
		menu.m_playButton = Tab(menu.m_daySelectPanel, "PlayButton", control, "PlayButtonPressed").gameObject;
		Button(menu.m_daySelectPanel, "EndlessButton", control, "EndlessButtonPressed");

		// The options: the music and sound toggles, the Facebook toggle and Restore.
		OptionsControlUI options = Child(menu.m_optionsPanel, "OptionsControl").AddComponent<OptionsControlUI>();
		options.m_musicButton = Toggle(options.gameObject, "Music", options.gameObject, "MusicButtonToggle").gameObject;
		options.m_soundButton = Toggle(options.gameObject, "Sound", options.gameObject, "SoundButtonToggle").gameObject;
		Toggle(options.gameObject, "Facebook", control, "OnFacebook").startsChecked = false;
		Button(options.gameObject, "Restore", options.gameObject, "OnRestoreButton");

		// The shop: a panel dragged to scroll, with a tile for each item it sells: the crates and the
		// inventory slots, the powerups' upgrades (dimmed until unlocked, a mark a level bought), the
		// tiers (a lower one shows as bought once a higher one is) and the endless mode. The upgrades
		// and the endless mode are bought at once, with no processing panel.
		JALVANEXStoreRegistry store = SingletonResource<JALVANEXStoreRegistry>.Instance;
		GameObject tiles = Child(menu.m_shopPanel, "Tiles");
		UIDraggablePanel shopScroll = tiles.AddComponent<UIDraggablePanel>();
		foreach (string item in new[] { "ItemSC", "ItemHC", "InvSlots" })
		{
			Tile<StoreButton>(tiles, item, store.GetItem(item));
		}
		foreach (string item in new[] { "UpgBomb", "UpgGoop", "UpgHealthPack", "UpgShield", "UpgShotgun", "UpgSpeedBoost" })
		{
			StoreButton_Upgrade upgrade = Tile<StoreButton_Upgrade>(tiles, item, store.GetItem(item));
			upgrade.m_bNoProcessingPanel = true;
			upgrade.m_itemSprite = Child(upgrade.gameObject, "Icon").AddComponent<UISprite>();
			upgrade.m_thingsToDimOnLock = new UIWidget[] { upgrade.m_itemSprite };
			upgrade.m_lockedObject = Child(upgrade.gameObject, "Locked");
			upgrade.m_powerupMarks = new GameObject[4];
			for (int i = 0; i < upgrade.m_powerupMarks.Length; i++)
			{
				upgrade.m_powerupMarks[i] = Child(upgrade.gameObject, "Mark" + i);
			}
		}
		string[] tiers = { "Tier_Bronze", "Tier_Silver", "Tier_Gold" };
		for (int i = 0; i < tiers.Length; i++)
		{
			StoreButton_TierItem tier = Tile<StoreButton_TierItem>(tiles, tiers[i], store.GetItem(tiers[i]));
			tier.m_purchasedOverlay = Child(tier.gameObject, "Purchased", false);
			tier.m_tierItemsToWatch = Array.ConvertAll(tiers[(i + 1)..], store.GetItem);
		}
		EndlessTile(tiles, store);

		// The inventory screen: the grid's item rows, the selected item's buttons, the paper doll's
		// six equipment slots and the combine screens. Its control stays active while the combine
		// panel is up.
		InventoryControlUI inventory = Child(root, "InventoryControl").AddComponent<InventoryControlUI>();
		GameObject screen = inventory.gameObject;
		inventory.m_menuControl = menu;
		inventory.m_itemGrid = Child(menu.m_inventoryPanel, "Items").AddComponent<UIGrid>();
		Rows(inventory.m_itemGrid.gameObject, "PlayerInventoryItems", templates, "InvItem");
		inventory.m_selectedItemPopup = Child(menu.m_inventoryPanel, "SelectedItem", false);
		inventory.m_equipButtonOverlay = Child(inventory.m_selectedItemPopup, "EquipOverlay");
		inventory.m_combineButtonOverlay = Child(inventory.m_selectedItemPopup, "CombineOverlay");
		GameObject equip = Button(inventory.m_selectedItemPopup, "Equip", screen, "EquipButtonPressed");
		Button(inventory.m_selectedItemPopup, "Sell", screen, "SellButtonPressed");
		Button(inventory.m_selectedItemPopup, "Combine", screen, "CombineButtonPressed");
		inventory.m_cancelButton = Tab(inventory.m_selectedItemPopup, "Cancel", screen, "CloseButtonPressed");
		menu.m_characterInvSlotGrid = Child(menu.m_inventoryPanel, "EquipSlots");
		inventory.m_paperDollEquipSlots = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			inventory.m_paperDollEquipSlots[i] = Button(menu.m_characterInvSlotGrid, ((Inventory.Slot)i).ToString(), null, "PlayerDollSlotPressed");
		}
		menu.m_invControl = inventory;

		Rows(Child(menu.m_combinePanel, "CombineItems"), "PlayerInventoryCombineItems", templates, "CombineItem");
		inventory.m_selectedCombineItemPopup = Child(menu.m_combinePanel, "SelectedCombineItem", false);
		Button(inventory.m_selectedCombineItemPopup, "Close", screen, "CombineItemCloseButtonPressed");
		inventory.m_combineAddButton = Tab(menu.m_combinePanel, "CombineAdd", screen, "CombineAddButtonPressed");
		inventory.m_combineStartButton = Tab(menu.m_combinePanel, "CombineStart", screen, "StartCombinePressed");
		inventory.m_combineStartButtonLabel = Child(inventory.m_combineStartButton.gameObject, "Label").AddComponent<UILabel>();
		Button(menu.m_combinePanel, "CombineClear", screen, "CombineClearButtonPressed");
		inventory.m_combineAddStats = new GameObject[] { Child(menu.m_combinePanel, "Stat0"), Child(menu.m_combinePanel, "Stat1"), Child(menu.m_combinePanel, "Stat2") };
		Button(menu.m_combineConfirmPanel, "Yes", screen, "CombineConfirmPressed");
		Button(menu.m_combineConfirmPanel, "No", control, "DismissCombineConfirm");
		// A tap anywhere on the combine's result closes it.
		menu.m_combineProcessPopupPanel.AddComponent<BoxCollider>();
		Message(menu.m_combineProcessPopupPanel, screen, "CombinePopupPanelPressed");

		// The title's buttons to the popups: get more items, and the special offer's, shown while an
		// offer waits with its popup closed.
		GameObject popups = BuildPopups(menu, store);
		menu.m_getMoreItemsButton.AddComponent<BoxCollider>();
		Message(menu.m_getMoreItemsButton, popups, "ShowGetMoreItemsPopupPanel");
		GameObject offer = Button(menu.m_mainTitlePanel, "SpecialOffer", popups, "OnOfferButtonPressed");
		offer.AddComponent<UISprite>();
		offer.AddComponent<HideIfSpecialOfferUp>();

		// The menu's tutorials: MainMenuControl.Reset switches on the one of the tutorial state. A
		// step keeps the day select's button off until it is done, then starts the next one.
		List<UIButton> waits = new List<UIButton> { daySelect };
		menu.m_itemGiftTutorial_A = Child(root, "TutorialGift", false);
		JALVANEXStoreItem gift = Child(menu.m_itemGiftTutorial_A, "FreeGift").AddComponent<JALVANEXStoreItem>();
		TutorialGiveItem giveItem = gift.gameObject.AddComponent<TutorialGiveItem>();
		giveItem.m_num = 1;
		giveItem.m_overrideSpriteName = "GiftBox";
		StoreButton giftButton = Tile<StoreButton>(menu.m_itemGiftTutorial_A, "GiftButton", gift);
		TutorialMenuButton takeGift = Step<TutorialMenuButton>(menu.m_itemGiftTutorial_A, "TakeGift", TutorialMenuButton.Button.MAIN_FREEITEM, null, waits, giftButton.transform);
		takeGift.m_completedTutorialState = TutorialManager.eState.TutorialShop_GiveItem;
		takeGift.gameObject.SetActive(true);

		// The inventory: open it, pick an item, equip it, and back to the title with it on (with
		// nothing on, back to picking).
		menu.m_inventoryTutorial_B = Child(root, "TutorialInventory", false);
		GameObject chain = menu.m_inventoryTutorial_B;
		TutorialGearEquip backToMain = Step<TutorialGearEquip>(chain, "BackToMain", TutorialMenuButton.Button.BACK_MAIN, null, waits, menu.m_backButton.transform);
		backToMain.m_completedTutorialState = TutorialManager.eState.TutorialEquip;
		backToMain.minEquipped = 1;
		TutorialMenuButton equipStep = Step<TutorialMenuButton>(chain, "Equip", TutorialMenuButton.Button.INVENTORY_EQUIP_SLOT, backToMain, waits, equip.transform);
		backToMain.m_prevTutorial = Step<TutorialMenu_InventoryItemButton>(chain, "PickItem", TutorialMenuButton.Button.INVENTORY_ITEM_SELECTED, equipStep, waits);
		Step<TutorialMenuButton>(chain, "OpenInventory", TutorialMenuButton.Button.TAB_INVENTORY, backToMain.m_prevTutorial, waits, inventoryTab.transform).gameObject.SetActive(true);

		// The Coins gift, given when the shop is opened, and the shop: buy the premium crate.
		menu.m_giftMoneyTutorial_C = Child(root, "TutorialMoney", false);
		menu.m_shopTutorial_D = Child(root, "TutorialShop", false);
		foreach (GameObject shopChain in new[] { menu.m_giftMoneyTutorial_C, menu.m_shopTutorial_D })
		{
			TutorialMenuButton buy = Step<TutorialMenuButton>(shopChain, "BuyPremiumCrate", TutorialMenuButton.Button.SHOP_HCITEM, null, waits, tiles.transform.Find("ItemHC"));
			buy.m_completedTutorialState = TutorialManager.eState.TutorialShop_HC;
			buy.m_scrollToDisable = new[] { shopScroll };
			TutorialMenuButton openShop = Step<TutorialMenuButton>(shopChain, "OpenShop", TutorialMenuButton.Button.TAB_SHOP, buy, waits, shopTab.transform);
			openShop.gameObject.SetActive(true);
			if (shopChain == menu.m_giftMoneyTutorial_C)
			{
				openShop.m_completedTutorialState = TutorialManager.eState.TutorialShop_GiveMoney;
				openShop.m_HCawarded = store.GetItem("ItemHC").GetCost();
			}
		}
	}

	/// <summary>
	/// A step of a menu tutorial, inactive until the one before it is done: it is done by the given
	/// button, keeps the buttons in waits off until then and lets the watched ones through.
	/// </summary>
	static T Step<T>(GameObject chain, string name, TutorialMenuButton.Button button, TutorialBase next, List<UIButton> waits, params Transform[] watched) where T : TutorialMenuButton
	{
		T step = Child(chain, name, false).AddComponent<T>();
		step.m_whichButton = button;
		step.m_nextTutorial = next;
		step.m_scrollToDisable = new UIDraggablePanel[0];
		step.m_buttonsToDisable = new List<UIButton>(waits);
		step.m_watchedButtons = new List<Transform>(watched);
		step.m_arrowsToActivate = new List<GameObject>();
		return step;
	}

	/// <summary>
	/// The popups with their view model and buttons, on a root of their own that stays up in the
	/// levels too, and the special offers with their store buttons and close buttons.
	/// </summary>
	static GameObject BuildPopups(MainMenuControl menu, JALVANEXStoreRegistry store)
	{
		GameObject root = new GameObject("Popups");
		root.AddComponent<NguiRootContext>();
		PopupViewModel viewModel = root.AddComponent<PopupViewModel>();
		viewModel.View = root.GetComponent<NguiRootContext>();
		GameObject control = menu.gameObject;
		GameObject inventory = menu.m_invControl.gameObject;

		PopupManager popups = root.AddComponent<PopupManager>();
		popups.m_getMoreStaminaPopupPanel = Child(root, "GetMoreStamina", false);
		popups.m_notEnoughCoinsPopupPanel = Child(root, "NotEnoughCoins", false);
		popups.m_notEnoughCurrencySprite = Child(popups.m_notEnoughCoinsPopupPanel, "Currency").AddComponent<UISprite>();
		popups.m_getCurrencyPopupPanel = Child(root, "GetCurrency", false);
		popups.m_processingPanel = Child(root, "Processing", false);
		popups.m_invSlotsFullPopupPanel = Child(root, "InvSlotsFull", false);
		popups.m_addMoreSlotsPopupPanel = Child(root, "AddMoreSlots", false);
		popups.m_reallySellItemPopupPanel = Child(root, "ReallySellItem", false);
		popups.m_endlessModePopupPanel = Child(root, "EndlessMode", false);
		popups.m_getMoreItemsPopupPanel = Child(root, "GetMoreItems", false);
		popups.m_replayLevelsInfoPopup = Child(root, "ReplayLevelsInfo", false);
		popups.m_noobOfferPanel = Child(root, "NoobOffer", false);
		popups.m_specialOfferPanel = Child(root, "SpecialOffer", false);
		popups.m_storeItemOfferPanel = Child(root, "StoreItemOffer", false);
		popups.m_powerupUnlockedPanel = Child(root, "PowerupUnlocked", false);
		popups.m_powerupInfoPanel = Child(root, "PowerupInfo", false);
		popups.m_itemGainedPanel = Child(root, "ItemGained", false);

		StoreButton refill = Tile<StoreButton>(popups.m_getMoreStaminaPopupPanel, "Refill", store.GetItem("Stamina"));
		refill.m_onCompleteReceiver = root;
		refill.m_onCompleteMethod = "GetMoreStaminaYesButtonPressed";
		Button(popups.m_getMoreStaminaPopupPanel, "No", root, "GetMoreStaminaNoButtonPressed");
		Button(popups.m_notEnoughCoinsPopupPanel, "GetMore", root, "YesGetMoreCoinsButtonPressed");
		Button(popups.m_notEnoughCoinsPopupPanel, "No", root, "DismissNotEnoughCoinsPopupPanel");
		Button(popups.m_getCurrencyPopupPanel, "Back", root, "BackFromGetCurrencyPopupPanel");
		Button(popups.m_getCurrencyPopupPanel, "FreeGold", control, "OnFreeGoldPressed");
		Button(popups.m_getCurrencyPopupPanel, "Multipliers", control, "OnMultipliersPressed");
		Button(popups.m_reallySellItemPopupPanel, "Yes", inventory, "SellEquippedButtonPressed");
		Button(popups.m_reallySellItemPopupPanel, "No", root, "DismissReallySellItemPopupPanel");
		Button(popups.m_itemGainedPanel, "OK", root, "NewItemOkButtonPressed");
		Button(popups.m_invSlotsFullPopupPanel, "AddSlots", inventory, "AddMoreSlotsButtonPressed");
		Button(popups.m_invSlotsFullPopupPanel, "Sell", inventory, "InvFullSellButtonPressed");
		Button(popups.m_invSlotsFullPopupPanel, "No", inventory, "DismissInvFullPopup");
		Tile<StoreButton>(popups.m_addMoreSlotsPopupPanel, "InvSlots", store.GetItem("InvSlots"));
		Button(popups.m_addMoreSlotsPopupPanel, "No", inventory, "DismissAddSlotsPopup");
		EndlessTile(popups.m_endlessModePopupPanel, store);
		Button(popups.m_endlessModePopupPanel, "No", root, "DismissEndlessModePopupPanel");
		Message(Button(popups.m_getMoreItemsPopupPanel, "Shop", root, "DismissGetMoreItemsPopupPanel"), control, "ShopButtonPressed");
		Button(popups.m_getMoreItemsPopupPanel, "No", root, "DismissGetMoreItemsPopupPanel");
		Button(popups.m_replayLevelsInfoPopup, "OK", root, "DismissReplayLevelsInfoPopup");
		Button(popups.m_powerupUnlockedPanel, "OK", root, "DismissPowerupUnlockedPanel");
		Button(popups.m_powerupInfoPanel, "OK", root, "DismissPowerupInfoPanel");

		SpecialOfferManager offers = root.AddComponent<SpecialOfferManager>();
		offers.m_noobItem = store.GetItem("NoobOffer");
		offers.m_specialOffers = new[] { store.GetItem("SpecialOffer") };
		offers.m_noobOfferStoreButton = Tile<StoreButton>(popups.m_noobOfferPanel, "Buy", offers.m_noobItem);
		offers.m_specialOfferStoreButton = Tile<StoreButton>(popups.m_specialOfferPanel, "Buy", offers.m_specialOffers[0]);
		offers.m_storeItemOfferButton = Tile<StoreButton>(popups.m_storeItemOfferPanel, "Buy", null);
		offers.m_storeItemOfferButton.m_onCompleteReceiver = root;
		offers.m_storeItemOfferButton.m_onCompleteMethod = "GiveStoreItemOfferReward";
		offers.m_offerBonusAmount = Child(popups.m_storeItemOfferPanel, "Bonus").AddComponent<UILabel>();
		foreach (GameObject offer in new[] { popups.m_noobOfferPanel, popups.m_specialOfferPanel, popups.m_storeItemOfferPanel })
		{
			Button(offer, "Close", root, "DismissSpecialOffer");
		}
		return root;
	}

	/// <summary>A store tile for item: a tap buys it; it shows the price.</summary>
	static T Tile<T>(GameObject parent, string name, JALVANEXStoreItem item) where T : StoreButton
	{
		T button = Child(parent, name).AddComponent<T>();
		button.gameObject.AddComponent<BoxCollider>();
		button.m_storeItem = item;
		button.m_cost = Child(button.gameObject, "Cost").AddComponent<UILabel>();
		return button;
	}

	/// <summary>The endless mode's tile, which also tells the day that unlocks it.</summary>
	static void EndlessTile(GameObject parent, JALVANEXStoreRegistry store)
	{
		StoreButton_Endless endless = Tile<StoreButton_Endless>(parent, "EndlessMode", store.GetItem("EndlessMode"));
		endless.m_bNoProcessingPanel = true;
		endless.m_secondDesc = Child(endless.gameObject, "Unlock").AddComponent<UILabel>();
	}
}

/// <summary>Part of the start's menu scene: while the menu is up, the device's back key (Escape)
/// sends the Back button's message.</summary>
public class MenuBackKey : MonoBehaviour
{
	public GameObject m_target;

	void Update()
	{
		if (Input.GetKeyDown(FrontEndBase.BACK_ARROW))
			m_target.SendMessage("BackHideBackButton");
	}
}
