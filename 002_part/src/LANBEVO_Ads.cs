/*
 * Sets up the game's ad and offer-wall providers and turns their callbacks into in-game currency,
 * analytics events and pauses of game time. SetupAds registers ad units per location with the
 * shared ad manager, using one provider set for Amazon builds and another for other builds, and
 * hooks SDK events to the static handlers below; DelayedInit adds a Chartboost interstitial later
 * on Amazon. Static fields carry state between callbacks: m_pendingCurrency links the Tapjoy
 * points query to the spend response, and playTimeStamp links the rewarded Vungle prompt to the
 * viewed-ad event. Offer-wall rewards are checked at setup and on every application resume.
 */
using com.amazon.device.ads;
using System.Collections.Generic;
using UnityEngine;

public class LANBEVO_Ads : MonoBehaviour
{
	/// <summary>
	/// Format string filled with the amount and the currency's name; the Tapjoy and SuperSonic
	/// reward alerts both use it.
	/// </summary>
	[LocalizableCustom] public static LocalizedString m_tapjoySuccessMsg = new LocalizedString("You earned {0} free {1}!");

	[LocalizableCustom] public static LocalizedString m_okString = new LocalizedString("OK");
	[LocalizableCustom] public static LocalizedString m_noString = new LocalizedString("No thanks");
	/// <summary>
	/// Filled with the whole part of m_vunghowmany before it is shown in the rewarded-video prompt.
	/// </summary>
	[LocalizableCustom] public static LocalizedString m_videoString = new LocalizedString("Watch a video for {0} Pizza Coins?");

	public static float m_offerVCToUSD = 1f / 6f;


	private static JALVANEXAdManager.AdUnit	m_tapjoyBanner;
	/// <summary>
	/// Currency that Tapjoy and NativeX rewards are credited to, and the "type" field of every
	/// redeem analytics event.
	/// </summary>
	private static int m_tapjoyCurrencyType = (int)JALVANEXCurrency.eType.TrackBall;
	/// <summary>
	/// Holds the Tapjoy amount between TapjoyGotCurrency asking to spend the points and
	/// TapjoySpentCurrency crediting them.
	/// </summary>
	private static int m_pendingCurrency = 0;

	/// <summary>
	/// Rewarded Vungle amount as a float with a random fraction added. Only its floor is shown and
	/// credited, while analytics logs the full value: for a base of 1, 1.37 is shown and credited
	/// as 1 and logged as "1.37".
	/// </summary>
	private static float m_vunghowmany = 1f + Random.Range(0.01f, 0.8f);

	/// <summary>
	/// Real time at which a rewarded Vungle video was requested; -1 means no rewarded play is
	/// pending, so a viewed-ad event grants nothing.
	/// </summary>
	private static float playTimeStamp = -1f;

	/// <summary>
	/// Lowest level at which the PlayHaven and Vungle interstitials are shown; the "MinIntersLevel"
	/// A/B value replaces it each time one of them is asked to show.
	/// </summary>
	private static int m_noInterstitialsTilLevel = 6;

	/// <summary>
	/// Receives AppLovin SDK events as strings. This component sits on the ad manager's GameObject,
	/// whose name SetupAds registers as the listener.
	/// </summary>
	void onAppLovinEventReceived(string ev)
	{
		if (string.Equals(ev, "DISPLAYEDBANNER"))
		{
			// A banner can still finish displaying after the manager has stopped showing the
			// banner location, so it is hidden again here.
			if (false == AutoCreatedSingleton<JALVANEXAdManager>.Instance.IsShowing(LANBEVOAdRequester.eAdLocations.Banner.ToString()))
			{
				AppLovin.HideAd();
			}
		}
		else if (string.Equals(ev, "VIDEOBEGAN"))
		{
			// Game time is stopped while an AppLovin video plays and resumed when it stops.
			JALVANEXTime.Pause();			
		}
		else if (string.Equals(ev, "VIDEOSTOPPED"))
		{
			JALVANEXTime.UnPause();
		}
	}

	public static void SetupAds()
	{
		JALVANEXAdManager mgr = AutoCreatedSingleton<JALVANEXAdManager>.Instance;
		// Registers every location name from the enum with the manager before any unit is added to
		// those locations.
		mgr.SetLocations(System.Enum.GetNames(typeof(LANBEVOAdRequester.eAdLocations)), new int[] {0, 1, 0, 0, 3});
		mgr.m_cfgPostfix = LANBEVO_GameInfo.kAdPostfix;

		AdColony.OnV4VCResult += V4VCResult;
			
		// The component must exist before the listener is registered, so that AppLovin events
		// reach onAppLovinEventReceived.
		mgr.gameObject.AddComponent<LANBEVO_Ads>();
		AppLovin.SetUnityAdListener(mgr.name);
		
		TapjoyAndroidManager.getUpdatePointsEvent += TapjoyGotCurrency;
		// Tapjoy reports the remaining points as a string; int.Parse throws if it is not a number.
		TapjoyAndroidManager.getSpendPointsResponseEvent += points => TapjoySpentCurrency(int.Parse(points));

		if (LANBEVO_GameInfo.IsAmazon)
		{
			TapjoyAndroid.init("YOUR_TAPJOY_AMAZON_APP_ID", "YOUR_TAPJOY_AMAZON_SECRET_KEY");
		}
		else
		{
			TapjoyAndroid.init("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY");
		}
		// Starts the Tapjoy balance query, whose answer comes back through TapjoyGotCurrency.
		TapjoyAndroid.getTapPoints();

		// Rewards earned outside the app are collected whenever it resumes.
		mgr.m_onApplicationResume += CheckOfferwallRewards;
		mgr.m_onApplicationPause += TapjoyClear;

		if (LANBEVO_GameInfo.IsAmazon)
		{
			Debug.Log("IS AMAZON", "AD");

			AmazonAds.initialize("YOUR_AMAZON_APP_KEY", false);
			
			ChartboostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", true);
			
			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Banner.ToString(),
			            "AmazonAd", 
			            null, 
			            ad => {
							Debug.Log("Loading amazon ad.", "AD");
							Debug.Log("Screen: " + Screen.width + ", " + Screen.height, "AD");
							// Screens at least 1024 pixels wide get the 728x90 banner, narrower
							// ones the 320x50; an 800-pixel-wide screen gets 320x50.
							if (Screen.width >= 1024) {
								AmazonAds.showBanner(AmazonAds.eAdSize.Ad_728x90);
							} else {
								AmazonAds.showBanner(AmazonAds.eAdSize.Ad_320x50);
							}
						}, 
						ad => {
							AmazonAds.hideBanner();
						},
						0f
						);
						
			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Banner.ToString(),
			            "AmazonAdIfNoOffer", 
			            null, 
			            ad => {
							// Leaves the banner slot empty while a special offer is active, so the
							// offer is not covered.
							if (MonoSingleton<SpecialOfferManager>.Exists() && MonoSingleton<SpecialOfferManager>.Instance.HasActiveOffer) {
								Debug.Log("Loading amazon ad (limited).", "AD");
								Debug.Log("Skipping banner for special offer", "AD");
								return;
							}
							if (Screen.width >= 1024) {
								AmazonAds.showBanner(AmazonAds.eAdSize.Ad_728x90);
							} else {
								AmazonAds.showBanner(AmazonAds.eAdSize.Ad_320x50);
							}
						}, 
						ad => {
							AmazonAds.hideBanner();
						},
						1f
						);
		}
		else
		{
			// Set AppLovin SDK key for this version of the app.
			AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
			
			// Initialize the AppLovin SDK.
			AppLovin.InitializeSdk();

			NativeXAndroidManager.onRedeemEvent += HandleNativeXAndroidManageronRedeemEvent;
			NativeXAndroid.init(0, JALVANEXMiscTools.GetUniqueID(), "LANBEVO", "com.quameren.lanbevo");
			InitVungle();
			
			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Banner.ToString(),
			            "AppLovinBanner", 
			            null,
			            ad => {
							// Both coordinates are passed to AppLovin unchanged; their meaning is
							// defined by the SDK.
							AppLovin.ShowAd(-10000f, -50000f);
						}, 
						ad => {
							AppLovin.HideAd();
						}, 
						0f
						);

			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Banner.ToString(),
			            "AppLovinIfNoOffer", 
			            null,
			            ad => {
							if (MonoSingleton<SpecialOfferManager>.Exists() && MonoSingleton<SpecialOfferManager>.Instance.HasActiveOffer) {
								Debug.Log("Skipping banner for special offer", "AD");
								return;
							}
							AppLovin.ShowAd(-10000f, -50000f);
						}, 
						ad => {
							AppLovin.HideAd();
						}, 
						1f
						);

			JALVANEXAdManager.AdUnit appLovinInters = mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Interstital.ToString(),
			            "AppLovinInters", 
						ad => {
							AppLovin.PreloadInterstitial();
							// For this unit, whether it is ready comes from AppLovin's own preload
							// state rather than only from a MarkPreloaded call.
							ad.m_overrideIsPreloadedFunc = AppLovin.HasPreloadedInterstitial;
						}, 
						ad => {
							AppLovin.ShowInterstitial();
						},
						ad => {

		                },
						1f
						);
			appLovinInters.m_overrideIsPreloadedFunc = () => AppLovin.HasPreloadedInterstitial();
			
			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Interstital.ToString(),
						"PHInters", 
						null,
						ad => {
							RRGABTestManager.TryGetIntValue(mgr.m_abTestData, "MinIntersLevel", ref m_noInterstitialsTilLevel);

							// Below the minimum level the show call does nothing: at level 5
							// against the default of 6, no PlayHaven content is requested.
							if (SingletonResource<ProgressionManager>.Instance.GetCurrentLevel() >= m_noInterstitialsTilLevel)
							{
            					// Event hooks are attached once, before the first content request,
            					// so the game pauses while the content is displayed.
            					InitPlayhaven();
            					Debug.Log("PHInters: go!", "AD");
        						PlayHaven.PlayHavenManager.instance.ContentRequest("level_failed", true);
							}
		                },
						ad => {
							
						}, 
						1f
						);
			
			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Interstital.ToString(),
			            "VungleInter", 
						ad => {
							// InitVungle runs only once, so calling it from several units is
							// harmless; after that, readiness is left to Vungle's ad availability.
							InitVungle();
							ad.m_overrideIsPreloadedFunc = Vungle.isAdvertAvailable;
							ad.MarkPreloaded();
						},
						ad => {
							RRGABTestManager.TryGetIntValue(mgr.m_abTestData, "MinIntersLevel", ref m_noInterstitialsTilLevel);
							
							if (SingletonResource<ProgressionManager>.Instance.GetCurrentLevel() >= m_noInterstitialsTilLevel)
							{
								// A non-rewarded interstitial clears any pending rewarded
								// timestamp, so its viewed-ad event grants no currency.
								playTimeStamp = -1f;
								Vungle.displayAdvert(true);
							}
		                },
						ad => {
							
						},
						1f
						);

			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Offerwall.ToString(), 
				        "NXOffers", 
				        null,
				        ad => {
							NativeXAndroid.showOfferWall(true);
						}, 
						ad => {
							
						}, 
						0f
						);
			
			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Offerwall.ToString(), 
						"SSAOffers", 
						null,
						ad => {
							SuperSonicAndroid.showOfferWall("YOUR_SUPERSONIC_APP_KEY", JALVANEXMiscTools.GetUniqueID());
						}, 
						ad => {
							
						}, 
						1f
						);

			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.AppExit.ToString(), 
						"PHExit", 
						null,
						ad => {
							PlayHaven.PlayHavenManager.instance.ContentRequest("game_quit", true);
						}, 
						ad => {
							
						}, 
						1f
						);

			mgr.AddUnit(LANBEVOAdRequester.eAdLocations.VideoOffer.ToString(), 
						"CurrencyVungle", 
						ad => {
							InitVungle();
							ad.m_overrideIsPreloadedFunc = Vungle.isAdvertAvailable;
							ad.MarkPreloaded();
						}, 
						ad => {
							// The video offer is only offered once the tutorial has reached the
							// wait for the starter offer.
							if (TutorialManager.CurrentState >= TutorialManager.eState.NoobOfferWaitDay2)
							{
								// Without A/B data the amount from the previous prompt, or the
								// startup value, is kept.
								if ((object)mgr.m_abTestData != null)
								{
									// Starts at 1 and is passed by ref, so the "VungReward" value,
									// when present, replaces it.
									int vunghowmanybase = 1;
									RRGABTestManager.TryGetIntValue(mgr.m_abTestData, "VungReward", ref vunghowmanybase);
									m_vunghowmany = vunghowmanybase + Random.Range(0.01f, 0.8f);
								}
								
								// Subscribed just before the alert; the handler removes itself on
								// the first button click.
								JALVANEXEtceteraManager.alertButtonClickedEvent += JALVANEXEtceteraManager_vungleButtonClickedEvent;
								AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageAndTwoButtons(
									JALVANEXMiscTools.StringFormat((string)m_videoString, Mathf.FloorToInt(m_vunghowmany)),
									string.Empty, 
									(string)m_noString, 
									(string)m_okString
								);
							}
						}, 
						ad => {
							
						}, 
						0f
						);
		}

		// Tapjoy offer wall and AdColony video units below are added for both build types.
		mgr.AddUnit(LANBEVOAdRequester.eAdLocations.Offerwall.ToString(), 
		            "TJOffers", 
		            null,
		            ad => {
						TapjoyAndroid.showOffers();
					}, 
					ad => {
						
					}, 
					0f
					);

		mgr.AddUnit(LANBEVOAdRequester.eAdLocations.VideoOffer.ToString(), 
		            "AdColonyOffer", 
		            ad => {
						if (LANBEVO_GameInfo.IsAmazon)
						{
			            	AdColony.Configure("version:"+JALVANEXMiscTools.GetBundleVersion(), 
			                	"YOUR_ADCOLONY_AMAZON_APP_ID",
			                	"YOUR_ADCOLONY_AMAZON_ZONE_ID"
			            	);
						}
						else
						{
							AdColony.Configure("version:"+JALVANEXMiscTools.GetBundleVersion(), 
								"YOUR_ADCOLONY_APP_ID",
								"YOUR_ADCOLONY_ZONE_ID"
								);
						}
						// Readiness is taken from AdColony's video availability each time it is
						// checked, not only from the mark set here.
						ad.m_overrideIsPreloadedFunc = AdColony.IsV4VCAvailable;
						ad.MarkPreloaded();
					}, 
					ad => {
						// Like the Vungle video, the AdColony offer is only available once the
						// tutorial reaches the starter-offer wait.
						if (TutorialManager.CurrentState >= TutorialManager.eState.NoobOfferWaitDay2)
						{
							AdColony.OfferV4VC(true);
						}
					}, 
					ad => {
						
					}, 
					1f
					);
		// A completed purchase that is not flagged suspicious turns ads off through the manager.
		JALVANEXStoreKitManager.purchaseSucceededEvent += JALVANEXStoreKitManager_purchaseSucceededEvent;

		// Collects rewards already earned on offer walls at startup, as is also done on every
		// resume.
		CheckOfferwallRewards();
	}

	static void ChartboostAndroidManager_didFailToCacheMoreAppsEvent()
	{
		Debug.LogError("FAILED to cache more games/Chartboost");
	}

	/// <summary>
	/// Adds the Chartboost interstitial only on Amazon builds; it runs separately from SetupAds and
	/// after it, since it uses the same manager instance.
	/// </summary>
	public static void DelayedInit()
	{
		if (LANBEVO_GameInfo.IsAmazon) {
			ChartboostAndroidManager.didFailToCacheMoreAppsEvent += ChartboostAndroidManager_didFailToCacheMoreAppsEvent;
			ChartboostAndroid.cacheMoreApps();

			AutoCreatedSingleton<JALVANEXAdManager>.Instance.AddUnit(LANBEVOAdRequester.eAdLocations.Interstital.ToString(), 
                "ChartboostInter", 
			   	ad => {
			   		Debug.Log("Caching Chartboost", "AD");
                    ChartboostAndroid.cacheInterstitial(null);
                    // Each preload attaches new cache-success and cache-failure handlers for the
                    // cached location.
                    ChartboostAndroidManager.didCacheInterstitialEvent += loc => {
                        // Log the fact that the interstitial was cached successfully.
                        Debug.Log("Succeeded caching interstitial: " + (string.IsNullOrEmpty(loc) ? "NA" : loc), "AD");
                        ad.MarkPreloaded();
                    };
                    ChartboostAndroidManager.didFailToCacheInterstitialEvent += loc => {
                        // Log the reason the interstitial was not cached successfully.
			            Debug.LogError("FAILED caching interstitial: " + (string.IsNullOrEmpty(loc) ? "NA" : loc));
                    };
					// The unit is marked ready at once, without waiting for caching, so the show
					// step checks Chartboost's cache itself and only logs when nothing is cached.
					ad.MarkPreloaded();
                },
				ad => {                
                    // Try to show an interstitial
	                Debug.Log("Chartboost inter", "AD");
	                if (ChartboostAndroid.hasCachedInterstitial(null)) {
                        ChartboostAndroid.showInterstitial(null);
	                } else {
	                	Debug.Log("Chartboost no inter", "AD");
	                }
                },
                ad => {
                
                },
                1f
				);
		}
	}
	
	static void InitVungle()
	{
		// The flag keeps the SDK init and the event subscriptions below to a single run, however
		// many units call this.
		if (bVungleInited)
			return;

		bVungleInited = true;

		Vungle.init("YOUR_VUNGLE_ANDROID_APP_ID", "YOUR_VUNGLE_IOS_APP_ID");
		Vungle.onAdViewedEvent += (timeWatched, totalDuration) => 
		{
			Debug.Log("vungle onadviewedEvenet: " + timeWatched + " / " + totalDuration, "AD");
			
			// Rewards only a rewarded play requested through the prompt and watched past the given
			// fraction of its length.
			if (playTimeStamp != -1f && timeWatched / totalDuration > 0.85434198379516602f)
			{
				float actualtimeplayed = Time.realtimeSinceStartup - playTimeStamp;
				// Wall-clock time since the OK click must be between 0.9 and 4 times the reported
				// watch time: for 30 seconds watched it must be over 27 and under 120 seconds.
				if (actualtimeplayed > timeWatched * 0.9f && actualtimeplayed < timeWatched * 4f)
				{
					Dictionary<string, string> parameters = new Dictionary<string, string>();
					parameters["from"] = "vungle";
					parameters["howmuch"] = m_vunghowmany.ToString();
					JALVANEXAnalytics.LogEventWithParameters("Ad.GotFree", parameters);
					
					Singleton<JALVANEXCurrency>.Instance.AddCurrency((int)JALVANEXCurrency.eType.TrackBall, Mathf.FloorToInt(m_vunghowmany));
				}
				// Cleared whether or not the time check passed, so one rewarded play grants at
				// most one reward.
				playTimeStamp = -1f;
			}
		};
		
		Vungle.onAdEndedEvent += () => {Debug.Log("vungle onAdEndedEvent", "AD");};
	}
	
	/// <summary>
	/// AdColony reward callback; currency is credited only on success and only when the reward name
	/// contains "coin" in any letter case.
	/// </summary>
	static void V4VCResult(bool success, string name, int amount)
	{
		Debug.Log("V4VCResult: " + success + " " + name + " " + amount);
		if (success)
		{
			if (name.ToLower().Contains("coin"))
			{
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters["from"] = "AdColony";
				parameters["howmuch"] = amount.ToString();
				JALVANEXAnalytics.LogEventWithParameters("Ad.GotFree", parameters);
				
				Singleton<JALVANEXCurrency>.Instance.AddCurrency((int)JALVANEXCurrency.eType.TrackBall, amount);
			}
		}
		else
		{
			Debug.LogError("Failed V4VC");
		}
	}

	static void JALVANEXEtceteraManager_vungleButtonClickedEvent (string obj)
	{
		JALVANEXEtceteraManager.alertButtonClickedEvent -= JALVANEXEtceteraManager_vungleButtonClickedEvent;
		// The clicked button is identified by comparing its text with the localized OK label.
		if (obj == (string)m_okString)
		{
			Vungle.displayIncentivizedAdvert(true, JALVANEXMiscTools.GetUniqueID());
			// Timestamp is taken when the video is requested; the viewed-ad handler in InitVungle
			// compares it with the reported watch time.
			playTimeStamp = Time.realtimeSinceStartup;
		}
	}

	static bool bVungleInited = false;

	static bool m_bPHReady = false;
	/// <summary>
	/// Pauses game time while PlayHaven content is displayed and resumes it on dismissal; the flag
	/// stops the handlers from being attached twice.
	/// </summary>
	public static void InitPlayhaven()
	{
		if (m_bPHReady)
			return;
		PlayHaven.PlayHavenManager.instance.OnWillDisplayContent += 
			requestId => {
				Debug.Log("PHInters: about to show content", "AD");
				JALVANEXTime.Pause();
			};
		
		PlayHaven.PlayHavenManager.instance.OnDismissContent += 
			(requestId, dismissType) => {
				Debug.Log("PHInters: content done", "AD");
				JALVANEXTime.UnPause();
			};

		m_bPHReady = true;
	}

	protected static void JALVANEXStoreKitManager_purchaseSucceededEvent (string prodId, JALVANEXStoreKit.ReceiptBase receipt, bool bSuspicious)
	{
		if (false == bSuspicious)
		{
			AutoCreatedSingleton<JALVANEXAdManager>.Instance.DisableAds();
		}
	}

	public static void LogRedeemEvent(string provider, int coins)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["provider"] = provider;
		parameters["amount"] = coins.ToString();
		parameters["type"] = m_tapjoyCurrencyType.ToString();
		JALVANEXAnalytics.LogEventWithParameters("Offerwall_redeem", parameters);
	}

	/// <summary>
	/// Adds up all NativeX balances and credits them as one reward. An amount that does not parse
	/// counts as 0, so "5", "abc" and "3" give 8; a total of 0 or less credits and logs nothing.
	/// </summary>
	static void HandleNativeXAndroidManageronRedeemEvent(List<NativeXBalance> balances)
	{
		int rewardTotal = 0;
		foreach (NativeXBalance balance in balances)
		{
			int amt;
			int.TryParse(balance.amount, out amt);
			rewardTotal += amt;
		}
		
		if (rewardTotal > 0)
		{
			Singleton<JALVANEXCurrency>.Instance.AddCurrency(m_tapjoyCurrencyType, rewardTotal);

			LogRedeemEvent("NativeX", rewardTotal);
		}
	}

	static void HandleNativeXManagerofferWallDidRedeemGameBalancesEvent(List<object> response)
	{
		Debug.Log("w3i redeemed: " + response.Count, "IAP");
		for (int i = 0; i < response.Count; ++i)
		{
			// Each entry is expected to be a dictionary whose "Amount" is a boxed double; the cast
			// to int drops the fraction, so 2.9 becomes 2.
			Dictionary<string, object> curBalanceJson = (Dictionary<string, object>) response[i];
			Debug.Log("W3i: Reward " + curBalanceJson["Amount"] + ", " + curBalanceJson["Amount"].GetType().ToString(), "IAP");

			int rewardDelta = (int) ((double) curBalanceJson["Amount"]);
			if (rewardDelta > 0)
			{
				Singleton<JALVANEXCurrency>.Instance.AddCurrency(m_tapjoyCurrencyType, rewardDelta);

				LogRedeemEvent("NativeX", rewardDelta);
			}
		}
	}

	/// <summary>
	/// Answer to getTapPoints. The points are not credited here: the whole balance is spent back on
	/// Tapjoy first and credited only in TapjoySpentCurrency, so the same points are not credited
	/// again on the next balance query.
	/// </summary>
	static void TapjoyGotCurrency(int howmany)
	{
		if (howmany > 0)
		{
			Debug.Log("tapjoy currency: " + howmany, "IAP");
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["amount"] = howmany.ToString();
			JALVANEXAnalytics.LogEventWithParameters("GetFreeCoins", parameters);

			m_pendingCurrency = howmany;
			TapjoyAndroid.spendTapPoints(howmany);
		}
	}

	static void TapjoySpentCurrency(int remaining)
	{
		Debug.Log("tapjoy spent currency, remaining: " + remaining, "IAP");
		// Credits the amount saved before the spend request, then shows the alert and resets it to
		// 0.
		Singleton<JALVANEXCurrency>.Instance.AddCurrency(m_tapjoyCurrencyType, m_pendingCurrency);
		LogRedeemEvent("Tapjoy", m_pendingCurrency);

		Debug.Log("Show message", "IAP");
		string msg = JALVANEXMiscTools.StringFormat((string)m_tapjoySuccessMsg, m_pendingCurrency, JALVANEXCurrency.ms_currencies[m_tapjoyCurrencyType]);
		AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(msg, string.Empty, (string)m_okString);
		m_pendingCurrency = 0;
	}

	/// <summary>
	/// Queries Tapjoy, NativeX and SuperSonic for earned rewards; each answer arrives through its
	/// own handler above or below.
	/// </summary>
	static void CheckOfferwallRewards()
	{
		TapjoyAndroid.getTapPoints();

		NativeXAndroid.redeemCurrency();

		SuperSonicOffersHelpers.CheckCompletedOffers("YOUR_SUPERSONIC_APP_KEY", JALVANEXMiscTools.GetUniqueID(), SuperSonicGotRewards);
	}

	static void TapjoyClear()
	{
		if (m_tapjoyBanner != null)
		{
			m_tapjoyBanner.MarkNone();
		}
	}

	static void SuperSonicGotRewards(int reward)
	{
		Debug.Log("SuperSonic got rewards: " + reward, "AD");
		Singleton<JALVANEXCurrency>.Instance.AddCurrency((int)JALVANEXCurrency.eType.TrackBall, reward);
		LogRedeemEvent("SuperSonic", reward);

		// Reuses the Tapjoy reward text, with the TrackBall currency's name filled in.
		string msg = JALVANEXMiscTools.StringFormat((string)m_tapjoySuccessMsg, reward, JALVANEXCurrency.ms_currencies[(int)JALVANEXCurrency.eType.TrackBall]);
		AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(msg, string.Empty, (string)m_okString);
	}
}
