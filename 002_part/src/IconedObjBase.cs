using UnityEngine;

/// <summary>
/// This class defines an object that can be HUD Iconed. Objects derived from this class will
/// take care of their own icon management.
/// </summary>
public abstract class IconedObjBase : MonoBehaviour
{
	/// <summary>
	/// Did the object leave the screen on it's last update?
	/// </summary>
	protected bool m_bClampedOffscreen;

	/// <summary>
	/// When an item goes completely off screen, we will display an icon to 
	/// try and help you find where they were.
	/// </summary>
	protected Util_IconHolder m_iconHolder;

	/// <summary>
	/// The icon sprite assigned to this object.
	/// </summary>
	protected SpriteRoot m_iconSprite;

	/// <summary>
	/// Where in HUD space is this object? Dynamically updated.
	/// </summary>
	protected Vector3 m_HUDPos;

	/// <summary>
	/// Returns the position in full space that this object is in HUD space.
	/// </summary>
	public Vector2 HUDPos { get { return m_HUDPos; } }

	public Vector3 ScreenPos { get; private set; }

	/// <summary>
	/// Destruction. Clear everything out.
	/// </summary>
	public virtual void OnDestroy()
	{
		m_iconHolder = null;
	}

	/// <summary>
	/// Only run this once.
	/// </summary>
	public virtual void GenerateHUDItems()
	{
		// Guarded so repeated OnEnable calls add only one Util_IconHolder, and none when no sprite
		// is assigned.
		if (m_iconHolder == null && m_iconSprite != null)
		{
			m_iconHolder = gameObject.AddComponent<Util_IconHolder>();
			m_iconHolder.m_sprite = m_iconSprite;
		}
	}

	/// <summary>
	/// Create all of our sprite holders, primarily.
	/// </summary>
	public virtual void OnEnable()
	{
		GenerateHUDItems();
	}

	/// <summary>
	/// Update the HUD position if we can.
	/// </summary>
	public virtual void LateUpdate()
	{
		UpdateHUDPosition();
	}

	/// <summary>
	/// Update the HUD position for our current situation.
	/// </summary>
	public virtual void UpdateHUDPosition()
	{
		if (m_iconSprite == null)
		{
			return;
		}

		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}

		Color c = Color.white;
		Vector3 tp = transform.position;
		// Aim one unit above the pivot so the icon points at the body rather than the feet.
		tp.y += 1;
		Vector3 screenPos = cam.WorldToScreenPoint(tp);
		// Screen space has its origin at the bottom left; flipping Y gives a top-left origin
		// before the HUD conversion.
		screenPos.y = cam.pixelHeight - screenPos.y; // invert
		ScreenPos = screenPos;

		Vector3 targetHUDPos = HUDManager.ScreenToHUDPosition(ScreenPos);
		targetHUDPos.z = 10;

		// Any change from clamping means the point lay outside the HUD limits, so the object
		// counts as offscreen and its icon is shown.
		Vector3 clampedPos = HUDManager.Hud.ClampToHUDLimits(targetHUDPos, 5);
		if (clampedPos != targetHUDPos)
		{
			m_bClampedOffscreen = true;
		}
		else
		{
			m_bClampedOffscreen = false;
		}

		m_HUDPos = clampedPos;

		if (HUDManager.Hud != null)
		{
			if (m_iconSprite != null)
			{
				UpdateHUDIcon(c);
			}
		}
	}

	/// <summary>
	/// Update the HUD icon marking the position of this target. This is the basic texture.
	/// </summary>
	/// <param name="color">Color.</param>
	public virtual void UpdateHUDIcon(Color color)
	{
		// The icon is shown only while the object is clamped offscreen and is hidden as soon as it
		// is back in view.
		if (m_bClampedOffscreen)
		{
			// Activity and colour are checked first so SetActive and SetColor run only when
			// something actually changes.
			if (!m_iconSprite.gameObject.activeSelf)
			{
				m_iconSprite.gameObject.SetActive(true);
			}
			
			if (m_iconSprite.color != color)
			{
				m_iconSprite.SetColor(color);
			}
			
			m_iconSprite.transform.localPosition = m_HUDPos;
		}
		else
		{
			if (m_iconSprite.gameObject.activeSelf)
			{
				m_iconSprite.gameObject.SetActive(false);
			}
		}
	}
}
