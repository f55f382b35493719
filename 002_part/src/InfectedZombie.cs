/*
 * Drives one zombie on top of InfectedBase. Start chooses one of three openings: a timed removal
 * check when the follower already has a destination, lying down, or wandering. Update then runs a
 * per-frame state machine over attacking, lying down, idle wandering and chasing. Attacks start
 * from trigger contact or on reaching a free attack spot, and damage the HumanBase in
 * m_attackingHuman every frame. They end through ContinueWalking, which clears the target,
 * re-enables pathing and restarts the wander timer. Die plays the death effects and strips
 * navigation and physics before the base class runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class InfectedZombie : InfectedBase
{
    public const float kChanceLyingDown = 0.15f;
    /// <summary>
    /// These equal the 3 and 20 second literals in SelectWanderDir, which does not read the
    /// constants.
    /// </summary>
    public const float kWanderSelectTimeMin = 3.0f;
    public const float kWanderSlectTimeMax = 20.0f;
    public GameObject m_noticeFXPrefab;
    protected bool m_bAttackingPerSec;
    private bool m_bIsLyingDown;
    /// <summary>
    /// True while the zombie has no destination, either lying down or wandering. The change to
    /// false is what triggers the notice effect.
    /// </summary>
    private bool m_bIdle;
    public HumanBase m_attackingHuman;
    private Vector3 m_wanderDir;
    public float m_DamagePerSecond = 1.5f;
    public float m_deathPersistTime = 1f;
    public float m_deathFadeOutTime = 1f;
    public float m_aliveMinTime = 20f;
    /// <summary>
    /// When set, this replaces the default per-second damage in Update.
    /// </summary>
    public InfectedZombie.AttackUpdateFuncType AttackUpdateFunc { get; set; }
    public float DamagePerSecond
    {
        get
        {
            // The manager's value, when present, bypasses the ScaleDps scaling applied in Start.
            // Either value is multiplied by RageDamage, so 1.5 with RageDamage 2 gives 3 per
            // second.
            float itemizedStatOffset = ((!MonoSingleton<LANBEVOZombieManager>.Exists()) ? this.m_DamagePerSecond : MonoSingleton<LANBEVOZombieManager>.Instance.m_zombieDamagePerSecond);
            return itemizedStatOffset * MonoSingleton<LevelSetup>.Instance.RageDamage;
        }
    }

    /// <summary>
    /// A value set before Start is scaled by ScaleDps there; one set after Start is not.
    /// </summary>
    public override void GameConfig_SetDamage(float amount)
    {
        this.m_DamagePerSecond = amount;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        this.m_attackingHuman = null;
    }

    public override void Start()
    {
        base.Start();
        this.m_DamagePerSecond *= InfectedEndlessStats.ScaleDps;
        // A zombie that spawns with a destination skips lying down and wandering and gets a
        // limited lifetime instead.
        if (this.m_follower.TargetQuery != null && this.m_follower.TargetQuery.HasDest)
        {
            base.StartCoroutine(this.KillCheck());
        }
        else if (UnityEngine.Random.Range(0f, 1f) <= InfectedZombie.kChanceLyingDown || SingletonResource<ProgressionManager>.Instance.IsTutorialLevel)
        {
            this.LieDown();
        }
        else
        {
            this.PlayAnim("walk");
            this.ContinueWalking();
        }
        if (AutoCreatedSingleton<PlayerStats>.Exists())
        {
            this.m_follower.m_speed = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.ENEMY_SPEED);
        }
    }

    private void SelectWanderDir()
    {
        // After a wall hit, the new direction is the wall normal with up to ±0.2 of jitter on x
        // and z, which turns the zombie away from the wall. Otherwise it is a random point in a 10
        // by 10 square, normalized.
        if (this.m_follower.LastWallNormal != Vector3.zero)
        {
            this.m_wanderDir = this.m_follower.LastWallNormal + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0f, UnityEngine.Random.Range(-0.2f, 0.2f));
        }
        else
        {
            this.m_wanderDir = new Vector3(UnityEngine.Random.Range(-5f, 5f), 0f, UnityEngine.Random.Range(-5f, 5f));
        }
        this.m_wanderDir.Normalize();
        this.m_follower.WanderFunc = new NavFollower.WanderFuncType(this.SimpleWanderFunc);
        // Reschedules itself every 3 to 20 seconds. Callers cancel any pending call first so that
        // timers do not pile up.
        base.Invoke("SelectWanderDir", UnityEngine.Random.Range(3f, 20f));
    }

    private Vector3 SimpleWanderFunc()
    {
        return this.m_wanderDir;
    }

    private void NoticeFX()
    {
        GameObject gameObject = UnityEngine.Object.Instantiate(this.m_noticeFXPrefab, base.transform.position + Vector3.one * 1.5f + base.transform.forward * 0.2f, this.m_noticeFXPrefab.transform.rotation) as GameObject;
        gameObject.transform.parent = base.transform;
        this.PlaySound("OnAlert", false);
    }

    public void PlaySound(string cat, bool loop)
    {
        RandomizeCategorySound component = base.GetComponent<RandomizeCategorySound>();
        if (component != null)
        {
            component.Play(cat, loop);
        }
    }

    public override void Update()
    {
        base.Update();
        // This runs every frame the follower reports a wall normal, even during an attack.
        if (this.m_follower.LastWallNormal != Vector3.zero)
        {
            base.CancelInvoke("SelectWanderDir");
            this.SelectWanderDir();
        }
        if (this.m_attackingHuman != null)
        {
            base.transform.position = base.transform.position;
            // The raw field gates damage, so a zero m_DamagePerSecond stops attack damage even
            // when the manager's value is positive.
            if (this.m_DamagePerSecond > 0f)
            {
                if (this.AttackUpdateFunc != null)
                {
                    this.AttackUpdateFunc();
                }
                else if (this.m_rageState != InfectedBase.eRageState.BOMB_RAGING)
                {
                    this.m_attackingHuman.TakeDamagePerSecond(this.DamagePerSecond, this);
                    this.m_bAttackingPerSec = true;
                }
            }
            // The target may have died from this frame's damage, so walking resumes right away.
            if (this.m_attackingHuman == null || this.m_attackingHuman.m_currHealth <= 0f)
            {
                this.ContinueWalking();
            }
        }
        else if (this.m_follower != null)
        {
            if (this.m_follower.m_bPause)
            {
                // A lying zombie waits for a destination. It unpauses its rise animation once,
                // shows the notice, and only paths and runs after that animation has finished.
                if (this.m_bIsLyingDown)
                {
                    if (this.m_follower.TargetQuery != null && this.m_follower.TargetQuery.HasDest)
                    {
                        if (this.m_bIdle)
                        {
                            this.m_unitSpriteAnim.UnpauseAnim();
                            this.NoticeFX();
                            this.m_bIdle = false;
                        }
                        if (!this.m_unitSpriteAnim.IsAnimating())
                        {
                            this.EnablePathing(true);
                            this.PlayAnim("run");
                        }
                    }
                }
                else
                {
                    this.ContinueWalking();
                }
            }
            else if (this.m_follower.TargetQuery != null && this.m_follower.TargetQuery.HasDest)
            {
                this.PlayAnim("run");
                // The alerted stat and notice effect fire only on the change from idle to chasing,
                // and only when a notice prefab is set.
                if (this.m_noticeFXPrefab != null && this.m_bIdle)
                {
                    SingletonResource<ProgressionManager>.Instance.AddStatThisArea(PlayerStats.TotalStat.ZOMBIES_ALERTED, 1);
                    this.NoticeFX();
                }
                this.m_bIdle = false;
                this.m_bIsLyingDown = false;
            }
            else
            {
                this.PlayAnim("walk");
                this.m_bIdle = true;
            }
            // While the level is raging, idle zombies whose query is a target list are sent toward
            // the first VIP.
            if (this.m_bIdle && MonoSingleton<LevelSetup>.Instance.IsRaging && this.m_follower.TargetQuery != null)
            {
                EmitCreeps.TargetListQuery targetListQuery = this.m_follower.TargetQuery as EmitCreeps.TargetListQuery;
                if (targetListQuery != null)
                {
                    targetListQuery.Target = MonoSingleton<LevelSetup>.Instance.GetVIP(0).gameObject;
                }
            }
            this.m_bAttackingPerSec = false;
            if (this.m_follower.m_bUseAttackSpots && this.m_follower.m_destAttackSpot != null && this.m_follower.m_destTarget != null)
            {
                NavTargetAttackSpot navTargetAttackSpot = this.m_follower.m_destTarget.ClosestFreeAttackSpot(base.gameObject.transform.position);
                // Squared distance below 0.1 means within about 0.32 units of the nearest free
                // spot. The attack then goes to the human at the previous destination.
                if (this.m_follower.m_prevDest != null && navTargetAttackSpot != null && (base.gameObject.transform.position - navTargetAttackSpot.transform.position).sqrMagnitude < 0.1f)
                {
                    this.StartAttack(this.m_follower.m_prevDest.GetComponent<HumanBase>(), this.m_follower.m_destAttackSpot);
                }
            }
        }
    }

    public IEnumerator KillCheck()
    {
        // With m_aliveMinTime 20, the wait falls between 16 and 24 seconds. After that the zombie
        // is checked every 3 seconds and killed, with no instigator, once it is not visible.
        yield return new WaitForSeconds(this.m_aliveMinTime + UnityEngine.Random.Range(-this.m_aliveMinTime / 5f, this.m_aliveMinTime / 5f));

        while (IsVisible)
        {
            yield return new WaitForSeconds(3.0f);
        }

        TakeDamage( 9999999.0f, null );
    }

    public virtual void StartAttack(HumanBase human, NavTargetAttackSpot attackSpot)
    {
        this.m_attackingHuman = human;
        if (attackSpot != null)
        {
            base.ClaimAttackSpot(attackSpot);
        }
        this.EnablePathing(false);
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        HumanBase component = other.GetComponent<HumanBase>();
        if (component != null && component.m_bPlacementCommitted && component.m_currHealth > 0f)
        {
            // Always null here, so attacks begun by contact claim no attack spot.
            NavTargetAttackSpot attackSpot = null;
            NavTarget component2 = other.GetComponent<NavTarget>();
            // Contact is ignored if there is no follower, or if the follower uses attack spots but
            // the target offers none.
            if (this.m_follower == null || (component2 != null && !component2.m_hasAttackSpots && this.m_follower.m_bUseAttackSpots))
            {
                return;
            }
            this.StartAttack(component, attackSpot);
        }
    }

    public virtual void OnTriggerExit(Collider other)
    {
        HumanBase component = other.GetComponent<HumanBase>();
        // Any human leaving the trigger ends the attack, even one that was not the target.
        if (component != null)
        {
            this.ContinueWalking();
        }
    }

    protected void ContinueWalking()
    {
        this.m_attackingHuman = null;
        this.EnablePathing(true);
        base.CancelInvoke("SelectWanderDir");
        this.SelectWanderDir();
    }

    /// <summary>
    /// The rise animation is paused here, and Update unpauses it when a destination appears.
    /// </summary>
    public void LieDown()
    {
        this.PlayAnim("rise");
        this.m_unitSpriteAnim.PauseAnim();
        this.m_bIsLyingDown = true;
        this.m_bIdle = true;
        this.EnablePathing(false);
    }

    public override void Die(UnitBase instigator)
    {
        this.PlaySound("OnDeath", false);
        this.PlayAnim("explode");
        // After m_deathPersistTime the materials fade to transparent over m_deathFadeOutTime. With
        // both at 1, SelfDestruct fires after 2 seconds and calls ReturnMeshesAndDestroy.
        AnimateMatColor animateMatColor = base.gameObject.AddComponent<AnimateMatColor>();
        animateMatColor.m_to = new Color(1f, 1f, 1f, 0f);
        animateMatColor.m_animTime = this.m_deathFadeOutTime;
        animateMatColor.m_delayTime = this.m_deathPersistTime;
        animateMatColor.m_bReturnToOriginal = true;
        animateMatColor.m_bApplyToChildren = true;
        SelfDestruct selfDestruct = base.gameObject.AddComponent<SelfDestruct>();
        if (selfDestruct != null)
        {
            selfDestruct.m_deathTime = this.m_deathFadeOutTime + this.m_deathPersistTime;
            selfDestruct.SetOnDestroyDelegate(new SelfDestruct.OnDestroyDelegate(this.ReturnMeshesAndDestroy));
        }
        // Turning off the component stops Update. Removing the follower, blocker, collider and
        // rigidbody stops the corpse from pathing, blocking or colliding.
        base.enabled = false;
        NavFollower component = this.m_follower;
        NavBlocker component2 = base.GetComponent<NavBlocker>();
        if (component != null)
        {
            UnityEngine.Object.Destroy(component);
        }
        if (component2 != null)
        {
            UnityEngine.Object.Destroy(component2);
        }
        if (base.collider != null)
        {
            UnityEngine.Object.Destroy(base.collider);
        }
        if (base.rigidbody != null)
        {
            UnityEngine.Object.Destroy(base.rigidbody);
        }
        if (this.m_iconSprite != null)
        {
            UnityEngine.Object.Destroy(this.m_iconHolder);
        }
        base.Die(instigator);
    }

    public delegate void AttackUpdateFuncType();
}
