using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class JALVANEXAnalytics : AutoCreatedSingleton<JALVANEXAnalytics>
{
	private string m_apiKey;

	public delegate void MetroFuncLogEvent( string s1, object dict, bool bTimed);
	public delegate void MetroFuncEndEvent(string s1, object dict);        
	public static JALVANEXMetroBridge.MetroFuncStringArg _metroStartSession;
	public static MetroFuncLogEvent _metroLogEvent;
	public static MetroFuncEndEvent _metroEndEvent;
	
	private SwrveSDK m_swrve = null;
    public static Action< Dictionary<string, string> > 	m_defaultFillDictionary = null;
	private int m_swrveID = 0;
	private string m_swrveKey = null;
	private Dictionary<string, string> m_queuedUserInfo;
	public enum ABStatus
    {
        None,
        Downloading,
        Done,
        Error
    }
    public ABStatus ABTestStatus
    {
        get;
        private set;
    }
    public static void StartSession( string apiKey )
	{
		AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_apiKey = apiKey;
#if METRO || MARMALADE
		// already started in NAppDelegate.m
#else
		FlurryAndroid.onStartSession( apiKey, false, false );
#endif
	}
	
	public bool IsSwrveOn
	{
		get
        {
            return m_swrve != null;
		}
	}
	
	public void SetSwrveInfo( int gameID, string key )
	{
		m_swrveID = gameID;
		m_swrveKey = key;
	}
	
	public void StartSwrve()
	{
		if ( m_swrveID == 0 || m_swrveKey == null )
		{
            UnityEngine.Debug.LogError( "Tried to start swrve with no game info" );
			return;
		}
		m_swrve = new SwrveSDK();

        Swrve.Helpers.SwrveHelper.Verbose = JALVANEXMiscTools.IsQABuild();
		
		Swrve.SwrveConfig config = new Swrve.SwrveConfig();
		config.AppVersion = JALVANEXMiscTools.GetBundleVersion() + JALVANEXCrossPlatformCfg.GetValue("disttag" );
        config.Language = Language.CurrentLanguage().ToString();

		if ( JALVANEXStoreKit.m_bUseAmazon )
		{
			config.AppStore = "amazon";
		}
		
		m_swrve.Init( this, m_swrveID, m_swrveKey, config );
        m_swrve.m_onBufferFullEvent += HandleSwrveBufferFull;
		
		m_swrve.LoadFromDisk();
        m_swrve.SessionStart();
        m_swrve.GetUserResources(HandleSwrveABTestsReady, HandleOnABTestsError);
        ABTestStatus = ABStatus.Downloading;

		if ( m_queuedUserInfo != null )
		{
			LogUserInfo( m_queuedUserInfo );
		}
		m_queuedUserInfo = null;
       
		Debug.Log( "Swrve started", "Swrve" );
    }

	private void HandleSwrveBufferFull()
	{
		PushEvents();
	}

	private void HandleSwrveABTestsReady( Dictionary<string, Dictionary<string, string>> in_data, string abTestCandidate )
	{
		if ( in_data != null )
		{
			Debug.Log( "new ab test data deployed", "Swrve" );
			AutoCreatedSingleton<RRGABTestManager>.Instance.ReceiveABTestData( in_data );
		}
		ABTestStatus = ABStatus.Done;
	}

	private void HandleOnABTestsError( Exception e )
	{
		UnityEngine.Debug.LogError( "AB TEST receive error: " + e.Message );
		ABTestStatus = ABStatus.Error;
	}

	public static void PushEvents()
	{
		if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve != null )
		{
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.SendQueuedEvents();
		}
	}
		
	public void RegisterWithCfg( JALVANEXConfig inCfg )
	{
		m_cfg = inCfg;
		inCfg.RegisterForUpdates( UseXMLData );
	}
	
	void OnDestroy()
	{
		if ( m_cfg != null )
		{
			m_cfg.UnregisterForUpdates( UseXMLData );
		}	
	}
	JALVANEXConfig m_cfg;

    void UseXMLData(JALVANEXConfig cfg)
	{
		Dictionary<string, object > dict = cfg.GetData();

		if ( dict == null)
		{
			return;
		}

		object useSwrveObj = null;

		if ( dict.ContainsKey("analytics") )
		{
			Dictionary<string, object > analyticsDict = dict["analytics"] as Dictionary<string, object>;
			if ( analyticsDict != null )
			{
				analyticsDict.TryGetValue( "bUseSwrve", out useSwrveObj );
			}
		}
		
		bool bUseSwrve = useSwrveObj != null && (((double)useSwrveObj) > 0);
		if ( m_swrve == null && bUseSwrve == true )
		{
			StartSwrve();
		}
		else if ( m_swrve != null && bUseSwrve == false )
		{
			m_swrve = null;
		}
	}

	public static void UpdateUserStat( string key, int val )
	{
		int existing = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["metric_"+key].AsInt();
		existing += val;
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["metric_"+key].SetValue( existing );

		LogUserInfo( key, existing.ToString() );
	}

	public static void LogUserInfo( string key, string val )
	{
        Dictionary<string, string> tempDict = AutoCreatedSingleton<JALVANEXAnalytics>.Instance.tempDict;
		tempDict.Clear();
		tempDict[key] = val;
		LogUserInfo( tempDict );
	}
    Dictionary<string, string>  tempDict = new Dictionary<string, string>(1);
	
	public static void LogUserInfo( Dictionary<string, string> data )
	{
		if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve != null )
		{
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.UserUpdate( data );
			PushEvents();
		}
		else
		{
			if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_queuedUserInfo == null )
			{
				AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_queuedUserInfo = new Dictionary<string, string>( data );
			}
			else
			{
				foreach (KeyValuePair<string, string> kvp in data)
				{
					AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_queuedUserInfo[ kvp.Key ] = kvp.Value;
				}
			}
		}
	}
	
	public static void LogBuyItem( string itemName, Dictionary<string, string> data, int upgradeLevel, int cost, int currencyType, bool bSuspicious = false )
	{
		if ( data == null )
		{
			data = new Dictionary<string, string>();
		}
		data["upgLevel"] = upgradeLevel.ToString();
		data["cost"] = cost.ToString();
		data["currencyType"] = currencyType.ToString();

		if ( bSuspicious )
		{
			LogEventWithParameters( "Store.Bought_"+itemName+"_suspect", data, false, false );
		}
		else
		{
			LogEventWithParameters( "Store.Bought_"+itemName, data, false, true );
			if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve != null )
			{
				if ( currencyType >= 0 )
				{
					string currencyTypeString = Singleton<JALVANEXCurrency>.Instance.GetCurrencyName( currencyType );
					AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.Purchase( itemName, currencyTypeString, cost, 1 );
				}
				else
				{
					IapRewards rewards = new IapRewards();
					rewards.AddItem( itemName, 1L );
					AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.Iap( 1, DictionarySafeExtensions.SafeGetString( data, "sku" ), (double)(cost / 100f), "USD", rewards );
				}
				PushEvents();
			}
		}
	}

	public static void LogBuyIAP( string eventName, Dictionary<string, string> parameters, JALVANEXStoreItemIAP storeitem, bool bSuspicious, JALVANEXStoreKit.ReceiptBase receipt )
	{
		if ( parameters == null )
		{
			parameters = new Dictionary<string, string>();
		}
		double price;
		double.TryParse( storeitem.m_price, NumberStyles.Float, CultureInfo.InvariantCulture, out price );
		if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve != null && !bSuspicious )
		{
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.Iap( 1, storeitem.m_productID, price, "USD" );
			PushEvents();
		}
		parameters["IAP"] = storeitem.m_productID;
		parameters["price"] = price.ToString( CultureInfo.InvariantCulture );
		if ( bSuspicious )
		{
			LogEventWithParameters( eventName+"_suspect", parameters, false, false );
		}
		else
		{
			LogEventWithParameters( eventName, parameters, false, true );
		}
	}

	public static void LogBuyCurrency( string eventName, Dictionary<string, string> parameters, JALVANEXCurrencyIAPManager.IAPInfo iapInfo, bool bSuspicious, JALVANEXStoreKit.ReceiptBase receipt )
	{
		if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve != null && !bSuspicious )
		{
			float usdPrice;
			float.TryParse( iapInfo.internalUSDPrice, NumberStyles.Float, CultureInfo.InvariantCulture, out usdPrice );
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.Iap( 1, iapInfo.id, (double)usdPrice, "USD", new IapRewards( Singleton<JALVANEXCurrency>.Instance.GetCurrencyName( iapInfo.currencyType ), (long)iapInfo.currencyValue ) );
			PushEvents();
		}
		parameters["IAP"] = iapInfo.id;
		parameters["price"] = iapInfo.price.ToString();
		parameters["salePrice"] = iapInfo.salePrice.ToString();
		if ( bSuspicious )
		{
			LogEventWithParameters( eventName+"_suspect", parameters, false, false );
		}
		else
		{
			LogEventWithParameters( eventName, parameters, false, true );
		}
	}
	
	public static void LogGivenCurrency( int currencyType, int amount )
	{
		if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve != null )
		{
			string currencyTypeString = Singleton<JALVANEXCurrency>.Instance.GetCurrencyName( currencyType );
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.CurrencyGiven( currencyTypeString, amount );
		}
	}

	public static void LogEvent( string eventName, bool isTimed, bool bFlurryOnly = false )
	{
		if (m_defaultFillDictionary != null)
        {
            LogEventWithParameters(eventName, null, isTimed, bFlurryOnly);
            return;
        }
#if METRO || MARMALADE
		if (_metroLogEvent != null)
		_metroLogEvent( eventName, null, isTimed);
#else
		FlurryAndroid.logEvent( eventName, isTimed );
#endif		
        if (!bFlurryOnly && AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve != null)
        {
            AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.NamedEvent( eventName, null );
        }
	}
	
	public static void EndTimedEvent( string eventName )
	{
#if METRO || MARMALADE
		if (_metroEndEvent != null)
			_metroEndEvent( eventName, null);
#else
		FlurryAndroid.endTimedEvent( eventName );
#endif	
	}

    public static void LogEventWithParameters( string eventName, Dictionary<string, string> parameters, bool isTimed = false, bool bFlurryOnly = false)
	{
        if (m_defaultFillDictionary != null)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }
            m_defaultFillDictionary(parameters);
        }
#if METRO || MARMALADE
		if (_metroLogEvent != null)
			_metroLogEvent( eventName, parameters, isTimed);
#else
		FlurryAndroid.logEvent( eventName, parameters, isTimed );
#endif
        if (!bFlurryOnly && AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve != null)
        {
            AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_swrve.NamedEvent( eventName, parameters );
        }
	}

	public static void LogEventWithLocation( string eventName, string objName, Vector3 loc, float clampAmount )
	{
	}

	void OnApplicationFocus( bool bFocus )
	{
		if ( !bFocus )
		{
			FlurryAndroid.onEndSession();
		}
		else
		{
			FlurryAndroid.onStartSession( m_apiKey, false, false );
		}
	}

	public override void OnApplicationQuit()
	{
		FlurryAndroid.onEndSession();
		base.OnApplicationQuit();
	}
	
	public static void OnLevelStart( string levelID, Dictionary<string, string> inData )
	{
		if( m_onLevelStartedEvent != null)
		{
			m_onLevelStartedEvent();
		}
		if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_levelTimedEvent != null )
		{
			UnityEngine.Debug.LogError( "OnLevelStart - already a level timed event, something has gone wrong!" );
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_levelTimedEvent.Dispose();
		}
		AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_levelTimedEvent = new TimedEvent( "Game.PlayLevel_"+levelID, inData, false );
		AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_levelTimedEvent.m_data = levelID;
	}

	void ReportLevelEnd( string result, Dictionary<string, string> inData )
	{
		string levelID = "NA";
		if ( AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_levelTimedEvent == null )
		{
			UnityEngine.Debug.LogError( "OnLevelBeat - no valid level timed event!" );
		}
		else
		{
			levelID = AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_levelTimedEvent.m_data as string;
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_levelTimedEvent.Dispose();
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.m_levelTimedEvent = null;
		}
		if ( inData == null )
		{
			inData = new Dictionary<string, string>();
		}
		inData["result"] = result;
		LogEventWithParameters( "Game.LevelEnd_"+levelID, inData, false );
	}
	
	public static void OnLevelBeat( Dictionary<string, string> inData )
	{
		if( m_onBeatLevelEvent != null)
		{
			m_onBeatLevelEvent( inData );
		}
		AutoCreatedSingleton<JALVANEXAnalytics>.Instance.ReportLevelEnd( "win", inData );
	}
	
	public static void OnLevelFailed( Dictionary<string, string> inData )
	{
		if( m_onFailedLevelEvent != null)
		{
			m_onFailedLevelEvent();
		}
		AutoCreatedSingleton<JALVANEXAnalytics>.Instance.ReportLevelEnd( "fail", inData );
	}
	
	public static void OnLevelQuit( Dictionary<string, string> inData )
	{
		if( m_onQuitLevelEvent != null)
		{
			m_onQuitLevelEvent();
		}
		AutoCreatedSingleton<JALVANEXAnalytics>.Instance.ReportLevelEnd( "quit", inData );
	}
	
	public static void OnLevelRestart( string levelID, Dictionary<string, string> inData )
	{
		if( m_onRestartEvent != null)
		{
			m_onRestartEvent();
		}
		if ( inData == null )
		{
			inData = new Dictionary<string, string>();
		}
		inData["level"] = levelID;
		LogEventWithParameters( "Game.Retry", inData, false );
	}
	
	public static void OnPause( bool bPaused )
	{
		if( m_onPause != null)
		{
			m_onPause(bPaused);
		}
	}
	
	public static void OnMenuShown( string menuName )
	{
		if( m_onMenuShown != null)
		{
			m_onMenuShown(menuName);
		}
		LogEvent( "Menu."+menuName, false );
	}
	
	public static void OnUpsell( string tag, string guid )
	{
		Dictionary<string,string > dict = new Dictionary<string, string>();
		dict["guid"] = guid;
		LogEventWithParameters( "Upsell."+tag, dict, false );
		if( m_onUpsell != null)
		{
			m_onUpsell( tag, guid );
		}
	}

	public static void OnUpsell( string tag )
	{
		LogEventWithParameters( "Upsell."+tag, null, false );
		if( m_onUpsell != null)
		{
			m_onUpsell( tag, null );
		}
	}
	
	public static void OnUpsellResult( bool bAffirmative )
	{
		if( m_onUpsellResult != null)
		{
			m_onUpsellResult(bAffirmative);
		}
	}
	
	public static void OnBoughtIAP( string sku )
	{
		if( m_onIapComplete != null)
		{
			m_onIapComplete(sku);
		}
		string eventName = "Store.BoughtIAP";
		Dictionary<string,string > dict = new Dictionary<string, string>();;
		dict.Add( "sku", sku );
		LogEventWithParameters( eventName, dict, false, true );
	}
	
	public static Action<bool> 						m_onPause;
	public static Action<string> 					m_onMenuShown;
	public static JALVANEXMetroBridge.MetroFunc2StringArg m_onUpsell;
	public static Action<bool>						m_onUpsellResult;
	public static Action<string>					m_onIapComplete;
	public static JALVANEXMetroBridge.MetroFuncNoArg		m_onLevelStartedEvent;
	public static JALVANEXMetroBridge.MetroFuncObjArg	m_onBeatLevelEvent;
	public static JALVANEXMetroBridge.MetroFuncNoArg		m_onFailedLevelEvent;
	public static JALVANEXMetroBridge.MetroFuncNoArg		m_onQuitLevelEvent;
	public static JALVANEXMetroBridge.MetroFuncNoArg   	m_onRestartEvent;

	public class TimedEvent : IDisposable
	{
		public object 	m_data;
		private string 	m_eventName;
		bool		m_bDisposed;
		
		public TimedEvent( string eventName, Dictionary<string, string> dict, bool bFlurryOnly )
		{
			JALVANEXAnalytics.LogEventWithParameters( eventName, dict, true, bFlurryOnly );
			m_eventName = eventName;
		}
		public void Dispose()
		{
			if ( m_bDisposed == false )
			{
                JALVANEXAnalytics.EndTimedEvent(m_eventName);
				m_bDisposed = true;
			}
		}
	}
	
	TimedEvent m_levelTimedEvent;
}
