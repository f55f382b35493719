/*
 * Controls a human that moves by a NavFollower, shared by civilians and the player subclass, with
 * IsHumanPlayer splitting the two cases. Update picks the run or idle animation and calls
 * CivilianPickup.ReselectSnake for a civilian whose follower has no destination. It also eases
 * speed by a curve while knockback runs and regenerates the player's health after a quiet spell.
 * Damage is ignored while the invincibility count is positive; for the player it starts knockback
 * and restarts the regen wait. Trampoline flips disable the unit between StartFlip and EndFlip,
 * and a dead civilian is destroyed a second later with a death effect and zombie.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable 108

// Our precious, whiny victims. Also serve as the player's Head for movement.
public class HumanVIP : HumanBase
{
    private const int FRIENDSHADOW_SIZE = 3;

    public float m_moveRadius = 25f;

    public float m_defaultKnockbackLength = 1.5f;
    public float m_defaultFlipTime = 1.5f;
    /// <summary>
    /// Starts at float.MaxValue so regen is allowed from the first frame. Damage to the player
    /// resets it to zero.
    /// </summary>
    protected float m_lastHitCounter = float.MaxValue;
    /// <summary>
    /// Seconds without damage before Update applies health regen.
    /// </summary>
    protected float m_regenAfterXSeconds = 5;
    /// <summary>
    /// Subtracted from the HEALTH_REGEN stat in Update, so only the excess is healed there.
    /// </summary>
    public float m_defaultRegenPerSecond = 1;

    [HideInInspector]
    public string m_fbID;

    [HideInInspector]
    public string m_fbName;

    private float m_knockBackCounter;
    public float m_knockBackSpeed;
    private bool m_isKnockedBack;

    public AnimationCurve m_knockBackCurve;

    /// <summary>
    /// Knockback duration comes from the KNOCKBACK_RESISTANCE stat, whose base value Awake sets to
    /// m_defaultKnockbackLength.
    /// </summary>
    public float KnockBackLength
    {
        get { return AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.KNOCKBACK_RESISTANCE); }
    }

    public AudioClip m_flipSfx;

    public Vector3 m_startingLoc
    {
        get;
        private set;
    }

    public bool m_bTookDamage
    {
        get; private set;
    }

    public string m_overrideRun;
    protected string RunAnim
    {
        get
        {
            // A null or empty override falls back to "run".
            if(m_overrideRun == null || m_overrideRun == string.Empty)
            {
                return "run";
            }
            return m_overrideRun;
        }
    }

    public void PlaySound(string cat, bool loop)
    {
        var rep = GetComponent<RandomizeCategorySound>();
        if(rep != null)
        {
            rep.Play(cat, loop);
        }
    }

    public bool IsKnockedBack
    {
        get
        {
            return m_isKnockedBack;
        }
        set
        {
            // Knockback starts only when not already knocked back, the counter has expired and
            // there is no shield. The counter is then loaded with the knockback length.
            if(value && !m_isKnockedBack && m_knockBackCounter <= 0f && this.m_shield == null)
            {
                this.PlaySound("OnHit", false);

                if(this.IsHumanPlayer)
                {
                    SingletonResource<ProgressionManager>.Instance.AddStatThisArea(PlayerStats.TotalStat.TIMES_KNOCKED_BACK, 1);
                }

                this.m_isKnockedBack = true;
                this.m_knockBackCounter = this.KnockBackLength;
            }
            else if(!value && m_isKnockedBack)
            {
                // Clearing only drops the flag and restores normal follower speed. The counter
                // keeps running, which blocks a new knockback until it expires.
                m_isKnockedBack = false;
                if(m_follower != null)
                {
                    this.m_follower.m_logicSpeedScale = 1f;
                }
            }
        }
    }

    // should always be enabled when the Nav isn't clear.
    public bool IsFollowing
    {
        get { return (this.m_follower.TargetQuery != null && this.m_follower.TargetQuery.HasDest); }
    }

    // this one's intended to force the least necessary movement possible from the manual advance
    public void SetKnockbackInvincible( float length )
    {
        // Clears any knockback first, then loads the counter without setting the flag. The setter
        // refuses new knockback while the counter is positive, giving immunity for length seconds
        // without the speed change.
        this.IsKnockedBack = false;
        this.m_knockBackCounter = length;
    }

    public NavFollower MyFollower
    {
        get { return m_follower; }
    }

    public int ZollarsValue
    {
        get { return 0; }
    }

    private NavTargetDetectorDetector m_ntdd;
    protected NavFollower m_follower;
    private SpriteRoot m_friendShadow;

    public override float Health
    {
        get { return this.m_Health; }
        set { this.m_Health = value; }
    }

    // the invicibility system should be more like an amount of effects currently applying invincibility, not just a bool or type tag
    private int m_invincible;
    /// <summary>
    /// A count, not a flag: each true adds one and each false removes one. Example: two trues and
    /// one false leave 1, so the unit is still invincible.
    /// </summary>
    public bool IsInvicible
    {
        get { return m_invincible > 0; }
        set
        {
            
            if (value)
            {
                m_invincible++;
            }
            else
            {
                m_invincible--;
            }
        }
    }

    private UnitBase m_deathInstigator;

    public override void OnDestroy()
    {
        base.OnDestroy();
        m_follower = null;
    }

    public override void Awake()
    {
        base.Awake();
        
        // Set up defaults in PlayerStats.
        AutoCreatedSingleton<PlayerStats>.Instance.SetBaseStat(AffectedStat.Stat.KNOCKBACK_RESISTANCE,  m_defaultKnockbackLength);
        
        // Awake requires a NavFollower on the same object.
        m_follower = GetComponent<NavFollower>();
        m_follower.m_isHuman = true;

        // Registers with LevelSetup. HumanFirearm's effect distance check reads the VIP at index
        // 0.
        MonoSingleton<LevelSetup>.Instance.AddVIP(this);
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();

        m_startingLoc = transform.position;

        var target = gameObject.GetComponent<NavTarget>();
        if(target != null)
        {
            target.Valid = true;
        }

        m_ntdd = GetComponent<NavTargetDetectorDetector>();

        // Speed is copied from the SPEED stat only if PlayerStats already exists.
        if (AutoCreatedSingleton<PlayerStats>.Exists())
        {
            // Initialize speed from NavFollower.
            m_follower.m_speed = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.SPEED);
        }
    }

    public void SetDetectorRadius(float radius)
    {
        var target = this.gameObject.GetComponent<NavTarget>();
        if(target != null)
        {
            target.UpdateRadius(radius);
        }
    }

    public override void OnReset()
    {
        base.OnReset();
        m_follower.enabled = true;
    }

    public override void Die(UnitBase instigator)
    {
        // Disabling the component stops Update, so regen and knockback handling end at death.
        enabled = false;
        PlayAnim("die");

        if(!this.IsHumanPlayer)
        {
            var snakeTrail = this.transform.FindChild("SnakeTrailBehindTarget");
            if(snakeTrail != null)
            {
                GameObject.Destroy(snakeTrail.gameObject);
            }
        }

        MonoSingleton<LevelSetup>.Instance.VIPKilled(this);

        this.PlaySound("OnDeath", false);

        if(!this.IsHumanPlayer)
        {
            var analytics = new System.Collections.Generic.Dictionary<string,string>();
            analytics["scene"] = Application.loadedLevelName;
            analytics["following"] = (this.IsFollowing ? "1" : "0");
            JALVANEXAnalytics.LogEventWithParameters("Civ_die", analytics, false, true);
        }

        this.m_follower.enabled = false;
        if(!this.IsHumanPlayer)
        {
            this.m_deathInstigator = instigator;
            // Civilians keep the instigator and are destroyed one second later, giving the die
            // animation time to play. The player object is not destroyed here.
            Invoke("PostHumousDestroy", 1f);
        }

        base.Die( instigator );
    }

    private void PostHumousDestroy()
    {
        if(this.m_DeathFX != null)
        {
            // Effects that carry SFXCountCap go through its capped spawn. Others are instantiated
            // directly.
            if(this.m_DeathFX.GetComponent<SFXCountCap>() != null)
            {
                SFXCountCap.TrySpawnSFX(this.m_DeathFX, this.transform.position, this.transform.rotation);
            }
            else
            {
                GameObject.Instantiate(this.m_DeathFX, this.transform.position, this.transform.rotation);
            }
        }

        CreateOnDeathZombie(this.m_deathInstigator);
        GameObject.Destroy(this.gameObject);
    }

    public override void TakeDamagePerSecond(float amount, UnitBase instigator)
    {
        if(IsInvicible)
        {
            return;
        }

        base.TakeDamagePerSecond(amount, instigator);

        // Melee damage
        if(this.IsHumanPlayer && this.m_currHealth > 0)
        {
            // For the player, surviving damage starts knockback and restarts the regen wait.
            // TakeDamage below does the same.
            this.IsKnockedBack = true;
            m_lastHitCounter = 0;
        }
    }

    public override void TakeDamage(float amount, UnitBase instigator)
    {
        if(IsInvicible)
        {
            return;
        }

        base.TakeDamage(amount, instigator);

        // Melee damage
        if(this.IsHumanPlayer && this.m_currHealth > 0)
        {
            this.IsKnockedBack = true;
            m_lastHitCounter = 0;
        }
    }

    public override void TakeFireDamagePerSecond(float amount, UnitBase instigator)
    {
        if(IsInvicible)
        {
            return;
        }

        // Fire damage neither knocks back nor restarts the regen wait.
        base.TakeFireDamagePerSecond(amount, instigator);
    }

    private Trampoline m_pendingTrampoline;

    /// <summary>
    /// Returns the flip duration: the "flip" animation length if it exists, otherwise
    /// m_defaultFlipTime. Returns 0 when the follower is already disabled, meaning no flip started.
    /// EndFlip re-enables both the unit and its follower.
    /// </summary>
    public virtual float StartFlip(Trampoline t)
    {
        if(m_follower.enabled)
        {
            // Clearing the pending trampoline means a civilian must be targeted at a trampoline
            // again before AllowedToFlip accepts it.
            this.m_pendingTrampoline = null;

            this.enabled = false;
            this.m_follower.enabled = false;

            if(this.IsHumanPlayer)
            {
                SingletonResource<ProgressionManager>.Instance.AddStatThisArea(PlayerStats.TotalStat.TRAMPOLINES, 1);
            }

            if(this.m_flipSfx != null)
            {
                SFXCountCap.PlayOneShot(SFXCountCap.eCapGroups.GUNSHOTS, this.gameObject, this.m_flipSfx);
            }

            var flipTime = this.GetAnimLength("flip");
            if(flipTime > 0f)
            {

                this.PlayAnim("flip");
                return flipTime;
            }
            return this.m_defaultFlipTime;
        }
        return 0f;
    }

    public void EndFlip()
    {
        this.enabled = true;
        m_follower.enabled = true;

        if(!this.IsHumanPlayer)
        {
            CivilianPickup.ReselectSnake(this);
        }
    }

    public void TargetTrampoline(Trampoline t)
    {
        // Points the follower's query at the trampoline and remembers it, which lets a civilian
        // pass AllowedToFlip for it.
        if(m_follower.enabled)
        {
            (m_follower.TargetQuery as NavTargetQuery).Target = t.gameObject;
            m_pendingTrampoline = t;
        }
    }

    public bool AllowedToFlip(Trampoline t)
    {
        // The player may use any trampoline; a civilian may use only the one it was sent to.
        return IsHumanPlayer || t == m_pendingTrampoline;
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        if(this.m_follower != null && !this.m_follower.m_bPause)
        {

            // Navigation is prepared lazily, once the NavMesh singleton exists.
            if(this.m_follower.Nav == null && MonoSingleton<NavMesh>.Exists())
            {
                this.m_follower.PrepNav(MonoSingleton<NavMesh>.Instance);
            }

            if(this.m_follower.enabled && this.m_follower.TargetQuery != null && !this.m_follower.TargetQuery.HasDest && !this.IsHumanPlayer)
            {
                // Pick new snake, since we generally don't have a dest now unless one killed the other.
                CivilianPickup.ReselectSnake(this);
            }

            // The player always plays the run animation, while a civilian runs only with non-zero
            // last velocity. The detector is off while heading to a destination target and back on
            // when idle.
            if(this.m_follower.LastVel.sqrMagnitude > 0f || this.IsHumanPlayer)
            {
                this.PlayAnim(RunAnim);

                if(this.m_follower.m_destTarget != null)
                {
                    m_ntdd.enabled = false;
                }
            }
            else
            {
                this.PlayAnim("idle");
                m_ntdd.enabled = true;
            }

            if(this.m_knockBackCounter > 0f)
            {
                this.m_knockBackCounter -= Time.deltaTime;

                if(m_isKnockedBack)
                {
                    // The curve is sampled at remaining over total time, going from 1 at the start
                    // toward 0. A result of 1 gives knockback speed and 0 gives normal speed.
                    // Example: a final speed of 2 against a normal speed of 4 sets the scale to
                    // 0.5.
                    float t = Mathf.Clamp01(this.m_knockBackCurve.Evaluate(m_knockBackCounter / this.KnockBackLength));
                    float normalSpeed = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.SPEED);
                    float finalSpeed = Mathf.Lerp(normalSpeed, m_knockBackSpeed, t);
                    this.m_follower.m_logicSpeedScale = finalSpeed / normalSpeed;
                }

                if(this.m_knockBackCounter <= 0f)
                {
                    // When the counter runs out, knockback ends and the speed scale returns to 1.
                    this.IsKnockedBack = false;
                }
            }


        }
        else if(m_bSaved)
        {
            // Saved civilians whose follower is missing or paused keep playing the run animation.
            this.PlayAnim(RunAnim);
        }

        //Regen Logic
        if( m_lastHitCounter < m_regenAfterXSeconds) //could be often if hacky dotdamages.
        {
            // Counts time since the last hit up to m_regenAfterXSeconds. From then on, regen
            // applies every frame.
            m_lastHitCounter += Time.deltaTime;
        }
        else
        {
            if(IsHumanPlayer)
            {
                //-1 because we already add 1 per second in spent.
                float healthRegenAmount = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.HEALTH_REGEN) - m_defaultRegenPerSecond;
                // Example: HEALTH_REGEN of 3 with a default of 1 heals 2 per second here.
                if(healthRegenAmount > 0)
                {
                    Heal(healthRegenAmount * Time.deltaTime);
                }
            }
        }
    }

    public override void GenerateHUDItems()
    {
        // The health bar is made before the base HUD items.
        MakeHealthBar();
        base.GenerateHUDItems();

        if(m_iconSprite != null)
        {
            (m_iconSprite as AutoSpriteBase).PlayAnim("HumanIcons", 1);
        }
    }

    public SpriteRoot StealMyFace()
    {
        return null;
    }

    private bool m_bSaved;
    public static System.Action s_onItemGet;

    public HumanVIP()
    {
       
    }

    public bool IsHumanPlayer
    {
        // Player status depends only on the runtime type.
        get { return this is HumanVIPPlayer; }
    }

    public void SaveMe()
    {
        // Runs once, and only for a living civilian. It also raises the invincibility count by
        // one.
        if(m_currHealth > 0 && !this.IsHumanPlayer && !m_bSaved)
        {
            m_bSaved = true;
            IsInvicible = true;

            SingletonResource<ProgressionManager>.Instance.AddStatThisArea(PlayerStats.TotalStat.CIVILIANS_SAVED, 1);

            Debug.Log("Saved civ: " + this.m_fbID + " / " + this.m_fbName, "FB");

            // The friend record is added only when an ID is present.
            if(this.m_fbID != null && this.m_fbID != string.Empty)
            {
                EOG_FBFriendFace.AddSavedFriend(this.m_fbID, this.m_fbName);
            }

            if(s_onItemGet != null)
            {
                s_onItemGet();
            }

            var analytics = new System.Collections.Generic.Dictionary<string,string>();
            analytics["scene"] = Application.loadedLevelName;
            JALVANEXAnalytics.LogEventWithParameters("Civ_saved", analytics, false, true);
        }
    }

    public bool ExitTakeover()
    {
        // Only a living unit starts the exit: its invincibility count rises and its follower
        // pauses. ExitReturn reverses both and hands control back.
        if(this.m_currHealth > 0)
        {
            this.IsInvicible = true;
            this.m_follower.m_bPause = true;
            return true;
        }
        return false;
    }

    public void ExitReturn(Vector3 dir)
    {
        this.IsInvicible = false;
        this.m_follower.m_bPause = false;

        //restore the player's input control and cleanup
        MonoSingleton<PlayerControl>.Instance.OverrideInput( Vector3.zero );
        MonoSingleton<LevelSetup>.Instance.HasControl = true;
    }
}
