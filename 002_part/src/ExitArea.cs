/*
 * Runs a level exit and its entrance tunnel. EnableExit opens the gate through ExitGateTrigger and
 * turns on this trigger outside tutorials. It also creates an overhead HUD icon that grows at the
 * VIP, slides toward the exit's HUD position and then pulses. VIPs that touch the trigger are kept
 * in m_exitingVIPs; once the human player enters alive, listed VIPs are handed over and walked out
 * along the exit's forward axis each frame. Three seconds after the area ends, the level
 * transition is requested. AddEnteringVIP does the reverse: it places a VIP off-map and walks it
 * in until it reaches the nav mesh.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(JALVANEXResetable))]
public class ExitArea : IconedObjBase, JALVANEXNotifyReset
{
	/* /  Constants \ */
	private const float kIndicatorRevealTime	= 0.3f;
	private	const float kIndicatorRevealWait	= 0.2f;
	private const float	kIndicatorMoveTimer		= 0.5f;

	public const float kPulseRate		= 8.0f;
	public const float kPulseAmount		= 1.75f;
	
	/* / Editable fields \ */
	public GameObject		m_enabledMesh;
	public GameObject		m_gateMesh;
	public ExitGateTrigger	m_gateTrigger;
	public float			m_enterOffmapDistance = 100f;
	public float			m_exitTurnSlerpRate = 5.0f;

	/* / Reset-Level Changing items / State variables \ */
	List<HumanVIP>			m_exitingVIPs		= new List<HumanVIP>();
	List<HumanVIP>			m_enteringVIPs		= new List<HumanVIP>();
	int						m_rendererWait;
	float					m_indicatorTimer;
	bool					m_bPlayerEscaped;
	Vector3					m_startingIconScale;
	float					m_pulseTimer;

	public static int ms_EnteringRot = -1;

	/* << LifeCycle */

	private void Start()
	{
		MonoSingleton<LevelSetup>.Instance.AddExit( this );
		OnReset();
	}

	public void OnReset()
	{
		// Collider off and icon destroyed leave the exit inert until EnableExit runs again.
		collider.enabled = false;

		if( m_iconSprite != null )
		{
			m_iconSprite = null;
			Destroy( m_iconHolder );
			GenerateHUDItems();
		}

		m_bPlayerEscaped = false;
		m_exitingVIPs.Clear();
		// Clearing totalTime rearms the three-second transition countdown in Update.
		totalTime = 0f;
	}

	public void EnableExit()
	{
		m_gateTrigger.EnableExitCollider();
		m_gateTrigger.Open();

		// In tutorial levels the gate still opens, but this component's own trigger stays off.
		if( !MonoSingleton<LevelSetup>.Instance.m_isTutorial  )
		{
			collider.enabled = true;
		}

		// The icon is built once per enable; m_startingIconScale is the base size for both the
		// reveal and the pulse.
		if( m_iconSprite == null )
		{
			m_iconSprite = HUDManager.Hud.GiveMeAnOverheadIcon( (int)IndicatorIconFrameIndex.EXIT, UnitBase.UnitType.Human );
			m_iconSprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER );
			m_iconSprite.SetColor( Color.white );
			GenerateHUDItems();

			m_iconHolder.m_sprite = m_iconSprite;
			m_startingIconScale = m_iconSprite.transform.localScale;
		}
		// Restarts the reveal sequence driven by UpdateHUDPosition.
		m_indicatorTimer = 0.0f;
	}
    
	public override void UpdateHUDIcon( Color color )
	{
		m_iconSprite.transform.localPosition = m_HUDPos; 
	}

	public override void UpdateHUDPosition()
	{
		if( m_iconSprite == null )
		{
			return;
		}

		base.UpdateHUDPosition();

		float angle;
		if( m_bClampedOffscreen )
		{
			angle = Mathf.Rad2Deg * Mathf.Atan2(m_HUDPos.y, m_HUDPos.x);
		}
		else
		{
			// Snaps the on-screen angle to the nearest multiple of 90. For example, Camrot 30 and
			// yaw 0 give 120 / 90 = 1.33, which rounds to 1, giving 90. The % 360 keeps the result
			// within one turn before the wrap below.
			angle = ((Mathf.RoundToInt( (SkyCam.Instance.Camrot-transform.rotation.eulerAngles.y+90.0f)/90.0f) * 90) % 360);
		}

		for (; angle < -180; angle += 360) { }
		for (; angle > 180; angle -= 360) { }

		// Timeline on m_indicatorTimer: from 0 to 0.3 s the icon grows at the VIP's HUD position.
		// From 0.3 to 0.5 s it holds there at full size. From 0.5 s it eases toward m_HUDPos,
		// until the timer passes 0.8 s (reveal plus move time). After that it only pulses.
		if (m_indicatorTimer <= kIndicatorRevealTime + kIndicatorMoveTimer )
		{
			if (m_indicatorTimer < kIndicatorRevealTime)
			{
				float pct = m_indicatorTimer / kIndicatorRevealTime;
				// Squaring gives an ease-in; for example, t = 0.15 gives pct 0.5, then 0.25, so
				// the icon is at a quarter of its size.
				pct = Mathf.Clamp01( pct * pct );
				m_iconSprite.transform.localPosition = HUDManager.WorldToHUDPosition( MonoSingleton<LevelSetup>.Instance.GetVIP().transform.position );
				m_iconSprite.transform.localScale = m_startingIconScale * Mathf.Lerp(0.0f, 1.0f, pct );
			}
			else if( m_indicatorTimer - kIndicatorRevealTime <= kIndicatorRevealWait )
			{
				m_iconSprite.transform.localPosition = HUDManager.WorldToHUDPosition( MonoSingleton<LevelSetup>.Instance.GetVIP().transform.position );
				m_iconSprite.transform.localScale = m_startingIconScale;
			}
			else
			{
				float pct = (m_indicatorTimer - kIndicatorRevealTime - kIndicatorRevealWait) / kIndicatorMoveTimer;
				pct = Mathf.Clamp01( pct * pct );

				m_iconSprite.transform.localScale = m_startingIconScale;
				m_iconSprite.transform.localPosition = Vector3.Lerp( 
					HUDManager.WorldToHUDPosition( MonoSingleton<LevelSetup>.Instance.GetVIP().transform.position ), m_HUDPos, pct ); 
			}

			m_indicatorTimer += Time.deltaTime;
		}
		else
		{
			// The pulse factor runs from 1 to kPulseAmount (1.75) as (1 + sin) / 2 goes from 0 to
			// 1, at eight radians per second while unpaused.
			m_pulseTimer += JALVANEXTime.IsPaused() ? 0f : Time.deltaTime * kPulseRate;

			// Past 90 degrees the icon is mirrored vertically so it does not read upside down.
			if (Mathf.Abs(angle) > 90)
			{
				m_iconSprite.transform.localScale =
					new Vector3(m_startingIconScale.x, -Mathf.Abs(m_startingIconScale.y), m_startingIconScale.z) *
					Mathf.Lerp(1, kPulseAmount, (1.0f + Mathf.Sin(m_pulseTimer)) / 2.0f);
			}
			else
			{
				m_iconSprite.transform.localScale =
					new Vector3(m_startingIconScale.x, Mathf.Abs(m_startingIconScale.y), m_startingIconScale.z) *
					Mathf.Lerp(1, kPulseAmount, (1.0f + Mathf.Sin(m_pulseTimer)) / 2.0f);
			}
		}

		m_iconSprite.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}
	private Vector3 GetNextTunnelPos( GameObject g )
	{
		float tunnelSize = Mathf.Max( g.renderer.bounds.size.x, g.renderer.bounds.size.z );
		return g.transform.position + transform.forward * tunnelSize;
	}

	/* LifeCycle >> */

	public void OnTriggerEnter( Collider other )
	{
		HumanVIP vip = other.gameObject.GetComponent<HumanVIP>();
		if ( vip != null )
		{
			// If we the following obj is the player, Let everyone else escape
			if( vip.IsHumanPlayer && vip.Health > 0 )
			{
				m_bPlayerEscaped = true;
				foreach ( HumanVIP p in m_exitingVIPs )
				{
					if ( p != null )
					{
						p.ExitTakeover();
						p.SaveMe();
					}
				}
			}

			if (SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
			{
				TutorialManager.CompleteTutorial( TutorialManager.eState.TutorialBasics );
			}

			// If we're still following
			if ( !m_exitingVIPs.Contains( vip ) )
			{
				m_exitingVIPs.Add( vip );
                
				// If I'm the be-all-end-all, take everyone with me else save me
				if( m_bPlayerEscaped && vip.ExitTakeover() )
				{
					if( !vip.IsHumanPlayer )
					{
						vip.SaveMe();
					}
					else
					{
						// The HUD panel hide, camera pan and minimap switch-off happen only if the
						// area has not already ended; PlayerEscape is called either way.
						if( !MonoSingleton<LevelSetup>.Instance.AreaEnded )
						{
							bool wasEnabled = MonoSingleton<InGameHUDControl>.Exists() ? MonoSingleton<InGameHUDControl>.Instance.m_mainHUDPanel.activeInHierarchy : false;
							if( wasEnabled )
							{
								MonoSingleton<InGameHUDControl>.Instance.m_mainHUDPanel.SetActive( false );
							}
							
							SkyCam sk = MonoSingleton<SkyCam>.Instance;
							StartCoroutine(sk.PanCamera( transform, true ) );
							sk.EnableMinimap(false);
						}
						MonoSingleton<LevelSetup>.Instance.PlayerEscape();

						if( m_iconSprite != null )
						{
							Destroy( m_iconHolder );
						}
					}
				}
			}
		}
	}

	private float totalTime;

	/// <summary>
	/// Starts the VIP m_enterOffmapDistance along the exit's forward axis, at the nav mesh's
	/// nearest height, facing back toward the level. Update then walks it in with MoveVIP(-1) until
	/// it lands on the mesh.
	/// </summary>
	public void AddEnteringVIP( HumanVIP p )
	{
		m_enteringVIPs.Add( p );
		p.ExitTakeover();

		// Offset from tunnel position
		Vector3 startPos	= transform.position + transform.forward * m_enterOffmapDistance;
		Vector3 startMesh	= MonoSingleton<NavMesh>.Instance.ClosestOnMesh( startPos );
		startPos.y = startMesh.y;

		p.transform.position = startPos;
		p.transform.rotation = Quaternion.LookRotation( -transform.forward );

		m_roadPieceRelativePos = Vector3.zero;

		// Allow us to get away from the tunnel
		p.PlayAnim( "run" );

		m_gateTrigger.Setup();

		Shield.ApplyShieldNow( p.gameObject, 2.5f );

		int currentLevelNumber = SingletonResource<ProgressionManager>.Instance.GetCurrentLevel();
		// The mystery box goes 25 units from the mesh point toward the level, and only when the
		// current level has a positive kill target.
		if (AutoCreatedSingleton<PlayerStats>.Instance.GetKillTarget( currentLevelNumber ) > 0)
		{
			Vector3 startMeshExtended = startMesh - transform.forward * 25.0f;
			MonoSingleton<LANBEVOZombieManager>.Instance.MakeAMysteryBox(startMeshExtended);
		}
	}
	static Vector3 m_roadPieceRelativePos;

	/// <summary>
	/// Moves the VIP along forward * scale (1 out, -1 in) at its NavFollower's speed per second, so
	/// a NavFollower must be present. Each frame it also pulls the sideways coordinate a quarter of
	/// the way to the exit's centre line. When forward has almost no x component (|x| &lt; 0.1),
	/// travel is along z and x gets pulled; otherwise z gets pulled.
	/// </summary>
	void MoveVIP( HumanVIP p, float scale )
	{
		NavFollower nav				= p.GetComponent<NavFollower>();
		Vector3 exitForce			= transform.forward * scale;
		Vector3 newPos				= p.transform.position + exitForce * Time.deltaTime * nav.m_speed;

		if( Mathf.Abs( exitForce.x ) < 0.1f )
		{
			newPos.x = Mathf.Lerp( newPos.x, transform.position.x, 0.25f );
		}
		else
		{
			newPos.z = Mathf.Lerp( newPos.z, transform.position.z, 0.25f );
		}

		p.transform.position		= newPos;
		p.transform.rotation		= Quaternion.Slerp( p.transform.rotation, Quaternion.LookRotation( exitForce ), m_exitTurnSlerpRate * Time.deltaTime );
	}

	private void Update()
	{
		if ( m_exitingVIPs.Count > 0 && m_bPlayerEscaped )
		{
			foreach ( HumanVIP p in m_exitingVIPs )
			{
				if ( p != null )
				{
					MoveVIP( p, 1.0f );
				}
			}

			// Counts three seconds after the area ends, then calls LevelTransition once; the < 3
			// guard stops any later calls.
			if( MonoSingleton<LevelSetup>.Instance.AreaEnded && totalTime < 3)
			{
				totalTime += Time.deltaTime;

				if(totalTime >= 3)
					SingletonResource<ProgressionManager>.Instance.LevelTransition();	
			}
		}

		if ( m_enteringVIPs.Count > 0 )
		{
			// Arrived VIPs are collected and removed after the loop, because a List cannot be
			// modified while foreach enumerates it.
			List<HumanVIP> onLevel = new List<HumanVIP>();
			foreach ( HumanVIP p in m_enteringVIPs )
			{
				MoveVIP( p, -1.0f );

				if( MonoSingleton<NavMesh>.Instance.OnMeshPoly( p.transform.position ) )
				{
					p.ExitReturn( transform.forward * -1.0f );
					onLevel.Add( p );

					// Takeover camera + Remove collider
					Vector3 input		= Quaternion.Euler( 0f, -SkyCam.Instance.Camrot, 0f ) * -transform.forward;
					PlayerControl.Instance.OverrideInput( input );
					m_gateTrigger.DisableEntranceCollider();
				}
			}
			foreach ( HumanVIP p in onLevel )
			{
				m_enteringVIPs.Remove( p );
			}
		}
	}

}
