using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

//! Class to keep track of (not list) the Level components
public class LANBEVO_GameInfo
{
    public const string kiTunesAppId = "YOUR_ITUNES_APP_ID";

    //! Key into the save data for game data
    public static string kGameDataKey = "GameDataV3"; //v1: key for testing, v2: mult level testing, v3: level mult testing

	public static string kAdPostfix = "100";
	
	//! Localized string for no Internet connectivity
	public static LocalizedString ms_NoInet = new LocalizedString("You are not connected to the Internet.");
	public static LocalizedString ms_OK = new LocalizedString("OK");
	
	//! Static initialization status
	private static bool ms_bInitialized = false;
	
	//! Whether this is the Amazon build
	public static bool IsAmazon {
		get {
			// The Amazon build is recognised only by a bundle identifier ending in ".az".
			return (JALVANEXMiscTools.GetBundleIdentifier()).EndsWith(".az");
		}
	}
	
	
	//! FB permissions not currently handled correctly by FB lib. Need to override to get these particular permissions...
    // gets info about what the user is currently playing (AKA facebook games heartbeat)
    public static string kFBPermissions = "user_games_activity";
	
	//! The SC awarded for FB achievements
	public static int HC_per_Achievement = 0;
	//! The SC awarded for grabbing branded package (goal packages)
	public static int SC_per_ExtraGoalItem = 5;
	//! The SC awarded for saving a civilian
	public static int SC_per_SavedCivilian = 100;
	//! The SC awrarded for delivering goal items
	public static int SC_per_DeliveredGoalItem = 15;
	//! Time in hours to wait for collection
	public static float HC_per_Saved_Cooldown = 24;
	//! Time in hours to wait for the first HC payout
	public static float HC_per_Saved_ToFirstCoin = 12;
	//! Amount to pay, per collection
	public static int HC_per_Saved_Amount = 1;
	//! Amount to multiply the score by at the end if the user is FB logged in
	public static float SC_Saved_FB_Bonus = 1.15f;
	//! The SC awarded for killing tanks, turrets, and hellicopters
	public static int SC_per_KillTarget = 5;
	//! The HC chance to get a random payout for saving civilians
	public static float HC_per_civ_randChance;
	
	//! Constructor
	static LANBEVO_GameInfo()
    {
		// The order of the names must match the PlayerStats.Resource indices: index 0 is Cash,
		// index 1 is Coins.
		JALVANEXCurrency.SetupCurrencies(new string[] { "Cash", "Coins" }); // This goes hand in hand with PlayerStats.Resource
      	SetCrypt();
	}
	
	public static void SetCrypt() {
      	// hidden numbers crypt information
      	JALVANEXCrypt.ms_applicationHash = "YOUR_APPLICATION_HASH";
	}
	
	//! Static initializer for game information
	/*! This method *must* be called by the first component that uses these variables. Call
		this variable from Awake, NEVER Start. (because Start is not guaranteed to be hit before
		components requiring this static initializer is called to start up.
		\sa PickupSpawnerChanceGeneric::Awake
		\sa CrowdPeasant::Awake
	*/
    public static void StaticInitialize()
    {
        // Repeated calls do nothing. The flag is set only near the end, so a call made again
        // during setup would run the setup twice.
        if (ms_bInitialized)
          return;

        SingletonResource<UISounds>.CreateInstance();

        // Log channels and device details are enabled only for QA builds.
        if (JALVANEXMiscTools.IsQABuild())
        {
            Debug.EnableChannel("game", true);
			Debug.EnableChannel("item", true);
            Debug.EnableChannel("Platform", true);
            Debug.EnableChannel("FB", true);
            Debug.EnableChannel("LB", true);
            Debug.EnableChannel("AD", true);
                        Debug.EnableChannel("IAP", true);
                        Debug.EnableChannel("Swrve", true);
                        Debug.EnableChannel("Beta", true);
            Debug.EnableChannel("Notification", true);

            Debug.Log("your uid: " + JALVANEXMiscTools.GetUniqueID(), "Platform");
            Debug.Log("Mfr: " + JALVANEXMiscTools.GetManufacturer() + "  model: " + SystemInfo.deviceModel, "Platform");
        }
		
		AutoCreatedSingleton<MobileDeviceUtil>.CreateInstance();

		JALVANEXCrossPlatformCfg.StaticInitialize();	
		
		// QA and release builds report to separate analytics keys. Amazon builds use the release
		// key.
		if (JALVANEXMiscTools.IsQABuild()) {
			// QA
			FlurryAndroid.setLogEnabled(true);
			Debug.LogError("WARN: using debug flurry");
			JALVANEXAnalytics.StartSession("YOUR_FLURRY_QA_API_KEY");
		}
		else {
			// RELEASE (ALso used for Amazon Build)
			JALVANEXAnalytics.StartSession("YOUR_FLURRY_API_KEY");
		}
		
		// The A/B manager must exist before the callbacks registered below and before LANBEVO_Config,
		// which reads test data.
		AutoCreatedSingleton<RRGABTestManager>.CreateInstance();
		
		string distributionTag = JALVANEXCrossPlatformCfg.GetValue("disttag");
		
		if (JALVANEXMiscTools.IsQABuild()) {
			// QA Build
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.SetSwrveInfo(0, "YOUR_SWRVE_QA_API_KEY");			
		}
		else {
			// Release Build or Amazon Build
			AutoCreatedSingleton<JALVANEXAnalytics>.Instance.SetSwrveInfo(0, "YOUR_SWRVE_API_KEY");
		}
		
		AutoCreatedSingleton<JALVANEXAnalytics>.Instance.StartSwrve();
		
		// InitSaveData runs as a callback once the local player is set.
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetLocalPlayer(InitSaveData);
		
		Singleton<JALVANEXCurrency>.CreateInstance();
		AutoCreatedSingleton<PlayerStats>.CreateInstance();

		SingletonResource<JALVANEXStoreRegistry>.CreateInstance();
		SingletonResource<TutorialABRegistry>.CreateInstance();
		
		Singleton<JALVANEXAchievementTracker>.CreateInstance();

		AutoCreatedSingleton<JALVANEXFacebook>.Instance.Init("YOUR_FACEBOOK_APP_ID");
		FacebookManager.sessionOpenedEvent += FacebookManager_sessionOpenedEvent;

		Singleton<JALVANEXLeaderboards>.CreateInstance();
		
		AutoCreatedSingleton<JALVANEXCurrencyIAPManager>.Instance.InitIAPList();
		
		// This flag has to be set before the store Init call below.
		if (IsAmazon) {
			JALVANEXStoreKit.m_bUseAmazon = true;
		}
		
		// pull IAP products from server and add to register items above
		JALVANEXStoreKit.m_jalvanexKey = "YOUR_STORE_VERIFY_KEY";
		JALVANEXStoreKit.m_jalvanexVerifyTag = "lanbevo_iabv3";
		
		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.Init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		
		LANBEVO_Ads.SetupAds();
		
		// These callbacks run when A/B data arrives. Until then, the static field defaults are in
		// effect.
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(SetupCurrencyRewards);
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(SetupScoreValues);
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(SetupPopupPanels);
      	
		// Config is created after the A/B, IAP and store managers that its callbacks use.
		SingletonResource<LANBEVO_Config>.CreateInstance();
		
		Dictionary<string,string> infoDict = new Dictionary<string, string>();
		// "platform" is reported only when the distribution tag is present and non-empty.
		if ((distributionTag != null) && (distributionTag.Length > 0)) {
			infoDict["platform"] = distributionTag;
		}
		infoDict["isDebug"] = JALVANEXMiscTools.IsQABuild() ? "true" : "false";

		JALVANEXAnalytics.LogUserInfo( infoDict );
		
        ms_bInitialized = true;
		
		SingletonResource<Srv_Core>.CreateInstance();
		
		// GameCircle is flagged for achievements before its client is started.
		if (IsAmazon) {
			JALVANEXAchievements.m_bUseGameCircle = true;
			
			//Start the Game Circle
			GameObject gc = new GameObject();
			gc.AddComponent<GameCircleManager>();
 
			//Start up required connection to the service
			AGSClient.ServiceReadyEvent += () => {
			    //At this point the API is ready to be used.
			    //Player is signed in with their Amazon account and will have been signed into Whispersync for GameData.
			};
			AGSClient.Init(true, false, false);
		}
    }
	
    private static void FacebookManager_sessionOpenedEvent()
    {
		List<object> perms = FacebookAndroid.getSessionPermissions();
		// Publish permission is requested only when the open session lacks it.
		if (!perms.Contains("publish_actions")) {
			FacebookAndroid.reauthorizeWithPublishPermissions( new string[] { "publish_actions" }, FacebookSessionDefaultAudience.Friends );
		}
    }
	
	/// <summary>
	/// Fills in any save-data nodes that are missing. The player is marked dirty only when
	/// something was added.
	/// </summary>
	private static void InitSaveData()
	{
		KapiNode data = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData;
		
		KapiNode totalsNode = data[ "totals" ];
		if( totalsNode.Value == null )
		{
			totalsNode.SetValue( new Dictionary<string,KapiNode>() );
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
		}
		
		{ // force having all current totals
			// Every TotalStat below NUM_TOTALS gets 0 if it is absent, so totals added later appear
			// in older saves.
			for (int i = 0; i < (int)PlayerStats.TotalStat.NUM_TOTALS; i++) {
				PlayerStats.TotalStat currTotal = (PlayerStats.TotalStat)i;
				KapiNode totalNode = totalsNode[currTotal.ToString()];
				if( totalNode.Value == null )
				{
					totalNode.SetValue( 0 );
					AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
				}
			}
		}

		//DEBUG STUFF~. write out cash.
		string log = "TOTALS:\n";
		var dict = data["totals"].AsDictionary();
		foreach( KeyValuePair<string, KapiNode> pair in dict )
		{
			log += pair.Key + ": " + pair.Value.AsInt() + "\n";
		}
		UnityEngine.Debug.Log( log );
		//END DEBUG.
		
		if( data[ "inventory" ].Value == null )
		{
			{
				KapiNode node = data[ "inventory" ];
				node.SetValue( new Dictionary<string,KapiNode>() );
				node[ "ITEM_LIST" ].SetValue( new Dictionary<string,KapiNode>() );
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
			}
		}
		
		if( data[ "inventory" ][ "LOCKED_SLOTS" ].Value == null )
		{
			KapiNode node = data[ "inventory" ][ "LOCKED_SLOTS" ];
			node.SetValue( new Dictionary<string,KapiNode>() );
			// The three misc slots start locked (value 1) in a fresh save.
			node[ Inventory.Slot.MISC1.ToString() ].SetValue( 1 );
			node[ Inventory.Slot.MISC2.ToString() ].SetValue( 1 );
			node[ Inventory.Slot.MISC3.ToString() ].SetValue( 1 );
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
		}
		
		// A StaminaManager is created only if none exists, so calling this again does not make a
		// duplicate.
		if( !AutoCreatedSingleton<StaminaManager>.Exists() )
		{
			AutoCreatedSingleton<StaminaManager>.CreateInstance();
		}
	}


	public static void CheckNodeLock()
	{
		GameObject dummy = new GameObject("NodeLock");
		WWWProcessor wwwp = dummy.AddComponent<WWWProcessor> ();
		// The random "nc" value changes the URL on every call. The app quits unless the request
		// succeeds and the text starts with the expected token.
		wwwp.GetURL ("https://files.pizzarun.example/uc_lock.txt?token_hash=YOUR_TOKEN_HASH&dl=1&nc="+UnityEngine.Random.value, (bool bSuccess, string text) => {
			if( bSuccess && text.StartsWith("YOUR_NODE_LOCK_TOKEN") ) {
				return;
			}
			Debug.LogError( "Failed permissions check" );
			Application.Quit();
		}, 0);
	}

	/// <summary>
	/// Each value falls back to its literal default when the test, the key or the parse is missing.
	/// The reset is needed because a failed TryParse leaves 0 in the field.
	/// </summary>
	private static void SetupCurrencyRewards()
	{		
		var nestedDict = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData("CurrencyRewards");

		// set up HC and SC awarded values
		if (nestedDict == null || !nestedDict.ContainsKey("HCperAch") || !int.TryParse(nestedDict["HCperAch"].ToString(),  out HC_per_Achievement)) {
			HC_per_Achievement = 0;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("SCperGoal") || !int.TryParse(nestedDict["SCperGoal"].ToString(), out SC_per_ExtraGoalItem)) {
			SC_per_ExtraGoalItem = 5;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("SCperCiv") || !int.TryParse(nestedDict["SCperCiv"].ToString(), out SC_per_SavedCivilian)) {
			SC_per_SavedCivilian = 100;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("SCperDel") || !int.TryParse(nestedDict["SCperDel"].ToString(), out SC_per_DeliveredGoalItem)) {
			SC_per_DeliveredGoalItem = 15;
		}
		// Floats are parsed with the invariant culture, so "1.5" reads the same in every device
		// locale.
		if (nestedDict == null || !nestedDict.ContainsKey("HCSaveCool") || !float.TryParse(nestedDict["HCSaveCool"].ToString(), 
																							NumberStyles.Float, 
																							System.Globalization.CultureInfo.InvariantCulture, out HC_per_Saved_Cooldown)) {
			HC_per_Saved_Cooldown = 24;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("HCSaveAmt") || !int.TryParse(nestedDict["HCSaveAmt"].ToString(), out HC_per_Saved_Amount)) {
			HC_per_Saved_Amount = 1;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("HCSaveDelay") || !float.TryParse(nestedDict["HCSaveDelay"].ToString(),
																							NumberStyles.Float, 
																							System.Globalization.CultureInfo.InvariantCulture, out HC_per_Saved_ToFirstCoin)) {
			HC_per_Saved_ToFirstCoin = 12;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("SCFBBonus") || !float.TryParse(nestedDict["SCFBBonus"].ToString(),
																							NumberStyles.Float, 
																							System.Globalization.CultureInfo.InvariantCulture, out SC_Saved_FB_Bonus)) {
			SC_Saved_FB_Bonus = 1.15f;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("SCperKill") || !int.TryParse(nestedDict["SCperKill"].ToString(), out SC_per_KillTarget)) {
			SC_per_KillTarget = 5;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("HCCivRand") || !float.TryParse(nestedDict["HCCivRand"].ToString(),
																							NumberStyles.Float, 
																							System.Globalization.CultureInfo.InvariantCulture, out HC_per_civ_randChance)) {
			// This field has no initializer and stays 0 until this callback runs.
			HC_per_civ_randChance = 0.30f;
		}
	}
	
	private static void SetupScoreValues()
	{
		var nestedDict = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData("ScoreValues");

		// set up score values
		if (nestedDict == null || !nestedDict.ContainsKey("DistMult") || !float.TryParse(nestedDict["DistMult"].ToString(),
																							NumberStyles.AllowLeadingSign|NumberStyles.AllowDecimalPoint, 
																							System.Globalization.CultureInfo.InvariantCulture, out PickupCollector.SCORE_DISTANCE_BONUS_MULTIPLIER)) {
			PickupCollector.SCORE_DISTANCE_BONUS_MULTIPLIER = 0.50f;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("DistMod") || !int.TryParse(nestedDict["DistMod"].ToString(), out PickupCollector.SCORE_DISTANCE_DIVISOR)) {
			PickupCollector.SCORE_DISTANCE_DIVISOR = 10;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("PizzaMult") || !int.TryParse(nestedDict["PizzaMult"].ToString(), out PickupCollector.SCORE_DELIVERY_BONUS_PER_TOPPING)) {
			PickupCollector.SCORE_DELIVERY_BONUS_PER_TOPPING = 300;
		}
		
		nestedDict = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData("Itm.EndlessMode");
		// The day_unlocked value is passed by ref, so it presumably keeps its current value when
		// the data is absent.
		RRGABTestManager.TryGetIntValue(nestedDict, "day_unlocked", ref StoreButton_Endless.day_unlocked);
	}
	
	private static void SetupPopupPanels()
	{
		var nestedDict = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData("GetMoreItemsPanel");

		// set up popup panel values
		if (nestedDict == null || !nestedDict.ContainsKey("SecPerShow") || !int.TryParse(nestedDict["SecPerShow"].ToString(), out MainMenuControl.s_showGetMoreItemsAfterSeconds)) {
			// 600 seconds is ten minutes between showings.
			MainMenuControl.s_showGetMoreItemsAfterSeconds = 600;
		}
		if (nestedDict == null || !nestedDict.ContainsKey("DeathCounter") || !int.TryParse(nestedDict["DeathCounter"].ToString(), out EndOfGameController.s_deathCounterMax)) {
			EndOfGameController.s_deathCounterMax = 4;
		}
		
	}
}
