/*
 * A giant zombie that deals damage in discrete attacks instead of a per-second rate. It hits any
 * zombie that obstructs it and the human it is attacking. Start zeroes the damage rate and takes
 * speed and damage from PlayerStats when that singleton exists. Update remembers an obstructing
 * zombie when the follower is stuck, then runs an attack cycle: play the attack animation,
 * schedule the hit through Invoke for sprites or apply it at once when no mesh is shown, and wait
 * for the animation to end before walking again. Catching fire plays a hurt animation that also
 * holds the cycle.
 */
using UnityEngine;

public class InfectedGiant : InfectedZombie 
{
	public float m_attackDamage;
	public float m_attackCooldown = 1;
	public AudioClip m_attackSfx;
	
	private InfectedZombie m_attackingZombie;
	// _s_walkAnimThrSpd: Throaway threshold for what is considered "standing still"
	public const float _s_walkAnimThrSpd = 0.01f;
	private bool m_bWaitForAnimFinish;
	
	private float m_attackCountdown = 0;

	public static float ICON_SCALE = 3.0f;
	
	public override void GameConfig_SetDamage(float amount)
	{
		m_attackDamage = amount;
	}
	
	public override void OnDestroy() 
	{
		base.OnDestroy();
		m_attackingZombie = null;
		m_attackSfx = null;
	}
	
	public override void Start () 
	{
		base.Start(); 
		
		m_DamagePerSecond = 0;
		// When PlayerStats exists, this scaled value is replaced by the GIANT_DMG stat.
		m_attackDamage *= InfectedEndlessStats.ScaleDps;
		
		if (PlayerStats.Exists())
		{
			m_follower.m_speed = PlayerStats.Instance.GetStatValue(AffectedStat.Stat.GIANT_SPEED);
			m_attackDamage = PlayerStats.Instance.GetStatValue(AffectedStat.Stat.GIANT_DMG);
		}
	}
	
	public override void OnTriggerExit( Collider other )
	{
		HumanBase humanBase = other.GetComponent<HumanBase>();
		if (humanBase != null && humanBase == m_attackingHuman)
		{
			// While an attack animation is still playing, only the target is dropped; Update
			// resumes walking once the animation ends.
			if (m_bWaitForAnimFinish == false)
				ContinueWalking();
			else
				m_attackingHuman = null;
		}
	}
	
	public override void Update () 
	{
		base.Update();
		if (m_unitSpriteAnim && !m_unitSpriteAnim.IsAnimating())
			PlayAnim("walk");
		bool stopped = m_follower != null ? m_follower.Stuck : false;
		if( stopped )
		{
			GameObject obstructor = m_follower.Obstruction;
			if( obstructor != null )
			{
				InfectedZombie obstructorZombie = obstructor.GetComponent<InfectedZombie>();
				if( obstructorZombie != null )
					m_attackingZombie = obstructorZombie;
			}
		}
		bool attacking = stopped && m_attackingZombie != null;
		if (m_bWaitForAnimFinish)
		{
			if (IsAnimPlaying("hurt_i"))
			{
				// While the hurt animation plays, the rest of Update is skipped, including the
				// cooldown countdown.
				return;
			}
			if (IsAnimPlaying("attack_i") == false)
			{
				if (m_attackingHuman == null)
					ContinueWalking();
				
				m_bWaitForAnimFinish = false;
			}
		}
		if (m_attackCountdown > 0)
			m_attackCountdown -= Time.deltaTime;
		
		if (m_follower != null)
		{
			// Attacks start when the follower is paused, blocked by a zombie, or has a human
			// target, but never while heading to a bomb.
			if ((m_follower.m_bPause || attacking || m_attackingHuman != null) && m_rageState != eRageState.BOMB_RAGING)
			{
				if (m_attackCountdown <= 0)
				{
					if (m_attackSfx != null)
						gameObject.audio.PlayOneShot(m_attackSfx);
					Debug.Log ("Playing attack");
					PlayAnim("attack_i");
					m_bWaitForAnimFinish = true;
					m_attackCountdown = GetAnimLength("attack_i");
					if (IsSprite)
					{
						m_unitSpriteAnim.SetAnimCompleteDelegate(SpriteAnimAttackCB);
						// The hit lands 22/38 of the way through the animation, so a 1.9 s
						// animation hits after 1.1 s.
						Invoke("InvokedAttack", (m_attackCountdown * 22.0f/38.0f));
					}
					else if (IsMeshOn == false)
					{
						AttackCallback(null);
					}

					// The cooldown is the longer of the configured value and the animation length;
					// a cooldown of 1 with a 1.5 s animation waits 1.5 s.
					m_attackCountdown = Mathf.Max(m_attackCooldown, m_attackCountdown);					
				}
				if (m_attackingHuman != null)
				{
					transform.rotation = Quaternion.RotateTowards(transform.rotation, 
						Quaternion.LookRotation(m_attackingHuman.transform.position - transform.position), 360 * Time.deltaTime);
				}
			}
			else if (m_bWaitForAnimFinish == false)
			{
				// Compares squared magnitudes to avoid a square root; any velocity above 0.01
				// counts as walking.
				float kEpsilonSqr = _s_walkAnimThrSpd*_s_walkAnimThrSpd;
				if (m_follower.LastVel.sqrMagnitude > kEpsilonSqr)
				{
					CrossFadeAnim("walk");
				}
				else
				{
					CrossFadeAnim("idle");
				}
			}
		}
	}
	
	public void SpriteAnimAttackCB( SpriteBase sprite )
	{
		m_unitSpriteAnim.SetAnimCompleteDelegate(null);
		PlayAnim("idle");
	}
	
	private void InvokedAttack()
	{
		AttackCallback(null);
	}
	
	public override void AttackCallback( GameObject fxPrefab )
	{
		if (m_attackingZombie != null)
		{
			m_attackingZombie.TakeDamage(m_attackDamage, this);
		}
		if (m_attackingHuman != null)
		{
			// Damage to humans is scaled by the level's rage damage factor, but damage to zombies
			// is not.
			m_attackingHuman.TakeDamage(m_attackDamage*LevelSetup.Instance.RageDamage, this);
		}
	}
	
	public override void Die( UnitBase instigator ) 
	{
		ProgressionManager.Instance.AddStatThisArea(PlayerStats.TotalStat.GIANTS_KILLED, 1);
		base.Die(instigator);
	}
	
	public override void SetOnFire( Flaming flames )
	{
		// The hurt animation starts only on first ignition, not when the giant is already burning.
		if (IsOnFire == null)
		{
			CrossFadeAnim("hurt_i");
			m_bWaitForAnimFinish = true;
		}
		base.SetOnFire(flames);
	}
}
