/*
 * Turns touch, mouse and keyboard into a travel direction, m_travelDir, that the player VIP's
 * follower reads through NavDirectFunc. Update runs only while the level is live, the HUD exists
 * and the player has health. Pointer input counts only on frames where NGUI passed a press or drag
 * through to this object: Start makes it UICamera's fallThrough, and OnPress and OnDrag set
 * m_bNGUIFellthrough, which Update clears each frame. Thumb-area steering is tried first, then
 * circle steering, and a latched m_lastControlType keeps one scheme active until the press ends.
 * Keyboard presses and OverrideInput can overwrite the direction at any time.
 */
using UnityEngine;

public class PlayerControl : MonoSingleton<PlayerControl>, JALVANEXNotifyReset
{
	public GameObject m_miniMapArrowPrefab;
	
	private HumanVIP m_playerVIP;
	private Vector3 m_travelDir;
	
	// Use these to perform direct control on the navmesh
	NavFollower m_follower;

	/// <summary>
	/// True only for frames in which NGUI sent OnPress or OnDrag here; cleared in Update after the
	/// pointer handlers run.
	/// </summary>
	bool m_bNGUIFellthrough = false;
	bool m_bLastPosValid = false;
	Vector3 m_lastInputPos = Vector3.zero;

	bool lastUp = false;
	bool lastDown = false;
	bool lastLeft = false;
	bool lastRight = false;

	public enum eControlType
	{
		Circle,
		CircleInverse,
		Swipe,
		Flow,
        ThumbArea,
        None,
	}
	
	// Default to ThumbArea
	public eControlType m_controlType = eControlType.ThumbArea;

    /// <summary>
    /// The scheme the current press started in; None means the next press may pick either scheme.
    /// </summary>
    eControlType m_lastControlType = eControlType.None;

	public void OnReset()
	{
		m_travelDir = Vector3.zero;
		m_lastControlType = eControlType.None;
	}

	void Start ()
	{
		m_playerVIP = MonoSingleton<LevelSetup>.Instance.GetVIP(0);

		// Set the mesh direct movement on vip= this class
		m_playerVIP.MyFollower.WanderFunc = NavDirectFunc;

		// Add map arrow
		GameObject mapArrow = Instantiate(m_miniMapArrowPrefab) as GameObject;
		mapArrow.transform.parent = m_playerVIP.transform;
		mapArrow.transform.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
		mapArrow.transform.localRotation = Quaternion.identity;

		// The starting direction is the VIP's forward vector, rotated by the negative of the main
		// camera's yaw.
		m_travelDir = Quaternion.Euler(0.0f, -(Camera.main.transform.rotation.eulerAngles.y), 0.0f) * m_playerVIP.transform.forward;

        if (JALVANEXMiscTools.IsQABuild())
        {
            gameObject.AddComponent<LANBEVODebug>();
        }

        UICamera.fallThrough = gameObject;

        // Only the exact value "true" turns off circle steering; it is checked in Update.
        string executeOldInput = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("DisableOldInput");

        if (executeOldInput == "true")
        {
            m_bDisableOldInput = true;
        }
    }

    void OnEnable()
    {
        Debug.Log("Registering finger gesture events from C# script");
        // The handler is added here and removed in OnDisable, so each enable cycle registers it
        // once.
        FingerGestures.OnFingerSwipe += OnFingerSwipe;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerSwipe -= OnFingerSwipe;
    }
    
    void OnFingerTap( int fingerIndex, Vector2 fingerPos )
    {
        Vector3 tap = RRGUITools.ScreenToScreenNormalized(fingerPos);

        // need to just find dominant direciton, x or z
        if (Mathf.Abs(tap.x) > Mathf.Abs(tap.y))
        {
            m_travelDir = new Vector3(tap.x > 0.0f ? 1 : -1, 0.0f, 0.0f);
        }
        else
        {
            m_travelDir = new Vector3(0.0f, 0.0f, tap.y > 0.0f ? 1 : -1);
        }
    }
    
    void OnFingerSwipe( int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity )
    {
        if (m_controlType != eControlType.Swipe)
        {
            return;
        }

        Vector3 newDir = Vector3.zero;
        switch( direction )
        {
            case FingerGestures.SwipeDirection.Left:
                newDir = new Vector3(-1.0f, 0.0f, 0.0f);
                break;
            case FingerGestures.SwipeDirection.Right:
                newDir = new Vector3(1.0f, 0.0f, 0.0f);
                break;
            case FingerGestures.SwipeDirection.Up:
                newDir = new Vector3(0.0f, 0.0f, 1.0f);
                break;
            case FingerGestures.SwipeDirection.Down:
                newDir = new Vector3(0.0f, 0.0f, -1.0f);
                break;
        }

        m_travelDir = newDir;
    }

	void FlowInput()
	{
		if (m_bNGUIFellthrough)
		{					
			if (Input.GetMouseButton(0))
			{
				Vector3 mousePos = Input.mousePosition;
				// Screen Y moves into Z, so directions lie in the XZ ground plane. The 100
				// threshold is squared pixels, meaning moves of 10 pixels or more.
				mousePos.z = mousePos.y;
				mousePos.y = 0.0f;

				if (!m_bLastPosValid)
				{
					m_bLastPosValid = true;
					m_lastInputPos = mousePos;
				}
				else
				{	
					// this is what controls how fast the mouse must move to generate a new direction
					if ((mousePos - m_lastInputPos).sqrMagnitude > 100.0f)
					{
						m_travelDir = (mousePos - m_lastInputPos).normalized;
						m_lastInputPos = mousePos;
					}
				}
			}
			else
			{
				m_bLastPosValid = false;
			}
		}

		m_bNGUIFellthrough = false;
	}


	bool m_bDisableOldInput = false;

	bool CircleInput()
	{
        if (!m_bNGUIFellthrough)
        {
            // Returning true on frames with no pass-through keeps Update from clearing the latched
            // scheme between NGUI events.
            return true;
        }

        if (m_lastControlType != eControlType.Circle && m_lastControlType != eControlType.None)
        {
            return false;
        }

        if (Input.GetMouseButton(0))
        {
            int width = Screen.width;
            int height = Screen.height;

            Vector3 center = new Vector3(width/2, 0.0f, height/2);
            Vector3 mousePos = Input.mousePosition;

            // A new press is claimed only at or above center minus width/4.5. On 1024x768 the
            // center is 384 and 1024/4.5 is about 227.6, so presses at y of about 156.4 or higher
            // count.
            if (m_lastControlType == eControlType.Circle || mousePos.y >= (center.z - width / 4.5))
            {
                m_lastControlType = eControlType.Circle;

                mousePos.z = mousePos.y;
                mousePos.y = 0.0f;

                // A 10 pixel dead zone around the screen centre leaves the direction unchanged.
                if ((mousePos - center).sqrMagnitude > 100.0f)
                {
                    if (m_controlType == eControlType.CircleInverse)
                    {
                        m_travelDir = (center - mousePos).normalized;
                    }
                    else
                    {
                        m_travelDir = (mousePos - center).normalized;
                    }
                }
                return true;
            }
        }

        return false;
	}

    bool ThumbAreaInput()
    {
        if (!m_bNGUIFellthrough)
        {
            return true;
        }

        if (m_lastControlType != eControlType.ThumbArea && m_lastControlType != eControlType.None)
        {
            return false;
        }

        if (Input.GetMouseButton(0))
        {
            Vector3 center = MonoSingleton<HUDViewModel>.Instance.m_thumbAreaLoc.position;
            // The thumb area's world position is projected through the HUD camera, then its Y
            // moves into Z to compare with the mouse.
            Vector3 screenCenter = MonoSingleton<InGameHUDControl>.Instance.m_uiCamera.camera.WorldToScreenPoint(center);
            screenCenter.z = screenCenter.y;
            screenCenter.y = 0.0f;
            Vector3 mousePos = Input.mousePosition;

            // A new press is claimed only at or below 1.75 times the thumb centre's screen Y; a
            // centre at y = 100 accepts presses up to 175.
            if (m_lastControlType == eControlType.ThumbArea || mousePos.y <= (screenCenter.z * 1.75f))
            {
                m_lastControlType = eControlType.ThumbArea;

                mousePos.z = mousePos.y;
                mousePos.y = 0.0f;

                if ((mousePos - screenCenter).sqrMagnitude > 100.0f)
                {
                    m_travelDir = (mousePos - screenCenter).normalized;
                }
                return true;
            }
        }

        return false;
    }

    public void OverrideInput(Vector3 dir)
    {
        m_travelDir = dir;
    }
	
	void Update () 
	{
		if (!MonoSingleton<LevelSetup>.Exists() || !MonoSingleton<LevelSetup>.Instance.IsLevelLive || !MonoSingleton<HUDViewModel>.Exists())
        {
			return;
        }

		if (m_playerVIP.m_currHealth <= 0.0f)
		{
			return;
		}

        MonoSingleton<HUDViewModel>.Instance.Context.UseThumbArea = (m_controlType == eControlType.ThumbArea);
        
        // Thumb steering goes first. When it declines, circle steering is tried unless disabled,
        // and if both decline the latch is cleared for the next press.
        if (!ThumbAreaInput())
        {
            if (m_bDisableOldInput || !CircleInput())
            {
                m_lastControlType = eControlType.None;
            }
        }

		m_bNGUIFellthrough = false;

		bool up = Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W);
		bool down = Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S);
		bool left = Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A);
		bool right = Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D);
		
		// Edge-triggered: only keys newly pressed this frame change direction. If several start
		// together, the order is up, down, left, right.
		if (up && !lastUp)
		{
			m_travelDir = new Vector3(0.0f, 0.0f, 1.0f);
		}
		else if (down && !lastDown)
		{
			m_travelDir = new Vector3(0.0f, 0.0f, -1.0f);
		}
		else if (left && !lastLeft)
		{
			m_travelDir = new Vector3(-1.0f, 0.0f, 0.0f);
		}
		else if (right && !lastRight)
		{
			m_travelDir = new Vector3(1.0f, 0.0f, 0.0f);
		}

        // The HUD arrow angle comes from the yaw of the X-mirrored direction, stored as Z minus
        // 90. Travel (0,0,1) gives yaw 0 and Z = -90. Travel (1,0,0) mirrors to yaw 270 and gives
        // Z = 180.
        Vector3 playerDir = m_travelDir;
        playerDir.x = -playerDir.x;
        Vector3 eul = Quaternion.LookRotation(playerDir).eulerAngles;
        eul.z = eul.y - 90;
        eul.y = 0;
        MonoSingleton<HUDViewModel>.Instance.Context.MoveDirection = eul;

        lastUp = up;
		lastDown = down;
		lastLeft = left;
		lastRight = right;

        // Skip powerup with space button (until it can be done through the UI button something)
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Space first dismisses an open powerup slot; only when none is open does it apply the
            // current powerup.
            if (MysteryBox.s_powerupSlotActive)
            {
                MysteryBox.s_powerupSlotActive = false;
            }
            else if (PowerupBase.s_currentPowerup != null)
            {
                PowerupBase.s_currentPowerup.Apply();
            }
        }

        if (Input.GetButtonDown("Pause"))
        {
            MonoSingleton<InGameHUDControl>.Instance.OnMenuButtonPressed();
        }
	}
	
	Vector3 NavDirectFunc()
	{
		// Rotates the stored direction by SkyCam's Camrot about the vertical axis before the
		// follower uses it.
		return Quaternion.Euler(0.0f, MonoSingleton<SkyCam>.Instance.Camrot, 0.0f) * m_travelDir;
	}
	
	void OnPress (bool isDown)
	{
		// NGUI calls this on the fallThrough object, both on press and on release, marking the
		// frame for pointer steering.
		m_bNGUIFellthrough = true;
	}
	
	void OnDrag (Vector2 delta)
	{
		m_bNGUIFellthrough = true;
	}
}
