/*
 * Groups attacking humans into shared spherical trigger zones on a dedicated physics layer, so
 * that nearby attackers share one list of infected targets. FindAttackAreaFor looks for the
 * smallest existing zone within the attacker's owner radius and asks it to take the attacker. If
 * none accepts, it creates a new zone at the attacker. Each zone grows and shifts to cover newly
 * added attackers up to a maximum radius. It records infected that enter and leave, and other
 * zones that touch it. It destroys itself once its last attacker is removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackArea : MonoBehaviour
{
	public const int LAYER_IDX = 12;
	/// <summary>
	/// Bit mask for LAYER_IDX, used as the layer filter in overlap queries.
	/// </summary>
	public const int LAYER = 1 << LAYER_IDX;
	public const float MAX_RADIUS = 30.0f;
	const float CHANGE_RADIUS_CUTOFF = 5.0f;
	/// <summary>
	/// Margin applied to each attacker's attack radius so the sphere slightly exceeds it.
	/// </summary>
	const float UNIT_RADIUS_MULT = 1.02f;
	
	Rigidbody m_body;
	SphereCollider m_collider;
	List<HumanBaseAttacker> m_attackers = new List<HumanBaseAttacker>();
	List<InfectedBase> m_infected = new List<InfectedBase>();
	/// <summary>
	/// Starts out holding this zone itself (added in Awake), so callers get the zone plus its
	/// neighbours.
	/// </summary>
	List<AttackArea> m_overlappingAreas = new List<AttackArea>();
	
	void Awake ()
	{
		gameObject.layer = LAYER_IDX;
		// Unity only sends trigger messages when one of the colliders has a rigidbody, so a
		// kinematic body is added that physics will not move.
		m_body = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
		m_body.isKinematic = true;
		m_collider = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
		m_collider.isTrigger = true;
		m_overlappingAreas.Add(this);
	}
	
	void Start ()
	{
	}
	
	public static void FindAttackAreaFor(HumanBaseAttacker attacker)
	{
		Collider[] colls = Physics.OverlapSphere(attacker.transform.position, attacker.Owner.GetRadius(), LAYER);
		// Starts above any clamped radius, so the first sphere collider hit always becomes the
		// candidate.
		float minRadius = AttackArea.MAX_RADIUS + 30.0f;
		Collider minColl = null;
		int count = colls.Length;
		if (count > 0) // if there are hits
		{	
			for (int ii = 0; ii < count; ++ii)
			{
				if (colls[ii] is SphereCollider)
				{
					// Radii are clamped to MAX_RADIUS, so the smallest zone wins and ties keep the
					// earlier hit.
					float r = Mathf.Min(AttackArea.MAX_RADIUS, ((SphereCollider)colls[ii]).radius);
					if (r < minRadius)
					{
						minRadius = r;
						minColl = colls[ii];
					}
				}
			}
			
			if (minColl)
			{
				// we need to add ourselves to an attack area
				if (minColl.GetComponent<AttackArea>().AddAttacker(attacker))
				{
					return;
				}
			}
		}
		
		// else we have to create one
		// create a go
		// throw it on the attack area layer
		GameObject go = new GameObject("AttackArea");
		go.transform.position = attacker.transform.position;
		AttackArea aa = go.AddComponent(typeof(AttackArea)) as AttackArea;
		aa.AddAttacker(attacker);
	}
	
	void OnTriggerEnter(Collider other)
	{
		InfectedBase inf = other.GetComponent<InfectedBase>();
		if (inf != null)
		{
			AddInfected(inf);
		}
		else
		{
			AttackArea aa = other.GetComponent<AttackArea>();
			if (aa != null)
			{
				m_overlappingAreas.Add(aa);
			}
			else
			{
				Debug.Log("AttackArea: unknown object entered: " + other.name);
			}
		}
	}

    void OnTriggerExit(Collider other)
	{
 		InfectedBase inf = other.GetComponent<InfectedBase>();
		if (inf != null)
		{
			m_infected.Remove(inf);
		}
	}
	
	public void RemoveAttacker(HumanBaseAttacker attacker)
	{
		m_attackers.Remove(attacker);
		m_attackers.RemoveNulls(false);
		if (m_attackers.Count == 0)
		{
			Destroy(gameObject);
		}
	}
	
	public bool AddAttacker(HumanBaseAttacker attacker)
	{
		// increase radius of collider
		// move towards new position
		if (m_attackers.Count == 0)
		{
			// The first attacker sets the radius outright, e.g. an attack radius of 5 gives 5.1,
			// centred where the creator placed the zone.
			m_collider.radius = attacker.m_attackRadius * UNIT_RADIUS_MULT;
		}
		else
		{
			m_attackers.RemoveNulls(false);
			Vector3 p1 = this.transform.position;
			Vector3 p2 = attacker.transform.position;
			Vector3 diff = p2 - p1;
			float dist = diff.magnitude;
 			// calc new pos and radius such still containing both p1 and p2
			float r = UNIT_RADIUS_MULT*attacker.m_attackRadius;
			float maxRadius = Mathf.Min(MAX_RADIUS, m_collider.radius);
			
			// Grows only when the far edge of the new attacker's reach (dist + r) lies outside the
			// sphere. For example, radius 10, dist 8 and r 5.1 give 13.1, so growBy is 1.55. The
			// centre then moves 1.55 toward the attacker and the radius becomes 11.55.
			if ((dist + r) > (maxRadius))
			{
				float growBy = ((dist + r) - maxRadius)/2f;
				if ((maxRadius + growBy) > MAX_RADIUS)
				{
					// Refused when the grown sphere would exceed MAX_RADIUS; the attacker is then
					// not added, and the caller makes a new zone.
					return false;
				}
				
				float pushBy = growBy;
				// Skips the move when the attacker sits exactly on the centre, avoiding a divide
				// by zero.
				if (dist*pushBy > 0)
				{
					transform.position = p1 + diff/dist*pushBy; // move center of the circle
				}
				m_collider.radius = maxRadius + growBy; // new radius
			}
		}
		
		// add it to the list
		m_attackers.Add(attacker); // add the attacker
		attacker.AcceptedToAttackArea(this);
		
		return true;
	}
	
	void AddInfected(InfectedBase inf)
	{
		m_infected.RemoveNulls(false);
		m_infected.Add(inf);
	}
	
	public List<InfectedBase> GetInfectedList()
	{
		return m_infected;
	}
	
	public List<AttackArea> GetOverlapping()
	{
		return m_overlappingAreas;
	}
}
