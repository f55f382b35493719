/*
 * Pairs an item with its 2D bounds for KDTree2D. Inside and Overlaps pass through to Bounds2D, and
 * MaxExtent is the longer full side of the box.
 */
using UnityEngine;

public class Region<T>
{
    public Bounds2D m_bounds;
    public T m_item;

    public Region(Bounds2D bounds, T item)
    {
        m_bounds = bounds;
        m_item = item;
    }

    public float MaxExtent
    {
        get
        {
            Vector2 extent = m_bounds.Extent;
            return Mathf.Max(extent.x, extent.y);
        }
    }
    public bool Inside(Vector2 pos)
    {
        return m_bounds.Inside(pos);
    }

    public bool Overlaps(Region<T> other)
    {
        return m_bounds.Overlaps(other.m_bounds);
    }
}
