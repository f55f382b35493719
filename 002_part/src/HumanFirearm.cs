/*
 * Drives a ranged human attacker. GameConfigure reads damage, cone angle, clip size, reload time
 * and cooldown from a data row, and Start caches the "fire_i" animation state and the muzzle bone.
 * Attack gates each shot on the reload timer and the shot cooldown, then either restarts the fire
 * animation or calls OnAttackCallback at once with the no-animation effect. OnAttackCallback plays
 * an optional voice line, spawns the effect only near the first VIP, and damages either every
 * infected unit in a forward cone or the single current target. It also counts shots toward a clip
 * reload, while UpdateHumanComponent runs the cooldown down each frame.
 */
using System;
using UnityEngine;

// Firearm.
public class HumanFirearm : HumanBaseAttacker
{
    /// <summary>
    /// Seconds between shots. Attack resets m_remainingCooldown to this after each shot, and the
    /// cone damage scale divides by it.
    /// </summary>
    public float m_shotCooldown = 1f;
    public float m_damageDealt = 1f;
    /// <summary>
    /// Largest angle in degrees between the pivot's forward and a target for cone damage. Zero or
    /// less switches OnAttackCallback to single-target damage.
    /// </summary>
    public float m_damageConeAngle;
    /// <summary>
    /// Shots per clip. Zero or less turns the reload cycle off.
    /// </summary>
    public int m_clipSize;
    public float m_clipReloadTime = 1f;
    /// <summary>
    /// Shots fired in the current clip. It wraps to zero on reaching m_clipSize, which starts the
    /// reload.
    /// </summary>
    private int m_shotNumber;
    /// <summary>
    /// Remaining reload time. It is counted down only inside Attack, so reloading progresses only
    /// on frames when Attack runs.
    /// </summary>
    private float m_reloadTimer;

    /// <summary>
    /// Name of a child transform that Start searches for. Empty skips the search, and effects then
    /// spawn at the unit's own position.
    /// </summary>
    public string m_muzzleBoneName = string.Empty;

    /// <summary>
    /// Absolute stats for one upgrade level. OnUpgradeComplete copies them over the current damage,
    /// health and attack radius rather than scaling them.
    /// </summary>
    [Serializable]
    public class UpgradeInfo
    {
        public UpgradeInfo(float dmg, float h, float r)
        {
            this.damage = dmg;
            this.health = h;
            this.range = r;
        }

        public float damage;
        public float health;
        public float range;
    }

    /// <summary>
    /// Indexed by Owner.UpgradeLevel. GameConfigure fills entries 0 and 1 from the data row.
    /// </summary>
    public UpgradeInfo[] m_upgradedDamageHealthRange;
    protected Transform m_muzzleBone;

    public GameObject m_noAnimShotSFX;

    public AudioClip[] m_shotVO;
    /// <summary>
    /// Probability from 0 to 1 that a shot plays one of m_shotVO.
    /// </summary>
    public float m_chanceOfShotVO;

    /// <summary>
    /// Time left before the next shot. UpdateHumanComponent decreases it, so it runs down even on
    /// frames with no attack.
    /// </summary>
    private float m_remainingCooldown;
    private AnimationState m_fireAnim;

    public override void OnDestroy()
    {
        base.OnDestroy();
        this.m_upgradedDamageHealthRange = null;
        this.m_muzzleBone = null;
        this.m_noAnimShotSFX = null;
        this.m_shotVO = null;
        this.m_fireAnim = null;
        this.m_pivotTransform = null;
    }

    public override void GameConfigure(DataDictionary row, InfectedObjectCatalogue.UnitInfo info)
    {
        base.GameConfigure(row, info);

        // Multiplier for the unit's current damage upgrade. It applies only to the base damage,
        // not to the per-level upgrade values loaded below.
        float attackUpgradeMult = info.GetUpgradedMult(InfectedObjectCatalogue.UnitInfo.eUpgradeAttributes.Damage);

        this.m_damageDealt = row.GetFloat("Damage Dealt")*attackUpgradeMult;
        this.m_damageConeAngle = row.GetFloat("Damage Cone Angle");

        // Makes room for two upgrade levels. A longer serialized array is kept, and only its first
        // two entries are overwritten.
        if(this.m_upgradedDamageHealthRange.Length < 2)
        {
            this.m_upgradedDamageHealthRange = new UpgradeInfo[2];
        }

        this.m_upgradedDamageHealthRange[0] = new UpgradeInfo(row.GetFloat("Attack Dmg Up 1"),
                                                              row.GetFloat("Health Up 1"),
                                                              row.GetFloat("Attack Radius Up 1"));

        this.m_upgradedDamageHealthRange[1] = new UpgradeInfo(row.GetFloat("Attack Dmg Up 2"),
                                                              row.GetFloat("Health Up 2"),
                                                              row.GetFloat("Attack Radius Up 2"));

        this.m_clipReloadTime = row.GetFloat("Reload Time");
        this.m_clipSize = row.GetInt("Clip Size");
        this.m_shotCooldown = row.GetFloat("Shot Cooldown");
    }

    public override void Start()
    {
        base.Start();
        var anim = Owner.AnimComponent;
        if(anim)
        {
            this.m_fireAnim = anim["fire_i"];
            if(this.m_fireAnim != null)
            {
                this.m_fireAnim.wrapMode = WrapMode.Once;
            }
        }

        // GetComponentsInChildren also returns this object's own transform. The first transform
        // whose name matches wins.
        if(this.m_muzzleBoneName.Length > 0)
        {
            var bones = this.GetComponentsInChildren<Transform>();
            foreach(var bone in bones)
            {
                if(bone.name == this.m_muzzleBoneName)
                {
                    this.m_muzzleBone = bone;
                    break;
                }
            }
        }
    }

    public override void OnUpgradeComplete()
    {
        // Must run before Health is replaced below. OverrideHealth gets current health plus the
        // new maximum minus the old one, so damage already taken is kept. Example: 30 of 50 with a
        // new maximum of 80 gives 30 + 80 - 50 = 60.
        this.m_damageDealt = this.m_upgradedDamageHealthRange[Owner.UpgradeLevel].damage;
        Owner.OverrideHealth(this.Owner.m_currHealth + this.m_upgradedDamageHealthRange[Owner.UpgradeLevel].health - this.Owner.Health);
        this.Owner.Health = this.m_upgradedDamageHealthRange[Owner.UpgradeLevel].health;
        this.m_attackRadius = this.m_upgradedDamageHealthRange[Owner.UpgradeLevel].range;

        base.OnUpgradeComplete();
    }

    public override void UpdateHumanComponent()
    {
        base.UpdateHumanComponent();

        // The cooldown may dip below zero. Attack only tests it against zero and then overwrites
        // it.
        if(this.m_remainingCooldown > 0f)
        {
            this.m_remainingCooldown -= Time.deltaTime;
        }
    }

    protected override void Attack(InfectedBase target)
    {
        base.Attack(target);
        // While reloading, Attack only counts the timer down. A shot can still happen in the same
        // call in which the timer reaches zero.
        if(this.m_reloadTimer > 0f)
        {
            this.m_reloadTimer -= Time.deltaTime;

            if(this.m_reloadTimer > 0f)
            {
                return;
            }
        }

        if(this.m_remainingCooldown <= 0f)
        {
            // Has animation, owner visible. Callback will trigger when emitters get hit.
            if(this.m_fireAnim != null && this.Owner.IsVisible)
            {
                // Restarts the fire animation from its first frame, even if the previous play is
                // still running.
                this.m_fireAnim.time = 0f;
            }
            // no animation, just do vfx now
            else
            {
                // With no animation event to wait for, damage and effects are applied in this
                // call.
                this.OnAttackCallback(this.m_noAnimShotSFX);
            }

            // Queues idle to blend in over 0.15 seconds once the fire animation ends.
            Owner.PlayAnim("fire_i");
            Owner.CrossFadeQueuedAnim("idle", 0.15f);

            // The cooldown starts at shot time, not when the animation callback lands.
            this.m_remainingCooldown = this.m_shotCooldown;
        }
    }

    public override void OnAttackCallback(GameObject fxPrefab)
    {
        if(this.m_chanceOfShotVO > 0f && this.m_shotVO != null && UnityEngine.Random.Range(0f, 1) < this.m_chanceOfShotVO)
        {
            SFXCountCap.PlayRandomOneShot(SFXCountCap.eCapGroups.VO, this.gameObject, this.m_shotVO);
        }

        if(fxPrefab!=null)
        {
            // Effects spawn only when the first VIP is within 50 units, and comparing squared
            // lengths against 50*50 avoids a square root. Damage below is applied either way.
            if (( MonoSingleton<LevelSetup>.Instance.GetVIP(0).transform.position - base.transform.position ).sqrMagnitude < 50*50)
            {
                // With a muzzle bone, the effect takes the unit's rotation combined with the
                // prefab's own. Otherwise it sits at the unit's origin with no rotation.
                if (this.m_muzzleBone != null)
                {
                    // VFX
                    SFXCountCap.TrySpawnSFX(fxPrefab, this.m_muzzleBone.position, base.transform.rotation*fxPrefab.transform.rotation);
                }
                else
                {
                    SFXCountCap.TrySpawnSFX(fxPrefab, base.transform.position, Quaternion.identity);
                }
            }
        }

        // Cone attack vs single target.
        if(m_damageConeAngle > 0f)
        {
            // The cone is measured from the pivot's position and forward, which may differ from
            // this transform's.
            var origin = this.m_pivotTransform.position;
            var target = this.m_pivotTransform.forward;

            // The cosine of the half-angle. Example: a 30 degree cone gives about 0.866, so
            // targets more than 30 degrees off forward are skipped.
            var cosConeAngle = Mathf.Cos(Mathf.Deg2Rad*m_damageConeAngle);
            if(this.m_attackArea != null && this.m_attackArea.GetInfectedList() != null)
            {
                foreach(var infection in this.m_attackArea.GetInfectedList())
                {
                    if(infection == null)
                    {
                        continue;
                    }

                    var dest = infection.transform.position;
                    var dir = dest - origin;
                    var dist = 0f;

                    // Units outside the attack range are dropped before the angle test.
                    if(!this.CheckIsInRange(infection, dir, out dist))
                    {
                        continue;
                    }

                    // For unit vectors the dot product is the cosine of the angle between them, so
                    // it compares directly with cosConeAngle.
                    var dot = Vector3.Dot(dir.normalized, target);
                    if(dot < cosConeAngle)
                    {
                        continue;
                    }

                    // Damage is scaled by deltaTime over the shot cooldown, but never below 1.
                    // Example: a cooldown of 0.01 at deltaTime 0.02 gives 2, doubling damage,
                    // while a cooldown of 1 stays at 1.
                    infection.TakeDamage(this.m_damageDealt * Mathf.Max(1f,(Time.deltaTime / this.m_shotCooldown)) , Owner);
                }
            }
        }
        else if(this.m_currTarget != null)
        {
            // Single-target damage goes only to m_currTarget and is not scaled.
            this.m_currTarget.TakeDamage(this.m_damageDealt, Owner);
        }

        // After m_clipSize callbacks the counter resets and the reload timer starts, which Attack
        // checks before the next shot. Example: with a clip of 3, the third callback starts the
        // reload.
        if(this.m_clipSize > 0)
        {
            this.m_shotNumber++;
            if(this.m_shotNumber >= this.m_clipSize)
            {
                this.m_shotNumber = 0;
                this.m_reloadTimer = this.m_clipReloadTime;
            }
        }
    }
}
