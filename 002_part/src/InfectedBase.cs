/*
 * Shared behaviour for zombie-type units. InfectedEndlessStats scales health, speed and damage by
 * the level's zombie multiplier, with speed capped at 3.5. On Start a unit tags itself, plays a
 * count-capped spawn sound, grabs its NavFollower, scales its health and speed, and fades the
 * opaque materials of mesh units. Update moves between three rage states depending on whether the
 * follower targets a bomb or the level is raging. Enabling and disabling keep the level's infected
 * count, and ClaimAttackSpot keeps at most one attack spot held at a time.
 */
using UnityEngine;

public class InfectedEndlessStats
{
	public static float ScaleHealth { get { return LevelSetup.Instance.m_zombieMultiplier; } }
	/// <summary>
	/// With a multiplier of 5, health and damage scale by 5 but speed only by 3.5.
	/// </summary>
	public static float ScaleSpeed  { get { return Mathf.Min(LevelSetup.Instance.m_zombieMultiplier, 3.5f); } }
	public static float ScaleDps    { get { return LevelSetup.Instance.m_zombieMultiplier; } }
}

public abstract class InfectedBase : UnitBase 
{
	// Layer for two-way collisions
	public const int INFECTED_LAYER = 1 << 10;
	/// <summary>
	/// Like the layer above, this is a bitmask with bit 15 set, for use in layer masks and not as a
	/// layer index.
	/// </summary>
	public const int GIANT_LAYER = 1 << 15;
	public const string INFECTED_TAG = "Infected";
	
	public int m_CashValue;
	public bool m_bZooZombie = false; // "zoo" means captive rather than "pursuing humans"
	protected enum eRageState
	{
		NOT_RAGING,
		BOMB_RAGING,
		END_OF_LEVEL_RAGING
	}
	/// <summary>
	/// Update compares against this value so SetVisualStyle runs once per state change, not every
	/// frame.
	/// </summary>
	protected eRageState m_rageState = eRageState.NOT_RAGING;
	
	// Used to make icon throb subtly
	private float m_iconThrob;
	/// <summary>
	/// At rate 10 the phase advances 10 radians per second, so the icon scale swings between 0.87
	/// and 1.13 about every 0.63 s.
	/// </summary>
	private const float m_iconThrobRate = 10;
	private const float m_iconThrobAmount = 0.13f;
	
	public HumanBase m_recommendedDefense = null;
	
	public int m_survivalRandomValue = 1;
	public bool m_spawnZombiesOnKills = true;

	[HideInInspector]
	public NavFollower m_follower;
	private NavTargetAttackSpot m_attackSpot;
	
	public Texture2D m_iconTexture;
	public Texture2D m_threatIconTexture;
	
	public AudioClip m_spawnSfx;
	
	public override void OnDestroy() 
	{
		base.OnDestroy();
		m_recommendedDefense = null;
		m_follower = null;
		m_attackSpot = null;
		m_spawnSfx = null;
	}
	
	public override void Start() 
	{
		base.gameObject.tag = INFECTED_TAG;
		base.Start();

		if( m_spawnSfx != null )
		{
			SFXCountCap.PlayOneShot( SFXCountCap.eCapGroups.SPAWN, gameObject, m_spawnSfx );
		}

		// Grab the follower
		m_follower = base.gameObject.GetComponent<NavFollower>();
		
		// Resize zombies as appropriate
				OverrideHealth(Health * InfectedEndlessStats.ScaleHealth);
		// InfectedGiant overwrites this speed from PlayerStats after base.Start when that
		// singleton exists. With multiplier 2, a speed of 4 becomes 8.
		m_follower.m_speed *= InfectedEndlessStats.ScaleSpeed;
		
		// Wow, these duders are sneaky! Make them invisible.
		// Only live materials are updated - you can't update the alpha
		// for shared materials (by design of the engine).
		if (false == IsSprite)
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers)
			{
				Material[] materials = r.materials;
				foreach (Material m in materials)
				{
					if (m.HasProperty("_Color"))
					{
						Color color = m.color;
						// Only fully opaque colours are changed, to alpha 1/255, so materials that
						// already have partial transparency keep their own alpha.
						if (color.a >= 1)
						{
							color.a = 1.0f/255.0f;
							m.color = color;
						}
					}
				}
			}
		}
	}
	
	public abstract void GameConfig_SetDamage(float amount);
	
	public override void Update()
	{
		// A bomb target takes priority over end-of-level rage, with a speed scale of 3 against 1.
		// This runs before base.Update, so the base sees this frame's speed scale.
		if (m_follower.m_destTarget != null && 
			m_follower.m_destTarget.m_targetType == NavTarget.TargetType.BOMB)
		{
			m_follower.m_logicSpeedScale = 3.0f;
			if (m_rageState != eRageState.BOMB_RAGING)
			{
				m_rageState = eRageState.BOMB_RAGING;
				SetVisualStyle(VisualStyle.RAGE);
			}
		}
		else if (LevelSetup.Instance.IsRaging)
		{
			m_follower.m_logicSpeedScale = 1.0f;
			if (m_rageState != eRageState.END_OF_LEVEL_RAGING)
			{
				m_rageState = eRageState.END_OF_LEVEL_RAGING;
				SetVisualStyle(VisualStyle.RAGE);
			}
		}
		else if (m_rageState != eRageState.NOT_RAGING)
		{
			m_follower.m_logicSpeedScale = 1.0f;
			m_rageState = eRageState.NOT_RAGING;
			SetVisualStyle(VisualStyle.NORMAL);
		}

		base.Update();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Paired with DecrInfected in OnDisable, so the level count follows enabled units and
		// counts an object again each time it is re-enabled.
		LevelSetup.Instance.IncrInfected();
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		LevelSetup.Instance.DecrInfected();
	}

	public override void UpdateHUDIcon(Color color) 
	{
		// An icon clamped offscreen is forced fully opaque, and the throb advances only while
		// alpha is above 0.
		if (m_bClampedOffscreen)
			color.a = 1;
		
		// Call Base
		base.UpdateHUDIcon(color);
		
		if (color.a > 0)
		{
			// Pulse
			m_iconThrob += Time.deltaTime * m_iconThrobRate;
			float newScale = 1.0f + Mathf.Cos(m_iconThrob) * m_iconThrobAmount;
			m_iconSprite.transform.localScale = new Vector3(newScale, newScale, newScale);
		}
	}
	
	// Called when the Zombie/Infected dies
	public override void Die( UnitBase instigator )
	{
		// Any held attack spot is released before death so another unit can claim it.
		ClaimAttackSpot(null);

		// Only kills by the player count toward the area's kill stat and notify the pizza spawn
		// manager.
		if (instigator is HumanVIPPlayer)
		{
			ProgressionManager.Instance.AddStatThisArea(PlayerStats.TotalStat.ZOMBIES_KILLED, 1);
			if (instigator is HumanVIPPlayer)
				PizzaSpawnManager.Instance.NotifyZombieKilledByPlayer();
		}
		
		base.Die(instigator);
	}

	protected void ClaimAttackSpot(NavTargetAttackSpot spot)
	{
		// The old spot is released before the new one is claimed, so passing null simply releases.
		if (m_attackSpot != null)
			m_attackSpot.Release(gameObject);
		m_attackSpot = spot;
		if (m_attackSpot)
			m_attackSpot.Claim(gameObject);
	}
	
	protected void EnablePathing(bool bEnable)
	{
		// Disabling pathing pauses the follower and turns its blocker on. Re-enabling does the
		// reverse and also drops any claimed attack spot.
		m_follower.m_bPause = !bEnable;
		m_follower.EnableBlocker(!bEnable);
		if (bEnable) ClaimAttackSpot(null);
	}
}
