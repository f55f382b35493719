using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A day's scene (the maps of the level sheet, "Endless" and "Tutorial"), as the start builds it and
/// the tests play it: the objects the run's code looks up, on a 60x60 square of navmesh. The player
/// comes in through the exit in the middle of the north edge and, left alone, runs south past the
/// goal items at x 30, z 50-40 to the delivery point at z 32. Prefabs are templates kept under an
/// inactive holder, so they never wake but their copies do. Art and sound are blank.
/// The mystery box holds every powerup it can give, each but the pistol bought in the store.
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

	/// <summary>A human the infected see, with the anchor its followers walk behind.</summary>
	static T Human<T>(GameObject go) where T : HumanVIP
	{
		go.AddComponent<NavTarget>().m_targetType = NavTarget.TargetType.HUMAN;
		go.AddComponent<NavTargetDetectorDetector>();
		GameObject trail = Child(go, "SnakeTrailBehindTarget");
		trail.transform.localPosition = new Vector3(0, 0, -1.5f);
		// A target too: zombies after the player chase its first follower's anchor (HumanVIPPlayer.SnakeFollower).
		trail.AddComponent<NavTarget>().m_hasAttackSpots = false;
		return Unit<T>(go);
	}

	/// <summary>A civilian waiting to be picked up: the pickup holding its VIP.</summary>
	public static HumanVIP Civilian(GameObject pickup)
	{
		Trigger<SphereCollider>(pickup).radius = 0.5f;
		CivilianPickup cp = pickup.AddComponent<CivilianPickup>();
		cp.m_vip = Human<HumanVIP>(Child(pickup, "VIP"));
		return cp.m_vip;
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
		LevelGoalItem goalItem = Prefab("Pepperoni").AddComponent<LevelGoalItem>();
		Trigger<SphereCollider>(goalItem.gameObject).radius = 0.5f;
		goalItem.m_ItemName = new LocalizedString("Pepperoni");
		goalItem.m_ItemNamePlural = new LocalizedString("Pepperonis");
		Child(goalItem.gameObject, "Sprite").AddComponent<UISprite>();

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
		level.m_tutorialCivilian = Prefab("TutorialCivilian");
		level.m_tutorialCivilianEndless = Prefab("TutorialCivilianEndless");
		level.m_tutorialPowerup = Prefab("TutorialPowerup");
		level.m_tutorialItem = Prefab("TutorialItem");
		GameObject unitSprite = Sprite(Prefab("UnitSprite"), "idle", "walk", "run", "die", "melee", "flip", "shotgun", "pistol").gameObject;
		new GameObject("UnitAssetRegistry").AddComponent<UnitAssetRegistry>().m_resources["UnitSprite"] = unitSprite;
		LANBEVOZombieManager zm = new GameObject("LANBEVOZombieManager").AddComponent<LANBEVOZombieManager>();
		zm.m_emitter = new GameObject("Emitter").AddComponent<EmitCreeps>();
		zm.m_creepPrefabs = new[] { new LANBEVOZombieManager.CreepRec { prefab = zombie }, new LANBEVOZombieManager.CreepRec { prefab = zombie } };
		zm.m_pickupPrefabs = new[] { box.gameObject };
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
		delivery.AddComponent<DeliveryLocation>().m_door = AnimationWith(Child(delivery, "Door"), "Take 001");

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
