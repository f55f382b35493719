/*
 * Resizes the menu's UI camera and root height when orientation changes, with the filler camera
 * active only in landscape. Portrait uses a full-screen camera without the viewport and grows the
 * root height for screens narrower than 2:3. Landscape grows both root height and camera scale for
 * screens wider than 3:2.
 */
using UnityEngine;

public class MainMenuOrientate : UIOrientate
{
	public GameObject m_FillerCameraObject;
	public GameObject m_sideNav;
    public GameObject m_bottomNav;
	public UIAnchor[] m_anchorsToModify;
	public float m_anchorScale = 1.25f; //amount to scale up
	public float m_anchorCenterYOffset = -0.07f; //NGUI Unit
	public float m_anchorBottomYOffset = 0.14f; //NGUI Unit
	
	protected override void OnChangeOrientation(bool bPortrait)
	{
		NGUITools.SetActive(m_FillerCameraObject, !bPortrait);
		
		// device resolution
		int currentHeight = AutoCreatedSingleton<MobileDeviceUtil>.Instance.OrientedHeight;
		int currentWidth = AutoCreatedSingleton<MobileDeviceUtil>.Instance.OrientedWidth;
		float currentAspect = (float)currentWidth/(float)currentHeight;
		if (bPortrait)
		{
			m_UICamera.rect = new Rect(0,0,1,1);
			m_UICamera.GetComponent<UIViewport>().enabled= false;
			
			m_UICamera.transform.localScale=Vector3.one;
			m_UICamera.orthographicSize = 1f;


			// For 1080 by 1920, the aspect is 0.5625 and the ratio is about 1.185, so manualHeight
			// grows by that factor; at 2:3 or wider it stays 1.
			float ratioScale = Mathf.Max(1,2f/3f /  currentAspect);	
			m_mainRoot.manualHeight = Mathf.RoundToInt(this.manualHeight  * ratioScale);
		}
		else
		{
			//change UI root scaling
			float ratio1to1 = currentAspect / 1.5f;
            ratio1to1 = Mathf.Max(ratio1to1, 1);		
			
			m_mainRoot.manualHeight = Mathf.RoundToInt(this.manualHeight * ratio1to1);
			// For 1920 by 1080, the aspect is 1.778 and the ratio is about 1.185, giving a camera
			// scale of about 1.48.
			m_UICamera.transform.localScale = Vector3.one * m_anchorScale * ratio1to1;
			m_UICamera.GetComponent<UIViewport>().enabled= true;
		}
	}	
	
}
