/*
 * Spawns creeps at this object's position and steers each new follower with a shared target query
 * once the invasion has started. Update keeps that shared query aimed at the first non-null entry
 * of m_targets. When the list is empty and no target is set, it aims at the nearest VIP instead.
 * EmitCreep creates a prefab instance, counts it and passes its follower to PrepFollower, which
 * gives the follower either a query of its own through a detector or the shared query. The nested
 * TargetListQuery changes the target and destination it reports, based on a level-wide override
 * and on whether the targeted human is still alive.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmitCreeps : MonoBehaviour
{
	public GameObject m_creepPrefab;
	public NavMesh m_navMesh;	
	public List<GameObject> m_targets = new List<GameObject>();
	
	private float m_time;
	/// <summary>
	/// Raised in EmitCreep only when the new object has a NavFollower and lowered by RemoveCreep;
	/// followers added through AddConverted are not counted.
	/// </summary>
	private int m_emitted;
	
	/// <summary>
	/// Followers without a detector seek this object directly, and non-wandering detectors wrap it
	/// in a NavTargetQuery, so changing its Target moves all of them.
	/// </summary>
	private TargetListQuery m_query = new TargetListQuery();
	
	public int NumEmitted { get { return m_emitted; } }

	/// <summary>
	/// Drops references when the emitter goes away; the CurrTarget getter then returns null because
	/// it checks the query first.
	/// </summary>
	void OnDestroy()
	{
		m_creepPrefab = null;
		m_navMesh = null;
		m_targets = null;
		m_query = null;
	}

	public GameObject CurrTarget
	{
		get{ return m_query == null ? null : m_query.Target; }
		set{ m_query.Target = value; }
	}
	
	public bool Scheduled{ get; set; }
	
	void Start()
	{
		gameObject.tag = "Emitter";
	}
	
	void Update()
	{
		// No targeting happens until the level singleton exists and the invasion flag is set.
		if( LevelSetup.Instance == null || !LevelSetup.Instance.InvasionStarted )
		{
			return;
		}
		
		// seek the player by default
		if(m_query != null)
		{
			// A non-empty list takes priority and is checked again every frame, so the first live
			// entry replaces any current target; if every entry is null, the target stays as it
			// was.
			if(m_targets.Count > 0)
			{
				for(int i = 0; i < m_targets.Count; i++)
				{
					if(m_targets[i] != null)
					{
						m_query.Target = m_targets[i];
						break;
					}
				}
			}
			else if(m_query.Target == null)
			{
				// Nearest-VIP search, run only when the list is empty and nothing is targeted.
				// sqrDist of -1 means no candidate yet. Example: VIPs at squared distances 25 and
				// 9 pick the one at 9. Squared lengths keep the same order as real distances.
				int vipCount = LevelSetup.Instance.GetVIPCount();
				float sqrDist = -1f;
				HumanVIP target = null;
				for( int i=0; i<vipCount; i++ )
				{
					HumanVIP vip = LevelSetup.Instance.GetVIP(i);
					if( vip != null )
					{
						Vector3 diff = (vip.transform.position - transform.position);
						float thisSqrDist = diff.sqrMagnitude;
						if( sqrDist < 0f || thisSqrDist < sqrDist )
						{
							sqrDist = thisSqrDist;
							target = vip;
						}
					}
				}
				
				// If no VIP is found, the target stays null and the search runs again next frame.
				if( target != null )
				{
					m_query.Target = target.gameObject;
				}
			}
		}
	}
	
    /// <summary>
    /// Query used by emitters and wanderers. Its Target getter returns HumanVIPPlayer.SnakeFollower
    /// in place of VIP 0 whenever a follower exists. Its setter caches the target's HumanBase so
    /// HasDest and Dest can check health.
    /// </summary>
    public class TargetListQuery : NavTargetQuery
    {
        public HumanBase cachedHuman;

        public override GameObject Target
        {
            get
            {
                if (base.Target != null && HumanVIPPlayer.SnakeFollower != null && base.Target == LevelSetup.Instance.GetVIP(0).gameObject)
                    return HumanVIPPlayer.SnakeFollower;

                return base.Target;
            }
            set
            {
                base.Target = value;
                // Reads back through the overriding getter, so for VIP 0 with a snake follower the
                // cached HumanBase comes from the follower. The assigned object must not be null,
                // because GetComponent is called on the result.
                cachedHuman = Target.GetComponent<HumanBase>();
            }
        }

        public override bool HasDest
        {
            get
            {
                // A level-wide override target gives every such query a destination, even when the
                // cached human is dead.
                if (LevelSetup.Instance.m_overrideInfectedTarget != null)
                {
                    return true;
                }
                
                // A cached human with health at or below zero means no destination, so followers
                // stop chasing a dead target.
                if (cachedHuman != null && cachedHuman.m_currHealth <= 0f)
                    return false;

                return base.HasDest;
            }
        }

        public override GameObject Dest
        {
            get
            {
                // Same priority as HasDest: first the override object, then the dead-target check,
                // then the base destination.
                GameObject overrideDest = LevelSetup.Instance.m_overrideInfectedTarget;
                if (overrideDest != null)
                    return overrideDest;

                if (cachedHuman != null && cachedHuman.m_currHealth <= 0f)
                    return null;

                return base.Dest;
            }
        }
    }

	
	/// <summary>
	/// Binds the follower to this emitter, prepares its navigation and chooses which query it
	/// seeks.
	/// </summary>
	void PrepFollower(NavFollower follower)
	{
		GameObject newZombie = follower.gameObject;
		if(newZombie != null)
		{
			follower.Emitter = this;
			
			// Passes the NavMesh singleton rather than the m_navMesh field.
			follower.PrepNav(NavMesh.Instance);

            NavFollower.DestQuery query;

            NavTargetDetector detector = newZombie.GetComponent<NavTargetDetector>();
            if (detector != null)
            {
                NavTargetQuery detect_query;

                // Wanders if the follower can wander, the level is not raging and a roll passes.
                // For example, m_zombieWanders of 0.3 passes about 30% of rolls. Tutorial levels
                // and begin-level spawning always wander. A wanderer gets a fresh TargetListQuery
                // with no target set.
                if ((follower.m_wanderSpeed > 0f && !LevelSetup.Instance.IsRaging  && Random.Range(0f, 1f) <= LANBEVOZombieManager.Instance.m_zombieWanders) 
                    || (ProgressionManager.Instance.IsTutorialLevel || LANBEVOZombieManager.Instance.BeginLevelSpawningZombies))
                {
                    // zomibes wander
                    detect_query = new TargetListQuery();
                }
                else
                {
                    // detector targets a wandering point 
                    // (switches to attacking player when within trigger)
                    detect_query = new NavTargetQuery(m_query);
                }

                // The detector and the follower hold the same query object, so what the detector
                // sets is what the follower seeks.
                detector.Query = detect_query;
                query = detect_query;
            }
            else
            {
                // right from the spawn point, go
                query = m_query;
            }

            follower.Seek(query);
		}
	}
	
	/// <summary>
	/// Prepares an existing follower like a new one but leaves NumEmitted unchanged.
	/// </summary>
	public void AddConverted(NavFollower newFollower)
	{
		PrepFollower(newFollower);
	}
	
	public GameObject EmitCreep(GameObject creepPrefab)
	{
		// When the level is capped, nothing is created or counted.
		if (LevelSetup.Exists() && LevelSetup.Instance.Capped)
		{			
			return null;
		}
		
		// Falls back to the singleton when no mesh was assigned, and to the default prefab when
		// none is passed.
		if(m_navMesh == null)
			m_navMesh = NavMesh.Instance;
		
		if(creepPrefab == null)
			creepPrefab = m_creepPrefab;
		
		if(m_navMesh != null && creepPrefab != null)
		{
			// Random.Range with int arguments gives a whole-degree yaw from 0 to 359.
			GameObject newCreep = PrefabInfo.Instantiate(creepPrefab, gameObject.transform.position, Quaternion.Euler(0.0f, Random.Range(0, 360), 0.0f));
			
			if (newCreep != null)
			{
				NavFollower follower = newCreep.GetComponent<NavFollower>();
				if (follower)
				{
					++m_emitted;
					PrepFollower(follower);
				}
			}

			// An instance without a NavFollower is still returned, but it is not counted or
			// prepared.
			return newCreep;
		}
		
		return null;
	}

	
	/// <summary>
	/// Each call lowers the count by one with no lower bound, so NumEmitted only stays accurate
	/// when calls match counted emissions.
	/// </summary>
	public void RemoveCreep(GameObject go)
	{
		--m_emitted;
	}
}
