/*
 * Runs a powerup through CREATED, APPLIED and EXPIRED states, with charges and duration picked by
 * upgrade level in Create. Apply spends a charge, restarts the timer and calls OnApply. Update
 * counts a positive time left down to Expire, which calls OnExpire. Expire then either destroys
 * the object once charges run out or returns it to CREATED for another Apply.
 */
using UnityEngine;

[RequireComponent(typeof(JALVANEXResetable))]
public abstract class PowerupBase : MonoBehaviour
{
	public float m_chance = 1.0f;

	public bool m_isPersistent;
	public int[] m_charges = new int[1] {1};
	public float[] m_duration = new float[1] {10};

	public GoodWhen m_goodWhen;
	public float m_additionalGoodWhenLerpMax;
	
	public Color m_powerupColor;
	public string m_powerupName;

	public JALVANEXStoreItemUpgradable m_upgradeItem;

	protected float m_initialDuration;
	protected float m_timeLeft;
	public int ChargesLeft { get; protected set; }

	public enum GoodWhen
	{
		WHENEVER,
		HEALTH_LOW,
		LOTS_OF_ZOMBIES
	}

	private enum State
	{
		CREATED = 0,
		APPLIED,
		EXPIRED
	}
	State m_state;
	
	public static PowerupBase s_currentPowerup;
	public static string s_powerupName = null;



	// only allow the user to use powerups that they have
	public bool IsAvailable
	{
		get { 
			return (m_upgradeItem == null || m_upgradeItem.IsUnlocked());
		}
	}

	public virtual bool CanKill()
	{
		return false;
	}

	public bool Applied
	{ 
		// Relies on enum order, so an expired powerup also counts as applied.
		get { return m_state >= State.APPLIED; }
	}

	public bool Expired
	{
		get { return m_state >= State.EXPIRED; }
	}

	public virtual void Update()
	{
		// Area end removes non-persistent powerups even when they are unapplied, and OnDestroy
		// then runs OnExpire.
		if(LevelSetup.Instance.AreaEnded && !m_isPersistent)
		{
			Destroy(gameObject);
			return;
		}

		if(!Applied)
			return;

		// Only work if the powerup is timed
		if(m_timeLeft > 0)
		{
			m_timeLeft -= Time.deltaTime;
			if(m_timeLeft <= 0)
			{
				Expire();
			}
		}
	}
	
	public void Apply()
	{
		if(ChargesLeft <= 0)
			return;

		// A duration of zero or less leaves the powerup untimed.
		m_timeLeft = m_initialDuration;

		ChargesLeft--;

		m_state = State.APPLIED;

		if(ChargesLeft == 0)
		{
			s_currentPowerup = null;
			s_powerupName = string.Empty;
		}
		
		OnApply();
	}
	
	public void Expire(bool force = false)
	{
		if(m_state == State.EXPIRED)
			return;

		if(force)
			ChargesLeft = 0;

		m_state = State.EXPIRED;

		OnExpire();

		// With charges left, the powerup returns to CREATED, so Applied turns false and the
		// countdown stops until the next Apply.
		if (ChargesLeft == 0)
		{
			if (ProgressionManager.Exists())
			{
				ProgressionManager.Instance.AddStatThisArea(PlayerStats.TotalStat.POWERUPS_USED, 1);
			}
			Destroy( gameObject );
		}
		else
			m_state = State.CREATED;
	}
	
	public void OnDestroy()
	{
		s_powerupName = string.Empty;

		if(m_state == State.EXPIRED)
			return;
		
		ChargesLeft = 0;
		
		m_state = State.EXPIRED;
		
		OnExpire();
	}

	protected abstract void OnApply();
	protected abstract void OnExpire();

	public virtual void Create(GameObject applyTo)
	{
		if(m_upgradeItem != null)
		{
			int lvl = m_upgradeItem.PurchasedLevel();
			
			// The level is clamped to the last entry: durations {10, 15} at level 3 give 15.
			m_timeLeft = m_duration[Mathf.Min(m_duration.Length-1, lvl)];
			ChargesLeft = m_charges[Mathf.Min(m_charges.Length-1, lvl)];
		}
		else
		{
			m_timeLeft = m_duration[0];
			ChargesLeft = m_charges[0];
		}

		m_initialDuration = m_timeLeft;
	}
}
