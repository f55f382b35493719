/*
 * Overhead camera singleton. Start sets the FOV for the device orientation, places the camera at
 * the level's top centre turned in 90-degree steps by level index, and then either disables the
 * cameras for menus or starts the level. Update follows VIP 0 on x and z with a short shake
 * offset, holds the camera above the entry point when there is no control, and rises once the area
 * ends. PanCamera and PanCameraHeight are coroutines that accelerate and brake toward a goal;
 * while m_targetTransform is set, the VIP follow is suspended until ClearTarget clears it.
 */
using UnityEngine;
using System.Collections;

public class SkyCam : MonoSingleton<SkyCam>
{
    public float m_landscapeFOV = 35.0f;
    public float m_portraitFOV = 52.0f;
    public GameObject[] m_otherThingsToRotate;
    public MiniMapCam m_miniMapCamera;

    public GameObject m_rageFXPrefab;

    [HideInInspector]
    public float            m_heightRatio { get; private set; }

    [HideInInspector]
    public float            m_hudHeightRatio { get; private set; }

    public Transform        m_audioListener;
    public float Camrot { get; private set; }

	private float m_lerpTimer;

    void Start()
    {
        m_heightRatio = 1.0f;
        m_hudHeightRatio = 1.0f;

        // Applying the current orientation once before subscribing covers the state at load; later
        // switches arrive through the event, which OnDestroy unsubscribes from.
        OnOrientationChange( AutoCreatedSingleton<MobileDeviceUtil>.Instance.IsPortrait );
        AutoCreatedSingleton<MobileDeviceUtil>.Instance.m_SwitchOrientationEvent += OnOrientationChange;

        if ( LevelSetup.Instance != null )
        {
            // Go to corner of the map for main menu
            Vector3 cameraPos = LevelSetup.Instance.LevelTopCenter;
            transform.position = cameraPos;
            // Spin camera so it faces towards the center of level, don't do this if we're in the tutorial
            if(!LevelSetup.Instance.m_isTutorial) {
                // For example, level 6 gives 6 % 4 = 2, a yaw of 180 degrees, and a pitch of 90
                // points the camera straight down.
                int rotations = ProgressionManager.Instance.GetCurrentLevel() % 4;
                float rot = 90 * rotations;
                Camrot = rot;
                transform.rotation = Quaternion.Euler(90, rot, 0);
                foreach(GameObject thingToRotate in m_otherThingsToRotate) {
                    thingToRotate.transform.rotation = transform.rotation;
                }
            }

            // Check if we are the main menu
            if ( (MainMenuControl.Exists() && MainMenuControl.Instance.IsActive) || SplashScreen.s_isUp )
            {
                // Disable camera
                EnableCameras( false );
            }
            else
            {
                LevelSetup.Instance.ManualStart();
            }
        }

        // Captures the shake values from the field initializers so that OnShakeCam can restart a
        // shake with them.
        m_initialAmplitude = m_shakeAmplitude;
        m_initialFrequency = m_shakeFrequency;
        m_initialDuration = m_shakeDuration;
    }

    private void OnDestroy()
    {
        AutoCreatedSingleton<MobileDeviceUtil>.Instance.m_SwitchOrientationEvent -= OnOrientationChange;
    }

    private void OnOrientationChange( bool bPortrait )
    {
        if ( bPortrait )
        {
            camera.fov = m_portraitFOV;
        }
        else
        {
            camera.fov = m_landscapeFOV;
        }
    }

    public void EnableCameras( bool bEnable )
    {
        camera.enabled = bEnable;
        EnableMinimap( bEnable );
        m_audioListener.gameObject.SetActive( bEnable );
    }

    public void EnableMinimap( bool bEnable )
    {
    }

    // Here's where we follow our lead VIP.
    public void Update()
    {
		Vector3 newPos;
		if (LevelSetup.Exists() && !LevelSetup.Instance.AreaEnded) {
			// Follow mode applies while the player has control or the level has no entry point;
			// otherwise the else branch below holds the camera over the entry.
			if (LevelSetup.Instance.HasControl || LevelSetup.Instance.m_entry == null) {
				m_shakeTimer += Time.deltaTime;
				if (m_shakeTimer > m_shakeDuration) {
					m_shakeCamValues = Vector3.zero;
				} else {
					// The shake offset is a cosine on x and z whose amplitude fades by cos(t /
					// duration × π/2): with the default 0.2 s, the amplitude at t = 0.1 is about
					// 0.7 × 0.71 ≈ 0.49.
					m_shakeCamValues = new Vector3 (m_shakeAmplitude.x * Mathf.Cos (m_shakeTimer * 2f * Mathf.PI * m_shakeFrequency.x), 0f, m_shakeAmplitude.z * Mathf.Cos (m_shakeTimer * 2f * Mathf.PI * m_shakeFrequency.z));
					m_shakeAmplitude = m_initialAmplitude * Mathf.Cos (m_shakeTimer / m_shakeDuration * Mathf.PI / 2f);
				}
				// While a pan coroutine has set m_targetTransform, this branch leaves the position
				// alone.
				if (m_targetTransform == null) {
					HumanVIP vip = LevelSetup.Instance.GetVIP (0);
					if(vip == null) { return; }
					Vector3 vipPos = vip.transform.position;
					newPos = transform.position;
					newPos.x = vipPos.x + m_shakeCamValues.x;
					newPos.z = vipPos.z + m_shakeCamValues.z;
					// For 0.5 s after the entry hold ends, the camera eases toward the VIP,
					// closing a fraction of Time.deltaTime × 6 of the gap each frame instead of
					// jumping.
					if (m_lerpTimer > 0f) {
						m_lerpTimer -= Time.deltaTime;
						newPos = Vector3.Lerp (transform.position, newPos, Time.deltaTime * 6f);
					}
					transform.position = newPos;
					// The audio listener sits at the VIP's height while the camera keeps its own
					// height.
					newPos.y = vipPos.y;
					m_audioListener.position = newPos;
				}
			} else {
				newPos = LevelSetup.Instance.m_entry.transform.position;
				newPos.y = transform.position.y;
				transform.position = newPos;
				m_lerpTimer = 0.5f; // lerpTime
			}
		} else {
			newPos = transform.position;
			// After the area ends, the camera eases up toward a height of 80, or 50 when the
			// player's health is 0 or less.
			if (LevelSetup.Instance.GetPlayer().m_currHealth > 0) {
				newPos.y = Mathf.Lerp (newPos.y, 80f, Time.deltaTime * 6f);
			} else {
				newPos.y = Mathf.Lerp (newPos.y, 50f, Time.deltaTime * 6f);
			}
			transform.position = newPos;
		}
    }

    /// <summary>
    /// Pans the camera on x and z to trans, hiding the HUD panel during the pan and showing it
    /// again afterwards only if it was showing before. PanCamera itself never clears
    /// m_targetTransform, so Update keeps the camera still until ClearTarget runs.
    /// </summary>
    public IEnumerator PanCamera( Transform trans, bool timeScaleAffected ) {
        //Disable this so it doesn't clutter the screen while panning, but remember whether it was enabled or not
        bool hudPanelActive = InGameHUDControl.Exists() && InGameHUDControl.Instance.m_mainHUDPanel.activeInHierarchy;
        if(hudPanelActive) {
            InGameHUDControl.Instance.m_mainHUDPanel.SetActive(false);
        }

        m_targetTransform = trans;

        float camSpeed = 0f;
        System.DateTime lastTime = System.DateTime.Now;
        Vector3 lastTransPos = trans == null ? transform.position : trans.position;

        while(true) {
            yield return 0;

            float dt;
            if(timeScaleAffected) {
                dt = Time.deltaTime;
            }
            else {
                // Unscaled mode measures wall-clock time so the pan still runs at a time scale of
                // 0; capping each step at 0.02 s keeps a stall from producing one large jump.
                System.DateTime newTime = System.DateTime.Now;
                dt = (float) (newTime - lastTime).TotalSeconds;
                lastTime = newTime;
                if(dt > 0.02f) {
                    dt = 0.02f;
                }
            }

            Vector3 curPos = transform.position;
            Vector3 targetPos;
            // If trans is destroyed mid-pan, the pan finishes at the last position seen.
            if(trans == null) {
                // object is gone, pan to the last known position
                targetPos = lastTransPos;
            }
            else {
                targetPos = trans.position;
                lastTransPos = trans.position;
            }

            // Braking distance is v² / (2a): at the speed cap of 600 and an acceleration of 800 it
            // is 225 units, so braking starts once the remaining flat distance drops under 225.
            float slowDistSlowDown = camSpeed * camSpeed / camAccel / 2f;
            Vector3 diff = targetPos - curPos;
            diff.y = 0f;
            float diffMagSq = diff.sqrMagnitude;

            // If getting closer to target and need to slow down...
            if(diffMagSq < slowDistSlowDown * slowDistSlowDown) {
                camSpeed -= camAccel * dt;
            }
            // else if have not passed speed limit, speed it up!
            else if(camSpeed < maxCamSpeed) {
                camSpeed += camAccel * dt;
                if(camSpeed > maxCamSpeed) {
                    camSpeed = maxCamSpeed;
                }
            }

            float distCovered = camSpeed * dt;
            // The pan ends with a snap when braking has pushed the speed below zero, when the next
            // step would overshoot, or when the target is within 0.01 units (snapDistSq is
            // 0.0001).
            if(camSpeed < 0f || diffMagSq < distCovered * distCovered || diffMagSq < snapDistSq) {
                curPos.x = targetPos.x;
                curPos.z = targetPos.z;
                transform.position = curPos;
                break;
            }
            else {
                curPos.x += diff.normalized.x * distCovered;
                curPos.z += diff.normalized.z * distCovered;
                transform.position = curPos;
            }
        }

        //Reenable the HUD
        if(hudPanelActive) {
            InGameHUDControl.Instance.m_mainHUDPanel.SetActive(true);
        }
    }

    /// <summary>
    /// When instant or with no VIP, the follow resumes at once; otherwise the camera first pans
    /// back to VIP 0, so following starts from where it already is.
    /// </summary>
    public IEnumerator ClearTarget( bool instant, bool timeScaleAffected = true ) {
        HumanVIP vip = LevelSetup.Instance.GetVIP( 0 );
        if ( instant || vip == null )
        {
            m_targetTransform = null;
        }
        else
        {
            yield return StartCoroutine(PanCamera( vip.transform, timeScaleAffected ));
            m_targetTransform = null;
        }
    }

    /// <summary>
    /// Moves only the y coordinate to toHeight with the same speed profile as PanCamera, snapping
    /// within 0.01 units; it does not touch m_targetTransform.
    /// </summary>
    public IEnumerator PanCameraHeight( float toHeight, bool timeScaleAffected = true ) {
        float camSpeed = 0f;
        System.DateTime lastTime = System.DateTime.Now;

        while ( true )
        {
            yield return 0;

            float dt;
            if ( timeScaleAffected )
            {
                dt = Time.deltaTime;
            }
            else
            {
                System.DateTime newTime = System.DateTime.Now;
                dt = (float)(newTime - lastTime).TotalSeconds;
                lastTime = newTime;
                if ( dt > 0.02f )
                {
                    dt = 0.02f;
                }
            }

            Vector3 curPos = transform.position;
            Vector3 targetPos = curPos + new Vector3( 0f, toHeight - curPos.y, 0f );

            float slowDistSlowDown = camSpeed * camSpeed / camAccel / 2f;
            float diff = Mathf.Abs( toHeight - curPos.y );

            // If getting closer to target and need to slow down...
            if ( diff < slowDistSlowDown )
            {
                camSpeed -= camAccel * dt;
            }
            // else if have not passed speed limit, speed it up!
            else if ( camSpeed < maxCamSpeed )
            {
                camSpeed += camAccel * dt;
                if ( camSpeed > maxCamSpeed )
                {
                    camSpeed = maxCamSpeed;
                }
            }

            float distCovered = camSpeed * dt;
            // If we've crossed the line or close enough, snap ourselves to the destination
            if ( camSpeed < 0f || diff < Mathf.Abs( distCovered ) || diff < 0.01f )
            {
                curPos.y = toHeight;
                transform.position = curPos;
                break;
            }
            else
            {
                curPos.y += Mathf.Sign( toHeight - curPos.y ) * distCovered;
                transform.position = curPos;
            }
        }
    }

    public void OnRage()
    {
        // Parented to the camera 60 units along its local z, so the effect moves with the camera.
        GameObject fx = Instantiate( m_rageFXPrefab, transform.position, Quaternion.identity ) as GameObject;
        fx.transform.parent = transform;
        fx.transform.localPosition = new Vector3( 0f, 0f, 60f );
    }

    public Transform    m_targetTransform;

	private Vector3 m_shakeAmplitude = new Vector3(0.7f, 0f, 0.7f);
	private Vector3 m_shakeFrequency = new Vector3(8f, 0f, 8f);
	private Vector3 m_shakeCamValues = new Vector3 (0f, 0f, 0f);	
	private float m_shakeDuration = 0.2f;
	
	protected Vector3 m_initialPosition;
	protected Vector3 m_initialAmplitude;
	protected Vector3 m_initialFrequency;
	protected float m_initialDuration;
	protected float m_shakeTimer = 0f;

	/// <summary>
	/// Resetting the timer to 0 plays a new shake the next time Update runs its follow branch.
	/// </summary>
	public void OnShakeCam()
	{		
		//setup the cam shake
		m_shakeAmplitude = m_initialAmplitude;
		m_shakeFrequency = m_initialFrequency;
		m_shakeDuration = m_initialDuration;  
		m_shakeTimer = 0f;
	}

    /// <summary>
    /// Acceleration and speed cap shared by both pan coroutines; snapDistSq is a squared distance.
    /// </summary>
    private float camAccel = 800f;
    private float maxCamSpeed = 600f;
    private float snapDistSq = 0.0001f;
}
