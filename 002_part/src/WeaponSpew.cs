/*
 * A projectile that, on OnArcFinished, deals m_damage to Target with credit to m_instigator and
 * destroys itself.
 */
using System;
using UnityEngine;

public class WeaponSpew : WeaponBase
{
    public GameObject m_prefabImpactFx;
    public HumanBase Target { get; set; }

    public override void OnDestroy()
    {
        base.OnDestroy();
        this.m_prefabImpactFx = null;
        this.Target = null;
    }

    public void OnArcFinished()
    {
        // Unity performs Destroy at the end of the frame, so the rest of this method still runs.
        UnityEngine.Object.Destroy(base.gameObject);
        if (this.Target == null)
        {
            return;
        }
        this.Target.TakeDamage(this.m_damage, this.m_instigator);
        if (this.m_prefabImpactFx != null)
        {
        }
    }
}
