/*
 * A trigger sphere, sized to the general's recruit range and parented to it, that recruits
 * NavFollowers entering it. A follower is added only if it is recruitable, has no recruiter and
 * the general is below its cap. Leaving the sphere removes no one.
 */
using UnityEngine;

public class RecruitArea : MonoBehaviour
{
	public const int LAYER_IDX = 18;
	InfectedGeneral m_parent;

	public void AttachToGeneral(InfectedGeneral parent)
	{
		gameObject.layer = LAYER_IDX;
		transform.parent = parent.transform;
		m_parent = parent;
		
		// Magic to trigger events while *we're* stationary
		Rigidbody rb = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
		rb.isKinematic = true;
		// Give rb a sphere collider
		SphereCollider sphereCol = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
		sphereCol.radius = m_parent.m_recruitRange;
		sphereCol.isTrigger = true;
	}

	void OnTriggerEnter( Collider other )
	{
		NavFollower navFollower = other.GetComponent<NavFollower>();
		if (navFollower == null)
			return;
		if (navFollower.m_bGeneralRecruitable == false)
			return;
		if (navFollower.m_recruiter != null)
			return;
		// With a cap of 5, a sixth entrant is ignored and is only considered again if it leaves
		// and re-enters.
		if (m_parent.m_recruits.Count >= m_parent.m_maxRecruits)
			return;
		m_parent.AddRecruit(navFollower);
	}

	void OnTriggerExit( Collider other )
	{
	}
}
