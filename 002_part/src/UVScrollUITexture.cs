/*
 * Scrolls a UITexture's uvRect each frame by its rate times deltaTime, wrapping each offset back
 * toward the 0 to 1 range.
 */
using UnityEngine;

public class UVScrollUITexture : MonoBehaviour
{
    public float m_xScrollRate;
    public float m_yScrollRate;
    public UITexture m_tex;

    void Start()
    {
    }

    void Update()
    {
        if (m_tex != null)
            DoScroll();
    }

    void DoScroll()
    {
        Rect uvRect = m_tex.uvRect;
        uvRect.x += m_xScrollRate * Time.deltaTime;
        uvRect.y += m_yScrollRate * Time.deltaTime;

        // The wrap is a single step. For example, x at 1.02 becomes 0.02, but an overshoot larger
        // than 1 in one frame is only partly corrected.
        if (uvRect.x > 1.0f)
            uvRect.x--;
        else if (uvRect.x < 0.0f)
            uvRect.x++;

        if (uvRect.y > 1.0f)
            uvRect.y--;
        else if (uvRect.y < 0.0f)
            uvRect.y++;

        m_tex.uvRect = uvRect;
    }
}
