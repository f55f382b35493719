using System;
using UnityEngine;

public class ExplosionHelper
{
    /// <summary>
    /// Damage falls off with the cube of squared distance over squared radius: at half the radius
    /// the ratio is 0.25, so 1 - 0.25^3 gives about 98% damage, and it reaches zero at the edge.
    /// </summary>
    public static void CreateExplosion(Vector3 pos, float damage, float radius, UnitBase instigator, GameObject fxPrefab)
    {
        if (fxPrefab != null)
        {
            UnityEngine.Object.Instantiate(fxPrefab, pos, Quaternion.identity);
        }
        // The literal is a physics layer bitmask; only colliders on those layers are hit.
        Collider[] array = Physics.OverlapSphere(pos, radius, 33792);
        float num = radius * radius;
        int num2 = 0;
        Collider[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            Collider collider = array2[i];
            UnitBase component = collider.GetComponent<UnitBase>();
            if (component != null)
            {
                Vector3 vector = component.transform.position - pos;
                float sqrMagnitude = vector.sqrMagnitude;
                float a = Mathf.Min(1f, sqrMagnitude / num);
                component.TakeDamage(damage * (1f - Mathf.Pow(a, 3f)), instigator);
                // Counts only units left at zero health or below after the hit.
                if (component == null || component.m_currHealth <= 0f)
                {
                    num2++;
                }
            }
        }
        Debug.Log("explosion killed: " + num2);
    }
}
