/*
 * Adds a two-point aim line to the inherited firearm behaviour. The line is shown while a target
 * is within the attack radius plus 2, starts half a unit above the sniper, and ends on the target
 * or straight ahead.
 */
using UnityEngine;

// A firearm with a lazer on it.
public class HumanSniper : HumanFirearm
{
    private LineRenderer m_sightLineRenderer;

    /// <summary>
    /// Requires a LineRenderer on this object. Sets two vertices, a width of 0.2, and an initial
    /// start point above the current position.
    /// </summary>
    public void OnEnable()
    {
        m_sightLineRenderer = GetComponent<LineRenderer>();
        m_sightLineRenderer.SetVertexCount(2);
        m_sightLineRenderer.SetWidth(0.2f, 0.2f);

        // First position is always constant ->
        //                       |
        Vector3 rifleEnd  = transform.position;
        rifleEnd.y += 0.5f;
        m_sightLineRenderer.SetPosition(0, rifleEnd);
    }

    public override void UpdateHumanComponent()
    {
        base.UpdateHumanComponent();
        // Until the owner's placement is committed, the line is left in whatever state it had.
        if (!Owner.m_bPlacementCommitted)
            return;

        if (m_currTarget != null && ( m_currTarget.transform.position - transform.position ).magnitude <= m_attackRadius + 2)
        {
            // Turn on renderer.
            m_sightLineRenderer.enabled = true;

            Vector3 startPos = transform.position;
            Vector3 targetPos = m_currTarget.transform.position;

            // Set first vertices, don't update.
            Vector3 sniperToZombie = startPos;
            sniperToZombie.y += 0.5f;
            // The start point is refreshed each frame so it follows the sniper if it moves.
            m_sightLineRenderer.SetPosition(0, sniperToZombie);

            // Check if direction is within an approximation of forward.
            Vector3 dir = targetPos - startPos;
            dir.Normalize();
            // A dot of 0.98 is about 11 degrees off forward. Within that, the line ends on the
            // target; otherwise it points straight ahead for the full attack radius.
            if (Vector3.Dot(transform.forward, dir) > 0.98f)
            {
                sniperToZombie = targetPos;
                sniperToZombie.y += 0.5f;
            }
            else
            {
                sniperToZombie = startPos + (transform.forward * m_attackRadius);
                sniperToZombie.y += 0.5f;
            }
            m_sightLineRenderer.SetPosition(1, sniperToZombie);
        }
        else
        {
            // Turn off renderer.
            m_sightLineRenderer.enabled = false;
        }
    }
}
