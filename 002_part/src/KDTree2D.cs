/*
 * Builds a two-way tree over Region items so that a point query returns only the regions in leaves
 * near that point. Create splits a region list recursively, and each KDTree2D owns one Node:
 * either a leaf holding its regions, or an interior node holding two child trees plus a split axis
 * and two limits. A region goes to exactly one child; each node records how far its min-side
 * regions reach up and its max-side regions reach down. Find descends into every child whose
 * range, widened by the tolerance, covers the point. Find only gathers candidates, so callers
 * still test each region themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class KDTree2D<T>
{
    public KDTree2D()
    {
        Clear();
    }

    public void Create(List<Region<T>> regions)
    {
        Create(regions, 0);
    }

    private struct SplitRes
    {
        public SplitRes(float minval, float maxval, int split)
        {
            m_minval = minval;
            m_maxval = maxval;
            m_split = split;
        }
        public float m_minval;
        public float m_maxval;
        public int m_split;
    }

    private enum SplitIDs
    {
        NO_SPLIT = -1
    }

    /// <summary>
    /// m_contents holds a List&lt;Region&lt;T&gt;&gt; in a leaf and a list of two KDTree2D&lt;T&gt;
    /// children otherwise. An m_split of -1 marks a leaf; any other value is the axis index, 0 for
    /// x or 1 for y.
    /// </summary>
    private class Node
    {
        public Node()
        {
            m_split = (int)SplitIDs.NO_SPLIT;
        }


        public bool IsLeaf { get { return m_split == (int)SplitIDs.NO_SPLIT; } }
        public List<Region<T>> Regions { get { return (IsLeaf) ? (List<Region<T>>)m_contents : null; } }
        public List<KDTree2D<T>> Children { get { return (IsLeaf == false) ? (List<KDTree2D<T>>)m_contents : null; } }
        public int m_split;
        public float m_minval;
        public float m_maxval;
        public object m_contents;
    }

    private const int s_maxDepth = 16;
    private const int s_splitCount = 4;

    /// <summary>
    /// The node splits while depth is below 16 and there are more than 4 regions; otherwise it
    /// becomes a leaf that keeps the passed list object itself. Regions that all fall to one side,
    /// such as many identical boxes, keep recursing into that side until depth 16 stops them.
    /// </summary>
    public void Create(List<Region<T>> regions, int depth)
    {
        if (depth < s_maxDepth && regions.Count > s_splitCount)
        {
            List<Region<T>> minRegions = new List<Region<T>>();
            List<Region<T>> maxRegions = new List<Region<T>>();

            SplitRes res = Split(regions, minRegions, maxRegions);
            m_node.m_split = res.m_split;
            m_node.m_minval = res.m_minval;
            m_node.m_maxval = res.m_maxval;

            List<KDTree2D<T>> children = new List<KDTree2D<T>>(2);
            children.Add(new KDTree2D<T>());
            children.Add(new KDTree2D<T>());

            ++depth;
            children[0].Create(minRegions, depth);
            children[1].Create(maxRegions, depth);

            m_node.m_contents = children;
        }
        else
        {
            // splitting done
            m_node.m_contents = regions;
        }
    }


    /// <summary>
    /// Splits at the midpoint of the axis along which all the boxes together are longer, using x
    /// when the spans are equal. For boxes spanning 0..10 in x and 0..4 in y, the split is at x=5.
    /// A box 1..3 goes to min and a box 5..6 goes to max. A box 3..5.5 sticks out 0.5 above, so it
    /// goes to min and raises m_maxval to 5.5. A box 4..7 sticks out 1 below and 2 above, so it
    /// goes to max and lowers m_minval to 4.
    /// </summary>
    private SplitRes Split(List<Region<T>> regions, List<Region<T>> minRegions, List<Region<T>> maxRegions)
    {
        // find the total extent of everything
        Vector2 minVal = regions[0].m_bounds.Min;
        Vector2 maxVal = regions[0].m_bounds.Max;
        for (int idx=1; idx<regions.Count; ++idx)
        {
            Region<T> region = regions[idx];
            Vector2 min = region.m_bounds.Min;
            Vector2 max = region.m_bounds.Max;
            minVal = new Vector2(Mathf.Min(min.x, minVal.x), Mathf.Min(min.y, minVal.y));
            maxVal = new Vector2(Mathf.Max(max.x, maxVal.x), Mathf.Max(max.y, maxVal.y));
        }

        // find biggest dimension to split
        Vector2 span = maxVal - minVal;
        int splitDim = (span.x < span.y) ? 1 : 0;

        // once we've got some span to split on
        float splitVal = (minVal[splitDim] + maxVal[splitDim]) * 0.5f;
        float minSplitVal = splitVal;
        float maxSplitVal = splitVal;

        // assign objects to child nodes
        for (int idx=0; idx<regions.Count; ++idx)
        {
            Region<T> region = regions[idx];

            float thisMin = region.m_bounds.Min[splitDim];
            float thisMax = region.m_bounds.Max[splitDim];

            // if not overlapping, can go into one side
            if (thisMax < splitVal)
            {
                minRegions.Add(region);
            }
            else if (thisMin >= splitVal)
            {
                maxRegions.Add(region);
            }
            else
            {
                // if overlapping, choose based on which pushes the bounds out the least (around the split plane)
                if (thisMax - splitVal < splitVal - thisMin)
                {
                    minRegions.Add(region);
                    if (maxSplitVal < thisMax)
                        maxSplitVal = thisMax;
                }
                else
                {
                    // A region that sticks out equally on both sides lands here, on the max side.
                    maxRegions.Add(region);
                    if (minSplitVal > thisMin)
                        minSplitVal = thisMin;
                }
            }
        }

        return new SplitRes(minSplitVal,maxSplitVal,splitDim);
    }

    public void Find(List<Region<T>> list, Vector2 pos)
    {
        Find(list, pos, 0f);
    }

    /// <summary>
    /// Children[1] holds regions whose lower edge is at or above m_minval, and children[0] holds
    /// those whose upper edge is at or below m_maxval, so a point between the two limits visits
    /// both. A positive tolerance widens both tests. A leaf adds all its regions without testing
    /// the point.
    /// </summary>
    public void Find(List<Region<T>> list, Vector2 pos, float tolerance)
    {
        List<Region<T>> contents = m_node.Regions;
        if (contents != null)
        {
            // if we found regions, add all the regions
            list.AddRange(contents);
        }
        else
        {
            // else, test what child nodes to look for
            List<KDTree2D<T>> children = m_node.Children;
            if (children!=null)
            {
                float val = pos[m_node.m_split];
                if (val > m_node.m_minval - tolerance)
                {
                    // search right tree
                    children[1].Find(list, pos, tolerance);
                }
                if (val < m_node.m_maxval + tolerance)
                {
                    // search left tree
                    children[0].Find(list, pos, tolerance);
                }
            }
        }
    }

    /// <summary>
    /// Resets to a single empty leaf whose region list is null, so Find on it adds nothing.
    /// </summary>
    public void Clear()
    {
        m_node = new Node();
    }

    Node m_node;
}
