/*
 * A burn attached to one unit. AttachToUnit registers it with the unit and parents it at the
 * unit's origin. From then on, Update deals m_damagePerSecond each frame through the unit's
 * per-second fire damage until m_burnTime runs out or the unit is gone.
 */
using System;
using UnityEngine;

public class Flaming : WeaponBase
{
    public float m_burnTime;
    public float m_damagePerSecond;
    public UnitBase m_unit;

    public override void OnDestroy()
    {
        base.OnDestroy();
        this.m_unit = null;
    }

    public void AttachToUnit(UnitBase unit)
    {
        this.m_unit = unit;
        unit.SetOnFire(this);
        base.transform.parent = unit.transform;
        base.transform.localPosition = Vector3.zero;
        base.transform.localRotation = Quaternion.identity;
    }

    private void Update()
    {
        this.m_burnTime -= Time.deltaTime;
        // After expiry, an emitter is switched off and the object is destroyed only in a frame
        // with no particles left, so the flames fade out. Without an emitter it is destroyed at
        // once.
        if (this.m_burnTime <= 0f || this.m_unit == null)
        {
            if (base.particleEmitter != null)
            {
                base.particleEmitter.emit = false;
                if (base.particleEmitter.particleCount == 0)
                {
                    UnityEngine.Object.Destroy(base.gameObject);
                }
            }
            else
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
        else
        {
            this.m_unit.TakeFireDamagePerSecond(this.m_damagePerSecond, this.m_instigator);
        }
    }
}
