/*
 * Drops a bomb at the dropper that shows a render prefab, waits m_delayTilBlast seconds, then
 * swaps in a randomly rotated explosion effect and shakes the camera. It then grows a damage
 * sphere over m_explosionTime and expires. Create runs base.Create for charges, then Apply, whose
 * OnApply places the bomb and sets the nav detector radius. LateUpdate drives both phases from
 * m_timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Bomb : PowerupBase
{
	public GameObject m_renderPrefab;
	public GameObject m_explosionEffectPrefab;
	public float m_explosionRadius = 40;
	public float m_damageDealt = 10;
	public float m_explosionTime = 0.5f;
	
	public float m_delayTilBlast = 2.0f;
	public float[] m_attractRadius = new float[1] {60};

	float m_timer;

	public NavTargetDetectorDetector m_ntdd;

	Dictionary<Collider,Collider> m_hitObjects = new Dictionary<Collider, Collider>();

	UnitBase m_dropper;
	GameObject m_visual;
	
	public override bool CanKill()
	{
		return true;
	}
	
	protected override void OnApply ()
	{
		transform.position = m_dropper.transform.position;
		m_timer = 0;
		// A negative time left keeps PowerupBase.Update from counting down, so only the end of the
		// blast phase expires the bomb.
		m_timeLeft = -1;
		
		m_visual = Instantiate(m_renderPrefab, m_dropper.transform.position, m_dropper.transform.rotation) as GameObject;

		// The level is clamped to the last entry: with three radii, level 5 reads index 2.
		m_ntdd.m_overrideRadius = (m_upgradeItem != null ? m_attractRadius[Mathf.Min(m_attractRadius.Length-1, m_upgradeItem.PurchasedLevel())] : m_attractRadius[0]);
	}
	
	protected override void OnExpire ()
	{
	}
	
	public override void Create(GameObject dropper)
	{
		base.Create (dropper);
		m_dropper = dropper.GetComponent<UnitBase>();
		
		Apply();

		// Lengthens the fuse by the purchased fraction of levels: a delay of 2 at level 1 of 4
		// gives 2.5. LateUpdate reads the delay every frame, so this still takes effect after
		// Apply.
		m_delayTilBlast += m_delayTilBlast * m_upgradeItem.PurchasedLevel() / m_upgradeItem.m_upgradeLevels.Length;
	}
	
	void LateUpdate()
	{
		if(!Applied)
			return;

		if (m_timer < m_delayTilBlast)
		{
			m_timer += Time.deltaTime;
			
			if(m_timer >= m_delayTilBlast)
			{
				Vector3 pos = m_visual.transform.position;

				Destroy(m_visual);
				m_visual = Instantiate(m_explosionEffectPrefab, pos, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0)) as GameObject;

				// shake the cam per blast
				Camera.main.GetComponent<SkyCam> ().OnShakeCam ();
			}
		}
		else if (m_timer < m_delayTilBlast + m_explosionTime)
		{
			// The blast radius below grows linearly with time: 0.25 s into a 0.5 s blast gives 40
			// × 0.5 = 20.
			m_timer += Time.deltaTime;

			// do deathblast until expired
			float radius = m_explosionRadius * Mathf.Clamp01((m_timer - m_delayTilBlast) / m_explosionTime);

			Vector3 pos = this.transform.position;
			// Only the infected layer is tested.
			Collider[] collides = Physics.OverlapSphere(pos, radius, InfectedBase.INFECTED_LAYER);
			foreach(Collider curCollider in collides)
			{
				// The overlap test repeats every frame, and the hit map lets each collider take
				// damage only once.
				if(curCollider != this.collider && !m_hitObjects.ContainsKey(curCollider))
				{
					m_hitObjects[curCollider] = curCollider;
					UnitBase hitObject = curCollider.GetComponent<UnitBase>();
					if(hitObject != null)
					{
						hitObject.TakeDamage(m_damageDealt, m_dropper);
					}
				}
			}

			if(m_timer >= m_delayTilBlast + m_explosionTime)
				Expire();
		}


		
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		
		float radius = m_explosionRadius * Mathf.Clamp01((m_timer - m_delayTilBlast) / m_explosionTime);
		
		Gizmos.DrawWireSphere(this.transform.position, radius);
	}
}
