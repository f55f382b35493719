/*
 * Shows or hides an NGUI panel with a 0.3-second scale tween that ignores time scale. Showing
 * activates the panel and grows it from 0.001 to full size. Hiding shrinks an active panel and
 * then calls DeactivateMe, so that component is added to the panel if it is missing.
 */
using UnityEngine;

public class JALVANEXMenuTools : MonoBehaviour {
		
	//-----
	public static void ZoomSetActive( GameObject panel, bool bOn )
	{
		if( bOn )
		{
			NGUITools.SetActive( panel, true );
			
			panel.transform.localScale = Vector3.one * 0.001f;
			
			iTween.ScaleTo( panel, iTween.Hash("scale", Vector3.one, "time", 0.3f, "ignoretimescale", true) );
		}
		else
		{
			if( NGUITools.GetActive( panel ) )
			{
				JALVANEXMenuTools tools = panel.GetComponent<JALVANEXMenuTools>();
				if( tools == null )
				{
					tools = panel.AddComponent<JALVANEXMenuTools>();
				}
				
				iTween.ScaleTo( panel, iTween.Hash("scale", Vector3.one * 0.001f, "time", 0.3f, "oncomplete", "DeactivateMe", "oncompletetarget", panel, "ignoretimescale", true ) );
			}
		}
	}
	
	public void DeactivateMe()
	{
		this.gameObject.SetActive( false );
	}
}
