/*
 * A thrown firebomb that carries its flight effect while flying. OnArcFinished starts the
 * FireComponent on the same object, which must be present, and sets its damage from m_damage. It
 * then counts down m_burnTime before stopping the fire.
 */
using UnityEngine;

public class WeaponMolotov : WeaponBase
{
    public GameObject m_flyingFX;
    public float m_burnTime = 5f;
    private FireComponent m_fire;
    private WeaponMolotov.State m_state;

    public override void OnDestroy()
    {
        base.OnDestroy();
        this.m_flyingFX = null;
        this.m_fire = null;
    }

    private void Start()
    {
        if (this.m_flyingFX != null)
        {
            this.m_flyingFX.active = true;
        }
        this.m_fire = base.GetComponent<FireComponent>();
    }

    private void Update()
    {
        if (this.m_state == WeaponMolotov.State.BURNING)
        {
            this.m_burnTime -= Time.deltaTime;
            if (this.m_burnTime <= 0f)
            {
                this.m_fire.StopFire();
            }
        }
    }

    private void OnArcFinished()
    {
        this.m_fire.StartFire();
        // This is set after StartFire, so units lit inside StartFire itself use the
        // FireComponent's earlier value.
        this.m_fire.m_damagePerSecond = this.m_damage;
        if (this.m_flyingFX != null)
        {
            this.m_flyingFX.active = false;
        }
        this.m_state = WeaponMolotov.State.BURNING;
    }

    private enum State
    {
        FLYING,
        BURNING
    }
}
