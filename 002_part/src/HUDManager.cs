/*
 * Acts as the HUD root: Awake publishes the instance through the static Hud property, and other
 * objects parent their icons and bars under it. Overhead icons are pooled: ReturnIcon parks them
 * in m_cachedIcons, and GiveMeAnOverheadIcon reuses them before it instantiates new ones. Static
 * helpers convert between world, screen and HUD space. HUD space is centred on the screen, 200
 * units tall and 200 times the aspect ratio wide. Update recomputes m_HUDLimits whenever the
 * screen size changes, and ClampToHUDLimits and IsVisibleInHUD read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HUDManager : MonoBehaviour {
	
	public const int GUILAYER = 9;
	public const int GUI2LAYER = 14;
	
	// so that units can pick up these prefabs
	public GameObject m_iconSpritePrefab;
	public GameObject m_overheadSpritePrefab;
	public GameObject m_upgradeTextPrefab;
	public GameObject m_radarBlipPrefab;
	public GameObject m_radarBlipSfxPrefab;
	public GameObject m_mpSpritePrefab;
	public GameObject m_MPOpponentPrefab;
	
	public GameObject m_friendFacePrefab;
	
	public GameObject m_InGameMsgPanelObj;  // for message in-game to indicate something has happened (such as a take-over)
	public GameObject m_MPAttackIconLoc;		// indicates where the player should move their finger to 
	
	private float m_nextRadarBlipSfxTime;
	private float m_InGameMsgTimer = 0f;
	
	public float ICON_YPOINT = 100f;
	public float ICON_ALPHA1YPOINT = 120f;
	public float ICON_MINALPHA = 0.1f;
	public float MP_OPPONENT_XPADDING = 40f;
	
	public LocalizedString  m_interruptedString = new LocalizedString("One or more players were interrupted (text message, call, etc).  They have {0} seconds to return before killed.");
	
	public float m_MPAttackInfoTime = 0.75f;
	
	private List<GameObject> m_cachedIcons = new List<GameObject>();
	
	private GameObject m_MPAttackedIcon;
	private bool m_bMPAttackedQueued = false;
	
	// to know what part of the HUD is visible (used to clamp icons to screen)
	private Rect m_HUDLimits;
	private Vector2 m_screenDim;
	
	// icons
	private bool m_bIconsShowing = true;
	
	// counting down to a match?
	private bool m_bChangedCountdown = false; // sounds for numbers getting close, bigger than 5
	private bool m_bWaitingForPlayers = false; // for MP, have we finished countdown?
	
	private int m_lastTimeLeft;
	
	private GameObject m_MPAttackDragItem;
	
	private Transform m_vippanel;

	//--------
  	public static HUDManager Hud { get; private set; }

 	void OnDestroy()
	{
	  m_iconSpritePrefab = null;
	  m_overheadSpritePrefab = null;
    m_upgradeTextPrefab = null;
	  m_radarBlipPrefab = null;
	  m_radarBlipSfxPrefab = null;
	  m_mpSpritePrefab = null;
	  m_MPOpponentPrefab = null;
	  m_friendFacePrefab = null;
		m_InGameMsgPanelObj = null;
	}
	
	void Awake()
	{
		if (Hud != null)
		{
			Debug.Log("WARNING: multiple HUDManagers found");
		}
		// The last HUDManager to wake becomes Hud; an earlier one only triggers a warning and is
		// not removed.
		Hud = this;
	}
  
	void Start()
	{
 	}
  
	public static void SetIconImage(AutoSpriteBase sprite, int unitID, UnitBase.UnitType unitType)
	{
		switch (unitType)
    	{
    	case UnitBase.UnitType.Human:
			sprite.PlayAnim("HumanIcons", unitID);
        	break;
    	case UnitBase.UnitType.Infected:
			sprite.PlayAnim("InfectedIcons", unitID);
        	break;
    	default:
			Debug.Log("ERROR: invalid unit type passed to give me an icon");
        	break;
    	}
	    sprite.PauseAnim();
	}
  
	public SpriteRoot GiveMeEmptyFriend()
	{
		// Friend faces are instantiated fresh on each call and never come from the icon pool.
		GameObject newIcon = Instantiate(m_friendFacePrefab) as GameObject;
		newIcon.transform.parent = gameObject.transform;
		newIcon.transform.localRotation = Quaternion.identity;
		return newIcon.GetComponent<SpriteRoot>();
	}
	
	// return this and HUDManager will cache it
	public void ReturnIcon(SpriteRoot icon)
	{
		// A pooled icon stays deactivated and unparented until GiveMeAnOverheadIcon takes it back
		// out, oldest first.
		icon.gameObject.SetActiveRecursively(false);
		icon.gameObject.transform.parent = null;
		
		m_cachedIcons.Add(icon.gameObject);
	}
	
	public AutoSpriteBase GiveMeAnOverheadIcon(int frame, UnitBase.UnitType unitType)
	{
		GameObject icon;
		if (m_cachedIcons.Count > 0)
		{
			icon = m_cachedIcons[0];
			m_cachedIcons.RemoveAt(0);
			
			icon.SetActiveRecursively(true);
		}
		else
		{
			icon = Instantiate(m_overheadSpritePrefab) as GameObject;
		}
		
		icon.transform.parent = gameObject.transform;
		icon.transform.localRotation = Quaternion.identity;
    	AutoSpriteBase iconRoot = icon.GetComponent<AutoSpriteBase>();
    	AutoSpriteBase prefabRoot = m_overheadSpritePrefab.GetComponent<AutoSpriteBase>();
    	// The unit type picks the sprite sheet and frame picks the icon; the animation is then
    	// paused so the icon holds that frame.
    	switch (unitType)
    	{
    	case UnitBase.UnitType.Human:
			iconRoot.PlayAnim("HumanIcons", frame);
        	break;
    	case UnitBase.UnitType.Infected:
			iconRoot.PlayAnim("InfectedIcons", frame);
        	break;
    	default:
			Debug.Log("ERROR: invalid unit type passed to give me an icon");
        	break;
    	}
    	iconRoot.PauseAnim();
    	// A reused icon may have been resized, so its size is reset to the prefab's.
    	iconRoot.SetSize(prefabRoot.width, prefabRoot.height);
		return iconRoot;
	}
	
	public void RadarBlip(Vector3 pos)
	{
		if (m_radarBlipPrefab == null)
			return;
		
		GameObject icon = Instantiate(m_radarBlipPrefab) as GameObject;
		icon.transform.parent = gameObject.transform;
		icon.transform.localPosition = WorldToHUDPosition(pos);
		icon.transform.localRotation = Quaternion.identity;
		
		// Every call pushes the next allowed sound 400 seconds past now, whether or not a sound
		// played, so a sound blip only spawns when the previous call was at least that long ago.
		if (Time.time >= m_nextRadarBlipSfxTime)
		{
			icon = Instantiate(m_radarBlipSfxPrefab) as GameObject;
			icon.transform.parent = gameObject.transform;
			icon.transform.localPosition = WorldToHUDPosition(pos);
			icon.transform.localRotation = Quaternion.identity;
			
		}
		m_nextRadarBlipSfxTime = Time.time + 400f;
		
	}
  
	public static Vector3 WorldToHUDPosition(Vector3 pos)
	{
		// WorldToScreenPoint measures y from the bottom; the flip gives the top-down screen y that
		// ScreenToHUDPosition expects.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
		screenPos.y = Camera.main.pixelHeight - screenPos.y; // weird - different origin.
		
	    return ScreenToHUDPosition(screenPos);
	}
	
	// HUD positions are centred on the screen and 200 units high; right-up are pos.
	public static Vector3 ScreenToHUDPosition(Vector3 screenPos)
	{
		float camRatio = (float)Screen.width / (float)Screen.height;
	    // On a 1920x1080 screen the ratio is about 1.78, so top-right screen point (1920, 0) maps
	    // to (177.8, 100) and the centre maps to (0, 0); z is always 1.
	    return new Vector3((screenPos.x/Screen.width - .5F) * 200.0f * camRatio, (-screenPos.y/Screen.height+0.5f) * 200.0f, 1.0f);    
	}  
	
	public static Vector3 HUDToScreenPosition(Vector3 hudPos)
	{
		float camRatio = (float)Screen.width / (float)Screen.height;
		// This inverts ScreenToHUDPosition and returns a top-down screen y, so HUD y 100 gives
		// screen y 0.
		return new Vector3( (hudPos.x / (200.0f * camRatio) + 0.5f) * Screen.width, (hudPos.y / 200.0f - 0.5f) * -Screen.height, 1.0f);
	}
	
	public Vector3 ClampToHUDLimits(Vector3 pos, float border)
	{
		// The border shrinks the limits on every side: with x limits -177.8 to 177.8 and a border
		// of 10, x is clamped to -167.8 to 167.8.
		float min = m_HUDLimits.xMin + border;
		float max = m_HUDLimits.xMax - border;
		float x = pos.x;
		pos.x = x > max ? max : x < min ? min : x;
		
		min = m_HUDLimits.yMin + border;
		max = m_HUDLimits.yMax - border;
		float y = pos.y;
		pos.y = y > max ? max : y < min ? min : y;
		
		return pos;
	}
	
	public bool IsVisibleInHUD(Vector3 pos)
	{
		// This relies on Update having filled m_HUDLimits; before the first Update the rect is
		// empty, so no point counts as visible.
		return m_HUDLimits.Contains(pos);
	}
	
	public void OnReadyPressed()
	{
	}
	
	public void UpdateMPDrag(Vector3 inputPos)
	{	
		if (m_MPAttackDragItem != null)
		{
			// Input positions are bottom-up, so y is flipped before the HUD conversion; the
			// dragged icon is placed at z 0.25.
			Vector3 hudPos = new Vector3(inputPos.x, Screen.height - inputPos.y, 0f);
			hudPos = ScreenToHUDPosition(hudPos);
			Vector3 iconPos;
			iconPos.x = hudPos.x;
			iconPos.y = hudPos.y;
			iconPos.z = 0.25f;
			m_MPAttackDragItem.transform.localPosition = iconPos;		
		}
	}
  
  	// Update is called once per frame
  	void Update()
	{
		// the physical area covered by the HUD changes with screen-size, determine that here
		if (m_screenDim.x != Screen.width || m_screenDim.y != Screen.height)
		{
			// These are the corners in top-down screen coordinates. At 1920x1080, (0, 1080) gives
			// (-177.8, -100) and (1920, 0) gives (177.8, 100), so the limits form a 355.6 by 200
			// rect.
			Vector3 min = ScreenToHUDPosition(new Vector3(0f, Screen.height,0f));
			Vector3 max = ScreenToHUDPosition(new Vector3(Screen.width, 0f, 0f));
			m_HUDLimits = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
			
			m_screenDim.x = Screen.width;
			m_screenDim.y = Screen.height;
		}
		
	}


}
