/*
 * Steers one agent across a NavMesh each frame by choosing a destination, turning it into a
 * direction, pushing away from nearby deflectors, clipping the move against blocking planes and
 * then moving and rotating the GameObject. Update takes its target from a recruiter (chasing the
 * recruiter's human or marching behind a leader), from the DestQuery set by Seek, or else wanders.
 * The direction comes from m_creepPath, and the blocking planes come from the NavBlocker and the
 * path. They are gathered into one static list that every instance clears and refills during its
 * own Update. PrepNav must assign Nav first, because Update does nothing while Nav is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavFollower : NavDeflector, JALVANEXNotifyReset {
    /// <summary>
    /// Supplies the current destination for Seek; Update reads HasDest and Dest each frame, and
    /// Speed reads HasDest. UseFallback starts as true.
    /// </summary>
    public abstract class DestQuery {
        public bool   UseFallback { get; set; }
        public DestQuery() { UseFallback = true; }
        public abstract bool HasDest    { get; }
        public abstract GameObject Dest { get; }
    }

    /// <summary>
    /// A blocking line in the XZ plane through m_pos. BlockByNavPlanes treats m_norm as pointing to
    /// the side the agent may occupy. m_src becomes Obstruction when this plane clips a move.
    /// </summary>
    public class NavPlane {
        public GameObject m_src;
        public Vector2 m_pos;
        public Vector2 m_norm;
        public bool Invalid { get { return m_norm.x == 0 && m_norm.y == 0; } }
        public NavPlane(GameObject src, Vector2 pos, Vector2 norm) {
            m_src  = src;
            m_pos  = pos;
            m_norm = norm;
        }

        /// <summary>
        /// Shared instance whose zero normal makes Invalid true.
        /// </summary>
        public static NavPlane s_invalid = new NavPlane(null, Vector2.zero, Vector2.zero);
    }

    private const   int GETDIR_MAXPERFRAME_APPROX = 8;
    private const   float MAX_SEPARATION_FORCE = 30.0f;
    private const   float BASE_SEPARATION_FORCE = 12.0f;
    private const   float s_initPathlessTime = 5.0f;
    private const   float s_maxStuckTime = 0.5f;
    private const   float s_bounceOut = 5.0f;
    private const   float s_nearnessVel = 1.0f;
    private const   float s_powerVel = 3.0f;
    private const   float s_peakPower = 12.0f;
    private const   int s_numNearby = 3;
    private         bool   _m_bPause = false;
    /// <summary>
    /// Squared distance to the path destination within which Update ignores path directions and
    /// heads straight at it; zero or less disables this.
    /// </summary>
    public      float  m_sqrdistToJustGoStraight;
    /// <summary>
    /// Cosine of the largest turn allowed per Update between successive path directions, e.g. 0.9
    /// allows about 26 degrees.
    /// </summary>
    public      float  m_maxDirChangeDot;
    public      float  m_speed      ;
    /// <summary>
    /// Fraction of random slowdown applied once in Start. With m_speed 4 and m_speedMod 0.25, the
    /// final speed lies between 3 and 4.
    /// </summary>
    public      float  m_speedMod   ;
    public         int maxSphereBlockers = -1;
    /// <summary>
    /// Smoothed, unnormalised heading that scales the motion, so speed ramps up and down with it.
    /// Marching recruits also read a leader's value to find their slot behind it.
    /// </summary>
    public Vector3 m_avgDir       ;
    [HideInInspector]
    public bool   m_bForceWander;
    public bool m_isHuman = false;
    public float m_completionDistance;
    public float m_averageDirFactor;
    public float m_maxFacingDelta;

    private Vector3 m_lastDir = Vector3.zero;
    private Vector3 m_lastVel;
    /// <summary>
    /// Seconds of continuous obstruction, reset to zero on any frame without one.
    /// </summary>
    private float   m_stuckValue;
    private bool    m_stuck ;
    private const   int _s_initNumPlanes = 8;

    private DestQuery   m_targetQuery;
    public GameObject m_prevDest;
    private float       m_destDist;
    public NavTarget m_destTarget;
    public NavTargetAttackSpot m_destAttackSpot;
    private int         m_cachedDirExpire;
    /// <summary>
    /// Counts enabled instances; OnEnable and OnDisable keep it balanced.
    /// </summary>
    private static int  ms_TotalActive = 0;

    private NavBlocker m_blocker;
    /// <summary>
    /// Remembers that GetComponent found no NavBlocker, so Blocker does not search again.
    /// </summary>
    private bool       m_noBlocker;
    private GameObject m_obstruct;

    /// <summary>
    /// Reused by every instance. It is cleared and refilled for each move, so its contents only
    /// hold within a single Update.
    /// </summary>
    private static List<NavPlane> _s_blockingPlanes = new List<NavPlane>(_s_initNumPlanes);

    public bool             m_bGeneralRecruitable;
    [HideInInspector]
    public InfectedGeneral  m_recruiter;
    [HideInInspector]
    public NavFollower      m_marchTarget;
    public float m_marchSpeedScale = 1.0f;
    [HideInInspector]
    public float m_logicSpeedScale = 1.0f;

    private float m_stuckNearness;
    public float m_wanderSpeed = 2.5f;
    private Quaternion m_avgFacing = Quaternion.identity;
    [HideInInspector]
    public NavPath m_creepPath = new NavPath();
    public bool m_bUseAttackSpots = true;

    public override void OnDestroy() {
        base.OnDestroy();
        m_prevDest = null;
        m_destTarget = null;
        m_destAttackSpot = null;
        m_creepPath = null;

        Nav = null;
        Emitter = null;
        m_blocker = null;
        m_obstruct = null;
        m_recruiter = null;
        m_marchTarget = null;
    }
    public void  OnReset()  {
        m_avgDir    = Vector3.zero;
    }

    public List<NavDeflector> NearbyFollowers   { get { return m_nearDeflectors; } }
    /// <summary>
    /// Returns the closest entry of m_nearDeflectors. Because the starting bound is 1000000 squared
    /// units, only deflectors within 1000 units count. An equal distance replaces the earlier pick,
    /// and the result is null when none qualify.
    /// </summary>
    public GameObject NearestFollower   { get {
            float mind2 = 1000000;
            NavDeflector nearest = null;
            Vector3 pos = transform.position;

            foreach(NavDeflector nd in m_nearDeflectors) {
                if(null == nd) continue;
                
                Vector3 enpos   = nd.gameObject.transform.position;
                Vector3 delta   = enpos - pos;
                float   d2      = delta.sqrMagnitude;
                
                if(d2 > mind2) continue;
                
                nearest = nd;
                mind2   = d2;
            }
            return (null != nearest) ? nearest.gameObject : null;
        } }
    /// <summary>
    /// Humans skip the wander branch, so they always use the rage or base speed. Update resets
    /// m_marchSpeedScale to 1 unless the agent is marching.
    /// </summary>
    public float Speed  { get {
            if(!m_isHuman) {
                if(m_targetQuery == null || !m_targetQuery.HasDest) {
                    return m_wanderSpeed * m_marchSpeedScale;
                }
            }
                    
            if (MonoSingleton<LevelSetup>.Exists() &&
                MonoSingleton<LevelSetup>.Instance.IsRaging) {
                return MonoSingleton<LevelSetup>.Instance.RageSpeed * m_logicSpeedScale * m_marchSpeedScale;
            }

            return m_speed * m_logicSpeedScale * m_marchSpeedScale;
        } }
    public Vector3  LastWallNormal { get; set; }
    public delegate Vector3 WanderFuncType();
    public WanderFuncType  WanderFunc { get; set; }
    // Suspend updates
    public bool     m_bPause  {
        get { return _m_bPause; }
        set { _m_bPause = value; }
    }
    public Vector3 LastVel  { get { return m_lastVel; } }
    public bool Stuck       { get { return m_stuck ; } }
    public DestQuery TargetQuery    { get { return m_targetQuery; } }
    // Terrain handling
    public NavMesh   Nav          { get; set; }
    public EmitCreeps    Emitter      { get; set; }
    /// <summary>
    /// Looked up lazily and cached, including a failed lookup.
    /// </summary>
    public NavBlocker       Blocker      { get {
            if(!m_noBlocker && m_blocker == null) {
                m_blocker = gameObject.GetComponent<NavBlocker>();
                m_noBlocker = (null == m_blocker);
            }
            return m_blocker;
        } }
    public GameObject      Obstruction  { get { return m_obstruct; } }

    public override void Start() {
        base.Start();
        // Applied once, so re-enabling the component does not scale the speed again.
        m_speed *= Random.Range(1.0f - m_speedMod, 1.0f);
    }

    public override void OnEnable() {
        base.OnEnable();
        ms_TotalActive++;
    }

    public override void OnDisable() {
        base.OnDisable();
        ms_TotalActive--;

        Stop();
        // Deregisters from the emitter so it no longer tracks this creep while disabled.
        if (Emitter != null)    Emitter.RemoveCreep(this.gameObject);
    }

    /// <summary>
    /// Reference-counts m_blocking; Update only gathers blocker planes while the count is above
    /// zero, so calls must be paired.
    /// </summary>
    public void EnableBlocker(bool bEnable) {
        NavBlocker blocker = Blocker;
        if(blocker) {
            if(bEnable)     ++blocker.m_blocking;
            else            --blocker.m_blocking;
        }
    }

    public void PrepNav(NavMesh nm) {
        Nav = nm;
        // Seeds the path at the current position; Update needs Nav before it moves the agent.
        m_creepPath.Prep(nm, gameObject.transform.position);
    }

    public void Seek (DestQuery target) {
        m_targetQuery = target;
    }

    public void Stop ()     {
    }

    /// <summary>
    /// Adds a repulsion from every nearby deflector to dir and returns the result normalised.
    /// Nearness is subtracted from the XZ distance, and the push strength is min(30, 12/dist²). A
    /// gap of 1 gives 12, 2 gives 3, and 0.5 gives 48, which is clamped to 30. outVec is not unit
    /// length: it is the away vector divided by the gap.
    /// </summary>
    private Vector3 AdjustDirByNearby(Vector3 pos, Vector3 dir) {
        if(!m_bDeflectable) return dir;
        foreach(NavDeflector nd in m_nearDeflectors) {
            if(null == nd) continue;
            Vector3   enpos   = nd.gameObject.transform.position;
            Vector3   delta   = enpos - pos;
                     delta.y = 0.0f;
            float    dist    = Mathf.Max(0,delta.magnitude - Nearness);
            // Direction: Flip
            Vector3 outVec = -delta/(dist+1e-8f);
            // Direction: rotate around deflectors that aren't walking
            if(!(nd is NavFollower) || ((NavFollower)nd).m_bPause) {
            // Adds a 90-degree sideways term, three times stronger, so the agent circles round
            // static or paused obstacles instead of stalling head-on.
            outVec += new Vector3(-outVec.z,0,outVec.x)*s_powerVel;
            }

            float    scale   = Mathf.Min(MAX_SEPARATION_FORCE, BASE_SEPARATION_FORCE/ (dist*dist));

            dir += outVec*scale;
        }
        dir.Normalize();
        return dir;
    }

    /// <summary>
    /// Finds the nearest plane the XZ move would cross, measured along the move. It then slides the
    /// end point along that plane and clips it against any other plane the slide crosses. The y
    /// component of move is kept. LastWallNormal and m_obstruct record the first plane hit.
    /// </summary>
    private Vector3 BlockByNavPlanes(Vector3 pos, Vector3 move) {
        Vector2 pos2 = new Vector2(pos.x, pos.z);
        Vector2 move2 = new Vector2(move.x, move.z);
        float   length = move2.magnitude;
        float   invlength = 1.0f/length;
        Vector2 normMove2 = move2.normalized;

        float colDist = length;

        int numPlanes = _s_blockingPlanes.Count;

        int     minplane        = -1;

        Vector3  coltv = new Vector3(0,0);
        for (int iBound = 0; iBound < numPlanes; ++iBound) {
            NavPlane b = _s_blockingPlanes [iBound];
        
            Vector2 diff   = (pos2 -  b.m_pos);
            float   origD  = Vector2.Dot(diff  ,    b.m_norm);
            float   Ddotn  = Vector2.Dot(normMove2 , b.m_norm);

            // Planes the move runs parallel to or away from cannot be hit.
            if (Ddotn >= 0) continue;
            Vector3 colvn  = new Vector3(b.m_norm.x,0,b.m_norm.y);

            // Distance along the move to the plane. For example, 2 units in front with Ddotn -0.5
            // gives 4.
            float newDist = -origD/(Ddotn);

            if(newDist < colDist) {
                colDist = newDist;
                minplane = iBound;
                coltv = colvn;
            }
        }

        LastWallNormal = Vector3.zero;
        if(minplane != -1) {
            LastWallNormal = coltv;
            NavPlane b = _s_blockingPlanes[minplane];

            m_obstruct = b.m_src;

            Vector2 endpos2 = pos2 + move2;
            Vector2 diff    = (endpos2 -  b.m_pos);
            float origD  = Vector2.Dot(diff  ,    b.m_norm);

            // Fraction of the move reached before contact, giving the contact point p1.
            float d1 = colDist*invlength;
            Vector2                 p1 = pos2 + move2*d1;
            // Projects the unclipped end point onto the hit plane, so the remainder of the move
            // slides along the wall.
            Vector2                 d2 = endpos2 - b.m_norm * origD;

            // go through the planes...
            for (int i = 0; i < numPlanes; ++i) {
                if (i == minplane) continue;
                NavPlane b2 = _s_blockingPlanes[i];
                Vector2 diff1 = (p1 - b2.m_pos);
                Vector2 diff2 = (d2 - b2.m_pos);
                float origD1  = Vector2.Dot(diff1  ,    b2.m_norm);
                float origD2  = Vector2.Dot(diff2  ,    b2.m_norm);
                if (origD1   <= 0.0f) continue;
                if (origD2   >= 0.0f) continue;
                // clip proportionally against the crossed plane
                float  prop = origD1/(origD1+Mathf.Abs(origD2));
                Vector2 ndir    = (d2-p1);
                d2 = p1+ndir*prop;
            }

            endpos2 = d2;

            move2 = endpos2 - pos2;
            move = new Vector3(move2.x, move.y, move2.y);
        }

        return move;
    }

    private void Update() {
        // Paused time or zero-length frames leave every field, including the stuck timer,
        // unchanged.
        if (Time.timeScale == 0 || Time.deltaTime <= 0.0f) return;
        // Cleared before the pause check so paused agents report zero velocity.
        m_lastVel   = Vector3.zero;

        m_obstruct = null;

        if (m_bPause || Nav == null) return;

        Vector3 curpos = gameObject.transform.position;
        bool    bWander = true;
        // March scaling only lasts for the frame in which the marching branch sets it.
        m_marchSpeedScale = 1.0f;

        // overrides...
        if(m_recruiter != null && m_marchTarget != null) {
            if(m_recruiter.m_attackingHuman != null) {
                GameObject humObj = m_recruiter.m_attackingHuman.gameObject;

                // A new human clears the cached attack spot so one belonging to the old target is
                // not reused.
                if(humObj != m_prevDest) {
                    m_prevDest      = humObj;
                    m_destTarget    = humObj.GetComponent<NavTarget>();
                    m_destAttackSpot= null;
                }
                if(m_destAttackSpot != null && !m_destAttackSpot.SpotEnabled)
                    m_destAttackSpot = null;

                if(m_destAttackSpot == null && m_destTarget != null && m_destTarget.HasFreeSpot)
                    m_destAttackSpot = m_destTarget.ClosestFreeAttackSpot(curpos);

                Vector3 totarg = (m_destAttackSpot != null) ? 
                    m_destAttackSpot.transform.position :
                    humObj.transform.position;

                m_creepPath.SetDest(totarg);
                m_destDist = (curpos - totarg).magnitude;

            }
            else {
                // Slot one gap length behind the leader, opposite its smoothed heading.
                Vector3 recruitMarchPos = m_marchTarget.transform.position - m_marchTarget.m_avgDir.normalized*m_recruiter.m_marchGapSize;
                float   distToPos       = (recruitMarchPos - base.transform.position).magnitude;

                // Hurries recruits that fall behind. With a gap of 2, a distance of 3 gives 1.5,
                // and anything past 4 gives 2.
                m_marchSpeedScale = Mathf.Clamp(distToPos/m_recruiter.m_marchGapSize, 1.0f, 2.0f);
                m_creepPath.SetDest(recruitMarchPos);
                m_destDist = 400.0f;
            }

            bWander = false;

            // Requires TargetQuery to be a NavTargetQuery; an override makes the agent leave the
            // recruiter's group.
            if(((NavTargetQuery)TargetQuery).m_targetOverride) {
                m_recruiter.RemoveRecruit(this);
            }

        }
        else if(m_targetQuery != null && m_targetQuery.HasDest && !m_bForceWander) {
            // target -> humans
            GameObject dest = m_targetQuery.Dest;
            if(dest != m_prevDest) {
                m_prevDest   = dest;
                m_destTarget  = dest.GetComponent<NavTarget>();
                m_destAttackSpot = null;
            }
            if(m_destAttackSpot != null && !m_destAttackSpot.SpotEnabled)
                m_destAttackSpot = null;

            if(m_destAttackSpot == null && m_destTarget != null && m_destTarget.HasFreeSpot)
                m_destAttackSpot = m_destTarget.ClosestFreeAttackSpot(curpos);

            Vector3 totarg = (m_destAttackSpot != null) ? 
                m_destAttackSpot.transform.position :
                dest.transform.position;

            m_destDist = (curpos - totarg).magnitude;

            // lead a moving target
                NavFollower dnf = dest.GetComponent<NavFollower>();
                if(dnf != null) {
                    // Aims ahead of a moving target in proportion to the distance. At 10 units
                    // with a scalar of 0.2, the aim point is 2 units along the target's forward.
                    totarg += (m_destDist * MonoSingleton<LANBEVOZombieManager>.Instance.m_chaseAheadScalar)*dnf.transform.forward;
                    m_destDist = (curpos - totarg).magnitude;
                }


            m_creepPath.SetDest(totarg);


            bWander = false;
        }
        else {
            m_destDist = 100;
        }

        // All later steps use the position returned by the path.
        curpos = m_creepPath.UpdatePos(curpos);

        Vector3 rawDir;

        if(bWander) {
            if (WanderFunc != null) {
                rawDir = WanderFunc();
            }
            else {
                // Plans a new wander route when there is no path or the current one is finished.
                if(m_creepPath.Pathless || m_creepPath.PathComplete(curpos, m_completionDistance)) {
                    Nav.Wander(m_creepPath, curpos, this.gameObject.transform.forward);
                }

                rawDir = m_creepPath.GetDir(curpos);

                if(rawDir == Vector3.zero)  {
                    // Replans when the path gives no direction. rawDir stays zero for this frame,
                    // so the agent only moves on what remains of m_avgDir.
                    Nav.Wander(m_creepPath, curpos, this.gameObject.transform.forward);
                }
            }
        }
        else if(m_completionDistance > 0 && m_creepPath.PathComplete(this.gameObject.transform.position, m_completionDistance)) {
            rawDir = Vector3.zero;
        }
        else if(m_sqrdistToJustGoStraight > 0 && (m_creepPath.Dest - curpos).sqrMagnitude <= m_sqrdistToJustGoStraight) {
            rawDir = (m_creepPath.Dest - curpos).normalized;
        }
        else {
            rawDir = m_creepPath.GetDir(curpos);
        }

        // Keeps the path direction before turn limiting and separation; facing follows this copy.
        Vector3 rawDirCopy = rawDir;


        if(m_lastDir != Vector3.zero && rawDir != Vector3.zero) {
            float   doty = Vector3.Dot(m_lastDir, rawDir);
            if(doty < m_maxDirChangeDot) {
                // The blend approximates the allowed turn. With m_maxDirChangeDot 0.9 and a
                // 90-degree change (doty 0), t is 0.1, so the agent turns 9 degrees this frame.
                rawDir = Vector3.Slerp(m_lastDir, rawDir, (1.0f - m_maxDirChangeDot)/(1.0f-doty));
            }
        }

        // Stored before separation, so pushes from neighbours never feed into the turn limit.
        m_lastDir = rawDir;

        Debug.DrawLine(curpos, curpos + rawDir*10, Color.cyan);
        rawDir = AdjustDirByNearby(curpos, rawDir);
        Debug.DrawLine(curpos, curpos + rawDir*5, Color.red);


        // For example, a factor of 0.1 at 0.02 seconds per frame gives t = 0.06. Lerp clamps t at
        // 1.
        m_avgDir = Vector3.Lerp(m_avgDir, rawDir, m_averageDirFactor*Time.deltaTime*MAX_SEPARATION_FORCE);

        Vector3 motion = m_avgDir*(Speed*Time.deltaTime);
        if(motion.sqrMagnitude>0.00001f) {

            // Collect up all plane contacts
            _s_blockingPlanes.Clear();

            NavBlocker blocker = Blocker;
            // Planes from the blocker and from the path both go into the shared list before
            // clipping.
            if(null != blocker && blocker.m_blocking > 0)   blocker.GetPlanes(_s_blockingPlanes, curpos, motion, maxSphereBlockers);
            m_creepPath.GetPlanes(_s_blockingPlanes, curpos, motion);

            motion = BlockByNavPlanes(curpos, motion);

            // check path status, adjust is necessary
            if (m_creepPath.UpdatePath(curpos, motion)) {
                gameObject.transform.position = curpos + motion;
            }

        }
        // Stuck once something has obstructed the move for longer than s_maxStuckTime.
        m_stuckValue = (m_obstruct != null) ? m_stuckValue + Time.deltaTime : 0f;
        // For example, half a second of continuous obstruction marks the agent as stuck.
        m_stuck = m_stuckValue > s_maxStuckTime;

        // Keeps the previous facing when there is no path direction or the agent has barely moved.
        // Otherwise it turns at most m_maxFacingDelta degrees per second.
        m_avgFacing = (rawDirCopy == Vector3.zero || m_avgDir.sqrMagnitude < 0.00001f) ?
            m_avgFacing : Quaternion.RotateTowards( m_avgFacing, Quaternion.LookRotation(rawDirCopy), m_maxFacingDelta*Time.deltaTime);

        gameObject.transform.rotation = m_avgFacing;

        // Taken from the clipped motion, whether or not the path accepted the move.
        m_lastVel = motion/Time.deltaTime;
    }
}
