using UnityEngine;
using System;

// Melee attack. Just anim triggers and rotations, yo. And it doesn't even have a priority. Its special, ok.
public class HumanMeleeComponent : HumanBaseComponent
{
    // MELEE ONLY ATTRIBUTES
    public float m_meleeDamage = 0f;
    /// <summary>
    /// Length of one swing cycle; m_meleeTimer restarts at this value when a swing begins.
    /// </summary>
    public float m_meleeCooldown = 0f;
    /// <summary>
    /// Seconds after the swing starts at which damage lands; it should stay within the cooldown or
    /// the threshold never gets crossed.
    /// </summary>
    public float m_meleeHitTime = 0f;
    /// <summary>
    /// Minimum dot product between facing and direction to a target for it to be hit; -1 hits all
    /// around, 1 only straight ahead.
    /// </summary>
    public float m_meleeEffectDot = 0f;
    public float m_meleeTurnSpeed;
    public float m_meleeRange = 0f;
    public float m_deflectPitbullTime;

    [Serializable]
    public class UpgradeInfo
    {
        public UpgradeInfo(float d)
        {
            this.damage = d;
        }

        public float damage;
    }

    public UpgradeInfo[] m_upgradedDamage;

    //internal timers
    private float m_meleeTimer;
    private InfectedBase m_meleeTarget;
    private HumanMeleeAttackArea m_attackArea;

    // are we currently performing a melee attack?
    public bool IsMeleeing;
    public bool NeedsMeleeUpdate
    {
        // Relies on Start having created m_attackArea; reading this earlier throws.
        get { return IsMeleeing || this.m_attackArea.m_duders.Count > 0; }
    }

    public override void GameConfigure(DataDictionary row, InfectedObjectCatalogue.UnitInfo info)
    {
        base.GameConfigure(row, info);

        float attackUpgradeMult = info.GetUpgradedMult(InfectedObjectCatalogue.UnitInfo.eUpgradeAttributes.Damage);
        this.m_meleeDamage = row.GetFloat("Melee Dmg")*attackUpgradeMult;
        this.m_meleeCooldown = row.GetFloat("Melee cooldown");

        // Always rebuilt with two entries, one per upgrade level.
        this.m_upgradedDamage = new UpgradeInfo[2];
        this.m_upgradedDamage[0] = new UpgradeInfo(row.GetFloat("Melee Dmg Up 1"));
        this.m_upgradedDamage[1] = new UpgradeInfo(row.GetFloat("Melee Dmg Up 2"));
    }

    public override void Start()
    {
        base.Start();

        // spawn attack area as child
        var go = new GameObject("HumanMeleeAttackArea");
        this.m_attackArea = go.AddComponent(typeof(HumanMeleeAttackArea)) as HumanMeleeAttackArea;
        this.m_attackArea.Attach( this );
    }

    public override void OnUpgradeComplete()
    {
        var level = this.Owner.UpgradeLevel;
        // Levels past the table keep the current damage.
        if(level < this.m_upgradedDamage.Length)
        {
            this.m_meleeDamage = this.m_upgradedDamage[level].damage;
        }
    }

    public override void UpdateHumanComponent()
    {
        if(this.m_attackArea == null)
        {
            return;
        }

        // Remove Target if we have one and they left our radius
        if(this.m_meleeTarget != null && !this.m_attackArea.IsStillInRange(this.m_meleeTarget))
        {
            this.m_meleeTarget = null;
        }

        // If we don't have a target, or our target is destructed, find a new target.
        if(this.m_meleeTarget == null || m_meleeTarget.m_follower == null)
        {
            this.m_meleeTarget = this.m_attackArea.GetTarget();
        }

        // Idle and exit.
        if(this.m_meleeTarget == null)
        {
            this.IsMeleeing = false;
            Owner.CrossFadeQueuedAnim("idle", 0.1f);
            return;
        }

        this.IsMeleeing = true;

        // Rotate
        // Only really used for pitbulls, because they move around a lot.
        if(this.m_meleeTarget != null)
        {
            var toTarget = this.m_meleeTarget.transform.position - this.transform.position;
            var front = Vector3.RotateTowards(this.transform.forward, toTarget, (Owner.m_TurnSpeed * Time.deltaTime), 0f);
            this.transform.forward = front;
            // Right is recomputed from up and the new forward to keep the basis orthogonal.
            this.transform.right = Vector3.Cross(this.transform.up, front);
        }

        // Are we cool?
        if(this.m_meleeTimer <= 0f)
        {
            this.m_meleeTimer = this.m_meleeCooldown;

            Owner.PlayAnim("melee");
            return;
        }

        // The timer counts down from the cooldown; damage fires in the frame it crosses cooldown
        // minus hit time. Example: cooldown 1, hit time 0.3 fires as it passes 0.7.
        var prevTimer = this.m_meleeTimer - Time.deltaTime;

        // Deal damage. Melee requires an active target when the critical time is crossed.
        float threshold = this.m_meleeCooldown - this.m_meleeHitTime;
        if(this.m_meleeTarget != null && this.m_meleeTimer > threshold && prevTimer <= threshold)
        {
            // attack
            var myPos = this.transform.position;

            var list = this.m_attackArea.m_duders;
            // Every in-range infected inside the facing cone is hit, not just the chosen target.
            foreach(var dude in list)
            {
                if(dude == null) continue;
                var dir = (dude.transform.position-myPos).normalized;

                if(Vector3.Dot(dir, this.transform.forward) < this.m_meleeEffectDot)
                {
                    continue;
                }

                dude.TakeDamage(this.m_meleeDamage, this.Owner);
            }
        }

        this.m_meleeTimer = prevTimer;
    }
}
