/*
 * Fires a projectile at the current target instead of dealing direct damage. Each callback spawns
 * the effect and a copy of m_weapon at the muzzle, gives the copy the owner and damage, and sets
 * its arc endpoint to the target position. Clip, cooldown and animation handling come from the
 * inherited Attack.
 */
using UnityEngine;

// Grenade launcher component.
public class HumanLauncher : HumanFirearm
{
    public GameObject m_weapon;
    public float m_minThrowDist;

    public override void OnAttackCallback(GameObject fxPrefab)
    {
        if(this.m_currTarget == null)
        {
            return;
        }
        var rotation = base.transform.rotation;

        Vector3 pos;

        if(this.m_muzzleBone != null)
        {
            pos = this.m_muzzleBone.position;
        }
        else
        {
            pos = base.transform.position;
            // Without a muzzle bone, the projectile launches one unit above the origin.
            pos.y += 1f;
        }

        // VFX
        if(fxPrefab != null)
        {
            GameObject.Instantiate(fxPrefab, pos, rotation);
        }

        var prefab = GameObject.Instantiate(this.m_weapon, pos, rotation) as GameObject;
        var weaponHit = prefab.GetComponent<WeaponBase>();

        weaponHit.m_instigator = this.Owner;
        weaponHit.m_damage = this.m_damageDealt;

        var delta = this.m_currTarget.transform.position - pos;
        var length = delta.magnitude;
        if(length < m_minThrowDist || length > this.m_attackRadius)
        {
            // Keeps the landing distance between m_minThrowDist and the attack radius along the
            // same line. Example: a target 2 away with a minimum of 5 scales delta by 5/2.
            delta *= Mathf.Clamp(length, m_minThrowDist, this.m_attackRadius) / length;
        }

        var arc2d = prefab.GetComponent<MoveArcToTarget>();
        arc2d.toTarget = pos + delta;
    }
}
