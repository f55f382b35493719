/*
 * Base for collectibles. Awake moves the object to layer 27, and OnCollect marks it collected and
 * spawns an optional effect one unit up. While visible, its HUD icon pulses in scale, and it is
 * forced fully opaque when clamped offscreen.
 */
using UnityEngine;

public abstract class PickupBase : IconedObjBase
{
	public static readonly int PICKUP_LAYER = 27;

	public GameObject m_pickupFXPrefab;

	public bool IsCollected { get; set; }

	const float m_iconThrobRate = 10;
	const float m_iconThrobAmount = 0.13f;
	float m_iconThrob = 0.0f;

	private void Awake()
	{
		gameObject.layer = PICKUP_LAYER;
	}

	public virtual void OnCollect(PickupCollector collector)
	{
		IsCollected = true;
		if (m_pickupFXPrefab != null)
		{
			Instantiate(m_pickupFXPrefab, transform.position + Vector3.up, Quaternion.identity);
		}
	}

	public override void GenerateHUDItems()
	{
		if (HUDManager.Hud == null)
			return;

		base.GenerateHUDItems();
	}

	public override void UpdateHUDIcon(Color color)
	{
		if (m_bClampedOffscreen)
		{
			color.a = 1.0f;
		}

		base.UpdateHUDIcon(color);

		if (color.a > 0 )
		{
			m_iconThrob += Time.deltaTime * m_iconThrobRate;
			// The scale swings between 0.87 and 1.13, and a phase speed of 10 rad/s gives about
			// 1.6 pulses per second.
			float scale = 1.0f + Mathf.Cos(m_iconThrob) * m_iconThrobAmount;
			m_iconSprite.transform.localScale = new Vector3(scale, scale, scale);
		}
	}


}
