/*
 * Runs the game's main menu as a singleton that lives across scene loads: it switches between tab
 * panels, routes back presses through a panel stack, and starts a day or endless run after stamina
 * is checked. Reset rebuilds the whole menu state, and both Start and ShowMainMenu call it. The
 * menu view model's context holds the UI-bound values (calendar, stamina, inventory counts,
 * labels), which the button handlers write into. Play and endless presses share a stamina-popup
 * retry callback and a re-entry flag that StartGameSequence sets and clears. Calendar selection
 * feeds SwitchAreaStart, whose saved area becomes the day that PlayButtonPressed loads.
 */
using UnityEngine;

public class MainMenuControl : MonoSingleton<MainMenuControl> {
    private MainMenuUi m_menuUI;
    public MainMenuViewModel m_menuViewModel;
    /// <summary>
    /// Identifies which tab was last opened; TabSwitchScreeen compares it against the previous tab,
    /// and its name is part of the analytics event logged for each tab switch.
    /// </summary>
    private enum StoredMenuPanel {
        MAINTITLE,
        INVENTORY,
        SHOP,
        PROFILE,
        OPTIONS,
        COMBINE,
        STATS,
        LEADERBOARD,
        ACHIEVEMENTS,
        DAYSELECT
    }

    public PowerupBase[] PowerupPrefabs;

    public GameObject m_backButton;
    public GameObject m_itemGiftTutorial_A;
    public GameObject m_inventoryTutorial_B;
    public GameObject m_giftMoneyTutorial_C;
    public GameObject m_shopTutorial_D;
    public GameObject m_moreGamesButton;
    public GameObject m_getMoreItemsButton;

    private LocalizedString m_ReallyExit = new LocalizedString("Really Exit?");
    private LocalizedString m_yes = new LocalizedString("Yes");
    private LocalizedString m_no = new LocalizedString("No");
    /// <summary>
    /// Throttle interval in seconds for the "get more items" popup;
    /// ResetShowGetMoreItemsPopupCounter pushes the next allowed showing this far ahead.
    /// </summary>
    public static int s_showGetMoreItemsAfterSeconds = 600;
    /// <summary>
    /// Indexed by the integer value of PlayerTier.CurrentTier in ProfileButtonPressed, so it needs
    /// one colour per tier value.
    /// </summary>
    public Color[] m_shopTierNameColors;

    public GameObject m_mainTitlePanel;
    public GameObject m_inventoryPanel;
    public GameObject m_shopPanel;
    public GameObject m_achievementPanel;
    public GameObject m_statsPanel;
    public GameObject m_optionsPanel;
    public GameObject m_profilePanel;
    public GameObject m_leaderboardPanel;
    public GameObject m_combinePanel;
    public GameObject m_daySelectPanel;
    public GameObject m_combineProcessPopupPanel;
    public GameObject m_combineConfirmPanel;
    public JALVANEXStoreItemConsumable m_cheapestHCStoreItem;
    public JALVANEXStoreItemConsumable m_cheapestSCStoreItem;
    /// <summary>
    /// Earliest time the "get more items" popup may show again; Start sets it to the current time,
    /// so the first eligible check shows the popup at once.
    /// </summary>
    private System.DateTime m_nextShowGetMoreItemsPopup;
    public GameObject m_shopItemsNotificationBadge;

    public GameObject m_screenDimBehindControlsPanel;
    public GameObject m_playButton;
    public GameObject m_characterInvSlotGrid;
    public GameObject m_calendarDayGrid;
    public GameObject m_invCountGroup;

    /// <summary>
    /// Holds the tab that was switched to most recently. It is written at the end of
    /// TabSwitchScreeen, so checks earlier in that method still see the previous tab.
    /// </summary>
    private StoredMenuPanel m_lastMainPanel = StoredMenuPanel.MAINTITLE;
    public InventoryControlUI m_invControl;

    /// <summary>
    /// One-shot flag: when Start finds it set, it clears it and hides the menu right away.
    /// </summary>
    public static bool HackLoadedFromTutorialLevel { get; set; }

    /// <summary>
    /// Ordered record of open panels. OnBackButton peeks at and pops it, tab switches push onto it,
    /// and DisableAllPanelsExcept and the overlay entry points clear it.
    /// </summary>
    private JALVANEX_UIPanelStack m_panelStack = new JALVANEX_UIPanelStack();
    public MainMenuModel m_menuModel;

    public AudioClip[] m_music;

    /// <summary>
    /// Turns off PlayerStats data updates before the saved inventory loads. While the tutorial has
    /// not passed the give-money step, it also blocks PlayHaven content requests.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        LANBEVO_GameInfo.StaticInitialize();

        PlayerStats.IsSafeToUpdateData = false;
        AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.LoadInventory();

        //prevent requests
        if (TutorialManager.CurrentState <= TutorialManager.eState.TutorialShop_GiveMoney)
            PlayHaven.PlayHavenContentRequester.s_blockRequests = true;

        // Keeps the parent menu root alive across scene loads; IsActive and ShowMainMenu both act
        // on this parent instead of on this object.
        DontDestroyOnLoad(transform.parent.gameObject);
    }

    // Use this for initialization
    void Start() {
        // init playhaven here
        LANBEVO_Ads.InitPlayhaven();

        //stuff for main menu logic
        m_menuUI = m_menuViewModel.Context;

        SingletonResource<MusicPlayer>.Instance.PlayClips(m_music, true);

        // Setting this to the current time lets the first purchase check in Reset show the popup.
        m_nextShowGetMoreItemsPopup = System.DateTime.Now;

        //Check if hud was loaded - used to load directly from the loading screen into menu mode
        if (!MonoSingleton<InGameHUDControl>.Exists()) {
            // Loads the HUD scene on top of the menu when no HUD controller exists yet, for
            // example when the loading screen goes straight into menu mode.
            UnityEngine.Application.LoadLevelAdditiveAsync("HUD");
        }

        // reset so that the right stuff is set
        Reset();

        // Reset has just chosen the selected area, and the progression manager counts days from
        // one, so selected area 4 starts day 5.
        SingletonResource<ProgressionManager>.Instance.m_startingArea = m_currentlySelectedArea + 1;
        SingletonResource<ProgressionManager>.Instance.Reset();

        // Each month's day list calls CalendarSelectionHandler on selection change; OnDestroy
        // removes the same handlers.
        for (int i = 0; i < m_menuUI.CalendarMonths.Count; i++) {
            m_menuUI.CalendarMonths.GetItem(i).CalendarDays.OnSelectionChange += CalendarSelectionHandler;
        }

        if (HackLoadedFromTutorialLevel) {
            HackLoadedFromTutorialLevel = false;
            ShowMainMenu(false);
        }
    }

    void OnDestroy() {
        for (int i = 0; i < m_menuUI.CalendarMonths.Count; i++) {
            m_menuUI.CalendarMonths.GetItem(i).CalendarDays.OnSelectionChange -= CalendarSelectionHandler;
        }
    }

    /// <summary>
    /// Rebuilds menu state from scratch: it hides every panel, opens the main title, reloads player
    /// and mission data, restores the saved day selection, refreshes the purchase badge and
    /// stamina, and shows the overlay for the current tutorial step.
    /// </summary>
    public void Reset() {
        DisableAllPanelsExcept(null);
        TabSwitchScreeen(m_mainTitlePanel, StoredMenuPanel.MAINTITLE);

        // Both refresh coroutines wait one frame before touching their grids' children.
        StartCoroutine(RefreshIventorySlotsTarget());
        StartCoroutine(RefreshCalendarDayButtons());

        m_menuUI.TapAnywhereLabelShow = false;

        m_backButton.SetActive(false);
        m_screenDimBehindControlsPanel.SetActive(false);

        //set data
        m_menuModel.SetPlayerData();
        m_menuModel.SetMissionData();

        m_menuViewModel.Context.FBLoggedIn = AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn();

        // A saved "SelArea" value is restored. With no saved value, int.MaxValue is clamped by
        // SwitchAreaStart to the highest completed day.
        if (AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra.ContainsKey("SelArea")) {
            int area = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["SelArea"].AsInt();
            SwitchAreaStart(area);
        }
        else {
            SwitchAreaStart(int.MaxValue);
        }
        
        CheckIfNewItems();

        var parms = new System.Collections.Generic.Dictionary<string, string>();
        parms["orient"] = UnityEngine.Screen.orientation.ToString();
        JALVANEXAnalytics.LogEventWithParameters("MM_MAINTITLE", parms, false);

        // The more-games button is hidden only when the A/B test value is exactly "0"; any other
        // value shows it.
        if (AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("MM_MoreGames") == "0") {
            NGUITools.SetActive(m_moreGamesButton, false);
        }
        else {
            NGUITools.SetActive(m_moreGamesButton, true);
        }

        CheckIfPlayerCanPurchaseShopItem();

        m_menuModel.RefreshStaminaUI();

        // Only these four tutorial states turn on an overlay; in any other state, no overlay is
        // changed here.
        switch (TutorialManager.CurrentState) {
        case TutorialManager.eState.TutorialShop_GiveItem:
            m_itemGiftTutorial_A.SetActive(true);
            break;
        case TutorialManager.eState.TutorialEquip:
            m_inventoryTutorial_B.SetActive(true);
            break;
        case TutorialManager.eState.TutorialShop_GiveMoney:
            m_giftMoneyTutorial_C.SetActive(true);
            break;
        case TutorialManager.eState.TutorialShop_HC:
            m_shopTutorial_D.SetActive(true);
            break;
        }
    }

    public void NotifySplashGone() {
        // Invoke finds the target by its string name, so that string and DelayedPostSplash's name
        // must stay the same. The delay is half a second.
        Invoke("DelayedPostSplash", 0.5f);
    }

    private void DelayedPostSplash() {
        foreach (var thing in m_thingsToEnableOnSplashGone)
            thing.SetActive(true);

        AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ClearNotifications();
        MonoSingleton<SpecialOfferManager>.Instance.CheckForOffer();
    }

    /// <summary>
    /// When the scene named "empty" loads while the menu is showing, the progression manager is
    /// reset without waiting for a transition screen.
    /// </summary>
    void OnLevelWasLoaded(int levelIdx) {
        // if we were in endless mode we need a reset
        if (this.IsActive && Application.loadedLevelName == "empty") {
            SingletonResource<ProgressionManager>.Instance.m_waitForTransitionScreen = false;
            SingletonResource<ProgressionManager>.Instance.Reset();

        }
    }

    /// <summary>
    /// Showing does work only if the menu is not already active: it hides the HUD, activates the
    /// root, runs Reset, looks for a special offer unless one is active, and restarts the menu
    /// music. Hiding deactivates the root in every case.
    /// </summary>
    public void ShowMainMenu(bool bShow) {
        if (bShow && !this.gameObject.activeInHierarchy) {
            if (MonoSingleton<InGameHUDControl>.Exists())
                MonoSingleton<InGameHUDControl>.Instance.ShowHUD(false, false);

            transform.parent.gameObject.SetActive(true);
            Reset();
            if (!MonoSingleton<SpecialOfferManager>.Instance.HasActiveOffer)
                MonoSingleton<SpecialOfferManager>.Instance.CheckForOffer();

            SingletonResource<MusicPlayer>.Instance.PlayClips(m_music, true);
        }
        else if (!bShow) {
            transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called after the popup shows. For example, if it appears at time t, it cannot appear again
    /// before t plus 600 seconds.
    /// </summary>
    public void ResetShowGetMoreItemsPopupCounter() {
        m_nextShowGetMoreItemsPopup = System.DateTime.Now.AddSeconds(s_showGetMoreItemsAfterSeconds);
    }

    /// <summary>
    /// Does nothing until the tutorial is complete, and in that case the shop badge is not
    /// refreshed either. Otherwise it shows the popup when the player can afford either currency's
    /// cheapest item and the throttle time has passed, and then updates the badge.
    /// </summary>
    public void CheckIfPlayerCanPurchaseShopItem() {
        if (TutorialManager.CurrentState < TutorialManager.eState.Complete)
            return;

        //check if player can purchase any items in the store
        //purchase the cheapest items from HC and SC
        //store the cost of the items
        //check against the player's stats
        //show the popup if they can buy items
        int costHC = m_cheapestHCStoreItem.GetCost();
        int costSC = m_cheapestSCStoreItem.GetCost();
        bool canPurchase = false;
        // Each currency is compared only with the cheapest item priced in that currency, and one
        // affordable side is enough.
        if (Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount((int)JALVANEXCurrency.Currencies.HARDCURRENCY) >= costHC ||
            Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount((int)JALVANEXCurrency.Currencies.SOFTCURRENCY) >= costSC) {
            
            canPurchase = true;
        }

        if (canPurchase && System.DateTime.Now >= m_nextShowGetMoreItemsPopup) {
            MonoSingleton<PopupManager>.Instance.ShowGetMoreItemsPopupPanel();
            ResetShowGetMoreItemsPopupCounter();
        }

        UpdateCanPurchaseItemNotification();
    }

    /// <summary>
    /// The badge test matches the one above but has no tutorial or time gate. For example, 5 hard
    /// currency against a cost of 10 fails, but 200 soft currency against a cost of 150 passes, so
    /// the badge turns on.
    /// </summary>
    public void UpdateCanPurchaseItemNotification() {
        int costHC = m_cheapestHCStoreItem.GetCost();
        int costSC = m_cheapestSCStoreItem.GetCost();
        if (Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount((int)JALVANEXCurrency.Currencies.HARDCURRENCY) >= costHC ||
            Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount((int)JALVANEXCurrency.Currencies.SOFTCURRENCY) >= costSC) {
            m_shopItemsNotificationBadge.SetActive(true);
        }
        else {
            m_shopItemsNotificationBadge.SetActive(false);
        }
    }

    /// <summary>
    /// Reports the state of the persistent parent root, not of this object.
    /// </summary>
    public bool IsActive {
        get {
            return this.transform.parent.gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Hides every tab panel and the combine confirm panel, then clears the stack. Passing null
    /// leaves the stack empty, which is how Reset starts.
    /// </summary>
    public void DisableAllPanelsExcept(GameObject panelToEnable) {
        NGUITools.SetActive(m_inventoryPanel, false);
        NGUITools.SetActive(m_mainTitlePanel, false);
        NGUITools.SetActive(m_shopPanel, false);
        NGUITools.SetActive(m_achievementPanel, false);
        NGUITools.SetActive(m_statsPanel, false);
        NGUITools.SetActive(m_optionsPanel, false);
        NGUITools.SetActive(m_profilePanel, false);
        NGUITools.SetActive(m_leaderboardPanel, false);
        NGUITools.SetActive(m_combinePanel, false);
        NGUITools.SetActive(m_daySelectPanel, false);
        NGUITools.SetActive(m_combineConfirmPanel, false);

        m_panelStack.ClearStack();

        if (panelToEnable != null)
            m_panelStack.PushPanelOpen(panelToEnable);
    }

    public float panelFadeTime;
    /// <summary>
    /// Opening a tab logs "MM_" plus the enum name (for example "MM_SHOP"), pushes the panel onto
    /// the stack and fades it in over panelFadeTime.
    /// </summary>
    private void TabSwitchScreeen(GameObject panel, StoredMenuPanel storedPanel) {
        JALVANEXAnalytics.LogEvent("MM_" + storedPanel.ToString(), false);

        if (storedPanel == StoredMenuPanel.INVENTORY) {
            m_invControl.SetDirty();
        }

        // Leaving the combine tab undims the screen that the combine confirm step may have dimmed.
        if (m_lastMainPanel == StoredMenuPanel.COMBINE)
            ScreenDimMainOnly(false);

        // The replay-levels info popup appears once: only while the saved flag is 0 and more than
        // 3 days are completed. The player is then marked dirty so the flag of 1 is stored.
        if (storedPanel == StoredMenuPanel.DAYSELECT) {
            var shownReplayLevelPopup = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["shownReplayLevelsPopup"].AsInt();
            var maxLevelsCompleted = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);
            if (shownReplayLevelPopup == 0 && maxLevelsCompleted > 3) {
                MonoSingleton<PopupManager>.Instance.ShowReplayLevelsInfoPopup();
                AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["shownReplayLevelsPopup"].SetValue(1);
                AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
            }
        }

        m_panelStack.PushPanelOpen(panel);
        StartCoroutine(MainMenuViewModel.FadePanel(panel, true, panelFadeTime));

        // The back button is turned on for every tab except the main title, and it is never turned
        // off here.
        if (storedPanel != StoredMenuPanel.MAINTITLE)
            m_backButton.SetActive(true);

        m_lastMainPanel = storedPanel;
    }

    public void InventoryButtonPressed() {
        TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.TAB_INVENTORY);

        // The slot-target refresh runs again here because the inventory panel's slot buttons must
        // point at the inventory control.
        TabSwitchScreeen(m_inventoryPanel, StoredMenuPanel.INVENTORY);
        StartCoroutine(RefreshIventorySlotsTarget());
    }

    public void ProfileButtonPressed() {
        m_menuViewModel.Context.PlayerTierValue = PlayerTier.CurrentTier.ToString();
        // Throws if the current tier's integer value is outside the colour array.
        m_menuViewModel.Context.PlayerTierColor = m_shopTierNameColors[(int)PlayerTier.CurrentTier];

        m_menuViewModel.Context.NextRankUnlock = AutoCreatedSingleton<PlayerStats>.Instance.BestNextLevelUnlock();

        m_menuModel.StatCreation();

        // The player name is replaced only when logged in with a loaded current user; otherwise
        // the existing name stays.
        if (AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn() && AutoCreatedSingleton<JALVANEXFacebook>.Instance.CurrentUser != null) {
            m_menuViewModel.Context.PlayerName = AutoCreatedSingleton<JALVANEXFacebook>.Instance.CurrentUser.m_name;
        }

        TabSwitchScreeen(m_profilePanel, StoredMenuPanel.PROFILE);
    }

    public void OptionsButtonPressed() {
        TabSwitchScreeen(m_optionsPanel, StoredMenuPanel.OPTIONS);
    }

    public void ShopButtonPressed() {
        TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.TAB_SHOP);

        TabSwitchScreeen(m_shopPanel, StoredMenuPanel.SHOP);
    }

    /// <summary>
    /// Clearing the stack first leaves the shop as the only stacked panel. When PopPanel then
    /// returns null, OnBackButton sends the player back to the HUD.
    /// </summary>
    public void OverlayShop() {
        m_panelStack.ClearStack();
        TabSwitchScreeen(m_shopPanel, StoredMenuPanel.SHOP);
    }

    public void OverlayStash() {
        m_panelStack.ClearStack();
        TabSwitchScreeen(m_inventoryPanel, StoredMenuPanel.INVENTORY);
    }

    public void MainMenuButtonPressed() {
        TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.TAB_DELIVER);
        TabSwitchScreeen(m_mainTitlePanel, StoredMenuPanel.MAINTITLE);
    }

    /// <summary>
    /// Logs its own event as well as the "MM_ACHIEVEMENTS" event from TabSwitchScreeen.
    /// </summary>
    public void AchievementButtonPressed() {
        m_backButton.SetActive(true);
        JALVANEXAnalytics.LogEvent("MM_Achievement", false);
        TabSwitchScreeen(m_achievementPanel, StoredMenuPanel.ACHIEVEMENTS);
    }

    public void StatsButtonPressed() {
        m_backButton.SetActive(true);
        JALVANEXAnalytics.LogEvent("MM_Stats", false);
        TabSwitchScreeen(m_statsPanel, StoredMenuPanel.STATS);
    }

    public void LeaderboardButtonPressed() {
        m_backButton.SetActive(true);
        TabSwitchScreeen(m_leaderboardPanel, StoredMenuPanel.LEADERBOARD);

        // OnLeaderboardsAvailable unsubscribes itself when it fires, so each fetch subscribes once
        // more. The board name depends on the platform.
        if (AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn() || AGSClient.IsServiceReady()) {
            Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += OnLeaderboardsAvailable;
            if (LANBEVO_GameInfo.IsAmazon)
                Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards("DoDEndless", true);
            else
                Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards("EndlessLB", true);
        }

        // On Amazon with the game service ready, the platform's own leaderboard overlay also
        // opens.
        if (LANBEVO_GameInfo.IsAmazon && AGSClient.IsServiceReady())
            AGSLeaderboardsClient.ShowLeaderboardsOverlay();
    }

    public void ToCombinePanel() {
        m_backButton.SetActive(true);
        TabSwitchScreeen(m_combinePanel, StoredMenuPanel.COMBINE);
    }

    /// <summary>
    /// The back button is hidden only when going back ends on the main title.
    /// </summary>
    public void BackHideBackButton() {
        OnBackButton();
        if (m_mainTitlePanel.activeInHierarchy) {
            m_backButton.SetActive(false);
        }
    }

    /// <summary>
    /// When the item count changes, the count group gets a one-second punch-scale effect, for
    /// example going from 6 to 7 items. The get-more-items button shows at 9 or fewer items and
    /// hides at 10 or more.
    /// </summary>
    public void RefreshItemSlotCount() {
        var inv = AutoCreatedSingleton<PlayerStats>.Instance.m_inventory;
        m_menuUI.PlayerInvItemSlots = inv.MaxItems;
        if (m_menuUI.PlayerInvItemNum != inv.NumItems) {
            iTween.PunchScale(
                m_invCountGroup,
                iTween.Hash(new object[] {
                    "time", 1.0f,
                    "amount", new Vector3(0.4f, 0.4f, 0.4f)
                }));
        }
        m_menuUI.PlayerInvItemNum = inv.NumItems;

        //Disable it if we have a lot of items...
        if (inv.NumItems > 9)
            m_getMoreItemsButton.SetActive(false);
        else
            m_getMoreItemsButton.SetActive(true);
    }

    public void DaySelectButtonPressed() {
        TabSwitchScreeen(m_daySelectPanel, StoredMenuPanel.DAYSELECT);
        StartCoroutine(RefreshCalendarDayButtons());
    }

    //Open up the day panel instead of starting right away.
    public void PlayButtonPressed()
    {
        // Ignored while a start sequence is running, so a double tap cannot start two runs.
        if (bStartGameSeq)
            return;

        //Play's new stam popup call back should do nothing...
        MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent -= PlayButtonPressed;
        MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent -= EndlessButtonPressed;

        if (!AutoCreatedSingleton<StaminaManager>.Exists() || !AutoCreatedSingleton<PlayerStats>.Exists())
            return;

        // A run cannot start while the inventory is over its maximum size; the slots-full popup
        // opens instead.
        if (AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AboveMaxSize) {
            MonoSingleton<PopupManager>.Instance.ShowInvSlotsFullPopupPanel();
            return;
        }

        var s = AutoCreatedSingleton<StaminaManager>.Instance;

        // Days are one-based: selected area 4 means day 5.
        int newDayNum = m_currentlySelectedArea + 1;
        int oldDayNum = SingletonResource<ProgressionManager>.Instance.m_startingArea;
        // A different day from the one loaded last needs a full progression reset with loading
        // screens, and so does any day after an endless run (the endless level is still loaded);
        // the same day replays without one.
        bool switchmap = oldDayNum != newDayNum || SingletonResource<ProgressionManager>.Instance.IsEndlessMode;

        // Stamina is read before SkipAhead so StartGameSequence can animate from the old value
        // down to the new one.
        int oldStamina = StaminaManager.GetStaminaLeft();

        // On success the day becomes the progression start and the run begins. On failure this
        // method subscribes itself to the stamina event, so it runs again once more stamina is
        // bought. A false return from the popup is logged as an error.
        if (s.SkipAhead(newDayNum)) {
            SingletonResource<ProgressionManager>.Instance.m_startingArea = newDayNum;
            // All set, use stamina
            StartCoroutine(StartGameSequence(switchmap, false, oldStamina));
        }
        else {
            //Skip Ahead failed, must be out of stamina.  Let the user buy more.
            var cost = AutoCreatedSingleton<PlayerStats>.Instance.GetStaminaCost(newDayNum);
            MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent += PlayButtonPressed;
            if (!MonoSingleton<PopupManager>.Instance.ShowGetMoreStaminaPopupPanel(true, cost))
                Debug.LogError("Full Stamina but failed skip ahead.  Bad Sync?");
        }
    }

    /// <summary>
    /// Closes the purchase popup and then goes through the normal endless press, which now passes
    /// the ownership check.
    /// </summary>
    public void EndlessModePurchased() {

        MonoSingleton<PopupManager>.Instance.DismissEndlessModePopupPanel();
        EndlessButtonPressed();
    }

    public void EndlessButtonPressed() {
        if (bStartGameSeq)
            return;

        //endless mode is purchased in the store...
        //check if we've unlocked it. 
        var lockedEndless = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("EndlessMode");
        // Endless is locked only while both of these hold: fewer days completed than
        // StoreButton_Endless.day_unlocked, and the registry item is missing or not fully owned.
        if (PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED) < StoreButton_Endless.day_unlocked &&
            (lockedEndless == null || !lockedEndless.IsFullyOwned())) {
            MonoSingleton<PopupManager>.Instance.ShowEndlessModePopupPanel();
            return;
        }

        //Play's new stam popup call back should do nothing...
        MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent -= PlayButtonPressed;
        MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent -= EndlessButtonPressed;

        if (!AutoCreatedSingleton<StaminaManager>.Exists() || !AutoCreatedSingleton<PlayerStats>.Exists())
            return;

        if (AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AboveMaxSize) {
            MonoSingleton<PopupManager>.Instance.ShowInvSlotsFullPopupPanel();
            return;
        }

        var s = AutoCreatedSingleton<StaminaManager>.Instance;

        int oldStamina = StaminaManager.GetStaminaLeft();

        // An endless run always costs 1 stamina. When UseStamina fails, this method subscribes
        // itself for a retry after stamina is bought, in the same way as PlayButtonPressed.
        const int cost = 1;
        if (s.UseStamina(cost)) {
            // All set, use stamina
            StartCoroutine(StartGameSequence(false, true, oldStamina));
        }
        else {
            //Skip Ahead failed, must be out of stamina.  Let the user buy more.
            var myCost = cost;
            MonoSingleton<PopupManager>.Instance.m_OnReceiveMoreStaminaEvent += EndlessButtonPressed;
            if (!MonoSingleton<PopupManager>.Instance.ShowGetMoreStaminaPopupPanel(true, myCost))
                Debug.LogError("Full Stamina but failed skip ahead.  Bad Sync?");
        }
    }

    /// <summary>
    /// Re-entry guard for StartGameSequence; Play and Endless check it, and the sequence clears it
    /// at the end.
    /// </summary>
    bool bStartGameSeq = false;
    /// <summary>
    /// Sets endless mode, animates the stamina readout, loads the run, starts LevelSetup by hand,
    /// hides the menu and resets the HUD's shown state. A replay waits for the stamina animation
    /// and then 0.7 s. A new day waits at least one second.
    /// </summary>
    System.Collections.IEnumerator StartGameSequence(bool switchMap, bool bEndless, int oldStamina) {
        bStartGameSeq = true;

        SingletonResource<ProgressionManager>.Instance.IsEndlessMode = bEndless; // set this

        var stamina = AutoCreatedSingleton<StaminaManager>.Instance;

        //Copping out on the task to redesign the stamina popup for this to slowly count down...
        int totalStamina = StaminaManager.GetTotalStamina();
        int currStamina = StaminaManager.GetStaminaLeft();

        // A total of 0 gives 0 instead of dividing by zero. With a total of 10, stamina going from
        // 7 to 6 animates the bar from 0.7 to 0.6 over 0.3 s.
        float staminaPercentageNew = (totalStamina == 0) ? 0 : (float)currStamina / totalStamina;
        float staminaPercentageOld = (totalStamina == 0) ? 0 : (float)oldStamina / totalStamina;

        StartCoroutine(MainMenuViewModel.CountUpNum(m_menuUI.PlayerStaminaProperty, oldStamina, currStamina, 0.3f, false, false));
        // Only the percentage animation's coroutine handle is kept, because the replay branch
        // waits on it.
        var func = StartCoroutine(MainMenuViewModel.CountUpNum(m_menuUI.PlayerStaminaCurrPercentageProperty, staminaPercentageOld, staminaPercentageNew, 0.3f, false, false));


        if (bEndless) {
            yield return StartCoroutine(SingletonResource<ProgressionManager>.Instance.LoadEndlessSceneAsync());
            yield return 0; // magically fixes bug due to above/below states having different get/sets
            yield return 0; // it's a liiiistle hack
            ShowMainMenu(false);
        }
        else {
            if (switchMap) {
                // Start time for the loading-duration check below.
                System.DateTime now = System.DateTime.Now;

                //reset with loading screens for anything other than a replay

                yield return StartCoroutine(SingletonResource<ProgressionManager>.Instance.ResetCoroutine(false));
                yield return 0; // magically fixes bug due to above/below states having different get/sets
                yield return 0; // it's a liiiistle hack

                //Ensure a full second of loading...
                System.TimeSpan diff = System.DateTime.Now - now;
                // Pads the loading time up to one second. For example, a reset that takes 0.4 s is
                // followed by a 0.6 s wait.
                if (diff.TotalSeconds < 1.0f)
                    yield return new WaitForSeconds(1.0f - (float)diff.TotalSeconds);
            }
            else {
                yield return func;
                yield return new WaitForSeconds(0.7f);
            }
        }
            //fix the bug where we can inadvertantly muzzle flash while the hud reloads the player..
        if(MonoSingleton<LevelSetup>.Exists())
            MonoSingleton<LevelSetup>.Instance.ManualStart();

        ShowMainMenu(false);

        //in case we got killed somehow. 
        if (MonoSingleton<InGameHUDControl>.Exists())
            MonoSingleton<InGameHUDControl>.Instance.Reset_UIInGame_Shown();

        bStartGameSeq = false;
    }

    /// <summary>
    /// Index of the selected day, clamped to the highest completed day; PlayButtonPressed adds one
    /// to get the day number.
    /// </summary>
    private int m_currentlySelectedArea = 0;
    /// <summary>
    /// Clamps a requested area to the highest completed day, stores it under "SelArea" in the
    /// player extras, and keeps it in memory. For example, with 7 completed, a request for 10
    /// becomes 7.
    /// </summary>
    void SwitchAreaStart(int area) {
        var maxLevelsCompleted = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);
        if (area > maxLevelsCompleted)
            area = maxLevelsCompleted;

        AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["SelArea"].SetValue(area);
        m_currentlySelectedArea = area;
    }
    
    /// <summary>
    /// Turned on by DelayedPostSplash once the splash is gone.
    /// </summary>
    public GameObject[] m_thingsToEnableOnSplashGone;
    public GameObject[] ButtonTabs;
    public GameObject[] ButtonTabsLandscape;
    public GameObject[] AreaStartButtons;
    public GameObject m_areaStartStuff;

    public void RevealAreaSelect() {
    }

    /// <summary>
    /// Copies the inventory's count of new items into the menu UI.
    /// </summary>
    public void CheckIfNewItems() {
        m_menuUI.InvNewItems = AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.NumNewItems;
    }

    /// <summary>
    /// Dims the screen behind the controls and hides the back button while the combine confirm
    /// panel is open. DismissCombineConfirm undoes both steps.
    /// </summary>
    public void EnableCombineConfirm() {
        ScreenDimMainOnly(true);
        m_backButton.SetActive(false);
        m_panelStack.PushPanelOpen(m_combineConfirmPanel, true);
    }

    public void DismissCombineConfirm() {
        m_panelStack.PopPanel();
        m_backButton.SetActive(true);
        ScreenDimMainOnly(false);
    }

    #region Stamina / Invslots / Currency Throwaways
    public void ShowGetMoreStaminaPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissGetMoreStaminaPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void GetMoreStaminaYesButtonPressed() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void GetMoreStaminaNoButtonPressed() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void ShowCombineProcessPanel() {
        NGUITools.SetActive(m_combineProcessPopupPanel, true);
    }

    public void DismissCombineProcessPanel() {
        NGUITools.SetActive(m_combineProcessPopupPanel, false);
    }

    public void ShowInvSlotsFullPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissInvSlotsFullPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void ShowAddMoreSlotsPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissAddMoreSlotsPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void ShowNotEnoughCoinsPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissNotEnoughCoinsPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void ShowReallySellItemPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissReallySellItemPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void ShowProcessingPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissProcessingPanel(string arg1, JALVANEXStoreKit.ReceiptBase arg2, bool bSuspicious) {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissProcessingPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissProcessingPanel(string str) {
        throw new System.Exception("Moved to popupmgr");
    }

    public void ShowGetCurrencyPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void DismissGetCurrencyPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void BackFromGetCurrencyPopupPanel() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void OnGetMoreCurrencyButtonPressed() {
        throw new System.Exception("Moved to popupmgr");
    }

    public void YesGetMoreCoinsButtonPressed() {
        throw new System.Exception("Moved to popupmgr");
    }
    #endregion

    /// <summary>
    /// Waits one frame so the grid's slot buttons exist, then points every button message under it
    /// at the inventory control's object.
    /// </summary>
    public System.Collections.IEnumerator RefreshIventorySlotsTarget() {
        yield return null;
        var equipSlots = m_characterInvSlotGrid.GetComponentsInChildren<UIButtonMessage>();
        foreach (var butt in equipSlots) {
            butt.target = m_invControl.gameObject;
        }
    }

    /// <summary>
    /// Waits one frame, then makes the calendar grid the radio root for every day checkbox so they
    /// behave as one group. It then marks and selects the day matching the highest completed day
    /// and updates the play button through CalendarSelectionHandler.
    /// </summary>
    public System.Collections.IEnumerator RefreshCalendarDayButtons() {
        yield return null;
        var dayCheckboxes = m_calendarDayGrid.GetComponentsInChildren<UICheckbox>();
        foreach (var butt in dayCheckboxes) {
            butt.radioButtonRoot = m_calendarDayGrid.transform;
        }

        int maxDay = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);

        // Stops before marking any day when no month is selected.
        if (m_menuUI.CalendarMonths.SelectedItem == null) {
            yield break;
        }

        int month = 0;

        // Each pass overwrites month, so only the last index decides it. With two months, month is
        // 0 while maxDay is 30 or less and 1 above that.
        for (int i = 0; i < m_menuUI.CalendarMonths.Count; i++) {
            if (maxDay <= 29 * i + 1)
                month = 0;
            else
                month = 1;
        }

        for(int i = 0; i < m_menuUI.CalendarMonths.GetItem(month).CalendarDays.Count; i++) {
            UICalendarDay day = m_menuUI.CalendarMonths.GetItem(month).CalendarDays.GetItem(i);
            if (day.RealDayNum == maxDay) {
                day.DayIsCurrent = true;
                m_menuUI.CalendarMonths.GetItem(month).CalendarDays.SelectItem(i);
                
            }
            else {
                day.DayIsCurrent = false;
            }
        }

        // Checks the checkbox at index maxDay only if that index is inside the array.
        if (dayCheckboxes.Length > 0 && maxDay < dayCheckboxes.Length) {
            dayCheckboxes[maxDay].isChecked = true;
        }

        CalendarSelectionHandler();
    }

    /// <summary>
    /// Does something only when logged out. The reauth handler is subscribed before login starts,
    /// and the login callback removes it whether or not the login succeeded. If the login call
    /// returns false, a no-internet alert appears.
    /// </summary>
    public void OnFBLBSignin() {
        if (!AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn()) {
            //try logging in...
            AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_reauthFinishedEvent += FBLBReauthComplete;
            if (!AutoCreatedSingleton<JALVANEXFacebook>.Instance.LoginWithRequestedPermissions(
                    (bSuccess, token) => {
                        Debug.Log("FB Login done: " + bSuccess,"FB");
                        AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_reauthFinishedEvent -= FBLBReauthComplete;
                    }, LANBEVO_GameInfo.kFBPermissions)) {
                // the CHANCE of this stuff happening is so low that i'm not changing the text..
                AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(
                    LANBEVO_GameInfo.ms_NoInet,
                    string.Empty,
                    LANBEVO_GameInfo.ms_OK);
            }
        }
    }

    /// <summary>
    /// On success, starts the same one-shot leaderboard fetch that LeaderboardButtonPressed uses.
    /// </summary>
    void FBLBReauthComplete(bool bSuccess) {
        if (bSuccess) { // im paranoid, and i need a reason to put this in a seperate method
            Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += OnLeaderboardsAvailable;
            if (LANBEVO_GameInfo.IsAmazon)
                Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards("DoDEndless", true);
            else
                Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards("EndlessLB", true);
        }
    }

    /// <summary>
    /// Toggles the login state: logs in with the game's permission list when logged out, and logs
    /// out otherwise.
    /// </summary>
    public void OnFacebook() {
        if (!AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn()) { // login
            
            Debug.LogWarning("Logging in... " + AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn(),"FB");
            if (!AutoCreatedSingleton<JALVANEXFacebook>.Instance.LoginWithRequestedPermissions(
                    (bSuccess, token) => {
                        Debug.Log("FB Login done: " + bSuccess, "FB");
                    }, LANBEVO_GameInfo.kFBPermissions)) {
                // the CHANCE of this stuff happening is so low that i'm not changing the text..
                AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(
                    LANBEVO_GameInfo.ms_NoInet,
                    string.Empty,
                    LANBEVO_GameInfo.ms_OK);
            }
        } else { // logout
            AutoCreatedSingleton<JALVANEXFacebook>.Instance.Logout();
        }
    }

    /// <summary>
    /// Removes itself first, so each subscription fills the leaderboard data once.
    /// </summary>
    private void OnLeaderboardsAvailable() {
        Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone -= OnLeaderboardsAvailable;
        m_menuModel.FillLeaderboardData();
    }

    public void OnFreeGoldPressed() {
        JALVANEXAnalytics.LogEvent("MM_FreeGold", false);
        AutoCreatedSingleton<JALVANEXAdManager>.Instance.ShowAd(LANBEVOAdRequester.eAdLocations.Offerwall.ToString(), true, true);
    }

    /// <summary>
    /// Closes the currency popup, opens the shop tab, and then scrolls the shop to its far end once
    /// it is showing.
    /// </summary>
    public void OnMultipliersPressed() {
        JALVANEXAnalytics.LogEvent("MM_MultiplierRedirect", false);
        //Go to the multipliers...
        MonoSingleton<PopupManager>.Instance.BackFromGetCurrencyPopupPanel();
        MonoSingleton<MainMenuControl>.Instance.ShopButtonPressed();

        StartCoroutine(DelayDragToStoreUpgrades());
    }

    //wait for the panel to activate then drag the panel to the upgrades...
    System.Collections.IEnumerator DelayDragToStoreUpgrades()
    {
        // Waits 0.1 s, then one frame at a time until the shop panel is active, because its
        // draggable panel can only be found after that. Drag amount 0 horizontally and 1
        // vertically means the far end of the vertical range.
        yield return new WaitForSeconds(0.1f);

        while (!m_shopPanel.activeInHierarchy) yield return 1;

        UIDraggablePanel panel = m_shopPanel.GetComponentInChildren<UIDraggablePanel>();
        panel.SetDragAmount(0, 1, false);
    }

    public void MoreGamesPressed() {
        JALVANEXAnalytics.LogEvent("MM_MoreGames", false);
        // On Amazon, cached more-apps content is shown, or else an alert. On other platforms,
        // PlayHaven's "more_games" placement is requested.
        if (LANBEVO_GameInfo.IsAmazon) {
            if (ChartboostAndroid.hasCachedMoreApps()) {
                ChartboostAndroid.showMoreApps();
            }
            else {
                AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(
                    "No new games right now", "Try again later", "OK");
            }
        }
        else {
            PlayHaven.PlayHavenManager.instance.ContentRequest("more_games");

        }
    }

    public void OnBuyGoldTier() {
        Debug.LogError("Not implemented: BuyGoldTier");
        PlayerTier.CurrentTier = PlayerTier.ePlayerTier.Gold;

        // Tells stamina listeners about the change, if any are attached, after the tier changes.
        if (StaminaManager.OnStaminaChange != null)
            StaminaManager.OnStaminaChange();
    }

    public void OnBuySilverTier() {
        Debug.LogError("Not implemented: BuySilverTier");
        PlayerTier.CurrentTier = PlayerTier.ePlayerTier.Silver;

        if (StaminaManager.OnStaminaChange != null)
            StaminaManager.OnStaminaChange();
    }

    public void OnBuyBronzeTier() {
        Debug.LogError("Not implemented: BuyBronzeTier");
        PlayerTier.CurrentTier = PlayerTier.ePlayerTier.Bronze;

        if (StaminaManager.OnStaminaChange != null)
            StaminaManager.OnStaminaChange();
    }

    public void ItemGainedSequenceStart() {
        throw new System.Exception("moved to popupmgr");
    }

    public void ItemGainedPanelDisable() {
        throw new System.Exception("moved to popupmgr");
    }

    public void NewItemOkButtonPressed() {
        throw new System.Exception("moved to popupmgr");
    }

    /// <summary>
    /// Needs both a selected month and a selected day. It stores the day, updates the saved area,
    /// and sets the hero-day flag from the kill target of the next day number. Compared with the
    /// highest completed day, the selected day then shows Play, Replay, or locked.
    /// </summary>
    void CalendarSelectionHandler() {
        if (m_menuUI.CalendarMonths.SelectedItem == null || m_menuUI.CalendarMonths.SelectedItem.CalendarDays.SelectedItem == null)
            return;
        var m = m_menuUI.CalendarMonths.SelectedItem;
        var d = m.CalendarDays.SelectedItem;
        m.CalendarDaySelected = d.RealDayNum;
        // The saved area is clamped. With 5 days completed, choosing day 8 still leaves area 5
        // selected, while the calendar shows day 8 as locked.
        SwitchAreaStart(d.RealDayNum);
        m.CalendarDayIsHeroDay = (AutoCreatedSingleton<PlayerStats>.Instance.GetKillTarget(m.CalendarDaySelected + 1) > 0);
        int maxDay = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);
        // With 5 days completed: day 5 shows Play, day 3 shows Replay and counts as completed, and
        // day 8 is locked with the play button hidden.
        if (m.CalendarDaySelected == maxDay) {
            m_playButton.SetActive(true);
            m.CalendarDaySelectedIsCompleted = false;
            m.CalendarDaySelectedIsLocked = false;
            m_menuUI.PlayButtonText = "Play";
        }
        else if (m.CalendarDaySelected < maxDay) {
            m.CalendarDaySelectedIsLocked = false;
            // mark as complete...
            m.CalendarDaySelectedIsCompleted = true;
            m_playButton.SetActive(true);
            m_menuUI.PlayButtonText = "Replay";
        } else if (m.CalendarDaySelected > maxDay) {
            m.CalendarDaySelectedIsLocked = true;
            m_playButton.SetActive(false);
        }
    }

    /// <summary>
    /// Forward fades the dim overlay in and cancels any pending disable, so an earlier fade-out
    /// cannot switch off a fresh dim. Backward fades it out and turns it off after 0.3 s.
    /// </summary>
    public void ScreenDimMainOnly(bool forward) {
        m_screenDimBehindControlsPanel.SetActive(true);
        m_screenDimBehindControlsPanel.GetComponent<TweenAlpha>().Play(forward);

        if (!forward) {
            Invoke("DisableScreenDim", 0.3f);
        }
        else {
            CancelInvoke("DisableScreenDim");
        }
    }

    private void DisableScreenDim() {
        m_screenDimBehindControlsPanel.SetActive(false);
    }

    /// <summary>
    /// On the main title, back asks whether to exit the app. Otherwise the inventory control is
    /// closed first if it is on top, the stack is popped, and the panel PopPanel returns fades in.
    /// A null result means the stack is empty, so the menu returns to the HUD after one fade time.
    /// </summary>
    void OnBackButton() {
        GameObject currPanel = m_panelStack.Peek();
        if (currPanel == m_mainTitlePanel) {
            OnExitApp();
        } else {
            if (currPanel == m_inventoryPanel)
                m_invControl.CloseButtonPressed();

            currPanel = m_panelStack.PopPanel();

            // Going back to the main title reports the BACK_MAIN tutorial button.
            if (currPanel == m_mainTitlePanel) {
                TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.BACK_MAIN);
            }

            if (currPanel == null) {
                // originally clicked the menu button
                StartCoroutine(JALVANEXTime.IWaitForRealtimeSeconds(panelFadeTime, () => {
                    ReturnToHUD();
                }));
            } else {
                StartCoroutine(MainMenuViewModel.FadePanel(currPanel, true, panelFadeTime));
            }
        }
    }

    /// <summary>
    /// Hides the menu root and shows the in-game HUD again.
    /// </summary>
    void ReturnToHUD() {
        ShowMainMenu(false);
        MonoSingleton<InGameHUDControl>.Instance.ShowHUD(true, true);
    }

    /// <summary>
    /// Subscribes QuitResponse to the alert-button event and then shows a localized two-button exit
    /// prompt.
    /// </summary>
    void OnExitApp() {
        if (Application.isEditor) {
            Debug.LogWarning("REQUESTING EXIT APPLICATION", this);
        }
        Debug.Log("Requesting exit app", "Platform");
        JALVANEXEtceteraManager.alertButtonClickedEvent += QuitResponse;
        AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageAndTwoButtons(
            m_ReallyExit,
            string.Empty,
            m_yes,
            m_no);
    }

    void OnReallyQuit() {
        Application.Quit();
    }

    void QuitResponse(string button) {
        // On yes, with no Amazon build, a reachable network and ads enabled, the exit ad is shown,
        // and the app quits after that ad errors or is dismissed. In any other case on yes, it
        // quits at once. Any other button unsubscribes the handler, and the next exit request
        // subscribes it again.
        if (button == m_yes) {
            JALVANEXAnalytics.LogEvent("MM_Exit", false);

            if (!LANBEVO_GameInfo.IsAmazon
				&& Application.internetReachability != NetworkReachability.NotReachable
                && !AutoCreatedSingleton<JALVANEXAdManager>.Instance.AreAdsDisabled)
            {
                PlayHaven.PlayHavenManager.instance.OnErrorContentRequest +=
                    delegate (int requestId, PlayHaven.Error error) {
                        StartCoroutine(DelayedQuit());
                    };

                PlayHaven.PlayHavenManager.instance.OnDismissContent +=
                    delegate (int requestId, PlayHaven.DismissType error) {
                        StartCoroutine(DelayedQuit());
                    };

                AutoCreatedSingleton<JALVANEXAdManager>.Instance.ShowAd(LANBEVOAdRequester.eAdLocations.AppExit.ToString(), true, false);
            }
            else {
                Application.Quit();
            }
        }
        else {
            // drop, like a wetbar of soap
            JALVANEXEtceteraManager.alertButtonClickedEvent -= QuitResponse;
        }
    }

    /// <summary>
    /// Waits two frames before quitting.
    /// </summary>
    private System.Collections.IEnumerator DelayedQuit() {
        yield return 1;
        yield return 1;
        Application.Quit();
    }
}
