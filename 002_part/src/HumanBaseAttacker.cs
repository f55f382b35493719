using UnityEngine;

/// <summary>
/// A human's ranged attack. Once the owner's placement is committed it joins a shared AttackArea,
/// which tracks the infected around it; on the owner's turn it picks the nearest one in range, then
/// turns to it and attacks it every frame until it dies or leaves the range.
/// </summary>
public class HumanBaseAttacker : HumanBaseComponent
{
	public float m_attackRadius = 10f;

	/// <summary>
	/// The part that turns to the target; the object itself when not set.
	/// </summary>
	public Transform m_pivotTransform;

	protected AttackArea m_attackArea;

	protected InfectedBase m_currTarget;

	public override void Start()
	{
		base.Start();
		if (m_pivotTransform == null)
			m_pivotTransform = transform;
	}

	public override void OnDestroy()
	{
		if (m_attackArea != null)
			m_attackArea.RemoveAttacker(this);
		m_attackArea = null;
		m_currTarget = null;
		base.OnDestroy();
	}

	public void AcceptedToAttackArea(AttackArea area)
	{
		m_attackArea = area;
	}

	public override void UpdateHumanComponent()
	{
		base.UpdateHumanComponent();

		if (!Owner.m_bPlacementCommitted)
			return;

		if (m_attackArea == null)
			AttackArea.FindAttackAreaFor(this);

		float dist;
		if (m_currTarget != null && (m_currTarget.m_currHealth <= 0f
			|| !CheckIsInRange(m_currTarget, m_currTarget.transform.position - m_pivotTransform.position, out dist)))
		{
			m_currTarget = null;
		}

		// Looking for a target is the action the level schedules.
		if (m_currTarget == null && Owner.HasTurn)
			m_currTarget = FindTarget();

		if (m_currTarget != null)
			Attack(m_currTarget);
	}

	/// <summary>
	/// The nearest living infected of the attack area within range, or null.
	/// </summary>
	private InfectedBase FindTarget()
	{
		InfectedBase best = null;
		float bestDist = float.MaxValue;
		foreach (InfectedBase infected in m_attackArea.GetInfectedList())
		{
			float dist;
			if (infected != null && infected.m_currHealth > 0f
				&& CheckIsInRange(infected, infected.transform.position - m_pivotTransform.position, out dist)
				&& dist < bestDist)
			{
				best = infected;
				bestDist = dist;
			}
		}
		return best;
	}

	/// <summary>
	/// dir runs from the pivot to the target; dist is its length on the ground.
	/// </summary>
	public bool CheckIsInRange(InfectedBase target, Vector3 dir, out float dist)
	{
		dir.y = 0f;
		dist = dir.magnitude;
		return dist <= m_attackRadius;
	}

	/// <summary>
	/// Called every frame while there is a target; turns the pivot toward it at the owner's turn
	/// speed (degrees a second).
	/// </summary>
	protected virtual void Attack(InfectedBase target)
	{
		Vector3 toTarget = target.transform.position - m_pivotTransform.position;
		toTarget.y = 0f;
		if (toTarget.sqrMagnitude > 0f)
			m_pivotTransform.forward = Vector3.RotateTowards(m_pivotTransform.forward, toTarget, Owner.m_TurnSpeed * Mathf.Deg2Rad * Time.deltaTime, 0f);
	}

	/// <summary>
	/// The attack animation's hit event, passed on by the owner.
	/// </summary>
	public virtual void OnAttackCallback(GameObject fxPrefab)
	{
	}
}
