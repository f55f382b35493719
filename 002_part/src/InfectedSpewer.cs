/*
 * A ranged zombie that fires arcing projectiles at humans. Start builds a SpewerAttackArea trigger
 * sphere parented to it and installs AttackUpdate as its attack routine. Each Update ticks the
 * area, which picks the nearest eligible human in sight when no target is set and starts an attack
 * on it. AttackUpdate turns toward the target and fires only once it is facing within the dot
 * threshold and the shot cooldown has run out. Die destroys the area's object.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfectedSpewer : InfectedZombie 
{
	SpewerAttackArea m_attackArea;
	public float m_attackRadius = 12.0f;
	public GameObject m_weapon; // prefab
	private float m_cooldownRemaining;
	public float m_shotCooldown = 2.0f;
	
	public override void OnDestroy() 
	{
		base.OnDestroy();
		m_weapon = null;
		m_attackArea = null;
	}

	public override void Start()
	{
		base.Start();
		
		GameObject attackAreaObj = new GameObject("SpewerAttackArea");
		m_attackArea = attackAreaObj.AddComponent(typeof(SpewerAttackArea)) as SpewerAttackArea;
		m_attackArea.AttachToSpewer(this);

		AttackUpdateFunc = AttackUpdate;
	}

	public override void Update()
	{
		base.Update();
		m_attackArea.Update();
		if (m_cooldownRemaining > 0)
			m_cooldownRemaining -= Time.deltaTime;
	}

	public override void Die(UnitBase instigator)
	{
		base.Die(instigator);
		if (m_attackArea != null)
		{
			Object.Destroy(m_attackArea.gameObject);
			m_attackArea = null;
		}
	}

	public void AttackUpdate()
	{
		Vector3 pos = transform.position;
		Quaternion currRot = transform.rotation;

		// Get to target human
		if (m_attackingHuman == null)
			return;
		Vector3 dirVec = m_attackingHuman.transform.position - pos;
		Vector3 humanDir = dirVec.normalized;
		Quaternion lookAtHumanRot = Quaternion.LookRotation(humanDir);
		
		// Rotate towards target
		currRot = Quaternion.RotateTowards(currRot, lookAtHumanRot, 360 * Time.deltaTime);
		// Sometimes(?) rotation is wrong, for some reason, leading to NaN qnatn
		if (currRot.x != currRot.x)
		{
			m_attackingHuman = null;
			Debug.LogError("Spewer got NaN rot request WTF");
			return;
		}
		transform.rotation = currRot;

		// A dot of unit vectors below 0.9 means more than about 26 degrees off, so the spewer
		// keeps turning without firing.
		if (Vector3.Dot(humanDir, transform.forward) < 0.9f)
			return;


		
		if (m_cooldownRemaining > 0)
				return;
		// The cooldown is reset before the projectile spawns, so with a 2 s cooldown shots are at
		// least 2 s apart.
		m_cooldownRemaining = m_shotCooldown;
		PlayAnim("attack_i");
		
		GameObject firedProjectile = Object.Instantiate(m_weapon, pos, currRot) as GameObject;
		firedProjectile.GetComponent<WeaponSpew>().m_instigator = this;
		firedProjectile.GetComponent<WeaponSpew>().Target = m_attackingHuman;
		// Shot damage equals the damage one shot interval would deal, for example 5 dps × 2 s ×
		// multiplier. The unit's own rate was scaled at Start, so only the manager's is scaled here.
		firedProjectile.GetComponent<WeaponSpew>().m_damage = DamagePerSecond
			* m_shotCooldown * (MonoSingleton<LANBEVOZombieManager>.Exists() ? InfectedEndlessStats.ScaleDps : 1f);
		
		// Relative
		firedProjectile.GetComponent<MoveArcToTarget>().toTarget = pos + dirVec;
	}
}

/// <summary>
/// Keeps the humans currently inside the spewer's attack radius, filled and emptied by trigger
/// events, and chooses a target from them.
/// </summary>
public class SpewerAttackArea : MonoBehaviour
{
	public const int LAYER_IDX = 20;
	public InfectedSpewer m_parent;
	public List<HumanBase> m_duders;
	
	public void AttachToSpewer(InfectedSpewer parent)
	{
		m_duders = new List<HumanBase>();
		
		gameObject.layer = LAYER_IDX;
		transform.parent = parent.transform;
		transform.localPosition = Vector3.zero;
		m_parent = parent;
		
		// Magic to trigger events while *we're* stationary
		Rigidbody rb = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
		// Kinematic, so physics never moves the body; it simply follows the parent transform.
		rb.isKinematic = true;
		// Give rb a sphere collider
		SphereCollider sphereCol = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
		// The radius is copied once at attach time, so later changes to m_attackRadius do not
		// resize the sphere.
		sphereCol.radius = m_parent.m_attackRadius;
		sphereCol.isTrigger = true;
	}

	public void OnTriggerEnter( Collider other )
	{
		HumanBase target = other.gameObject.GetComponent<HumanBase>();
		if (target == null)
		{
			// We should stop pre-emptively targetting non-humans
			// Like machine gun turrets
			return;
		}

		// The stealth flag is checked only on entry; a human that becomes stealthy afterwards
		// stays in the list.
		if (target.m_bStealthy)
			return;
	
		m_duders.Add(target);
	}
	
	public void OnTriggerExit( Collider other )
	{
		HumanBase target = other.gameObject.GetComponent<HumanBase>();
		if (target == null)
		{
			return;
		}

		// Removing a human that was never added, such as a stealthy one, does nothing.
		m_duders.Remove(target);
	}
	
	public void Update()
	{
		// A new target is chosen only when the spewer has none.
		if (m_parent.m_attackingHuman != null)
			return;

		m_duders.RemoveNulls();
		HumanBase closest = null;
		float closestDist = 0;
		foreach (HumanBase human in m_duders)
		{
			if (human == null)
				continue;
			// Skips humans not yet committed to placement, any human with a NavFollower, and any
			// whose line of sight is blocked by the nav mesh.
			if (!human.m_bPlacementCommitted)
				continue;

			if (human.GetComponent<NavFollower>() != null)
				continue;
			// Is it in a line of sight?
			if (NavMesh.Instance.LosIntersect( transform.position, human.transform.position ))
				continue;
			
			float sqrDist = (human.transform.position - transform.position).sqrMagnitude;
			// Squared distances order the same way as distances, and the first eligible human
			// seeds the search.
			if (closest == null || sqrDist < closestDist)
			{
				closestDist = sqrDist;
				closest = human;
			}
		}
		
		if (closest != null)
		{
			m_parent.StartAttack(closest, null);
		}
	}
}
