/*
 * The player-controlled human. Its health lives in the PlayerStats singleton. Death goes either to
 * a tutorial reset or to the level's player-killed handling, and Respawn places the player again
 * at a given transform. Each frame it publishes the head of its pickup collector's snake in a
 * static property, and it keeps a looping run sound going while the run animation plays and sound
 * effects are on. Awake subscribes to the sound-setting event and OnDestroy unsubscribes, so the
 * two must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;

public class HumanVIPPlayer : HumanVIP
{
	public AudioClip m_runloopSfx;
	
	public static GameObject SnakeFollower { get; private set; }
	
	private PickupCollector m_collector;
	/// <summary>
	/// Lazily caches the component and stays null if the object has none. Update reads the backing
	/// field directly, so SnakeFollower is only set after something has read this property.
	/// </summary>
	public PickupCollector Collector
	{
		get
		{
			if (m_collector == null)
				m_collector = GetComponent<PickupCollector>();
			return m_collector;
		}
	}
	
	/// <summary>
	/// Reads always come from PlayerStats, so the base value is only a mirror. The setter writes
	/// the base value first and skips PlayerStats when that singleton does not exist.
	/// </summary>
	public override float Health
	{
		get{ return PlayerStats.Instance.GetStatValue(AffectedStat.Stat.HEALTH); }
		set 
		{
			base.Health = value;
			if (PlayerStats.Exists())
				PlayerStats.Instance.SetBaseStat(AffectedStat.Stat.HEALTH, value);	
		}
	}
	
	public override void Awake()
	{
		base.Awake();
		PlayerStats.Instance.SetBaseStat( AffectedStat.Stat.HEALTH_REGEN, m_defaultRegenPerSecond );
		PlayerStats.Instance.InitPlayerStats();
		OptionsHandler.sSfxSettingChanged += OnSFXChanged;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		OptionsHandler.sSfxSettingChanged -= OnSFXChanged;
	}
	
	private void OnSFXChanged()
	{
		if (!OptionsHandler.IsSFXOn && audio != null && audio.isPlaying)
			audio.Stop();
	}
	
	public override void Die( UnitBase instigator  )
	{
		if (ProgressionManager.Instance.IsTutorialLevel)
		{
			StartCoroutine(TutorialZombies.Reset(GetAnimLength("die") + 1f));
		}
		else
		{
			// Raises the sprite to a local height of 1 before the death animation plays; the
			// tutorial branch leaves it where it is.
			Vector3 newLocalPos = m_unitSpriteAnim.transform.localPosition;
			newLocalPos.y = 1;
			m_unitSpriteAnim.transform.localPosition = newLocalPos;
			LevelSetup.Instance.PlayerKilled(GetAnimLength("die"));
		}
		base.Die(instigator);
		JALVANEXAnalytics.LogEventWithLocation("PlayerDie", name, transform.position, 5.0f );
	}
	
	public void Respawn( Transform location )
	{
		Heal(-1);
		transform.position = NavMesh.Instance.ClosestOnMesh( location.position );
		transform.rotation = location.rotation;
		PlayAnim("run");
		enabled = true;
		m_follower.enabled = true;
	}
	
	public override void Update()
	{
		base.Update();
		if (m_collector != null && m_collector.Snake != null && m_collector.Snake.Count > 0)
		{	
			SnakeFollower = m_collector.Snake[0];
		}
		if (OptionsHandler.IsSFXOn && m_unitSpriteAnim.IsPlayingAnim(RunAnim))
		{
			if (audio.clip == null || !audio.isPlaying)
			{
				audio.clip = m_runloopSfx;
				audio.loop = true;
				audio.Play();
			}
			if (JALVANEXTime.IsPaused() || !LevelSetup.Instance.IsLevelLive || LevelSetup.Instance.AreaEnded)
			{
				audio.Pause();
			}
		}
	}

	public override float StartFlip(Trampoline t)
	{
		PickupCollector collector = GetComponent<PickupCollector>();
		if (collector != null)
		{
			List<NavFollower> followerSnake = collector.FollowerSnake;
			// Destroyed followers are removed first, because the loop assumes each remaining entry
			// has a HumanVIP component.
			followerSnake.RemoveNulls();
			for (int i = 0; i < followerSnake.Count; i++)
			{
				NavFollower humanFollower = followerSnake[i];
				HumanVIP humanHB = humanFollower.GetComponent<HumanVIP>();
				humanHB.TargetTrampoline(t);
			}
			// The snake is cleared only after every follower has been aimed at the trampoline,
			// since clearing first would leave nothing to iterate.
			collector.ClearSnake();
			t.JumpGuysInside();
		}
		return base.StartFlip (t);
	}
}
