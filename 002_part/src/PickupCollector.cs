/*
 * Tracks the player's distance run, coins and deliveries, and turns them into a score every frame.
 * Start sets base stats in PlayerStats and spawns a child trigger area bound to this collector.
 * After that, LateUpdate adds distance while the level is live and the player has control, then
 * recomputes the score. Each recompute is copied into static fields for other code to read, and
 * setting s_staticsDirty makes the next LateUpdate call OnReset. Snake and FollowerSnake are
 * parallel lists, filled together by AddSnake and emptied together by ClearSnake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Put on the master object of the player (singleton?)
//  Tracks attributes for player: radius, speed, items collected...
public class PickupCollector : MonoBehaviour, JALVANEXNotifyReset {
	public float m_radius = 1.0f;
	private int  m_coins = 0;
	private int  m_deliveries = 0;
    private int  m_deliveryCount = 0;
	private float m_distanceRun = 0;

    /// <summary>
    /// Position from the previous LateUpdate. It is refreshed every frame, even when distance is
    /// not counted, so movement while the level is not live never piles up into one large step
    /// later.
    /// </summary>
    private Vector3 lastPos;	// track player pos delta to track distance run
	private Transform cachedTransform;

    public static int SCORE_DISTANCE_DIVISOR = 5;
    public static float SCORE_DISTANCE_BONUS_MULTIPLIER = 1.0f;
    public static int SCORE_DELIVERY_BONUS_PER_TOPPING = 300;

	public int 		m_score;
	public static int	m_staticscore;
	public static int	m_staticcoins;
    public static float   m_staticdistance;
    /// <summary>
    /// When set, the next LateUpdate clears this flag and calls OnReset once.
    /// </summary>
    public static bool s_staticsDirty = false;

    [HideInInspector]
    public GameObject m_nextTrailTarget;

    private List<NavFollower> m_followerSnake;
    private List<GameObject> m_snake;

    /// <summary>
    /// Calls RemoveNulls on the list before counting it. Reading the count therefore also changes
    /// Snake.
    /// </summary>
    public int SnakeCount { get { if (m_snake == null) return 0; m_snake.RemoveNulls(); return m_snake.Count; } }
    /// <summary>
    /// Number of followers plus one in endless mode, otherwise 1. It is refreshed in LateUpdate and
    /// scales both distance gained and delivery points.
    /// </summary>
    public static int m_endlessMult = 1;

    public List<NavFollower> FollowerSnake
    {
        get {
            if (m_followerSnake == null)
            {
                m_followerSnake = new List<NavFollower>();
            }
            return m_followerSnake;
        }
    }

    public List<GameObject> Snake
    {
        get {
            if (m_snake == null)
            {
                m_snake = new List<GameObject>();
            }
            return m_snake;
        }
    }

    public void AddSnake(GameObject go, NavFollower f)
    {
        Snake.Add(go);
        FollowerSnake.Add(f);
    }

    public void ClearSnake()
    {
        Snake.Clear();
        FollowerSnake.Clear();
        m_nextTrailTarget = null;
    }

    /// <summary>
    /// Resets distance and coins and re-bases lastPos, so the next frame adds no distance.
    /// Deliveries and delivery count are left as they are.
    /// </summary>
    public void OnReset()
    {
        lastPos = cachedTransform.position;
        m_distanceRun = 0;
        m_coins = 0;
        ComputeScore();
    }

    public void ComputeScore()
    {
		// Tutorial levels use a modifier of 0, so distance adds nothing there and only deliveries
		// score.
		float scoreDistanceBonusModifier = (MonoSingleton<LevelSetup>.Exists() && MonoSingleton<LevelSetup>.Instance.m_isTutorial) ? 0.0f : SCORE_DISTANCE_BONUS_MULTIPLIER;
        // Distance is rounded to a multiple of SCORE_DISTANCE_DIVISOR, then delivery points are
        // added. Example: 123 units gives 123/5 = 24.6, which rounds to 25, times 5 = 125. Two
        // toppings give 2*300 = 600, so the total is 725.
        m_score = Mathf.RoundToInt((scoreDistanceBonusModifier * m_distanceRun) / SCORE_DISTANCE_DIVISOR) * SCORE_DISTANCE_DIVISOR + m_deliveries * SCORE_DELIVERY_BONUS_PER_TOPPING;
		
		// The SCORE stat then scales the whole total; at 1.0 the 725 stays 725.
		m_score = Mathf.RoundToInt(m_score * AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.SCORE));

        m_staticscore = m_score;
        m_staticcoins = m_coins;
        m_staticdistance = m_distanceRun;
    }

    public int NumDelivered { get { return m_deliveryCount; } }

	// Use this for initialization
	virtual public void Start () 
    {
        // MAGNETISM must be set before AttachToCollector below, because the area reads it once to
        // size its trigger sphere.
        AutoCreatedSingleton<PlayerStats>.Instance.SetBaseStat(AffectedStat.Stat.MAGNETISM, m_radius);

		// Spawn a kinematic object w/ collider, add to this as child, up top on a layer for magnetism effects
		GameObject go = new GameObject("PickupCollectorArea");
		go.transform.position = this.transform.position;

		PickupCollectorArea area = go.AddComponent(typeof(PickupCollectorArea)) as PickupCollectorArea;
		area.AttachToCollector(this);
		
		// just a little optimization so we don't have to cache this when we update for distance
		cachedTransform = transform;
		lastPos = cachedTransform.position;
		
		AutoCreatedSingleton<PlayerStats>.Instance.SetBaseStat(AffectedStat.Stat.SCORE, 1.0f);
		AutoCreatedSingleton<PlayerStats>.Instance.SetBaseStat(AffectedStat.Stat.COIN_VALUE, 1.0f);
	}
	
	// Update is called once per frame
	virtual public void LateUpdate () 
    {
		Vector3 delta;
		
		delta = cachedTransform.position;
		
        LevelSetup level = MonoSingleton<LevelSetup>.Instance;
        if (level != null && level.IsLevelLive && level.HasControl)
        {
            if (SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
            {
                // Example: with two following VIPs, a 0.5 unit step adds 1.5 to the distance.
                m_endlessMult = level.NumFollowingVIPs() + 1;
            }
            else
            {
                m_endlessMult = 1;
            }
            m_distanceRun += (delta - lastPos).magnitude * m_endlessMult;
        }
		
		lastPos = delta;

        ComputeScore();

        if (PickupCollector.s_staticsDirty)
        {
            PickupCollector.s_staticsDirty = false;
            OnReset();
        }
	}
	
	public void AddCoins(int num, bool showMessage)
	{
        // Coins are ignored entirely in endless mode: no total change, no callback, no recompute.
        if (SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
        {
            return;
        }

		m_coins += num;
		
        if (showMessage && s_onCoinGet != null)
        {
			s_onCoinGet(num);
		}

        ComputeScore();
    }

    // denote a topping (a delivery thing) had been collected
    public void AddDelivery(int toppingCount)
    {
        m_deliveryCount++;
        // Uses the multiplier from the latest LateUpdate. Example: 3 toppings with 1 follower in
        // endless mode adds 3*2 = 6.
        m_deliveries += toppingCount * m_endlessMult;
    }

    public static Action<int> s_onCoinGet = null;
}
