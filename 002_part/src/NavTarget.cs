/*
 * Marks an object that agents can target, and lets them approach it from set spots around it. Each
 * enabled target puts a Marker into one static OverlapDatabase shared by every NavTarget, keyed on
 * its XZ position, and Update moves that entry whenever the object moves. Targets with
 * m_hasAttackSpots get six spot objects in a ring when Start runs. These spots follow the target,
 * record whether they stand on the NavMesh, and are handed out by ClosestFreeAttackSpot. Update
 * does nothing until a NavMesh exists; if Start found none, the target waits for the level-ready
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavTarget : MonoBehaviour
{
    public enum TargetType
    {
        HUMAN,
        BLOCKADE,
        VIP,
        ZOO,
        ZOO_ENTRANCE,
        BOMB,
    };

    public float m_radius;
    public TargetType m_targetType;
    public float m_priorityDistanceWeight = 1f;
    public float m_oneShotChance;

    public bool m_hasAttackSpots = true; 
    public float m_attackSpotRadius = 1f;
    public float m_attackSpotDistance = 2f;

    private List<NavTargetAttackSpot> m_attackSpots;
    public int m_freeAttackSpotCount;

    /// <summary>
    /// A target without attack spots always reports a free spot.
    /// </summary>
    public bool HasFreeSpot { get { return !m_hasAttackSpots || m_freeAttackSpotCount > 0; } }

    public bool m_bValid;
    public bool Valid 
    {
        get
        {
            return m_bValid;
        }
        set
        {
            m_bValid = value;
        }
            
    }

    /// <summary>
    /// The entry stored in the overlap database. The squared radius is cached for the inside test,
    /// so radius changes must go through UpdateRadius to keep both fields in step.
    /// </summary>
    public class Marker : OverlapDatabase<Marker>.OverlapDBQuery
    {
        public Vector3 m_position;
        public NavTarget m_target;
        public float m_radius;
        private float m_radiusSqr;

        public Marker(NavTarget target, float radius)
        {
            m_target = target;
            m_radius = radius;
            m_radiusSqr = radius*radius;
        }

        /// <summary>
        /// Tests against the target's current transform rather than m_position; a point exactly on
        /// the circle counts as outside.
        /// </summary>
        public bool IsPosInside(Vector2 pos)
        {
            Vector3 p = m_target.gameObject.transform.position;
            Vector2 p2 = new Vector2(p.x, p.z);
            return (pos - p2).sqrMagnitude < m_radiusSqr;
        }

        public void UpdateRadius(float r)
        {
            m_radius = r;
            m_radiusSqr = r*r;
        }

        public override float Bloat { get { return m_radius; } }
    };

    private static OverlapDatabase<Marker> _s_overlapDB;
    /// <summary>
    /// Created on first use with origin zero and s_overlapDBMinInterval, then shared by all
    /// NavTargets; nothing here resets it.
    /// </summary>
    public static OverlapDatabase<Marker> OverlapDB 
    {
        get
        {
            if (_s_overlapDB == null)
            {
                _s_overlapDB = new OverlapDatabase<Marker>(Vector3.zero, s_overlapDBMinInterval);
            }
            return _s_overlapDB;
        }
    }

    Marker m_marker;
    OverlapDatabase<Marker>.Token m_markerToken;
    NavMesh m_navMesh; 

    private const float s_overlapDBMinInterval = 4f;

    /// <summary>
    /// Builds the marker once; later calls keep the existing one, so its radius comes from m_radius
    /// at that first call.
    /// </summary>
    void ConstructMarker()
    {
        if (m_marker == null)
        {
            m_marker = new Marker(this, m_radius);
        }     
    }

    /// <summary>
    /// The token check stops repeated calls from adding the marker twice.
    /// </summary>
    void AddToOverlapDB()
    {
        if (m_marker != null && m_markerToken == null)
        {
            Vector3 pos = gameObject.transform.position;
            Vector2 p2 = new Vector2(pos.x,pos.z);
            m_marker.m_position = pos;
            m_markerToken = OverlapDB.Add(m_marker, p2, 0);
        }
    }


    void MoveInOverlapDB()
    {
        if (m_markerToken != null && m_marker != null)
        {
            Vector3 pos = gameObject.transform.position;
            // Unity's Vector3 inequality compares approximately, so very small moves skip the
            // update.
            if (m_marker.m_position != pos)
            {
                Vector2 p2 = new Vector2(pos.x, pos.z);
                OverlapDB.Move(m_markerToken,p2);
                m_marker.m_position = pos;
               
                // send around updated positions
                if (m_attackSpots != null)
                {
                    // Spots only move when the target moves. Each keeps its fixed offset, and
                    // m_onNav is refreshed from a poly lookup at the spot's new position.
                    NavMesh navMesh = NavMesh.Instance;
                    foreach (NavTargetAttackSpot spot in m_attackSpots)
                    {
                        spot.gameObject.transform.position = pos + spot.Offset;

                        // decide if the spot is still on the nav mesh
                        spot.m_onNav = navMesh.FindMeshPoly(spot.gameObject.transform.position) >= 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity runs OnEnable before Start, so the marker is created and registered here from the
    /// first enable.
    /// </summary>
    void OnEnable()
    {
        ConstructMarker();
        AddToOverlapDB();
    }

    void OnDisable()
    {
        // The token is cleared here, so after a disable and enable AddToOverlapDB re-adds the
        // marker.
        if (m_markerToken!=null)
        {
            OverlapDB.Remove(m_markerToken);
            m_markerToken = null;
        }       
    }

    /// <summary>
    /// Unity calls OnDisable before OnDestroy, and OnDisable removes the database entry. This
    /// method only tears down the spot objects, skipping any that are already destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (m_attackSpots != null)
        {
            foreach (var spot in m_attackSpots)
            {
                if (spot != null)
                {
                    Destroy(spot.gameObject);
                }
            }
            m_attackSpots.Clear();
        }
        m_attackSpots = null;

        m_marker = null;
        m_markerToken = null;
        m_navMesh = null;
    }

    /// <summary>
    /// The marker built in OnEnable or Start must already exist.
    /// </summary>
    public void UpdateRadius(float r)
    {
        m_radius = r;
        m_marker.UpdateRadius(r);
    }

    void OnLevelReady()
    {
        m_navMesh = NavMesh.Instance;        
    }

    void Start()
    {
        m_navMesh = NavMesh.Instance;
        if (m_navMesh == null)
        {
            // Without a NavMesh yet, OnLevelReady fills it in later, and Update stays idle until
            // then.
            LevelSetup.Instance.AddLevelReadyDelegate(OnLevelReady);
        }

        ConstructMarker();

        if (m_hasAttackSpots)
        {
            m_attackSpots = new List<NavTargetAttackSpot>();

            // some points around the target
            int divs = 6;
            // Places six spots spaced 60 degrees apart at m_attackSpotDistance: with distance 2,
            // i=1 gives angle π/3 and offset (1, 0, 1.732).
            for (int i = 0; i < divs; ++i)
            {
                float angle = Mathf.PI * 2 * ((float)i / (float)divs);
                Vector3 offset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * m_attackSpotDistance;
                GameObject spot = new GameObject("NavTargetArea");
                spot.transform.position = this.transform.position + offset;
                NavTargetAttackSpot navTargetArea = (spot.AddComponent(typeof(NavTargetAttackSpot)) as NavTargetAttackSpot);
                navTargetArea.Offset = offset;
                navTargetArea.AttachToTarget(this);

                m_attackSpots.Add(navTargetArea);
            }
        }
    }

    void Update()
    {
        if (m_navMesh == null)
            return;

        // Calling these every frame re-adds the marker after a disable and enable, and keeps the
        // entry on the object's position.
        ConstructMarker();
        AddToOverlapDB();
        MoveInOverlapDB();

        if (m_attackSpots != null)
        {
            // enable totally surrounded attack spots
            foreach (NavTargetAttackSpot spot in m_attackSpots)
            {
                spot.SpotEnableCheck();
            }
        }
    }

    /// <summary>
    /// Determines nearest unclaimed, enabled point around the target
    /// </summary>
    /// <param name="attackerPos">World position of requester</param>
    /// <returns>A free spot, if any</returns>
    public NavTargetAttackSpot ClosestFreeAttackSpot(Vector3 attackerPos)
    {
        if (!m_hasAttackSpots)
            return null;

        // return the closest spot - designed for an attacker
        float pd = 0;
        // Compares squared distances. The first enabled spot is taken, and only a strictly closer
        // one replaces it, so ties keep the earlier spot in ring order; if no spot is enabled the
        // result is null.
        NavTargetAttackSpot result = null;
        foreach (NavTargetAttackSpot spot in m_attackSpots)
        {
            // skip if disabled
            if (!spot.SpotEnabled) 
                continue;

            float d = (spot.transform.position - attackerPos).sqrMagnitude;
            if (result == null || d < pd)
            {
                pd = d;
                result = spot;
            }
        }
        return result;
    }

    /// <summary>
    /// The list has one entry per claimed spot, so an attacker holding two spots appears twice; a
    /// target without spots gives an empty list.
    /// </summary>
    public List<GameObject> GetSurroundingAttackers()
    {
        List<GameObject> res = new List<GameObject>();
        if (m_attackSpots == null)
            return res;

        foreach (NavTargetAttackSpot attackSpot in m_attackSpots)
        {
            if (attackSpot.m_claimer != null)
            {
                res.Add(attackSpot.m_claimer);
            }
        }

        return res;
    }

}
