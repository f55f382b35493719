/*
 * Turns a living civilian VIP into the newest link of a chain that follows the collector. The
 * collector's m_nextTrailTarget holds the object the next joiner should follow. If it is null, it
 * is rebuilt from the last entry of collector.Snake, or from the collector's own
 * "SnakeTrailBehindTarget" child when Snake is empty. OnCollect points the VIP's NavFollower at
 * that object, then makes the VIP's own behind-target the new tail. ReselectSnake reattaches a VIP
 * behind the collector of the VIP at index 0 in LevelSetup.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Civilian Pickup.
/// </summary>
public class CivilianPickup : PickupBase {

	public HumanVIP m_vip;
	public GameObject m_fxPrefab;

	// Use this for initialization
	void Start () 
	{
		// The follower stays off until OnCollect enables it, so an uncollected civilian does not
		// navigate.
		m_vip.MyFollower.enabled = false;
		
	}

	public override void OnEnable()
	{
		return; // don't want to use base because we don't want to spin!
	}

	/// <summary>
	/// Raises the collect event.
	/// </summary>
	public override void OnCollect(PickupCollector collector)
	{
		// The base call and the Destroy at the end run even when the VIP is missing or dead; only
		// the chain joining is skipped.
		base.OnCollect(collector);
		if (m_vip != null && m_vip.m_currHealth > 0)
		{
			if (m_fxPrefab != null)
			{
				// The effect is parented to the VIP so it travels with it.
				var fx = Instantiate(m_fxPrefab, transform.position + Vector3.up, Quaternion.identity) as GameObject;
				fx.transform.parent = m_vip.transform;
			}

			NavFollower follower = m_vip.MyFollower;

			follower.Emitter = null;
			follower.PrepNav(NavMesh.Instance);

			if (collector.m_nextTrailTarget == null)
			{
				List<GameObject> currSnake = collector.Snake;
				currSnake.RemoveNulls();
				if (currSnake.Count == 0)
					collector.m_nextTrailTarget = collector.transform.FindChild("SnakeTrailBehindTarget").gameObject;
				else
					collector.m_nextTrailTarget = currSnake[currSnake.Count-1];
			}

			// Worked case: with Snake [A] and no tail set, the VIP follows A, and the VIP's
			// behind-target becomes the tail that the next civilian will follow.
			NavTargetQuery newDest = new NavTargetQuery();
			newDest.Target = collector.m_nextTrailTarget;
			collector.m_nextTrailTarget = m_vip.transform.FindChild("SnakeTrailBehindTarget").gameObject;

			collector.AddSnake(collector.m_nextTrailTarget, follower);
			
			NavFollower.DestQuery newDestQuery = newDest;
			
			follower.enabled = true;
			follower.Seek(newDestQuery);
			m_vip.transform.parent = null;

			ProgressionManager.Instance.AddStatThisArea(PlayerStats.TotalStat.CIVILIANS_COLLECTED, 1);
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams["scene"] = Application.loadedLevelName;
			JALVANEXAnalytics.LogEventWithParameters("Civ_pickup", eventParams, false, true);
		}
		Destroy(gameObject);
	}

	public static void ReselectSnake(HumanVIP vip)
	{
		HumanVIP newTarget = LevelSetup.Instance.GetVIP(0);
		if (newTarget == null || newTarget.m_currHealth == 0)
			return;

		PickupCollector newTargetCollector = newTarget.GetComponent<PickupCollector>();

		List<GameObject> currSnake = newTargetCollector.Snake;
		currSnake.RemoveNulls();
		// IndexOf gives -1 when this VIP's behind-target is not in the list, which leads to the
		// append branch below.
		int pos = currSnake.IndexOf(vip.transform.FindChild("SnakeTrailBehindTarget").gameObject);
		
		NavFollower follower = vip.MyFollower;

		// The first in line follows the collector's own behind-target, and later ones follow their
		// predecessor; the cast assumes TargetQuery is the NavTargetQuery given in OnCollect.
		if (pos == 0)
		{
			Transform followTarget = newTargetCollector.transform.FindChild("SnakeTrailBehindTarget");
			if (followTarget != null)
			{
				((NavTargetQuery)(follower.TargetQuery)).Target = followTarget.gameObject;
			}
		}
		else if (pos > 0)
		{
			((NavTargetQuery)(follower.TargetQuery)).Target = currSnake[pos-1];
		}
		else
		{
			// This repeats the append steps of OnCollect.
			if (newTargetCollector.m_nextTrailTarget == null)
			{
				if (currSnake.Count == 0)
					newTargetCollector.m_nextTrailTarget = newTargetCollector.transform.FindChild("SnakeTrailBehindTarget").gameObject;
				else
					newTargetCollector.m_nextTrailTarget = currSnake[currSnake.Count-1];
			}

			((NavTargetQuery)(follower.TargetQuery)).Target = newTargetCollector.m_nextTrailTarget;
			newTargetCollector.m_nextTrailTarget = vip.transform.FindChild("SnakeTrailBehindTarget").gameObject;
			
			newTargetCollector.AddSnake(newTargetCollector.m_nextTrailTarget, follower);
		}
	}
}
