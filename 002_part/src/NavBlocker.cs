/*
 * Gives a game object a flat blocker shape on the XZ plane, either a circle or a rectangle fitted
 * to its local bounds. While m_blocking is positive, the shape is registered in one overlap
 * database shared by all blockers. Each Update rebuilds the shape when it asks for it, adds the
 * token if it is missing and moves it to the object's current position; disabling or clearing
 * m_blocking removes the token. GetPlanes reads the overlaps recorded for the token, picks a
 * function by the pair of shape types, and keeps the planes that the position is behind or can
 * reach with the given move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class NavBlocker : MonoBehaviour
{
    /// <summary>
    /// Smallest cell size of the shared database's grid; each coarser level doubles it.
    /// </summary>
    const float _s_overlapDBMinInterval = 4f;

    public int m_blocking;
    public BlockerType m_blockerType;
    public bool m_override;
    public Vector3 m_overrideMin;
    public Vector3 m_overrideMax;
    /// <summary>
    /// Passed to the database as the token's priority; values below 1 become 1, and it sets how
    /// many frames the token's recorded overlaps are kept before they are rebuilt.
    /// </summary>
    public int m_blockerPriority;

    /// <summary>
    /// The database reads Bloat to size the token's region, so Construct has to run before the
    /// shape is added or moved.
    /// </summary>
    abstract public class BlockerShape : OverlapDatabase<BlockerShape>.OverlapDBQuery
    {
        public GameObject m_gameObject;
        public float m_maxMove;
        protected float m_bloat;
        BlockerType m_type;

        abstract public bool NeedsConstruct(GameObject go);
        abstract public void Construct(GameObject go, Bounds localBounds, Matrix4x4 localToWorld);

        public BlockerShape(GameObject gameObject, BlockerType type)
        {
            m_gameObject = gameObject;
            m_type = type;
            if (type == BlockerType.CIRCLE)
            {
                // Circles get 2 extra units of bloat on top of their radius; rectangles keep 0.
                m_maxMove = 2f;
            }
        }
        /// <summary>
        /// Example: a circle of radius 1 reports 1 + 2 = 3.
        /// </summary>
        public override float Bloat { get { return m_bloat + m_maxMove; } }
        public BlockerType Type { get { return m_type; } }
    }

    private class BlockerCircle : BlockerShape
    {
        /// <summary>
        /// A negative radius marks the circle as not yet built. Once built it is never rebuilt, so
        /// later rotation or scale changes do not resize it.
        /// </summary>
        public float m_radius = -1f;

        public BlockerCircle(GameObject gameObject) :
            base(gameObject, BlockerType.CIRCLE)
        {}

        override public bool NeedsConstruct(GameObject go)
        {
            return m_radius < 0f;
        }

        override public void Construct(GameObject go, Bounds localBounds, Matrix4x4 localToWorld)
        {
            if (m_radius < 0f)
            {
                // Each column of localToWorld, scaled by half the bounds size, gives one world
                // half-axis of the box; only its x and z parts are kept.
                Vector3 x = localToWorld.GetColumn(0) * (localBounds.size.x * 0.5f);
                Vector2 x2 = new Vector2(x.x, x.z);
                Vector3 y = localToWorld.GetColumn(1) * (localBounds.size.y * 0.5f);
                Vector2 y2 = new Vector2(y.x, y.z);
                Vector3 z = localToWorld.GetColumn(2) * (localBounds.size.z * 0.5f);
                Vector2 z2 = new Vector2(z.x, z.z);

                // The radius is the longest projected half-axis, and ties go to the later axis.
                // Example: an identity matrix and size (2,4,1) give x2 (1,0), y2 (0,0) and z2
                // (0,0.5), so the radius is 1.
                Vector2 norm = (x2.sqrMagnitude > y2.sqrMagnitude) ?
                    ((x2.sqrMagnitude > z2.sqrMagnitude) ? x2 : z2) :
                    ((y2.sqrMagnitude > z2.sqrMagnitude) ? y2 : z2);

                m_radius = norm.magnitude;
                m_bloat = m_radius;
            }
        }
    }

    private class BlockerRect : BlockerShape
    {
        /// <summary>
        /// Rotation the rectangle was last built for; NeedsConstruct compares the live rotation
        /// against it.
        /// </summary>
        Quaternion m_rotation;
        public Vector2 m_offset;    // relative to gameObject
        public Vector2 m_halfExtent;
        public Vector2 m_major;   // normalized
        public Vector2 m_minor;   // normal of the major axis

        public BlockerRect(GameObject gameObject) :
            base(gameObject, BlockerType.RECT)
        {
        }

        override public bool NeedsConstruct(GameObject go)
        {
            // Only rotation triggers a rebuild. Moving the object is covered because the offset is
            // relative to it, and scale changes are not checked.
            return go.transform.rotation != m_rotation;
        }

        override public void Construct(GameObject go, Bounds localBounds, Matrix4x4 localToWorld)
        {
            m_rotation = go.transform.rotation;

            // calculate offset.
            Vector3 center = localToWorld.MultiplyPoint(localBounds.center);
            // Offset from the object's pivot to the bounds centre in XZ; BlockCircleRect adds it
            // to the live position, so moving the object needs no rebuild.
            Vector3 o = center - go.transform.position;
            m_offset = new Vector2(o.x, o.z);

            // construct the rectangle.
            // find the axis with maximum size?
            Vector3 x = localToWorld.GetColumn(0) * (localBounds.size.x * 0.5f);
            Vector2 x2 = new Vector2(x.x, x.z);
            Vector3 y = localToWorld.GetColumn(1) * (localBounds.size.y * 0.5f);
            Vector2 y2 = new Vector2(y.x, y.z);
            Vector3 z = localToWorld.GetColumn(2) * (localBounds.size.z * 0.5f);
            Vector2 z2 = new Vector2(z.x, z.z);

            Vector2 major = (x2.sqrMagnitude > y2.sqrMagnitude) ?
                ((x2.sqrMagnitude > z2.sqrMagnitude) ? x2 : z2) :
                ((y2.sqrMagnitude > z2.sqrMagnitude) ? y2 : z2);
            // normalize the major axis
            major.Normalize();
            // Minor is major turned by a right angle, so the two form an orthonormal frame in XZ.
            Vector2 minor = new Vector2(major.y, -major.x);

            // accumulate secondary axes
            float majorDotX = Vector2.Dot(major, x2);
            float majorDotY = Vector2.Dot(major, y2);
            float majorDotZ = Vector2.Dot(major, z2);
            float minorDotX = Vector2.Dot(minor, x2);
            float minorDotY = Vector2.Dot(minor, y2);
            float minorDotZ = Vector2.Dot(minor, z2);
            // Each half-extent is the sum of the absolute projections of all three half-axes,
            // which covers the whole projected box. Example: identity and size (4,2,2) give major
            // (1,0), minor (0,-1), half-extent (2,1) and bloat 2.
            float majorExtent = Mathf.Abs(majorDotX) + Mathf.Abs(majorDotY) + Mathf.Abs(majorDotZ);
            float minorExtent = Mathf.Abs(minorDotX) + Mathf.Abs(minorDotY) + Mathf.Abs(minorDotZ);
            m_halfExtent = new Vector2(majorExtent, minorExtent);
            m_major = major;
            m_minor = minor;
            m_bloat = Mathf.Max(Mathf.Abs(m_halfExtent.x), Mathf.Abs(m_halfExtent.y));
        }
    }

    public enum BlockerType
    {
        RECT = 0,
        CIRCLE,
    }

    /// <summary>
    /// Row width of the pair table below: 2.
    /// </summary>
    static readonly int BLOCKERTYPE_COUNT = Enum.GetValues(typeof(BlockerType)).Length;
    delegate NavFollower.NavPlane BlockerFunc(BlockerShape src, BlockerShape test, Vector2 start);
    /// <summary>
    /// Indexed by source type times 2 plus test type. Only circle sources have functions, so a
    /// rectangle NavBlocker never gets planes from GetPlanes.
    /// </summary>
    static BlockerFunc[] s_blockerFuncs =
    {
        null, null,     // placeholders, circle-circle is at BLOCKERTYPE_COUNT+1.
        BlockCircleRect,
        BlockCircleCircle,
    };
    BlockerShape m_blocker;
    OverlapDatabase<BlockerShape>.Token m_blockerToken;

    /// <summary>
    /// Created on first access, centred at the origin, and shared by every NavBlocker.
    /// </summary>
    public static OverlapDatabase<BlockerShape> OverlapDB
    {
        get
        {
            if (_s_overlapDB == null)
            {
                _s_overlapDB = new OverlapDatabase<BlockerShape>(Vector3.zero, _s_overlapDBMinInterval);
            }
            return _s_overlapDB;
        }
    }
    static OverlapDatabase<BlockerShape> _s_overlapDB;

    static BlockerFunc GetBlockerFunc(BlockerShape src, BlockerShape test)
    {
        // Example: a circle source (1) tested against a rectangle (0) reads slot 2,
        // BlockCircleRect.
        return s_blockerFuncs[((int)src.Type)*BLOCKERTYPE_COUNT + (int)test.Type];
    }

    /// <summary>
    /// The plane point lies on the rectangle grown by the circle's radius, facing the circle centre
    /// start, or at start itself when the circle already reaches into the rectangle. Returns the
    /// invalid plane when the rectangle's object is gone.
    /// </summary>
    static NavFollower.NavPlane BlockCircleRect(BlockerShape src, BlockerShape test, Vector2 start)
    {
        BlockerCircle circle = (BlockerCircle)src;
        BlockerRect rect = (BlockerRect)test;
        if (test.m_gameObject != null)
        {
            float radius = circle.m_radius;
            Vector3 pos = test.m_gameObject.transform.position;
            Vector2 center = new Vector2(pos.x, pos.z) + rect.m_offset;

            Vector2 rel = start - center;
            Vector2 halfExtent = rect.m_halfExtent;
            Vector2 major = rect.m_major;
            Vector2 minor = rect.m_minor;
            // Coordinates of start in the rectangle's own frame; their signs pick the side that
            // faces the circle.
            float relMajor = Vector2.Dot(rel, rect.m_major);
            float relMinor = Vector2.Dot(rel, rect.m_minor);
            float relMajorAbs = Mathf.Abs(relMajor);
            float relMinorAbs = Mathf.Abs(relMinor);
            float relMajorSign = Mathf.Sign(relMajor);
            float relMinorSign = Mathf.Sign(relMinor);

            const float eps = 1e-6f;
            // The tolerance makes a centre lying exactly on an edge count as inside that slab.
            bool withinMajor = relMajorAbs < halfExtent.x + eps;
            bool withinMinor = relMinorAbs < halfExtent.y + eps;

            Vector2 p;
            Vector2 norm;
            if (withinMajor && withinMinor)
            {
                // uh oh... we're inside the rectangle
                // find the nearest edge.
                if (relMinorAbs * halfExtent.x > halfExtent.y * relMajorAbs)
                {
                    norm = minor * relMinorSign;
                }
                else
                {
                    norm = major * relMajorSign;
                }
                p = start;
            }
            else if (withinMajor)
            {
                norm = minor * relMinorSign;
                // The Min with 0 only ever pulls the point toward the rectangle, to radius plus
                // half-extent from its centre line. Example: halfExtent.y 1, radius 0.5 and
                // relMinorAbs 3 give -1.5, so p sits 1.5 from the centre. When the circle overlaps
                // the edge the term is 0 and p stays at start.
                p = start + norm * Mathf.Min(radius + halfExtent.y - relMinorAbs, 0f);
            }
            else if (withinMinor)
            {
                norm = major * relMajorSign;
                p = start + norm * Mathf.Min(radius + halfExtent.x - relMajorAbs, 0f);
            }
            else
            {
                // vector from center to edge
                Vector2 centerToEdge = major * (halfExtent.x * relMajorSign) + minor * (halfExtent.y * relMinorSign);
                p = center + centerToEdge;
                norm = start - p;
                float l = norm.magnitude;
                norm *= (1f/l);
                // Moves the point out from the corner by the radius, or only as far as start when
                // start is closer than that.
                p += norm * Mathf.Min(radius, l);
            }
            return new NavFollower.NavPlane(test.m_gameObject, p, norm);
        }
        return NavFollower.NavPlane.s_invalid;
    }

    /// <summary>
    /// Places the plane on the line between the two centres, at the sum of the radii from the test
    /// centre, or at start when the circles overlap. Example: radii 1 and 0.5 with centres 4 apart
    /// put p 1.5 from the test centre. Coincident centres or a missing object give the invalid
    /// plane.
    /// </summary>
    static NavFollower.NavPlane BlockCircleCircle(BlockerShape src, BlockerShape test, Vector2 start)
    {
        BlockerCircle circleSrc = (BlockerCircle)src;
        BlockerCircle circleTest = (BlockerCircle)test;
        if (test.m_gameObject != null)
        {
            Vector3 pos = test.m_gameObject.transform.position;
            Vector2 center = new Vector2(pos.x, pos.z);
            Vector2 norm = start - center;
            float lSqr = norm.sqrMagnitude;
            float maxDist = circleSrc.m_radius + circleTest.m_radius;
            float mapLen = (lSqr < maxDist * maxDist) ? Mathf.Sqrt(lSqr) : maxDist;
            if (mapLen > 1E-06f)
            {
                norm.Normalize();
                Vector2 p = center + norm * mapLen;
                return new NavFollower.NavPlane(test.m_gameObject, p, norm);
            }
        }
        return NavFollower.NavPlane.s_invalid;
    }

    /// <summary>
    /// Appends to planes without clearing the list, and adds nothing when the shape is not
    /// registered.
    /// </summary>
    public void GetPlanes(List<NavFollower.NavPlane> planes, Vector3 pos, Vector3 move, float maxCircBlockers)
    {
        if (m_blockerToken == null)
        {
            return;
        }
        Vector2 pos2;
        pos2.x = pos.x;
        pos2.y = pos.z;
        // m_blockerToken has the base Token type, so this reads the stored dictionary directly,
        // without ODToken's lazy creation or stale clearing. It stays null until the database
        // first touches this token's overlaps.
        IndexedDictionary<BlockerShape, BlockerShape> overlaps = m_blockerToken.Overlaps;
        // Scaling the squared move length by 1.1 drops planes farther than about 1.05 move lengths
        // while avoiding square roots.
        float minSqDist = move.sqrMagnitude * 1.1f;
        int numCircleBlockers = 0;
        if (overlaps != null)
        {
            for (int i = 0; i < overlaps.Count; ++i)
            {
                BlockerShape other = overlaps.GetPairAtIndex(i).Value;
                // With a positive maxCircBlockers, circles beyond that many are skipped, counted
                // in the dictionary's order; zero or less means no cap.
                if (maxCircBlockers > 0f && other is BlockerCircle)
                {
                    numCircleBlockers++;
                    if (numCircleBlockers > maxCircBlockers)
                    {
                        continue;
                    }
                }
                BlockerFunc func = GetBlockerFunc(m_blocker, other);
                if (func != null)
                {
                    NavFollower.NavPlane plane = func(m_blocker, other, pos2);
                    if (!plane.Invalid)
                    {
                        // Signed distance of pos in front of the plane; a negative value means pos
                        // is already past it. Example: a move of length 1 gives a limit of 1.1, so
                        // a plane 1.04 ahead (1.08) is kept and one 1.1 ahead (1.21) is not.
                        float dirDist = Vector2.Dot(pos2 - plane.m_pos, plane.m_norm);
                        if (dirDist < 0 || dirDist*dirDist < minSqDist)
                        {
                            planes.Add(plane);
                        }
                    }
                }
            }
        }
    }

    void AddToOverlapDB()
    {
        // Registering only once keeps a single token per blocker, although Update calls this every
        // frame.
        if (m_blocker != null && m_blockerToken == null)
        {
            Vector3 pos = gameObject.transform.position;
            Vector2 pos2 = new Vector2(pos.x, pos.z);
            m_blockerToken = OverlapDB.Add(m_blocker, pos2, m_blockerPriority);
        }
    }

    /// <summary>
    /// Prefers the skinned mesh of the first child that has a SkinnedMeshRenderer. Later children
    /// are not checked even if that one has no mesh; the search then falls back to this object's
    /// MeshRenderer and MeshFilter. On a null return, localToWorld is left as passed.
    /// </summary>
    public Mesh FindMesh(ref Matrix4x4 localToWorld)
    {
        SkinnedMeshRenderer smr = null;
        foreach (Transform t in transform)
        {
            smr = t.gameObject.GetComponent<SkinnedMeshRenderer>();
            if (smr != null)
            {
                break;
            }
        }
        if (smr != null && smr.sharedMesh != null)
        {
            localToWorld = smr.localToWorldMatrix;
            return smr.sharedMesh;
        }
        else
        {
            MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                MeshFilter mf = gameObject.GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null)
                {
                    localToWorld = mr.localToWorldMatrix;
                    return mf.sharedMesh;
                }
            }
        }
        return null;
    }

    private void ConstructBlocker()
    {
        if (m_blocker == null)
        {
            switch (m_blockerType)
            {
                case BlockerType.CIRCLE:
                    m_blocker = new BlockerCircle(gameObject);
                    break;
                case BlockerType.RECT:
                    m_blocker = new BlockerRect(gameObject);
                    break;
            }
        }
        // Called from Start, OnEnable and Update, but only rebuilds when the shape asks for it.
        if (m_blocker != null && m_blocker.NeedsConstruct(gameObject))
        {
            Bounds localBounds;
            Matrix4x4 localToWorld;
            // CreateBounds also returns the new value stored in m_override.
            m_override = CreateBounds(out localBounds, out localToWorld, m_override);
            m_blocker.Construct(gameObject, localBounds, localToWorld);
        }
    }

    private void MoveInOverlapDB()
    {
        if (m_blockerToken != null && m_blocker != null)
        {
            Vector3 pos = gameObject.transform.position;
            Vector2 pos2 = new Vector2(pos.x, pos.z);
            // The database takes the region out of the grid and reinserts it even when the
            // position is unchanged.
            OverlapDB.Move(m_blockerToken, pos2);
        }
    }

    void Start()
    {
        // Repeats the build from OnEnable; it only does work if the rectangle's rotation has
        // changed since then.
        ConstructBlocker();
    }

    void OnEnable()
    {
        ConstructBlocker();
        if (m_blocking > 0)
        {
            AddToOverlapDB();
        }
    }

    void OnDisable()
    {
        if (m_blockerToken != null)
        {
            // Clearing the token lets OnEnable or Update register a fresh one later.
            OverlapDB.Remove(m_blockerToken);
            m_blockerToken = null;
        }
    }

    void Update()
    {
        ConstructBlocker();

        // don't move/remove and add overlaps for static objects!
        if (m_blocking > 0)
        {
            // Adding does nothing once registered, so after the first frame this only moves the
            // token.
            AddToOverlapDB();
            MoveInOverlapDB();
        }
        else if (m_blockerToken != null)
        {
            OverlapDB.Remove(m_blockerToken);
            m_blockerToken = null;
        }
    }
};
