/*
 * Follows one agent across a NavMesh by tracking the poly the agent stands in and the poly holding
 * its destination, and turns the chain of edges that FindMoveFrom picks between them into
 * steering. Call Prep before SetDest, which uses the stored mesh, and call UpdatePos as the agent
 * moves so the current poly stays right. GetDir runs a funnel over the portal edges and caches the
 * resulting world-space corner until the poly or destination changes. GetPlanes turns nearby walls
 * of the current poly into NavPlane entries in the caller's list. Destination poly lookups are
 * shared between all instances through a static per-frame cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavPath
{

    /// <summary>
    /// Both indices start at -1, so the path stays Pathless until Prep and SetDest have each found
    /// a poly.
    /// </summary>
    public NavPath()
    {
        m_currentPolyIdx = -1;
        m_destPolyIdx = -1;
    }


    public Vector3 Dest { get { return m_dest; } }

    public bool Pathless
    {
        get { return (m_nm == null || m_currentPolyIdx < 0 || m_destPolyIdx < 0); }
    }


    /// <summary>
    /// The point is projected with ToNav before the poly lookup; if src lies on no poly, the index
    /// stays -1 until UpdatePos finds one.
    /// </summary>
    public void Prep(NavMesh nm, Vector3 src)
    {
        m_nm = nm;

        Vector3 projSrc = nm.ToNav(src);
        m_currentPolyIdx = nm.FindMeshPoly(projSrc);
    }


    public void SetDest(Vector3 dest)
    {
        // An unchanged destination keeps the resolved poly and the cached step target.
        if (dest==m_dest)
            return;

        // when destination changes, the cached intermediate path data is bogus
        // and needs to be recalculated
        m_cachedStepTargetValid = false;
        m_dest = dest;
        m_projDest = m_nm.ToNav(m_dest);
        // The poly lookup cache is static and shared by every NavPath, keyed by the caller's
        // current poly together with the destination it was resolved for, and is dropped once
        // the frame number changes.
        if (m_cachedFrameCount != Time.frameCount)
        {
            m_perfHack.Clear();
            m_perfHackDest.Clear();
        }
        // Within one frame, a second path starting from the same poly reuses the first path's
        // destination poly only when its own destination is the same.
        if (m_perfHack.ContainsKey(m_currentPolyIdx) && m_perfHackDest[m_currentPolyIdx] == m_projDest)
        {
            m_destPolyIdx = m_perfHack[m_currentPolyIdx];
        }
        else
        {
            // On a cache miss the destination poly is looked up directly, and failing that through
            // FindMeshPolyNear with 5 as the limit.
            m_destPolyIdx = m_nm.FindMeshPoly(m_projDest);
            if (m_destPolyIdx < 0)
            {
                // hack: find closest poly that contains the destination
                m_destPolyIdx = m_nm.FindMeshPolyNear(m_projDest, 5f);
                if (m_destPolyIdx < 0)
                {
                    Debug.Log("can't path to target off the navmesh", "Path");
                }
            }

            // A failed lookup stores -1 here too, so every later path from this poly to the same
            // destination in the same frame is left Pathless.
            m_perfHack[m_currentPolyIdx] = m_destPolyIdx;
            m_perfHackDest[m_currentPolyIdx] = m_projDest;
            m_cachedFrameCount = UnityEngine.Time.frameCount;

        }
    }

    private static Dictionary<int, int> m_perfHack = new Dictionary<int, int>();
    private static Dictionary<int, Vector3> m_perfHackDest = new Dictionary<int, Vector3>();
    private static int m_cachedFrameCount = 0;

	/// <summary>
	/// Keeps m_currentPolyIdx in step with pos and returns pos, corrected if it has left the mesh.
	/// Any change of poly clears the cached step target, so GetDir rebuilds it. If no poly contains
	/// the point, the nearest poly within 100 is used and pos is snapped onto it; if there is none,
	/// pos comes back unchanged with the index still -1.
	/// </summary>
	public Vector3 UpdatePos(Vector3 pos)
    {
        Vector3 projPos = m_nm.ToNav(pos);

        // first, check current poly
        if (m_currentPolyIdx >= 0)
        {
            NavMesh.MeshPoly currentPoly = m_nm.PolyList[m_currentPolyIdx];
            if (!currentPoly.IsPosInside(projPos))
            {
                m_currentPolyIdx = -1;
            }
        }

        // move to new poly if needed
        if (m_currentPolyIdx < 0)
        {
            m_cachedStepTargetValid = false;
            m_currentPolyIdx = m_nm.FindMeshPoly(projPos);
        }

        if (m_currentPolyIdx < 0)
        {
            // find closest poly that this position actually is in, with max movement of 100m
            m_currentPolyIdx = m_nm.FindMeshPolyNear(projPos, 100f);
            if (m_currentPolyIdx < 0)
            {
                Debug.Log("can't find any poly to fix to","Path");
                return pos;
            }

            // need to fix position, snap to pos
            NavMesh.MeshPoly currentPoly = m_nm.PolyList[m_currentPolyIdx];
            Vector3 target = currentPoly.ClosestToPos(projPos);

            Vector3 result = m_nm.ToWorld(target);
            // Only the XZ placement is corrected; the caller's height is kept.
            result.y = pos.y;
            return result;
        }

        // valid position
        return pos;
    }

    /// <summary>
    /// Walks the same edge chain GetDir uses from the current poly to the destination poly,
    /// collecting every poly on the way including both ends. It then returns a random point in one
    /// of them, each chosen with equal weight. An invalid move index stops the walk, and the pick
    /// is made from the polys collected so far.
    /// </summary>
    public Vector3 GetRandomPosAlongPath(Vector3 pos)
    {
        if (Pathless)
            return Vector3.zero;

        // walk edges and pick a random poly
        List<NavMesh.MeshEdge> edgeList = m_nm.EdgeList;
        int currentPolyIdx = m_currentPolyIdx;

        List<int> polyList = new List<int>();
        polyList.Add(currentPolyIdx);
        while (currentPolyIdx!=m_destPolyIdx)
        {
            int moveIdx = m_nm.FindMoveFrom(currentPolyIdx, m_destPolyIdx);
            if (moveIdx >= edgeList.Count || moveIdx < 0)
            {
                Debug.LogError("NavMesh.GetRandomPosAlongPath() - error while finding path, moveIdx = "+moveIdx);
                break;
            }
            NavMesh.MeshEdge e = edgeList[moveIdx];
            // The next poly is whichever end of the edge is not the current one.
            currentPolyIdx = (e.m_fromPoly != currentPolyIdx) ? e.m_fromPoly : e.m_toPoly;
            polyList.Add(currentPolyIdx);
        }

        if (polyList.Count>0)
        {
            NavMesh.MeshPoly poly = m_nm.PolyList[polyList[Random.Range(0,polyList.Count)]];
            return poly.GetRandomPos();
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Returns a flat unit direction in world space toward the next corner of the path, or zero
    /// when Pathless. The corner is computed once and stored as a world point. Later calls only
    /// recompute the direction from the new pos, until UpdatePos, SetDest or a failure below clears
    /// the cache.
    /// </summary>
    public Vector3 GetDir(Vector3 pos)
    {
        if (Pathless)
            return Vector3.zero;

        if (!m_cachedStepTargetValid)
        {
            // The cache is marked valid first; each early return below that should not keep a
            // result sets it back to false.
            m_cachedStepTargetValid = true;

            Vector3 projPos = m_nm.ToNav(pos);

            // walk edges form poly to poly
            List<NavMesh.MeshEdge> edgeList = m_nm.EdgeList;
            int currentPolyIdx = m_currentPolyIdx;

            Vector3 stepTarget = Vector3.zero;
            Vector3 minRay = Vector3.zero;
            Vector3 maxRay = Vector3.zero;

            Vector3 target;
            bool emptyFunnel = true;
            // Inside the destination poly there are no portals to cross, so the agent heads
            // straight for m_dest and nothing is cached.
            if (currentPolyIdx == m_destPolyIdx) // special case this
            {
                target = m_dest - pos;
                target.y = 0;
                m_cachedStepTargetValid = false; // no cached step to recalc
                return target.normalized;
            }
            else
            {
                while (currentPolyIdx != m_destPolyIdx)
                {
                    int moveIdx = m_nm.FindMoveFrom(currentPolyIdx, m_destPolyIdx);
                    // An invalid move index falls back to heading straight at the destination,
                    // without caching.
                    if (moveIdx >= edgeList.Count || moveIdx < 0)
                    {
                        Debug.LogWarning("NavMesh.GetDir() - error while finding path, moveIdx = " + moveIdx, "Path");
                        m_cachedStepTargetValid = false;
                        target = m_dest - pos;
                        target.y = 0;
                        return target.normalized;

                    }

                    NavMesh.MeshEdge e = edgeList[moveIdx];
                    // Edge vertices are ordered for the edge's from poly, so when crossing from
                    // the to side the left and right vertices swap.
                    bool fromPolyDest = e.m_fromPoly != currentPolyIdx;
                    int nextPolyIdx = fromPolyDest ? e.m_fromPoly : e.m_toPoly;
                    Vector3 portalL = m_nm.m_meshVerts[fromPolyDest ? e.m_toVert : e.m_fromVert];
                    Vector3 portalR = m_nm.m_meshVerts[(fromPolyDest) ? e.m_fromVert : e.m_toVert];

                    Vector3 leftRay = portalL - projPos;
                    Vector3 rightRay = portalR - projPos;
                    // The first portal opens the funnel, with minRay on its left vertex and maxRay
                    // on its right, both measured from projPos.
                    if (emptyFunnel)
                    {
                        emptyFunnel = false;
                        minRay = leftRay;
                        maxRay = rightRay;
                        currentPolyIdx = nextPolyIdx;
                    }
                    else
                    {

                        // A negative FCross of the new left ray against maxRay stops the walk with
                        // maxRay's corner as the target. The mirrored test on the right ray picks
                        // minRay's corner. Otherwise each boundary narrows when the new portal ray
                        // lies inside it, and the walk moves on to the next poly.
                        if (NavMesh.FCross(leftRay, maxRay) < 0)
                        {
                            stepTarget = maxRay;
                            break;
                        }
                        else if (NavMesh.FCross(rightRay, minRay) > 0)
                        {
                            stepTarget = minRay;
                            break;
                        }
                        else
                        {
                            if (NavMesh.FCross(minRay, leftRay) > 0)
                            {
                                minRay = leftRay;
                            }
                            if (NavMesh.FCross(maxRay, rightRay) < 0)
                            {
                                maxRay = rightRay;
                            }
                            currentPolyIdx = nextPolyIdx;
                        }
                    }
                }

                // path straddled the final exit edge
                if (currentPolyIdx == m_destPolyIdx)
                {
                    // When the walk reaches the destination poly without finding a corner, the
                    // destination itself is the target, unless the FCross tests put it outside the
                    // funnel; in that case the boundary ray on that side is used.
                    Vector3 destRay = m_projDest - projPos;

                    // handle either side divergence
                    if (!emptyFunnel && NavMesh.FCross(destRay, minRay) > 0)
                    {
                        stepTarget = minRay;
                    }
                    else if (!emptyFunnel && NavMesh.FCross(destRay, maxRay) < 0)
                    {
                        stepTarget = maxRay;
                    }
                    else
                    {
                        stepTarget = destRay;
                    }
                }

                // A step target with no XZ length clears the current poly and returns zero, so the
                // next UpdatePos looks the poly up again.
                if (stepTarget.x == 0f && stepTarget.z == 0f)
                {
                    // hack, perhaps destination is off navmesh, default to old method
                    m_cachedStepTargetValid = false;
                    m_currentPolyIdx = -1;
                    return Vector3.zero;
                }


                // nudge stepTarget a bit (if it's not nudged, we get small angles altering you off at small angles)
                Vector3 nudge = 1.1f * stepTarget;

                // The target is placed 10% past the corner: a corner ray of (2,0,1) is stored as
                // projPos plus (2.2,0,1.1), converted to world space.
                m_cachedStepTarget = m_nm.ToWorld(projPos + nudge);
            }
        }

        DebugLines.Line(pos, m_projDest, Color.green, true);

        Vector3 best = m_cachedStepTarget - pos;
        best.y = 0; // path only consists of X and Z measurements

        // hack: safety for stepTarget == pos
        if (best == Vector3.zero)
        {
            // When pos is standing on the stored target there is no direction to take, so the
            // cache is dropped and the agent heads straight for m_dest.
            m_cachedStepTargetValid = false;
            Vector3 target = m_dest - pos;
            target.y = 0; // path only consists of X and Z measurements
            return target.normalized;
        }


        return best.normalized;
    }

    /// <summary>
    /// Turns a nav-space point and XZ normal into a world-space NavPlane. The plane sits 0.01 along
    /// the normal from the point, and the normal is taken as a difference of two ToWorld results,
    /// so the mapping applies to it too.
    /// </summary>
    private void AddPlane(List<NavFollower.NavPlane> planes, Vector3 vert, Vector2 norm)
    {
        Vector3 normXZ = new Vector3(norm.x, 0, norm.y);
        Vector3 wVert = m_nm.ToWorld(vert + normXZ * 0.01f);
        Vector3 wNorm = m_nm.ToWorld(vert + normXZ) - wVert;

        planes.Add( new NavFollower.NavPlane(null, new Vector2(wVert.x, wVert.z), new Vector2(wNorm.x, wNorm.z) ) );
    }

    /// <summary>
    /// Debug drawing of one wall. The wall line is offset inward by count times 0.01 so that
    /// several drawn walls stay apart, and a white line marks the inward normal from the wall's
    /// midpoint. The along-wall direction is the inward normal turned a quarter turn, as (y, -x).
    /// </summary>
    private void DrawWall(NavMesh.MeshPoly.Wall wall, int count, Color color)
    {
        Vector3 wallPos = wall.m_pos;
        Vector3 wallInward = new Vector3(wall.m_inward.x, 0f, wall.m_inward.y);
        Vector3 inwardOffset = wallInward* (float)count * 0.01f;
        Vector3 wPos = m_nm.ToWorld(wallPos+inwardOffset);
        Vector3 wallDir = new Vector3(wall.m_inward.y, 0f, -wall.m_inward.x);
        Vector3 wEnd = wallPos + wallDir * wall.m_len2d + inwardOffset;
        Vector3 wWallEnd = m_nm.ToWorld(wEnd);

        Vector3 wallCenter = (wallPos + wEnd) * 0.5f;
        Vector3 wWallCenter = m_nm.ToWorld(wallCenter);
        Vector3 wNorm = m_nm.ToWorld(wallCenter+wallInward);

        Debug.DrawLine(wPos, wWallEnd, color);
        Debug.DrawLine(wWallCenter, wNorm, Color.white);
    }

    /// <summary>
    /// Adds a plane for each wall of the current poly that the move could reach, and none if pos +
    /// move stays inside that poly. It indexes PolyList with m_currentPolyIdx directly, so a
    /// current poly is needed. The reach is the move length plus 10%: a move of length 2 gives
    /// sqreRad 4 * 1.21 = 4.84, so walls within 2.2 count.
    /// </summary>
    public void GetPlanes(List<NavFollower.NavPlane> planes, Vector3 pos, Vector3 move)
    {
        Vector3 navPos = m_nm.ToNav(pos);
        Vector2 fromPos = new Vector2(navPos.x,navPos.z);
        Vector3 navMove = m_nm.ToNav(pos + move);

        int polyIdx = m_currentPolyIdx;
        List<NavMesh.MeshPoly> polyList = m_nm.PolyList;
        NavMesh.MeshPoly srcPoly = polyList[polyIdx];
        if (srcPoly.IsPosInside(navMove))
            return;

        Vector3 vec34 = navMove - navPos;
        Vector2 dirNorm = new Vector2(vec34.x, vec34.z);
        float sqreRad = dirNorm.sqrMagnitude;
        sqreRad *= 1.1f*1.1f;


        List<NavMesh.MeshPoly.Wall> walls = srcPoly.m_walls;
        for (int wallIdx = 0; wallIdx < walls.Count; ++wallIdx)
            {
                NavMesh.MeshPoly.Wall wall = walls[wallIdx];

                // vert-vert collisions
                Vector2 vert = fromPos - new Vector2(wall.m_pos.x,wall.m_pos.z);
                // A vertex wall yields a plane only when pos is within reach of the corner and
                // vert has a dot product of zero or less with both neighbours' along directions,
                // which are flipped as ReverseLeft and ReverseRight say. The plane faces from the
                // corner toward pos, or along the wall's inward normal when pos is within 0.001 of
                // the corner.
                if (wall.IsVert)
                {
                    float vlenSqr = vert.sqrMagnitude;
                    if (vlenSqr <= sqreRad)
                    {
                        // Neighbours wrap around the wall list: with 5 walls, wall 0 has previous
                        // 4 and next 1.
                        int prevIdx = (wallIdx + walls.Count - 1) % walls.Count;
                        int nextIdx = (wallIdx + 1) % walls.Count;
                        Vector2 pdir = walls[prevIdx].Along;
                        Vector2 ndir = walls[nextIdx].Along;
                        if (wall.ReverseLeft)
                            pdir = -pdir;
                        if (wall.ReverseRight)
                            ndir = -ndir;

                        if (Vector2.Dot(vert, pdir)<=0 && Vector2.Dot(vert, ndir)<=0)
                        {
                            if (vlenSqr<1e-6f)
                                AddPlane(planes, wall.m_pos, wall.m_inward);
                            else
                            {
                                vert.Normalize();
                                AddPlane(planes, wall.m_pos, vert);
                            }
                        }
                    }
                }
                else
                {
                    // An edge wall yields a plane when pos is within reach along its inward normal
                    // and its projection falls strictly inside the segment's length.
                    float ndist = Vector2.Dot(vert, wall.m_inward);
                    if ((ndist*ndist) < sqreRad) // there can be zero width walls
                    {
                        // test fromPos onto wallSeg
                        Vector2 wallSeg = wall.Along;
                        float dist = Vector2.Dot(vert, wallSeg);

                        // if it was on the segment
                        if (dist > 0 && dist<Mathf.Abs(wall.m_len2d))
                        {
                            AddPlane(planes, wall.m_pos, wall.m_inward);
                        }
                    }
                }
            }
    }

    public bool UpdatePath(Vector3 pos, Vector3 move)
    {
        // Always reports true without touching any state.
        return true;
    }

    public bool PathComplete(Vector3 pos, float limit)
    {
        // Distance is measured in 3D, height included.
        return !Pathless && (pos - m_dest).magnitude < limit;
    }

    /// <summary>
    /// Reports whether pos itself, projected to nav space, lies inside the destination poly.
    /// </summary>
    public bool StillValid(Vector3 pos)
    {
        if (Pathless)
            return false;

        Vector3 navPos = m_nm.ToNav(pos);

        // checks dest poly is still where we target it
        NavMesh.MeshPoly destPoly = m_nm.PolyList[m_destPolyIdx];
        return destPoly.IsPosInside(navPos);
    }

    private NavMesh m_nm;

    /// <summary>
    /// A value of -1 means no current poly.
    /// </summary>
    public int m_currentPolyIdx;
    public int m_destPolyIdx;
    private Vector3 m_dest;
    /// <summary>
    /// The destination in nav space, used by the funnel and as the key check in the shared lookup
    /// cache.
    /// </summary>
    private Vector3 m_projDest;

    // cached things (can be invalided when things are changed)
    private Vector3 m_cachedStepTarget;
    /// <summary>
    /// While this is true, GetDir steers toward m_cachedStepTarget, a world-space point.
    /// </summary>
    private bool m_cachedStepTargetValid;
    private NavMesh.MeshEdge m_cachedStepTargetEdge;

}
