/*
 * Runs one level as a scene-wide singleton. Awake sets up the player systems and spawns the listed
 * prefabs. Update then waits for the base asset loads before it fires the queued level-ready
 * delegates. After ManualStart, Update drives the level timer and the human action scheduler,
 * while coroutines handle the HUD, the tutorial prefabs, pickup magnetism and the rage phase.
 * Other components report to it through AddVIP, AddExit, the infected and human counters,
 * PlayerKilled, PlayerEscape and ChooseExit. The first VIP registered is treated as the player
 * throughout. Setting GameOver or AreaEnded to true closes the running analytics timed event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// OnReset is the member this class provides for JALVANEXNotifyReset, and Start also calls it.
/// </summary>
public class LevelSetup : MonoSingleton<LevelSetup>, JALVANEXNotifyReset
{
  public const float PLAY_UNITS_Y = 0.0f;

  public int m_maxUnits = 50;
  public float m_CamMaxHeight;
  public float m_CamMinHeight = 15.0f;
  public float m_CamsnapCloseHeight;
  public float m_CamsnapFarHeight;
  public Vector3 m_camMax;
  public Vector3 m_camMin;
  /// <summary>
  /// Negates the timer, so a timer of -5 reads as 5 seconds left. Awake starts the timer at 0 and
  /// Update only raises it, so this is 0 or negative unless UpdateTime is given a smaller value.
  /// </summary>
  public float RemainingTimeToInvasion
  {
    get
    {
      return -m_LevelTimer;
    }
  }
  [HideInInspector] public float m_LevelTimer;
  [HideInInspector] public float m_AbsoluteLevelTimer;
  [HideInInspector] public float m_rageColorValue;
  [HideInInspector] public float m_elapsedTime;

  /// <summary>
  /// Raised by PlayerDeathDone once the death delay passes. Because it is static, subscribers stay
  /// attached across level instances until they remove themselves.
  /// </summary>
  public static System.Action s_onPlayerDeath;

  public Vector3 LevelTopCenter
  {
    get
    {
      // Midpoint of the camera bounds on x and z, at the far snap height; for example, x bounds 0
      // and 100 give x = 50.
      return new Vector3(Mathf.Lerp(m_camMin.x, m_camMax.x, 0.5f), m_CamsnapFarHeight, Mathf.Lerp(m_camMin.z, m_camMax.z, 0.5f));
    }
  }
  public bool IsLevelLive { get; private set; }
  public bool m_isTutorial;

  public string m_baseLevelName;

  public GameObject m_tutorialCivilian;
  public GameObject m_tutorialCivilianEndless;
  public GameObject m_tutorialPowerup;
  public GameObject m_tutorialItem;

  // Manage music and sound level management...
  public MusicControl m_musicPlayer;
  // Manage special/specific, generally random VO...
  public AudioSource m_VOPlayer;
  int m_nextVO = 0;
  public AudioClip[] m_VOLines;
  public float[] m_VOTimings;
  public GameObject[] m_prefabsToInstantiate;


  bool m_bGameOver;
  bool m_bAreaEnded;

  JALVANEXAnalytics.TimedEvent m_timedEventObject;
  bool m_bPlayedStartup;

  public bool GameOver
  {
    get
    {
      return m_bGameOver;
    }
    // Setting true turns player updates back on, which Awake turned off when it loaded the player
    // system, and disposes the timed analytics event; setting false only clears the flag.
    protected set
    {
      m_bGameOver = value;
      if (value)
      {
        AutoCreatedSingleton<JALVANEXPlayer>.Instance.m_bDontDoUpdates = false;

        if (m_timedEventObject != null)
        {
          m_timedEventObject.Dispose();
          m_timedEventObject = null;
        }
      }
    }
  }
  public bool AreaEnded
  {
    get
    {
      return m_bAreaEnded;
    }
    // Setting true also ends the spawn speed-up loop at the end of the Rage coroutine.
    private set
    {
      m_bAreaEnded = value;
      if (value && m_timedEventObject != null)
      {
        m_timedEventObject.Dispose();
        m_timedEventObject = null;
      }
    }
  }
  public bool HasControl { get; set; }
  public virtual bool InvasionStarted
  {
    get
    {
      return IsLevelLive && m_LevelTimer > 0.0f;
    }
  }
  public float TimeSinceInvasion
  {
    get
    {
      return m_LevelTimer;
    }
  }
  public bool IsMPReady { get; private set; }
  public int m_NumRemainingVIPs;

  List<HumanVIP> m_VIPs;
  List<ExitArea> m_exits = new List<ExitArea>();
  public bool m_bPauseTimer;

  [HideInInspector]
  public bool m_bForceRage;

  [HideInInspector]
  public int m_PeakInfected;
  [HideInInspector]
  public int m_TotalInfected;
  [HideInInspector]
  public int m_TotalHumans;
  [HideInInspector]
  public float m_TotalHumanHealth;
  [HideInInspector]
  public int m_TotalHumansUpgraded;
  bool m_bCapped;
  /// <summary>
  /// Stays at 1 until the Rage coroutine sets it to m_rageMaxDamage; Update pulses m_rageColorValue
  /// only while it is above 1.
  /// </summary>
  float m_rageDamage = 1.0f;
  float m_rageSpeed;

  public int m_numAllowedHumanActions = 3;
  public float m_zombieMultiplier = 1.0f;
  public int m_infectedCap = 200;
  public int m_respawnThreshold = 100;
  public float m_rageTimeToMax = 30.0f;
  public float m_rageStart = 180.0f;
  public float m_ragePlayerSpeedScalar = 1.25f;
  public float m_rageMaxDamage = 2.0f;

  public List<SpriteRoot> m_deadVIPIcons = new List<SpriteRoot>();

  public float RageStart
  {
    get
    {
      // Base rage time plus the player's TIME stat bonus; for example, 180 + 20 means rage starts
      // once m_elapsedTime passes 200.
      return m_rageStart + AutoCreatedSingleton<PlayerStats>.Instance.GetStatBonus(AffectedStat.Stat.TIME);
    }
  }
  public bool Capped
  {
    get {return m_bCapped;}
  }
  public float RageDamage
  {
    get {return m_rageDamage;}
  }
  public float RageSpeed
  {
    get {return m_rageSpeed;}
  }
  public bool IsRaging
  {
    // m_elapsedTime only advances while HasControl is true, so time without control does not bring
    // rage closer; tutorial levels never rage.
    get {return m_elapsedTime > RageStart && !m_isTutorial;}
  }

  [HideInInspector]
  public GameObject m_overrideInfectedTarget;
  public bool m_bDoNotLoadPlayerSystem;

  //Loading Icon
  private GameObject m_loadingObj = null;
  private List<AsyncOperation> m_baseLoadingOps;
  private LevelReadyDelegate m_levelReadyDelegate;

  /// <summary>
  /// Clears static powerup state and leaves the player without control until something sets
  /// HasControl.
  /// </summary>
  public void OnReset()
  {
    MysteryBox.s_powerupSlotActive = false;
    PowerupBase.s_currentPowerup = null;
    AreaEnded = false;
    HasControl = false;
  }

  public void AddExit(ExitArea exit)
  {
    m_exits.Add(exit);
  }

  GameObject m_baseLevelRoot;

  /// <summary>
  /// With no base name set, the name is cut at its last underscore, so "City_03" gives "City".
  /// </summary>
  public string GetBaseLevelName(string currLevel)
  {
    if (m_baseLevelName.Length == 0)
    {
      Debug.Log("Defaulting base level with currLevel: " + currLevel);
      return currLevel.Substring(0, currLevel.LastIndexOf('_'));
    }
    else
    {
      return m_baseLevelName;
    }
  }

  /// <summary>
  /// m_baseLevelRoot is the "_Environment" object found by Update once loading finished, so it is
  /// destroyed together with this level.
  /// </summary>
  public virtual void OnDestroy()
  {
    Destroy(m_baseLevelRoot);
    m_baseLevelRoot = null;

    m_musicPlayer = null;
    m_VOPlayer = null;
    m_VOLines = null;
    m_prefabsToInstantiate = null;
    m_VIPs = null;
    m_overrideInfectedTarget = null;
    m_loadingObj = null;
    m_baseLoadingOps = null;
    m_baseLevelRoot = null;
    SFXCountCapMgr.Cleanup();
  }

  protected override void Awake()
  {
    LANBEVO_GameInfo.StaticInitialize();

    PlayerStats.IsSafeToUpdateData = false;
    base.Awake();

    AutoCreatedSingleton<PlayerStats>.Instance.SetBaseStat(AffectedStat.Stat.TIME, 100.0f);

    Application.targetFrameRate = 80;

    // When this flag is set, player updates stay on, no prefabs are spawned and m_baseLoadingOps
    // stays null; Update then skips the loading wait, and AddLevelReadyDelegate runs delegates at
    // once.
    if (!m_bDoNotLoadPlayerSystem)
    {
      AutoCreatedSingleton<JALVANEXPlayer>.Instance.m_bDontDoUpdates = true;

      foreach (GameObject go in m_prefabsToInstantiate)
      {
        GameObject inGo = Instantiate(go) as GameObject;
        // Restores the prefab's name so the clone does not carry Unity's "(Clone)" suffix.
        inGo.name = go.name;
      }

      UnitAssetRegistry registry = SingletonResource<UnitAssetRegistry>.Instance;
      registry.SetupExisting();

      // An empty list still counts as loading until the next Update clears it, finds the
      // environment and fires the queued delegates.
      m_baseLoadingOps = new List<AsyncOperation>();
    }

    m_LevelTimer = 0.0f;

    // The VIP list is created here, so AddVIP must not run before Awake.
    m_VIPs = new List<HumanVIP>();

    m_NumRemainingVIPs = 0;
  }

  /// <summary>
  /// Runs the delegate right away when no loading list exists or the list is empty; otherwise it is
  /// queued and fired once by Update after every operation is done.
  /// </summary>
  public void AddLevelReadyDelegate(LevelReadyDelegate del)
  {
    if (m_baseLoadingOps == null || m_baseLoadingOps.Count == 0)
    {
      del.Invoke();
    }
    else
    {
      m_levelReadyDelegate += del;
    }
  }

  /// <summary>
  /// Needs a VIP already registered at index 0, exits already added through AddExit, and
  /// m_musicPlayer assigned. The scheduler is set up before humans commit placement, and the level
  /// becomes live before the analytics and rage coroutines start.
  /// </summary>
  public void ManualStart()
  {
    HumanBase.InitHumanScheduler(m_numAllowedHumanActions);

    MonoSingleton<PizzaSpawnManager>.Instance.OnReset();
    MonoSingleton<SkyCam>.Instance.EnableCameras(true);
    FindStartPoint(GetVIP(0));

    GameObject[] allHumans = GameObject.FindGameObjectsWithTag("Human");
    foreach (GameObject hum in allHumans)
    {
      hum.GetComponent<HumanBase>().CommitPlacement(true);
    }

    // If no HUD controller exists yet, the HUD scene is loaded additively, and WaitHUDControl
    // polls until its controller appears.
    if (!MonoSingleton<InGameHUDControl>.Exists())
    {
        // What the heck are we doing scene loading in here?
      Application.LoadLevelAdditive("HUD");
    }
    else
    {
      MonoSingleton<InGameHUDControl>.Instance.ShowHUD(true, false);
    }
    StartCoroutine(WaitHUDControl());

    IsLevelLive = true;

    SingletonResource<ProgressionManager>.Instance.LogDayStart();

    m_musicPlayer.StartMusic();

    Dictionary<string, string> args = new Dictionary<string, string>();
    args["scene"] = Application.loadedLevelName;
    args["totLvls"] = SingletonResource<ProgressionManager>.Instance.GetStatThisArea(PlayerStats.TotalStat.LEVELS).ToString();
    // The event name is "PlayDay0" in the tutorial, "PlayDay_60Plus" from level 60 up, and
    // otherwise "PlayDay" plus the level number; level 12, for example, gives "PlayDay12".
    int currLevel = SingletonResource<ProgressionManager>.Instance.GetCurrentLevel();
    if (m_isTutorial)
    {
      m_timedEventObject = new JALVANEXAnalytics.TimedEvent("PlayDay0", args, false);
    }
    else if (currLevel > 59) {
      m_timedEventObject = new JALVANEXAnalytics.TimedEvent("PlayDay_60Plus", args, false);
    }
    else
    {
      m_timedEventObject = new JALVANEXAnalytics.TimedEvent("PlayDay" + currLevel, args, false);
    }

    StartCoroutine(Rage());

    m_VIPs[0].MyFollower.m_speed = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.SPEED);
    StartCoroutine(UpdateMagnetism());
  }

  /// <summary>
  /// Polls once per frame until the player's "PickupCollectorArea" child exists and has a sphere
  /// collider, then sets that radius from the MAGNETISM stat.
  /// </summary>
  private IEnumerator UpdateMagnetism()
  {
    Transform colliderXfm = m_VIPs[0].transform.FindChild("PickupCollectorArea");
    while (colliderXfm == null)
    {
      yield return 0;
      colliderXfm = m_VIPs[0].transform.FindChild("PickupCollectorArea");
    }

    SphereCollider magnetism = colliderXfm.collider as SphereCollider;
    while (magnetism == null)
    {
      yield return 0;
      magnetism = colliderXfm.collider as SphereCollider;
    }

    magnetism.radius = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.MAGNETISM);
  }

  /// <summary>
  /// Spawns each tutorial prefab only while the tutorial state is above Invalid and that tutorial
  /// is not yet marked done; endless mode uses its own civilian tutorial.
  /// </summary>
  private IEnumerator WaitHUDControl()
  {
    if (!MonoSingleton<InGameHUDControl>.Exists())
    {
      do
      {
        yield return 0;
      } while (!MonoSingleton<InGameHUDControl>.Exists());
      // A HUD that had to be loaded gets two more frames before its view model is touched.
      yield return 0;
      yield return 0;
    }

    if (SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
    {
      if (TutorialManager.CurrentState > TutorialManager.eState.Invalid && !TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Endless_Civ_tut))
      {
        Instantiate(m_tutorialCivilianEndless);
      }
    }
    else
    {
      if (TutorialManager.CurrentState > TutorialManager.eState.Invalid && !TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Civilian_Tut))
      {
        Instantiate(m_tutorialCivilian);
      }
    }

    if (TutorialManager.CurrentState > TutorialManager.eState.Invalid && !TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Powerup_Tut))
    {
      Instantiate(m_tutorialPowerup);
    }

    if (TutorialManager.CurrentState > TutorialManager.eState.Invalid && !TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Pickup_Item))
    {
      Instantiate(m_tutorialItem);
    }
    
    MonoSingleton<InGameHUDControl>.Instance.m_HUDViewModel.Context.PeopleSaved = 0;
    MonoSingleton<InGameHUDControl>.Instance.m_HUDViewModel.Context.InvItemsPickedUp = 0;

    if (!SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
    {
        MonoSingleton<InGameHUDControl>.Instance.NewDayPanelActivate();
    }
  }

  /// <summary>
  /// While the object tagged "Loading" exists, UpdateTime leaves the timers alone. After it is
  /// destroyed, Unity's null comparison lets the timers run.
  /// </summary>
  public virtual void Start()
  {
    m_loadingObj = GameObject.FindGameObjectWithTag("Loading");
    OnReset();
    Debug.EnableChannel("Game", true);
  }

  public void MPReady()
  {
    IsMPReady = true;
  }

  public float m_timeToFirstZombie = 5.0f;

  /// <summary>
  /// Adds the VIP's health fraction to the total; 50 of 100 health, for example, adds 0.5.
  /// </summary>
  public void AddVIP(HumanVIP vip)
  {
    m_VIPs.Add(vip);

    m_TotalHumanHealth += vip.m_currHealth / vip.Health;
    m_NumRemainingVIPs++;
  }
  /// <summary>
  /// Starts at index 1 to skip the player, and counts only non-null VIPs that are following and not
  /// controlled by the player.
  /// </summary>
  public int NumFollowingVIPs()
  {
    int count = 0;
    for (int i = 1; i < m_VIPs.Count; ++i)
    {
      HumanVIP vip = m_VIPs[i];
      if (vip != null && !vip.IsHumanPlayer && vip.IsFollowing)
      {
        count++;
      }
    }
    return count;
  }
  /// <summary>
  /// The dead VIP stays in m_VIPs; only the remaining count drops, and its face icon is kept for
  /// display.
  /// </summary>
  public void VIPKilled(HumanVIP vip)
  {
    m_NumRemainingVIPs--;

    m_deadVIPIcons.Add(vip.StealMyFace());
  }

  /// <summary>
  /// The event name uses the levels done in this area plus one; with 4 levels done it is
  /// "ContinueDay5".
  /// </summary>
  public void RespawnPlayer()
  {
    AreaEnded = false;
    HasControl = true;
    Dictionary<string, string> args = new Dictionary<string, string>();
    args["scene"] = Application.loadedLevelName;
    int currentLevel = SingletonResource<ProgressionManager>.Instance.GetStatThisArea(PlayerStats.TotalStat.LEVELS);
    if (m_isTutorial)
    {
      m_timedEventObject = new JALVANEXAnalytics.TimedEvent("ContinueDay0", args, false);
    }
    else
    {
      m_timedEventObject = new JALVANEXAnalytics.TimedEvent("ContinueDay" + (currentLevel + 1), args, false);
    }
  }

  /// <summary>
  /// Setting AreaEnded disposes the timed event and stops the rage spawn loop. The death callback
  /// is delayed with Invoke, which runs on scaled game time.
  /// </summary>
  public void PlayerKilled(float deathTime)
  {
    HasControl = false;
    AreaEnded = true;

    SingletonResource<ProgressionManager>.Instance.AddStatThisArea(PlayerStats.TotalStat.DEATHS, 1);

    Invoke("PlayerDeathDone", deathTime);
  }

  private void PlayerDeathDone()
  {
    if (s_onPlayerDeath != null)
    {
      s_onPlayerDeath();
    }
  }

  /// <summary>
  /// Saves every following VIP, and picks the music before AreaEnded is set at the end.
  /// </summary>
  public void PlayerEscape()
  {
    for (int i = 1; i < m_VIPs.Count; ++i)
    {
      HumanVIP vip = m_VIPs[i];
      if (vip != null && !vip.IsHumanPlayer && vip.IsFollowing)
      {
        vip.SaveMe();
      }
    }
    HasControl = false;

    // With 6 levels done in this area, currentLevel is 7; if the best completed day is 6, it is a
    // new best and the win music plays.
    int currentLevel = SingletonResource<ProgressionManager>.Instance.GetStatThisArea(PlayerStats.TotalStat.LEVELS) + 1;
    int maxLevel = PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED);

    if (currentLevel > maxLevel)
    {
      m_musicPlayer.DayWinMusic();
    }
    else
    {
      SingletonResource<MusicPlayer>.Instance.FadeOut(true);
      m_stopDayEndSound = SingletonResource<UISounds>.Instance.PlayDayEndSound(
              () =>
              {
                m_musicPlayer.TransitionMusic();
                m_stopDayEndSound = null;
              });
    }

    AreaEnded = true;
  }

  /// <summary>
  /// Holds the stop action returned by PlayDayEndSound. The sound's completion callback clears it,
  /// so StopDayEndSound then does nothing.
  /// </summary>
  System.Action m_stopDayEndSound;
  public void StopDayEndSound()
  {
    if (m_stopDayEndSound != null)
    {
      m_stopDayEndSound();
    }
  }

  /// <summary>
  /// Turns off AI on infected and humans, shrinks the camera's far plane to 1 unit past the near
  /// plane so almost nothing renders, hides the HUD camera and clears the asset cache before the
  /// cleanup coroutine runs.
  /// </summary>
  public void KillWorld()
  {
    GameObject[] infected = GameObject.FindGameObjectsWithTag("Infected");
    foreach (GameObject go in infected)
    {
      if (go != null)
      {
        if (go.GetComponent<NavFollower>() != null)
        {
          go.GetComponent<NavFollower>().enabled = false;
        }

        go.GetComponent<InfectedBase>().enabled = false;
      }
    }

    Camera.main.farClipPlane = Camera.main.nearClipPlane + 1.0f;

    GameObject[] humans = GameObject.FindGameObjectsWithTag("Human");
    foreach (GameObject go in humans)
    {
      go.GetComponent<HumanBase>().enabled = false;
    }

    GameObject hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
    if (hudCam != null)
    {
      hudCam.active = false;
    }

    SingletonResource<UnitAssetRegistry>.Instance.ClearCache();

    StartCoroutine(KillWorldCleanup());
  }

  /// <summary>
  /// Waits two frames, forces two collections, waits for unused assets to unload, then starts
  /// loading the "empty" scene.
  /// </summary>
  private IEnumerator KillWorldCleanup()
  {
    yield return 1;

    yield return 1;
    System.GC.Collect();
    System.GC.Collect();

    yield return Resources.UnloadUnusedAssets();

    Application.LoadLevelAsync("empty");
  }

  bool m_bExitActive = false;

  public void ForceInstabuy()
  {
  }
  public void ExecutedInstabuy()
  {
  }

  public virtual void LoseGame()
  {
    GameOver = true;
  }

  /// <summary>
  /// Random.Range with ints excludes its upper bound, so any list index can be picked; null slots
  /// are redrawn until a VIP is found.
  /// </summary>
  public void SetRandomOverrideVIP()
  {
    if (m_NumRemainingVIPs <= 0)
    {
      return;
    }

    HumanVIP vip = null;
    while (vip == null)
    {
      vip = m_VIPs[Random.Range(0, m_VIPs.Count)];
    }
    m_overrideInfectedTarget = vip.gameObject;
    OnscreenLog.Log("Redirecting infected to: " + vip.name);
  }

  public HumanVIPPlayer GetPlayer()
  {
    return GetVIP(0) as HumanVIPPlayer;
  }

  /// <summary>
  /// Removes null entries first, which shifts the indices of the VIPs after them.
  /// </summary>
  public int GetVIPCount()
  {
    m_VIPs.RemoveNulls();
    return m_VIPs.Count;
  }

  /// <summary>
  /// Returns null for an index at or past the end of the list.
  /// </summary>
  public HumanVIP GetVIP(int idx = 0)
  {
    if (idx < m_VIPs.Count)
    {
      return m_VIPs[idx];
    }
    return null;
  }

  /// <summary>
  /// The cap works with hysteresis: it turns on at m_infectedCap (200 by default) and turns off
  /// only at m_respawnThreshold (100) or below, so a count of 150 stays capped on the way down.
  /// </summary>
  public void IncrInfected()
  {
    m_TotalInfected++;
    if (m_TotalInfected >= m_infectedCap)
    {
      m_bCapped = true;
    }
    m_PeakInfected = Mathf.Max(m_PeakInfected, m_TotalInfected);
  }
  public void DecrInfected()
  {
    m_TotalInfected--;
    if (m_TotalInfected <= m_respawnThreshold)
    {
      m_bCapped = false;
    }
  }
  public void IncrHumans(HumanBase human)
  {
    m_TotalHumans++;
    m_TotalHumanHealth += human.m_currHealth / human.Health;
    if (human.UpgradeLevel > 0)
    {
      m_TotalHumansUpgraded++;
    }
  }
  /// <summary>
  /// The count is clamped at zero; the health total and the upgraded count are lowered with no
  /// clamp, using the human's current health fraction.
  /// </summary>
  public void DecrHumans(HumanBase human)
  {
    m_TotalHumans = Mathf.Max(0, m_TotalHumans - 1);
    m_TotalHumanHealth -= human.m_currHealth / human.Health;
    if (human.UpgradeLevel > 0)
    {
      m_TotalHumansUpgraded--;
    }
  }
  public void MPGameOver()
  {
    GameOver = true;
  }

  /// <summary>
  /// Frozen while loading, paused or after game over. The absolute timer adds the difference, so a
  /// timer of 10 given 10.5 adds 0.5. m_elapsedTime grows by the frame delta only while the player
  /// has control.
  /// </summary>
  public virtual void UpdateTime(float newTime)
  {
    float realDeltaTime = JALVANEXTime.RealDeltaTime;

    if (m_loadingObj != null)
    {
      return;
    }

    if (m_bPauseTimer || GameOver)
    {
      return;
    }
    m_AbsoluteLevelTimer += newTime - m_LevelTimer;
    m_LevelTimer = newTime;
    if (HasControl)
    {
      m_elapsedTime += Time.deltaTime;
    }
  }

  /// <summary>
  /// Until every non-null loading operation is done, Update returns early and runs nothing else.
  /// After that the delegates fire once and the list is dropped, so this block never runs again.
  /// </summary>
  public virtual void Update()
  {
    if (m_baseLoadingOps != null)
    {
      // Still prepping some base assets...
      foreach (AsyncOperation op in m_baseLoadingOps)
      {
        if (op != null)
        {
          if (!op.isDone)
          {
            return;
          }
        }
      }

      m_baseLoadingOps = null;
      // All done!  Onto old code to do level setup...
      m_baseLevelRoot = GameObject.Find("_Environment");

      if (m_levelReadyDelegate != null)
      {
        m_levelReadyDelegate();
      }
      m_levelReadyDelegate = null;
    }

    if (!IsLevelLive)
    {
      return;
    }

    if (RageDamage > 1.0f)
    {
      // Maps the cosine into 0..1, giving a pulse with a period of about 1.26 seconds of level
      // time.
      m_rageColorValue = (1.0f + Mathf.Cos(m_LevelTimer * 5.0f)) * 0.5f;
    }

    if (GameOver)
    {
      return;
    }

    UpdateTime(m_LevelTimer + Time.deltaTime);

    HumanBase.PumpHumanScheduler(m_numAllowedHumanActions);
  }

  /// <summary>
  /// Raises rage speed on a log curve from ENEMY_SPEED to the player's SPEED times
  /// m_ragePlayerSpeedScalar over m_rageTimeToMax seconds. With a start of 4 and a player speed of
  /// 6, the cap is 7.5 and the scalar is 3.5/log10(31), about 2.35; after 9 seconds the speed is
  /// about 6.35. If the cap is below the start, the coroutine ends with no ramp and no spawn
  /// speed-up.
  /// </summary>
  private IEnumerator Rage()
  {
    while (!IsRaging)
    {
      yield return 0;
    }

    m_musicPlayer.RageMusic();
    MonoSingleton<SkyCam>.Instance.OnRage();
    m_rageDamage = m_rageMaxDamage;
    float speedStart = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.ENEMY_SPEED);
    float speedMax = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.SPEED) * m_ragePlayerSpeedScalar;
    if (speedMax < speedStart)
    {
      yield break;
    }
    float scalar = (speedMax - speedStart) / (Mathf.Log10(m_rageTimeToMax + 1.0f));

    while (m_rageSpeed < speedMax)
    {
      m_rageSpeed = Mathf.Min(speedStart + scalar * Mathf.Log10(m_elapsedTime - RageStart + 1.0f), speedMax);
      yield return 0;
    }

    LANBEVOZombieManager lanbevo = MonoSingleton<LANBEVOZombieManager>.Instance;
    // Each second cuts both spawn intervals to 95%, so after 10 seconds they are about 60% of
    // their starting value.
    while (!AreaEnded)
    {
      lanbevo.m_minNewZombieTime = lanbevo.m_minNewZombieTime * 0.95f;
      lanbevo.m_maxNewZombieTime = lanbevo.m_maxNewZombieTime * 0.95f;

      yield return new WaitForSeconds(1.0f);
    }
  }

  [HideInInspector]
  public ExitArea m_entry;
  public ExitArea m_ForcedEntry;
  public ExitArea m_ForcedExit;

  /// <summary>
  /// A forced entry always wins; otherwise a random exit is used. With neither, m_entry stays as it
  /// was and the VIP is not handed to any entry.
  /// </summary>
  void FindStartPoint(HumanVIP vip)
  {
    if (m_ForcedEntry != null)
    {
      m_entry = m_ForcedEntry;
      m_ForcedEntry.AddEnteringVIP(vip);
    }
    else
    {
      if (m_exits.Count > 0)
      {
        m_entry = m_exits[Random.Range(0, m_exits.Count)];
        m_entry.AddEnteringVIP(vip);
      }
    }
  }

  /// <summary>
  /// Sort comparator that puts the exit nearest to VIP 0 first; squared distances give the same
  /// order without a square root.
  /// </summary>
  public static int SortByDistToPlayer(ExitArea a, ExitArea b)
  {
    HumanVIP player = MonoSingleton<LevelSetup>.Instance.GetVIP(0);
    Vector3 vVIPPos = player.transform.position;

    float distToPlayerSq1 = (a.transform.position - vVIPPos).sqrMagnitude;
    float distToPlayerSq2 = (b.transform.position - vVIPPos).sqrMagnitude;

    return distToPlayerSq1.CompareTo(distToPlayerSq2);
  }

  /// <summary>
  /// Skips 3 levels by default. A parsable A/B test value replaces this but is raised to at least
  /// 1, so "0" gives 1 and "abc" keeps 3. Resetting m_elapsedTime makes IsRaging false again.
  /// </summary>
  private void EndlessDifficultyUp()
  {
    int numLevelsToSkip = 3;
    var abTestSkipCount = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("EndlessDiffSkip");

    // If a valid value was found try to parse it.
    int parsedSkipCount;
    if (!string.IsNullOrEmpty(abTestSkipCount) && int.TryParse(abTestSkipCount, out parsedSkipCount))
    {
      // Ensure we always skip at least 1 level.
      numLevelsToSkip = Mathf.Max(parsedSkipCount, 1);
    }

    SingletonResource<ProgressionManager>.Instance.AddStatThisArea(PlayerStats.TotalStat.LEVELS, numLevelsToSkip);

    MonoSingleton<LANBEVOZombieManager>.Instance.OnReset();
    MonoSingleton<PizzaSpawnManager>.Instance.OnReset();
    if (IsRaging)
    {
      m_musicPlayer.StartMusic();
    }
    m_elapsedTime = 0;
  }

  /// <summary>
  /// Endless mode never opens an exit; it raises difficulty 0.1 seconds later instead. Otherwise
  /// the exit is opened only once per level, a forced exit is preferred, and the nearest exit to
  /// the player is used if there is none.
  /// </summary>
  public void ChooseExit()
  {
    if (SingletonResource<ProgressionManager>.Instance.IsEndlessMode)
    {
        //Slight delay to avoid race conditions
      Invoke("EndlessDifficultyUp", 0.1f);
      return;
    }

    if (m_bExitActive)
    {
      return;
    }

    if (m_ForcedExit != null)
    {
      m_ForcedExit.EnableExit();
      m_bExitActive = true;
      return;
    }

    HumanVIP player = GetVIP(0);
    if (player != null)
    {
      if (m_exits.Count > 0)
      {
        m_exits.Sort(SortByDistToPlayer);
        ExitArea exit = m_exits[0];
        exit.EnableExit();
        m_bExitActive = true;
      }
      else
      {
        Debug.LogError("No exit areas found!");
      }
    }
  }

  /// <summary>
  /// Signature for callbacks queued with AddLevelReadyDelegate and fired by Update once base
  /// loading is done.
  /// </summary>
  public delegate void LevelReadyDelegate();
}
