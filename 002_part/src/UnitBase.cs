/*
 * Unity base component for game units that tracks health, applies damage and death, builds its
 * visible mesh from a pooled asset registry, drives sprite animation and tints materials for
 * visual feedback. Awake and OnReset restore health and create the mesh at once if the registry
 * exists, or subscribe to the registry's delegate to create it later. InstantiateMeshes then
 * caches renderers and their original colours, which SetVisualStyle tints and later restores.
 * Damage lowers m_currHealth, starts a short red flash that Update fades out, and calls Die at
 * zero, which spawns death effects and returns the mesh to the pool. Because AnimComponent always
 * returns null here, animation calls fall through to the sprite animator.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class UnitBase : IconedObjBase, JALVANEXNotifyReset
{
	public const int				UNIT_LAYER = 3072;


	public int						m_iconID;

	public string					m_assetRegistryID;
	
	public LocalizedString			m_unitName;
	
	public LocalizedString			m_unitDesc;
	
	public GameObject				m_DamageFX=null;
	
	public GameObject				m_DamagePerSecondFX=null;
	
	public GameObject				m_DeathFX=null;
	
	public GameObject				m_OnFireFX = null;
	
	public AudioClip[]				m_deathSounds;
	
	public float					m_TurnSpeed=1.0f;
	
	public float					m_Health=5.0f;
	
	public float					m_fireDmgMult=1.0f;
	
	public enum UnitType
	{
		Human,
		Infected,
		NumTypes
	};
	
	[System.Serializable]
	public class WeakAgainstInfo
	{
		public GameObject			m_type;
		public float				m_dmgMultiplier;
	};
	/// <summary>
	/// In TakeDamage, each entry whose m_type equals the instigator's PrefabInfo.m_prefab
	/// multiplies the incoming damage, so matches compound: entries of 2 and 1.5 turn 10 damage
	/// into 30.
	/// </summary>
	public WeakAgainstInfo[]		m_weakAgainst;
	
	/// <summary>
	/// Stays null until InstantiateMeshes runs, and that null check makes mesh creation happen
	/// once; ReturnMeshesAndDestroy sets it back to null. Only one slot is ever created, so
	/// m_MeshLODLevel stays 0.
	/// </summary>
	protected GameObject[]			m_MeshLODInstances;

	private int						m_MeshLODLevel=0;

	private bool					m_bMeshOn = true;

	protected Renderer[]			m_renderers;
	
	protected GameObject			m_hitFXinstance=null;
	
	protected GameObject			m_hitOnceFXinst=null;
	
	public GameObject				m_unitBarsPrefab = null;
	protected HUDHealthBar			m_unitBars=null;
	
	/// <summary>
	/// Counted down once per frame in Update, not in seconds; when it reaches zero the hit effect
	/// instance is destroyed.
	/// </summary>
	private int						m_dpsTakenCountdown=0;
	
	protected SpriteRoot			m_unitSprite = null;
	protected AutoSpriteBase 		m_unitSpriteAnim = null;

	/// <summary>
	/// The style applied last; SetVisualStyle uses it to skip reapplying a style that is already
	/// showing.
	/// </summary>
	private VisualStyle				m_currAlpha =  VisualStyle.NORMAL;
	
	/// <summary>
	/// Indexed [renderer][material] and filled from the same child search as m_renderers, so index
	/// r in both arrays refers to the same renderer as long as the hierarchy does not change.
	/// </summary>
	private Color[][]				m_savedColors;
	
	/// <summary>
	/// Cleared at the end of every Update, so it holds the attacker only until the end of the frame
	/// in which the damage arrived.
	/// </summary>
	protected UnitBase				m_recentAttacker=null;
	
	protected float					m_recentDamageTimer = 0;
	public float					m_currHealth {get;protected set;}
	
	public string UnitName
	{
		get
		{
			// Falls back to "_" plus the GameObject name when the localized string is null or
			// empty.
			if (m_unitName.m_string != null && m_unitName.m_string.Length > 0)
				return m_unitName.ToString();
			return "_" + gameObject.name;
		}

	}
	public virtual float Health
	{
		get
		{
			return m_Health;
		}

		set 
		{
			m_Health = value;
		}
	}
	
	public bool IsMeshOn
	{
		get{return m_bMeshOn;}
	}

	public virtual void OnReset()
	{
		m_currHealth = Health;

		if( SingletonResource<UnitAssetRegistry>.Exists() )
		{
			InstantiateMeshes();
		}
		else
		{
			// If deferral happens more than once, the delegate holds several subscriptions, but
			// later calls return early because the mesh array is already set.
			UnitAssetRegistry.m_existingObjectDel += InstantiateMeshes;
		}

		//fix any y translation
		transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);		
	}

	public void OverrideSpriteAnim( AutoSpriteBase sprite )
	{
		m_unitSpriteAnim = sprite;
	}
	
	/// <summary>
	/// m_unitSprite is only filled by IsSprite, so before that runs this returns the mesh instance,
	/// or null if no mesh exists yet.
	/// </summary>
	public Transform GetMeshXF()
	{
		if (m_unitSprite == null)
		{
			if (m_MeshLODInstances != null)
				return m_MeshLODInstances[m_MeshLODLevel].transform;
			return null;
		}
		return m_unitSprite.transform;
	}
	
	public bool IsSprite
	{
		get
		{ 
			// The lookup repeats on every call while it finds nothing. A successful lookup also
			// replaces m_unitSpriteAnim, which becomes null if the sprite is not an
			// AutoSpriteBase.
			if(m_unitSprite == null)
			{
				if (m_MeshLODInstances == null)
					m_unitSprite = GetComponentInChildren<SpriteRoot>();
				else
					m_unitSprite = m_MeshLODInstances[m_MeshLODLevel].GetComponent<SpriteRoot>() as SpriteRoot;
 
 				m_unitSpriteAnim = m_unitSprite as AutoSpriteBase;
			}
			if(m_unitSprite != null)
			{
				return true;
			}
			
			return false;
		}
	}
	
	public Flaming IsOnFire {get;private set;}
	
	public float NormalizedHealth
	{
		get
		{
			// This is not clamped, so overkill damage gives a negative value: 2 of 5 gives 0.4,
			// and -1 of 5 gives -0.2.
			return m_currHealth / Health;
		}
	}
	
	public void GetHealthParams(out float healthLeft, out float healthTotal)
	{
		healthLeft = m_currHealth;
		healthTotal = Health;
	}

	public Animation AnimComponent { get { return null; } }

	public override void OnDestroy()
	{
		base.OnDestroy();

		m_DamageFX = null;
		m_DamagePerSecondFX = null;
		m_DeathFX = null;
		m_OnFireFX = null;
		m_deathSounds = null;

		foreach( WeakAgainstInfo info in m_weakAgainst )
		{
			info.m_type = null;
		}
		m_weakAgainst = null;
		
		m_MeshLODInstances = null;
		m_renderers = null;
		m_hitFXinstance = null;
		m_hitOnceFXinst = null;
		
		m_unitBarsPrefab = null;
	}

	public bool IsVisible
	{
		get
		{
			// Reports true when any enabled renderer is seen by a camera. m_renderers must already
			// be filled by StoreRenderers.
			if( !m_bMeshOn )
				return false;

			for( int i=0; i<m_renderers.Length; i++ )
			{
				Renderer render = m_renderers[i];
				if( render != null )
					if( render.enabled )
						if( render.isVisible )
							return true;
			}

			return false;
		}
	}

	public virtual void InstantiateMeshes()
	{
		if( UnitAssetRegistry.Instance == null || m_MeshLODInstances != null )
			return;

		m_MeshLODInstances = new GameObject[1];
		for (int i = 0; i < m_MeshLODInstances.Length; ++i)
		{
			UnitType unitType;
			// Infected units have their mesh lowered 0.2 below the registry's shared offset.
			if(this is HumanBase)
			{
				unitType = UnitType.Human;
			}
			else
			{
				unitType = UnitType.Infected;
			}

			// The mesh comes from the registry keyed by m_assetRegistryID and is parented to this
			// unit, so it moves with the unit.
			GameObject newMesh = SingletonResource<UnitAssetRegistry>.Instance.CreateMeshFor( m_assetRegistryID );

			newMesh.transform.parent = this.transform;
			Vector3 offset = SingletonResource<UnitAssetRegistry>.Instance.m_assetOffset;
			if( unitType == UnitType.Infected )
			{
				offset.y -= 0.2f;
			}
			newMesh.transform.localPosition = offset;
			newMesh.transform.localRotation = Quaternion.identity;

			UnitAnimResponder r = newMesh.GetComponent<UnitAnimResponder>() as UnitAnimResponder;
			if(r)
			{
				r.m_ParentUnit = this;
			}
			
			m_MeshLODInstances[i] = newMesh;
		}
		
		// This must run after parenting so that the new mesh's renderers are included in the
		// cache.
		StoreRenderers();
		PlayAnim("idle");
	}
	
	public void StoreRenderers()
	{
		// get all child renderers and store off alphas and make visible
		m_renderers = GetComponentsInChildren<Renderer>();
		Renderer[] rnds =  GetComponentsInChildren<Renderer>();
		m_savedColors = new Color[rnds.Length][];
		for(int i = 0; i < rnds.Length; ++i)
		{
			Renderer render = rnds[i];
			m_savedColors[i] = new Color[render.materials.Length];
			for(int j = 0; j < render.materials.Length; ++j)
			{
				m_savedColors[i][j] = render.materials[j].color;
			}
			render.enabled = true;
		}
	}

	protected void ReturnMeshesAndDestroy()
	{
		// Colours are restored first so the pooled mesh goes back untinted, and the object is then
		// taken off the reset list.
		SetVisualStyle( VisualStyle.NORMAL );
		foreach( GameObject mesh in m_MeshLODInstances )
		{
			if (mesh != null)
				SingletonResource<UnitAssetRegistry>.Instance.ReturnMesh( mesh );
		}

		m_MeshLODInstances = null;
		JALVANEXResetable.Remove( gameObject );
	}

	public virtual void Awake()
	{
		m_currHealth = Health;
		m_MeshLODLevel = 0;

		if( UnitAssetRegistry.Exists() )
		{
			InstantiateMeshes();
		}
		else
		{
			UnitAssetRegistry.m_existingObjectDel += InstantiateMeshes;
		}
	}

	/// <summary>
	/// Sets both current and maximum health, so the unit ends up at full health.
	/// </summary>
	public void OverrideHealth(float health)
	{
		m_currHealth = health;
		Health = health;
	}
	
	// Use this for initialization
	public virtual void Start () 
	{
	}
	private String m_queuedAnim = null;

	/// <summary>
	/// This is the animation-complete callback. It unregisters itself first so it fires once, then
	/// plays the queued name if one is set.
	/// </summary>
	public void GotoQueuedAnim( SpriteBase sprite )
	{
		m_unitSpriteAnim.SetAnimCompleteDelegate( null );
		if( m_queuedAnim != null && m_queuedAnim != string.Empty )
		{
			sprite.PlayAnim(m_queuedAnim);
		}
		m_queuedAnim = null;
	}

	/// <summary>
	/// On sprites the fade time is ignored: the queued animation simply starts when the current one
	/// completes.
	/// </summary>
	public void CrossFadeQueuedAnim(String animName, float time)
	{
		Animation anim = AnimComponent;
		if ( anim != null)
		{
			anim.CrossFadeQueued(animName, time);
		}
		else if( m_unitSpriteAnim != null )
		{
			m_queuedAnim = animName;
			m_unitSpriteAnim.SetAnimCompleteDelegate( GotoQueuedAnim );
		}
	}
	
	public void CrossFadeAnim(String animName)
	{
		Animation anim = AnimComponent;
		if ( anim != null)
		{
			anim.CrossFade(animName);
		}
		else
		{
			PlayAnim(animName);
		}
	}
	
	public void PlayAnim(String animName)
	{
		Animation anim = AnimComponent;
		if (anim != null)
		{
			anim.Play(animName);
		}
		else if (IsSprite && m_unitSpriteAnim != null && !m_unitSpriteAnim.IsPlayingAnim( animName ) )
		{
			int specifyInitFrame = 0;
			UVAnimation anim2 = m_unitSpriteAnim.GetAnim(animName);
			if ( anim2 != null)
			{
				// Looping animations start on a random frame so groups of units don't move in
				// step. The integer Range excludes its maximum, so an 8-frame idle starts on
				// frames 0 to 7.
				if (animName == "idle" || animName == "walk" || animName == "run")
					specifyInitFrame = UnityEngine.Random.Range(0, anim2.GetFrameCount());
				m_unitSpriteAnim.PlayAnim(animName, specifyInitFrame);
			}
			// Clearing the queue means a pending queued animation won't override this explicit one
			// when the callback fires.
			m_queuedAnim = null;
		}
	}
	
	public bool IsAnimPlaying(String animName)
	{
		Animation anim = AnimComponent;
		if (anim != null)
		{
			return anim.IsPlaying(animName);
		}
		else if (m_unitSpriteAnim != null)
		{
			return m_unitSpriteAnim.IsPlayingAnim(animName);
		}
		return false;
	}
	
	public float GetAnimLength(String animName)
	{
		Animation anim = AnimComponent;
		if (anim != null)
		{
			AnimationClip clip = anim.GetClip(animName);
			if (clip != null)
			{
				return clip.length;
			}
		}
		else if (m_unitSpriteAnim != null)
		{
			UVAnimation anim2 = m_unitSpriteAnim.GetAnim(animName);
			if ( anim2 != null)
			{
				return anim2.GetLength();
			}
		}
		// Returns 0 when no clip or sprite animation has that name.
		return 0;
	}
	
	public override void GenerateHUDItems()
	{
		if( HUDManager.Hud == null ) 
		{
			return;
		}
		
		base.GenerateHUDItems();
		
	}
	
	public virtual void OnDisable()
	{
		// make sure bars are gone
		if (m_unitBars!=null)
			Destroy(m_unitBars.gameObject);	
	}
	// Update is called once per frame
	public virtual void Update () 
	{
		if( m_dpsTakenCountdown > 0 )
		{
			--m_dpsTakenCountdown;
			if( m_dpsTakenCountdown <= 0 && m_hitFXinstance != null )
				Destroy( m_hitFXinstance );
		}

		// In seconds. While it is positive, TAKING_DAMAGE is reapplied each frame so the flash
		// fades; once it runs out, the original colours return.
		if( m_recentDamageTimer > 0 )
		{
			m_recentDamageTimer -= Time.deltaTime;
			if( m_recentDamageTimer <= 0 )
			{
				SetVisualStyle( VisualStyle.NORMAL );
			}
			else
			{
				SetVisualStyle( VisualStyle.TAKING_DAMAGE );
			}	
		}
		
		m_recentAttacker = null;

	}

	protected void MakeHealthBar()
	{
		if (m_unitBars!=null || m_unitBarsPrefab==null)
		{
			return;
		}
	}
	
	public void Heal(float howmuch)
	{
		// A negative amount means a full heal. Otherwise health is capped at the maximum.
		if (howmuch <0)
			m_currHealth = Health;
		else
			m_currHealth = Mathf.Min(m_currHealth + howmuch, Health);
	}
	
	public virtual void SetOnFire(Flaming flames)
	{
		IsOnFire = flames;
	}
	
	public virtual void TakeDamage(float amount, UnitBase instigator)
	{
		// Hits on dead or disabled units are ignored, so this path calls Die only once.
		if( m_currHealth <= 0 || !enabled )
			return;

		if (m_weakAgainst!=null && m_weakAgainst.Length>0 && instigator!=null)
		{
			PrefabInfo info = instigator.GetComponent<PrefabInfo>();
			if (info != null)
			{
				foreach (WeakAgainstInfo wai in m_weakAgainst)
				{
					if (info.m_prefab == wai.m_type)
					{
						amount *= wai.m_dmgMultiplier;
						Debug.Log("damaged tweaked to "+ (amount) +" by "+wai.m_dmgMultiplier);
					}
				}

			}
		}
		m_currHealth -= amount;
		
		m_recentAttacker = instigator;

		// The timer is only started when it is not already running, so continuous hits don't
		// stretch the flash beyond 0.4 s from the first hit.
		if (m_recentDamageTimer <= 0 )
		{
			m_recentDamageTimer = DAMAGE_FLASH_TIME;
			SetVisualStyle( VisualStyle.TAKING_DAMAGE );
		}
		
		if( m_currHealth <= 0 )
			Die( instigator );
	}
	
	public virtual void TakeFireDamagePerSecond(float amount, UnitBase instigator)
	{
		if( m_currHealth <= 0 || !enabled )
			return;

		// The rate is scaled by frame time, so the method is meant to be called every frame. With
		// 10, a multiplier of 1.5 and a 0.02 s frame, the unit loses 0.3. Neither per-second
		// method triggers the flash.
		m_currHealth -= amount * m_fireDmgMult * Time.deltaTime;
		if( m_currHealth <= 0 )
			Die( instigator );
		else
			m_recentAttacker = instigator;
	}

	public virtual void TakeDamagePerSecond(float amount, UnitBase instigator)
	{
		if( m_currHealth <= 0 || !enabled )
			return;

		m_currHealth -= amount*Time.deltaTime;
		if( m_currHealth <= 0 )
			Die( instigator );
		else
			m_recentAttacker = instigator;
	}

	public virtual void Die(UnitBase instigator)
	{
		SetVisualStyle( VisualStyle.NORMAL );
		if( m_unitSpriteAnim != null )
			m_unitSpriteAnim.SetAnimCompleteDelegate( null );

		if (IsOnFire != null)
		{
			// The flames are detached from the unit and their burn time set to zero so they can
			// end on their own.
			IsOnFire.transform.parent = null;
			IsOnFire.m_burnTime = 0.0f;
		}
	
		if (m_DeathFX!=null)
		{
			if (m_DeathFX.GetComponent<SFXCountCap>() != null)
			{
				SFXCountCap.TrySpawnSFX( m_DeathFX, transform.position, transform.rotation );
			}
			else
			{
				Instantiate(m_DeathFX, transform.position, transform.rotation);
			}
		}
		
		//return mesh to pool
		if( enabled )
			ReturnMeshesAndDestroy();

		AudioManager.Instance.PlayRandomSoundOneShot(gameObject, m_deathSounds);
	}
	
	public virtual void TurnMeshOn(bool bOn)
	{
		// Nothing happens when the state already matches or renderers are not cached yet; in the
		// latter case m_bMeshOn also stays unchanged.
		if (m_bMeshOn!=bOn && m_renderers != null)
		{
			foreach( Renderer render in m_renderers )
			{
				if( render != null )
					render.enabled = bOn;
			}

			m_bMeshOn = bOn;
		}
	}

	public float GetRadius()
	{
		if( collider is SphereCollider )
		{
			return ((SphereCollider)collider).radius;
		}
		else if( collider is BoxCollider )
		{
			Vector3 boxSize = ((BoxCollider)collider).extents;
			// Averages the x and z half-extents: extents (1, 2, 3) give a radius of 2. Colliders
			// that are neither spheres nor boxes give 0.
			return ( boxSize.x + boxSize.z ) * 0.5f;
		}
		else
		{
			return 0.0f;
		}
	}


	public static Color DamageColor = new Color(1.0f,0.15f,0.15f,1.0f);
	public enum VisualStyle
	{
		NORMAL,
		PLACEMENT_OK,
		PLACEMENT_BAD,
		TAKING_DAMAGE,
		RAGE
	};
	public virtual void AttackCallback(GameObject fxPrefab)
	{
	}

	public const float DAMAGE_FLASH_TIME = 0.4f;
	public void SetVisualStyle( VisualStyle how )
	{
		// flash if we are taking damage 
		if( how == m_currAlpha 
			&& how != VisualStyle.TAKING_DAMAGE 
			&& how != VisualStyle.RAGE )
		{
			return;
		}

		if(IsSprite)
		{
			if( m_renderers == null )
				return;

			for (int r = 0; r < m_renderers.Length; ++r)
			{
				Renderer render = m_renderers[r];
				if( render != null )
				{
					for (int rn = 0; rn < render.materials.Length; ++rn)
					{
						if(how == VisualStyle.NORMAL )
						{
							render.materials[rn].color = m_savedColors[r][rn];
						}
						else
						{
							Color newColor = Color.white;
							switch(how)
							{
							case VisualStyle.PLACEMENT_BAD:
								newColor = Color.red;
								newColor.a = 0.85f;
								break;
							case VisualStyle.PLACEMENT_OK:
								newColor = Color.cyan;
								newColor.a = 0.85f;
								break;
							case VisualStyle.RAGE:
								// The tint blends from white to red by the level's current rage
								// value.
								newColor = Color.Lerp( Color.white, Color.red,MonoSingleton<LevelSetup>.Instance.m_rageColorValue);
								break;
							case VisualStyle.TAKING_DAMAGE:
								// With the timer at 0.4 the weight is 1, and it stays fully red
								// until 0.2 s remain. After that it fades linearly, so at 0.1 s
								// the weight is 0.5.
								float weight = m_recentDamageTimer / DAMAGE_FLASH_TIME;
								weight = Mathf.Min( 1.0f, weight * 2.0f );
								newColor = Color.Lerp( Color.white, DamageColor, weight );
								break;
							}
							
							render.materials[rn].color = newColor;	
						}
					}
				}
			}
		}
		else
		{
			// Non-sprite units only log a warning, but m_currAlpha is still updated below.
			Debug.LogWarning(" changing materials in non-sprite units not currently supported");
		}
		m_currAlpha = how;
	}

	void OnDrawGizmos()
	{
		// Draws these icons and labels in the editor only, and only while the game is not playing.
		if(!Application.isPlaying)
		{
			if( this is HumanBase)
				Gizmos.DrawIcon(transform.position, "blueman.tif");
			else
				Gizmos.DrawIcon(transform.position, "redman.tif");
		
			TextGizmo.Draw(transform.position, name);
		}
	}
}
