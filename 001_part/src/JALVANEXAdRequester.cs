/*
 * Shows the ad for m_adLocation through the shared ad manager while this component is enabled, and
 * hides it when disabled.
 */
using UnityEngine;

public class JALVANEXAdRequester : MonoBehaviour
{
	public string m_adLocation;
	
	protected virtual void OnEnable()
	{
		Debug.Log( "JALVANEXAdRequester: " + m_adLocation + " on", "AD" );
		
		AutoCreatedSingleton<JALVANEXAdManager>.Instance.ShowAd( m_adLocation, true, false );
	}
	
	protected virtual void OnDisable()
	{
		Debug.Log( "JALVANEXAdRequester: " + m_adLocation + " off", "AD" );
		
		// Unlike OnEnable, only hides the ad when a manager instance already exists.
		if ( AutoCreatedSingleton<JALVANEXAdManager>.Exists() )
		{
			AutoCreatedSingleton<JALVANEXAdManager>.Instance.ShowAd( m_adLocation, false, false );
		}
	}
}
