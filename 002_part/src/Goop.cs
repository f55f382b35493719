/*
 * Lays a slowing patch at the dropper. Create hides the child renderer, OnApply shows it, and
 * LateUpdate widens the patch toward m_goopScaleMax. Triggers scale NavFollower speed while a
 * follower is inside, and the base duration countdown ends the patch.
 */
using UnityEngine;
using System.Collections.Generic;

public class Goop : PowerupBase
{
	float m_timer;

	public float m_goopScaleMax = 25;
	public float m_speedMult = 0.5f;
	public float m_expansionTime = 1.0f;

	/// <summary>
	/// Tracks which followers are slowed, so OnExpire can restore speed to those still inside.
	/// </summary>
	HashSet<NavFollower> m_slowedObjects = new HashSet<NavFollower>();
	
	UnitBase m_dropper;
	Transform m_myTrans;

	protected override void OnApply ()
	{
		m_timer = 0;

		m_myTrans = transform;
		m_myTrans.position = m_dropper.transform.position;

		this.transform.GetChild(0).renderer.enabled = true;
	}
	
	protected override void OnExpire ()
	{
		foreach(NavFollower curSlowed in m_slowedObjects)
		{
			curSlowed.m_logicSpeedScale = 1f;
		}
	}
	
	public override void Create(GameObject dropper)
	{
		base.Create (dropper);
		m_dropper = dropper.GetComponent<UnitBase>();
		this.transform.GetChild(0).renderer.enabled = false;
		Apply();
	}
	
	void LateUpdate()
	{
		if(!Applied)
			return;

		if(m_timer < m_expansionTime)
		{
			m_timer += Time.deltaTime;
			// Lerps from the current scale with a growing factor, so the patch lands on the target
			// size once m_timer reaches m_expansionTime.
			m_myTrans.localScale = Vector3.Lerp( m_myTrans.localScale, new Vector3(m_goopScaleMax, 1, m_goopScaleMax), m_timer / m_expansionTime);
		}

		
	}
	
	void OnTriggerEnter(Collider c)
	{
		NavFollower followComp = c.GetComponent<NavFollower>();
		if(followComp != null)
		{
			m_slowedObjects.Add(followComp);
			followComp.m_logicSpeedScale = m_speedMult;
		}
	}
	
	void OnTriggerExit(Collider c)
	{
		NavFollower followComp = c.GetComponent<NavFollower>();
		if(followComp != null)
		{
			m_slowedObjects.Remove(followComp);
			followComp.m_logicSpeedScale = 1;
		}
	}
}
