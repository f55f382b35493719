/*
 * Base for weapons, holding the damage and the crediting unit; that unit is cleared on destroy.
 */
using UnityEngine;

public class WeaponBase : MonoBehaviour
{
    public float m_damage = 1f;
    [HideInInspector]
    public UnitBase m_instigator;

    public virtual void OnDestroy()
    {
        this.m_instigator = null;
    }
}
