/*
 * Singleton that spawns zombies, mystery-box pickups and civilians around the player while a level
 * runs. Start preloads creep assets and calls OnReset. OnReset zeroes the clock, sets the first
 * spawn times and sets BeginLevelSpawningZombies. On the first frame that the level is running and
 * the player is alive, Update launches a coroutine that scatters an opening batch over the nav
 * mesh. During that batch ChooseCreep returns only the first creep prefab. Afterwards three
 * independent timers emit waves of weighted-random creeps, boxes and civilians at points
 * GetRandomSpawn finds near the player. A civilian may be given a cached social-network friend's
 * id and name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LANBEVOZombieManager : MonoSingleton<LANBEVOZombieManager>, JALVANEXNotifyReset
{
	/// <summary>
	/// Weighted spawn entry; chance is a relative weight, not a probability.
	/// </summary>
	[System.Serializable] public class CreepRec { public GameObject prefab; public float chance = 1.0f; };
	public GameObject[] m_pickupPrefabs;
	public CreepRec[] m_creepPrefabs;
	public GameObject[] m_civilianPrefabs;
	public EmitCreeps m_emitter;
	public int m_emitNumber = 5;
	/// <summary>
	/// Added per elapsed second to the wave size; see the wave count in Update.
	/// </summary>
	public float m_emitNumberIncrPerSecond = 0.25f;
	public float m_spawnRandRange = 15;
	public int m_maxCivilians = 5;
	public int m_maxSnakeTrail = 5;
	public int m_minStartZombies = 20;
	public int m_maxStartZombies = 30;
	
	public float m_minNewCivilianTime = 20;
	public float m_maxNewCivilianTime = 40;
	public float m_minNewZombieTime = 7;
	public float m_maxNewZombieTime = 15;
	public float m_minNewPowerupTime = 15;
	public float m_maxNewPowerupTime = 30;

	public const float kChanceOfFBFriend = 1.0f;
	public float m_chaseAheadScalar = 0.2f;
	public float m_zombieWanders = 0.6f;

	public float m_zombieNoticeRad = 10;
	public float m_zombieDamagePerSecond = 5;

	public float m_entryBoundsExpand = 3;

	public int m_maxFBFriends = 1000;
	
	private float m_currentTime = 0;
	private float m_spawnNewCivilianAt = 0;
	private float m_spawnNewZombieAt = 0;
	private float m_spawnNewPowerupAt = 0;
	private int m_numFriends = 0;
	private bool m_bSpawnedZombiesEverywhere = false;
	
	private float m_navMeshY = 0.0f;
	
	public int NumZombies 
	{
		// Reports the emitter's running count, or zero when no emitter is assigned.
		get { return (m_emitter != null) ? m_emitter.NumEmitted : 0; }
	}
	
	void Start() 
	{
		if (JALVANEXFacebook.Instance.IsLoggedIn())
		{
			// get friends so we can have cached friend info to populate scene
			JALVANEXFacebook.Instance.GetFriends(null, false);
		}
		
		#region Perload assets!!
		List<string> lsPreload = new List<string>();
		// Collects the asset registry id of every creep prefab that has a UnitBase, so they load
		// before the first spawn.
		foreach (CreepRec creep in m_creepPrefabs)
		{
			UnitBase prefabUB = creep.prefab.GetComponent<UnitBase>();
			if (prefabUB != null)
			{
				lsPreload.Add(prefabUB.m_assetRegistryID);
			}
		}
		UnitAssetRegistry.Instance.PreloadResources(lsPreload);
		#endregion
		
		OnReset();
	}
	
	void OnDestroy()
	{
		m_creepPrefabs = null;
		m_pickupPrefabs = null;
	}
	
	public void OnReset()
	{
		m_currentTime = 0;
		// First spawns come quickly: zombies at 4 s, boxes at 5 s, civilians at 10 s of level
		// time.
		m_spawnNewPowerupAt = 5;
		m_spawnNewZombieAt = 4;
		m_spawnNewCivilianAt = 10;
		m_numFriends = 0;
		m_bSpawnedZombiesEverywhere = false;
		
		// Base rates are the midpoint of each range, e.g. (20 + 40) / 2 = 30 for civilians.
		PlayerStats.Instance.SetBaseStat(AffectedStat.Stat.CIVILIAN_SPAWN_RATE, (m_minNewCivilianTime+m_maxNewCivilianTime)/2);
		PlayerStats.Instance.SetBaseStat(AffectedStat.Stat.POWERUP_SPAWN_RATE, (m_minNewPowerupTime+m_maxNewPowerupTime)/2);

		// we want the stats for the current area, not current level!
		PlayerStats.Instance.SetLevelStats(SingletonResource<ProgressionManager>.Instance.GetStatThisArea(PlayerStats.TotalStat.LEVELS));
		// Forces ChooseCreep to return the first prefab until the opening batch coroutine
		// finishes.
		BeginLevelSpawningZombies = true;
	}

	GameObject ChooseCreep()
	{
		// dynamically add giant chance
		m_creepPrefabs[1].chance = PlayerStats.Instance.GetStatValue(AffectedStat.Stat.GIANT_CHANCE);
		
		if (BeginLevelSpawningZombies)
		{
			return m_creepPrefabs[0].prefab;
		}
		
		
		float chanceTotal = 0.0f;
		for ( int ii = 0; ii < m_creepPrefabs.Length; ++ii )
		{
			chanceTotal += m_creepPrefabs[ii].chance;
		}
		// Roulette pick over cumulative weights. For weights 1, 0.5 and 0.5, the total is 2. A
		// roll of 1.2 passes 1.0 and stops at 1.5, so index 1 is chosen.
		float rand = Random.Range(0.0f, chanceTotal);
		chanceTotal = 0.0f;
		for ( int ii = 0; ii < m_creepPrefabs.Length; ++ii )
		{
			chanceTotal += m_creepPrefabs[ii].chance;
			if (rand <= chanceTotal)
			{
				return m_creepPrefabs[ii].prefab;
			}
		}
		// Returned only when no cumulative bound catches the roll.
		return m_creepPrefabs[0].prefab;
	}
	
	public bool BeginLevelSpawningZombies
	{
		get;
		private set;
	}
	
	IEnumerator SpawnZombiesEverywhere(int howmany)
	{
		List<NavMesh.MeshPoly> polys = NavMesh.Instance.PolyList;
		ExitArea exit = null;
		if (LevelSetup.Exists())
		{
			exit = LevelSetup.Instance.m_entry;
		}
		for (int ii=0; ii<howmany; ++ii)
		{
			// Picks a random nav-mesh polygon, then a random point inside it, and forces the
			// height recorded from the player.
			Vector3 pos = polys[Random.Range(0, polys.Count)].GetRandomPos();
			pos.y = m_navMeshY;
			
			if (exit != null)
			{
				Bounds b = exit.m_gateTrigger.m_exitCollider.bounds;
				b.Expand(m_entryBoundsExpand);
				// Points inside the expanded entry gate bounds are retried. Retries do not yield,
				// so they all happen within the same frame.
				if (b.Contains(pos))
				{
					Debug.Log("tried to spawn in entry area, retrying " + ii, "game");
					--ii; // don't spawn in the entry zone
					continue;
				}
			}		
			m_emitter.transform.position = pos;
			m_emitter.EmitCreep(this.ChooseCreep());
			// Yields after each creep, spreading the batch over one creep per frame.
			yield return 0;
		}
		
		// Only now does ChooseCreep switch to weighted choice.
		BeginLevelSpawningZombies = false;
	}
	
	void Update()
	{
		// check if level is started
		if (!LevelSetup.Exists() || 
			!LevelSetup.Instance.InvasionStarted ||
			LevelSetup.Instance.GameOver ||
			LevelSetup.Instance.m_bPauseTimer ||
			LevelSetup.Instance.AreaEnded){
			// Spawning and the clock pause whenever there is no level, no invasion yet, game over,
			// a paused timer or an ended area.
			return;
			}

		HumanVIP player = LevelSetup.Instance.GetVIP(0);
		
		if (player == null || player.m_currHealth <= 0)
		{
			return;
		}
		
		if (SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
		{
			return;
		}
		
		if (!m_bSpawnedZombiesEverywhere)
		{
			m_navMeshY = player.transform.position.y;
			m_bSpawnedZombiesEverywhere = true;
			// The integer Random.Range excludes its maximum, so the batch is 20 to 29 creeps with
			// the default settings.
			StartCoroutine(SpawnZombiesEverywhere(Random.Range(m_minStartZombies, m_maxStartZombies)));
		}
		
		m_currentTime += Time.deltaTime;
		
		// should we spawn a zombie?
		if (m_currentTime > m_spawnNewZombieAt)
		{
			// reset anytime
			m_spawnNewZombieAt = m_currentTime + Random.Range(m_minNewZombieTime, m_maxNewZombieTime) 
				+ PlayerStats.Instance.GetStatBonus(AffectedStat.Stat.ZOMBIE_SPAWN_RATE);
			
			// emit zombies a certain dist from team
			Transform playerTrans = player.transform;
			// Wave size grows with time, e.g. 5 + (int)(40 s × 0.25) = 15 creeps at 40 s. Failed
			// spawn searches skip a creep without a retry.
			int numThisTime = m_emitNumber + (int)(m_currentTime * m_emitNumberIncrPerSecond);
			for (int ii = 0; ii < numThisTime; ++ii)
			{
				Vector3 pos;
				if ( GetRandomSpawn(playerTrans.position, playerTrans.forward, 180.0f, out pos) )
				{
					m_emitter.transform.position = pos;
					m_emitter.EmitCreep(ChooseCreep());
				}
			}
		}
		
		// need time for power up?
		if (m_currentTime > m_spawnNewPowerupAt)
		{
			// reset anytime
			m_spawnNewPowerupAt = m_currentTime + UnityEngine.Random.Range(m_minNewPowerupTime, m_maxNewPowerupTime) +
				PlayerStats.Instance.GetStatBonus(AffectedStat.Stat.POWERUP_SPAWN_RATE);
			
			Transform playerTrans = player.transform;
			Vector3 pos;
			if ( GetRandomSpawn(playerTrans.position, playerTrans.forward, 60.0f, out pos) )
			{
				MakeAMysteryBox(pos);
			}
		}

		// need a friend to save?
		if (m_currentTime > m_spawnNewCivilianAt)
		{
			// reset anytime
			m_spawnNewCivilianAt = m_currentTime + UnityEngine.Random.Range(m_minNewCivilianTime, m_maxNewCivilianTime)
				+ PlayerStats.Instance.GetStatBonus(AffectedStat.Stat.CIVILIAN_SPAWN_RATE);
			
			// also make sure we don't have too many civilians
			if (LevelSetup.Instance.GetVIPCount() > this.m_maxCivilians || 
				LevelSetup.Instance.GetPlayer().Collector.SnakeCount >= m_maxSnakeTrail)
			{
				// Leaves Update; this is safe only because the civilian block runs last.
				return;
			}
			
			int whichCiv = UnityEngine.Random.Range(0, m_civilianPrefabs.Length);
			Transform playerTrans = player.transform;
			Vector3 pos;
			if ( GetRandomSpawn(playerTrans.position, playerTrans.forward, 60.0f, out pos) )
			{
				GameObject civObj = UnityEngine.Object.Instantiate(m_civilianPrefabs[whichCiv], pos, Quaternion.identity) as GameObject;
				CivilianPickup civie = civObj.GetComponent<CivilianPickup>();
				// Replaces the civilian's wander with a zero offset.
				civie.m_vip.MyFollower.WanderFunc = delegate() {
					return Vector3.zero;
				};
				// should we make his character be a friend of mine?
				if (JALVANEXFacebook.Instance.HasCachedFriends() && m_numFriends < m_maxFBFriends &&
					Random.Range(0.0f, 1.0f) <= kChanceOfFBFriend )
				{
					// The callback captures civie and runs whenever the friend list is delivered.
					// It then picks one friend at random and copies its id and name onto the
					// civilian.
					JALVANEXFacebook.Instance.GetFriends( (bool bSuccess, List<object> friends) => {
						if (friends == null || friends.Count == 0)
						{
							Debug.LogError("WTF invalid friends list");
							return;
						}
						
						// pick one at random
						object dItem = friends[Random.Range(0, friends.Count)];
						Dictionary<string, object> d = dItem as Dictionary<string, object>;
						if (d == null)
						{
							Debug.LogError("Fail: friend object is not a dictionary");
							return;
						}
						
						// Counted only once a valid friend record is applied, so m_maxFBFriends
						// limits applied friends rather than requests.
						++m_numFriends;
						civie.m_vip.m_fbID = d.SafeGetString("id");
						civie.m_vip.m_fbName = d.SafeGetString("name");
					}, false);
				}
			}
		}
	}
	
	public bool GetRandomSpawn(Vector3 awayFrom, Vector3 forward, float thetaRand, out Vector3 pos)
	{
		bool foundAGoodSpawn = false;
		pos = Vector3.zero;
		int ii = 0;
		NavMesh nav = NavMesh.Instance;
		do
		{
			float rand = Random.Range(-thetaRand, thetaRand);
			// Candidate lies m_spawnRandRange (15 by default) from the player, along the forward
			// direction turned by a random yaw within ±thetaRand degrees.
			Vector3 rotV = (Quaternion.Euler(0,rand,0))*forward*m_spawnRandRange;
			pos = awayFrom + rotV;
			
			Vector3 nPos = nav.ToNav(pos);
			int poly = nav.FindMeshPolyNear(nPos,1f,20);
			
			if (poly != -1 && poly < nav.PolyList.Count)
			{
				NavMesh.MeshPoly p = nav.PolyList[poly];
				// Points off the nearest polygon are replaced by a random point inside that
				// polygon, which may move them closer to the player.
				if (!p.IsPosInside(nPos))
				{
					pos = nav.PolyList[poly].GetRandomPos();
				}
	
				// Accepted only beyond two thirds of the range, i.e. more than 10 units with the
				// default 15. Up to five attempts are made.
				foundAGoodSpawn = (pos-awayFrom).magnitude > 2f*m_spawnRandRange/3f;  // don't too close in to us
			}
			else
			{
				foundAGoodSpawn = false;
			}
			++ii;
		}while (!foundAGoodSpawn && ii < 5);
		
		if (foundAGoodSpawn)
		{
			// Height is forced to the stored nav mesh height only for a successful spawn.
			pos.y = m_navMeshY;
			lastRandomSpawn = pos;
		}
		
		return foundAGoodSpawn;
	}
	Vector3 lastRandomSpawn;
	
	public void SpawnZombies(List<Transform> locations)
	{
		NavMesh nav = NavMesh.Instance;
		HumanVIP player = LevelSetup.Instance.GetVIP(0);
		
		if (player == null || player.m_currHealth <= 0)
		{
			return;
		}
		
		// Records the player's height, as Update does, so spawns from this path share it.
		m_navMeshY = player.transform.position.y;
		
		for (int ii = 0; ii < locations.Count; ++ii)
		{		
			Vector3 pos = locations[ii].position;
			// Each location is snapped to the closest nav-mesh point before its height is
			// replaced.
			pos = nav.ClosestOnMesh(pos);
			pos.y = m_navMeshY;
			m_emitter.transform.position = pos;
			m_emitter.EmitCreep(ChooseCreep());
		}
	}
	
	public GameObject MakeAMysteryBox(Vector3 where)
	{
		int whichObstacle = UnityEngine.Random.Range(0, m_pickupPrefabs.Length);
		// Spawns a random pickup prefab using that prefab's own rotation.
		return UnityEngine.Object.Instantiate(m_pickupPrefabs[whichObstacle], where, m_pickupPrefabs[whichObstacle].transform.rotation) as GameObject;
	}
}
