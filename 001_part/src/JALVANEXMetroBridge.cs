/*
 * A singleton that hands Unity code off to host-platform features: tiles and badges, popups, web
 * frames, sharing, file I/O, licensing, in-app purchases, accessibility checks and ads. Every
 * feature is a public static delegate field that stays null until something assigns it, and an
 * instance or static wrapper checks it before calling. When the delegate is unset, the wrapper
 * does nothing, returns a neutral default (false, empty string, "NA"), or falls back to a Unity
 * API. Some state lives here as well: input capabilities, the cursor and UI-block counters, a
 * debug license value in PlayerPrefs, and review-prompt counters kept in player data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class JALVANEXMetroBridge : AutoCreatedSingleton<JALVANEXMetroBridge>
{
 #region Static Delegates

	/// <summary>
	/// Write delegates return a string that WriteDictionary and WriteFile pass straight back to the
	/// caller. They also report completion through an int callback.
	/// </summary>
	public delegate string MetroWriteDelegate(string fn, object data, Action<int> onComplete);
	public delegate void MetroReadDelegate(string fn, Action<object> onComplete);
	public delegate object MetroFunc2ObjArgReturnObj(object o1, object o2);
	public delegate object MetroFuncStringArgReturnObj(string s);
	public delegate bool MetroFuncStringArgReturnBool(string s);
	public delegate object MetroFuncReturnObject();
	public delegate int MetroFuncReturnInt();
	public delegate bool MetroFuncReturnBool();
	public delegate void MetroFuncUIntArg(uint i);
	public delegate void MetroFuncIntArg(int i);
	public delegate void MetroFuncBoolArg(bool b);
	public delegate void MetroFuncStringArg(string s);
	public delegate void MetroFuncObjArg(object o);
	public delegate void MetroFuncNoArg();
	public delegate void MetroFunc2StringArg(string s1, string s2);
	public delegate void MetroShowPopupFunc(string title, string desc, Action onDismiss);
	public delegate void MetroShowYesNoPopupFunc(string title, string desc, Action onDismiss, Action onOK);
	public delegate void MetroShareTextFunc(string title, string desc, string text);
	public delegate void AddTileNotificationDelegate(TileNotifyInfo info);

	/// <summary>
	/// UpdateBadgeGlyph sends the lowercased member name, so renaming a member changes the text
	/// that reaches the badge delegate.
	/// </summary>
	public enum eGlyphValue
	{
		None = 0,
		Activity,
		Alert,
		Available,
		Away,
		Busy,
		NewMessage,
		Paused,
		Playing,
		Unavailable,
		Error,
		Attention
	}


	// Bridge Functions
	public static MetroFuncReturnObject _GetVersion = null;
	/// <summary>
	/// Each of these fields is null until assigned, and the wrappers below test for null before
	/// every call.
	/// </summary>
	public static AddTileNotificationDelegate _AddTileNotification = null;
	public static MetroFuncNoArg _ClearTile = null;
	public static MetroFuncNoArg _ClearBadge = null;
	public static MetroFuncStringArg _UpdateBadge = null;
	public static MetroShowPopupFunc _ShowPopup = null;
	public static MetroShowYesNoPopupFunc _ShowYesNoPopup = null;
	public static MetroShowPopupFunc _AskForReview = null;
	public MetroFuncIntArg OnOrientationChanged;
	public Action<int, int> OnSnapChanged = null;
	/// <summary>
	/// These two ints are read as counts by NeedsCursor and BlockUI: any positive value means true,
	/// and a negative value is reset to zero on read.
	/// </summary>
	public static int _bMetroNeedsCursor;
	public static int _bMetroBlockUI;
	public static MetroFuncNoArg m_OnWindowDeactivated;
	public static MetroFuncNoArg m_OnWindowActivated;
	
	public static MetroFuncStringArg _OpenURL = null;
	public static MetroFuncStringArg _OpenURLFrame = null;
	public static MetroFuncObjArg _OpenURIFrame = null;
	public static MetroFuncNoArg _CloseWebFrame = null;
	public static MetroShareTextFunc _ShareText = null;
	public static MetroShareTextFunc _SetShareText = null;
	public static MetroFuncStringArg _SetNoShare = null;
	public static MetroFuncNoArg _OpenOptionsMenu = null;

	public static MetroWriteDelegate _WriteDictionary = null;
	public static MetroReadDelegate _ReadDictionary = null;
	public static MetroFuncStringArg _DeleteFile = null;
	public static MetroReadDelegate _ReadFile = null;
	public static MetroWriteDelegate _WriteFile = null;
	public static MetroFuncStringArgReturnObj _ReadFileBlocking = null;
	public static MetroFuncStringArgReturnBool _CreateFolder = null;
	
	public static MetroFuncNoArg _BuyUnlockFull = null;
	public static MetroFuncReturnBool _CheckIsTrial = null;
	public MetroFuncNoArg OnTrialLicenseChangedEvent;
	public MetroFuncStringArg OnBuyUnlockFailed;
	
	public static MetroFuncStringArg _BuyProduct = null;
	public static MetroFuncStringArgReturnBool _OwnsProduct = null;
	public static MetroFuncObjArg _LoadProductInfo = null;
	public static MetroFuncStringArg OnProductPurchaseComplete;
	public static MetroFuncStringArg OnProductPurchaseFailed;
	/// <summary>
	/// Raised by _OnReceiveProducts, which hands the product list through unchanged.
	/// </summary>
	public static Action<List<StoreKitProduct>> OnReceiveProductsEvent;
	
	public static MetroFuncReturnBool _dbEnabled = null;

	public static MetroFuncReturnBool _CheckHighContrast = null;
	public static MetroFuncReturnBool _CheckMadeBigger = null;
	public static MetroFuncBoolArg _SetShowStatusRing = null;
	public static MetroFuncReturnBool _CheckInternet = null;

	public static MetroFuncReturnBool _IsUserMusicPlaying = null;
	public MetroFuncNoArg OnMusicStateChanged;

	public static MetroFuncReturnObject _GetSystemLanguages = null;

	public static MetroFuncBoolArg _ShowBannerAd = null;
	public static MetroFuncBoolArg _ShowLargeAd = null;

	public static MetroFuncBoolArg _ShowLargeAdDuplex = null;
	public static MetroFuncBoolArg _ShowBannerAdDuplex = null;

	public static MetroFuncNoArg OnDismissInterstitial = null;
	public static MetroFunc2StringArg OnNoAdEvent = null;

#endregion  // Static Delegates

	/// <summary>
	/// The payload for AddTileNotification, passed as is to the tile delegate: the notification
	/// XML, a tag and an expiry in seconds.
	/// </summary>
	public class TileNotifyInfo
	 { 
		public string xml;
		public string tag;
		public int expirationSeconds;

		public TileNotifyInfo()
		 { }

		public TileNotifyInfo(string in_xml, string in_tag, int in_expire)
		 {
			xml=in_xml;
			tag = in_tag;
			expirationSeconds=in_expire;
		 }
	 }

	public enum eLicenseState
	 {
		Trial=0,
		Full
	 }

	private const eLicenseState DEFAULT_LICENSE_STATE = eLicenseState.Full;
	
	/// <summary>
	/// Stays false until the first instance's Awake has finished the base Awake.
	/// </summary>
	public static bool IsReady { get; private set; }

    public bool DbEnabled()
    {
        // Reports false when no delegate is assigned.
        return _dbEnabled != null ? _dbEnabled() : false;
    }
	// for AutoCreatedSingleton
	protected override void Awake()
	{
		base.Awake();
		IsReady = true;
	}
	//--------------
    // Basics
    //--------------

	public static string GetVersion()
	 {
		// The delegate result is cast with `as`, so a non-string result yields null, while an
		// unset delegate yields "NA".
		if(_GetVersion != null)
			return _GetVersion() as string;
		return "NA";
	 }

	public void ClearTile()
	 {
        if (_ClearTile != null)
        {
            _ClearTile();
        }
        else
        {
			Debug.LogWarning("JALVANEXMetro Bridge not initialized", "Metro");
		}
	 }

	public void AddTileNotification(TileNotifyInfo info)
	 {
		if(_AddTileNotification != null)
			_AddTileNotification(info);
		else
			Debug.LogWarning("JALVANEXMetro Bridge not initialized", "Metro");
	 }

	const string IMG_URL_PREFIX = "ms-appx:///";
	public static string GetAppxURL(string imgPath)
	 {
		return IMG_URL_PREFIX+imgPath;
	 }

	const string APPDATA_URL_PREFIX = "ms-appdata:///";
	public static string GetAppDataURL(string imgPath)
	 {
		return APPDATA_URL_PREFIX+imgPath;
	 }

	public void ClearBadge()
	 {
		if(_ClearBadge != null)
			_ClearBadge();
	 }

	/// <summary>
	/// Sends the number as decimal text, e.g. 7 becomes "7". It uses the same _UpdateBadge delegate
	/// as UpdateBadgeGlyph.
	/// </summary>
	public void UpdateBadgeNumber (int i)
	 {
		if(_UpdateBadge != null)
			_UpdateBadge(""+i);
	 }
	
	/// <summary>
	/// For example, NewMessage is sent as "newmessage".
	/// </summary>
	public void UpdateBadgeGlyph(eGlyphValue type)
	 {
		if(_UpdateBadge != null)
			_UpdateBadge(type.ToString().ToLower());
	 }
	
	public void ShowPopup(string title, string desc, Action onDismiss)
	 {
		if(_ShowPopup != null)
			_ShowPopup(title, desc, onDismiss);
	 }
	 
	public void ShowYesNoPopup(string title, string desc, Action onDismiss, Action onOK)
	 {
		if(_ShowYesNoPopup != null)
			_ShowYesNoPopup(title, desc, onDismiss, onOK);
	 }
	
	/// <summary>
	/// Rate-limits the review prompt with three player-data keys: a version at which asking stops,
	/// the time of the last prompt and a skip counter. Example with howOftenAsks = 3 and
	/// howOftenHours = 24: a prompt sets the counter to 3, and the next three calls only count it
	/// down to 0. At 0, the next call shows the prompt again only if 24 hours have passed since the
	/// last one.
	/// </summary>
	public void ShowAskForReview(string title, string desc, int howOftenHours, int howOftenAsks, Action onDismiss)
	 {
		// Once revReqStopVer equals the current bundle version, the method returns at once and
		// touches none of the counters.
		bool dontAskVersionSame = (JALVANEXPlayer.Instance.PlayerData["revReqStopVer"].AsString() == JALVANEXMiscTools.GetBundleVersion());
		if(dontAskVersionSame)
			return;
			
		string lastDateS = JALVANEXPlayer.Instance.PlayerData["revReqLast"].AsString();
		int increment = JALVANEXPlayer.Instance.PlayerData["revReqSkipped"].AsInt();
		if(increment<=0)
		{
			DateTime lastTime;
			// The prompt is due when no time is stored, the stored text fails to parse in the
			// current culture, or enough hours have passed.
			if(lastDateS == string.Empty || !DateTime.TryParse(lastDateS, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out lastTime)
			|| (DateTime.Now-lastTime).TotalHours >= howOftenHours)
			{
				JALVANEXPlayer.Instance.PlayerData["revReqLast"].SetValue(DateTime.Now.ToString());
				JALVANEXPlayer.Instance.PlayerData["revReqSkipped"].SetValue(howOftenAsks);
				
				// The time and counter are saved before the delegate is checked, so the schedule
				// advances even if no review delegate is assigned.
				if(_AskForReview != null)
					_AskForReview(title, desc, onDismiss);
				return;
			}
		}
		// Reached while the counter is positive or the time is not yet due. The counter keeps
		// dropping below zero in the second case, and any value at or below zero leads to the time
		// check.
		increment--;
		JALVANEXPlayer.Instance.PlayerData["revReqSkipped"].SetValue(increment);
	 }
     #region input capabilities
    public static bool IsMousePresent { get; private set; }
    public static bool IsTouchPresent { get; private set; }
    /// <summary>
    /// Both capability flags read false until this is called.
    /// </summary>
    public static void _ReceiveCaps(bool bTouchPresent, bool bMousePresent)
    {
        IsMousePresent = bMousePresent;
        IsTouchPresent = bTouchPresent;
    }
    public static bool NeedsCursor { get { if (_bMetroNeedsCursor < 0) _bMetroNeedsCursor = 0; return _bMetroNeedsCursor > 0; } }
    public static bool BlockUI { get { if (_bMetroBlockUI < 0) _bMetroBlockUI = 0; return _bMetroBlockUI > 0; } }
    #endregion

    #region web frame
    /// <summary>
    /// With no delegate, the URL opens through Application.OpenURL. OpenURLFrame falls back the
    /// same way.
    /// </summary>
    public static void OpenURL(string url) {
        if (_OpenURL != null)
            _OpenURL(url); 
        else
            Application.OpenURL(url);
    }

    public static void OpenURLFrame(string url)
    {
        if (_OpenURLFrame != null)
            _OpenURLFrame(url);
        else
            Application.OpenURL(url);
    }

	/// <summary>
	/// Unlike the URL versions, this one has no fallback and does nothing without a delegate.
	/// </summary>
	public static void OpenURIFrame(Uri uri)
	 {
		if(_OpenURIFrame != null)
			_OpenURIFrame(uri);
	 }

    public static void CloseWebFrame()
    {
        if (_CloseWebFrame != null)
            _CloseWebFrame();
    }
    #endregion


    #region sharing
    public void SetNoShare(string text) {
        if(_SetNoShare != null)
			_SetNoShare(text);
    }

    public void SetShareText(string title, string desc, string text)
    {
        if (_SetShareText != null)
            _SetShareText(title, desc, text);
    }

    public void ShareText(string title, string desc, string text)
    {
        if (_ShareText != null)
            _ShareText(title, desc, text);
    }
	
	public void OpenOptionsMenu()
	 {
		if(_OpenOptionsMenu != null)
			_OpenOptionsMenu();
	 }
    #endregion

    #region filesystem
    /// <summary>
    /// Returns the delegate's string, or an empty string when unset. In that case onComplete is
    /// never invoked.
    /// </summary>
    public string WriteDictionary(string fn, object dict, Action<int> onComplete)
    {
        if (_WriteDictionary != null)
            return _WriteDictionary(fn, dict, onComplete);
        return string.Empty;
    }


    /// <summary>
    /// When no delegate is set, onComplete still runs with null, so callers waiting on the callback
    /// can continue. ReadFile, by contrast, never calls back in that case.
    /// </summary>
    public void ReadDictionary(string fn, Action<object> onComplete)
    {
        if (_ReadDictionary != null)
            _ReadDictionary(fn, onComplete);
        else if (onComplete != null)
            onComplete(null);
    }

    public string WriteFile(string fn, object strData, Action<int> onComplete)
    {
        if (_WriteFile != null)
            return _WriteFile(fn, strData, onComplete);
        return string.Empty;
    }
    public void ReadFile(string fn, Action<object> onComplete)
    {
        if (_ReadFile != null)
            _ReadFile(fn, onComplete);
    }
    /// <summary>
    /// A non-string result from the delegate comes back as null; an unset delegate gives an empty
    /// string.
    /// </summary>
    public string ReadFileBlocking(string fn)
    {
        if (_ReadFileBlocking != null)
            return _ReadFileBlocking(fn) as string;
        return string.Empty;
    }
    public void DeleteFile(string fn)
    {
        if (_DeleteFile != null)
            _DeleteFile(fn);
    }
    public bool CreateFolder(string fn)
    {
        if (_CreateFolder != null)
            return _CreateFolder(fn);
        return false;
    }
    #endregion

    #region licensing
    /// <summary>
    /// Calls the purchase delegate if one is set. In the editor, when a listener exists, it also
    /// writes Full to the DEBUG_LICENSE preference and raises the license-changed event, so
    /// LicenseState then reports Full.
    /// </summary>
    public void BuyUnlockFull()
	 {
		if(_BuyUnlockFull != null)
			_BuyUnlockFull();
		
		if(Application.isEditor && OnTrialLicenseChangedEvent != null)
		 {
			PlayerPrefs.SetInt("DEBUG_LICENSE", (int)eLicenseState.Full);
			int l = PlayerPrefs.GetInt("DEBUG_LICENSE", (int)eLicenseState.Trial);
			OnTrialLicenseChanged();
		 }
	 }
	 
	 public string TrialUnlockPrice { get; private set; }
	 /// <summary>
	 /// Stores the price text shown for the full unlock; TrialUnlockPrice stays null until this is
	 /// called.
	 /// </summary>
	 public void _SetPrice(string price)
	  {
		TrialUnlockPrice = price;
	  }

    public void OnTrialLicenseChanged()
    {
        if (OnTrialLicenseChangedEvent != null)
            OnTrialLicenseChangedEvent();
    }

	/// <summary>
	/// Resolution order: in the editor, a stored DEBUG_LICENSE of Full wins and starts the
	/// on-screen notice. Next the trial-check delegate decides. With neither, the result is Full.
	/// The preference defaults to Trial when absent.
	/// </summary>
	public eLicenseState LicenseState
	 {
		get
		 {
			 int iLicense = PlayerPrefs.GetInt("DEBUG_LICENSE", (int)eLicenseState.Trial);
			 if(Application.isEditor && iLicense == (int)eLicenseState.Full)
			  {
				StartCoroutine(AlertDebugLicense());
				return eLicenseState.Full;
			  }
			 if(_CheckIsTrial != null)
			  {
				bool bIsTrial = _CheckIsTrial();
				if(!bIsTrial)
				 {
					// A non-trial answer is saved to the preference, so it is kept in PlayerPrefs.
					PlayerPrefs.SetInt("DEBUG_LICENSE", (int)eLicenseState.Full);
					PlayerPrefs.Save();
				 }
				return bIsTrial ? eLicenseState.Trial : eLicenseState.Full;
			  }
			return eLicenseState.Full;
		 }
	 }
	private bool bShowingDebugLicense = false;
	/// <summary>
	/// Shows the debug-license notice for a while and then restores the log's previous enabled
	/// state. The flag stops overlapping runs when LicenseState is read again during the wait.
	/// </summary>
	private System.Collections.IEnumerator AlertDebugLicense()
	 {
		if(bShowingDebugLicense)
			yield break;
		bShowingDebugLicense = true;
		
		bool oldEnable = OnscreenLog.m_bEnableLog;
		OnscreenLog.m_bEnableLog = true;
		OnscreenLog.LogData("DEBUG LICENSE", "Using debug license! "+PlayerPrefs.GetInt("DEBUG_LICENSE", (int)eLicenseState.Trial));
		
		float timer = 5f;
		while(timer > 0f)
		 {
			yield return 1;
			// Each frame counts for at most 1/30 s, so the wait is at least 150 frames. At 10 fps,
			// for example, it lasts about 15 seconds rather than 5.
			timer -= Mathf.Min(0.033333335f, Time.deltaTime);
		 }
		 
		OnscreenLog.m_bEnableLog = oldEnable;
		
		bShowingDebugLicense = false;
	 }
    #endregion

    #region in app payments
    /// <summary>
    /// Forwards the received product list to OnReceiveProductsEvent when a listener is attached.
    /// </summary>
    public static void _OnReceiveProducts(List<StoreKitProduct> productList)
    {
        if (OnReceiveProductsEvent != null)
            OnReceiveProductsEvent(productList);
    }
    public void LoadProductInfo(string[] skus)
    {
        if (_LoadProductInfo != null)
            _LoadProductInfo(skus);
        else
            skus = null;
    }
	
    public void BuyProduct(string sku)
     {
        if (_BuyProduct != null)
            _BuyProduct(sku);
     }
	 
    public bool OwnsProduct(string sku)
    {
        if (_OwnsProduct != null)
            return _OwnsProduct(sku);
		return false;
    }
    #endregion

    #region Accessibility
    public bool IsHighContrast { get {
            if (_CheckHighContrast != null)
                return _CheckHighContrast();
            return false;
        } }

    public bool IsMadeBigger { get {
            if (_CheckMadeBigger != null)
                return _CheckMadeBigger();
            return false;
        } }

    public bool IsOnTheInternet { get {
            if (_CheckInternet != null)
                return _CheckInternet();
            return false;
        } }

    public bool IsUserMusicPlaying { get {
            if (_IsUserMusicPlaying != null)
                return _IsUserMusicPlaying();
            return false;
        } }
    #endregion

    public void ShowStatusRing(bool bShow)
    {
        if(_SetShowStatusRing != null)
            _SetShowStatusRing(bShow);
    }

    #region Location
    /// <summary>
    /// With no delegate, returns a fixed three-entry list instead of the system's languages.
    /// </summary>
    public static string[] GetSystemLanguages()
    {
        if(_GetSystemLanguages != null)
            return _GetSystemLanguages() as string[];
        return new string[] { "es-US","ja","en-US" };
    }
    #endregion

    #region Advertising
    /// <summary>
    /// Runs the interstitial-dismiss listener once and then clears it, so each listener fires at
    /// most once.
    /// </summary>
    public void _CallDismissInterstitialDel()
    {
		if(OnDismissInterstitial != null)
			OnDismissInterstitial();
		OnDismissInterstitial = null;
    }

    /// <summary>
    /// When no banner delegate exists, a request to show is reported through OnNoAdEvent with the
    /// ad kind and a reason. A request to hide is silently ignored.
    /// </summary>
    public void ShowBannerAd(bool bShow)
    {
        if (_ShowBannerAd != null)
            _ShowBannerAd(bShow);
		else if(OnNoAdEvent != null && bShow)
			OnNoAdEvent("banner", "no registered func");
    }

    public void ShowLargeAd(bool bShow)
    {
        if (_ShowLargeAd != null)
            _ShowLargeAd(bShow);
		else if(OnNoAdEvent != null && bShow)
			OnNoAdEvent("large", "no registered func");
    }

    /// <summary>
    /// Unlike ShowBannerAd and ShowLargeAd, the Duplex variants raise no OnNoAdEvent when unset.
    /// </summary>
    public void ShowLargeAdDuplex(bool bShow)
    {
		if(_ShowLargeAdDuplex != null)
			_ShowLargeAdDuplex(bShow);
    }
	
	public void ShowBannerAdDuplex(bool bShow)
	 {
		if(_ShowBannerAdDuplex != null)
			_ShowBannerAdDuplex(bShow);
	 }

    #endregion


}
