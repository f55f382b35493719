/*
 * Runs the startup screen as a coroutine. It shows a loading indicator, initializes game info and
 * ads, and waits until player stats are fully loaded and the stamina manager exists. It then
 * compares a remotely configured version value with the bundle version and may raise an update
 * alert. After loading the tutorial or the main menu, it either continues at once or reveals a
 * continue button. OnContinue destroys the splash and hands control to the tutorial level setup or
 * the main menu; s_isUp reports whether the splash is showing.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoSingleton<SplashScreen>
{
    public static bool s_isUp = false;
    private const float kNetWaitTime = 3.0f;
    public UIButton m_ContinueButton;
	public GameObject m_loading;
    private LocalizedString m_updateText = new LocalizedString("There's a new version of Dead on Delivery");
    private LocalizedString m_updateYes = new LocalizedString("Update now");
    private LocalizedString m_updateNo = new LocalizedString("Later");

    IEnumerator Start()
    {
		bool bNeedsUpdate = false;
        s_isUp = true;     
        NGUITools.SetActive(m_ContinueButton.gameObject, false);
		NGUITools.SetActive(m_loading, true);
		
		LANBEVO_GameInfo.StaticInitialize();
		
		// Keeps the splash alive across the level load below, so this coroutine can finish after
		// the scene changes.
		DontDestroyOnLoad(gameObject);
					
		// allow player objects to awake
		yield return 0;
		LANBEVO_Ads.DelayedInit();

        // check to see if a player is logged in first.
        while (!AutoCreatedSingleton<PlayerStats>.Exists() || !AutoCreatedSingleton<PlayerStats>.Instance.EverythingLoaded || !AutoCreatedSingleton<StaminaManager>.Exists())
        {
            yield return 0;
        }
		
		// see if latest version matches current and alert player to new version if necessary		
		string newVer = string.Empty;
		// Tries the store-specific version key first, then falls back to the generic "currVer". An
		// empty value skips the check.
		if(LANBEVO_GameInfo.IsAmazon) {
			newVer = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("currVer.az");
		}else{
			newVer = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("currVer.gp");
		}
		if(newVer == string.Empty) {
			newVer = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("currVer");
		}
		if(newVer != string.Empty && TutorialManager.CurrentState != TutorialManager.eState.TutorialBasics ) {
			Debug.Log("Checking ver: " + newVer + " vs myver " + JALVANEXMiscTools.GetBundleVersion(),"Platform");
			// Only nag about the same new ver once
			string lastAlerted = PlayerPrefs.GetString("lastUpdVer",string.Empty);
			// lastUpdVer is written as soon as the alert shows, so a later launch never prompts
			// again for the same version, whatever the answer.
			if(lastAlerted != newVer && JALVANEXMiscTools.CompareVersions(newVer)) {
				bNeedsUpdate = true;
				// The handler unsubscribes itself on the first response, so each alert is handled
				// once.
				JALVANEXEtceteraManager.alertButtonClickedEvent += JALVANEXEtceteraManager_alertButtonClickedEvent;
				Debug.Log("Notifying for update version: " + newVer,"Platform");

				AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageAndTwoButtons(m_updateText,string.Empty,m_updateNo,m_updateYes);
				PlayerPrefs.SetString("lastUpdVer",newVer);
			}
		}
		
		SingletonResource<InvItemImgRegistry>.CreateInstance();
		
		PlayerStats.IsSafeToUpdateData = false;
		if(TutorialManager.CurrentState == TutorialManager.eState.TutorialBasics) {
			yield return StartCoroutine(ProgressionManager.Instance.GotoTutorial());
		}else{
	        yield return Application.LoadLevelAsync("MainMenu");
		}
	
		NGUITools.SetActive(m_loading,false);
		
		// Without an update prompt the splash closes itself. Otherwise the continue button is
		// revealed, and the alert's "Later" answer also calls OnContinue.
		if(TutorialManager.CurrentState == TutorialManager.eState.TutorialBasics || !bNeedsUpdate) {
			OnContinue();	
		}else{
        	NGUITools.SetActive(m_ContinueButton.gameObject, true);
		}
    }
	
	private void JALVANEXEtceteraManager_alertButtonClickedEvent (string resp)
	{
		JALVANEXEtceteraManager.alertButtonClickedEvent -= JALVANEXEtceteraManager_alertButtonClickedEvent;
		// Choosing update opens the platform's store page and does not continue, so the splash
		// stays up.
		if(resp == m_updateYes) {
			if(LANBEVO_GameInfo.IsAmazon) {
				Application.OpenURL("http://www.amazon.com/gp/product/B00HA1SNWE/ref=sr_1_1?s=mobile-apps&ie=UTF8&qid=1387422267&sr=1-1&keywords=dead+on+delivery");
			}else{
				Application.OpenURL("market://details?id=com.quameren.lanbevo");
			}
		}else{
			// no
			OnContinue();
		}
	}

    public void OnContinue()
    {	
		JALVANEXAnalytics.LogEvent("SplashOnContinue", false, false);
        s_isUp = false;
		
		AutoCreatedSingleton<PlayerStats>.Instance.TryDestroySheets();
			
        // Unity destroys the object at the end of the frame, so the hand-off below still runs.
        Destroy(gameObject);
        if (TutorialManager.CurrentState == TutorialManager.eState.TutorialBasics)
        {
            MonoSingleton<LevelSetup>.Instance.ManualStart();
        }
        else
        {
            MonoSingleton<MainMenuControl>.Instance.NotifySplashGone();
        }
    }
}
