using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Units, navigation and combat. The first tests run on a small navmesh: an L of three 10x10 squares,
/// 0 (x 0-10, z 0-10), 1 (x 10-20, z 0-10) and 2 (x 10-20, z 10-20), so 0 and 2 meet only through 1.
/// The last play the start's day scene (example/DayScene.cs): its creeps, the defenders along x 12
/// (sniper z 56, rifleman z 40, grenadier z 24, brawler z 8), the timed wave and the trampoline.
/// </summary>
public class UnitTests : GameTest
{
	static NavMesh.MeshEdge Edge(int from, int to, int fromPoly, int toPoly)
	{
		return new NavMesh.MeshEdge { m_fromVert = from, m_toVert = to, m_fromPoly = fromPoly, m_toPoly = toPoly };
	}

	/// <summary>The mesh as the scene's NavMesh holds it: clockwise polygons, walls with no poly on
	/// one side, and the first-move table (the edge to take from a poly toward another).</summary>
	static NavMesh MakeNavMesh(float x = 0f)
	{
		NavMesh nm = null;
		Engine.BuildScene(() =>
		{
			nm = new GameObject("NavMesh").AddComponent<NavMesh>();
			nm.transform.position = new Vector3(x, 0, 0);
			nm.m_meshVerts = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(10, 0, 10), new Vector3(10, 0, 0),
				new Vector3(20, 0, 0), new Vector3(20, 0, 10), new Vector3(10, 0, 20), new Vector3(20, 0, 20) };
			nm.m_meshEdges = new List<NavMesh.MeshEdge> { Edge(0, 1, 0, -1), Edge(1, 2, 0, -1), Edge(2, 3, 0, 1), Edge(3, 0, 0, -1),
				Edge(2, 5, 1, 2), Edge(5, 4, 1, -1), Edge(4, 3, 1, -1), Edge(2, 6, 2, -1), Edge(6, 7, 2, -1), Edge(7, 5, 2, -1) };
			nm.m_meshPolyEdgeIndices = new List<int> { 0, 1, 2, 3, 2, 4, 5, 6, 7, 8, 9, 4 };
			nm.m_meshPolyEdgeCounts = new List<int> { 4, 4, 4 };
			nm.m_firstMoveIndices = new List<int> { -1, 2, 2, 2, -1, 4, 4, 4, -1 };
		});
		Run(0.1f);
		return nm;
	}

	[Fact]
	public void NavMeshPathsThroughTheNeighbourSnapsOntoTheMeshAndSeesWalls()
	{
		NavMesh nm = MakeNavMesh();

		// From square 0 to square 2 the way goes round the corner (10,10) that square 1 shares.
		NavPath path = new NavPath();
		path.Prep(nm, new Vector3(5, 0, 5));
		path.SetDest(new Vector3(15, 0, 18));
		Vector3 dir = path.GetDir(new Vector3(5, 0, 5));
		Assert.True(Vector3.Angle(dir, new Vector3(1, 0, 1)) < 1f, "dir " + dir);

		// Above square 0: snapped onto its top edge.
		Vector3 snapped = nm.ClosestOnMesh(new Vector3(3, 0, 14));
		Assert.True((snapped - new Vector3(3, 0, 10)).magnitude < 0.01f, "snapped " + snapped);

		Assert.True(nm.LosIntersect(new Vector3(5, 0, 8), new Vector3(15, 0, 18)));
		Assert.False(nm.LosIntersect(new Vector3(5, 0, 2), new Vector3(15, 0, 15)));
		// A point on the edge squares 0 and 1 share.
		Assert.False(nm.LosIntersect(new Vector3(5, 0, 5), new Vector3(10, 0, 5)));
	}

	[Fact]
	public void AMovedNavMeshMapsTheWorldOntoItsPolygons()
	{
		NavMesh nm = MakeNavMesh(100f);

		Assert.True(nm.OnMeshPoly(new Vector3(105, 0, 5)));
		Assert.False(nm.OnMeshPoly(new Vector3(5, 0, 5)));
		Vector3 snapped = nm.ClosestOnMesh(new Vector3(103, 0, 14));
		Assert.True((snapped - new Vector3(103, 0, 10)).magnitude < 0.01f, "snapped " + snapped);
	}

	/// <summary>A follower; with a radius it also blocks others as a circle.</summary>
	static NavFollower MakeFollower(string name, Vector3 pos, float speed, float blockRadius = 0f)
	{
		NavFollower f = null;
		Engine.BuildScene(() =>
		{
			GameObject go = new GameObject(name);
			go.transform.position = pos;
			f = go.AddComponent<NavFollower>();
			f.m_speed = speed;
			f.m_averageDirFactor = 1f;
			f.m_completionDistance = 0.5f;
			f.m_maxFacingDelta = 720f;
			if (blockRadius > 0f)
			{
				NavBlocker b = go.AddComponent<NavBlocker>();
				b.m_blockerType = NavBlocker.BlockerType.CIRCLE;
				b.m_blocking = 1;
				b.m_override = true;
				b.m_overrideMin = new Vector3(-blockRadius, 0, -blockRadius);
				b.m_overrideMax = new Vector3(blockRadius, 0, blockRadius);
			}
		});
		return f;
	}

	static GameObject MakeMarker(Vector3 pos)
	{
		GameObject go = new GameObject("Marker");
		go.transform.position = pos;
		return go;
	}

	[Fact]
	public void FollowerWalksRoundTheCornerToItsDestination()
	{
		NavMesh nm = MakeNavMesh();
		NavFollower f = MakeFollower("Follower", new Vector3(5, 0, 5), 4f);
		f.PrepNav(nm);
		f.Seek(new NavTargetQuery { Target = MakeMarker(new Vector3(15, 0, 18)) });

		bool crossedSquare1 = false;
		for (int i = 0; i < 30 * 8; i++)
		{
			Engine.Step(1f / 30f);
			Vector3 p = f.transform.position;
			crossedSquare1 |= p.x > 10f && p.z < 10f;
			Assert.False(p.x < 10f && p.z > 10f, "through the wall at " + p);
		}
		Assert.True(crossedSquare1);
		Assert.True((f.transform.position - new Vector3(15, 0, 18)).magnitude < 0.6f, "at " + f.transform.position);
	}

	[Fact]
	public void TwoBlockersKeepApartAlsoOnceOneHasStoppedBlockingAndStartedAgain()
	{
		NavMesh nm = MakeNavMesh();
		NavFollower walker = MakeFollower("Walker", new Vector3(2, 0, 5), 4f, 0.5f);
		NavFollower standing = MakeFollower("Standing", new Vector3(18, 0, 8), 4f, 0.5f);
		standing.m_bPause = true;
		// It stops blocking, goes on to where it stands and blocks again, as an infected does that
		// walks on and pauses again.
		Run(0.1f);
		standing.EnableBlocker(false);
		Run(0.1f);
		standing.transform.position = new Vector3(8, 0, 5);
		standing.EnableBlocker(true);
		walker.PrepNav(nm);
		walker.Seek(new NavTargetQuery { Target = MakeMarker(standing.transform.position) });
		Run(3f);

		// The two circles of radius 0.5 touch and stop there.
		float gap = (walker.transform.position - standing.transform.position).magnitude;
		Assert.True(gap > 0.9f && gap < 1.3f, "gap " + gap);

		// Once it stops blocking, the walker goes on to where it stands.
		standing.EnableBlocker(false);
		Run(2f);
		gap = (walker.transform.position - standing.transform.position).magnitude;
		Assert.True(gap < 0.6f, "gap " + gap);
	}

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

	/// <summary>The level as a scene holds it: its controller (no player system), the unit mesh
	/// registry with one sprite for every unit, the zombie manager with its emitter, and the navmesh.
	/// In the layer matrix, as in the project's settings, attack spots meet only the level's walls:
	/// not the infected, the units' areas (default layer) or each other.</summary>
	NavMesh MakeLevel()
	{
		foreach (int layer in new[] { 0, 10, NavTargetAttackSpot.LAYER_IDX })
			Physics.IgnoreLayerCollision(layer, NavTargetAttackSpot.LAYER_IDX);
		PackedSprite sprite = Prefab("UnitSprite").AddComponent<PackedSprite>();
		sprite.animations = System.Array.ConvertAll(new[] { "idle", "walk", "run", "rise", "explode", "die", "fire_i", "melee", "flip" },
			a => new UVAnimation { name = a, frameCount = 4, framerate = 8f });
		Engine.BuildScene(() =>
		{
			new GameObject("LevelSetup").AddComponent<LevelSetup>().m_bDoNotLoadPlayerSystem = true;
			new GameObject("UnitAssetRegistry").AddComponent<UnitAssetRegistry>().m_resources["UnitSprite"] = sprite.gameObject;
			LANBEVOZombieManager zm = new GameObject("LANBEVOZombieManager").AddComponent<LANBEVOZombieManager>();
			zm.m_emitter = new GameObject("Emitter").AddComponent<EmitCreeps>();
			zm.m_creepPrefabs = new LANBEVOZombieManager.CreepRec[0];
		});
		// As LevelSetup does on a level's load.
		UnitAssetRegistry.Instance.SetupExisting();
		return MakeNavMesh();
	}

	/// <summary>A unit's common parts: its mesh from the registry, a trigger body and a follower.</summary>
	static T AddUnit<T>(GameObject go, Vector3 pos, float speed) where T : UnitBase
	{
		go.transform.position = pos;
		T unit = DayScene.Unit<T>(go);
		unit.GetComponent<NavFollower>().m_speed = speed;
		return unit;
	}

	/// <summary>An infected as its prefab has it: on the infected layer, with a detector, and a
	/// blocker (a circle of radius 0.5) whose count the first walk takes down, so that it blocks
	/// others while it stands still.</summary>
	T InfectedPrefab<T>(string name) where T : InfectedZombie
	{
		GameObject go = Prefab(name);
		go.layer = 10;
		go.AddComponent<NavTargetDetector>();
		NavBlocker b = go.AddComponent<NavBlocker>();
		b.m_blockerType = NavBlocker.BlockerType.CIRCLE;
		b.m_blocking = 1;
		b.m_override = true;
		b.m_overrideMin = new Vector3(-0.5f, 0, -0.5f);
		b.m_overrideMax = new Vector3(0.5f, 0, 0.5f);
		T z = AddUnit<T>(go, Vector3.zero, 3f);
		z.m_noticeFXPrefab = Prefab("NoticeFX");
		z.m_DamagePerSecond = 5f;
		return z;
	}

	GameObject ZombiePrefab()
	{
		return InfectedPrefab<InfectedZombie>("Zombie").gameObject;
	}

	/// <summary>A civilian waiting to be picked up: standing, a target with attack spots, offering
	/// itself to the zombies around it.</summary>
	static HumanVIP MakeCivilian(Vector3 pos, float health)
	{
		HumanVIP civ = null;
		Engine.BuildScene(() =>
		{
			GameObject go = new GameObject("Civilian");
			go.tag = "Human";
			go.AddComponent<NavTarget>().m_targetType = NavTarget.TargetType.HUMAN;
			go.AddComponent<NavTargetDetectorDetector>().m_overrideRadius = 6f;
			civ = AddUnit<HumanVIP>(go, pos, 4f);
			civ.m_Health = health;
		});
		civ.MyFollower.enabled = false;
		return civ;
	}

	/// <summary>A zombie sent out by the zombie manager's emitter as a wanderer (the level has not
	/// started spawning, so every new zombie wanders).</summary>
	InfectedZombie EmitZombie(GameObject prefab, Vector3 pos)
	{
		EmitCreeps emitter = LANBEVOZombieManager.Instance.m_emitter;
		emitter.transform.position = pos;
		return emitter.EmitCreep(prefab).GetComponent<InfectedZombie>();
	}

	[Fact]
	public void ZombieWandersNoticesACivilianAndDrainsItAtAnAttackSpot()
	{
		MakeLevel();
		HumanVIP civ = MakeCivilian(new Vector3(15, 0, 15), 20f);
		InfectedZombie z = EmitZombie(ZombiePrefab(), new Vector3(3, 0, 3));
		EmitCreeps.TargetListQuery query = (EmitCreeps.TargetListQuery)z.GetComponent<NavTargetDetector>().Query;

		Run(1f);
		Assert.False(query.HasDest);
		Assert.Equal(20f, civ.m_currHealth);

		// Brought within the civilian's notice radius (6), it runs to a free spot beside it, claims
		// it and bites at 5 a second.
		z.transform.position = new Vector3(15, 0, 10.5f);
		Run(3f);
		Assert.Same(civ.gameObject, query.Target);
		Assert.Same(civ, z.m_attackingHuman);
		NavTargetAttackSpot spot = z.GetComponent<NavFollower>().m_destAttackSpot;
		Assert.Same(z.gameObject, spot.m_claimer);
		Assert.True((z.transform.position - spot.transform.position).magnitude < 0.35f);
		Assert.InRange(civ.m_currHealth, 8f, 14f);
	}

	/// <summary>The player runner, VIP 0: a target with attack spots that zombies notice within 6.
	/// With nobody steering it, it stands; with a collector it picks up and leads the snake.</summary>
	static HumanVIPPlayer MakePlayer(Vector3 pos, float collectRadius = 0f)
	{
		HumanVIPPlayer player = null;
		Engine.BuildScene(() =>
		{
			GameObject go = new GameObject("Player");
			go.tag = "Human";
			go.AddComponent<AudioSource>();
			go.AddComponent<NavTarget>().m_targetType = NavTarget.TargetType.VIP;
			go.AddComponent<NavTargetDetectorDetector>().m_overrideRadius = 6f;
			player = AddUnit<HumanVIPPlayer>(go, pos, 4f);
			player.m_knockBackCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			player.m_knockBackSpeed = 1f;
			if (collectRadius > 0f)
			{
				go.AddComponent<PickupCollector>().m_radius = collectRadius;
				AddTrail(go);
			}
		});
		player.MyFollower.WanderFunc = () => Vector3.zero;
		return player;
	}

	[Fact]
	public void PlayerRunnerTakesDamageRegeneratesAndDies()
	{
		MakeLevel();
		HumanVIPPlayer player = MakePlayer(new Vector3(5, 0, 5));
		bool deathDone = false;
		LevelSetup.s_onPlayerDeath = () => deathDone = true;
		Run(0.1f);
		float full = player.Health;
		Assert.Equal(full, player.m_currHealth);
		// Its gear gives it 2 health a second back beyond the base regeneration.
		PlayerStats.Instance.SetBaseStat(AffectedStat.Stat.HEALTH_REGEN, player.m_defaultRegenPerSecond + 2f);

		// Bitten for a while: hurt and knocked back.
		InfectedZombie z = EmitZombie(ZombiePrefab(), new Vector3(5, 0, 8));
		bool knockedBack = false;
		for (int i = 0; i < 60 && player.m_currHealth > full - 2f; i++)
		{
			Engine.Step(1f / 30f);
			knockedBack |= player.IsKnockedBack;
		}
		Assert.True(knockedBack);
		z.TakeDamage(1000f, null);
		float hurt = player.m_currHealth;
		Assert.True(hurt <= full - 2f && hurt > 0f, "health " + hurt);

		// No regeneration for 5 seconds after the last hit, then 2 a second up to full.
		Run(4.5f);
		Assert.Equal(hurt, player.m_currHealth);
		Run(0.5f + 0.5f);
		Assert.True(player.m_currHealth > hurt && player.m_currHealth < hurt + 1.5f, "health " + player.m_currHealth);
		Run(3f);
		Assert.Equal(full, player.m_currHealth);

		// Bitten to death: the area ends and the death is told once the die animation is over.
		LANBEVOZombieManager.Instance.m_zombieDamagePerSecond = 1000f;
		EmitZombie(ZombiePrefab(), new Vector3(5, 0, 8));
		for (int i = 0; i < 90 && player.m_currHealth > 0f; i++)
			Engine.Step(1f / 30f);
		Assert.False(player.enabled);
		Assert.True(LevelSetup.Instance.AreaEnded);
		Assert.Equal(1, ProgressionManager.Instance.GetStatThisArea(PlayerStats.TotalStat.DEATHS));
		Assert.False(deathDone);
		Run(player.GetAnimLength("die") + 0.1f);
		Assert.True(deathDone);
	}

	[Fact]
	public void CappedSfxPlaysNoMoreThanItsCapAtOnce()
	{
		MakeLevel();
		// A zombie's death splat: a one-second sound in the splat group (5 at once), switched off
		// and kept for reuse once the sound is over.
		GameObject splat = Prefab("Splat");
		splat.AddComponent<SFXCountCap>().m_capGroup = SFXCountCap.eCapGroups.SPLATS;
		splat.AddComponent<AudioSource>().clip = AudioClip.Create("splat", 44100, 1, 44100, false, false);
		splat.AddComponent<FXKeepAliveWithSound>().m_bOnlyDisable = true;
		InfectedZombie zombiePrefab = InfectedPrefab<InfectedZombie>("Zombie");
		zombiePrefab.m_DeathFX = splat;
		List<InfectedZombie> zombies = new List<InfectedZombie>();
		for (int i = 0; i < 9; i++)
			zombies.Add(EmitZombie(zombiePrefab.gameObject, new Vector3(2 + i, 0, 5)));
		Run(0.1f);

		for (int i = 0; i < 7; i++)
			zombies[i].TakeDamage(1000f, null);
		Run(0.1f);
		Assert.Equal(5, Object.FindObjectsOfType(typeof(SFXCountCap)).Length);

		// Once those are over, the next deaths play again, on the kept splats.
		Run(1.5f);
		Assert.Empty(Object.FindObjectsOfType(typeof(SFXCountCap)));
		zombies[7].TakeDamage(1000f, null);
		zombies[8].TakeDamage(1000f, null);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(SFXCountCap)).Length);
		Assert.Equal(3, SFXCountCapMgr.ms_sfxCache[splat].Count);
	}

	/// <summary>A child that the snake member behind this one follows.</summary>
	static void AddTrail(GameObject go)
	{
		Transform trail = new GameObject("SnakeTrailBehindTarget").transform;
		trail.parent = go.transform;
		trail.localPosition = new Vector3(0, 0, -1);
	}

	/// <summary>Starts the day as a level scene does: the camera's start hands the level its start
	/// (placed humans committed, the day live), with the spawn manager and music the start uses.</summary>
	static void StartLevel()
	{
		Engine.BuildScene(() =>
		{
			GameObject spawns = new GameObject("PizzaSpawnManager");
			spawns.AddComponent<JALVANEXResetable>();
			spawns.AddComponent<PizzaSpawnManager>();
			GameObject music = new GameObject("MusicPlayer");
			music.AddComponent<AudioSource>();
			music.AddComponent<MusicPlayer>();
			LevelSetup.Instance.m_musicPlayer = new GameObject("MusicControl").AddComponent<MusicControl>();
			LevelSetup.Instance.m_musicPlayer.m_music = new AudioClip[0];
			GameObject cam = new GameObject("SkyCam");
			cam.AddComponent<Camera>();
			SkyCam sky = cam.AddComponent<SkyCam>();
			sky.m_audioListener = new GameObject("AudioListener").transform;
			sky.m_otherThingsToRotate = new GameObject[0];
		});
		Run(0.1f);
		Assert.True(LevelSetup.Instance.IsLevelLive);
	}

	[Fact]
	public void CiviliansPickedUpJoinTheSnake()
	{
		MakeLevel();
		HumanVIPPlayer player = MakePlayer(new Vector3(2, 0, 5), 1.5f);
		PickupCollector collector = player.Collector;
		HumanVIP[] civs = new HumanVIP[2];
		for (int i = 0; i < 2; i++)
		{
			CivilianPickup pickup = null;
			Vector3 pos = new Vector3(5 + 3 * i, 0, 5);
			Engine.BuildScene(() =>
			{
				pickup = new GameObject("CivilianPickup").AddComponent<CivilianPickup>();
				pickup.transform.position = pos;
				pickup.gameObject.AddComponent<SphereCollider>().isTrigger = true;
			});
			civs[i] = MakeCivilian(pos, 20f);
			Engine.BuildScene(() => AddTrail(civs[i].gameObject));
			civs[i].transform.parent = pickup.transform;
			civs[i].GetComponent<NavTargetDetectorDetector>().enabled = false;
			pickup.m_vip = civs[i];
		}
		// No zombies on this day.
		LANBEVOZombieManager.Instance.enabled = false;
		StartLevel();

		// The player runs through both: each joins the end of the snake.
		player.MyFollower.Seek(new NavTargetQuery { Target = MakeMarker(new Vector3(15, 0, 5)) });
		Run(3f);
		Assert.Equal(new[] { civs[0].MyFollower, civs[1].MyFollower }, collector.FollowerSnake);
		Assert.Same(player.transform.Find("SnakeTrailBehindTarget").gameObject, ((NavTargetQuery)civs[0].MyFollower.TargetQuery).Target);
		Assert.Same(civs[0].transform.Find("SnakeTrailBehindTarget").gameObject, ((NavTargetQuery)civs[1].MyFollower.TargetQuery).Target);
		Assert.Equal(2, ProgressionManager.Instance.GetStatThisArea(PlayerStats.TotalStat.CIVILIANS_COLLECTED));

		// They follow it in line.
		player.MyFollower.Seek(new NavTargetQuery { Target = MakeMarker(new Vector3(15, 0, 15)) });
		Run(5f);
		Assert.True(civs[0].transform.position.z > 8f && civs[1].transform.position.z > 6f, "civilians at " + civs[0].transform.position + " " + civs[1].transform.position);
		Assert.True(civs[0].transform.position.z > civs[1].transform.position.z);
	}

	/// <summary>The start's day past its first frame, with the zombie manager stopped there: the one
	/// zombie of its opening horde is taken away and no waves come, so that only the test's creeps are
	/// about. The horde still counts as spawning, so every creep sent out now wanders; at no speed it
	/// stands until a human draws it.</summary>
	static void StartDayWithoutHorde()
	{
		LoadDay(1, null);
		Engine.Step(1f / 30f);
		LANBEVOZombieManager.Instance.StopAllCoroutines();
		LANBEVOZombieManager.Instance.enabled = false;
		foreach (InfectedBase z in Object.FindObjectsOfType(typeof(InfectedBase)))
			Object.Destroy(z.gameObject);
	}

	/// <summary>A creep of the zombie manager's record sent out by its emitter, standing.</summary>
	static T Emit<T>(int record, float x, float z) where T : InfectedZombie
	{
		LANBEVOZombieManager zm = LANBEVOZombieManager.Instance;
		zm.m_emitter.transform.position = new Vector3(x, 0, z);
		T creep = zm.m_emitter.EmitCreep(zm.m_creepPrefabs[record].prefab).GetComponent<T>();
		creep.GetComponent<NavFollower>().m_wanderSpeed = 0f;
		return creep;
	}

	static HumanBase Defender(string name)
	{
		return GameObject.Find(name).GetComponent<HumanBase>();
	}

	[Fact]
	public void TheDaysGiantGeneralAndSpewerEachAct()
	{
		StartDayWithoutHorde();
		LANBEVOZombieManager zm = LANBEVOZombieManager.Instance;
		HumanBase rifleman = Defender("Rifleman"), brawler = Defender("Brawler");
		// A spewer 11 east of the rifleman (x 12, z 40), beyond his reach; a giant 7 east of the
		// brawler (12, 8), near enough to see him; a general among six zombies in the east.
		InfectedSpewer spewer = Emit<InfectedSpewer>(3, 23, 40);
		InfectedGiant giant = Emit<InfectedGiant>(1, 19, 8);
		InfectedGeneral general = Emit<InfectedGeneral>(2, 45, 20);
		List<NavFollower> zombies = new List<NavFollower>();
		for (int i = 0; i < 6; i++)
			zombies.Add(Emit<InfectedZombie>(0, 41 + 2 * i, 16).GetComponent<NavFollower>());

		// The general takes five of them into a chain behind it, and the infected speed up.
		Run(0.5f);
		Assert.Equal(general.m_maxRecruits, general.m_recruits.Count);
		Assert.Same(general.GetComponent<NavFollower>(), general.m_recruits[0].m_marchTarget);
		for (int i = 1; i < general.m_recruits.Count; i++)
			Assert.Same(general.m_recruits[i - 1], general.m_recruits[i].m_marchTarget);
		Assert.Single(zombies, z => z.m_recruiter == null);
		Assert.Equal(general.m_globalZombieSpeedScale, InfectedGeneral.ms_currentGlobalSpeedScale);

		// The spewer stands and lobs a shot at the rifleman every two seconds, of the damage the
		// infected do in that time.
		float shot = zm.m_zombieDamagePerSecond * LevelSetup.Instance.RageDamage * spewer.m_shotCooldown;
		Run(1.5f);
		Assert.Equal(100f - shot, rifleman.m_currHealth, 3);
		Run(2f);
		Assert.Equal(100f - 2 * shot, rifleman.m_currHealth, 3);
		Assert.True((spewer.transform.position - new Vector3(23, 0, 40)).magnitude < 0.1f);

		// The giant comes at the brawler at the day's giant speed, and smashes him with the day's
		// giant damage once a second; the brawler strikes back.
		Assert.Equal(PlayerStats.Instance.GetStatValue(AffectedStat.Stat.GIANT_SPEED), giant.GetComponent<NavFollower>().m_speed);
		for (int i = 0; i < 150 && brawler.m_currHealth == 100f; i++)
			Engine.Step(1f / 30f);
		float smash = PlayerStats.Instance.GetStatValue(AffectedStat.Stat.GIANT_DMG) * LevelSetup.Instance.RageDamage;
		Assert.Equal(100f - smash, brawler.m_currHealth, 3);
		Run(1f);
		Assert.Equal(100f - 2 * smash, brawler.m_currHealth, 3);
		Assert.True(giant.m_currHealth < giant.Health);
	}

	[Fact]
	public void EachDefenderHitsTheInfectedInItsReach()
	{
		StartDayWithoutHorde();
		// Two zombies come at the rifleman (x 12, z 40): the nearer dies to the three shots of his
		// clip, half a second apart; the other waits out his two-second reload.
		InfectedZombie first = Emit<InfectedZombie>(0, 12, 37);
		InfectedZombie second = Emit<InfectedZombie>(0, 12, 34);
		// The grenadier (12, 24) throws at the nearer of two zombies standing 9 from him, too far to
		// see him: it dies, and the one 3.5 from it takes the share of the blast its distance leaves.
		InfectedZombie hit = Emit<InfectedZombie>(0, 21, 24);
		InfectedZombie near = Emit<InfectedZombie>(0, 21, 20.5f);
		// The sniper (12, 56) shoots a zombie 10 away; the brawler (12, 8) strikes one that comes at him.
		InfectedZombie far = Emit<InfectedZombie>(0, 22, 56);
		InfectedZombie biter = Emit<InfectedZombie>(0, 12, 11);

		Run(1.4f);
		Assert.True(first.m_currHealth <= 0f);
		Assert.Equal(5f, second.m_currHealth);
		Assert.True(hit.m_currHealth <= 0f);
		Assert.Equal(5f - 5f * (1f - Mathf.Pow(3.5f * 3.5f / 16f, 3f)), near.m_currHealth, 3);
		Assert.True(far.m_currHealth <= 0f);
		Assert.True(biter.m_currHealth <= 0f);
		Run(1.5f);
		Assert.Equal(5f, second.m_currHealth);
		Run(0.5f);
		Assert.Equal(3f, second.m_currHealth);
	}

	[Fact]
	public void AMolotovsFireBurnsTheInfectedInItWhileItBurnsAndASecondAfter()
	{
		// The grenadier armed with a molotov, a shot the scene does not hold.
		WeaponMolotov molotov = DayScene.Prefab("Molotov").AddComponent<WeaponMolotov>();
		molotov.m_burnTime = 2f;
		MoveArcToTarget arc = molotov.gameObject.AddComponent<MoveArcToTarget>();
		arc.m_speed = 10f;
		arc.m_arcHeight = 2f;
		arc.m_notifyScript = molotov;
		FireComponent fire = molotov.gameObject.AddComponent<FireComponent>();
		fire.m_radius = 2f;
		fire.m_litUnitBurnTime = 1f;
		fire.m_litUnitDefaultFX = DayScene.Prefab("Flames");
		fire.m_burningFX = DayScene.Prefab("Blaze");
		fire.m_burningFX.AddComponent<ParticleEmitter>();
		StartDayWithoutHorde();
		Defender("Grenadier").GetComponent<HumanLauncher>().m_weapon = molotov.gameObject;
		// A giant, which lasts in a fire, standing 9 from him, too far to see him.
		InfectedGiant burning = Emit<InfectedGiant>(1, 21, 24);

		// It lands a second later and burns for two, at the grenadier's damage a second.
		Run(1.5f);
		float lit = burning.m_currHealth;
		Assert.True(lit < burning.Health);
		Run(1f);
		Assert.InRange(lit - burning.m_currHealth, 4f, 6f);
		Run(2f);
		float cold = burning.m_currHealth;
		Run(1f);
		Assert.Equal(cold, burning.m_currHealth);
	}

	[Fact]
	public void ATimedWaveComesFromItsEmitterAtItsTime()
	{
		LoadDay(1, null);
		EmitCreeps emitter = ScheduleCreeps.Instance.m_creepEmitters[0];
		Run(9.9f);
		Assert.Equal(0, emitter.NumEmitted);

		// Ten seconds in, the first of its three zombies, half a second apart, and a blip on the HUD.
		Run(0.3f);
		Assert.Equal(1, emitter.NumEmitted);
		Run(1f);
		Assert.Equal(3, emitter.NumEmitted);
		InfectedZombie[] wave = (Object.FindObjectsOfType(typeof(InfectedZombie)) as InfectedZombie[])
			.Where(z => z.GetComponent<NavFollower>().Emitter == emitter).ToArray();
		Assert.Equal(3, wave.Length);
		Assert.All(wave, z => Assert.True((z.transform.position - emitter.transform.position).magnitude < 4f));
		Assert.Single(HUDManager.Hud.transform.Cast<Transform>(), t => t.name == "RadarBlip(Clone)");
	}

	[Fact]
	public void TheTrampolineFlipsThePlayerAndSendsTheSnakeAfterHim()
	{
		HumanVIP civ = null;
		LoadDay(1, () => civ = DayScene.At((GameObject)Object.Instantiate(LANBEVOZombieManager.Instance.m_civilianPrefabs[0]), 30, 54)
			.GetComponent<CivilianPickup>().m_vip);
		HumanVIPPlayer player = LevelSetup.Instance.GetPlayer();
		PickupCollector collector = player.Collector;
		for (int i = 0; i < 150 && !civ.IsFollowing; i++)
			Engine.Step(1f / 30f);
		Assert.Equal(new[] { civ.MyFollower }, collector.FollowerSnake);

		// Steered east (on day 1 the camera is turned, so Up is east) onto the trampoline at x 40:
		// the player flips over to its landing at x 50, and the civilian is sent to it.
		Input.SetKey(KeyCode.UpArrow, true);
		for (int i = 0; i < 90 && player.MyFollower.enabled; i++)
			Engine.Step(1f / 30f);
		Input.SetKey(KeyCode.UpArrow, false);
		Trampoline trampoline = (Trampoline)Object.FindObjectOfType(typeof(Trampoline));
		Assert.False(player.MyFollower.enabled);
		Assert.Same(trampoline.gameObject, ((NavTargetQuery)civ.MyFollower.TargetQuery).Target);
		Assert.Empty(collector.FollowerSnake);
		Run(player.GetAnimLength("flip"));
		Assert.True(player.MyFollower.enabled);
		Assert.True((player.transform.position - trampoline.m_landing.position).magnitude < 0.5f, "player at " + player.transform.position);
		Assert.Equal(1, ProgressionManager.Instance.GetStatThisArea(PlayerStats.TotalStat.TRAMPOLINES));

		// The civilian flips after him and falls in behind him again.
		for (int i = 0; i < 150 && civ.MyFollower.enabled; i++)
			Engine.Step(1f / 30f);
		Assert.False(civ.MyFollower.enabled);
		Run(civ.GetAnimLength("flip"));
		Assert.True(civ.MyFollower.enabled);
		Assert.True(civ.transform.position.x > 45f, "civilian at " + civ.transform.position);
		Assert.Equal(new[] { civ.MyFollower }, collector.FollowerSnake);
	}

	[Fact]
	public void TheZombieManagerOpensWithAHordeOfPlainZombiesThenSendsWavesAwayFromThePlayer()
	{
		LoadDay(1, null);
		LANBEVOZombieManager zm = LANBEVOZombieManager.Instance;
		HumanVIPPlayer player = LevelSetup.Instance.GetPlayer();

		// The opening horde, after the day's sheet: one zombie a frame, all of the first kind,
		// anywhere on the mesh.
		Run(0.7f);
		InfectedBase[] horde = Object.FindObjectsOfType(typeof(InfectedBase)) as InfectedBase[];
		Assert.InRange(horde.Length, zm.m_minStartZombies, zm.m_maxStartZombies - 1);
		// Those the defenders have shot no longer count.
		Assert.Equal(horde.Count(z => z.m_currHealth > 0f), zm.NumZombies);
		Assert.All(horde, z => Assert.Equal(typeof(InfectedZombie), z.GetType()));

		// Four seconds in, the first wave, away from the player and on the mesh; on day 1 the sheet
		// gives the giant no chance.
		Run(4f);
		InfectedBase[] all = (Object.FindObjectsOfType(typeof(InfectedBase)) as InfectedBase[]).Where(z => z.m_currHealth > 0f).ToArray();
		Assert.True(all.Length > horde.Length, "zombies " + all.Length);
		Assert.Equal(all.Length, zm.NumZombies);
		Assert.All(all, z => Assert.True(NavMesh.Instance.OnMeshPoly(z.transform.position), "off the mesh at " + z.transform.position));
		Assert.DoesNotContain(all, z => z is InfectedGiant);
		foreach (InfectedBase z in all)
			if (System.Array.IndexOf(horde, z) < 0)
				Assert.True((z.transform.position - player.transform.position).magnitude > 5f);
	}
}
