/*
 * Holds a navigation mesh stored as serialized vertex, edge and per-polygon edge-index lists, and
 * turns them at Start into runtime MeshPoly objects plus a 2D KD-tree over each polygon's XZ
 * bounds. Queries work in navmesh-local space, converting world input with ToNav; they narrow
 * candidates with the tree, decide containment or distance with the exact polygon tests, and walk
 * from polygon to polygon across shared edges, stopping at wall edges that have no polygon on one
 * side. ConstructPolys must run before any query, because it creates the polygon list, the tree
 * and the world/nav matrices; Reset discards them so the next ConstructPolys rebuilds. All tree
 * queries fill one shared scratch list. Path requests are paired with their callbacks and handed
 * to a scheduler, created at Start or on first use, that returns tokens for removal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NavMesh : MonoSingleton<NavMesh> 
{
    /// <summary>
    /// Awake compares the serialized m_NavMeshVersion against this constant; an asset saved with
    /// another value logs an error and shows an alert asking for a reimport.
    /// </summary>
    public const int NM_VERSION = 0x00002711;
    public enum EdgeIDs
    {
        NO_EDGE		= -1,
    };
    
    public enum MoveIDs
    {
        AT_DEST		= -1,
        UNREACHABLE	= -2,
    };

    public enum PolyIDs
    {
        /// <summary>
        /// Matches the -1 that the edge data stores in m_fromPoly or m_toPoly for a side with no
        /// polygon, and the -1 FindMeshPoly returns when no polygon holds the point.
        /// </summary>
        NO_POLY		= -1,
    };

	//////////////////////////////////////////////////////////////////////////

    public int m_NavMeshVersion = NM_VERSION;	

	/// <summary>
	/// One mesh edge between two entries of m_meshVerts, shared by the polygons on its two sides.
	/// For m_fromPoly the edge runs fromVert to toVert, while m_toPoly sees it reversed;
	/// ConstructPolys and MeshPoly.Edge use this to put each polygon's vertices in its own winding.
	/// A -1 on either side makes the edge a wall.
	/// </summary>
	[Serializable]
    public class MeshEdge 
    {
        public int m_fromVert;
        public int m_toVert;
        public int m_fromPoly;
        public int m_toPoly;
        public float m_distance;
    }

    [SerializeField]
    [HideInInspector]
    public List<Vector3>    m_meshVerts;
    [SerializeField]
    [HideInInspector]
    public List<MeshEdge>   m_meshEdges;
    /// <summary>
    /// Flattened per-polygon edge lists: polygon i owns the next m_meshPolyEdgeCounts[i] entries
    /// after those of polygons 0..i-1, each an index into m_meshEdges in winding order. With counts
    /// [3, 4], polygon 0 reads entries 0-2 and polygon 1 reads entries 3-6.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public List<int>        m_meshPolyEdgeIndices;
    /// <summary>
    /// Edge count per polygon; its length is the number of polygons ConstructPolys builds.
    /// </summary>
    [HideInInspector][SerializeField]
    public List<int>        m_meshPolyEdgeCounts;
    /// <summary>
    /// Read by FindMoveFrom as a square table indexed by start polygon and end polygon.
    /// </summary>
    [HideInInspector][SerializeField]
    public List<int>        m_firstMoveIndices;

    /// <summary>
    /// Runtime polygons built from the serialized lists; null until ConstructPolys runs and again
    /// after Reset, and that null is what lets ConstructPolys build.
    /// </summary>
    List<MeshPoly>          _m_polyList;
    /// <summary>
    /// Each polygon's XZ bounding box with the polygon index as item, used to narrow candidates
    /// before exact polygon tests.
    /// </summary>
    KDTree2D<int>           _m_polyTree;

    public List<Vector3>    VertList { get { return m_meshVerts; } }
    public List<MeshEdge>   EdgeList { get { return m_meshEdges; } }
    public List<MeshPoly>   PolyList { get { return _m_polyList; } }
    public KDTree2D<int>    PolyTree { get { return _m_polyTree; } }

    /// <summary>
    /// Identity until ConstructPolys copies the transform's matrices, so conversions before the
    /// first build treat world and nav space as the same; later movement of the object is only
    /// picked up by a rebuild.
    /// </summary>
    private Matrix4x4       m_toNav = Matrix4x4.identity, m_toWorld = Matrix4x4.identity;

    /// <summary>
    /// Scratch list shared by FindMeshPoly, FindMeshPolyNear and ColliderInside; each clears it
    /// before its tree query, so its contents only hold until the next such call.
    /// </summary>
    private List<Region<int>>   _m_findPolyList = new List<Region<int>>(128);

    /// <summary>
    /// Drops the runtime polygons and tree and stops this component's coroutines, so a following
    /// Rebuild or ConstructPolys builds again from the serialized lists; clearing m_bBuildingPolys
    /// keeps Rebuild from being blocked.
    /// </summary>
    public void Reset()
    {
        _m_polyList = null;
        _m_polyTree = null;
  
        StopAllCoroutines();
        m_bBuildingPolys = false;
    }
    
    protected override void Awake()
    {
        base.Awake();

        if( m_NavMeshVersion != NM_VERSION )
        {
            UnityEngine.Debug.LogError("WARN: NavMesh - stored navmesh version != newest navmesh version!!  Reimport " + this.name);
            JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton("NavMesh ver mismatch", "reimport navmesh " + this.name, "DOH!");
        }
    }

    /// <summary>
    /// Polygons are only built here, so query methods called from another component's Awake would
    /// find PolyList still null.
    /// </summary>
    void Start()
    {
  
        StartScheduler();
        ConstructPolys();
    }

    /// <summary>
    /// Acts only when no build is in progress, and ConstructPolys itself does nothing while the
    /// polygon list exists, so a real rebuild needs Reset first.
    /// </summary>
    public void Rebuild()
    {
        if( !m_bBuildingPolys )
        {
            ConstructPolys();
        }
    }
    
    void Update()
    {
        UpdateScheduler();
    }

    /// <summary>
    /// Refreshes NavBlocker's overlap database once per frame after the Update pass, when that
    /// database exists.
    /// </summary>
    private void LateUpdate()
    {
        if( null != NavBlocker.OverlapDB )
        {		
            NavBlocker.OverlapDB.UpdateOverlaps();
        }
    }

    const int               s_scheduleInitCap   = 16;
    const int               s_scheduleConsume   = 4;

    const int               _s_initNumWanderPos = 3;

    static List<WanderPos>  _s_wanderPosList    = new List<WanderPos>(_s_initNumWanderPos);

    struct WanderPos
    {
        public Vector3      m_pos;
        public float        m_chance;
        public int          m_poly;
        public int          m_move;

        public WanderPos(Vector3 pos, float chance, int poly, int move)
        {
            m_pos 		= pos;
            m_chance 	= chance;
            m_poly 		= poly;
            m_move 		= move;
        }
    }
    
    /// <summary>
    /// Replaces the current scheduler with a new one sized by s_scheduleInitCap; Start calls it,
    /// and the Scheduler property calls it when none exists yet.
    /// </summary>
    public void StartScheduler()
    {
        _m_scheduler = new Scheduler<ScheduledPath>(s_scheduleInitCap);
    }

    public void EmergencyNeedPath( PathReqCallback pathReqCallback, PathCallback pathCallback )
    {

        Debug.Log( "NavMesh: EmergencyNeedPath" );
    }

    /// <summary>
    /// Pairs the request callback with the result callback and returns the scheduler's token, which
    /// Unschedule takes to remove the entry; null is returned only when no scheduler is available.
    /// </summary>
    public ScheduleToken Schedule(PathReqCallback pathReqCallback, PathCallback pathCallback)
    {
        var scheduler = Scheduler;
        if (scheduler == null)
        {
            Debug.Log( "Something went wrong.  Trying to Schedule w/ no m_scheduler" );
            return null;
        }
        
        ScheduledPath scheduled = new ScheduledPath(pathReqCallback, pathCallback);
        
        return scheduler.Add(scheduled);
    }
    
    public void Unschedule(ScheduleToken token)
    {
        var scheduler = Scheduler;
        if (scheduler == null)
        {
            Debug.Log( "Something went wrong.  Trying to Schedule w/ no m_scheduler" );
            return;
        }

        scheduler.Remove(token);
    }
    
    public void UpdateScheduler()
    {
        
    }

    /// <summary>
    /// Creates the scheduler on first use, so Schedule and Unschedule work even before Start has
    /// run.
    /// </summary>
    private Scheduler<ScheduledPath>    Scheduler       { get { if( _m_scheduler == null ) StartScheduler(); return _m_scheduler; } }

    /// <summary>
    /// True while ConstructPolys runs; Rebuild checks it.
    /// </summary>
    private bool			m_bBuildingPolys;

    private Scheduler<ScheduledPath>    _m_scheduler;
        
    public struct PathRequest
    {
        public PathReqType      m_type;
        public Vector3          m_start;
        public Vector3          m_dest;
        public NavPath          m_path;
    }
    
    public enum PathReqType 
    {
        DEST,
        WANDER,
        KEEP,
        ALT,
    }


    public enum PathReqResult
    {
        SUCCESS,
        FAIL,
        KEEP,
    };

    public delegate PathRequest PathReqCallback();
    public delegate void PathCallback(PathResult result);

    struct ScheduledPath 
    {
        public PathReqCallback      m_pathReqCallback;
        public PathCallback         m_pathCallback;

        public ScheduledPath(PathReqCallback pathReqCallback, PathCallback pathCallback)
        {
            m_pathReqCallback 	= pathReqCallback;
            m_pathCallback 		= pathCallback;
        }
    }

    /// <summary>
    /// Carries the original request with its outcome to a PathCallback.
    /// </summary>
    public struct PathResult
    {
        public PathRequest      m_request;
        public PathReqResult    m_result;

        public PathResult(PathRequest request, PathReqResult result)
        {
            m_request 	= request;
            m_result 	= result;
        }
    }
    
    /// <summary>
    /// Y component of the cross product a × b, i.e. the signed area in the XZ plane; height is
    /// ignored. FCross((1,0,0), (0,0,1)) = 0*0 - 1*1 = -1. Taken against an edge direction in this
    /// mesh's winding, a positive value marks a point outside that edge, which IsPosInside relies
    /// on.
    /// </summary>
    public static float FCross(Vector3 a, Vector3 b)
    {
        return a.z * b.x - a.x*b.z;
    }

    public Vector3 ToWorld(Vector3 a)
    {
        return m_toWorld.MultiplyPoint3x4(a);
    }

    public Vector3 ToNav(Vector3 a)
    {
        return m_toNav.MultiplyPoint3x4(a);
    }

    /// <summary>
    /// Tree coordinates are nav-space X and Z, so height never affects tree lookups.
    /// </summary>
    public Vector2 ToTree(Vector3 a)
    {
        return new Vector2(a.x, a.z);
    }

    /// <summary>
    /// Two passes over the polygons. The first builds each MeshPoly's edges and vertices in that
    /// polygon's winding and grows its XZ bounds; for every vertex touching a wall edge, it also
    /// records which wall edges touch it. The second pass turns those per-vertex wall pairs into
    /// Wall objects. Nothing happens while the polygon list already exists.
    /// </summary>
    void ConstructPolys()
    {
        if(_m_polyList == null)
        {
            m_bBuildingPolys = true;

            int polyCount = m_meshPolyEdgeCounts.Count;
            List<Region<int>> pollyPollyPolly = new List<Region<int>>();
            // Maps a mesh vertex index to the wall edges ending at it, one entry each time a
            // polygon lists such an edge; the second pass expects two per vertex.
            Dictionary<int, List<int>> walls = new Dictionary<int,List<int>>();

            _m_polyList = new List<MeshPoly>(polyCount);

            // Runs through m_meshPolyEdgeIndices without resetting, because each polygon's edges
            // follow the previous polygon's.
            int iPolyEdgeIndex = 0;
            for( int iPoly = 0; iPoly < polyCount; ++iPoly )
            {
                Bounds2D bounds = new Bounds2D(false);
                int edgeCount = m_meshPolyEdgeCounts[iPoly];

                MeshPoly poly = new MeshPoly();
                poly.m_edges 	= new MeshPoly.Edge[edgeCount];
                poly.m_verts 	= new List<MeshPoly.Vert>(edgeCount);
                poly.m_walls 	= new List<MeshPoly.Wall>();

                for( int iEdge = 0; iEdge < edgeCount; ++iEdge, ++iPolyEdgeIndex )
                {
                    int index = m_meshPolyEdgeIndices[iPolyEdgeIndex];

                    MeshEdge edge = m_meshEdges[index];
                    bool wall = edge.m_fromPoly == -1 || edge.m_toPoly == -1;
                    
                    // The polygon's own side decides direction: as m_fromPoly it takes fromVert
                    // first, otherwise toVert, so m_verts[i] is the start of m_edges[i] and the
                    // vertices follow the polygon's winding.
                    Vector3 orderedFromVert = iPoly == edge.m_fromPoly ? m_meshVerts[edge.m_fromVert] : m_meshVerts[edge.m_toVert];
                    Vector3 orderedToVert 	= iPoly == edge.m_fromPoly ? m_meshVerts[edge.m_toVert] : m_meshVerts[edge.m_fromVert];

                    Vector3 dir = orderedToVert - orderedFromVert;
                    Vector2 dir2 = new Vector2(dir.x, dir.z);

                    if(wall)
                    {
                        if(!walls.ContainsKey(edge.m_fromVert))
                            walls[edge.m_fromVert] = new List<int>();
                        
                        if(!walls.ContainsKey(edge.m_toVert))
                            walls[edge.m_toVert] = new List<int>();
                        
                        walls[edge.m_fromVert].Add(index);
                        walls[edge.m_toVert].Add(index);
                    }
                    
                    // The length passed in is horizontal only, since dir2 drops Y.
                    poly.m_edges[iEdge] = new MeshPoly.Edge(this, iPoly, m_meshPolyEdgeIndices[iPolyEdgeIndex], wall, dir2.magnitude);
                    poly.m_verts.Add(new MeshPoly.Vert(orderedFromVert));

                    Vector2 treePos = ToTree(orderedFromVert);

                    bounds.Add(treePos);
                }
                
                poly.Verify();

                _m_polyList.Add(poly);
                // Bounds hold only the XZ of the polygon's vertices and become the tree's search
                // boxes.
                pollyPollyPolly.Add(new Region<int>(bounds, iPoly));
            }
            
            // construct walls
            for( int iPoly = 0; iPoly < polyCount; ++iPoly )
            {
                MeshPoly poly = _m_polyList[iPoly];

                // prevPosWall carries the previous vertex's second wall so a wall shared by
                // consecutive vertices is added once; firstPosWall lets the last vertex skip the
                // wall the first vertex already added.
                int firstPosWall = -1, prevPosWall = -1;
        
                List<int> wallIndices = new List<int>();
                
                for(int iEdge = 0; iEdge < poly.m_edges.Length; iEdge++ )
                {
                    int eIndex = poly.m_edges[iEdge].Index;
                    
                    MeshEdge edge = m_meshEdges[eIndex];
                    int vertIndex = iPoly == edge.m_fromPoly ? edge.m_fromVert : edge.m_toVert;
        
                    // A vertex that ends no wall edge got no entry in the first pass; it is logged
                    // and skipped.
                    if(!walls.ContainsKey(vertIndex))
                    {
                        Debug.LogWarning("NavMesh: encountered vertIndex " + vertIndex + " not in walls Dictionary", "Navmesh");
                        continue;
                    }

                    List<int> wallEdgeIndices = walls[vertIndex];
        
                    Vector3 wallPos = poly.m_verts[iEdge].m_pos;
                    if(wallEdgeIndices.Count != 0 && wallEdgeIndices.Count != 2)
                    {
                        Debug.Log("Unusual number of walls at vert " + vertIndex + ". Probably an incorrect vert collapse. Wall Count = " + wallEdgeIndices.Count, "game" );
                    }
                    // With fewer than two wall edges there is no pair to join; with more than two,
                    // only the first two listed are used below.
                    if(wallEdgeIndices.Count < 2)
                        continue;

                    MeshPoly.Wall wallPosWall = new MeshPoly.Wall();
                    MeshPoly.Wall wallNegWall = new MeshPoly.Wall();
                    Vector3 wallPosEndPos = Vector3.zero;
                    Vector3 wallNegEndPos = Vector3.zero;
                    int posWallIndex = -1, negWallIndex = -1;

                    // construct both walls 
                    for( int iWall = 0; iWall < 2; ++iWall )
                    {
                        int wallEdgeIndex = wallEdgeIndices[iWall];
                        MeshEdge wedge = m_meshEdges[wallEdgeIndex];
                        
                        // wIn starts as the edge direction turned a quarter turn in XZ and is
                        // flipped when the polygon is on the edge's m_fromPoly side, so it points
                        // into the polygon; it is then scaled to unit length.
                        Vector3 wDir = m_meshVerts[wedge.m_toVert] - m_meshVerts[wedge.m_fromVert];
                        Vector2 wDir2= new Vector2(wDir.x, wDir.z);
                        float wLen2d = wDir2.magnitude;
                        Vector2 wIn = new Vector2(-wDir2.y, wDir2.x);
        
                        bool isFromPoly = wedge.m_fromPoly != -1;
                        
                        if(isFromPoly)
                            wIn = -wIn;
        
                        wIn *= 1.0f/wLen2d;
                        
                        // The sign of wLen2d makes Wall.OtherPos land on the wall edge's end away
                        // from vertIndex. Example: polygon on the from side, vertIndex is
                        // fromVert, d = to - from; wIn = (d.z, -d.x)/|d|, so the along vector is
                        // (-d.x, 0, -d.z)/|d|. The length is -|d|, so OtherPos = from + d = to.
                        if((isFromPoly && vertIndex != wedge.m_toVert) || (!isFromPoly && vertIndex == wedge.m_toVert))
                            wLen2d = -wLen2d;


                        if(iWall == 0)
                        {
                            wallPosWall = new MeshPoly.Wall(wallPos, wIn, wLen2d);
                            posWallIndex = wallEdgeIndex;
                            // Far end of this wall edge from the current vertex, used to order the
                            // pair below.
                            wallPosEndPos = vertIndex == wedge.m_toVert ? m_meshVerts[wedge.m_fromVert] : m_meshVerts[wedge.m_toVert];
                        }
                        else
                        {
                            wallNegWall = new MeshPoly.Wall(wallPos, wIn, wLen2d);
                            negWallIndex = wallEdgeIndex;
                            wallNegEndPos = vertIndex == wedge.m_toVert ? m_meshVerts[wedge.m_fromVert] : m_meshVerts[wedge.m_toVert];
                        }
                    }

                    MeshPoly.Vert currVert = poly.m_verts[iEdge];
                    // Sum of the two inward normals, normalized: the direction bisecting the
                    // corner into the polygon.
                    Vector2 colinear    = (wallPosWall.m_inward + wallNegWall.m_inward);

                    colinear.Normalize();
        
                    Vector3 wallPosEndDir = wallPosEndPos - currVert.m_pos;
                    Vector3 wallNegEndDir = wallNegEndPos - currVert.m_pos;
        
                    Vector3 wallCross = new Vector3(colinear.x, 0, colinear.y);

                    // When the first wall's far end lies on the positive FCross side of the
                    // bisector, the pair is swapped, moving wall objects, edge indices and end
                    // directions together.
                    if(FCross(wallPosEndDir, wallCross) > 0)
                    {
                        MeshPoly.Wall temp 	= wallPosWall;
                        wallPosWall 		= wallNegWall;
                        wallNegWall 		= temp;
        
                        int tempInt 		= posWallIndex;
                        posWallIndex 		= negWallIndex;
                        negWallIndex 		= tempInt;
                        
                        Vector3 temp3 		= wallPosEndDir;
                        wallPosEndDir 		= wallNegEndDir;
                        wallNegEndDir 		= temp3;
                    }
          
                    // noNegCorner is false when this vertex's first wall is the edge the previous
                    // vertex added as its second. noPosCorner is false only at the last vertex,
                    // when its second wall is the one the first vertex added, which closes the
                    // loop without a duplicate.
                    bool noNegCorner = posWallIndex != prevPosWall;
                    bool noPosCorner = iEdge != poly.m_edges.Length - 1 || negWallIndex != firstPosWall;
                        
                    if(noNegCorner)
                    {
                        poly.m_walls.Add(wallPosWall);
                        wallIndices.Add(posWallIndex);
                    }
                    
                    // Adds a zero-length corner wall at the vertex, with the bisector as its
                    // inward direction, when the two far ends turn with positive FCross; its
                    // ReverseLeft and ReverseRight flags record which neighbouring wall was
                    // skipped as already added.
                    if(FCross(wallPosEndDir, wallNegEndDir) > 0)
                    {
                        poly.m_walls.Add(new MeshPoly.Wall(wallPos, colinear, !noNegCorner, !noPosCorner));
                    }
                    
                    if(noPosCorner)
                    {
                        poly.m_walls.Add(wallNegWall);
                        wallIndices.Add(negWallIndex);
                    }
                    
                    // Handed to the next vertex, whose first wall is compared against it.
                    prevPosWall = negWallIndex;
        
                    if(iEdge == 0)
                    {
                        firstPosWall = posWallIndex;
                    }
                }
                
                _m_polyList[iPoly] = poly;

                // Logs at most once per polygon if a wall edge index was added twice; setting
                // iWall to the count also ends the outer loop.
                for( int iWall = 0; iWall < wallIndices.Count; ++iWall )
                {
                    for( int jWall = iWall+1; jWall < wallIndices.Count; ++jWall )
                    {
                        if( wallIndices[iWall] == wallIndices[jWall] )
                        {
                            UnityEngine.Debug.Log("Duplicate walls");
                            iWall = wallIndices.Count;
                            break;
                        }
                    }
                }
            }
            
            // The tree is built only after every polygon's bounds are known, and the matrices are
            // taken from the transform at this moment.
            _m_polyTree = new KDTree2D<int>();
            _m_polyTree.Create(pollyPollyPolly);

            m_toNav 	= gameObject.transform.worldToLocalMatrix;
            m_toWorld 	= gameObject.transform.localToWorldMatrix;

            m_bBuildingPolys = false;
        }
    }
    
    /// <summary>
    /// One step across the mesh: m_fwdstep is the polygon being left with the slot in its m_edges
    /// that is crossed, and m_backstep is the polygon entered with the slot of the same mesh edge
    /// there.
    /// </summary>
    public struct WalkResult
    {
        public NavStep m_fwdstep, m_backstep;

        public static WalkResult s_invalid = new WalkResult(NavStep.s_invalid, NavStep.s_invalid);

        public WalkResult(NavStep fwdstep, NavStep backstep)
        {
            m_fwdstep 	= fwdstep;
            m_backstep 	= backstep;
        }

        /// <summary>
        /// True when both steps name one polygon, as in WalkNavMesh's no-move results and in
        /// s_invalid, where both are -1.
        /// </summary>
        public bool Terminal { get { return m_fwdstep.m_polyIdx == m_backstep.m_polyIdx; } }
    }

    /// <summary>
    /// m_outEdgeIdx is a slot in the polygon's m_edges, not an index into the mesh edge list; -1 in
    /// m_polyIdx marks an invalid step and -1 in m_outEdgeIdx marks no edge.
    /// </summary>
    public struct NavStep
    {
        public int m_polyIdx, m_outEdgeIdx;

        public static readonly NavStep s_invalid = new NavStep(-1, -1);

        public bool Invalid


            {
            get {
                return m_polyIdx == -1;
            }
        }

        public NavStep(int polyIdx, int outEdgeIdx)
        {
            m_polyIdx 	= polyIdx;
            m_outEdgeIdx = outEdgeIdx;
        }

		public enum NavStepIDs
		{
			NO_POLY		= -1,
			NO_EDGE		= -1,
		}
    };

    public class MeshPoly
    {
        public struct Edge
        {
            /// <summary>
            /// Packs the mesh edge index shifted left one bit, with the wall flag in bit 0: index 5
            /// on a wall gives 11, read back as Index 5 and Wall true. Indices must stay below 2^30
            /// to survive the shift.
            /// </summary>
            int m_data;

            /// <summary>
            /// Reciprocal of the horizontal length passed in.
            /// </summary>
            public float        m_1_len2d;
            public Vector3      m_v0;
            public Vector3      m_v1;
            public Vector3      m_mid;
            public float        m_len;
            public Vector3      m_edgeDir;
            /// <summary>
            /// Projections of v0 and v1 on m_edgeDir; a point projecting between them lies
            /// alongside the segment, and their difference is the horizontal length kept in m_len.
            /// </summary>
            public float        m_edgeDirMin;
            public float        m_edgeDirMax;
            /// <summary>
            /// Horizontal edge direction turned a quarter turn; for this mesh's winding it points
            /// out of the polygon, so Dot(m_normal, p) - m_normalDist is positive outside the edge
            /// and gives the distance from its line.
            /// </summary>
            public Vector3      m_normal;
            public float        m_normalDist;

            public int          Index { get { return m_data >> 1; }}
            public bool         Wall { get { return (m_data & 0x01) == 0x01; } }
            
            public Edge(NavMesh nm, int polyIdx, int index, bool wall, float len2d)
            {
                m_data 			= (index << 1) | (wall ? 1 : 0);
                m_1_len2d 		= 1.0f / len2d;

                MeshEdge me 	= nm.EdgeList[index];

                // Same winding choice as ConstructPolys: v0 is the vertex this polygon reaches the
                // edge from.
                Vector3 v0 = nm.m_meshVerts[me.m_fromPoly == polyIdx ? me.m_fromVert : me.m_toVert];
                Vector3 v1 = nm.m_meshVerts[me.m_fromPoly != polyIdx ? me.m_fromVert : me.m_toVert];

                // Y is zeroed before normalizing so every edge test works in the XZ plane.
                m_edgeDir 		= v1 - v0; m_edgeDir.y = 0;
                m_edgeDir.Normalize();

                m_edgeDirMin 	= Vector3.Dot(m_edgeDir, v0);
                m_edgeDirMax 	= Vector3.Dot(m_edgeDir, v1);
                    
                m_normal.x 		= -m_edgeDir.z;
                m_normal.z 		= m_edgeDir.x;
                m_normal.y		= 0;
                m_normalDist 	= Vector3.Dot(m_normal, v0);

                m_v0			= v0;
                m_v1			= v1;

                m_mid			= (m_v0 + m_v1)*0.5f;
                m_len			= m_edgeDirMax - m_edgeDirMin;
            }
        }

        /// <summary>
        /// A blocking segment in a polygon's XZ plane starting at m_pos, or a corner marker at a
        /// vertex when IsVert is set.
        /// </summary>
        public class Wall
        {
            public Vector3  m_pos;
            
            // m_inward points inward of 2d polygon
            public Vector2  m_inward;
            
            /// <summary>
            /// Signed horizontal length whose sign orients Along and OtherPos so that OtherPos is
            /// the wall edge's far end; zero for corner walls.
            /// </summary>
            public float    m_len2d;
            
            /// <summary>
            /// Bit 0 marks a corner wall, bit 1 ReverseLeft and bit 2 ReverseRight.
            /// </summary>
            int             m_data;

            public bool     IsVert                  { get { return (m_data & 0x01) == 0x01; }}
            /// <summary>
            /// Inward turned a quarter turn and signed by m_len2d; Mathf.Sign gives 1 for zero, so
            /// corner walls get the unflipped direction.
            /// </summary>
            public Vector2  Along                   { get { 
            
                Vector2 along = new Vector2(m_inward.y, -m_inward.x);
                return along * Mathf.Sign(m_len2d);
            }}
            public Vector3  OtherPos                { get 
            {
                Vector3 along = new Vector3(m_inward.y, 0, -m_inward.x);
                return m_pos + along*m_len2d; 
            }}
            
            public bool     ReverseLeft             { get { return (m_data & 0x02) == 0x02; }}
            public bool     ReverseRight            { get { return (m_data & 0x04) == 0x04; }}

            /// <summary>
            /// Fields keep their defaults; ConstructPolys starts from such placeholders and
            /// replaces both before use.
            /// </summary>
            public Wall()
            {
                
            }
            
            public Wall(Vector3 pos, Vector2 inward, float len2d)
            {
                m_pos       = pos;
                m_inward    = inward;
                m_len2d     = len2d;
                m_data      = 0;
            }
            
            /// <summary>
            /// Corner form: zero length, IsVert set, and the two reverse flags chosen by the
            /// caller.
            /// </summary>
            public Wall(Vector3 pos, Vector2 inward, bool revleft, bool revright)
            {
                m_pos       = pos;
                m_inward    = inward;
                m_len2d     = 0;
                m_data      = (revleft ? 0x02 : 0x00) | (revright ? 0x04 : 0x00) | 0x01;
            }
        }
        
        public struct Vert
        {
            public Vector3 m_pos;

            public Vert(Vector3 pos) { m_pos = pos; }
        }

		//////////////////////////////////////////////////////////////////////////
		public MeshPoly.Edge[]      m_edges;
        public List<Vert>           m_verts;
        public List<Wall>           m_walls;

        /// <summary>
        /// Convex test in the XZ plane: walks the edges starting from the last vertex, and the
        /// point is outside as soon as it lies on the positive FCross side of any edge. Points
        /// exactly on an edge count as inside, height is ignored, and the polygon needs at least
        /// one vertex.
        /// </summary>
        public bool IsPosInside(Vector3 proj)
        {
            List<MeshPoly.Vert> verts = m_verts;
            Vector3 prevPos = verts[verts.Count-1].m_pos;
            
            for(int i = 0, imax = verts.Count; i < imax; i++)
            {
                Vector3 currPos = verts[i].m_pos;

                Vector3 edge, p;

                // The Y values set here never enter FCross, which reads only X and Z.
                edge.y = currPos.y;
                edge.x = currPos.x - prevPos.x;
                edge.z = currPos.z - prevPos.z;
                
                p.y = proj.y;
                p.x = proj.x - prevPos.x;
                p.z = proj.z - prevPos.z;
                
                float cross = FCross(p, edge);
                
                if(cross > 0)
                {
                    return false;
                }
    
                prevPos = currPos;
            }
            
            return true;
        }

        /// <summary>
        /// Returns 0 when the point is inside every edge. Otherwise it returns the smallest
        /// distance over the edges the point is outside of, measured to the nearer endpoint when
        /// its projection falls past an end, else to the edge line. Example: a unit square and a
        /// point at x = 2, z = 0.5 is 1 outside the right edge only, giving 1.
        /// </summary>
        public float DistToPos(Vector3 proj)
        {
            float dist = 0;

            for( int i = 0, imax = m_edges.Length; i < imax; ++i )
            {
                float dot = Vector3.Dot(m_edges[i].m_normal, proj) - m_edges[i].m_normalDist;
                
                if(dot > 0)
                {
                    float dot2 = Vector3.Dot(m_edges[i].m_edgeDir, proj);

                    float d;
                    // Endpoint distances use the full 3D difference, so height counts there but
                    // not in the line distance.
                    if(dot2 < m_edges[i].m_edgeDirMin)
                        d = (m_edges[i].m_v0 - proj).magnitude;
                    else if(dot2 > m_edges[i].m_edgeDirMax)
                        d = (m_edges[i].m_v1 - proj).magnitude;
                    else
                        d = dot;
                    
                    // A dist of 0 doubles as nothing found yet.
                    if( (0 == dist) || (d < dist) )
                    {
                        dist = d;
                    }
                }
            }
            
            return dist;
        }

        /// <summary>
        /// Moves the point onto each edge it is outside of, in edge order: to the nearer endpoint
        /// when past an end, else straight onto the edge line. Each edge sees the already moved
        /// point, and a point inside every edge comes back unchanged.
        /// </summary>
        public Vector3 ClosestToPos(Vector3 proj)
        {
            Vector3 currProj = proj;
            
            for( int iEdge = 0; iEdge < m_edges.Length; ++iEdge )
            {
                float edgeDistTest = Vector3.Dot(m_edges[iEdge].m_normal, currProj) - m_edges[iEdge].m_normalDist;
                
                if(edgeDistTest > 0)
                {
                    float edgeDot = Vector3.Dot(m_edges[iEdge].m_edgeDir, currProj);
                    if(edgeDot < m_edges[iEdge].m_edgeDirMin)
                        currProj = m_edges[iEdge].m_v0;
                    else if(edgeDot > m_edges[iEdge].m_edgeDirMax)
                        currProj = m_edges[iEdge].m_v1;
                    else
                        currProj = currProj - (m_edges[iEdge].m_normal * edgeDistTest);
                }
            }

            return currProj;
        }
        
        /// <summary>
        /// Blends the vertices with random weights in [0.05, 0.95] divided by their sum, so the
        /// result is a convex combination inside the vertices' hull but not spread evenly over the
        /// area. Weights 0.5, 0.5 and 0.05 on a triangle land near the midpoint of the first two
        /// vertices.
        /// </summary>
        public Vector3 GetRandomPos() 
        {
            float totalWeight = 0;
            Vector3 meanPos = Vector3.zero;
   
            for( int i = 0; i < m_verts.Count; ++i ) 
            {
                float weight = 	UnityEngine.Random.Range(0.05f, 0.95f);
                meanPos += (m_verts[i].m_pos * weight);
                totalWeight += weight;
            }

            meanPos *= (1.0f/totalWeight);
   
            return meanPos;
        }

        /// <summary>
        /// Checks only the first three vertices for near coincidence and only logs; it needs at
        /// least three vertices.
        /// </summary>
        public void Verify()
        {
    
            if( (m_verts[0].m_pos - m_verts[1].m_pos).magnitude < 0.0001f ||
               (m_verts[1].m_pos - m_verts[2].m_pos).magnitude < 0.0001f ||
               (m_verts[2].m_pos - m_verts[0].m_pos).magnitude < 0.0001f )
            {
                UnityEngine.Debug.LogError("Degenerate triangle in NavMesh");
            }
        }
    };

    /// <summary>
    /// Returns false when the box centre is off the mesh or the box touches a wall edge of a
    /// polygon found near it, and true otherwise. Each wall segment is tested against the box in
    /// the collider's local X/Z with three separating axes: local X, local Z and the segment's
    /// normal. Overlap on all three means contact.
    /// </summary>
    public bool ColliderInside(BoxCollider collider)
    {
        Vector3 halfEx = collider.size/2.0f;
        
        Vector3 worldPos = collider.transform.TransformPoint(collider.center);
        Vector3 proj = ToNav(worldPos);
        
        int polyIdx = FindMeshPoly(proj);
        
        if(polyIdx < 0)
        {
            return false;
        }
        // Search radius is the half-diagonal of the box's local X/Z half extents: half extents 1
        // and 1 give √2 ≈ 1.414.
        float dist = UnityEngine.Mathf.Sqrt(halfEx.x*halfEx.x + halfEx.z*halfEx.z);
        
        // Cleared again because FindMeshPoly above has just filled it.
        _m_findPolyList.Clear();
        PolyTree.Find(_m_findPolyList, ToTree(proj), dist);
        
        foreach(var find in _m_findPolyList)
        {
            MeshPoly poly = PolyList[find.m_item];

            foreach(MeshPoly.Edge edge in poly.m_edges)
            {
                if(edge.Wall)
                {
                    // Edge direction and midpoint are moved into the collider's local space, where
                    // the box is axis aligned.
                    Vector3 walldir = collider.transform.InverseTransformDirection(m_toWorld.MultiplyVector(edge.m_edgeDir));
                    Vector3 midPoint = collider.transform.InverseTransformPoint(ToWorld(edge.m_mid));
                    Vector3 v = midPoint - collider.center; 
            
                    // Half the segment's extent on local X; centres further apart than both half
                    // extents on an axis cannot touch.
                    float pdx = edge.m_len/2.0f * Math.Abs(walldir.x);
                    
                    if (UnityEngine.Mathf.Abs(v.x) > halfEx.x + pdx)
                    {
                        continue;
                    }
                    
                    float pdz = edge.m_len/2.0f * Math.Abs(walldir.z);
                    
                    if (UnityEngine.Mathf.Abs(v.z) > halfEx.z + pdz) 
                    {
                        continue;
                    }
                    
                    // Last axis is the segment normal: r is the box's half extent along it, and f
                    // is the centre offset across the segment's line.
                    float r = halfEx.x * Math.Abs(walldir.z) + halfEx.z * Math.Abs(walldir.x);
                    float f = UnityEngine.Mathf.Abs(v.x*walldir.z - v.z*walldir.x);
                    
                    if(f > r) 
                    {
                        continue;
                    }
                    
                    return false;
                }
            }
        }
        
        return true;
    }

    /// <summary>
    /// Takes a world position, unlike FindMeshPoly, which expects nav space.
    /// </summary>
    public bool OnMeshPoly(Vector3 pos)
    {
        Vector3 proj = ToNav(pos);

        int polyIdx = FindMeshPoly(proj);
        
        return polyIdx != -1;
    }

    /// <summary>
    /// Returns the first tree candidate whose exact XZ test passes, or -1. As neither step looks at
    /// height, stacked polygons resolve to whichever the tree lists first.
    /// </summary>
    public int FindMeshPoly(Vector3 proj)
    {
        var polyList = PolyList;
        var tp = ToTree(proj);

        _m_findPolyList.Clear();
        PolyTree.Find(_m_findPolyList, tp);

        for(int i = 0; i < _m_findPolyList.Count; i++)
        {
            int polyIdx = _m_findPolyList[i].m_item;

            MeshPoly poly = polyList[polyIdx];

            if(poly.IsPosInside(proj))
            {
                return polyIdx;
            }
        }

        return -1;  

    }
    
    public Vector3 ClosestOnMesh(Vector3 pos)
    {
        Vector3 proj = ToNav(pos);

        if( FindMeshPoly(proj) > 0 ) return pos;

        // Otherwise the nearest polygon from a tree search of radius 100 is used and the point is
        // moved onto it, then back to world space; with none found, the input comes back
        // unchanged.
        float tolerance = 100.0f;
        
        int polyIdx = FindMeshPolyNear(proj, tolerance);
        
        if(polyIdx < 0)
        {
            return pos;
        }

        MeshPoly poly = PolyList[polyIdx];
        
        Vector3 newProj = poly.ClosestToPos(proj);
        
        return ToWorld(newProj);
    }
    
    public int FindMeshPolyNear(Vector3 proj, float tolerance)
    {
        return FindMeshPolyNear(proj, tolerance, float.MaxValue);
    }

    /// <summary>
    /// Among the tree's candidates for a search of radius tolerance, picks the smallest DistToPos.
    /// The first candidate is taken whatever its distance; later ones replace it only when closer
    /// and below maxDist. A polygon containing the point scores 0 and cannot be beaten, so
    /// distances [3, 0, 5] pick the second.
    /// </summary>
    public int FindMeshPolyNear(Vector3 proj, float tolerance, float maxDist)
    {
        var polyList = PolyList;
        var tp = ToTree(proj);

        _m_findPolyList.Clear();
        PolyTree.Find(_m_findPolyList, tp, tolerance);

        int bestIndex   = -1;
        float bestDist  = 0f;
        for(int i = 0; i < _m_findPolyList.Count; i++)
        {
            int polyIdx         = _m_findPolyList[i].m_item;
            MeshPoly leaf       = polyList[polyIdx];

            float testDist      = leaf.DistToPos(proj);
            if(bestIndex < 0 || (testDist < bestDist && testDist < maxDist))
            {
                bestIndex       = polyIdx;
                bestDist        = testDist;
            }
        }
        
        return bestIndex;
    }

    // returns the first move index to get from the start polygon toward the end polygon
    public int FindMoveFrom(int startPoly, int endPoly)
    {
        int polyCount = PolyList.Count;
        
        // Row per start polygon, column per end polygon: 10 polygons with start 2 and end 7 read
        // entry 27. There is no range check.
        int moveIndex = polyCount * startPoly + endPoly;
        
        return m_firstMoveIndices[moveIndex];
    }

    /// <summary>
    /// Succeeds only when start is on the mesh. It picks a point within 50 world units of start in
    /// the horizontal plane, then takes the nearest polygon within 10 tree units of that point, or
    /// any polygon at random when none is found. A random point inside that polygon becomes the
    /// path's destination, in nav-space coordinates.
    /// </summary>
    public bool Wander(NavPath path, Vector3 start, Vector3 dir)
    {
        Vector3 proj = ToNav(start);
        int polyIdx = FindMeshPoly(proj);
        
        if(polyIdx != -1)
        {
            Vector3 endProj;
            // insideUnitSphere with Y zeroed gives a horizontal offset shorter than 1, denser
            // toward the centre than a uniform disk.
            Vector3 rndSphereStart = UnityEngine.Random.insideUnitSphere;
            rndSphereStart.y = 0;
            rndSphereStart = start + rndSphereStart * 50.0f;
            int rndSphereProj = FindMeshPolyNear(ToNav(rndSphereStart), 10.0f);
            if(rndSphereProj != -1 && rndSphereProj < PolyList.Count)
            {
                MeshPoly poly = PolyList[rndSphereProj];
                endProj = poly.GetRandomPos();
            }
            else {
                List<MeshPoly> polyList	= PolyList;
                
                endProj = polyList[UnityEngine.Random.Range(0, polyList.Count)].GetRandomPos();
            }

            path.SetDest(endProj);
            
            return true;
        }

        return false;
    }
    

    /// <summary>
    /// Finds where the straight move from proj toward desiredProj leaves polygon polyIdx: among
    /// non-wall edges with the target on their outer side, the one the move's line meets first.
    /// Returns that polygon with the edge slot, plus the neighbour with its slot for the same edge.
    /// When no such edge exists, it returns two steps that both stay in polyIdx with edge -1.
    /// Points are in nav space.
    /// </summary>
    public WalkResult WalkNavMesh(int polyIdx, Vector3 proj, Vector3 desiredProj)
    {
        if(proj == desiredProj)
        {
            return new WalkResult(new NavStep(polyIdx, -1), new NavStep(polyIdx, -1));
        }

        List<MeshPoly>      polyList    = PolyList;
        List<MeshEdge>      edgeList    = EdgeList;

        MeshPoly            poly = polyList[polyIdx];
        
        Vector3             projDir = desiredProj - proj;

        List<MeshPoly.Vert> polyVerts   = poly.m_verts;
        MeshPoly.Edge[]     polyEdges   = poly.m_edges;
        
        int iBestEdge   = -1;
        float bestDist  = 0;
        
        // Edge slot iPrev runs from vertex iPrev to iCurr, because each polygon's m_verts[i] is
        // the start of m_edges[i].
        for( int i = polyVerts.Count, iPrev = polyVerts.Count - 1, iCurr = 0; iCurr < i; iPrev = iCurr, ++iCurr )
        {
            if(polyEdges[iPrev].Wall)
            {
                continue;
            }

            Vector3 p = polyVerts[iPrev].m_pos, c = polyVerts[iCurr].m_pos;
            Vector3 edgePlane = new Vector3(c.z - p.z, 0, p.x - c.x);
            
            // Only edges whose outer side holds the target are exit candidates (edgePlane points
            // inward, as in IsPosInside); a target on the edge is still in this polygon.
            if(Vector3.Dot(edgePlane, desiredProj - p) >= 0)
            {
                continue;    
            }

            float denom = Vector3.Dot(projDir, edgePlane);
            
            if(denom == 0)
            {
                continue;
            }
            
            // Line parameter t where proj + t * projDir meets the edge line; proj (0,0,0), target
            // (10,0,0) and an edge along x = 5 give t = 0.5. Segment ends are not checked, and
            // ties go to the later edge.
            float intersect		= Vector3.Dot(edgePlane, p-proj)/denom;
            
            if(iBestEdge < 0 || intersect <= bestDist)
            {
                iBestEdge   = iPrev;
                bestDist    = intersect;    
            }
        }

        if(iBestEdge < 0)
        {
            return new WalkResult(new NavStep(polyIdx, -1), new NavStep(polyIdx, -1));
        }

        int chosenEdgeIndex 		= polyEdges[iBestEdge].Index;
        MeshEdge chosenMeshEdge 	= edgeList[chosenEdgeIndex];
        // A non-wall edge has polygons on both sides, so the other side is the neighbour.
        int adjacentPolyIndex 		= polyIdx != chosenMeshEdge.m_fromPoly ? chosenMeshEdge.m_fromPoly : chosenMeshEdge.m_toPoly;
        int adjacentEdgeIndex 		= -1;
        
        MeshPoly adjacentPoly 		= polyList[adjacentPolyIndex];
        MeshPoly.Edge[] adjacentPolyEdges = adjacentPoly.m_edges; 
        
        // adjacentEdgeIndex stays -1 if the neighbour does not list the edge.
        for(int i = 0, imax = adjacentPolyEdges.Length; i < imax; i++)
        {
            MeshPoly.Edge cpe = adjacentPolyEdges[i];
            
            if(cpe.Index == chosenEdgeIndex)
            {
                adjacentEdgeIndex = i;
                break;
            }
        }
        
        return new WalkResult(new NavStep(polyIdx, iBestEdge), new NavStep(adjacentPolyIndex, adjacentEdgeIndex));
    }
    
    /// <summary>
    /// Returns true when the sight line between the two world positions is blocked: the start is
    /// off the mesh or the walk reaches a wall edge. From the start polygon, it repeatedly takes
    /// the edge the line meets first among those with the destination outside, and moves to the
    /// polygon across it. Reaching a polygon with no such edge means the destination is there,
    /// which returns false.
    /// </summary>
    public bool LosIntersect(Vector3 losStart, Vector3 losEnd)
    {
        Vector3 proj 		= ToNav(losStart);
        Vector3 projDest 	= ToNav(losEnd);
        
        // Left unnormalized; its scale rescales every edgeDist equally, so the choice of edge is
        // unchanged.
        Vector3 normProjDir = projDest - proj;
        
        int iStartPoly = FindMeshPoly(proj);
        
        if(iStartPoly < 0)
        {
            return true;
        }
        
        List<MeshPoly> polyList = PolyList;
        List<MeshEdge> edgeList = EdgeList;
        
        int iCurrPoly = iStartPoly;
        
        while(true)
        {
            MeshPoly currPoly 				= polyList[iCurrPoly];

            List<MeshPoly.Vert> polyVerts 	= currPoly.m_verts;
            MeshPoly.Edge[] polyEdges		= currPoly.m_edges;

            int foundEdge = -1;
            float bestEdgeDist = 0;
            
            for( int i = polyVerts.Count, j = 0; j < i; ++j )
            {
                MeshPoly.Edge edge = polyEdges[j];

                Vector3 prevPos	= edge.m_v0, currPos = edge.m_v1;
                
                Vector3 edgeNormal = new Vector3(currPos.z - prevPos.z, 0, prevPos.x - currPos.x);
                
                // Same outer-side test as WalkNavMesh, built from stored edge endpoints: a
                // destination on the edge is in this polygon, so a shared edge is not crossed back
                // and forth. Near-parallel edges are dropped by the tolerance below.
                if(Vector3.Dot(-edgeNormal, projDest - prevPos) <= 0)
                {
                    continue;
                }
                
                float denom = Vector3.Dot(normProjDir, edgeNormal);

                if(Mathf.Abs(denom) < 1.0e-5f)
                {
                    continue;
                }
                
                // Line parameter of the crossing; the smallest wins, with ties going to the later
                // edge.
                float edgeDist = Vector3.Dot(edgeNormal, prevPos - proj)/denom;

                if(foundEdge >= 0 && edgeDist > bestEdgeDist)
                {
                    continue;   
                }
                
                foundEdge = j;
                bestEdgeDist = edgeDist;
            }
    
            if(foundEdge < 0)
            {
                return false;
            }
            else if(polyEdges[foundEdge].Wall)
            {
                return true;
            }
            
            MeshEdge chosenEdge 		= edgeList[ polyEdges[foundEdge].Index ];
            // The crossed edge is not a wall, so the far polygon exists and the walk continues
            // there.
            int adjacentPolyIndex 		= iCurrPoly != chosenEdge.m_fromPoly ? chosenEdge.m_fromPoly : chosenEdge.m_toPoly;
            
            iCurrPoly = adjacentPolyIndex;
        }
    }
}
