using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The tutorials: the menu steps (awards, the tutorial state in the profile, the button
/// gate) and the steps of the tutorial day.</summary>
public class TutorialTests : GameTest
{
	static JALVANEXPlayer Player { get { return AutoCreatedSingleton<JALVANEXPlayer>.Instance; } }
	static JALVANEXCurrency Currency { get { return Singleton<JALVANEXCurrency>.Instance; } }

	MainMenuControl m_menu;

	/// <summary>A menu tab whose button calls the menu control's handler.</summary>
	GameObject MenuTab(string name, string handler)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>();
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = m_menu.gameObject;
		message.functionName = handler;
		return go;
	}

	/// <summary>The main menu as far as the menu steps use it: its control with the title and shop
	/// panels, its view model, and the cheapest store items the shop badge is weighed by. The control
	/// only wakes: its Start, the whole menu's set-up, is not what these tests are about.</summary>
	void MakeMenu()
	{
		Engine.BuildScene(() =>
		{
			m_menu = new GameObject("MainMenuControl").AddComponent<MainMenuControl>();
			m_menu.enabled = false;
			m_menu.transform.parent = new GameObject("MainMenu").transform;
			MainMenuViewModel model = new GameObject("MainMenuViewModel").AddComponent<MainMenuViewModel>();
			model.View = model.gameObject.AddComponent<NguiRootContext>();
			m_menu.m_menuViewModel = model;
			m_menu.m_mainTitlePanel = new GameObject("MainTitle");
			m_menu.m_shopPanel = new GameObject("Shop");
			m_menu.m_shopPanel.SetActive(false);
			m_menu.m_backButton = new GameObject("Back");
			m_menu.m_shopItemsNotificationBadge = new GameObject("Badge");
			m_menu.m_cheapestSCStoreItem = new GameObject("CheapestSC").AddComponent<JALVANEXStoreItemConsumable>();
			m_menu.m_cheapestSCStoreItem.m_info.cost = 1000;
			m_menu.m_cheapestHCStoreItem = new GameObject("CheapestHC").AddComponent<JALVANEXStoreItemConsumable>();
			m_menu.m_cheapestHCStoreItem.m_currencyType = JALVANEXCurrency.HARD;
			m_menu.m_cheapestHCStoreItem.m_info.cost = 50;
		});
		// The tutorial day is over: the menu's tutorials come next.
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialBasics);
	}

	/// <summary>A menu step as the scene holds it (its lists empty, not missing).</summary>
	static TutorialMenuButton MenuStep(string name, TutorialMenuButton.Button button, bool active)
	{
		TutorialMenuButton step = new GameObject(name).AddComponent<TutorialMenuButton>();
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
		MakeMenu();
		TutorialMenuButton shopStep = null, itemStep = null;
		GameObject shopTab = null;
		Engine.BuildScene(() =>
		{
			shopTab = MenuTab("ShopTab", "ShopButtonPressed");
			itemStep = MenuStep("BuyItem", TutorialMenuButton.Button.SHOP_SCITEM, false);
			shopStep = MenuStep("OpenShop", TutorialMenuButton.Button.TAB_SHOP, true);
			shopStep.m_completedTutorialState = TutorialManager.eState.TutorialShop_GiveItem;
			shopStep.m_SCawarded = 250;
			shopStep.m_HCawarded = 5;
			shopStep.m_nextTutorial = itemStep;
		});
		Run(0.1f);
		Assert.Same(shopStep, TutorialMenuButton.s_activeTutorial);
		Assert.Equal(250, m_menu.m_menuViewModel.Context.TutorialSCAward);
		int cash = Currency.GetCurrencyAmount(0), coins = Currency.GetCurrencyAmount(1);

		UICamera.Click(shopTab);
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
		MakeMenu();
		TutorialMenuButton step = null;
		GameObject shopTab = null, deliverTab = null;
		UIButton play = null;
		Engine.BuildScene(() =>
		{
			shopTab = MenuTab("ShopTab", "ShopButtonPressed");
			deliverTab = MenuTab("DeliverTab", "MainMenuButtonPressed");
			play = MenuTab("Play", "PlayButtonPressed").GetComponent<UIButton>();
			step = MenuStep("OpenShop", TutorialMenuButton.Button.TAB_SHOP, true);
			step.m_watchedButtons.Add(shopTab.transform);
			step.m_buttonsToDisable.Add(play);
		});
		Run(0.1f);
		Assert.False(play.isEnabled);
		Assert.True(TutorialMenuButton.CheckTutorialActive(shopTab.transform));
		Assert.False(TutorialMenuButton.CheckTutorialActive(deliverTab.transform));

		// Another tab does not complete it.
		UICamera.Click(deliverTab);
		Run(0.1f);
		Assert.True(step.gameObject.activeSelf);
		Assert.False(TutorialMenuButton.CheckTutorialActive(deliverTab.transform));

		UICamera.Click(shopTab);
		Run(0.1f);
		Assert.False(step.gameObject.activeSelf);
		Assert.Null(TutorialMenuButton.s_activeTutorial);
		Assert.True(play.isEnabled);
		Assert.True(TutorialMenuButton.CheckTutorialActive(deliverTab.transform));
	}

	// ---- the tutorial day ----

	HumanVIPPlayer m_player;
	InGameHUDControl m_hud;
	GameObject m_prefabs;

	/// <summary>A prefab: kept under an inactive holder, so it never wakes but its copies do.</summary>
	GameObject Prefab(string name)
	{
		if (m_prefabs == null)
		{
			m_prefabs = new GameObject("Prefabs");
			m_prefabs.SetActive(false);
		}
		GameObject go = new GameObject(name);
		go.transform.parent = m_prefabs.transform;
		return go;
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>A unit's common parts: its mesh from the registry, a trigger body and a follower.</summary>
	static T AddUnit<T>(GameObject go, Vector3 pos) where T : UnitBase
	{
		go.transform.position = pos;
		go.AddComponent<SphereCollider>().isTrigger = true;
		go.AddComponent<Rigidbody>().isKinematic = true;
		NavFollower f = go.AddComponent<NavFollower>();
		f.m_speed = 4f;
		f.m_averageDirFactor = 1f;
		f.m_maxFacingDelta = 720f;
		T unit = go.AddComponent<T>();
		unit.m_assetRegistryID = "UnitSprite";
		unit.m_weakAgainst = new UnitBase.WeakAgainstInfo[0];
		return unit;
	}

	/// <summary>The HUD scene as far as the steps use it: the HUD control with its pause panel, main
	/// panel and pause button, and its view model. The control only wakes: its Start, the HUD's own
	/// set-up, is not what these tests are about.</summary>
	void BuildHUD()
	{
		GameObject root = new GameObject("HUD");
		m_hud = Child("InGameHUDControl", root).AddComponent<InGameHUDControl>();
		m_hud.enabled = false;
		m_hud.m_pausePanel = Child("PausePanel", Child("Anchor", root));
		m_hud.m_pausePanel.SetActive(false);
		m_hud.m_mainHUDPanel = Child("MainPanel", root);
		m_hud.m_HUDPauseButton = Child("PauseButton", m_hud.m_mainHUDPanel);
		m_hud.m_HUDViewModel = Child("HUDViewModel", root).AddComponent<HUDViewModel>();
		m_hud.m_HUDViewModel.View = m_hud.m_HUDViewModel.gameObject.AddComponent<NguiRootContext>();
		m_hud.m_HUDViewModel.Model = m_hud;
	}

	/// <summary>The tutorial day's scene on a 20x20 navmesh: the level, the unit sprites, the zombie
	/// manager with its zombie, the overhead icons, the player at (2,0,5) facing +x with its control
	/// and collector, the spawn manager, music and the camera, whose start starts the day; then the
	/// steps.</summary>
	void BuildDay(System.Action steps)
	{
		// The project's layer matrix: attack spots meet only the level's walls.
		foreach (int layer in new[] { 0, 10, NavTargetAttackSpot.LAYER_IDX })
			Physics.IgnoreLayerCollision(layer, NavTargetAttackSpot.LAYER_IDX);
		PackedSprite sprite = Prefab("UnitSprite").AddComponent<PackedSprite>();
		sprite.animations = System.Array.ConvertAll(new[] { "idle", "walk", "run", "rise", "die", "melee" },
			a => new UVAnimation { name = a, frameCount = 4, framerate = 8f });
		GameObject zombie = Prefab("Zombie");
		zombie.layer = 10;
		zombie.AddComponent<NavTargetDetector>();
		AddUnit<InfectedZombie>(zombie, Vector3.zero).m_noticeFXPrefab = Prefab("NoticeFX");

		HUDManager icons = new GameObject("HUDManager").AddComponent<HUDManager>();
		icons.m_overheadSpritePrefab = Prefab("OverheadIcon");
		icons.m_overheadSpritePrefab.AddComponent<PackedSprite>().animations = new[] { new UVAnimation { name = "HumanIcons", frameCount = 4 } };
		LevelSetup level = new GameObject("LevelSetup").AddComponent<LevelSetup>();
		level.m_isTutorial = true;
		level.m_prefabsToInstantiate = new GameObject[0];
		level.m_musicPlayer = new GameObject("MusicControl").AddComponent<MusicControl>();
		level.m_musicPlayer.m_music = new AudioClip[0];
		new GameObject("UnitAssetRegistry").AddComponent<UnitAssetRegistry>().m_resources["UnitSprite"] = sprite.gameObject;
		LANBEVOZombieManager zm = new GameObject("LANBEVOZombieManager").AddComponent<LANBEVOZombieManager>();
		zm.m_emitter = new GameObject("Emitter").AddComponent<EmitCreeps>();
		zm.m_creepPrefabs = new[] { new LANBEVOZombieManager.CreepRec { prefab = zombie }, new LANBEVOZombieManager.CreepRec { prefab = zombie } };
		NavMesh nm = new GameObject("NavMesh").AddComponent<NavMesh>();
		nm.m_meshVerts = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 0, 20), new Vector3(20, 0, 20), new Vector3(20, 0, 0) };
		nm.m_meshEdges = new List<NavMesh.MeshEdge>();
		for (int i = 0; i < 4; i++)
			nm.m_meshEdges.Add(new NavMesh.MeshEdge { m_fromVert = i, m_toVert = (i + 1) % 4, m_fromPoly = 0, m_toPoly = -1 });
		nm.m_meshPolyEdgeIndices = new List<int> { 0, 1, 2, 3 };
		nm.m_meshPolyEdgeCounts = new List<int> { 4 };
		nm.m_firstMoveIndices = new List<int> { -1 };

		GameObject player = new GameObject("Player");
		player.tag = "Human";
		player.AddComponent<AudioSource>();
		player.AddComponent<NavTarget>().m_targetType = NavTarget.TargetType.VIP;
		m_player = AddUnit<HumanVIPPlayer>(player, new Vector3(2, 0, 5));
		m_player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		m_player.m_knockBackCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		player.AddComponent<PickupCollector>().m_radius = 1.5f;
		new GameObject("PlayerControl").AddComponent<PlayerControl>().m_miniMapArrowPrefab = Prefab("MapArrow");

		GameObject spawns = new GameObject("PizzaSpawnManager");
		spawns.AddComponent<JALVANEXResetable>();
		spawns.AddComponent<PizzaSpawnManager>();
		new GameObject("MusicPlayer").AddComponent<AudioSource>().gameObject.AddComponent<MusicPlayer>();
		GameObject cam = new GameObject("SkyCam");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		SkyCam sky = cam.AddComponent<SkyCam>();
		sky.m_audioListener = new GameObject("AudioListener").transform;
		sky.m_otherThingsToRotate = new GameObject[0];
		steps();
	}

	/// <summary>A new player's boot into the tutorial day (the splash's part): the day manager loads
	/// the tutorial level, and the day starts with the HUD loaded beside it. The player has seen the
	/// general tutorials (a civilian, a mystery box, an item), which are not in this day. The steps'
	/// panels wait for a tap from the start, and close by themselves only after a minute.</summary>
	void PlayTutorialDay(System.Action steps)
	{
		TutorialWithPanel.s_timeToClickthrough = 0f;
		TutorialWithPanel.s_timeToAutoClose = 60f;
		LANBEVO_GameInfo.StaticInitialize();
		TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Civilian_Tut, true);
		TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Powerup_Tut, true);
		TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Pickup_Item, true);
		Engine.SceneLoader = scene => scene == "empty" ? () => { } : scene == "HUD" ? BuildHUD : scene == "Tutorial" ? () => BuildDay(steps) : (System.Action)null;
		ProgressionManager pm = SingletonResource<ProgressionManager>.Instance;
		pm.StartCoroutine(pm.GotoTutorial());
		Run(1f);
		Assert.True(LevelSetup.Instance.IsLevelLive);
		Assert.True(pm.IsTutorialLevel);
	}

	/// <summary>A step as the scene holds it: inactive until the step before it is done; with a
	/// panel for a panel step.</summary>
	static T Step<T>(string name, TutorialBase next) where T : TutorialBase
	{
		T step = new GameObject(name).AddComponent<T>();
		step.gameObject.SetActive(false);
		step.m_nextTutorial = next;
		TutorialWithPanel withPanel = step as TutorialWithPanel;
		if (withPanel != null)
		{
			withPanel.m_tutorialPanel = new GameObject(name + "Panel");
			withPanel.m_tutorialPanel.SetActive(false);
		}
		return step;
	}

	/// <summary>Puts the object at the point with a trigger box of the given size.</summary>
	static T AddTrigger<T>(T on, float x, float z, float sizeX, float sizeZ) where T : Component
	{
		on.transform.position = new Vector3(x, 0, z);
		BoxCollider box = on.gameObject.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(sizeX, 1f, sizeZ);
		return on;
	}

	/// <summary>The day's first step: a line across the day at x that the player runs through.</summary>
	static void RunInStep(float x, TutorialBase next)
	{
		AddTrigger(new GameObject("RunIn").AddComponent<TutorialTrigger>(), x, 10, 1, 20).m_nextTutorial = next;
	}

	/// <summary>A tap on the screen (it closes a step's panel).</summary>
	static void Tap()
	{
		Input.SetTouches(new Touch { phase = TouchPhase.Began });
		Engine.Step(1f / 30f);
	}

	/// <summary>An animation with the one clip the code samples or plays.</summary>
	static Animation FakeAnim(string name, string clip, GameObject panel)
	{
		Animation anim = Child(name, panel).AddComponent<Animation>();
		anim.AddClip(new AnimationClip(), clip);
		return anim;
	}

	[Fact]
	public void FollowFingerStepFinishesWhenThePlayerRunsIntoItsTrigger()
	{
		TutorialFollowFinger step = null;
		TutorialTrigger next = null;
		PlayTutorialDay(() =>
		{
			next = Step<TutorialTrigger>("Next", null);
			step = AddTrigger(Step<TutorialFollowFinger>("FollowFinger", next), 10, 15, 24, 1);
			step.m_letPlayerRunTime = 30f;
			step.m_fakeFinger = Child("FakeFinger", step.m_tutorialPanel).transform;
			step.m_fakeFinger.gameObject.AddComponent<UISprite>();
			step.m_fakeFingerAnim = FakeAnim("FingerAnim", "FakeFinger", step.m_tutorialPanel);
			step.m_fakeJoypadAnim = FakeAnim("JoypadAnim", "JoystickRotate", step.m_tutorialPanel);
			step.m_fakePlayer = Child("FakePlayer", step.m_tutorialPanel).transform;
			RunInStep(10, step);
		});

		// The player runs in past the first step: the game slows to a pause and the panel shows
		// over the HUD's pause panel.
		Run(4f);
		Assert.True(step.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(step.m_tutorialPanel.activeSelf);
		Assert.Same(m_hud.m_pausePanel.transform.parent, step.m_tutorialPanel.transform.parent);
		Assert.False(m_hud.m_allowUserPause);

		// A tap closes it, and the game speeds up again.
		Tap();
		Run(3.5f);
		Assert.False(step.m_tutorialPanel.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(m_hud.m_allowUserPause);
		Assert.True(step.gameObject.activeSelf);

		// Steered up, the player runs into the step's trigger: the step is done and the next one
		// starts.
		Input.PressKey(KeyCode.UpArrow);
		Run(3f);
		Assert.False(step.gameObject.activeSelf);
		Assert.True(next.gameObject.activeSelf && next.enabled);
	}

	static Transform Spot(string name, float x, float z)
	{
		Transform t = new GameObject(name).transform;
		t.position = new Vector3(x, 0, z);
		return t;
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
		GameObject exit = null;
		PlayTutorialDay(() =>
		{
			next = Step<TutorialTrigger>("ToTheExit", null);
			step = Step<TutorialZombies>("Zombies", next);
			step.m_respawnTutorial = step;
			step.m_respawnTransform = respawn = Spot("Respawn", 3, 15);
			step.m_zombieSpawnLocations = new List<Transform> { Spot("Spawn1", 14, 12), Spot("Spawn2", 16, 12) };
			// The pan shows the player, under the camera, so it is over at once.
			step.m_target = m_player.transform;
			exit = new GameObject("Exit");
			exit.AddComponent<BoxCollider>().enabled = false;
			step.m_exit = exit;
			RunInStep(10, step);
		});

		// Past the first step: the zombies come, the panel shows them; a tap closes it and opens the exit.
		Run(4f);
		Assert.True(step.m_tutorialPanel.activeSelf);
		InfectedZombie[] first = Zombies();
		Assert.Equal(2, first.Length);
		Tap();
		Run(3.5f);
		Assert.True(exit.collider.enabled);
		Assert.False(step.gameObject.activeSelf);
		Assert.True(next.gameObject.activeSelf);

		// Bitten to death: the steps after the zombies stop, and once the die animation is over the
		// zombies are gone, the player is back at the respawn point and the zombies come again.
		m_player.TakeDamage(m_player.m_currHealth + 1f, first[0]);
		Assert.False(m_player.enabled);
		for (int i = 0; i < 300 && !m_player.enabled; i++)
			Engine.Step(1f / 30f);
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
		DeliveryLocation location = null;
		TutorialTrigger next = null;
		PlayTutorialDay(() =>
		{
			// The toppings: a line of them along the east wall, one a unit, for the ten the day needs.
			PizzaSpawnManager spawns = PizzaSpawnManager.Instance;
			spawns.m_spaceBetween = 1f;
			spawns.m_pizzaFlightTime = 0.5f;
			spawns.m_pizzaBoxPrefab = Prefab("PizzaBox");
			spawns.m_pizzaDeliveryFX = Prefab("DeliveryFX");
			GameObject pepperoni = Prefab("Pepperoni");
			pepperoni.AddComponent<SphereCollider>().isTrigger = true;
			Child("Sprite", pepperoni).AddComponent<UISprite>();
			LevelGoalItem item = pepperoni.AddComponent<LevelGoalItem>();
			item.m_ItemName = new LocalizedString("Pepperoni");
			spawns.m_goalItemTypes = new List<PickupBase> { item };
			ToppingBunch bunch = new GameObject("Bunch").AddComponent<ToppingBunch>();
			bunch.transform.position = new Vector3(19, 0, 7);
			bunch.m_toEnds = new List<Vector3> { new Vector3(0, 0, 10) };

			// The delivery spot in the north-west, its door and its trigger.
			location = AddTrigger(new GameObject("DeliveryLocation").AddComponent<DeliveryLocation>(), 10, 19.5f, 2, 2);
			location.m_door = FakeAnim("Door", "Take 001", location.gameObject);

			next = Step<TutorialTrigger>("ToTheExit", null);
			delivery = Step<TutorialDeliverPizza>("DeliverPizza", next);
			delivery.m_deliveryLocation = location;
			delivery.m_deliveryAnim = FakeAnim("FakeDeliveryAnim", "FakeDelivery", delivery.m_tutorialPanel);
			toppings = Step<TutorialPickupToppings>("PickupToppings", delivery);
			toppings.m_toppingBunch = new[] { bunch };
			RunInStep(6, toppings);
		});

		// Past the first step the toppings panel shows; closed, it lays out the toppings.
		Run(4f);
		Assert.True(toppings.m_tutorialPanel.activeSelf);
		Tap();
		Run(3.5f);
		UICollectItem goal = HUDViewModel.Instance.Context.ItemsToCollect.GetItem(0);
		Assert.Equal(10, goal.NumNeeded);
		Assert.True(toppings.gameObject.activeSelf);

		// Up along the wall through them all: the toppings step is done, the delivery panel shows.
		Input.PressKey(KeyCode.UpArrow);
		Run(6f);
		Assert.False(toppings.gameObject.activeSelf);
		Assert.True(delivery.m_tutorialPanel.activeSelf);
		Assert.False(location.enabled);

		// Closed, it opens the delivery spot; the player runs into it and the step is done two
		// seconds after the delivery.
		Tap();
		Run(3.5f);
		Assert.True(location.enabled);
		Input.PressKey(KeyCode.LeftArrow);
		for (int i = 0; i < 150 && location.enabled; i++)
			Engine.Step(1f / 30f);
		Assert.False(location.enabled);
		Assert.True(location.complete);
		Run(1.5f);
		Assert.True(delivery.gameObject.activeSelf);
		Run(1f);
		Assert.False(delivery.gameObject.activeSelf);
		Assert.True(next.gameObject.activeSelf);
	}
}
