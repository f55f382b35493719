/*
 * Destination query that prefers m_targetOverride, then Target, then the fallback query when
 * UseFallback allows it.
 */
using UnityEngine;

public class NavTargetQuery : NavFollower.DestQuery {
    public NavFollower.DestQuery m_fallback;
    Vector3 m_standSpotPosition;

    NavTargetAttackSpot m_attackSpot;
    public GameObject m_targetOverride;
    public virtual GameObject Target { get; set; }

	public NavTargetQuery(NavFollower.DestQuery fallback) {
        m_fallback = fallback;
    }

	/// <summary>
	/// Without a fallback, only Target and the override can supply a destination.
	/// </summary>
	public NavTargetQuery() {
    }

    public override bool HasDest {
        get {
            // HasDest checks only Target and the fallback, so an override alone does not report a
            // destination.
            if (this.Target != null) { return true; }
            if (UseFallback && m_fallback != null) { return m_fallback.HasDest; }
            return false;
        }
    }

    public override GameObject Dest {
        get {
            if (this.m_targetOverride != null) return m_targetOverride;
            if (this.Target != null) return Target;
            if (UseFallback && m_fallback != null) return m_fallback.Dest;
            return null;
        }
    }
}
