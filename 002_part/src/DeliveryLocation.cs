/*
 * Drop-off point that registers itself with PizzaSpawnManager at Start and then sits disabled;
 * while enabled it keeps its trigger collider on and drives a pulsing, turning overhead HUD icon.
 * The first trigger entry by an object with a parent marks it complete, pays any PickupCollector
 * on that parent, reports the topping to the manager, plays the door animation and disables the
 * component, whose OnDisable switches the collider off and destroys the icon.
 */
using UnityEngine;

public class DeliveryLocation : IconedObjBase, JALVANEXNotifyReset
{
	public Animation	m_door;

	[HideInInspector]
	public string		topping;
	[HideInInspector]
	public int			num;
	[HideInInspector]
	public bool			complete;

	public float		m_pulseRate		= 4.0f;
	public float		m_pulseAmount	= 2.0f;

	Vector3				m_startingIconScale;
	float				m_pulseTimer;

	/* << LifeCycle */

	private void Start()
	{
		MonoSingleton<PizzaSpawnManager>.Instance.AddDeliveryLocation( this );
		OnReset();
	}

	public void OnReset()
	{
		// Disabling here runs OnDisable, so the spot has no collider and no icon until something
		// enables it again.
		enabled = false;
		complete = false;
	}

	public override void OnEnable()
	{
		collider.enabled = true;

		if( m_iconSprite == null )
		{
			m_iconSprite = HUDManager.Hud.GiveMeAnOverheadIcon( (int)IndicatorIconFrameIndex.DELIVERY, UnitBase.UnitType.Human );
			m_iconSprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER );
			GenerateHUDItems();

			m_iconHolder.m_sprite = m_iconSprite;
			m_startingIconScale = m_iconSprite.transform.localScale;
		}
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

		// Pausing freezes the pulse. (1 + sin) / 2 maps sin's -1..1 to 0..1, so with the default
		// m_pulseAmount of 2 the icon scale swings between 0.5x and 2x its starting scale.
		m_pulseTimer += JALVANEXTime.IsPaused() ? 0f : Time.deltaTime * m_pulseRate;

		float angle;
		if( m_bClampedOffscreen )
		{
			angle = Mathf.Rad2Deg * Mathf.Atan2(m_HUDPos.y, m_HUDPos.x);
		}
		else
		{
			angle = (SkyCam.Instance.Camrot-transform.rotation.eulerAngles.y-90.0f);
		}

		// Wraps the angle into -180..180; for example, 270 becomes -90.
		for( ; angle < -180; angle += 360 ) { }
		for( ; angle > 180; angle -= 360 ) { }

		// Past 90 degrees either way the rotated icon would read upside down, so a negative y
		// scale mirrors it back.
		if( Mathf.Abs( angle ) > 90 )
		{
			m_iconSprite.transform.localScale =
				new Vector3( m_startingIconScale.x, -Mathf.Abs( m_startingIconScale.y ), m_startingIconScale.z ) *
				Mathf.Lerp( 0.5f, m_pulseAmount, (1.0f + Mathf.Sin( m_pulseTimer )) / 2.0f );
		}
		else
		{
			m_iconSprite.transform.localScale =
				new Vector3( m_startingIconScale.x, Mathf.Abs( m_startingIconScale.y ), m_startingIconScale.z ) *
				Mathf.Lerp( 0.5f, m_pulseAmount, (1.0f + Mathf.Sin( m_pulseTimer )) / 2.0f );
		}
		m_iconSprite.transform.localRotation = Quaternion.Euler(0f, 0f, angle );
	}

	private void OnDisable()
	{
		collider.enabled = false;

		if( m_iconSprite != null )
		{
			m_iconSprite = null;
			Destroy( m_iconHolder );
			GenerateHUDItems();
		}
	}
	/* LifeCycle >> */

	private void OnTriggerEnter( Collider c )
	{
		if( c != null && c.transform.parent != null )
		{
			complete = true;

			PickupCollector pc = c.transform.parent.GetComponent<PickupCollector>();
			if( pc != null )
			{
				// This is read before Deliver below, so the count comes from the manager's state
				// before this delivery is recorded.
				int numAttempted = MonoSingleton<PizzaSpawnManager>.Instance.NumNeeded( topping );
				pc.AddCoins( LANBEVO_GameInfo.SC_per_DeliveredGoalItem * numAttempted, true );
				pc.AddDelivery( numAttempted );
			}

			MonoSingleton<PizzaSpawnManager>.Instance.Deliver( topping );
			MonoSingleton<PizzaSpawnManager>.Instance.ThrowPizza( c.transform.position, m_door.transform.position );

			// Disabling runs OnDisable, which turns the collider off, so this spot cannot trigger
			// again until it is re-enabled.
			enabled = false;
			AnimationState anim = m_door["Take 001"];
			anim.speed = 2.0f;
			m_door.Play();
		}
	}

}
