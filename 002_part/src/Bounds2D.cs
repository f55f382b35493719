/*
 * An axis-aligned 2D box stored as a center and a full-size extent, with Min and Max derived as
 * the center minus or plus half the extent. Add grows the box to include a point, Inside tests a
 * point with edges excluded, and Overlaps tests another box with touching edges counted as
 * overlapping.
 */
using UnityEngine;

public struct Bounds2D
{
    /// <summary>
    /// A negative infinite extent makes Min +infinity and Max -infinity, so the first Add yields a
    /// zero-size box at that point. Adding (2,3) gives center (2,3); then adding (4,1) gives center
    /// (3,2) and extent (2,2).
    /// </summary>
    public Bounds2D(bool dontcare)
    {
        // invalid
        m_center = Vector2.zero;
        m_extent = new Vector2(Mathf.NegativeInfinity, Mathf.NegativeInfinity);
    }

    public Bounds2D(Vector2 center, Vector2 extent)
    {
        m_center = center;
        m_extent = extent;
    }

    public void Add(Vector2 pos)
    {
        Vector2 min = Min;
        Vector2 max = Max;

        min = new Vector2(Mathf.Min(pos.x,min.x), Mathf.Min(pos.y,min.y));
        max = new Vector2(Mathf.Max(pos.x,max.x), Mathf.Max(pos.y,max.y));

        m_center = (max + min) * 0.5f;
        m_extent = (max - min);
    }

    public Vector2 Min { get { return m_center - m_extent * 0.5f; } }
    public Vector2 Max { get { return m_center + m_extent * 0.5f; } }
    public Vector2 Center { get { return m_center; } set { m_center = value; } }
    public Vector2 Extent { get { return m_extent; } set { m_extent = value; } }

    public bool Inside(Vector2 pos)
    {
        Vector2 dist = pos - m_center;
        // This compares against half the extent, so the area accepted is that of Min to Max,
        // and the edges themselves are excluded.
        return Mathf.Abs(dist.x) < m_extent.x * 0.5f && Mathf.Abs(dist.y) < m_extent.y * 0.5f;
    }

    public bool Overlaps(Bounds2D other)
    {
        Vector2 min = Min;
        Vector2 max = Max;
        Vector2 otherMin = other.Min;
        Vector2 otherMax = other.Max;

        if (max.x < otherMin.x || min.x > otherMax.x ||
            max.y < otherMin.y || min.y > otherMax.y )
        {
            return false;
        }

        return true;
    }


    private Vector2 m_center;
    private Vector2 m_extent;

}
