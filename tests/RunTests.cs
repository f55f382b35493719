using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static DayScene;

/// <summary>
/// A day's run in the start's day scene (example/DayScene.cs): the player comes in through the exit
/// in the middle of the north edge and, left alone, runs south past three goal items at x 30,
/// z 50-40 to the delivery point at z 32. On days 1 and 5 the camera is turned 90 degrees, so the
/// Up key steers east, Left north and Down west; on day 2 it is turned 180 degrees, so Down steers
/// north.
/// </summary>
public class RunTests : GameTest
{
	static JALVANEXStoreItemUpgradable Upgrade(string powerup)
	{
		return (JALVANEXStoreItemUpgradable)SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Upg" + powerup);
	}

	static ProgressionManager PM { get { return SingletonResource<ProgressionManager>.Instance; } }

	LevelSetup Level;
	HumanVIPPlayer Player;
	ExitArea Exit;
	DeliveryLocation Delivery;
	GameObject ZombiePrefab;

	/// <summary>
	/// The boot (the services and the sheets, loaded while the splash is up, and the inventory and the
	/// HUD scene, as the main menu loads them), then the given day's scene as the start builds it, with
	/// the test's own objects. The first frame begins the day.
	/// </summary>
	void BuildDay(int day = 1, System.Action extra = null)
	{
		LoadDay(day, extra);
		Level = LevelSetup.Instance;
		Player = Level.GetPlayer();
		Exit = (ExitArea)Object.FindObjectOfType(typeof(ExitArea));
		Delivery = (DeliveryLocation)Object.FindObjectOfType(typeof(DeliveryLocation));
		ZombiePrefab = LANBEVOZombieManager.Instance.m_creepPrefabs[0].prefab;
	}

	/// <summary>The name of the goal items the day spawned (a type of the scene's, picked at random).</summary>
	static string Goal { get { return ((LevelGoalItem)Object.FindObjectOfType(typeof(LevelGoalItem))).name; } }

	/// <summary>Zombies sent out by the zombie manager's emitter at the given offsets from the point.</summary>
	List<InfectedZombie> EmitZombies(Vector3 at, params Vector3[] offsets)
	{
		EmitCreeps emitter = LANBEVOZombieManager.Instance.m_emitter;
		List<InfectedZombie> zombies = new List<InfectedZombie>();
		foreach (Vector3 offset in offsets)
		{
			emitter.transform.position = at + offset;
			zombies.Add(emitter.EmitCreep(ZombiePrefab).GetComponent<InfectedZombie>());
		}
		return zombies;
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
		string goal = Goal;
		Assert.Equal(3, PizzaSpawnManager.Instance.NumNeeded(goal));
		Assert.False(Delivery.enabled);

		// Past the three items (z 50-40).
		Run(3.6f);
		Assert.True(PizzaSpawnManager.Instance.CollectedEnough(goal));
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

	[Fact]
	public void ThePlayerEnteringTheOpenExitSavesTheFollowersAndEndsTheDay()
	{
		HumanVIP civ = null;
		int transitions = 0;
		ProgressionManager.s_onTransitionLevelEvent += () => transitions++;
		BuildDay(1, () => civ = Civilian(At(new GameObject("Civilian"), 30, 54)));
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

	[Fact]
	public void ACoinPaysItsValueAndTheMagnetPullsPickupsIn()
	{
		BuildDay();
		// The scene's coins east of the way: 3 and 5 to the side of it.
		Coin[] coins = (Coin[])Object.FindObjectsOfType(typeof(Coin));
		Coin near = coins.Single(c => c.transform.position.x == 33f);
		Coin far = coins.Single(c => c.transform.position.x == 35f);
		Player.Collector.m_radius = 3f;
		RunUntilInControl();
		Run(2.5f);

		// The magnet (3 wide) reached the coin 3 to the side, not the one 5 to the side.
		Assert.True(near == null);
		Assert.False(far == null);
		Assert.Equal(5, PickupCollector.m_staticcoins);
	}

	/// <summary>A copy of the scene's mystery box that gives only its powerup of the given kind.</summary>
	static MysteryBox BoxWith<T>(float x, float z) where T : PowerupBase
	{
		GameObject prefab = LANBEVOZombieManager.Instance.m_pickupPrefabs[0];
		MysteryBox box = At((GameObject)Object.Instantiate(prefab), x, z).GetComponent<MysteryBox>();
		box.m_allowedPowerups = box.m_allowedPowerups.FindAll(p => p.GetType() == typeof(T));
		return box;
	}

	/// <summary>Runs until the player touches a box and its spin is over.</summary>
	static void RunThroughABox()
	{
		for (int i = 0; i < 120 && !MysteryBox.s_powerupSlotActive; i++)
			Engine.Step(1f / 30f);
		Assert.True(MysteryBox.s_powerupSlotActive);
		for (int i = 0; i < 60 && MysteryBox.s_powerupSlotActive; i++)
			Engine.Step(1f / 30f);
		Assert.False(MysteryBox.s_powerupSlotActive);
	}

	[Fact]
	public void AMysteryBoxAppliesItsPowerupToThePlayer()
	{
		// Boxes on the way in with a health pack and a speed boost; the box offers only the
		// powerups the player has unlocked in the store.
		MysteryBox healthBox = null;
		BuildDay(1, () =>
		{
			healthBox = BoxWith<HealthPack>(30, 52);
			BoxWith<SpeedBoost>(30, 40);
		});
		HealthPack pack = (HealthPack)healthBox.m_allowedPowerups[0];
		Upgrade("HealthPack").Unlock();
		Upgrade("SpeedBoost").Unlock();
		RunUntilInControl();

		// The spin takes away the shield he came in with; hurt while it spins, he is healed by the
		// pack when it ends.
		for (int i = 0; i < 120 && !MysteryBox.s_powerupSlotActive; i++)
			Engine.Step(1f / 30f);
		Player.TakeDamage(30f, null);
		float hurt = 0f;
		for (int i = 0; i < 60 && MysteryBox.s_powerupSlotActive; i++)
		{
			hurt = Player.m_currHealth;
			Engine.Step(1f / 30f);
		}
		Assert.InRange(Player.m_currHealth - hurt, pack.healthAmount - 0.5f, pack.healthAmount);
		Assert.True(healthBox == null);

		// The boost runs him at twice his speed, with its trail behind him.
		RunThroughABox();
		SpeedBoost applied = PowerupBase.s_currentPowerup as SpeedBoost;
		Assert.NotNull(applied);
		Assert.True(applied.Applied);
		Assert.Same(Player.transform, applied.transform.parent);
		Assert.NotNull(Player.GetComponentInChildren<TrailRenderer>());
		Engine.Step(1f / 30f);
		Assert.Equal(2f, Player.MyFollower.m_logicSpeedScale);
	}

	[Fact]
	public void AShieldAbsorbsHitsAndBitesAsTheyComeAndThenExpires()
	{
		// The player comes in with a shield for 2.5 s (the box's lasts 3 s).
		BuildDay();
		RunUntil(() => PowerupBase.s_currentPowerup is Shield, 5f);
		Shield shield = (Shield)PowerupBase.s_currentPowerup;
		float applied = Time.time;
		RunUntilInControl();
		float health = Player.m_currHealth;
		Player.TakeDamage(5f, null);
		Assert.Equal(health, Player.m_currHealth);
		float left, total;
		Player.GetShieldParams(out left, out total);
		Assert.Equal(shield.m_damageConsumed, total);
		// A bite deals its damage per second a frame at a time: bites of 2 a second for half a second
		// take about 1 off the shield, and nothing off his health.
		for (int i = 0; i < 15; i++)
		{
			Player.TakeDamagePerSecond(2f, null);
			Engine.Step(1f / 30f);
		}
		float bitten;
		Player.GetShieldParams(out bitten, out total);
		Assert.InRange(left - bitten, 0.9f, 1.1f);
		Assert.Equal(health, Player.m_currHealth);

		RunUntil(() => shield == null, 3f);
		Assert.InRange(Time.time - applied, 2.4f, 2.6f);
		Player.GetShieldParams(out left, out total);
		Assert.Equal(0f, total);
		health = Player.m_currHealth;
		Player.TakeDamage(5f, null);
		Assert.Equal(health - 5f, Player.m_currHealth);
	}

	[Fact]
	public void GoopSlowsTheZombiesInItAndABombKillsTheZombiesInItsBlast()
	{
		BuildDay(1, () =>
		{
			BoxWith<Goop>(30, 52);
			BoxWith<Bomb>(30, 36);
		});
		Upgrade("Goop").Unlock();
		Upgrade("Bomb").Unlock();
		RunUntilInControl();
		EmitCreeps emitter = LANBEVOZombieManager.Instance.m_emitter;

		// The goop spreads where the player took it; the zombies in it go at half speed.
		RunThroughABox();
		Goop goop = Object.FindObjectOfType(typeof(Goop)) as Goop;
		Assert.NotNull(goop);
		List<NavFollower> slowed = new List<NavFollower>();
		foreach (Vector3 offset in new[] { new Vector3(5, 0, 0), new Vector3(-5, 0, 0) })
		{
			emitter.transform.position = goop.transform.position + offset;
			slowed.Add(emitter.EmitCreep(ZombiePrefab).GetComponent<NavFollower>());
		}
		Run(0.2f);
		Assert.All(slowed, z => Assert.Equal(goop.m_speedMult, z.m_logicSpeedScale));

		// The next box ends it, and they go at their speed again.
		for (int i = 0; i < 120 && !MysteryBox.s_powerupSlotActive; i++)
			Engine.Step(1f / 30f);
		Assert.True(goop == null);
		Assert.All(slowed, z => Assert.Equal(1f, z.m_logicSpeedScale));

		// That box drops a bomb, which draws the zombies in and kills those in its blast.
		RunThroughABox();
		Bomb dropped = Object.FindObjectOfType(typeof(Bomb)) as Bomb;
		Assert.NotNull(dropped);
		Vector3 at = dropped.transform.position;
		List<InfectedZombie> near = new List<InfectedZombie>();
		foreach (Vector3 offset in new[] { new Vector3(6, 0, 0), new Vector3(-6, 0, 0), new Vector3(0, 0, 8) })
		{
			emitter.transform.position = at + offset;
			near.Add(emitter.EmitCreep(ZombiePrefab).GetComponent<InfectedZombie>());
		}
		int killed = PM.GetStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED);

		// Its fuse is two seconds, its blast half a second.
		Run(3f);
		Assert.True(dropped == null);
		Assert.All(near, z => Assert.True(z == null || z.m_currHealth <= 0f));
		Assert.True(PM.GetStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED) >= killed + 3);
	}

	[Fact]
	public void ANewPlayersBoxGivesThePistolWhichLocksOnAndShootsTheZombieAhead()
	{
		// The box as the scene holds it: the other powerups are still locked in the store.
		BuildDay(1, () => At((GameObject)Object.Instantiate(LANBEVOZombieManager.Instance.m_pickupPrefabs[0]), 30, 52));
		RunUntilInControl();
		RunThroughABox();
		Pistol pistol = PowerupBase.s_currentPowerup as Pistol;
		Assert.NotNull(pistol);
		Assert.Equal("pistol", Player.m_overrideRun);

		// A zombie just ahead of him: a quarter of a second to lock on, then a shot.
		EmitCreeps emitter = LANBEVOZombieManager.Instance.m_emitter;
		emitter.transform.position = Player.transform.position + Player.transform.forward * 3f;
		InfectedZombie ahead = emitter.EmitCreep(ZombiePrefab).GetComponent<InfectedZombie>();
		Run(0.5f);
		Assert.True(ahead.m_currHealth <= 0f);
		Assert.Equal(pistol.m_charges[0] - 1, pistol.ChargesLeft);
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
		// Day 5: 12 kills, and the box inside the entry holds that day's shotgun. The popups, kept
		// from the main menu, tell of the target.
		BuildDay(5, () =>
		{
			GameObject popups = new GameObject("Popups");
			popups.AddComponent<PopupViewModel>().View = popups.AddComponent<NguiRootContext>();
			popups.AddComponent<PopupManager>();
		});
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
		Assert.False(PizzaSpawnManager.Instance.CollectedEnough(Goal));

		Restart();
		AndroidDevice.Settings["android.content.pm.PackageInfo.versionName"] = "1.0.0_QA";
		BuildDay();
		RunUntilInControl();
		Input.PressKey(KeyCode.E);
		Run(0.1f);
		Assert.True(PizzaSpawnManager.Instance.CollectedEnough(Goal));
		Assert.True(Delivery.enabled);
	}

	[Fact]
	public void WalkingIntoTheBuildingOpensItsSearchAndARoomTappedGivesAnItemAndLeaveEndsIt()
	{
		BuildDay();
		InventoryItem got = null;
		Room.s_onItemGet = (item, pos) => got = item;
		RunUntilInControl();
		// Down steers west, into the door of the building at x 20.
		Input.PressKey(KeyCode.DownArrow);
		RunUntil(() => !Player.gameObject.activeSelf, 3f);
		Assert.True(Player.transform.position.x < 23f);
		// The HUD's building search panel is up.
		GameObject search = InGameHUDControl.Instance.m_buildingSearchPanel;
		Room room = search.GetComponentInChildren<Room>();
		Assert.True(room.gameObject.activeInHierarchy);

		int items = PlayerStats.Instance.m_inventory.NumItems;
		UICamera.Click(room.gameObject);
		Run(3.5f);
		Assert.True(room.IsSearched);
		Assert.NotNull(got);
		Assert.Equal(items + 1, PlayerStats.Instance.m_inventory.NumItems);
		UICamera.Click(search.transform.Find("Leave").gameObject);
		Assert.False(search.activeSelf);
		Assert.True(Player.gameObject.activeSelf);
	}

	[Fact]
	public void ZombiesBiteThePlayerUntilHeDies()
	{
		BuildDay();
		RunUntilInControl();
		// Left alone, he runs on into the south edge and stands there; zombies all round him.
		RunUntil(() => Player.transform.position.z < 0.5f, 15f);
		EmitZombies(Player.transform.position, new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 0, 1),
			new Vector3(1, 0, 1), new Vector3(-1, 0, 1), new Vector3(0, 0, 2));
		RunUntil(() => Level.AreaEnded, 15f);
		Assert.True(Player.m_currHealth <= 0f);
		Assert.False(Level.HasControl);
		Assert.Equal(1, PM.GetStatThisArea(PlayerStats.TotalStat.DEATHS));
	}

	[Fact]
	public void ASoundGroupPlaysUpToItsCapAtOnceAndAgainOnceItsSoundsHavePlayed()
	{
		BuildDay();
		AudioClip vo = AudioClip.Create("VO", 44100, 1, 44100, false, false);
		for (int i = 0; i < 3; i++)
			Assert.True(SFXCountCap.PlayOneShot(SFXCountCap.eCapGroups.VO, Player.gameObject, vo));
		Assert.False(SFXCountCap.PlayOneShot(SFXCountCap.eCapGroups.VO, Player.gameObject, vo));
		Run(1.1f);
		Assert.True(SFXCountCap.PlayOneShot(SFXCountCap.eCapGroups.VO, Player.gameObject, vo));

		// A clip of no length frees its slot at the next frame.
		AudioClip blank = AudioClip.Create("Blank", 0, 1, 44100, false, false);
		Assert.True(SFXCountCap.PlayOneShot(SFXCountCap.eCapGroups.SPAWN, Player.gameObject, blank));
		Run(0.1f);
		Assert.True(SFXCountCap.PlayOneShot(SFXCountCap.eCapGroups.SPAWN, Player.gameObject, blank));
	}

	[Fact]
	public void ACivilianSpawnedInTheDayIsBittenAndRisesAsAZombie()
	{
		BuildDay();
		RunUntilInControl();
		CivilianPickup civ = null;
		RunUntil(() => (civ = (CivilianPickup)Object.FindObjectOfType(typeof(CivilianPickup))) != null, 15f);
		HumanVIP vip = civ.m_vip;
		Vector3 at = vip.transform.position;
		EmitCreeps emitter = LANBEVOZombieManager.Instance.m_emitter;
		List<InfectedZombie> biters = EmitZombies(at, new Vector3(0.8f, 0, 0), new Vector3(-0.8f, 0, 0));
		int emitted = emitter.NumEmitted;

		Run(1f);
		Assert.True(vip.m_currHealth < vip.Health);
		// A second after its death it is gone, and a zombie of its killer's kind stands there.
		RunUntil(() => vip == null, 5f);
		Assert.Equal(emitted + 1, emitter.NumEmitted);
		Assert.Contains((InfectedZombie[])Object.FindObjectsOfType(typeof(InfectedZombie)), z => !biters.Contains(z) && (z.transform.position - at).magnitude < 1f);
	}

	[Fact]
	public void TheCrateADeliveryThrowsFromDay2LandsAndIsPickedUpForAnItem()
	{
		BuildDay(2);
		// A player past the tutorial's shop and equip steps (the crates come from then on), with a
		// magnet 3 wide.
		while (TutorialManager.CurrentState < TutorialManager.eState.NoobOfferWaitDay2)
			TutorialManager.CompleteTutorial(TutorialManager.CurrentState);
		Player.Collector.m_radius = 3f;
		RunUntilInControl();
		RunUntil(() => Delivery.complete, 8f);
		ItemPickup crate = null;
		RunUntil(() => (crate = (ItemPickup)Object.FindObjectOfType(typeof(ItemPickup))) != null, 2f);
		Assert.False(crate.collider.enabled);

		// Landed 4 above the ground near the delivery.
		RunUntil(() => crate.collider.enabled, 2f);
		Assert.Equal(4f, crate.transform.position.y, 3);

		// Back north (on day 2 the camera is turned 180 degrees, so Down steers north), the
		// player picks it up.
		Input.PressKey(KeyCode.DownArrow);
		RunUntil(() => crate == null, 5f);
		// Its item waits on the HUD for the day's results; its sprite flies to the HUD's item label,
		// whose punch then ends.
		Assert.Equal(1, HUDViewModel.Instance.Context.InvItemsPickedUp);
		Assert.NotNull(HUDViewModel.Instance.Context.InvItemPickedUpItem.ItemData);
		InGameHUDControl hud = InGameHUDControl.Instance;
		RunUntil(() => hud.m_uiCamera.transform.Find("ItemCollectSprite(Clone)") == null, 3f);
		Run(1.1f);
		Assert.Equal(Vector3.one, hud.m_itemCollectLabel.GetComponentInChildren<UISprite>().transform.localScale);
	}

	/// <summary>The goal items listed on the HUD.</summary>
	static List<UICollectItem> Goals()
	{
		EZData.Collection<UICollectItem> list = HUDViewModel.Instance.Context.ItemsToCollect;
		return Enumerable.Range(0, list.Count).Select(i => list.GetItem(i)).ToList();
	}

	[Fact]
	public void Day4AndAnEndlessRunsDifficultyStepsSpawnAsManyGoalTypesAsTheSheetAsks()
	{
		// Day 4 asks for two, which the player runs past on his way in; delivered, they open the exit.
		BuildDay(4);
		RunUntilInControl();
		Assert.Equal(2, Goals().Select(g => g.ItemName).Distinct().Count());
		RunUntil(() => Exit.collider.enabled, 8f);

		// An endless run starts at day 1's one, and each difficulty step (the delivery of all the
		// goals chooses one) goes three days on: day 4's two, delivered, step on to day 7's two.
		Restart();
		PM.IsEndlessMode = true;
		BuildDay();
		RunUntilInControl();
		Assert.Single(Goals());
		Level.ChooseExit();
		Run(0.2f);
		Assert.Equal(4, PM.GetCurrentLevel());
		Assert.Equal(2, Goals().Select(g => g.ItemName).Distinct().Count());
		RunUntil(() => PM.GetCurrentLevel() == 7, 8f);
		Assert.Equal(2, Goals().Select(g => g.ItemName).Distinct().Count());
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(LevelGoalItem)));
	}
}
