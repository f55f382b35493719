using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static DayScene;

/// <summary>The tutorials: the menu steps (awards, the tutorial state in the profile, the button
/// gate, the free gift, the inventory's steps), the steps of the tutorial day and the level's
/// steps for the general tutorials, in the start's day scene (example/DayScene.cs: the
/// player comes in through the exit in the middle of the north edge of a 60x60 square and, left
/// alone, runs south along x 30).</summary>
public class TutorialTests : GameTest
{
	static JALVANEXPlayer Player { get { return AutoCreatedSingleton<JALVANEXPlayer>.Instance; } }
	static JALVANEXCurrency Currency { get { return Singleton<JALVANEXCurrency>.Instance; } }

	MainMenuControl m_menu;
	GameObject m_shopTab, m_deliverTab, m_chain;

	/// <summary>A tab of the menu: its button calls the menu control's handler.</summary>
	GameObject MenuTab(string name, string handler)
	{
		GameObject go = Child(m_menu.transform.parent.gameObject, name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>();
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = m_menu.gameObject;
		message.functionName = handler;
		return go;
	}

	/// <summary>A profile whose tutorial day is over (and the item gift tutorial too, for the
	/// inventory tutorial), booted from the splash into the start's main menu
	/// (example/MainMenuScene.cs) with its shop and deliver tabs; the menu's start brings up its
	/// tutorial for the state, which holds the given steps (the HUD and the day's level that the
	/// menu loads behind it are empty here).</summary>
	void BootToMenu(System.Action steps, TutorialManager.eState state = TutorialManager.eState.TutorialShop_GiveItem)
	{
		Engine.SceneLoader = scene => scene != "MainMenu" ? () => { } : (System.Action)(() =>
		{
			MainMenuScene.Build();
			m_menu = (MainMenuControl)Object.FindObjectOfType(typeof(MainMenuControl));
			m_shopTab = MenuTab("ShopTab", "ShopButtonPressed");
			m_deliverTab = MenuTab("DeliverTab", "MainMenuButtonPressed");
			m_chain = state == TutorialManager.eState.TutorialEquip ? m_menu.m_inventoryTutorial_B : m_menu.m_itemGiftTutorial_A;
			steps();
		});
		LANBEVO_GameInfo.StaticInitialize();
		Run(1f);
		while (TutorialManager.CurrentState < state)
			TutorialManager.CompleteTutorial(TutorialManager.CurrentState);
		Engine.BuildScene(() =>
		{
			SplashScreen splash = new GameObject("SplashScreen").AddComponent<SplashScreen>();
			splash.m_ContinueButton = new GameObject("ContinueButton").AddComponent<UIButton>();
			splash.m_loading = new GameObject("Loading");
		});
		Run(3f);
		Assert.True(m_chain.activeSelf);
	}

	/// <summary>A step of the menu's tutorial as the scene holds it (its lists empty, not
	/// missing).</summary>
	T MenuStep<T>(string name, TutorialMenuButton.Button button, bool active) where T : TutorialMenuButton
	{
		T step = Child(m_chain, name).AddComponent<T>();
		step.m_whichButton = button;
		step.m_scrollToDisable = new UIDraggablePanel[0];
		step.m_buttonsToDisable = new List<UIButton>();
		step.m_watchedButtons = new List<Transform>();
		step.m_arrowsToActivate = new List<GameObject>();
		step.gameObject.SetActive(active);
		return step;
	}

	[Fact]
	public void MenuStepPressedAwardsItsCurrencyMovesTheTutorialOnAndEnablesTheNextStep()
	{
		TutorialMenuButton shopStep = null, itemStep = null;
		BootToMenu(() =>
		{
			itemStep = MenuStep<TutorialMenuButton>("BuyItem", TutorialMenuButton.Button.SHOP_SCITEM, false);
			shopStep = MenuStep<TutorialMenuButton>("OpenShop", TutorialMenuButton.Button.TAB_SHOP, true);
			shopStep.m_completedTutorialState = TutorialManager.eState.TutorialShop_GiveItem;
			shopStep.m_SCawarded = 250;
			shopStep.m_HCawarded = 5;
			shopStep.m_nextTutorial = itemStep;
		});
		Assert.Same(shopStep, TutorialMenuButton.s_activeTutorial);
		Assert.Equal(250, m_menu.m_menuViewModel.Context.TutorialSCAward);
		int cash = Currency.GetCurrencyAmount(0), coins = Currency.GetCurrencyAmount(1);

		UICamera.Click(m_shopTab);
		Run(0.1f);
		Assert.True(m_menu.m_shopPanel.activeSelf);
		Assert.Equal(cash + 250, Currency.GetCurrencyAmount(0));
		Assert.Equal(cash + 250, m_menu.m_menuViewModel.Context.PlayerCoins);
		Assert.Equal(coins + 5, Currency.GetCurrencyAmount(1));
		Assert.Equal(TutorialManager.eState.TutorialEquip, TutorialManager.CurrentState);
		Assert.False(shopStep.gameObject.activeSelf);
		Assert.True(itemStep.gameObject.activeSelf && itemStep.enabled);
		Assert.Same(itemStep, TutorialMenuButton.s_activeTutorial);

		// The profile was saved with the new state.
		Restart();
		Player.SetLocalPlayer();
		Assert.Equal(TutorialManager.eState.TutorialEquip, TutorialManager.CurrentState);
	}

	[Fact]
	public void MenuStepLetsOnlyItsButtonThroughUntilItIsPressed()
	{
		TutorialMenuButton step = null;
		UIButton play = null;
		BootToMenu(() =>
		{
			play = MenuTab("Play", "PlayButtonPressed").GetComponent<UIButton>();
			step = MenuStep<TutorialMenuButton>("OpenShop", TutorialMenuButton.Button.TAB_SHOP, true);
			step.m_watchedButtons.Add(m_shopTab.transform);
			step.m_buttonsToDisable.Add(play);
		});
		Assert.False(play.isEnabled);
		Assert.True(TutorialMenuButton.CheckTutorialActive(m_shopTab.transform));
		Assert.False(TutorialMenuButton.CheckTutorialActive(m_deliverTab.transform));

		// Another tab does not complete it.
		UICamera.Click(m_deliverTab);
		Run(0.1f);
		Assert.True(step.gameObject.activeSelf);
		Assert.False(TutorialMenuButton.CheckTutorialActive(m_deliverTab.transform));

		UICamera.Click(m_shopTab);
		Run(0.1f);
		Assert.False(step.gameObject.activeSelf);
		Assert.Null(TutorialMenuButton.s_activeTutorial);
		Assert.True(play.isEnabled);
		Assert.True(TutorialMenuButton.CheckTutorialActive(m_deliverTab.transform));
	}

	[Fact]
	public void FreeGiftGivesTheTutorialItemInItsOwnBoxAndFinishesTheGiftStep()
	{
		TutorialMenuButton step = null;
		StoreButton gift = null;
		BootToMenu(() =>
		{
			step = MenuStep<TutorialMenuButton>("FreeItem", TutorialMenuButton.Button.MAIN_FREEITEM, true);
			step.m_completedTutorialState = TutorialManager.eState.TutorialShop_GiveItem;
			// The free gift: a store item for nothing that gives one item, shown in the gift's box.
			GameObject item = Child(m_chain, "FreeGift");
			TutorialGiveItem give = item.AddComponent<TutorialGiveItem>();
			give.m_num = 1;
			give.m_overrideSpriteName = "GiftBox";
			gift = Child(m_chain, "GiftButton").AddComponent<StoreButton>();
			gift.gameObject.AddComponent<BoxCollider>();
			gift.m_storeItem = item.AddComponent<JALVANEXStoreItem>();
		});

		// The gift is the tutorial's item; the player stays on the main screen.
		UICamera.Click(gift.gameObject);
		Run(0.1f);
		InventoryItem given = MonoSingleton<PopupViewModel>.Instance.Context.GainedItem.ItemData;
		Assert.StartsWith(given.Name + "|", TutorialManager.SCItem);
		Assert.Contains(given, AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.m_itemList);
		Assert.Equal("GiftBox", MonoSingleton<PopupViewModel>.Instance.Context.GainedItemBoxSprite);
		Assert.True(MonoSingleton<PopupManager>.Instance.m_itemGainedPanel.activeSelf);
		Assert.False(m_menu.m_inventoryPanel.activeSelf);
		Assert.False(step.gameObject.activeSelf);
		Assert.Equal(TutorialManager.eState.TutorialEquip, TutorialManager.CurrentState);
	}

	[Fact]
	public void InventoryTutorialWatchesTheGridsItemsAndGoesBackToPickingOneWhenNothingIsEquipped()
	{
		GameObject inventoryTab = null;
		TutorialMenu_InventoryItemButton pick = null;
		TutorialGearEquip back = null;
		BootToMenu(() =>
		{
			inventoryTab = MenuTab("InventoryTab", "InventoryButtonPressed");
			// The inventory's grid shows the player's items.
			NguiItemsSourceBinding items = m_menu.m_invControl.m_itemGrid.gameObject.AddComponent<NguiItemsSourceBinding>();
			items.Path = "PlayerInventoryItems";
			items.Template = Child(m_menu.transform.parent.gameObject, "ItemTemplate");
			items.Template.SetActive(false);
			items.Template.AddComponent<BoxCollider>();
			back = MenuStep<TutorialGearEquip>("BackToMain", TutorialMenuButton.Button.BACK_MAIN, false);
			back.minEquipped = 1;
			TutorialMenuButton equip = MenuStep<TutorialMenuButton>("Equip", TutorialMenuButton.Button.INVENTORY_EQUIP_SLOT, false);
			equip.m_nextTutorial = back;
			pick = MenuStep<TutorialMenu_InventoryItemButton>("PickItem", TutorialMenuButton.Button.INVENTORY_ITEM_SELECTED, false);
			pick.m_nextTutorial = equip;
			back.m_prevTutorial = pick;
			MenuStep<TutorialMenuButton>("OpenInventory", TutorialMenuButton.Button.TAB_INVENTORY, true).m_nextTutorial = pick;
		}, TutorialManager.eState.TutorialEquip);
		AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AddToInventory(InventoryItem.GenerateSpecific("T-Shirt", 1, "Common"));
		System.Func<GameObject> item = () => m_menu.m_invControl.m_itemGrid.transform.GetChild(0).gameObject;

		// Opened, the inventory's items are the buttons the pick step lets through.
		UICamera.Click(inventoryTab);
		Run(0.5f);
		Assert.Same(pick, TutorialMenuButton.s_activeTutorial);
		Assert.True(TutorialMenuButton.CheckTutorialActive(item().transform));
		Assert.False(TutorialMenuButton.CheckTutorialActive(inventoryTab.transform));

		// Picked and equipped: the step back to the main screen is up.
		UICamera.Click(item());
		Run(0.1f);
		m_menu.m_invControl.EquipButtonPressed();
		Run(0.1f);
		Assert.Same(back, TutorialMenuButton.s_activeTutorial);

		// Taken off again: the tutorial goes back to picking an item.
		UICamera.Click(item());
		m_menu.m_invControl.EquipButtonPressed();
		Run(0.1f);
		Assert.False(back.gameObject.activeSelf);
		Assert.Same(pick, TutorialMenuButton.s_activeTutorial);
	}

	// ---- the tutorial day ----

	HumanVIPPlayer m_player;
	InGameHUDControl m_hud;

	/// <summary>A new player's boot into the tutorial day (the splash's part): the day manager loads
	/// the tutorial's day (the start's, or the day scene with the test's steps), and the day starts
	/// with the start's HUD scene loaded beside it. The player has seen the general tutorials (a civilian, a
	/// mystery box, an item). The steps' panels wait for a tap from the start, and close by
	/// themselves only after a minute.</summary>
	void PlayTutorialDay(System.Action scene)
	{
		TutorialWithPanel.s_timeToClickthrough = 0f;
		TutorialWithPanel.s_timeToAutoClose = 60f;
		LANBEVO_GameInfo.StaticInitialize();
		foreach (TutorialManager.eGeneralTutorial general in new[] { TutorialManager.eGeneralTutorial.Civilian_Tut,
			TutorialManager.eGeneralTutorial.Powerup_Tut, TutorialManager.eGeneralTutorial.Pickup_Item })
			TutorialManager.SetGeneralTutorialStatus(general, true);
		Engine.SceneLoader = name => name == "Tutorial" ? scene : Program.SceneFor(name);
		ProgressionManager pm = SingletonResource<ProgressionManager>.Instance;
		pm.StartCoroutine(pm.GotoTutorial());
		RunUntil(() => LevelSetup.Exists() && LevelSetup.Instance.HasControl, 10f);
		Assert.True(pm.IsTutorialLevel);
		m_player = LevelSetup.Instance.GetPlayer();
		m_hud = InGameHUDControl.Instance;
	}

	/// <summary>Plays frames until the condition holds, for at most the given seconds.</summary>
	static void RunUntil(System.Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds && !condition(); t += 1f / 30f)
			Engine.Step(1f / 30f);
		Assert.True(condition());
	}

	GameObject m_steps;

	/// <summary>A step as the start's tutorial scene holds it (inactive until the one before it is
	/// done, a panel step with its panel).</summary>
	T Step<T>(string name, TutorialBase next) where T : TutorialBase
	{
		if (m_steps == null)
			m_steps = new GameObject("Tutorial");
		return TutorialScene.Step<T>(m_steps, name, next);
	}

	/// <summary>Puts the object at the point with a trigger box of the given size.</summary>
	static T AddTrigger<T>(T on, float x, float z, float sizeX, float sizeZ) where T : Component
	{
		At(on.gameObject, x, z);
		Trigger<BoxCollider>(on.gameObject).size = new Vector3(sizeX, 4f, sizeZ);
		return on;
	}

	/// <summary>The day's first step: a line across the day at z 45 that the player runs through.</summary>
	static void RunInStep(TutorialBase next)
	{
		TutorialTrigger step = AddTrigger(new GameObject("RunIn").AddComponent<TutorialTrigger>(), 30, 45, 60, 1);
		step.m_nextTutorial = next;
	}

	/// <summary>Runs until the step's panel is up and the game paused; then the player taps until
	/// it closes (a camera pan runs on the wall clock and takes a tap only once it is over), and the
	/// game runs until it is back at full speed.</summary>
	static void ClosePanel(TutorialWithPanel step)
	{
		RunUntil(() => step.m_tutorialPanel.activeSelf && Time.timeScale == 0f, 10f);
		System.Diagnostics.Stopwatch wall = System.Diagnostics.Stopwatch.StartNew();
		while (step.m_tutorialPanel.activeSelf && wall.Elapsed.TotalSeconds < 5.0)
		{
			Input.SetTouches(new Touch { phase = TouchPhase.Began });
			Engine.Step(1f / 30f);
		}
		Assert.False(step.m_tutorialPanel.activeSelf);
		RunUntil(() => Time.timeScale == 1f, 4f);
		Engine.Step(1f / 30f);
	}

	[Fact]
	public void NewPlayerBootsIntoTheTutorialDayWhoseFollowFingerStepFinishesOnItsTrigger()
	{
		PlayTutorialDay(TutorialScene.Build);
		// Only the first step is active when the day starts.
		TutorialFollowFinger step = (TutorialFollowFinger)Object.FindObjectOfType(typeof(TutorialFollowFinger));
		Assert.Null(step);

		// Past the first step the game slows to a pause and the finger panel shows over the HUD's
		// pause panel, with the pause button off; a tap closes it, and the game speeds up again.
		RunUntil(() => (step = (TutorialFollowFinger)Object.FindObjectOfType(typeof(TutorialFollowFinger))) != null, 10f);
		RunUntil(() => step.m_tutorialPanel.activeSelf, 5f);
		Assert.Same(m_hud.m_pausePanel.transform.parent, step.m_tutorialPanel.transform.parent);
		Assert.False(m_hud.m_allowUserPause);
		ClosePanel(step);
		Assert.True(m_hud.m_allowUserPause);
		Assert.True(step.gameObject.activeSelf);

		// Steered east, the player runs into the step's trigger (x 45), well before the five seconds
		// after the key would end it: the step is done and the toppings step starts.
		Input.PressKey(KeyCode.RightArrow);
		RunUntil(() => !step.gameObject.activeSelf, 4f);
		Assert.True(m_player.transform.position.x > 40f);
		Assert.True(step.m_nextTutorial.gameObject.activeSelf);
		Assert.IsType<TutorialPickupToppings>(step.m_nextTutorial);
	}

	[Fact]
	public void PowerupStepPansToAMysteryBoxOnceThePlayerComesNearAndMarksItsTutorialSeen()
	{
		GameObject box = null;
		PlayTutorialDay(() =>
		{
			Build(true);
			// A player who has not seen its tutorial: the day brings up the scene's step for it.
			TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Powerup_Tut, false);
			box = LANBEVOZombieManager.Instance.MakeAMysteryBox(new Vector3(55, 0, 5));
		});
		TutorialPowerup step = (TutorialPowerup)Object.FindObjectOfType(typeof(TutorialPowerup));
		Assert.Null(step.m_target);
		Assert.True((box.transform.position - m_player.transform.position).magnitude > 50f);

		// Within 50 units the camera pans to the box and the panel shows; closed, the step is done.
		RunUntil(() => step.m_target != null, 10f);
		Assert.True((box.transform.position - m_player.transform.position).magnitude <= 50f);
		ClosePanel(step);
		Assert.Same(box.transform, step.m_target);
		Assert.False(step.gameObject.activeSelf);
		Assert.True(TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Powerup_Tut));
	}

	[Fact]
	public void CivilianStepPansToANearCivilianKeptAliveUntilThePanelClosesAndMarksItsTutorialSeen()
	{
		HumanVIP civ = null;
		PlayTutorialDay(() =>
		{
			Build(true);
			// A player who has not seen its tutorial: the day brings up the scene's step for it.
			TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Civilian_Tut, false);
			GameObject pickup = (GameObject)Object.Instantiate(LANBEVOZombieManager.Instance.m_civilianPrefabs[0], new Vector3(55, 0, 5), Quaternion.identity);
			civ = pickup.GetComponent<CivilianPickup>().m_vip;
		});
		TutorialCivilian step = (TutorialCivilian)Object.FindObjectOfType(typeof(TutorialCivilian));
		Assert.Null(step.m_target);
		Assert.False(civ.IsInvicible);

		// Within 50 units the camera pans to it (never to the player, the first VIP), which is
		// kept from harm until the panel is closed.
		RunUntil(() => step.m_target != null, 10f);
		Assert.Same(civ.transform, step.m_target);
		Assert.True((civ.transform.position - m_player.transform.position).magnitude <= 50f);
		Assert.True(civ.IsInvicible);
		ClosePanel(step);
		Assert.False(civ.IsInvicible);
		Assert.False(step.gameObject.activeSelf);
		Assert.True(TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Civilian_Tut));
	}

	[Fact]
	public void ItemStepFinishesOnceAnItemLandsNearThePlayerAndItsPanelIsClosed()
	{
		ItemPickup item = null;
		PlayTutorialDay(() =>
		{
			Build(true);
			// A player who has not seen its tutorial: the day brings up the scene's step for it.
			TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Pickup_Item, false);
			// The scene's crate thrown out by a delivery, still in the air (it lands 4 above the ground).
			GameObject crate = (GameObject)Object.Instantiate(PizzaSpawnManager.Instance.m_itemCratePrefab, new Vector3(10, 4, 30), Quaternion.identity);
			item = crate.GetComponent<ItemPickup>();
		});
		TutorialPickupItem step = (TutorialPickupItem)Object.FindObjectOfType(typeof(TutorialPickupItem));
		Run(2f);
		Assert.Null(step.m_target);

		// Landed, it is noticed: the camera pans to it and the panel shows; closed, the step is done.
		item.OnLanded();
		ClosePanel(step);
		Assert.Same(item.transform, step.m_target);
		Assert.False(step.gameObject.activeSelf);
		Assert.True(TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Pickup_Item));
	}

	static InfectedZombie[] Zombies()
	{
		return Object.FindObjectsOfType(typeof(InfectedZombie)) as InfectedZombie[];
	}

	[Fact]
	public void TutorialZombiesRespawnThePlayerAfterADeath()
	{
		TutorialZombies step = null;
		TutorialTrigger next = null;
		Transform respawn = null;
		PlayTutorialDay(() =>
		{
			Build(true);
			next = Step<TutorialTrigger>("ToTheExit", null);
			step = Step<TutorialZombies>("Zombies", next);
			step.m_respawnTutorial = step;
			step.m_respawnTransform = respawn = At(new GameObject("Respawn"), 30, 20).transform;
			step.m_zombieSpawnLocations = new List<Transform> { At(new GameObject("Spawn1"), 5, 5).transform, At(new GameObject("Spawn2"), 55, 5).transform };
			// The pan shows the player, under the camera.
			step.m_target = GameObject.Find("Player").transform;
			step.m_exit = GameObject.Find("Exit");
			RunInStep(step);
		});

		// Past the first step the zombies come and the panel shows them; closed, it opens the exit
		// (in the tutorial only this step opens it).
		InfectedZombie[] first = null;
		RunUntil(() => (first = Zombies()).Length == 2, 5f);
		Assert.False(step.m_exit.collider.enabled);
		ClosePanel(step);
		Assert.True(step.m_exit.collider.enabled);
		Assert.False(step.gameObject.activeSelf);
		Assert.True(next.gameObject.activeSelf);

		// Bitten to death: the steps after the zombies stop, and once the die animation is over the
		// zombies are gone, the player is back at the respawn point and the zombies come again.
		m_player.TakeDamage(m_player.m_currHealth + 1f, first[0]);
		Assert.False(m_player.enabled);
		RunUntil(() => m_player.enabled, 5f);
		Assert.False(next.gameObject.activeSelf);
		Assert.All(first, z => Assert.True(z == null));
		Assert.True(m_player.MyFollower.enabled);
		Assert.Equal(m_player.Health, m_player.m_currHealth);
		Assert.Equal(respawn.position, m_player.transform.position);
		Assert.True(step.gameObject.activeSelf && step.enabled);
		Assert.Equal(2, Zombies().Length);
	}

	[Fact]
	public void ToppingsPickedUpAndThePizzaDeliveredFinishTheirSteps()
	{
		TutorialPickupToppings toppings = null;
		TutorialDeliverPizza delivery = null;
		TutorialTrigger next = null;
		PlayTutorialDay(() =>
		{
			Build(true);
			next = Step<TutorialTrigger>("ToTheExit", null);
			delivery = Step<TutorialDeliverPizza>("DeliverPizza", next);
			delivery.m_deliveryLocation = (DeliveryLocation)Object.FindObjectOfType(typeof(DeliveryLocation));
			delivery.m_deliveryAnim = AnimationWith(Child(delivery.m_tutorialPanel, "FakeDeliveryAnim"), "FakeDelivery");
			toppings = Step<TutorialPickupToppings>("PickupToppings", delivery);
			toppings.m_toppingBunch = new[] { (ToppingBunch)Object.FindObjectOfType(typeof(ToppingBunch)) };
			RunInStep(toppings);
		});
		// The day's toppings line (x 30, z 50-40) holds one a unit, for the ten the tutorial needs.
		PizzaSpawnManager.Instance.m_spaceBetween = 1f;
		DeliveryLocation location = delivery.m_deliveryLocation;

		// Past the first step the toppings panel shows; closed, it lays out the toppings behind the
		// player.
		ClosePanel(toppings);
		Assert.Equal(10, HUDViewModel.Instance.Context.ItemsToCollect.GetItem(0).NumNeeded);
		Assert.True(m_player.transform.position.z < 40f);

		// Back north through them all: the toppings step is done and the delivery panel shows;
		// closed, it opens the delivery point.
		Input.PressKey(KeyCode.UpArrow);
		RunUntil(() => !toppings.gameObject.activeSelf, 8f);
		Assert.False(location.enabled);
		ClosePanel(delivery);
		Assert.True(location.enabled);

		// South into it: the step is done two seconds after the delivery.
		Input.PressKey(KeyCode.DownArrow);
		RunUntil(() => location.complete, 10f);
		Assert.False(location.enabled);
		Run(1.5f);
		Assert.True(delivery.gameObject.activeSelf);
		Run(1f);
		Assert.False(delivery.gameObject.activeSelf);
		Assert.True(next.gameObject.activeSelf);
	}
}
