using UnityEngine;

/// <summary>
/// The "MainMenu" scene, as the start builds it and the tests use it: the menu's controllers
/// (MainMenuControl under the root it keeps across loads, the view models and the model, the
/// inventory screen, the popups and the special offers) and the objects their code looks up.
/// Panels, buttons and popups are plain objects; art and music are blank.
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
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return go;
	}

	static GameObject Panel(GameObject parent, string name)
	{
		GameObject go = Child(parent, name, false);
		go.AddComponent<UIPanel>();
		return go;
	}

	public static void Build()
	{
		GameObject root = new GameObject("MainMenu");
		root.AddComponent<NguiRootContext>();
		MainMenuViewModel viewModel = root.AddComponent<MainMenuViewModel>();
		viewModel.View = root.GetComponent<NguiRootContext>();

		MainMenuModel model = root.AddComponent<MainMenuModel>();
		model.m_menuViewModel = viewModel;
		model.m_staminaOkColor = Color.white;
		model.m_staminaNotEnoughColor = Color.red;
		model.m_statCategoryNames = new[] { "Player", "Items", "Misc" };
		model.m_statCategoryColors = new[] { Color.white, Color.green, Color.yellow };
		model.statsPlayer = new[] { PlayerStats.TotalStat.SCORE, PlayerStats.TotalStat.MAX_DAY_COMPLETED };
		model.statsItems = new[] { PlayerStats.TotalStat.ITEMS_COLLECTED, PlayerStats.TotalStat.ITEMS_MAXED };
		model.statsMisc = new[] { PlayerStats.TotalStat.ZOMBIES_KILLED, PlayerStats.TotalStat.CIVILIANS_SAVED };

		MainMenuControl menu = Child(root, "MainMenuControl").AddComponent<MainMenuControl>();
		menu.m_menuViewModel = viewModel;
		menu.m_menuModel = model;
		menu.m_mainTitlePanel = Panel(root, "MainTitle");
		menu.m_inventoryPanel = Panel(root, "Inventory");
		menu.m_shopPanel = Panel(root, "Shop");
		menu.m_achievementPanel = Panel(root, "Achievements");
		menu.m_statsPanel = Panel(root, "Stats");
		menu.m_optionsPanel = Panel(root, "Options");
		menu.m_profilePanel = Panel(root, "Profile");
		menu.m_leaderboardPanel = Panel(root, "Leaderboard");
		menu.m_combinePanel = Panel(root, "Combine");
		menu.m_daySelectPanel = Panel(root, "DaySelect");
		menu.m_combineProcessPopupPanel = Panel(root, "CombineProcess");
		menu.m_combineConfirmPanel = Panel(root, "CombineConfirm");
		menu.m_backButton = Child(root, "BackButton", false);
		menu.m_itemGiftTutorial_A = Child(root, "TutorialGift", false);
		menu.m_inventoryTutorial_B = Child(root, "TutorialInventory", false);
		menu.m_giftMoneyTutorial_C = Child(root, "TutorialMoney", false);
		menu.m_shopTutorial_D = Child(root, "TutorialShop", false);
		menu.m_moreGamesButton = Child(menu.m_mainTitlePanel, "MoreGames");
		menu.m_getMoreItemsButton = Child(menu.m_mainTitlePanel, "GetMoreItems");
		menu.m_shopItemsNotificationBadge = Child(menu.m_mainTitlePanel, "ShopBadge");
		menu.m_playButton = Child(menu.m_daySelectPanel, "PlayButton");
		menu.m_calendarDayGrid = Child(menu.m_daySelectPanel, "CalendarDays");
		menu.m_invCountGroup = Child(menu.m_mainTitlePanel, "InvCount");
		menu.m_screenDimBehindControlsPanel = Child(root, "ScreenDim", false);
		menu.m_screenDimBehindControlsPanel.AddComponent<TweenAlpha>();
		menu.m_shopTierNameColors = new[] { Color.gray, Color.white, new Color(0.8f, 0.5f, 0.2f), Color.gray, Color.yellow };
		menu.m_thingsToEnableOnSplashGone = new GameObject[0];
		menu.m_music = new[] { (AudioClip)Resources.Load("Music/MainMenu", typeof(AudioClip)) };
		menu.m_cheapestHCStoreItem = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("ItemHC") as JALVANEXStoreItemConsumable;
		menu.m_cheapestSCStoreItem = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("ItemSC") as JALVANEXStoreItemConsumable;

		// The inventory screen: the paper doll's six equipment slots, the selected-item overlays
		// and the combine buttons. Its control stays active while the combine panel is up.
		InventoryControlUI inventory = Child(root, "InventoryControl").AddComponent<InventoryControlUI>();
		inventory.m_menuControl = menu;
		inventory.m_itemGrid = Child(menu.m_inventoryPanel, "Items").AddComponent<UIGrid>();
		inventory.m_selectedItemPopup = Child(menu.m_inventoryPanel, "SelectedItem", false);
		inventory.m_equipButtonOverlay = Child(inventory.m_selectedItemPopup, "EquipOverlay");
		inventory.m_combineButtonOverlay = Child(inventory.m_selectedItemPopup, "CombineOverlay");
		inventory.m_selectedCombineItemPopup = Child(menu.m_combinePanel, "SelectedCombineItem", false);
		inventory.m_combineAddButton = Child(menu.m_combinePanel, "CombineAdd").AddComponent<UIButton>();
		inventory.m_combineStartButton = Child(menu.m_combinePanel, "CombineStart").AddComponent<UIButton>();
		inventory.m_combineStartButtonLabel = Child(inventory.m_combineStartButton.gameObject, "Label").AddComponent<UILabel>();
		inventory.m_cancelButton = Child(menu.m_inventoryPanel, "Cancel").AddComponent<UIButton>();
		inventory.m_combineAddStats = new GameObject[] { Child(menu.m_combinePanel, "Stat0"), Child(menu.m_combinePanel, "Stat1"), Child(menu.m_combinePanel, "Stat2") };
		menu.m_characterInvSlotGrid = Child(menu.m_inventoryPanel, "EquipSlots");
		inventory.m_paperDollEquipSlots = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			inventory.m_paperDollEquipSlots[i] = Child(menu.m_characterInvSlotGrid, ((Inventory.Slot)i).ToString());
			inventory.m_paperDollEquipSlots[i].AddComponent<UIButtonMessage>().functionName = "PlayerDollSlotPressed";
		}
		menu.m_invControl = inventory;

		BuildPopups(inventory);
	}

	/// <summary>
	/// The popups with their view model and buttons, on a root of their own that stays up in the
	/// levels too, and the special offers with their store buttons.
	/// </summary>
	static void BuildPopups(InventoryControlUI inventory)
	{
		GameObject root = new GameObject("Popups");
		root.AddComponent<NguiRootContext>();
		PopupViewModel viewModel = root.AddComponent<PopupViewModel>();
		viewModel.View = root.GetComponent<NguiRootContext>();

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

		JALVANEXStoreRegistry store = SingletonResource<JALVANEXStoreRegistry>.Instance;
		StoreButton refill = StoreTile(popups.m_getMoreStaminaPopupPanel, "Refill", store.GetItem("Stamina"));
		refill.m_onCompleteReceiver = root;
		refill.m_onCompleteMethod = "GetMoreStaminaYesButtonPressed";
		Button(popups.m_getMoreStaminaPopupPanel, "No", root, "GetMoreStaminaNoButtonPressed");
		Button(popups.m_notEnoughCoinsPopupPanel, "GetMore", root, "YesGetMoreCoinsButtonPressed");
		Button(popups.m_notEnoughCoinsPopupPanel, "No", root, "DismissNotEnoughCoinsPopupPanel");
		Button(popups.m_getCurrencyPopupPanel, "Back", root, "BackFromGetCurrencyPopupPanel");
		Button(popups.m_reallySellItemPopupPanel, "Yes", inventory.gameObject, "SellEquippedButtonPressed");
		Button(popups.m_reallySellItemPopupPanel, "No", root, "DismissReallySellItemPopupPanel");
		Button(popups.m_itemGainedPanel, "OK", root, "NewItemOkButtonPressed");

		SpecialOfferManager offers = root.AddComponent<SpecialOfferManager>();
		offers.m_noobItem = store.GetItem("NoobOffer");
		offers.m_specialOffers = new[] { store.GetItem("SpecialOffer") };
		offers.m_noobOfferStoreButton = StoreTile(popups.m_noobOfferPanel, "Buy", offers.m_noobItem);
		offers.m_specialOfferStoreButton = StoreTile(popups.m_specialOfferPanel, "Buy", offers.m_specialOffers[0]);
		offers.m_storeItemOfferButton = StoreTile(popups.m_storeItemOfferPanel, "Buy", null);
		offers.m_offerBonusAmount = Child(popups.m_storeItemOfferPanel, "Bonus").AddComponent<UILabel>();
	}

	/// <summary>A store button for item, with its price label.</summary>
	static StoreButton StoreTile(GameObject parent, string name, JALVANEXStoreItem item)
	{
		StoreButton button = Child(parent, name).AddComponent<StoreButton>();
		button.gameObject.AddComponent<BoxCollider>();
		button.m_storeItem = item;
		button.m_cost = Child(button.gameObject, "Cost").AddComponent<UILabel>();
		return button;
	}
}
