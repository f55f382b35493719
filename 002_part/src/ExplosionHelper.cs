/*
 * Applies area damage around a point. It spawns the effect prefab if one is given, then damages
 * every unit found on the infected or giant layers within the radius. Damage falls off with the
 * unit's distance from the centre. Finally it logs how many of those units were left at or below
 * zero health.
 */
using System;
using UnityEngine;

public class ExplosionHelper
{
    public static void CreateExplosion(Vector3 pos, float damage, float radius, UnitBase instigator, GameObject fxPrefab)
    {
        if (fxPrefab != null)
        {
            UnityEngine.Object.Instantiate(fxPrefab, pos, Quaternion.identity);
        }
        // Only colliders on the infected and giant layers are hit.
        Collider[] hits = Physics.OverlapSphere(pos, radius, InfectedBase.INFECTED_LAYER | InfectedBase.GIANT_LAYER);
        float sqrRadius = radius * radius;
        int killed = 0;
        for (int i = 0; i < hits.Length; i++)
        {
            Collider collider = hits[i];
            UnitBase unit = collider.GetComponent<UnitBase>();
            if (unit != null)
            {
                Vector3 toUnit = unit.transform.position - pos;
                float sqrMagnitude = toUnit.sqrMagnitude;
                // a is the squared distance over the squared radius, capped at 1, and damage is
                // scaled by 1 - a cubed. With radius 4 and distance 2, a = 4/16 = 0.25, so 100
                // damage becomes about 98.4. A unit whose centre is at or beyond the radius gets
                // zero, even if its collider overlapped the sphere.
                float a = Mathf.Min(1f, sqrMagnitude / sqrRadius);
                unit.TakeDamage(damage * (1f - Mathf.Pow(a, 3f)), instigator);
                if (unit == null || unit.m_currHealth <= 0f)
                {
                    killed++;
                }
            }
        }
        Debug.Log("explosion killed: " + killed);
    }
}
