/*
 * A thrown explosive. Start turns on its flight effect. When OnArcFinished arrives, it explodes
 * through ExplosionHelper at its current position with its damage, radius and instigator, then
 * destroys itself.
 */
using System;
using UnityEngine;

public class WeaponExplosive : WeaponBase
{
    public GameObject m_flyingFX;
    public GameObject m_explosionFX;
    public float m_radius;

    public override void OnDestroy()
    {
        base.OnDestroy();
        this.m_flyingFX = null;
    }

    private void Start()
    {
        if (this.m_flyingFX != null)
        {
            this.m_flyingFX.SetActiveRecursively(true);
        }
    }

    private void Update()
    {
    }

    private void OnArcFinished()
    {
        ExplosionHelper.CreateExplosion(base.transform.position, this.m_damage, this.m_radius, this.m_instigator, this.m_explosionFX);
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
