/*
 * Keeps items in a hierarchical 2D grid, each with a square region sized from its Bloat, answers
 * point queries, and once per frame records which regions overlap each other. Add wraps an item in
 * a token and places its region. Move reinserts the region. Remove sets the token's value in the
 * set to null and takes the region out of the grid, keeping the key. HGrid2D stores each region at
 * the finest level whose cell size is at least its MaxExtent, and finds candidates in the 3x3
 * cells around a point at each level.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// OverlapDatabase indexes objects and allows overlap queries quickly.
/// Occupied area shall be application-defined.
/// Query circled areas of objects.
/// </summary>
public class OverlapDatabase<T> where T : OverlapDatabase<T>.OverlapDBQuery
{
    public abstract class OverlapDBQuery
    {
        // bloat level of query, should be consistently available during query lifetime
        public abstract float Bloat { get; }
    }
    /// <summary>
    /// Public view of a token; its Overlaps getter returns the stored dictionary as is.
    /// </summary>
    public class Token
    {
        public T m_item;
        protected IndexedDictionary<T, T> m_overlaps;
        public IndexedDictionary<T, T> Overlaps { get { return m_overlaps; } }
    }
    public class ODToken : Token
    {
        const int _s_initNumOverlaps = 4;
        public int m_frameCount { get; private set; }
        public Region<ODToken> m_region;
        public int m_intervalI;
        public int m_prio;
        /// <summary>
        /// Hides the base property rather than overriding it, so only calls through an ODToken
        /// reference create or refresh the dictionary. Example with prio 1: made at frame 10, kept
        /// at frame 11, cleared at frame 12.
        /// </summary>
        public new IndexedDictionary<T, T> Overlaps
        {
            get
            {
                if (m_overlaps == null)
                {
                    m_overlaps = new IndexedDictionary<T, T>(_s_initNumOverlaps);
                    m_frameCount = Time.frameCount;
                }
                else if (m_frameCount < Time.frameCount - m_prio)
                {
                    // update the nearest frame to query
                    m_frameCount = Time.frameCount;
                    m_overlaps.Clear();
                }
                return m_overlaps;
            }
        }
    }

    const int _s_initNumGridReturn = 16;
    HGrid2D<ODToken> m_grid;
    /// <summary>
    /// Keys are every token ever added; removed tokens stay as keys with a null value.
    /// </summary>
    IndexedDictionary<ODToken,ODToken> m_set = new IndexedDictionary<ODToken, ODToken>();
    /// <summary>
    /// Scratch buffer shared by Find and UpdateOverlaps. Each clears and refills it, so neither may
    /// run while the other is iterating it.
    /// </summary>
    List<Region<ODToken>> _m_gridReturn = new List<Region<ODToken>>(_s_initNumGridReturn);
    int m_frameCount; // to parse overlap exclusively for each frame.

    public OverlapDatabase(Vector2 center, float minInterval)
    {
        m_grid = new HGrid2D<ODToken>(center, minInterval);
    }

    void _unusedfunction()
    {
        Dictionary<ODToken, int> _unused = new Dictionary<ODToken, int>();
    }

    public Token Add(T item, Vector2 pos, int priority)
    {
        ODToken token = new ODToken();
        token.m_item = item;
        token.m_prio = Mathf.Max(1, priority);
        m_set[token] = token;
        Move(token, pos);
        return token;
    }

    public void Move(Token token, Vector2 pos)
    {
        ODToken token0 = (ODToken)token;
        if (m_set[token0] != null)
        {
            float bloatLevel = token0.m_item.Bloat;
            // Both extent components are twice the item's Bloat.
            Vector2 extent = new Vector2(bloatLevel, bloatLevel) *2f;
            // The old region has to leave the grid before its bounds change, because
            // HGrid2D.Remove finds its level again from the current MaxExtent.
            if (token0.m_region != null)
            {
                m_grid.Remove(token0.m_region);
                token0.m_region.m_bounds.Center = pos;
                token0.m_region.m_bounds.Extent = extent;
            }
            else
            {
                token0.m_region = new Region<ODToken>(new Bounds2D(pos, extent), token0);
            }
            // The level is kept so overlap searches for this token start at its own level.
            token0.m_intervalI = m_grid.Add(token0.m_region);
        }
    }

    public void Remove(Token token)
    {
        ODToken token0 = (ODToken)token;
        // A second Remove, or a Move after Remove, finds a null value and does nothing.
        if (m_set[token0] != null)
        {
            m_set[token0] = null;
            m_grid.Remove(token0.m_region);
        }
    }

    public void Find(List<T> list, Vector2 pos)
    {
        _m_gridReturn.Clear();
        m_grid.Find(_m_gridReturn, pos);
        for (int i = 0; i < _m_gridReturn.Count; ++i)
        {
            Region<ODToken> tokenRegion = _m_gridReturn[i];
            // Grid cells only give candidates; Inside decides whether the point really lies in the
            // region.
            if (tokenRegion != null && tokenRegion.Inside(pos))
            {
                Token t = tokenRegion.m_item;
                list.Add(t.m_item);
            }
        }
    }

    public void UpdateOverlaps()
    {
        // Does its work at most once per frame, however often it is called.
        if (m_frameCount != Time.frameCount)
        {
            m_frameCount = Time.frameCount;

            for (int i = 0; i < m_set.Count; ++i)
            {
                ODToken token = m_set.GetPairAtIndex(i).Key;
                Region<ODToken> tokenRegion = token.m_region;

                // parse overlaps if it wasn't done this frame yet; removed tokens (null in
                // m_set) take no part.
                if (m_set.GetPairAtIndex(i).Value != null && token.m_frameCount < Time.frameCount - token.m_prio)
                {
                    _m_gridReturn.Clear();
                    // Searching only from this token's level upward finds regions at least as
                    // large. A pair with a smaller region is found in the smaller token's pass,
                    // which records both sides.
                    m_grid.Find(_m_gridReturn, tokenRegion.m_bounds.Center, token.m_intervalI);
                    if (_m_gridReturn.Count > 0)
                    {
                        // Reading through ODToken creates or clears the dictionary and stamps the
                        // frame, so this token's pass is skipped until more than prio frames have
                        // passed.
                        IndexedDictionary<T,T> tokenOverlaps = token.Overlaps;
                        for (int j = 0; j < _m_gridReturn.Count; ++j)
                        {
                            Region<ODToken> overlapRegion = _m_gridReturn[j];
                            if (overlapRegion != tokenRegion)
                            {
                                ODToken overlap = overlapRegion.m_item;
                                IndexedDictionary<T, T> overlapOverlaps = overlap.Overlaps;
                                // Each pair is recorded on both sides. The ContainsKey checks stop
                                // a pair that was already added from the other token's pass being
                                // added twice in the same frame.
                                if (overlapRegion.m_bounds.Overlaps(tokenRegion.m_bounds))
                                {
                                    if (!tokenOverlaps.ContainsKey(overlap.m_item))
                                        tokenOverlaps.Add(overlap.m_item, overlap.m_item);
                                    if (!overlapOverlaps.ContainsKey(token.m_item))
                                        overlapOverlaps.Add(token.m_item, token.m_item);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

public class HGrid2D<T>
{
    Vector2 m_center;
    float m_minInterval;
    List<Grid> m_grids;

    class Grid
    {
        /// <summary>
        /// Reciprocal of this level's cell size, minInterval doubled once per level.
        /// </summary>
        float m_1_interval;
        int m_intervalI;
        List<List<Region<T>>> m_grid;
        int m_numRegions;

        public Grid(float minInterval, int intervalI)
        {
            m_intervalI = intervalI;
            m_1_interval = 1f / (minInterval * (1<<intervalI));
            m_grid = new List<List<Region<T>>>();
        }

        public int IntervalI { get { return m_intervalI; } }
        public bool HasRegions { get { return m_numRegions > 0; } }

        public void Add(Vector2 relpos, Region<T> region)
        {
            int id = Vec2ToIndex(relpos);
            ExpandToContain(id);
            if (m_grid[id] == null)
            {
                m_grid[id] = new List<Region<T>>();
            }
            m_grid[id].Add(region);
            m_numRegions++;
        }

        public void Remove(Vector2 relpos, Region<T> region)
        {
            int id = Vec2ToIndex(relpos);
            if (m_grid[id] != null)
            {
                m_grid[id].Remove(region);
            }
            m_numRegions--;
        }

        int Vec2ToIndex(Vector2 relpos)
        {
            int x, y;
            Vec2ToXY(out x, out y, relpos);
            return XYToIndex(x, y);
        }

        void Vec2ToXY(out int x, out int y, Vector2 relpos)
        {
            // Flooring puts negative coordinates in negative cells: with cell size 4, -0.5 goes to
            // cell -1.
            x = Mathf.FloorToInt(relpos.x * m_1_interval);
            y = Mathf.FloorToInt(relpos.y * m_1_interval);
        }

        public static int XYToIndex(int x, int y)
        {
            // Bit 0 is the sign of x and bit 1 the sign of y, and each quadrant is turned into
            // non-negative (t0, t1). Cells are numbered ring by ring on the diagonal l = t0 + t1,
            // which holds 4(l+1) cells, so 2l(l+1) cells come before ring l, then l+1 per quadrant
            // slot r, then t1. Example: (0,0) is 0, (-1,0) is 1, (-1,-1) is 2, (0,-1) is 3 and
            // (1,0) is 4. Indices stay small near the grid centre.
            int q = ((x >> (32-1)) & 1) | ((y >> (32 - 2)) & 2);
            int t0, t1, r;
            switch (q)
            {
                default:
                case 0:
                    t0 = x;
                    t1 = y;
                    r = 0;
                    break;
                case 1:
                    t0 = y;
                    t1 = -x-1;
                    r = 1;
                    break;
                case 2:
                    t0 = -y-1;
                    t1 = x;
                    r = 3;
                    break;
                case 3:
                    t0 = -x-1;
                    t1 = -y-1;
                    r = 2;
                    break;
            }
            int l = t0 + t1;
            return (l+1)*l*2 + (l+1)*r + t1;
        }

        public void ExpandToContain(int index)
        {
            // Pads with nulls until the list has index + 1 entries. Example: an empty list with
            // index 4 gains five nulls.
            if (m_grid.Count - 1 < index)
            {
                for (int i = m_grid.Count-1; i < index; ++i)
                {
                    m_grid.Add(null);
                }
            }
        }

        public void Find(List<Region<T>> list, Vector2 relpos)
        {
            int x, y;
            Vec2ToXY(out x, out y, relpos);
            for (int ty = -1; ty <= 1; ++ty)
            {
                for (int tx = -1; tx <= 1; ++tx)
                {
                    int index = XYToIndex(x + tx, y + ty);
                    // Indices past the end of the list are cells that no region has filled.
                    if (index < m_grid.Count && m_grid[index] != null)
                    {
                        list.AddRange(m_grid[index]);
                    }
                }
            }
        }
    }

    public HGrid2D(Vector3 center, float minInterval)
    {
        m_center = new Vector2(center.x, center.z);
        m_minInterval = minInterval;
        m_grids = new List<Grid>();
    }

    public int FindIntervalI(float maxext)
    {
        int I = 0;
        for (float i = m_minInterval; i < maxext; i += i)
        {
            I++;
        }
        return I;
    }

    public int Add(Region<T> region)
    {
        // Levels stay sorted in ascending order; a new Grid is inserted before the first larger
        // level, or at the end.
        int I = FindIntervalI(region.MaxExtent);
        int j = 0;
        for (; j < m_grids.Count; ++j)
        {
            if (I <= m_grids[j].IntervalI)
            {
                break;
            }
        }
        if (j == m_grids.Count || I < m_grids[j].IntervalI)
        {
            m_grids.Insert(j, new Grid(m_minInterval, I));
        }
        Vector2 relpos = region.m_bounds.Center - m_center;
        m_grids[j].Add(relpos, region);
        return I;
    }

    public void Remove(Region<T> region)
    {
        // Relies on MaxExtent being unchanged since Add; otherwise a different level, or none, is
        // searched.
        int I = FindIntervalI(region.MaxExtent);
        for (int j = 0; j < m_grids.Count; ++j)
        {
            if (I == m_grids[j].IntervalI)
            {
                Vector2 relpos = region.m_bounds.Center - m_center;
                m_grids[j].Remove(relpos, region);
                break;
            }
        }
    }
    
    public void Find(List<Region<T>> list, Vector2 pos)
    {
        Find(list, pos, 0);
    }

    /// <summary>
    /// Skips levels below fromIntervalI, then gathers candidates around pos from each remaining
    /// level that holds regions.
    /// </summary>
    public void Find(List<Region<T>> list, Vector2 pos, int fromIntervalI)
    {
        int j = 0;
        for (; j < m_grids.Count; ++j)
        {
            if (fromIntervalI <= m_grids[j].IntervalI)
            {
                break;
            }
        }
        Vector2 relpos = pos - m_center;
        for (; j < m_grids.Count; ++j)
        {
            if (m_grids[j].HasRegions)
            {
                m_grids[j].Find(list, relpos);
            }
        }
    }

    public void _unusedMethod()
    {
        Dictionary<NavBlocker.BlockerShape, int> _unused1 = new Dictionary<NavBlocker.BlockerShape, int>();
        Dictionary<NavTarget.Marker, int> _unused2 = new Dictionary<NavTarget.Marker, int>();
        Dictionary<OverlapDatabase<NavTarget.Marker>.ODToken, int> _unused3 = new Dictionary<OverlapDatabase<NavTarget.Marker>.ODToken, int>();
        Dictionary<OverlapDatabase<NavBlocker.BlockerShape>.ODToken, int> _unused4 = new Dictionary<OverlapDatabase<NavBlocker.BlockerShape>.ODToken, int>();
        List<NavTarget.TargetType> _unused5 = new List<NavTarget.TargetType>();
    }
}
