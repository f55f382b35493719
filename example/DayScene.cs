using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A day's scene (the maps of the level sheet, "Endless" and "Tutorial"), as the start builds it
/// and the tests play it: the objects the run's code looks up, on a 60x60 square of navmesh. The
/// player comes in through the exit in the middle of the north edge and, left alone, runs south
/// past the goal items at x 30, z 50-40 (from day 4 also those beside them at x 29 and 31, z 56-36;
/// from day 12 more lie across the map south of the delivery point) to the delivery point at z 32.
/// Beside his way lie coins (x 33-37, z 50) and a building's door (x 20, z 52-60), which opens the
/// HUD's building search; east of his way in is a trampoline. West of his way stand a defender of
/// each kind, where a timed wave comes ten seconds in. Its humans are tagged "Human", so that the
/// level commits their placement and zombies bite them; the civilian the zombie manager spawns
/// comes committed. The mystery box holds every powerup it can give, each but the pistol bought in
/// the store; the zombie manager sends the giant, the general and the spewer besides the plain
/// zombie. Among the prefabs: three goal item types (as many as the level sheet asks for in a day),
/// the item crate a delivery throws from day 2, and the level's steps of the general tutorials (a
/// civilian, a mystery box, an item) with their panels. Prefabs are templates kept under an
/// inactive holder, so they never wake but their copies do. Art is blank; sounds are silent clips.
/// </summary>
public static class DayScene
{
	static GameObject s_prefabs;

	public static GameObject Prefab(string name)
	{
		if (s_prefabs == null)
		{
			s_prefabs = new GameObject("Prefabs");
			s_prefabs.SetActive(false);
		}
		return Child(s_prefabs, name);
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	public static GameObject At(GameObject go, float x, float z)
	{
		go.transform.position = new Vector3(x, 0, z);
		return go;
	}

	public static T Trigger<T>(GameObject go) where T : Collider
	{
		T c = go.AddComponent<T>();
		c.isTrigger = true;
		return c;
	}

	/// <summary>An animation with clips of a second each; the first is its default.</summary>
	public static Animation AnimationWith(GameObject go, params string[] clipNames)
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

	public static Renderer Visible(GameObject go)
	{
		Renderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material((Shader)null);
		return r;
	}

	/// <summary>A sound player with one silent clip (a second long) per category, played when asked.</summary>
	static void Sounds(GameObject go, params string[] categories)
	{
		go.AddComponent<AudioSource>();
		RandomizeCategorySound sound = go.AddComponent<RandomizeCategorySound>();
		sound.m_playOnEnable = false;
		sound.m_SoundSelection = categories.Select(c => AudioClip.Create(c, 44100, 1, 44100, false, false)).ToArray();
		sound.m_categories = new List<string>(categories);
		sound.m_minIndex = Enumerable.Range(0, categories.Length).ToList();
	}

	/// <summary>A unit's body: a trigger with a kinematic body, a follower, and its mesh from the registry.</summary>
	public static T Unit<T>(GameObject go) where T : UnitBase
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

	/// <summary>A human the infected see, tagged so that the level commits its placement when the
	/// day starts, with the anchor its followers walk behind.</summary>
	static T Human<T>(GameObject go) where T : HumanVIP
	{
		go.tag = "Human";
		go.AddComponent<NavTarget>().m_targetType = NavTarget.TargetType.HUMAN;
		go.AddComponent<NavTargetDetectorDetector>();
		GameObject trail = Child(go, "SnakeTrailBehindTarget");
		trail.transform.localPosition = new Vector3(0, 0, -1.5f);
		// A target too: zombies after the player chase its first follower's anchor (HumanVIPPlayer.SnakeFollower).
		trail.AddComponent<NavTarget>().m_hasAttackSpots = false;
		return Unit<T>(go);
	}

	/// <summary>A civilian waiting to be picked up: the pickup holding its VIP, whose placement is
	/// committed (the level commits only the humans there when the day starts, not the ones the
	/// zombie manager spawns later).</summary>
	public static HumanVIP Civilian(GameObject pickup)
	{
		Trigger<SphereCollider>(pickup).radius = 0.5f;
		CivilianPickup cp = pickup.AddComponent<CivilianPickup>();
		cp.m_vip = Human<HumanVIP>(Child(pickup, "VIP"));
		cp.m_vip.m_bPlacementCommitted = true;
		return cp.m_vip;
	}

	/// <summary>A goal item type: a pickup with its name for the HUD's list.</summary>
	static LevelGoalItem GoalItem(string name, string plural)
	{
		LevelGoalItem item = Prefab(name).AddComponent<LevelGoalItem>();
		Trigger<SphereCollider>(item.gameObject).radius = 0.5f;
		item.m_ItemName = new LocalizedString(name);
		item.m_ItemNamePlural = new LocalizedString(plural);
		Child(item.gameObject, "Sprite").AddComponent<UISprite>();
		return item;
	}

	/// <summary>A general tutorial's step that a day brings up for a player who has not seen it,
	/// with its panel.</summary>
	static GameObject LevelTutorial<T>(string name) where T : TutorialWithPanel
	{
		GameObject go = Prefab(name);
		GameObject panel = Child(go, "Panel");
		panel.SetActive(false);
		go.AddComponent<T>().m_tutorialPanel = panel;
		return go;
	}

	/// <summary>The crate a delivery throws from day 2, holding an inventory item: the code lands it 4
	/// above the ground, so its trigger (collected once it has landed) reaches down to the player.</summary>
	static GameObject ItemCrate()
	{
		GameObject crate = Prefab("ItemCrate");
		crate.tag = "PickupItem";
		Trigger<SphereCollider>(crate).radius = 4.5f;
		crate.AddComponent<ItemPickup>();
		return crate;
	}

	/// <summary>Coins beside the player's way, east of it (3, 5 and 7 to the side), and west of it
	/// the door of a building, whose search the HUD opens.</summary>
	static void CoinsAndBuilding()
	{
		int[] values = { 5, 1, 1 };
		for (int i = 0; i < values.Length; i++)
		{
			GameObject coin = At(new GameObject("Coin"), 33 + 2 * i, 50);
			Trigger<SphereCollider>(coin).radius = 0.5f;
			coin.AddComponent<Coin>().value = values[i];
		}
		GameObject door = At(new GameObject("BuildingDoor"), 20, 56);
		Trigger<BoxCollider>(door).size = new Vector3(4, 4, 8);
		door.AddComponent<BuildingSearchTrigger>();
	}

	/// <summary>A line of goal items from the point to the offset, available once the run has
	/// completed the given number of days (0: always).</summary>
	static void Bunch(float x, float z, Vector3 toEnd, int earliestDay)
	{
		ToppingBunch bunch = At(new GameObject("Bunch"), x, z).AddComponent<ToppingBunch>();
		bunch.m_toEnds = new List<Vector3> { toEnd };
		bunch.m_earliestDayAvailable = earliestDay;
	}

	/// <summary>In the project's layer matrix the layer meets only the infected (layer 10).</summary>
	static void MeetsOnlyInfected(int layer)
	{
		for (int other = 0; other < 32; other++)
			if (other != 10)
				Physics.IgnoreLayerCollision(other, layer);
	}

	/// <summary>
	/// The rest of the powerups the box can give, and for each the store upgrade it is bought with
	/// (the pistol has none, so a new player's box gives it).
	/// </summary>
	static void Powerups(MysteryBox box)
	{
		HealthPack health = Prefab("HealthPack").AddComponent<HealthPack>();
		health.m_sfx = AudioClip.Create("Heal", 44100, 1, 44100, false, false);
		SpeedBoost boost = Prefab("SpeedBoost").AddComponent<SpeedBoost>();
		boost.m_speedCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		boost.m_fxPrefab = Prefab("Trail");
		boost.m_fxPrefab.AddComponent<TrailRenderer>();
		// From the third upgrade on it runs over the infected in its way.
		boost.m_killBox = Child(boost.gameObject, "KillBox");
		Trigger<SphereCollider>(boost.m_killBox).radius = 1f;
		boost.m_killBox.AddComponent<WeaponKillbox>().m_damage = 100f;
		Bomb bomb = Prefab("Bomb").AddComponent<Bomb>();
		// It draws the infected to it, which rage to it.
		bomb.gameObject.AddComponent<NavTarget>().m_targetType = NavTarget.TargetType.BOMB;
		bomb.m_ntdd = bomb.gameObject.AddComponent<NavTargetDetectorDetector>();
		bomb.m_renderPrefab = Visible(Prefab("BombMesh")).gameObject;
		bomb.m_explosionEffectPrefab = Prefab("Explosion");
		Goop goop = Prefab("Goop").AddComponent<Goop>();
		// It slows the infected only: it lies on the act-region layer, as a melee reach does.
		goop.gameObject.layer = HumanMeleeAttackArea.LAYER_IDX;
		MeetsOnlyInfected(goop.gameObject.layer);
		Trigger<SphereCollider>(goop.gameObject).radius = 0.5f;
		Visible(Child(goop.gameObject, "Puddle"));
		GameObject pistol = Prefab("Pistol");
		Sounds(pistol, "Shoot", "Equip");
		pistol.AddComponent<LineRenderer>();
		Pistol gun = pistol.AddComponent<Pistol>();
		gun.m_muzzleFlash = Child(pistol, "MuzzleFlash");
		gun.m_rangeFinder = Visible(Child(pistol, "RangeFinder"));
		gun.m_charges = new int[] { 3 };
		box.m_allowedPowerups.AddRange(new PowerupBase[] { health, boost, bomb, goop });
		JALVANEXStoreRegistry store = SingletonResource<JALVANEXStoreRegistry>.Instance;
		foreach (PowerupBase powerup in box.m_allowedPowerups)
			powerup.m_upgradeItem = (JALVANEXStoreItemUpgradable)store.GetItem("Upg" + powerup.name);
		box.m_allowedPowerups.Add(gun);
	}

	/// <summary>An infected of its own kind, built as the zombie is.</summary>
	static T Creep<T>(string name) where T : InfectedZombie
	{
		GameObject go = Prefab(name);
		go.layer = 10;
		go.AddComponent<NavTargetDetector>();
		T creep = Unit<T>(go);
		creep.m_noticeFXPrefab = Prefab("NoticeFX");
		return creep;
	}

	/// <summary>
	/// The zombie manager's records of the creeps: the plain zombie, which a general can recruit, then
	/// the giant, whose chance the day's sheet sets, and the general and the spewer with its shot, at a
	/// chance of their own. The general makes its recruit area and the spewer its attack area when
	/// they start.
	/// </summary>
	static LANBEVOZombieManager.CreepRec[] Creeps(GameObject zombie)
	{
		zombie.GetComponent<NavFollower>().m_bGeneralRecruitable = true;
		MeetsOnlyInfected(RecruitArea.LAYER_IDX);
		InfectedGiant giant = Creep<InfectedGiant>("Giant");
		giant.m_Health = 50f;
		InfectedGeneral general = Creep<InfectedGeneral>("General");
		InfectedSpewer spewer = Creep<InfectedSpewer>("Spewer");
		spewer.m_weapon = Prefab("Spew");
		Arc(spewer.m_weapon.AddComponent<WeaponSpew>());
		return new[] { new LANBEVOZombieManager.CreepRec { prefab = zombie }, new LANBEVOZombieManager.CreepRec { prefab = giant.gameObject },
			new LANBEVOZombieManager.CreepRec { prefab = general.gameObject, chance = 0.05f }, new LANBEVOZombieManager.CreepRec { prefab = spewer.gameObject, chance = 0.05f } };
	}

	/// <summary>A shot that arcs to its target and tells its weapon when it lands.</summary>
	static void Arc(WeaponBase weapon)
	{
		MoveArcToTarget arc = weapon.gameObject.AddComponent<MoveArcToTarget>();
		arc.m_speed = 10f;
		arc.m_arcHeight = 2f;
		arc.m_notifyScript = weapon;
	}

	/// <summary>A defender: a standing human, which the level commits with the others when the day
	/// starts, and resettable, so that once killed he is removed until the level's reset brings him
	/// back; his kind's component goes on before him (he gathers them when he wakes).</summary>
	static GameObject Defender(string name, float x, float z)
	{
		GameObject go = At(new GameObject(name), x, z);
		go.AddComponent<JALVANEXResetable>();
		go.tag = "Human";
		go.AddComponent<NavTarget>().m_targetType = NavTarget.TargetType.HUMAN;
		go.AddComponent<NavTargetDetectorDetector>();
		Trigger<SphereCollider>(go).radius = 0.5f;
		return go;
	}

	static void Stand(GameObject go)
	{
		HumanBase human = go.AddComponent<HumanBase>();
		human.m_assetRegistryID = "UnitSprite";
		human.m_weakAgainst = new UnitBase.WeakAgainstInfo[0];
		human.m_Health = 100f;
	}

	/// <summary>
	/// One defender of each kind, along x 12 west of the player's way, where the timed wave comes: a
	/// sniper (z 56), a rifleman (z 40), a grenadier with his grenade (z 24) and a brawler, whose reach
	/// his start makes (z 8). Each is a human the infected see and come at.
	/// </summary>
	static void Defenders()
	{
		// A defender's attack area meets the infected and the other attack areas.
		MeetsOnlyInfected(AttackArea.LAYER_IDX);
		Physics.IgnoreLayerCollision(AttackArea.LAYER_IDX, AttackArea.LAYER_IDX, false);
		MeetsOnlyInfected(HumanMeleeAttackArea.LAYER_IDX);
		GameObject rifleman = Defender("Rifleman", 12, 40);
		HumanFirearm rifle = rifleman.AddComponent<HumanFirearm>();
		rifle.m_attackRadius = 8f;
		rifle.m_damageDealt = 2f;
		rifle.m_shotCooldown = 0.5f;
		rifle.m_clipSize = 3;
		rifle.m_clipReloadTime = 2f;
		Stand(rifleman);
		GameObject grenadier = Defender("Grenadier", 12, 24);
		HumanLauncher launcher = grenadier.AddComponent<HumanLauncher>();
		WeaponExplosive grenade = Prefab("Grenade").AddComponent<WeaponExplosive>();
		grenade.m_radius = 4f;
		Arc(grenade);
		launcher.m_weapon = grenade.gameObject;
		launcher.m_attackRadius = 10f;
		launcher.m_damageDealt = 5f;
		launcher.m_shotCooldown = 6f;
		Stand(grenadier);
		GameObject sniper = Defender("Sniper", 12, 56);
		sniper.AddComponent<LineRenderer>();
		HumanSniper scope = sniper.AddComponent<HumanSniper>();
		scope.m_attackRadius = 12f;
		scope.m_damageDealt = 5f;
		scope.m_shotCooldown = 2f;
		Stand(sniper);
		GameObject brawler = Defender("Brawler", 12, 8);
		HumanMeleeComponent melee = brawler.AddComponent<HumanMeleeComponent>();
		melee.m_meleeDamage = 5f;
		melee.m_meleeCooldown = 1f;
		melee.m_meleeHitTime = 0.5f;
		melee.m_meleeRange = 2f;
		Stand(brawler);
	}

	/// <summary>The timed wave: three zombies from its emitter at the west edge (x 2, z 32), half a
	/// second apart, ten seconds into the day; the HUD shows a blip where it comes.</summary>
	static void TimedWave(GameObject zombie)
	{
		EmitCreeps emitter = At(new GameObject("WaveEmitter"), 2, 32).AddComponent<EmitCreeps>();
		emitter.m_creepPrefab = zombie;
		ScheduleCreeps schedule = new GameObject("ScheduleCreeps").AddComponent<ScheduleCreeps>();
		schedule.m_creepEmitters.Add(emitter);
		schedule.m_creepPrefabs.Add(zombie);
		schedule.m_creepRequests.Add(new ScheduleCreeps._CreepRequest(10f, 0.5f, 3));
		HUDManager hud = (HUDManager)Object.FindObjectOfType(typeof(HUDManager));
		hud.m_radarBlipPrefab = Prefab("RadarBlip");
		hud.m_radarBlipSfxPrefab = Prefab("RadarBlipSfx");
		hud.m_radarBlipSfxPrefab.AddComponent<AudioSource>().clip = AudioClip.Create("Blip", 44100, 1, 44100, false, false);
	}

	/// <summary>A trampoline east of the player's way in (x 40, z 52-60) that flips him over to x 50.</summary>
	static void PlaceTrampoline()
	{
		GameObject go = At(new GameObject("Trampoline"), 40, 56);
		Trigger<BoxCollider>(go).size = new Vector3(2, 4, 8);
		Trampoline trampoline = go.AddComponent<Trampoline>();
		trampoline.m_landing = Child(go, "Landing").transform;
		trampoline.m_landing.localPosition = new Vector3(10, 0, 0);
	}

	/// <summary>
	/// Builds the scene's objects in the order their Starts need: the navmesh, the HUD's icons, the
	/// level controller, the zombie manager, the goal items and the delivery point, the player, the
	/// exit, the player's control (it reads the camera before the splash turns it off), and at last
	/// the sky camera, whose Start begins the day unless the splash is still up (then the splash
	/// begins it). The HUD, with its view model, is the HUD scene, which the day loads unless it is up.
	/// </summary>
	public static void Build(bool tutorial)
	{
		// In the project's layer matrix pickups and the player's collector meet only each other.
		for (int layer = 0; layer < 32; layer++)
			if (layer != PickupBase.PICKUP_LAYER)
				Physics.IgnoreLayerCollision(layer, PickupBase.PICKUP_LAYER);

		GameObject zombie = Prefab("Zombie");
		zombie.layer = 10;
		zombie.AddComponent<NavTargetDetector>();
		Unit<InfectedZombie>(zombie).m_noticeFXPrefab = Prefab("NoticeFX");
		zombie.GetComponent<NavFollower>().m_speed = 3f;
		// The player comes in with a shield, the first the box holds.
		GameObject shield = Prefab("Shield");
		Visible(shield);
		shield.AddComponent<Shield>().m_duration = new float[] { 3f };
		GameObject shotgun = Prefab("Shotgun");
		Sounds(shotgun, "Shoot", "Equip");
		Shotgun gun = shotgun.AddComponent<Shotgun>();
		gun.m_muzzleFlash = Child(shotgun, "MuzzleFlash");
		gun.m_rangeFinder = Visible(Child(shotgun, "RangeFinder"));
		gun.m_charges = new int[] { 3 };
		MysteryBox box = Prefab("MysteryBox").AddComponent<MysteryBox>();
		box.gameObject.tag = "MysteryBox";
		Trigger<SphereCollider>(box.gameObject).radius = 0.5f;
		Sounds(box.gameObject, "CollectSuccess", "CollectFail");
		box.m_allowedPowerups = new List<PowerupBase> { shield.GetComponent<Shield>(), gun };
		Powerups(box);
		box.m_slotTime = 1f;

		NavMesh nm = new GameObject("NavMesh").AddComponent<NavMesh>();
		nm.m_meshVerts = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 0, 60), new Vector3(60, 0, 60), new Vector3(60, 0, 0) };
		nm.m_meshEdges = Enumerable.Range(0, 4).Select(i => new NavMesh.MeshEdge { m_fromVert = i, m_toVert = (i + 1) % 4, m_fromPoly = 0, m_toPoly = -1 }).ToList();
		nm.m_meshPolyEdgeIndices = new List<int> { 0, 1, 2, 3 };
		nm.m_meshPolyEdgeCounts = new List<int> { 4 };
		nm.m_firstMoveIndices = new List<int> { -1 };

		new GameObject("HUDManager").AddComponent<HUDManager>().m_overheadSpritePrefab = Sprite(Prefab("OverheadIcon"), "HumanIcons", "InfectedIcons").gameObject;

		LevelSetup level = new GameObject("LevelSetup").AddComponent<LevelSetup>();
		level.m_isTutorial = tutorial;
		level.m_musicPlayer = level.gameObject.AddComponent<MusicControl>();
		level.m_musicPlayer.m_music = new[] { AudioClip.Create("DayMusic", 44100 * 90, 1, 44100, false, false) };
		level.m_musicPlayer.m_endMusic = AudioClip.Create("RageMusic", 44100 * 60, 1, 44100, false, false);
		level.m_prefabsToInstantiate = new GameObject[0];
		level.m_tutorialCivilian = LevelTutorial<TutorialCivilian>("TutorialCivilian");
		level.m_tutorialCivilianEndless = LevelTutorial<TutorialCivilian>("TutorialCivilianEndless");
		level.m_tutorialPowerup = LevelTutorial<TutorialPowerup>("TutorialPowerup");
		level.m_tutorialItem = LevelTutorial<TutorialPickupItem>("TutorialItem");
		GameObject unitSprite = Sprite(Prefab("UnitSprite"), "idle", "walk", "run", "die", "melee", "flip", "shotgun", "pistol").gameObject;
		new GameObject("UnitAssetRegistry").AddComponent<UnitAssetRegistry>().m_resources["UnitSprite"] = unitSprite;
		LANBEVOZombieManager zm = new GameObject("LANBEVOZombieManager").AddComponent<LANBEVOZombieManager>();
		zm.m_emitter = new GameObject("Emitter").AddComponent<EmitCreeps>();
		zm.m_creepPrefabs = Creeps(zombie);
		Defenders();
		TimedWave(zombie);
		PlaceTrampoline();
		zm.m_pickupPrefabs = new[] { box.gameObject };
		zm.m_civilianPrefabs = new[] { Civilian(Prefab("Civilian")).transform.parent.gameObject };

		PizzaSpawnManager psm = new GameObject("PizzaSpawnManager").AddComponent<PizzaSpawnManager>();
		psm.m_spaceBetween = 5f;
		// As many goal item types as the level sheet asks for in a day (three from day 12).
		psm.m_goalItemTypes = new List<PickupBase> { GoalItem("Pepperoni", "Pepperonis"), GoalItem("Mushroom", "Mushrooms"), GoalItem("Olive", "Olives") };
		psm.m_pizzaFlightTime = 0.5f;
		psm.m_pizzaBoxPrefab = Prefab("PizzaBox");
		psm.m_pizzaDeliveryFX = Prefab("DeliveryFX");
		psm.m_itemCratePrefab = ItemCrate();
		Bunch(30, 50, new Vector3(0, 0, -10), 0);
		// From day 4, when the sheet asks for a second goal type, two lines beside the first (five
		// items each) on the player's way in; from day 12, when it asks for a third, four lines across
		// the map south of the delivery point (nine each), so that every type gets as many items as the
		// sheet asks for however the bunches are shared out.
		Bunch(29, 56, new Vector3(0, 0, -20), 3);
		Bunch(31, 56, new Vector3(0, 0, -20), 3);
		for (int z = 22; z > 0; z -= 6)
			Bunch(15, z, new Vector3(40, 0, 0), 11);
		GameObject delivery = At(new GameObject("Delivery"), 30, 32);
		delivery.layer = PickupBase.PICKUP_LAYER;
		Trigger<BoxCollider>(delivery).size = new Vector3(4, 4, 4);
		delivery.AddComponent<DeliveryLocation>().m_door = AnimationWith(Child(delivery, "Door"), "Take 001");
		CoinsAndBuilding();

		HumanVIPPlayer player = Human<HumanVIPPlayer>(new GameObject("Player"));
		// A hit slows the player down to nothing, and the speed comes back over the knockback.
		player.m_knockBackCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		player.gameObject.AddComponent<AudioSource>();
		player.gameObject.AddComponent<PickupCollector>();

		GameObject exit = At(new GameObject("Exit"), 30, 60);
		Trigger<BoxCollider>(exit).size = new Vector3(10, 4, 4);
		ExitArea area = exit.AddComponent<ExitArea>();
		area.m_enterOffmapDistance = 6f;
		GameObject gate = Child(exit, "Gate");
		area.m_gateTrigger = gate.AddComponent<ExitGateTrigger>();
		area.m_gateTrigger.m_gateMesh = Child(gate, "GateMesh");
		AnimationWith(area.m_gateTrigger.m_gateMesh, "GateOpenAnim");
		area.m_gateTrigger.m_entranceCollider = Trigger<BoxCollider>(gate);
		area.m_gateTrigger.m_exitCollider = Trigger<BoxCollider>(gate);

		new GameObject("PlayerControl").AddComponent<PlayerControl>().m_miniMapArrowPrefab = Prefab("MapArrow");
		GameObject cam = new GameObject("SkyCam");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		SkyCam sky = cam.AddComponent<SkyCam>();
		sky.m_otherThingsToRotate = new GameObject[0];
		sky.m_audioListener = Child(cam, "AudioListener").transform;
		sky.m_rageFXPrefab = Prefab("RageFX");
		sky.m_miniMapCamera = Child(cam, "MiniMap").AddComponent<MiniMapCam>();
		sky.m_miniMapCamera.gameObject.AddComponent<Camera>();
	}
}
