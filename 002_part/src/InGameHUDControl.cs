/*
 * Runs the in-game heads-up display. Each frame, Update copies timer, score, coins, powerup,
 * health and shield values from the level and VIP 0 into the HUDUi context the view model binds
 * to, and animates a health ring through its material alpha and texture offset. Start subscribes
 * handlers to static game events such as coins, goal items, deliveries, deaths, area transitions
 * and stamina changes, and OnDestroy removes those handlers. Button handlers switch NGUI panels,
 * pause or unpause through PauseHandler, and send restart, next-day and exit actions through
 * ProgressionManager, StaminaManager and PopupManager. OnReset returns panels and per-run fields
 * to their starting state, and coroutines or Invoke delay steps so animations can finish first.
 */
using System.Collections;
using UnityEngine;

public class InGameHUDControl : MonoSingleton<InGameHUDControl>
{
    // must match RingController.cs for visuals to be correct
    private const float kHealAlpha = 0.44f;
    private const float scaleFactor = 4f;

    private HUDUi m_hudUI;
    public HUDViewModel m_HUDViewModel;
    public UICamera m_uiCamera;
    /// <summary>
    /// Health value the ring last displayed. Update compares the VIP's current health against it to
    /// detect damage or healing, and moves it toward rising health at a capped rate.
    /// </summary>
    private float healthLeft;
    private float healthTotal;

    /// <summary>
    /// Last shield value pushed to the HUD, so the shield fields are rewritten only when the value
    /// moves or the HUD shows no shield.
    /// </summary>
    private float shieldHealthLeft;
    private float shieldHealthTotal;

    public GameObject m_collectEffectPrefab;
    public GameObject m_collectEffectFinishedPrefab;
    public AreaTransitionController m_areaTransitionController;
    public GameObject m_timerLabel;
    public Color m_cashTextColor;

    public Renderer m_healthRing;
    /// <summary>
    /// Seconds into the ring's fade-in, stay and fade-out cycle. Zero means idle and hidden; any
    /// positive value means a cycle is running.
    /// </summary>
    private float m_healthRingTimer = 0.0f;
    /// <summary>
    /// Index in ItemsToCollect whose name matches the current collect effect. CreateCollectEffect
    /// sets it, and OnCollectItem uses it to pick the child of m_goalItemList to punch.
    /// </summary>
    private int m_goalItemNumCurrent = 0;
    public GameObject m_goalItemList;
    /// <summary>
    /// Cached result of the tag lookup in ShowHUDOverlay. FindGameObjectWithTag only finds active
    /// objects, so once the camera is hidden only this reference can turn it back on.
    /// </summary>
    private GameObject hudCam;

    public GameObject m_pausePanel;
    public GameObject m_mainHUDPanel;
    public GameObject m_areaTransitionPanel;
    public GameObject m_buildingSearchPanel;
    public GameObject m_exitUnlockedPanel;
    public GameObject m_endOfGamePanel;
    public GameObject m_respawnUpsellPanel;
    public GameObject m_deathUpsellPanel;
    public GameObject m_exitConfirmPanel;
    public GameObject m_newDayStartPanel;
    public Animation m_newDayAnim;
    public GameObject m_pauseButtons;
    public GameObject m_pauseTutorialButtons;

    public GameObject m_screenDim;
    public TweenAlpha m_screenDimAnim;
    
    /// <summary>
    /// Makes OnLevelExitUnlocked run its panel sequence once between resets.
    /// </summary>
    private bool m_exitUnlockedPanelShown = false;
    
    /// <summary>
    /// With the defaults 0.2, 0.5 and 0.5, a damage ring reaches full alpha at 0.2 s, holds until
    /// 0.7 s and is gone at 1.2 s.
    /// </summary>
    public float m_healthRingFadeInTime = 0.2f;
    public float m_healthRingStayTime = 0.5f;
    public float m_healthRingFadeOutTime = 0.5f;

    public float m_healthRingCritical = 0.2f; // 20%
    public float m_healthRingCritRate = 9f; // pulses per second
    public float m_healthRingCritMaxAlpha = 0.5f;

    /// <summary>
    /// With healthLeft 50, health jumping to 60 and a 0.1 s frame, the ring shows 50.8 that frame
    /// and keeps climbing over later frames.
    /// </summary>
    public float m_healthRingMaxIncrRate = 8f; // HP per second
    /// <summary>
    /// Peak alpha of the running cycle, set to 1 on damage or kHealAlpha on healing.
    /// </summary>
    private float m_maxAlpha = 1f;

    public GameObject m_goalItemEffect;
    /// <summary>
    /// Names of the item the active collect effect is counting. OnCollectItem compares incoming
    /// names with m_currentGoalEffectName to choose between adding to the count and replacing the
    /// effect.
    /// </summary>
    public static string m_currentGoalEffectName;
    public static string m_currentGoalEffectNamePlural;

    public GameObject m_HUDPauseButton;
    public GameObject m_pausedMissionsPanel;
    public GameObject m_pausedEndlessPanel;
    
    /// <summary>
    /// Checked by OnMenuButtonPressed. DisablePause and EnablePause change it together with the
    /// pause button's visibility.
    /// </summary>
    public bool m_allowUserPause = true;
    
    public GameObject m_itemCollectLabel;
    public GameObject m_itemCollectPrefab;
    /// <summary>
    /// Flying sprite most recently spawned by CollectItemEffect. Only this one is destroyed in
    /// CollectItemEffectEnd.
    /// </summary>
    private GameObject m_itemCollectSprite;
	/// <summary>
	/// While false, OnApplicationFocus ignores focus changes when running in the editor.
	/// </summary>
	public static bool m_bEditorListenFocus = false;

    /// <summary>
    /// Alert title and text that AreaTransitionEnd shows when PlayerStats reports no next level.
    /// </summary>
    private static LocalizedString m_nomoreLevels = new LocalizedString("New months to play, coming soon!");
    private static LocalizedString m_nomoreText = new LocalizedString("Try out Endless Mode until then, in the Main Menu!");

    public void DisablePause()
    {
        if (m_HUDPauseButton != null)
            m_HUDPauseButton.SetActive(false);

        m_allowUserPause = false;
    }

    public void EnablePause()
    {
        if (m_HUDPauseButton != null)
            m_HUDPauseButton.SetActive(true);

        m_allowUserPause = true;
    }

    /// <summary>
    /// Handler for BuildingSearchTrigger.s_startSearchFunc. It turns off the triggering collider so
    /// that trigger cannot start the search again, then shows the panel and starts the Building
    /// component, which the panel must carry.
    /// </summary>
    public void StartBuildingSearch(Collider instigator)
    {
        if (instigator != null)
        {
            instigator.enabled = false;
        }

        m_buildingSearchPanel.SetActive(true);
        m_buildingSearchPanel.GetComponent<Building>().StartSearch();
    }

    /// <summary>
    /// Reverses StartBuildingSearch on the same Building component; the collider disabled there is
    /// not turned back on here.
    /// </summary>
    public void EndBuildingSearch()
    {
        m_buildingSearchPanel.SetActive(false);
        m_buildingSearchPanel.GetComponent<Building>().EndSearch();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        HumanVIP.s_onItemGet += new System.Action(OnSavedCivilian);

        PickupCollector.s_onCoinGet += new System.Action<int>(OnCollectCoins);
        BuildingSearchTrigger.s_startSearchFunc += new System.Action<Collider>(StartBuildingSearch);
        
        // m_hudUI must be assigned before OnReset and RefreshStaminaUI run, because both write
        // into the HUD context.
        m_hudUI = m_HUDViewModel.Context;

        OnReset();

        StaminaManager.OnStaminaChange += RefreshStaminaUI;
        ProgressionManager.s_onTransitionLevelEvent += new System.Action(OnAreaTransition);
        ProgressionManager.s_onFinishedTransitionEvent += new System.Action(OnReset);
        PizzaSpawnManager.s_onPickupGoalItemEvent += new PizzaSpawnManager.ItemCollectEvent(OnCollectGoalItem);
        PizzaSpawnManager.s_onLevelExitUnlockedEvent += new System.Action(OnLevelExitUnlocked);
        PizzaSpawnManager.s_onDeliveredEvent += new System.Action<int>(OnDeliverPizza);
        LevelSetup.s_onPlayerDeath += new System.Action(OnPlayerDeath);

        // Initial fill, because OnStaminaChange only reports later changes.
        RefreshStaminaUI();
        
        // Hidden until Update sees the VIP's health move.
        m_healthRing.gameObject.SetActive(false);

        // Single completed placeholder entry for the list of missions finished in game.
        m_hudUI.UIMissionsInGameComplete.Add(new UIMissionItem() { MissionComplete = true, MissionDesc = string.Empty, MissionProgressBarEnabled = false, MissionExpReward = 0, MissionExpShow = false });

        // Create the calendar day items
        for (int i = 0; i < 30; ++i)
        {
            // Builds 30 day entries numbered 1 to 30, which matches the 30-day month math in
            // OnDayStartPanelShow. DayHasUnlock is true where PlayerStats gives that day a
            // positive kill target.
            m_hudUI.UICalendarDays.Add(new UICalendarDayInGame() { DayNum = i + 1, DayIsComplete = false, DayIsCurrent = false, DayIsLocked = false, DayHasUnlock = AutoCreatedSingleton<PlayerStats>.Instance.GetKillTarget(i + 1) > 0 });
        }

        // One empty entry backs the respawn upsell's mission display.
        m_hudUI.UIMissionRespawnUpsell.Add(new UIMissionItem());

        // We disable HUD on the start screen.
        if (MonoSingleton<MainMenuControl>.Exists() && MonoSingleton<MainMenuControl>.Instance.IsActive)
        {
            ShowHUD(false, false);
        }

        // The parent survives scene loads, and ShowHUD toggles this same parent.
        DontDestroyOnLoad(transform.parent.gameObject);
    }

    private void OnDestroy()
    {
        // Each removal builds a new delegate from the same method and instance. Delegate equality
        // compares target and method, so this removes the subscription added in Start.
        StaminaManager.OnStaminaChange -= RefreshStaminaUI;
        ProgressionManager.s_onTransitionLevelEvent -= new System.Action(OnAreaTransition);
        ProgressionManager.s_onFinishedTransitionEvent -= new System.Action(OnReset);
        PizzaSpawnManager.s_onPickupGoalItemEvent -= new PizzaSpawnManager.ItemCollectEvent(OnCollectGoalItem);
        PizzaSpawnManager.s_onLevelExitUnlockedEvent -= new System.Action(OnLevelExitUnlocked);
        PizzaSpawnManager.s_onDeliveredEvent -= new System.Action<int>(OnDeliverPizza);
        PickupCollector.s_onCoinGet -= new System.Action<int>(OnCollectCoins);
        HumanVIP.s_onItemGet -= new System.Action(OnSavedCivilian);
        BuildingSearchTrigger.s_startSearchFunc -= new System.Action<Collider>(StartBuildingSearch);
        LevelSetup.s_onPlayerDeath -= new System.Action(OnPlayerDeath);

        // Clears the wait flag that OnAreaTransition sets, so ProgressionManager is not left
        // waiting on a transition screen after this HUD is gone.
        if(SingletonResource<ProgressionManager>.Exists())
        {
            SingletonResource<ProgressionManager>.Instance.m_waitForTransitionScreen = false;
        }
    }

    /// <summary>
    /// Showing only acts when the HUD is inactive in the hierarchy, so repeated show calls do not
    /// reset a running HUD. It resets unless bNoReset is true. Hiding always deactivates the shared
    /// parent.
    /// </summary>
    public void ShowHUD(bool bShow, bool bNoReset = false)
    {
        if (bShow && !gameObject.activeInHierarchy)
        {
            transform.parent.gameObject.SetActive(true);

            if (!bNoReset)
            {
                OnReset();
            }
        }
        else if (!bShow)
        {
            transform.parent.gameObject.SetActive(false);
        }
    }

    public void ShowHUDOverlay(bool bShow)
    {
        // Toggles the minimap camera and the camera tagged HUDCamera together. Both are skipped
        // quietly when absent.
        if(MonoSingleton<SkyCam>.Exists() )
            MonoSingleton<SkyCam>.Instance.m_miniMapCamera.gameObject.SetActive(bShow);

        if (hudCam == null)
            hudCam = GameObject.FindGameObjectWithTag("HUDCamera");

        if (hudCam != null)
            hudCam.SetActive(bShow);
    }
    
    private void Update()
    {
        // Update does nothing until a LevelSetup exists, so the HUD can sit on the menu without a
        // level.
        if (!MonoSingleton<LevelSetup>.Exists())
			return;
		
		LevelSetup ls = MonoSingleton<LevelSetup>.Instance;
        if (!ls.m_isTutorial)
        {
            // The remaining time is RageStart minus elapsed time, rounded up and floored at zero.
            // For example, RageStart 90 and elapsed 25.3 give ceil(64.7) = 65 s, shown as "1:05".
            System.TimeSpan remain = new System.TimeSpan(0, 0, Mathf.Max(Mathf.CeilToInt(ls.RageStart - ls.m_elapsedTime), 0));
            m_hudUI.TimeRemaining = JALVANEXMiscTools.StringFormat("{0}:{1:00}", new object[] { remain.Minutes, remain.Seconds });

            // In the last 10 s the label scale pulses between 29 and 39 at 8 rad/s on all axes and
            // turns red. From 10 to 30 s it pulses at 4 rad/s with z fixed at 1 and turns yellow.
            // Scale only changes while the area is live, so it stays where it was when the area
            // ends.
            if (remain.TotalSeconds <= 10.0)
            {
                if (!ls.AreaEnded)
                {
                    float set1 = Mathf.Sin(ls.m_elapsedTime * 4f * 2f) * 5f + 34f;
                    m_timerLabel.transform.localScale = new Vector3(set1, set1, set1);
                }
                m_hudUI.TimeColor = Color.red;
            }
            else if (remain.TotalSeconds <= 30.0)
            {
                if (!ls.AreaEnded)
                {
                    float set2 = Mathf.Sin(ls.m_elapsedTime * 4f) * 5f + 34f;
                    m_timerLabel.transform.localScale = new Vector3(set2, set2, 1f);
                }
                m_hudUI.TimeColor = Color.yellow;
            }
            else
                m_hudUI.TimeColor = Color.white;
        }

        // Score and coins are copied only while the area is live, so the HUD keeps the totals from
        // the moment the area ended.
        if (!ls.AreaEnded)
        {
            m_hudUI.Score = PickupCollector.m_staticscore;
            m_hudUI.CoinsGained = PickupCollector.m_staticcoins;

            if (SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
            {
                m_hudUI.EndlessMult = PickupCollector.m_endlessMult;
            }
        }

        // An empty powerup name means no powerup. A charge count shows only above one, so a single
        // charge shows empty text.
        if (string.IsNullOrEmpty(PowerupBase.s_powerupName))
        {
            m_hudUI.HavePowerup = false;
            m_hudUI.PowerupCharges = string.Empty;
        }
        else
        {
            m_hudUI.HavePowerup = true;
            m_hudUI.PowerupName = PowerupBase.s_powerupName;

            if (PowerupBase.s_currentPowerup != null)
            {
                int charges = PowerupBase.s_currentPowerup.ChargesLeft;
                m_hudUI.PowerupCharges = (charges > 1) ? charges.ToString() : string.Empty;
            }
            else
            {
                m_hudUI.PowerupCharges = string.Empty;
            }
        }
                
        float health;
        float shieldHealth;

        // Reads health and shield from VIP 0. The totals go straight into fields that the ring
        // math below divides by.
        HumanVIP hsp = ls.GetVIP(0);
        hsp.GetHealthParams(out health, out healthTotal);
        hsp.GetShieldParams(out shieldHealth, out shieldHealthTotal);

        bool bCriticalShown = false;

        // setup ring for critical (pulse)
        if (health > 0.0f
            && health <= healthLeft
            && health / healthTotal <= m_healthRingCritical)
        {
            if (!MonoSingleton<LevelSetup>.Exists()
                || !MonoSingleton<LevelSetup>.Instance.AreaEnded)
            {
                // set alpha based on waveform
                float newAlpha = Mathf.Cos(Time.realtimeSinceStartup * m_healthRingCritRate) * m_healthRingCritMaxAlpha;

                Color c = Color.white;
                c.a = Mathf.Max(0f, newAlpha);
                m_healthRing.material.color = c;

                // set visibile level based on current (more complete since it's going away)
                Vector2 uvOffset = new Vector2( Mathf.Clamp01(1f - health / healthTotal) * 0.5f, 0);
                m_healthRing.material.SetTextureOffset("_MainTex", uvOffset);

                // Syncing healthLeft and zeroing the timer here means that when health leaves the
                // critical range, a fresh fade cycle starts from idle.
                healthLeft = health;
                m_healthRingTimer = 0f;
                bCriticalShown = true;
            }
            
            // don't want to show "critical" or pulse if the game is over
        }

        // Normal path: each health change starts or restarts the fade cycle, and an active cycle
        // advances every frame.
        if (!bCriticalShown)
        {
            // handle UI ring alpha over time
            float uiDelta = JALVANEXTime.RealDeltaTime;
            // start healing or taking damage?
            if (health != healthLeft)
            {
                // Rising health is throttled by m_healthRingMaxIncrRate and shown at kHealAlpha.
                // Falling health is shown at once at full alpha.
                if (health > healthLeft)
                {
                    // throttle the healing speed to some maximum
                    health = Mathf.Min(health, healthLeft + m_healthRingMaxIncrRate * uiDelta);
                    m_maxAlpha = kHealAlpha;
                }
                else
                {
                    m_maxAlpha = 1f;
                }

                // start fading out if already fading in
                if (m_healthRingTimer > 0f)
                {
                    if (m_healthRingTimer > m_healthRingFadeInTime - m_healthRingStayTime)
                    {
                        // Maps a fade-out position back to the point on the fade-in with the same
                        // alpha, so a new change does not make the ring jump. With defaults and a
                        // timer of 0.95: (0.95 - 0.7) / 0.5 = 0.5, giving (1 - 0.5) * 0.2 = 0.1,
                        // which is half alpha on both ramps.
                        m_healthRingTimer = (1f - (m_healthRingTimer - m_healthRingFadeInTime - m_healthRingStayTime) / m_healthRingFadeOutTime) * m_healthRingFadeInTime;
                    }
                }
                else
                {
                    // A small positive value marks the cycle as running, since zero is the idle
                    // state.
                    m_healthRingTimer = 0.001f;
                }

                // fade in the ring
                m_healthRing.gameObject.SetActive(true);

                // get animating health
                healthLeft = health;

                // The HUD health fields are only written when the displayed health changes.
                m_hudUI.TotalHealth = (int)healthTotal;
                m_hudUI.CurrentHealthPercent = healthLeft / healthTotal;
            }


            // With defaults, a timer of 0.1 gives half of m_maxAlpha, 0.45 gives the full value,
            // 0.95 gives half again, and from 1.2 on alpha is 0, which hides the ring.
            if (m_healthRingTimer > 0f)
            {
                m_healthRingTimer += uiDelta;

                // fade in, stay full, then fade out
                float alpha = Mathf.Lerp(0f, m_maxAlpha, (m_healthRingTimer <= m_healthRingFadeInTime)
                    ? m_healthRingTimer / m_healthRingFadeInTime
                    : 1f - Mathf.Clamp01((m_healthRingTimer - m_healthRingFadeInTime - m_healthRingStayTime) / m_healthRingFadeOutTime));

                // Alpha reaching zero, or the area ending, stops the cycle, hides the ring and
                // resets the offset to the empty end.
                if (alpha <= 0 || (MonoSingleton<LevelSetup>.Exists() && MonoSingleton<LevelSetup>.Instance.AreaEnded))
                {
                    m_healthRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f, 0));
                    m_healthRingTimer = 0f;
                    m_healthRing.gameObject.SetActive(false);
                }
                else
                {
                    Color c = Color.white;
                    c.a = alpha;
                    m_healthRing.material.color = c;

                    // set visibile level based on current (more complete since it's going away)
                    Vector2 uvOffset = new Vector2( Mathf.Clamp01(1f - healthLeft / healthTotal) * 0.5f, 0);
                    m_healthRing.material.SetTextureOffset("_MainTex", uvOffset);
                }
            }
        }
        
        if(shieldHealthTotal > 0.0f)
        {
            // Shield values are pushed when the shield amount changes or the HUD shows no shield
            // (a new one). With no shield total, the shield UI is hidden.
            if (shieldHealthLeft != shieldHealth || !m_hudUI.HaveShield)
            {
                shieldHealthLeft = shieldHealth;

                m_hudUI.HaveShield = true;
                m_hudUI.TotalShield = (int)shieldHealthTotal;
                m_hudUI.CurrentShieldPercent = shieldHealthLeft / shieldHealthTotal;
            }
        }
        else m_hudUI.HaveShield = false;

        // CurrentArea is 0 in the tutorial and -1 in endless mode. Otherwise it is the LEVELS stat
        // that ProgressionManager keeps for this area.
        if (SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
        {
            m_hudUI.CurrentArea = 0;
        }
        else if (SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
        {
            m_hudUI.CurrentArea = -1;
        }
        else
        {
            m_hudUI.CurrentArea = SingletonResource<ProgressionManager>.Instance.GetStatThisArea(PlayerStats.TotalStat.LEVELS);
        }
    }

    public void OnReset()
    {
        // Only drops the reference, so the next collection builds a new effect instead of adding
        // to the old count.
        m_goalItemEffect = null;
        m_currentGoalEffectName = string.Empty;
        m_currentGoalEffectNamePlural = string.Empty;
        m_hudUI.PowerupButtonColor = Color.white;

        m_hudUI.HavePowerup = false;

        m_exitUnlockedPanelShown = false;

        // Restores the in-play layout: overlay on, main HUD on, every other panel off.
        ShowHUDOverlay(true);
        NGUITools.SetActive(m_pausePanel, false);
        NGUITools.SetActive(m_mainHUDPanel, true);
        NGUITools.SetActive(m_areaTransitionPanel, false);
        NGUITools.SetActive(m_exitUnlockedPanel, false);
        NGUITools.SetActive(m_endOfGamePanel, false);
        NGUITools.SetActive(m_respawnUpsellPanel, false);
        NGUITools.SetActive(m_deathUpsellPanel, false);
        NGUITools.SetActive(m_exitConfirmPanel, false);
        NGUITools.SetActive(m_newDayStartPanel, false);

        m_healthRing.gameObject.SetActive(false);
        m_healthRingTimer = 0f;

        if (MonoSingleton<LevelSetup>.Exists())
        {
            HumanVIP vip = MonoSingleton<LevelSetup>.Instance.GetVIP(0);
            if (vip != null)
            {
                // Syncs the ring's baseline to the VIP's current health, so the first Update after
                // a reset sees no change and does not flash the ring.
                vip.GetHealthParams(out healthLeft, out healthTotal);
            }
        }

        m_hudUI.IsEndless = SingletonResource<ProgressionManager>.Instance.IsEndlessMode;
		
        // Clears the picked-up inventory count and item shown on the HUD.
        m_HUDViewModel.Context.InvItemsPickedUp = 0;
        m_HUDViewModel.Context.InvItemPickedUpItem.SetFromItem(null);
    }

    public void OnPowerupButtonPressed()
    {
		// While the mystery box powerup slot is active, a press only clears that flag. Otherwise
		// it applies the held powerup, if there is one.
		if(MysteryBox.s_powerupSlotActive)
		{
			MysteryBox.s_powerupSlotActive = false;
		}
		else if(PowerupBase.s_currentPowerup != null)
		{
			PowerupBase.s_currentPowerup.Apply();
		}
    }

    public void OnResetButtonPressed()
    {
        // Removes itself from the stamina event first, so it acts as a one-shot listener that is
        // re-added below only when stamina is short.
        if ( MonoSingleton<PopupManager>.Exists() )
            MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent -= OnResetButtonPressed;

        if (!AutoCreatedSingleton<StaminaManager>.Exists())
        {
            return;
        }
		
		if( SingletonResource<ProgressionManager>.Instance.IsEndlessMode )
		{
			JALVANEXAnalytics.LogEvent("InGameEndless_Restart", false, true);
		}
		else
		{
			JALVANEXAnalytics.LogEvent("InGame_Restart", false, true);
		}

        StaminaManager staminaMan = AutoCreatedSingleton<StaminaManager>.Instance;

        // Is there enough stamina?
        if (staminaMan.SkipAhead(SingletonResource<ProgressionManager>.Instance.m_startingArea))
        {
            StartCoroutine(RestartGameSequence());
        }
        else
        {
            int staminaCost = AutoCreatedSingleton<PlayerStats>.Instance.GetStaminaCost(SingletonResource<ProgressionManager>.Instance.m_startingArea);

            // Subscribes before opening the popup, so receiving more stamina calls this handler
            // again and retries the restart.
            MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent += OnResetButtonPressed;
            bool bPanelShown = MonoSingleton<PopupManager>.Instance.ShowGetMoreStaminaPopupPanel(true, staminaCost);
            
            // When the popup cannot be shown, the error is logged and the flow falls back to the
            // main menu button path.
            if(bPanelShown == false)
            {
                Debug.LogError("Full Stamina but failed Reset skip ahead.  Bad Sync?");
                OnMainMenuButtonPressed();
            }
        }
    }

    IEnumerator RestartGameSequence()
    {
        // Waits one frame, then resets progression, restores panels and the dim, unpauses, and
        // finally rebuilds missions after OnReset, in the order the doc comment below requires.
        yield return null;

        SingletonResource<ProgressionManager>.Instance.Reset();
        NGUITools.SetActive(m_pausePanel, false);
        NGUITools.SetActive(m_mainHUDPanel, true);
        NGUITools.SetActive(m_endOfGamePanel, false);
        ScreenDim(false);
        PauseHandler.UnpauseGame();

        OnReset();
        Reset_UIInGame_Shown();
    }

    /// <summary>
    /// This should be called after OnReset() so that MissionStart will be shown
    /// </summary>
    public void Reset_UIInGame_Shown()
    {
        // Clearing the list makes RefreshMissionItems take its CreateMissionItems branch, so
        // entries are rebuilt with ShownToPlayer false.
        if (m_HUDViewModel == null || m_HUDViewModel.Context == null || m_HUDViewModel.Context.UIMissionsInGame == null) return;

        m_HUDViewModel.Context.UIMissionsInGame.Clear();
        RefreshMissionItems();
    }

    public void OnResumeButtonPressed()
    {
        JALVANEXAnalytics.LogEvent("InGame_Resume", false, true);

        ShowHUDOverlay(true);
        NGUITools.SetActive(m_pausePanel, false);
        NGUITools.SetActive(m_mainHUDPanel, true);
        // Reactivates the new-day panel that OnMenuButtonPressed hid, which lets the wait loop in
        // OnDayStartPanelShow continue.
        NGUITools.SetActive(m_newDayStartPanel, true);
        ScreenDim(false);
        PauseHandler.UnpauseGame();
    }

    /// <summary>
    /// Parameterless form for LevelSetup.s_onPlayerDeath; it always allows the respawn offer.
    /// </summary>
    public void OnPlayerDeath()
    {
        OnPlayerDeath(true);
    }

    public void OnPlayerDeath(bool showRespawnUpsell)
    {
        ShowHUDOverlay(false);

        // The respawn offer appears only when the caller allows it and ProgressionManager agrees.
        // Otherwise the run-end sequence starts at once.
        if (showRespawnUpsell && SingletonResource<ProgressionManager>.Instance.CheckRespawnUpsell())
        {
            ShowRespawnUpsellPanel();
        }
        else
        {
            ShowRunEnd();
        }

        NGUITools.SetActive(m_mainHUDPanel, false);
    }

    public void OnMainMenuButtonPressed()
    {
        // Clears the transition wait flag first. An ended area exits straight away; a live one
        // asks for confirmation.
        SingletonResource<ProgressionManager>.Instance.m_waitForTransitionScreen = false;

        if (MonoSingleton<LevelSetup>.Instance.AreaEnded)
        {
            JALVANEXAnalytics.LogEvent("EOG_ToMM", false, false);
            OnExitToMenu();
        }
        else
            NGUITools.SetActive(m_exitConfirmPanel, true);
    }

    public void OnInventoryButtonPressed()
    {
        JALVANEXAnalytics.LogEvent("EOG_ToMMInv", false, false);

        OnExitToMenu();
        // Opens the inventory on the main menu after the exit has run.
        MonoSingleton<MainMenuControl>.Instance.InventoryButtonPressed();
    }

    public void OnExitConfirmYesPressed()
    {
        JALVANEXAnalytics.LogEvent("InGame_ToMM", false, false);

        OnExitToMenu();
    }

    public void OnExitConfirmNoPressed()
    {
        NGUITools.SetActive(m_exitConfirmPanel, false);
    }

    public void OnDayEndMenuButtonPressed()
    {
        OnExitToMenu();
    }

    public void OnShowMenu()
    {
        if (MonoSingleton<MainMenuControl>.Exists())
        {
            MonoSingleton<MainMenuControl>.Instance.ShowMainMenu(true);
        }
        else
        {
            // Without an existing menu, the MainMenu scene is loaded additively, so this HUD stays
            // loaded.
            Application.LoadLevelAdditive("MainMenu");
        }
    }

    public void OnExitToMenu()
    {		
		// Show ads only for the Play sequence
		if( TutorialManager.CurrentState >= TutorialManager.eState.Complete )
		{
			AutoCreatedSingleton<JALVANEXAdManager>.Instance.ShowAd( LANBEVOAdRequester.eAdLocations.Interstital.ToString(), true, false);
		}

        // Unpauses and starts removing the dim before leaving, so neither carries over into the
        // menu.
        PauseHandler.UnpauseGame();
        ScreenDim(false);

        // With a live menu, the world is killed and the HUD hidden in place. Without one, the HUD
        // is hidden and the MainMenu scene is loaded.
        if (MonoSingleton<MainMenuControl>.Exists())
        {
            ShowHUDOverlay(false);
            MonoSingleton<MainMenuControl>.Instance.ShowMainMenu(true);

            if (MonoSingleton<LevelSetup>.Exists())
            {
                MonoSingleton<LevelSetup>.Instance.KillWorld();
            }

            ShowHUD(false, false);

            MonoSingleton<MainMenuControl>.Instance.Reset();
        }
        else
        {
            ShowHUD(false, false);
            Application.LoadLevel("MainMenu");
        }
    }

    public void OnQuitButtonPressed()
    {
        Application.Quit();
    }

    public void OnMenuButtonPressed()
    {
        // Ignored while the pause panel is already open, once the area has ended, or when user
        // pause is disabled.
        if (NGUITools.GetActive(m_pausePanel))
            return;

        if (MonoSingleton<LevelSetup>.Exists() && MonoSingleton<LevelSetup>.Instance.AreaEnded)
            return;
        
        if (m_allowUserPause == false) return;

        JALVANEXAnalytics.LogEvent("InGame_Pause", false, true);

        // Both button sets are hidden first, then exactly one is shown below. The new-day panel is
        // hidden too, which holds the coroutine in OnDayStartPanelShow.
        NGUITools.SetActive(m_pauseButtons, false);
        NGUITools.SetActive(m_pauseTutorialButtons, false);
        NGUITools.SetActive(m_newDayStartPanel, false);

        ShowHUDOverlay(false);

        RefreshMissionItems();

        // Endless runs show the endless panel and other runs show the missions panel; either
        // reference may be unset.
        if (m_pausedEndlessPanel != null)
        {
            m_pausedEndlessPanel.SetActive(SingletonResource<ProgressionManager>.Instance.IsEndlessMode);
        }
		
        if (m_pausedMissionsPanel != null)
        {
            m_pausedMissionsPanel.SetActive(!SingletonResource<ProgressionManager>.Instance.IsEndlessMode);
        }

        NGUITools.SetActive(m_pausePanel, true);
        
        // Tutorial buttons are shown up to and including the TutorialBasics state.
        if (TutorialManager.CurrentState <= TutorialManager.eState.TutorialBasics)
        {
            NGUITools.SetActive(m_pauseTutorialButtons, true);
        }
        else
        {
            NGUITools.SetActive(m_pauseButtons, true);
        }

        NGUITools.SetActive(m_mainHUDPanel, false);

        ScreenDim(true);
        PauseHandler.PauseGame();
    }
    
    public void ScreenDim(bool forward)
    {
        // The dim object is activated in both directions so the tween can play. When fading back,
        // it is switched off after 0.5 s from JALVANEXTime.IWaitForRealtimeSeconds.
        m_screenDim.SetActive(true);
        m_screenDimAnim.Play(forward);

        if (!forward)
        {
            StartCoroutine(JALVANEXTime.IWaitForRealtimeSeconds(0.5f, 
                () => 
                {
                    DisableScreenDim();
                }));
        }
    }

    private void DisableScreenDim()
    {
        m_screenDim.SetActive(false);
    }

    /// <summary>
    /// Unity focus message. Losing focus during a live level that has not ended and is not over
    /// opens the pause menu, unless that menu is already up.
    /// </summary>
    public void OnApplicationFocus(bool bFocus)
    {
        if (Application.isEditor && ! m_bEditorListenFocus)
            return;

        if (!bFocus && MonoSingleton<LevelSetup>.Exists() && MonoSingleton<LevelSetup>.Instance.IsLevelLive
            && !MonoSingleton<LevelSetup>.Instance.AreaEnded && !MonoSingleton<LevelSetup>.Instance.GameOver
            && !NGUITools.GetActive(m_pausePanel))
        {
            OnMenuButtonPressed();
        }
    }

    public void OnAreaTransition()
    {
        // Sets the wait flag that AreaTransitionEnd clears once the next day starts.
        SingletonResource<ProgressionManager>.Instance.m_waitForTransitionScreen = true;
        NGUITools.SetActive(m_areaTransitionPanel, true);
        NGUITools.SetActive(m_mainHUDPanel, false);
        m_areaTransitionController.AreaTransitionSequenceStart();
    }

    public void AreaTransitionEnd()
    {
        // Removes both stamina listeners this class may have added, so only the one re-added below
        // can fire.
        if (MonoSingleton<PopupManager>.Exists())
        {
            MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent -= OnResetButtonPressed;
            MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent -= AreaTransitionEnd;
        }

        if (!AutoCreatedSingleton<StaminaManager>.Exists())
        {
            return;
        }

        // Without a next level, an alert appears and the transition screen stays up with the wait
        // flag still set.
        if (!AutoCreatedSingleton<PlayerStats>.Instance.ExistsNextLevel(SingletonResource<ProgressionManager>.Instance.m_startingArea))
        {
            AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(m_nomoreLevels, m_nomoreText, "OK");
            return;
        }

        JALVANEXAnalytics.LogEvent("InGame_NextDay", false, true);

        StaminaManager staminaMan = AutoCreatedSingleton<StaminaManager>.Instance;

        // Is there enough stamina?
        if ( staminaMan.SkipAhead( SingletonResource<ProgressionManager>.Instance.m_startingArea ))
        {
            // On success, the transition panel closes and progression stops waiting.
            NGUITools.SetActive(m_areaTransitionPanel, false);
            SingletonResource<ProgressionManager>.Instance.m_waitForTransitionScreen = false;
        }
        else
        {
            int staminaCost = AutoCreatedSingleton<PlayerStats>.Instance.GetStaminaCost(SingletonResource<ProgressionManager>.Instance.m_startingArea);
            
             // Subscribes itself, so receiving more stamina retries the next-day step.
             MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent += AreaTransitionEnd;
            bool bPanelShown = MonoSingleton<PopupManager>.Instance.ShowGetMoreStaminaPopupPanel(true, staminaCost);
            
            if(bPanelShown == false)
            {
                Debug.LogError("Full Stamina but failed Reset skip ahead.  Bad Sync?");                
                OnMainMenuButtonPressed();
            }
        }
    }

    public void OnDeliverPizza(int index)
    {
        CreateCollectEffectFinished();

        // Each call marks the ItemsToCollect entry at index as delivered and shows it with green
        // numbers and the "CheckMark" sprite.
        m_hudUI.ItemsToCollect.GetItem(index).Delivered = true;
        m_hudUI.ItemsToCollect.GetItem(index).ItemNumColor = Color.green;
        m_hudUI.ItemsToCollect.GetItem(index).ItemSprite = "CheckMark";
    }

    public void OnCollectGoalItem(int index, bool isComplete, LevelGoalItem item, Vector3 pos, int num)
    {
        // Read before any update, so the collection that completes an item still counts as a
        // normal item. Only collections after completion reach OnCollectItem as extras that pay
        // coins.
        bool previouslyComplete = m_hudUI.ItemsToCollect.GetItem(index).IsComplete;

        // Delivered items stop updating their collected count.
        if (m_hudUI.ItemsToCollect.GetItem(index).Delivered == false)
        {
            m_hudUI.ItemsToCollect.GetItem(index).NumCollected = num.ToString();

            if (isComplete && !m_hudUI.ItemsToCollect.GetItem(index).IsComplete)
            {
                CreateCollectEffectFinished();

                m_hudUI.ItemsToCollect.GetItem(index).IsComplete = true;
            }
        }

        OnCollectItem(item.m_ItemName, item.m_ItemNamePlural, pos, previouslyComplete);
    }

    public void OnLevelExitUnlocked()
    {
        if (!m_exitUnlockedPanelShown)
        {
            m_exitUnlockedPanelShown = true;

            StartCoroutine(LevelExitPanelSequence());
        }
    }

    public IEnumerator LevelExitPanelSequence()
    {
        // Skipped in the tutorial. Otherwise, after one frame the panel shows for 4 s.
        if (MonoSingleton<LevelSetup>.Instance.m_isTutorial == false)
        {
            yield return null;
            NGUITools.SetActive(m_exitUnlockedPanel, true);
            yield return new WaitForSeconds(4f);
            NGUITools.SetActive(m_exitUnlockedPanel, false);
        }
    }

    public void ShowGetMoreStaminaPopupPanel()
    {
        // Each of these six members throws when called; the stamina and coin popups are reached
        // through PopupManager elsewhere in this class.
        throw new System.Exception("moved to popupmgr");
    }

    public void DismissGetMoreStaminaPopupPanel()
    {
        throw new System.Exception("moved to popupmgr");
    }

    public void GetMoreStaminaYesButtonPressed()
    {
        throw new System.Exception("moved to popupmgr");
    }

    public void ShowNotEnoughCoinsPopupPanel()
    {
        throw new System.Exception("moved to popupmgr");
    }

    public void DismissNotEnoughCoinsPopupPanel()
    {
        throw new System.Exception("moved to popupmgr");
    }

    public void GetMoreStaminaNoButtonPressed()
    {
        throw new System.Exception("moved to popupmgr");
    }

    public void OnShopButtonPressed()
    {
        // Opens the menu first, then overlays the shop only if a MainMenuControl instance exists
        // at that point.
        OnShowMenu();

        if (MonoSingleton<MainMenuControl>.Exists())
        {
            MonoSingleton<MainMenuControl>.Instance.OverlayShop();
        }
    }

    public void OnStashButtonPressed()
    {
        OnShowMenu();

        if (MonoSingleton<MainMenuControl>.Exists())
        {
            MonoSingleton<MainMenuControl>.Instance.OverlayStash();
        }
    }

    public void ShowRespawnUpsellPanel()
    {
        JALVANEXAnalytics.LogEvent("RespawnUpsell", false, false);

        // Fills missions and player info, then plays the enter animation and shows the respawn
        // cost and high score.
        RefreshMissionItems();

        NGUITools.SetActive(m_respawnUpsellPanel, true);
        SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
        m_respawnUpsellPanel.GetComponentInChildren<Animation>().Play("AreaCompleteAnimEnter");

        RefreshPlayerInfoUI();

        m_hudUI.RespawnCost = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("RespawnUpsell").GetCost();
        m_hudUI.HighScore = Singleton<JALVANEXLeaderboards>.Instance.GetMyHighscore();
    }

    /// <summary>
    /// Invoke calls methods by name, so renaming DismissRespawnUpsellPanel or ShowRunEnd breaks
    /// this silently. The run end starts at 1 s and the panel closes at 2 s, after the exit
    /// animation.
    /// </summary>
    public void RespawnUpsellNoButtonPressed()
    {
        SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
        m_respawnUpsellPanel.GetComponentInChildren<Animation>().Play("AreaCompleteAnimExit");
        Invoke("DismissRespawnUpsellPanel", 2f);
        Invoke("ShowRunEnd", 1f);
    }

    public void RespawnUpsellYesButtonPressed()
    {
        RespawnUpsellYesButtonPressed(true);
    }

    /// <summary>
    /// A successful purchase closes the panel after 1 s and starts the respawn. A failed purchase
    /// opens the coins popup, whose one-shot close callback retries with showNotEnough false, so a
    /// second failure does not reopen the popup.
    /// </summary>
    public void RespawnUpsellYesButtonPressed(bool showNotEnough)
    {
        JALVANEXStoreItemConsumable item = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("RespawnUpsell") as JALVANEXStoreItemConsumable;

        if (item.Buy())
        {
            SingletonResource<UISounds>.Instance.PlayPanelWhoosh();

            m_respawnUpsellPanel.GetComponentInChildren<Animation>().Play("AreaCompleteAnimExit");
            Invoke("DismissRespawnUpsellPanel", 1f);
            StartCoroutine(RespawnPlayer());
        }
        else if (showNotEnough)
        {
            MonoSingleton<PopupManager>.Instance.ShowNotEnoughCoinsPopupPanel(false);
            MonoSingleton<PopupManager>.Instance.m_onCloseGetMoreCurrencyEventOnce = () => {
                RespawnUpsellYesButtonPressed(false);
            };
        }
    }

    IEnumerator RespawnPlayer()
    {
        // Order matters: LevelSetup respawns first, the camera pan to the far height finishes,
        // then the player respawns in place with a shield before the HUD returns.
        MonoSingleton<LevelSetup>.Instance.RespawnPlayer();
        
        yield return StartCoroutine(MonoSingleton<SkyCam>.Instance.PanCameraHeight(MonoSingleton<LevelSetup>.Instance.m_CamsnapFarHeight, true));
        
        HumanVIPPlayer player = MonoSingleton<LevelSetup>.Instance.GetPlayer();
        player.Respawn(player.transform);
        Shield.ApplyShieldNow(player.gameObject, -1f);

        NGUITools.SetActive(m_mainHUDPanel, true);
        ShowHUDOverlay(true);
    }

    private void ShowRunEnd()
    {
        RefreshMissionItems();

        NGUITools.SetActive(m_endOfGamePanel, true);

        // Starts the end sequence by message. ShowRunEnd is also invoked by name from
        // RespawnUpsellNoButtonPressed.
        m_endOfGamePanel.SendMessage("StartEndSequence");
    }

    private void DismissRespawnUpsellPanel()
    {
        NGUITools.SetActive(m_respawnUpsellPanel, false);
    }

    public void ShowDeathUpsellPanel()
    {
        JALVANEXAnalytics.LogEvent("DeathUpsell", false, false);

        // Same enter animation as the respawn upsell, followed by a player info refresh.
        NGUITools.SetActive(m_deathUpsellPanel, true);
        SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
        m_deathUpsellPanel.GetComponentInChildren<Animation>().Play("AreaCompleteAnimEnter");

        RefreshPlayerInfoUI();
    }

    public void DeathUpsellShopButtonPressed()
    {
        OnShopButtonPressed();
        DismissDeathUpsell();
    }

    public void DeathUpsellNoButtonPressed()
    {
        SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
        m_deathUpsellPanel.GetComponentInChildren<Animation>().Play("AreaCompleteAnimExit");
        // The panel is hidden by name after 2 s, once the exit animation has played.
        Invoke("DismissDeathUpsell", 2f);
    }

    public void DismissDeathUpsell()
    {
        NGUITools.SetActive(m_deathUpsellPanel, false);
    }

    public void OnSavedCivilian()
    {
        // Each saved civilian adds one to the area counter and one to the playthrough counter.
        m_hudUI.PeopleSaved = m_hudUI.PeopleSaved + 1;
        m_hudUI.PeopleSavedPlaythrough = m_hudUI.PeopleSavedPlaythrough + 1;
    }

    public void NewDayPanelActivate()
    {
        m_hudUI.isEndlessMode = SingletonResource<ProgressionManager>.Instance.IsEndlessMode;
        // Started by name, so the coroutine must keep the name OnDayStartPanelShow.
        StartCoroutine("OnDayStartPanelShow");
    }
    IEnumerator OnDayStartPanelShow()
    {
        yield return new WaitForSeconds(0.2f); // wait for icon to show up to start

        float currDay = SingletonResource<ProgressionManager>.Instance.GetCurrentLevel();
        // Month = floor((day - 1) / 30 + 1). Day 30 gives floor(1.97) = 1, and day 31 gives 2.
        m_HUDViewModel.Context.CalendarMonthSelected = Mathf.FloorToInt((currDay - 1) / 30f + 1);

        NGUITools.SetActive(m_newDayStartPanel, true);
        SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
        m_newDayAnim.Play("AreaCompleteAnimEnter");
        yield return new WaitForSeconds(2f);
        SingletonResource<UISounds>.Instance.PlayPanelWhoosh();

        // Prevent dismissed if the user has used the menu button under your control.
        while ( ! m_newDayStartPanel.activeInHierarchy)
            yield return 0;

        m_newDayAnim.Play("AreaCompleteAnimExit");
        yield return new WaitForSeconds(2f);
        NGUITools.SetActive(m_newDayStartPanel, false);
    }

    public void OnCollectCoins(int coins)
    {
        // OnCollectItem counts one coin, and the remaining coins - 1 are added here. For example,
        // 5 coins adds 4 more. This relies on OnCollectItem leaving m_goalItemEffect set.
        OnCollectItem("cash", "cash", Vector3.zero, false);
        GoalItemCollectEffect effect = m_goalItemEffect.GetComponent<GoalItemCollectEffect>();
        effect.SetNameColor(m_cashTextColor);
        if (coins > 1)
        {
            effect.AddCount(coins - 1, false);
        }
    }

    public void OnCollectItem(string name, string namePlural, Vector3 pos, bool isComplete)
    {
        // An item collected after its goal is complete pays SC_per_ExtraGoalItem coins instead.
        // OnCollectCoins calls back with isComplete false, so the recursion ends after one step.
        if (isComplete)
        {
            OnCollectCoins(LANBEVO_GameInfo.SC_per_ExtraGoalItem);
        }
        else
        {
            if (m_goalItemEffect == null)
            {
                m_currentGoalEffectName = name;
                m_currentGoalEffectNamePlural = namePlural;

                CreateCollectEffect(pos);
            }
            else
            {
                // A different item name releases the current effect and starts a new one. The same
                // name adds one to its count.
                if (m_currentGoalEffectName != name)
                {
                    m_goalItemEffect.GetComponent<GoalItemCollectEffect>().ReleaseEffect();

                    m_currentGoalEffectName = name;
                    m_currentGoalEffectNamePlural = namePlural;

                    CreateCollectEffect(pos);
                }
                else
                {
                    m_goalItemEffect.GetComponent<GoalItemCollectEffect>().AddCount();
                }
            }

            if (name != "cash")
            {
                // punch the text
                string num = m_goalItemNumCurrent.ToString();
                // Requires a child named "<index>/IngredientGroup" under m_goalItemList;
                // Transform.Find returns null when it is missing. The index comes from the last
                // CreateCollectEffect.
                StartCoroutine(PunchScaleText(m_goalItemList.transform.Find(num + "/IngredientGroup").gameObject, 1.25f));

            }
        }
    }

    public IEnumerator PunchScaleText(GameObject go, float scaleAmount)
    {
        // Scales up to scaleAmount over 0.2 s, then waits 0.21 s so the first tween ends before
        // the return to unit scale.
        iTween.ScaleTo(go, iTween.Hash("time", 0.2f, "scale", new Vector3(scaleAmount, scaleAmount, scaleAmount), "easetype", iTween.EaseType.easeOutQuad));
        yield return new WaitForSeconds(.21f);
        iTween.ScaleTo(go, iTween.Hash("time", 0.2f, "scale", Vector3.one, "easetype", iTween.EaseType.easeInQuad));
    }

    public void CreateCollectEffect(Vector3 pos)
    {
        // The effect is parented to the UI camera at a tiny scale, 200 units ahead. When several
        // entries share the name, the last matching index wins.
        m_goalItemEffect = Instantiate(m_collectEffectPrefab) as GameObject;
        m_goalItemEffect.transform.parent = m_uiCamera.gameObject.transform;
        m_goalItemEffect.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        m_goalItemEffect.transform.localPosition = new Vector3(0f, 0f, 200f);

        // keep items white if already active and showing that wants to reset
        if (m_goalItemEffect.activeInHierarchy)
            m_goalItemEffect.GetComponentInChildren<UILabel>().color = Color.white;

        for (int i = 0; i < m_hudUI.ItemsToCollect.Count; ++i)
        {
            if (m_hudUI.ItemsToCollect.GetItem(i).ItemName == m_currentGoalEffectName)
            {
                m_goalItemNumCurrent = i;
            }
        }
    }

    public void CreateCollectEffectFinished()
    {
        if(SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
        {
            return;
        }
    }

    void OnDebugSwitchControls()
    {
    }

    public void RefreshMissionItems()
    {
        // An empty list builds entries first; CreateMissionItems calls back here only if it added
        // any.
        if (m_hudUI.UIMissionsInGame.Count > 0)
        {
            LANBEVO_AchievementsAndMissions.CheckMissions(SingletonResource<ProgressionManager>.Instance, AutoCreatedSingleton<PlayerStats>.Instance.m_currentMissions);

            for (int i = 0; i < m_hudUI.UIMissionsInGame.Count; ++i)
            {
                // Entry i shows PlayerStats mission i. Entries only exist for the leading non-null
                // missions, up to three.
                LANBEVO_AchievementsAndMissions.MissionDef mission = AutoCreatedSingleton<PlayerStats>.Instance.m_currentMissions[i];

                if (mission != null)
                {
                    int currentVal = LANBEVO_AchievementsAndMissions.GetMissionVal(SingletonResource<ProgressionManager>.Instance, mission);
                    float percentage = LANBEVO_AchievementsAndMissions.GetMissionPercentage(SingletonResource<ProgressionManager>.Instance, mission);

                    m_hudUI.UIMissionsInGame.GetItem(i).MissionComplete = mission.IsCompleted;
                    m_hudUI.UIMissionsInGame.GetItem(i).MissionDesc = mission.Objective;
                    // Progress counts from the mission's StartingValue. For example, start 10,
                    // current 14 and target 20 show 4 of 20, and the bar appears only once
                    // progress is above zero.
                    m_hudUI.UIMissionsInGame.GetItem(i).MissionProgressBarEnabled = ((currentVal - mission.StartingValue) > 0);
                    m_hudUI.UIMissionsInGame.GetItem(i).MissionExpReward = mission.XP_Reward;

                    m_hudUI.UIMissionsInGame.GetItem(i).MissionProgressNumCurrent = currentVal - mission.StartingValue;
                    m_hudUI.UIMissionsInGame.GetItem(i).MissionProgressPercentage = percentage;
                    m_hudUI.UIMissionsInGame.GetItem(i).MissionProgressNumTotalNeeded = mission.Target;
                    m_hudUI.UIMissionsInGame.GetItem(i).MissionExpShow = true;
                }
            }
        }
        else
        {
            CreateMissionItems();
        }
    }

    public void CreateMissionItems()
    {
        var missions = AutoCreatedSingleton<PlayerStats>.Instance.m_currentMissions;

        // Create 3 mission items
        for (int i = 0; i < 3 && i < missions.Count; ++i)
        {
            // Stops at the first null mission, so later missions get no entry.
            if (missions[i] == null) break;

            m_hudUI.UIMissionsInGame.Add(new UIMissionItem() { ShownToPlayer = false });
        }

        // The count check keeps the two methods from calling each other forever when no missions
        // exist.
        if (m_hudUI.UIMissionsInGame.Count > 0)
            RefreshMissionItems();
    }

    // update all the ingame currency things
    private void RefreshStaminaUI()
    {
        // Thanks to teardown ordering issues need to check "exists" on everything in this chain
        if (!AutoCreatedSingleton<StaminaManager>.Exists()
            || !AutoCreatedSingleton<PlayerStats>.Exists()
            || !MonoSingleton<HUDViewModel>.Exists()
            )
        {
            return;
        }

        // Writes through the HUDViewModel singleton's context. A total of zero shows 0 instead of
        // dividing by it.
        HUDUi hudContext = MonoSingleton<HUDViewModel>.Instance.Context;
        StaminaManager staminaMan = AutoCreatedSingleton<StaminaManager>.Instance;

        int curStamina = StaminaManager.GetStaminaLeft();
        int totStamina = StaminaManager.GetTotalStamina();

        hudContext.PlayerStamina = curStamina;
        hudContext.PlayerStaminaCurrPercentage = (totStamina == 0) ? 0 : ((float)curStamina / (float)totStamina);
    }

    public void RefreshPlayerInfoUI()
    {
        int curStamina = StaminaManager.GetStaminaLeft();
        int totStamina = StaminaManager.GetTotalStamina();

        m_hudUI.PlayerLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();
        m_hudUI.PlayerExp = AutoCreatedSingleton<PlayerStats>.Instance.XPThisLevel();
        m_hudUI.ExpNeededToNextLevelTotal = AutoCreatedSingleton<PlayerStats>.Instance.XPToNextLevel();
        // The XP ratio reads back the values just written to the same context. For example, 150 of
        // 400 gives 0.375.
        m_hudUI.ExpCurrentPercentage = (float)m_HUDViewModel.Context.PlayerExp / (float)m_HUDViewModel.Context.ExpNeededToNextLevelTotal;
        m_hudUI.PlayerStamina = curStamina;
        m_hudUI.PlayerStaminaCurrPercentage = (totStamina == 0) ? 0f : ((float)curStamina / (float)totStamina);
        
        m_hudUI.PlayerCoins = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.eCurrencyType.Coins);  
        m_hudUI.PlayerHC = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.eCurrencyType.HeartCoins);  
    }

    public void OnSpecialOfferPause()
    {
      // Both special offer entry points log where they were pressed, then run the same offer
      // check.
      JALVANEXAnalytics.LogEvent("SpecOfferButton_Pause", false, false);
        
      MonoSingleton<SpecialOfferManager>.Instance.CheckForOffer();
    }

    public void OnSpecialOfferEOG()
    {
      JALVANEXAnalytics.LogEvent("SpecOfferButton_EOG", false, false);
        
      MonoSingleton<SpecialOfferManager>.Instance.CheckForOffer();
    }

    #region CollectableItem Scripts

    //Functions that scale the sprite and move it to the collection label
    public void CollectItemEffect()
    {
        // Retries every 0.1 s through Invoke until a UISprite exists under the label.
        if (m_itemCollectLabel.GetComponentInChildren<UISprite>() == null)
        {
            Invoke("CollectItemEffect", .1f);
            return;
        }

        // Shrinks the label sprite and resets its tweens, so CollectItemEffectEnd can replay them
        // from the start.
        m_itemCollectLabel.GetComponentInChildren<UISprite>().gameObject.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        m_itemCollectLabel.GetComponentInChildren<TweenScale>().Reset();
        m_itemCollectLabel.GetComponentInChildren<TweenRotation>().Reset();

        //Instantiate new sprite
        m_itemCollectSprite = Instantiate(m_itemCollectPrefab) as GameObject;
        m_itemCollectSprite.transform.parent = m_uiCamera.gameObject.transform;
        m_itemCollectSprite.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        //Canvas is not scaled, so local position is set instead
        m_itemCollectSprite.transform.localPosition = new Vector3(0f, 60f, 200f);

        //Scale and move
        iTween.ScaleTo(m_itemCollectSprite, iTween.Hash("time", 0.8f, "scale", new Vector3(1, 1, 1), "islocal", true, "easetype", iTween.EaseType.easeOutBounce));
        // After a 1 s delay, the sprite flies to the label over 0.5 s, and iTween calls
        // CollectItemEffectEnd by name on completion.
        iTween.MoveTo(m_itemCollectSprite, iTween.Hash("delay", 1f, "position", new Vector3(m_itemCollectLabel.transform.position.x, m_itemCollectLabel.transform.position.y, 0), "time", 0.5f, "easetype", iTween.EaseType.easeInCirc, "oncompletetarget", gameObject, "oncomplete", "CollectItemEffectEnd"));
    }

    public void CollectItemEffectEnd()
    {
        // Plays the label's scale and rotation tweens forward, then removes the flying sprite.
        m_itemCollectLabel.GetComponentInChildren<TweenScale>().Play(true);
        m_itemCollectLabel.GetComponentInChildren<TweenRotation>().Play(true);

        if (m_itemCollectSprite != null)
            Destroy(m_itemCollectSprite);
    }

    #endregion
}
