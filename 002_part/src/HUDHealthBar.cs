using UnityEngine;

// Health bar linked to a unit, kept parented to the HUD.
public class HUDHealthBar : MonoBehaviour
{
	public UnitBase m_unit;
 
	public float m_yMinOffset = 2.0f;
	public float m_yOffset = 10;
  
	private SkyCam m_gameCamera;
	private Vector2 m_maxBarSize;
	private Vector2 m_minBarSize;
	private float m_upgradeBarHeightRatio;
	
	private float m_lastCamRatio = -1;
	
  	void Awake()
	{
		if (HUDManager.Hud != null)
		{
			// The bar lives in HUD space rather than following the unit's transform.
			transform.parent = HUDManager.Hud.transform; // parent to hud in awake
		}
		else
		{
			Debug.Log("WARNING: creating a healthbar w/ no existing hudmanager!");
		}
		
		// Reparenting keeps world rotation, so local rotation is reset to line up with the HUD.
		transform.localRotation = Quaternion.identity; // clear out any rotation from the hud parent
 	}
	
	void Start()
	{
	}
  
	public void SetLinkedUnit(UnitBase unit)
	{
		m_unit = unit;
	}
	
	
  // order changed - was updated, now late-updated since some things set their position in update.. doesn't really matter since is parented to HUD.
  	public void LateUpdate()
	{
		if (HUDManager.Hud == null)
			return;
		
		// Re-attaches the bar if its parent has been cleared, for example when it was created
		// before a HUD existed.
		if (transform.parent == null) {
	
			transform.parent = HUDManager.Hud.transform;
			transform.localRotation = Quaternion.identity; // clear out any rotation from the hud parent
		}
		
		
		
	
		if (m_gameCamera == null)
		{
			// The camera is looked up once and the frame is skipped; later frames return here
			// immediately.
			m_gameCamera = FindObjectOfType(typeof(SkyCam)) as SkyCam;
			return;
		}
	}
}
