/*
 * Aims at the nearest infected collider inside m_myRadius and within m_angle of the dropper's
 * facing, easing the range finder and sight line onto it. A shot fires only after the lock reaches
 * 1 and the shot timer has run out.
 */
using UnityEngine;

public class Pistol : Shotgun
{
	public float m_targettingRate = 4;
	float m_lockAmount;
	LineRenderer m_sightLineRenderer;
	
	protected override void LateUpdate()
	{
		Vector3 pos = this.transform.position;
		Collider[] collides = Physics.OverlapSphere(pos, m_myRadius, InfectedBase.INFECTED_LAYER);
		
		float minDistance = float.MaxValue;
		Collider targetCollider = null;
		foreach(Collider curCollider in collides)
		{
			Vector3 dirFrom = curCollider.transform.position - this.transform.position;
			dirFrom.y = 0;
			
			// Zeroes the height and compares squared length, which keeps the nearest-first order
			// without a square root.
			float dist = dirFrom.sqrMagnitude;
			if(curCollider != this.collider 
			   && dist < minDistance
			   && Vector3.Angle(dirFrom, m_dropper.transform.forward) < m_angle)
			{
				minDistance = dist;
				targetCollider = curCollider;
			}
		}
		UnitBase targetObject = null;
		if(targetCollider != null)
		{
			// A chosen collider without a UnitBase counts as no target.
			targetObject = targetCollider.GetComponent<UnitBase>();
		}
		
		Vector3 targettingPos;
		if(targetObject != null)
		{
			targettingPos = targetObject.transform.position + new Vector3(0, 1f, 0);
		}
		else
		{
			targettingPos = transform.position + transform.forward * m_myRadius + new Vector3(0, 1f, 0);
			m_lockAmount = 0;
		}
		
		// The lock rises by m_targettingRate per second, so at a rate of 4 it goes from 0 to 1 in
		// 0.25 s. Losing the target or firing sets it back to 0.
		m_lockAmount = Mathf.Clamp01(m_lockAmount + m_targettingRate * Time.deltaTime);
		
		Vector3 pistolTargetPos = Vector3.Lerp(m_rangeFinder.transform.position, targettingPos, m_lockAmount);
		m_rangeFinder.transform.position = pistolTargetPos;
		
		pos.y += 0.5f;
		m_sightLineRenderer.SetPosition(0, pos);
		m_sightLineRenderer.SetPosition(1, pistolTargetPos);
		
		// While m_timer is below m_myShotTime it advances and expires the pistol at the threshold;
		// only after that can a shot fire.
		if(m_timer < m_myShotTime)
		{
			m_timer += Time.deltaTime;
			if(m_timer >= m_myShotTime)
			{
				Expire();
			}
		}
		else if(targetObject != null && m_lockAmount >= 1.0f)
		{
			Apply();
			targetObject.TakeDamage(m_myDamageDealt, m_dropper);
			m_lockAmount = 0;
		}
	}

	public override void Create(GameObject dropper)
	{
		base.Create (dropper);

		m_sightLineRenderer = GetComponent<LineRenderer>();
		m_sightLineRenderer.SetVertexCount(2);
		m_sightLineRenderer.SetWidth(0.2f, 0.2f);
		m_sightLineRenderer.enabled = true;
		
		Vector3 pos = transform.position;
		pos.y += 0.5f;
		m_sightLineRenderer.SetPosition(0, pos);

		LevelSetup.Instance.GetPlayer ().m_overrideRun = "pistol";
	}
}
