/*
 * Runs a rotating in-game banner: a list of image URLs with matching click actions, advanced every
 * m_adRotation seconds of real time while the object is active. The lists come from A/B test data
 * or a downloaded key-value config, and either source triggers an immediate SelectAd. SelectAd
 * downloads the current image through the required WWWTexture or hands off to the bridge banner.
 * OnClicked routes the current action to a URL or to ms_OnHandleAction, and analytics are logged
 * for each show and click.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// JALVANEXBanner - singleton resource in game banner, for use as in game ad.
///
/// \ingroup types_managers
///
[ RequireComponent( typeof( WWWTexture ) ) ]
public class JALVANEXBanner : SingletonResource<JALVANEXBanner>
{
    /// action to handle when clicked, pass a non-empty string to override
    public static Action<string> ms_OnHandleAction;

    /// time between ad rotation
    public float m_adRotation = 20.0f;

    /// index of the current url
    private int m_urlIdx = -1;
    private string[] m_imageUrls;
    /// <summary>
    /// Parallel to m_imageUrls and read with the same m_urlIdx, so it must be at least as long.
    /// </summary>
    private string[] m_customActions;


    /// <summary>
    /// m_timer accumulates real seconds since the last rotation; m_lastTime holds the last sample
    /// of Time.realtimeSinceStartup.
    /// </summary>
    private float m_lastTime = 0.0f;
    private float m_timer = 0.0f;

    /// <summary>
    /// Creates the instance on first use and hides the bridge banner before showing or hiding this
    /// one.
    /// </summary>
    public static void ShowBanner( bool bShow )
    {
        // first check if the banner exists/create it
        if ( !JALVANEXBanner.Exists() )
            JALVANEXBanner.CreateInstance();

        // turn off the duplex instance
        JALVANEXMetroBridge.Instance.ShowBannerAdDuplex( false );
        
        // enable/disable it
        JALVANEXBanner.Instance.gameObject.SetActive( bShow );
		
		// Re-runs screen placement for the banner and its children each time visibility changes.
		JALVANEXBanner.Instance.GetComponent<EZScreenPlacement>().PositionOnScreenRecursively();
    }

    /// <summary>
    /// Starts inactive, so nothing rotates until ShowBanner enables it.
    /// </summary>
    void Awake()
    {
        // register for AB test
        RRGABTestManager.Instance.RegisterForABData( ApplyABTestData );
        // start off inactive
        gameObject.SetActive( false );
    }

    void OnEnable()
    {
        // Resetting the sample keeps time spent disabled out of m_timer. If the timer is within 5
        // seconds of rotating (15 of the default 20), or was set to float.MaxValue by SelectAd,
        // the next ad is selected right away.
        m_lastTime = Time.realtimeSinceStartup;
        // upon reenabling, check the timer
        if ( m_timer >= m_adRotation - 5.0f )
            SelectAd();
    }

    void Update()
    {
        // Uses real time since startup, so rotation continues while game time is paused or scaled.
        m_timer += Time.realtimeSinceStartup - m_lastTime;

        // when timer is exceeded
        if ( m_timer >= m_adRotation )
            SelectAd();

        m_lastTime = Time.realtimeSinceStartup;
    }

    protected void OnClicked()
    {
        var loadEvent = new Dictionary<string, string>();
        loadEvent[ "loc" ] = Application.loadedLevelName;
        if ( m_urlIdx >= 0 && m_urlIdx < m_customActions.Length )
        {
            loadEvent[ "dest" ] = m_customActions[ m_urlIdx ];
            JALVANEXAnalytics.LogEventWithParameters( "JALVANEXBannerClicked", loadEvent );
            // An action containing ':' is treated as a URL and opened; other actions go to
            // ms_OnHandleAction. Without a valid index, the click is logged as default and the
            // handler receives an empty string.
            if ( m_customActions[ m_urlIdx ].Contains( ":" ) )
            {
                Application.OpenURL( m_customActions[ m_urlIdx ] );
                return;
            }
            if ( ms_OnHandleAction != null )
            {
                ms_OnHandleAction( m_customActions[ m_urlIdx ] );
                return;
            }
        }

        loadEvent[ "dest" ] = "default";
        JALVANEXAnalytics.LogEventWithParameters( "JALVANEXBannerClicked", loadEvent );
        if ( ms_OnHandleAction != null )
            ms_OnHandleAction( string.Empty );
    }

    private void SelectAd()
    {
        // if object is not active, error - give up
        if ( !gameObject.activeInHierarchy )
        {
            // Makes the next OnEnable select an ad immediately.
            m_timer = float.MaxValue;
            return;
        }

        var loadEvent = new Dictionary<string, string>();
        loadEvent[ "loc" ] = Application.loadedLevelName;

        m_timer = 0.0f;
        // do next url
        if ( m_imageUrls != null && m_imageUrls.Length > 0 )
        {
            // The first selection uses index 0, and later ones wrap: with 3 URLs, the order is 0,
            // 1, 2, 0.
            if ( m_urlIdx < 0 )
                m_urlIdx = 0;
            else
                m_urlIdx = ( m_urlIdx + 1 ) % m_imageUrls.Length;

            // turn on special duplex
            if ( m_customActions[ m_urlIdx ] == "adduplex" )
            {
                // This action shows the bridge banner and deactivates this one instead of loading
                // an image.
                JALVANEXMetroBridge.Instance.ShowBannerAdDuplex( true );
                gameObject.SetActive( false );
            }
            else if ( m_imageUrls[ m_urlIdx ].StartsWith( "http" ) )
                GetComponent<WWWTexture>().Download( m_imageUrls[ m_urlIdx ] );
            else
                GetComponent<WWWTexture>().ResetTexture();

            loadEvent[ "dest" ] = m_customActions[ m_urlIdx ];
        }
        else
        {
            loadEvent[ "dest" ] = "default";
        }

        JALVANEXAnalytics.LogEventWithParameters( "JALVANEXBannerShown", loadEvent );
    }

    /// <summary>
    /// Fetches a key-value config from url through a new WWWProcessor object; the reply arrives in
    /// OnSimpleKVP.
    /// </summary>
    public void DownloadSimpleCfg( string url )
    {
        var go = new GameObject();
        var proc = go.AddComponent<WWWProcessor>();
        proc.GetURL( url, OnSimpleKVP, 0.0f );
    }

    void OnSimpleKVP( bool bSuccess, string data )
    {
        if ( bSuccess )
        {
            // The parser fills both lists, replacing the current ones; a failed download leaves
            // them unchanged.
            SimpleLineKVPParser.ParseKVPKeysValues( data, out m_imageUrls, out m_customActions );
            SelectAd();
        }
    }

    private void ApplyABTestData()
    {
        Dictionary<string, string> data = RRGABTestManager.Instance.GetTestData( "JALVANEXBanner" );
        if ( data != null )
        {
            if ( data.ContainsKey( "description" ) && data.ContainsKey( "action" ) )
            {
                // Both keys must be present, and each value is split on '|' into parallel lists.
                m_imageUrls = data[ "description" ].ToString().Split( '|' );
                m_customActions = data[ "action" ].ToString().Split( '|' );
            }

            // Runs whenever test data exists, even if the lists were not replaced, which restarts
            // the rotation timer.
            SelectAd();
        }
    }

}
