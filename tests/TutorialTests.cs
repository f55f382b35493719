using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static DayScene;
using static MenuTests;

/// <summary>The tutorials: the menu's, played through by taps in the start's main menu scene
/// (example/MainMenuScene.cs), the steps of the tutorial day and the level's
/// steps for the general tutorials, in the start's day scene (example/DayScene.cs: the
/// player comes in through the exit in the middle of the north edge of a 60x60 square and, left
/// alone, runs south along x 30).</summary>
public class TutorialTests : GameTest
{
	static JALVANEXCurrency Currency { get { return Singleton<JALVANEXCurrency>.Instance; } }
	static PopupContext Popup { get { return MonoSingleton<PopupViewModel>.Instance.Context; } }
	static string Active { get { return TutorialMenuButton.s_activeTutorial == null ? null : TutorialMenuButton.s_activeTutorial.name; } }

	/// <summary>The menu's tutorials, each brought up by the menu's start for its state (the start's
	/// main menu, booted with MenuTests.BootToMenu).</summary>
	[Fact]
	public void MenuTutorialsArePlayedThroughFromTheFreeGiftToTheShop()
	{
		// Back from the tutorial day: the free gift, while the day select waits.
		MainMenuControl menu = BootToMenu(TutorialManager.eState.TutorialShop_GiveItem);
		Assert.True(menu.m_itemGiftTutorial_A.activeSelf);
		Assert.Equal("TakeGift", Active);
		Tap("MainTitle/DaySelect");
		Assert.False(menu.m_daySelectPanel.activeSelf);

		// The gift is the tutorial's item, shown in the gift's box; the player stays on the title.
		Tap("TutorialGift/GiftButton");
		InventoryItem given = Popup.GainedItem.ItemData;
		Assert.StartsWith(given.Name + "|", TutorialManager.SCItem);
		Assert.Contains(given, AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.m_itemList);
		Assert.Equal("GiftBox", Popup.GainedItemBoxSprite);
		Assert.True(MonoSingleton<PopupManager>.Instance.m_itemGainedPanel.activeSelf);
		Assert.True(menu.m_mainTitlePanel.activeSelf);
		Assert.Null(Active);
		Assert.Equal(TutorialManager.eState.TutorialEquip, TutorialManager.CurrentState);
		Tap("Popups/ItemGained/OK");
		Tap("MainTitle/DaySelect");
		Assert.True(menu.m_daySelectPanel.activeSelf);

		// The next start: the inventory. Another tab does not do; opened, its rows are the buttons
		// the step to pick an item lets through.
		Restart();
		menu = BootToMenu(TutorialManager.eState.TutorialEquip);
		Assert.True(menu.m_inventoryTutorial_B.activeSelf);
		Tap("Tabs/Shop");
		Assert.Equal("OpenInventory", Active);
		Tap("Tabs/Inventory");
		Assert.Equal("PickItem", Active);
		Assert.True(TutorialMenuButton.CheckTutorialActive(Find("Inventory/Items/000").transform));
		Assert.False(TutorialMenuButton.CheckTutorialActive(Find("Tabs/Inventory").transform));

		// Picked and equipped, Back to the title is next; taken off again, the tutorial goes back to
		// picking.
		Tap("Inventory/Items/000");
		Assert.Equal("Equip", Active);
		Tap("Inventory/SelectedItem/Equip");
		Assert.Equal("BackToMain", Active);
		Tap("Inventory/Items/000");
		Tap("Inventory/SelectedItem/Equip");
		Assert.Equal("PickItem", Active);
		Tap("Inventory/Items/000");
		Tap("Inventory/SelectedItem/Equip");
		Tap("BackButton");
		Assert.Equal("BackToMain", Active);
		Tap("BackButton");
		Assert.Null(Active);
		Assert.Equal(TutorialManager.eState.NoobOfferWaitDay2, TutorialManager.CurrentState);

		// A day later (its end moves the tutorial on): the Coins gift, given when the shop is opened.
		TutorialManager.CompleteTutorial(TutorialManager.eState.NoobOfferWaitDay2);
		Restart();
		menu = BootToMenu(TutorialManager.eState.TutorialShop_GiveMoney);
		Assert.True(menu.m_giftMoneyTutorial_C.activeSelf);
		int crate = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("ItemHC").GetCost();
		Assert.Equal(crate, menu.m_menuViewModel.Context.TutorialHCAward);
		Tap("Tabs/Shop");
		Assert.Equal(crate, Currency.GetCurrencyAmount(JALVANEXCurrency.HARD));
		Assert.Equal(TutorialManager.eState.TutorialShop_HC, TutorialManager.CurrentState);
		Assert.Equal("BuyPremiumCrate", Active);

		// Left there, the next start has the shop's tutorial: the premium crate bought with the
		// gift gives the tutorial's item, and the tutorial is complete.
		Restart();
		menu = BootToMenu(TutorialManager.eState.TutorialShop_HC);
		Assert.True(menu.m_shopTutorial_D.activeSelf);
		Tap("Tabs/Shop");
		Tap("Shop/Tiles/ItemHC");
		Assert.StartsWith(Popup.GainedItem.ItemData.Name + "|", TutorialManager.HCItem);
		Assert.Equal(0, Currency.GetCurrencyAmount(JALVANEXCurrency.HARD));
		Assert.Equal(TutorialManager.eState.Complete, TutorialManager.CurrentState);
		Assert.Null(Active);
		Assert.True(menu.m_shopPanel.activeSelf);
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
