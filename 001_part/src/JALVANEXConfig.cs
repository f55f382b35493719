using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the game's remote configs (JSON, TMS, XML). DownloadCfg fetches m_cfgURL through WWW; a
/// failed download uses the fallback config shipped with the game instead. Either way the subclass
/// turns the text into m_data in ProcessCfg, and the listeners registered for updates are told.
/// </summary>
public class JALVANEXConfig : MonoBehaviour
{
	/// the config shipped with the game, used until (or instead of) a download
	public TextAsset m_fallbackCfg;

	public string m_cfgURL;
	public Dictionary<string, object> m_data;

	private Action<JALVANEXConfig> m_onUpdated;

	public void RegisterForUpdates( Action<JALVANEXConfig> onUpdated )
	{
		m_onUpdated += onUpdated;
	}

	public void UnregisterForUpdates( Action<JALVANEXConfig> onUpdated )
	{
		m_onUpdated -= onUpdated;
	}

	public Dictionary<string, object> GetData()
	{
		return m_data;
	}

	public void UseFallbackCfg()
	{
		if ( m_fallbackCfg != null )
		{
			ProcessCfg( m_fallbackCfg.text );
		}
	}

	public virtual void DownloadCfg( string url )
	{
		m_cfgURL = url;
		StartCoroutine( DownloadCfg_impl() );
	}

	protected virtual IEnumerator DownloadCfg_impl()
	{
		WWW www = new WWW( m_cfgURL );
		yield return www;

		if ( string.IsNullOrEmpty( www.error ) )
		{
			ProcessCfg( www.text );
		}
		else
		{
			Debug.LogWarning( "Config download failed: " + www.error + " / " + m_cfgURL, "Cfg" );
			UseFallbackCfg();
		}
	}

	/// <summary>
	/// Called once the subclass has read the text into m_data: applies the A/B tests and tells the
	/// listeners.
	/// </summary>
	protected virtual void ProcessCfg( string text )
	{
		ApplyABTests();

		if ( m_onUpdated != null )
		{
			m_onUpdated( this );
		}
	}

	protected virtual void ApplyABTests()
	{
	}
}
