/*
 * A trigger volume that deals m_damage to a living infected unit each time one enters, credited to
 * the player.
 */
using UnityEngine;

public class WeaponKillbox : WeaponBase
{

    public void OnTriggerEnter(Collider other)
    {
        InfectedBase component = other.GetComponent<InfectedBase>();
        if (component != null && component.m_currHealth > 0f)
        {
            component.TakeDamage(this.m_damage, MonoSingleton<LevelSetup>.Instance.GetPlayer());
        }
    }
}
