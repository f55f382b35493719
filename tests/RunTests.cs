using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A day's run on a 60x60 square of navmesh. The player comes in through the exit in the middle of
/// the north edge and, left alone, runs south past three goal items at x 30, z 50-40 to the
/// delivery point at z 32. On days 1 and 5 the camera is turned 90 degrees, so the Up key steers
/// east and Left north.
/// </summary>
public class RunTests : GameTest
{
	GameObject m_prefabs;

	/// <summary>A prefab: a template kept under an inactive holder, so it never wakes but its copies do.</summary>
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

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	static T Trigger<T>(GameObject go) where T : Collider
	{
		T c = go.AddComponent<T>();
		c.isTrigger = true;
		return c;
	}

	static GameObject At(GameObject go, float x, float z)
	{
		go.transform.position = new Vector3(x, 0, z);
		return go;
	}

	/// <summary>An animation with clips of a second each; the first is its default.</summary>
	static Animation AnimationWith(GameObject go, params string[] clipNames)
	{
		Animation anim = go.AddComponent<Animation>();
		anim.playAutomatically = false;
		foreach (string name in clipNames)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, 1f, 1f));
			anim.AddClip(clip, name);
		}
		anim.clip = anim.GetClip(clipNames[0]);
		return anim;
	}

	static PackedSprite Sprite(GameObject go, params string[] anims)
	{
		PackedSprite sprite = go.AddComponent<PackedSprite>();
		sprite.animations = anims.Select(a => new UVAnimation { name = a, frameCount = 4, framerate = 8f }).ToArray();
		return sprite;
	}

	static Renderer Visible(GameObject go)
	{
		Renderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material((Shader)null);
		return r;
	}

	/// <summary>A sound player with one (silent) clip per category, played when asked.</summary>
	static void Sounds(GameObject go, params string[] categories)
	{
		go.AddComponent<AudioSource>();
		RandomizeCategorySound sound = go.AddComponent<RandomizeCategorySound>();
		sound.m_playOnEnable = false;
		sound.m_SoundSelection = new AudioClip[categories.Length];
		sound.m_categories = new List<string>(categories);
		sound.m_minIndex = Enumerable.Range(0, categories.Length).ToList();
	}

	static JALVANEXStoreItemUpgradable Upgrade(string powerup)
	{
		return (JALVANEXStoreItemUpgradable)SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Upg" + powerup);
	}

	/// <summary>A unit's body: a trigger with a kinematic body, a follower, and its mesh from the registry.</summary>
	static T Unit<T>(GameObject go) where T : UnitBase
	{
		Trigger<SphereCollider>(go).radius = 0.5f;
		go.AddComponent<Rigidbody>().isKinematic = true;
		NavFollower follower = go.AddComponent<NavFollower>();
		follower.m_averageDirFactor = 1f;
		follower.m_maxFacingDelta = 720f;
		T unit = go.AddComponent<T>();
		unit.m_assetRegistryID = "UnitSprite";
		unit.m_weakAgainst = new UnitBase.WeakAgainstInfo[0];
		return unit;
	}

	/// <summary>A human the infected see, with the anchor its followers walk behind.</summary>
	static T Human<T>(GameObject go) where T : HumanVIP
	{
		go.AddComponent<NavTarget>().m_targetType = NavTarget.TargetType.HUMAN;
		go.AddComponent<NavTargetDetectorDetector>();
		Child(go, "SnakeTrailBehindTarget").transform.localPosition = new Vector3(0, 0, -1.5f);
		return Unit<T>(go);
	}

	LevelSetup Level;
	HumanVIPPlayer Player;
	ExitArea Exit;
	DeliveryLocation Delivery;
	GameObject ZombiePrefab;
	MysteryBox BoxPrefab;

	static ProgressionManager PM { get { return SingletonResource<ProgressionManager>.Instance; } }

	/// <summary>
	/// The boot (the services and the sheets, loaded while the splash is up), then the day's scene
	/// with the objects the run's code looks up, built in the order their Starts need: the navmesh,
	/// the HUD's view model and icons, the level controller, the zombie manager, the pickups, the
	/// player, the exit, the scene's own extras and at last the sky camera, whose Start begins the day.
	/// </summary>
	void BuildDay(int day = 1, System.Action extra = null)
	{
		// In the layer matrix pickups and the player's collector meet only each other.
		for (int layer = 0; layer < 32; layer++)
			if (layer != PickupBase.PICKUP_LAYER)
				Physics.IgnoreLayerCollision(layer, PickupBase.PICKUP_LAYER);
		LANBEVO_GameInfo.StaticInitialize();
		Run(0.5f);
		// As the main menu does before it sends the player into a day.
		PlayerStats.Instance.m_inventory.LoadInventory();
		PM.m_startingArea = day;
		PM.AddStatThisArea(PlayerStats.TotalStat.LEVELS, day - 1);

		PackedSprite unitSprite = Sprite(Prefab("UnitSprite"), "idle", "walk", "run", "die", "melee", "flip", "shotgun");
		PackedSprite icon = Sprite(Prefab("OverheadIcon"), "HumanIcons", "InfectedIcons");
		ZombiePrefab = Prefab("Zombie");
		ZombiePrefab.layer = 10;
		ZombiePrefab.AddComponent<NavTargetDetector>();
		Unit<InfectedZombie>(ZombiePrefab).m_noticeFXPrefab = Prefab("NoticeFX");
		ZombiePrefab.GetComponent<NavFollower>().m_speed = 3f;

		GameObject shield = Prefab("Shield");
		Visible(shield);
		shield.AddComponent<Shield>().m_duration = new float[] { 3f };
		GameObject shotgun = Prefab("Shotgun");
		Sounds(shotgun, "Shoot", "Equip");
		Shotgun gun = shotgun.AddComponent<Shotgun>();
		gun.m_muzzleFlash = Child(shotgun, "MuzzleFlash");
		gun.m_rangeFinder = Visible(Child(shotgun, "RangeFinder"));
		gun.m_charges = new int[] { 3 };
		BoxPrefab = Prefab("MysteryBox").AddComponent<MysteryBox>();
		Trigger<SphereCollider>(BoxPrefab.gameObject).radius = 0.5f;
		Sounds(BoxPrefab.gameObject, "CollectSuccess", "CollectFail");
		BoxPrefab.m_allowedPowerups = new List<PowerupBase> { shield.GetComponent<Shield>(), gun };
		BoxPrefab.m_slotTime = 1f;

		LevelGoalItem goalItem = Prefab("Pepperoni").AddComponent<LevelGoalItem>();
		Trigger<SphereCollider>(goalItem.gameObject).radius = 0.5f;
		goalItem.m_ItemName = new LocalizedString("Pepperoni");
		goalItem.m_ItemNamePlural = new LocalizedString("Pepperonis");
		Child(goalItem.gameObject, "Sprite").AddComponent<UISprite>();

		Engine.BuildScene(() =>
		{
			NavMesh nm = new GameObject("NavMesh").AddComponent<NavMesh>();
			nm.m_meshVerts = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 0, 60), new Vector3(60, 0, 60), new Vector3(60, 0, 0) };
			nm.m_meshEdges = Enumerable.Range(0, 4).Select(i => new NavMesh.MeshEdge { m_fromVert = i, m_toVert = (i + 1) % 4, m_fromPoly = 0, m_toPoly = -1 }).ToList();
			nm.m_meshPolyEdgeIndices = new List<int> { 0, 1, 2, 3 };
			nm.m_meshPolyEdgeCounts = new List<int> { 4 };
			nm.m_firstMoveIndices = new List<int> { -1 };

			GameObject hud = new GameObject("HUD");
			HUDViewModel hvm = hud.AddComponent<HUDViewModel>();
			hvm.View = hud.AddComponent<NguiRootContext>();
			hvm.m_thumbAreaLoc = Child(hud, "ThumbArea").transform;
			hud.AddComponent<HUDManager>().m_overheadSpritePrefab = icon.gameObject;
			GameObject popups = new GameObject("Popups");
			popups.AddComponent<PopupViewModel>().View = popups.AddComponent<NguiRootContext>();
			popups.AddComponent<PopupManager>();

			GameObject level = new GameObject("LevelSetup");
			Level = level.AddComponent<LevelSetup>();
			Level.m_musicPlayer = level.AddComponent<MusicControl>();
			Level.m_musicPlayer.m_music = new AudioClip[0];
			Level.m_prefabsToInstantiate = new GameObject[0];
			new GameObject("UnitAssetRegistry").AddComponent<UnitAssetRegistry>().m_resources["UnitSprite"] = unitSprite.gameObject;
			LANBEVOZombieManager zm = new GameObject("LANBEVOZombieManager").AddComponent<LANBEVOZombieManager>();
			zm.m_emitter = new GameObject("Emitter").AddComponent<EmitCreeps>();
			zm.m_creepPrefabs = new[] { new LANBEVOZombieManager.CreepRec { prefab = ZombiePrefab }, new LANBEVOZombieManager.CreepRec { prefab = ZombiePrefab } };
			zm.m_pickupPrefabs = new[] { BoxPrefab.gameObject };
			zm.m_civilianPrefabs = new[] { Civilian(Prefab("Civilian")).transform.parent.gameObject };

			PizzaSpawnManager psm = new GameObject("PizzaSpawnManager").AddComponent<PizzaSpawnManager>();
			psm.m_spaceBetween = 5f;
			psm.m_goalItemTypes = new List<PickupBase> { goalItem };
			psm.m_pizzaFlightTime = 0.5f;
			psm.m_pizzaBoxPrefab = Prefab("PizzaBox");
			psm.m_pizzaDeliveryFX = Prefab("DeliveryFX");
			psm.m_itemCratePrefab = Prefab("ItemCrate");
			At(new GameObject("Bunch"), 30, 50).AddComponent<ToppingBunch>().m_toEnds = new List<Vector3> { new Vector3(0, 0, -10) };
			GameObject delivery = At(new GameObject("Delivery"), 30, 32);
			delivery.layer = PickupBase.PICKUP_LAYER;
			Trigger<BoxCollider>(delivery).size = new Vector3(4, 4, 4);
			Delivery = delivery.AddComponent<DeliveryLocation>();
			Delivery.m_door = AnimationWith(Child(delivery, "Door"), "Take 001");

			Player = Human<HumanVIPPlayer>(new GameObject("Player"));
			Player.gameObject.AddComponent<AudioSource>();
			Player.gameObject.AddComponent<PickupCollector>();

			GameObject exit = At(new GameObject("Exit"), 30, 60);
			Trigger<BoxCollider>(exit).size = new Vector3(10, 4, 4);
			Exit = exit.AddComponent<ExitArea>();
			Exit.m_enterOffmapDistance = 6f;
			GameObject gate = Child(exit, "Gate");
			Exit.m_gateTrigger = gate.AddComponent<ExitGateTrigger>();
			Exit.m_gateTrigger.m_gateMesh = Child(gate, "GateMesh");
			AnimationWith(Exit.m_gateTrigger.m_gateMesh, "GateOpenAnim");
			Exit.m_gateTrigger.m_entranceCollider = Trigger<BoxCollider>(gate);
			Exit.m_gateTrigger.m_exitCollider = Trigger<BoxCollider>(gate);

			if (extra != null)
				extra();

			GameObject cam = new GameObject("SkyCam");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			SkyCam sky = cam.AddComponent<SkyCam>();
			sky.m_otherThingsToRotate = new GameObject[0];
			sky.m_audioListener = Child(cam, "AudioListener").transform;
			sky.m_rageFXPrefab = Prefab("RageFX");
			sky.m_miniMapCamera = Child(cam, "MiniMap").AddComponent<MiniMapCam>();
			sky.m_miniMapCamera.gameObject.AddComponent<Camera>();
			new GameObject("PlayerControl").AddComponent<PlayerControl>().m_miniMapArrowPrefab = Prefab("MapArrow");
		});
	}

	/// <summary>Runs until the player has come in through the gate and has control.</summary>
	void RunUntilInControl()
	{
		for (int i = 0; i < 300 && !Level.HasControl; i++)
			Engine.Step(1f / 30f);
		Assert.True(Level.HasControl);
	}

	[Fact]
	public void ManualStartBringsThePlayerInAndStartsTheDayThenRageComes()
	{
		BuildDay();
		Engine.Step(1f / 30f);
		Assert.True(Level.IsLevelLive);
		Assert.Same(Exit, Level.m_entry);
		Assert.False(Level.HasControl);
		// Placed outside the entry, facing in.
		Assert.True(Player.transform.position.z > 60f);
		Assert.True(Vector3.Angle(Player.transform.forward, Vector3.back) < 1f);

		RunUntilInControl();
		Run(2f);
		Assert.True(Level.m_LevelTimer > 2f);
		Assert.True(Level.m_elapsedTime > 1.9f);
		Assert.True(LANBEVOZombieManager.Instance.NumZombies >= 10);
		Assert.False(Level.IsRaging);

		// Rage starts once the time under control passes RageStart.
		Level.m_rageStart = Level.m_elapsedTime + 1f - PlayerStats.Instance.GetStatBonus(AffectedStat.Stat.TIME);
		Run(0.5f);
		Assert.False(Level.IsRaging);
		Run(1f);
		Assert.True(Level.IsRaging);
		Assert.Equal(Level.m_rageMaxDamage, Level.RageDamage);
		Assert.True(Level.RageSpeed > 0f);
	}

	[Fact]
	public void CollectingTheGoalItemsOpensADeliveryPointAndDeliveringPaysAndOpensTheExit()
	{
		bool exitUnlocked = false;
		PizzaSpawnManager.s_onLevelExitUnlockedEvent += () => exitUnlocked = true;
		BuildDay();
		RunUntilInControl();
		Assert.Equal(3, PizzaSpawnManager.Instance.NumNeeded("Pepperoni(Clone)"));
		Assert.False(Delivery.enabled);

		// Past the three items (z 50-40).
		Run(3.6f);
		Assert.True(PizzaSpawnManager.Instance.CollectedEnough("Pepperoni(Clone)"));
		Assert.True(Delivery.enabled);
		Assert.False(Exit.collider.enabled);

		// At the delivery point (z 32).
		Run(1.5f);
		Assert.True(Delivery.complete);
		Assert.False(Delivery.enabled);
		Assert.Equal(3 * LANBEVO_GameInfo.SC_per_DeliveredGoalItem, PickupCollector.m_staticcoins);
		Assert.Equal(1, Player.Collector.NumDelivered);
		Assert.True(exitUnlocked);
		Assert.True(Exit.collider.enabled);
		Assert.True(Exit.m_gateTrigger.m_gateMesh.animation.IsPlaying("GateOpenAnim"));
	}

	/// <summary>A civilian waiting to be picked up: the pickup holding its VIP.</summary>
	static HumanVIP Civilian(float x, float z)
	{
		return Civilian(At(new GameObject("Civilian"), x, z));
	}

	static HumanVIP Civilian(GameObject pickup)
	{
		Trigger<SphereCollider>(pickup).radius = 0.5f;
		CivilianPickup cp = pickup.AddComponent<CivilianPickup>();
		cp.m_vip = Human<HumanVIP>(Child(pickup, "VIP"));
		return cp.m_vip;
	}

	[Fact]
	public void ThePlayerEnteringTheOpenExitSavesTheFollowersAndEndsTheDay()
	{
		HumanVIP civ = null;
		int transitions = 0;
		ProgressionManager.s_onTransitionLevelEvent += () => transitions++;
		BuildDay(1, () => civ = Civilian(30, 54));
		RunUntilInControl();
		Run(1.5f);
		Assert.True(civ.IsFollowing);
		Level.ChooseExit();

		// Left steers north, back to the exit.
		Input.SetKey(KeyCode.LeftArrow, true);
		for (int i = 0; i < 150 && !Level.AreaEnded; i++)
			Engine.Step(1f / 30f);
		Input.SetKey(KeyCode.LeftArrow, false);
		Assert.True(Level.AreaEnded);
		Assert.False(Level.HasControl);
		Assert.Equal(1, PM.GetStatThisArea(PlayerStats.TotalStat.CIVILIANS_SAVED));
		Assert.True(civ.IsInvicible);

		// The day ends three seconds later.
		Run(2.5f);
		Assert.Equal(0, transitions);
		Run(1f);
		Assert.Equal(1, transitions);
	}

	static T Pickup<T>(float x, float z) where T : PickupBase
	{
		GameObject go = At(new GameObject(typeof(T).Name), x, z);
		Trigger<SphereCollider>(go).radius = 0.5f;
		return go.AddComponent<T>();
	}

	[Fact]
	public void ACoinAddsItsValueToTheRunsCoinsAndTheMagnetPullsPickupsIn()
	{
		Coin near = null, far = null;
		BuildDay(1, () =>
		{
			near = Pickup<Coin>(33, 50);
			far = Pickup<Coin>(35, 50);
		});
		near.value = 5;
		Player.Collector.m_radius = 3f;
		PlayerStats.Instance.SetBaseStat(AffectedStat.Stat.COIN_VALUE, 2f);
		RunUntilInControl();
		Run(2.5f);

		// The magnet (3 wide) reached the coin 3 to the side, not the one 5 to the side.
		Assert.True(near == null);
		Assert.False(far == null);
		Assert.Equal(10, PickupCollector.m_staticcoins);
	}

	/// <summary>A mystery box that holds only the given powerup.</summary>
	MysteryBox BoxWith(PowerupBase powerup, float x, float z)
	{
		MysteryBox box = At((GameObject)Object.Instantiate(BoxPrefab.gameObject), x, z).GetComponent<MysteryBox>();
		box.m_allowedPowerups = new List<PowerupBase> { powerup };
		return box;
	}

	[Fact]
	public void AMysteryBoxAppliesItsPowerupToThePlayer()
	{
		SpeedBoost boost = Prefab("SpeedBoost").AddComponent<SpeedBoost>();
		boost.m_speedCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		boost.m_fxPrefab = Prefab("Trail");
		boost.m_fxPrefab.AddComponent<TrailRenderer>();
		boost.m_killBox = Child(boost.gameObject, "KillBox");
		BuildDay(1, () => BoxWith(boost, 30, 52));
		boost.m_upgradeItem = Upgrade("SpeedBoost");
		// The box offers only the powerups the player has unlocked in the store.
		boost.m_upgradeItem.Unlock();
		RunUntilInControl();
		Run(1.5f);
		Assert.True(MysteryBox.s_powerupSlotActive);
		Run(1f);

		SpeedBoost applied = PowerupBase.s_currentPowerup as SpeedBoost;
		Assert.NotNull(applied);
		Assert.True(applied.Applied);
		Assert.Same(Player.transform, applied.transform.parent);
		Assert.Equal(2f, Player.MyFollower.m_logicSpeedScale);
		Assert.True(Object.FindObjectsOfType(typeof(MysteryBox)).Length == 0);
	}

	[Fact]
	public void AShieldAbsorbsDamageAndThenExpires()
	{
		// The player comes in with a shield (3 s in this scene's box).
		BuildDay();
		RunUntilInControl();
		Shield shield = PowerupBase.s_currentPowerup as Shield;
		Assert.NotNull(shield);
		float health = Player.m_currHealth;
		Player.TakeDamage(5f, null);
		Assert.Equal(health, Player.m_currHealth);
		float left, total;
		Player.GetShieldParams(out left, out total);
		Assert.Equal(shield.m_damageConsumed, total);

		Run(2.5f);
		Assert.True(shield == null);
		Player.GetShieldParams(out left, out total);
		Assert.Equal(0f, total);
		health = Player.m_currHealth;
		Player.TakeDamage(5f, null);
		Assert.Equal(health - 5f, Player.m_currHealth);
	}

	[Fact]
	public void ABombKillsTheZombiesInItsBlast()
	{
		Bomb bomb = Prefab("Bomb").AddComponent<Bomb>();
		// It draws the zombies to it as a target.
		bomb.gameObject.AddComponent<NavTarget>();
		bomb.m_ntdd = bomb.gameObject.AddComponent<NavTargetDetectorDetector>();
		bomb.m_renderPrefab = Prefab("BombMesh");
		bomb.m_explosionEffectPrefab = Prefab("Explosion");
		BuildDay(1, () => BoxWith(bomb, 30, 52));
		bomb.m_upgradeItem = Upgrade("Bomb");
		bomb.m_upgradeItem.Unlock();
		RunUntilInControl();
		Run(2.5f);
		Bomb dropped = Object.FindObjectOfType(typeof(Bomb)) as Bomb;
		Assert.NotNull(dropped);
		Vector3 at = dropped.transform.position;
		EmitCreeps emitter = LANBEVOZombieManager.Instance.m_emitter;
		List<InfectedZombie> near = new List<InfectedZombie>();
		foreach (Vector3 offset in new[] { new Vector3(6, 0, 0), new Vector3(-6, 0, 0), new Vector3(0, 0, 8) })
		{
			emitter.transform.position = at + offset;
			near.Add(emitter.EmitCreep(ZombiePrefab).GetComponent<InfectedZombie>());
		}
		int killed = PM.GetStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED);

		Run(2.5f);
		Assert.True(dropped == null);
		Assert.All(near, z => Assert.True(z == null || z.m_currHealth <= 0f));
		Assert.True(PM.GetStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED) >= killed + 3);
	}

	[Fact]
	public void ASteeringKeyMovesThePlayerAlongTheNavmeshAndTheCameraFollows()
	{
		BuildDay();
		RunUntilInControl();
		Vector3 start = Player.transform.position;

		// With the camera turned 90 degrees, Up is east.
		Input.SetKey(KeyCode.UpArrow, true);
		Run(1f);
		Vector3 moved = Player.transform.position - start;
		Assert.True(moved.x > 3f && Mathf.Abs(moved.z) < 1.5f, "moved " + moved);
		Transform cam = SkyCam.Instance.transform;
		Assert.Equal(Player.transform.position.x, cam.position.x, 2);
		Assert.Equal(Player.transform.position.z, cam.position.z, 2);

		// The east edge of the mesh holds it.
		Run(6f);
		Input.SetKey(KeyCode.UpArrow, false);
		Assert.InRange(Player.transform.position.x, 58f, 60f);
		Assert.True(NavMesh.Instance.OnMeshPoly(Player.transform.position));
	}

	[Fact]
	public void OnAKillTargetDayTheExitOpensWhenTheTargetIsReached()
	{
		// Day 5: 12 kills, and the box inside the entry holds that day's shotgun.
		BuildDay(5);
		RunUntilInControl();
		Assert.Equal(12, PopupViewModel.Instance.Context.KillAmount);
		UICollectItem kills = HUDViewModel.Instance.Context.ItemsToCollect.GetItem(0);
		Assert.Equal(12, kills.NumNeeded);
		for (int i = 0; i < 300 && !(PowerupBase.s_currentPowerup is Shotgun); i++)
			Engine.Step(1f / 30f);
		Assert.IsType<Shotgun>(PowerupBase.s_currentPowerup);
		Assert.False(Exit.collider.enabled);

		// Twelve zombies ahead of the player.
		EmitCreeps emitter = LANBEVOZombieManager.Instance.m_emitter;
		Vector3 at = Player.transform.position;
		for (int i = 0; i < 12; i++)
		{
			emitter.transform.position = at + new Vector3(i % 4 * 2 - 3, 0, -8 - i / 4 * 2);
			emitter.EmitCreep(ZombiePrefab);
		}
		Run(2f);
		Assert.True(Exit.collider.enabled);
		Assert.Equal("12", kills.NumCollected);
		Assert.True(PM.GetStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED) >= 12);
	}

	[Fact]
	public void TheCollectAllCheatKeyWorksOnlyInAQABuild()
	{
		BuildDay();
		RunUntilInControl();
		Input.PressKey(KeyCode.E);
		Run(0.1f);
		Assert.False(LANBEVODebug.Exists());
		Assert.False(PizzaSpawnManager.Instance.CollectedEnough("Pepperoni(Clone)"));

		Restart();
		AndroidDevice.Settings["android.content.pm.PackageInfo.versionName"] = "1.0.0_QA";
		BuildDay();
		RunUntilInControl();
		Input.PressKey(KeyCode.E);
		Run(0.1f);
		Assert.True(PizzaSpawnManager.Instance.CollectedEnough("Pepperoni(Clone)"));
		Assert.True(Delivery.enabled);
	}

	[Fact]
	public void SearchingABuildingGivesAnItem()
	{
		Room room = null;
		BuildDay(1, () =>
		{
			// The building's door on the way in.
			Trigger<BoxCollider>(At(new GameObject("BuildingDoor"), 30, 54)).size = new Vector3(4, 4, 2);
			GameObject.Find("BuildingDoor").AddComponent<BuildingSearchTrigger>();
			// The HUD's controller, with its building search panel holding one room.
			InGameHUDControl hud = Child(new GameObject("HUDRoot"), "InGameHUD").AddComponent<InGameHUDControl>();
			hud.m_HUDViewModel = HUDViewModel.Instance;
			hud.m_healthRing = Visible(Child(hud.gameObject, "HealthRing"));
			hud.m_newDayStartPanel = Child(hud.gameObject, "NewDay");
			hud.m_newDayAnim = AnimationWith(hud.m_newDayStartPanel, "AreaCompleteAnimEnter", "AreaCompleteAnimExit");
			hud.m_buildingSearchPanel = Child(hud.gameObject, "BuildingSearch");
			hud.m_buildingSearchPanel.SetActive(false);
			Building building = hud.m_buildingSearchPanel.AddComponent<Building>();
			building.m_hvm = hud.m_HUDViewModel;
			building.m_timeRemaining = 20f;
			room = Child(hud.m_buildingSearchPanel, "Room").AddComponent<Room>();
			room.m_searchTime = 2f;
			Visible(Child(room.gameObject, "Tint"));
			building.m_rooms = new List<Room> { room };
			UIButtonMessage tap = room.gameObject.AddComponent<UIButtonMessage>();
			tap.target = room.gameObject;
			tap.functionName = "StartSearch";
			foreach (string tutorial in new[] { "Civilian", "CivilianEndless", "Powerup", "Item" })
				typeof(LevelSetup).GetField("m_tutorial" + tutorial).SetValue(Level, Prefab("Tutorial" + tutorial));
		});
		InventoryItem got = null;
		Room.s_onItemGet = (item, pos) => got = item;
		RunUntilInControl();
		Run(1f);
		Assert.False(Player.gameObject.activeSelf);
		Assert.True(room.gameObject.activeInHierarchy);

		int items = PlayerStats.Instance.m_inventory.NumItems;
		room.SendMessage("OnClick");
		Run(3.5f);
		Assert.True(room.IsSearched);
		Assert.NotNull(got);
		Assert.Equal(items + 1, PlayerStats.Instance.m_inventory.NumItems);
	}
}
