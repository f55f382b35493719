/*
 * Creates a burning area that sets units alight. StartFire lights infected-layer units already
 * inside m_radius, then adds a trigger sphere of that radius so later arrivals are tracked in
 * m_inRange. Every frame, each tracked unit is lit again. Lighting spawns an effect object with a
 * Flaming component attached to the unit, unless the unit's current Flaming burns at least as
 * hard; then only its burn time is topped up. StopFire removes the collider and either destroys
 * the object at once or sets a flag so Update destroys it once the particle count it checks
 * reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FireComponent : MonoBehaviour
{
    public GameObject m_burningFX;
    public float m_radius;
    public GameObject m_litUnitDefaultFX;
    public float m_damagePerSecond = 1f;
    public float m_litUnitBurnTime = 5f;
    [HideInInspector]
    public UnitBase m_instigator;
    /// <summary>
    /// Units currently inside the trigger. Entries are added without a duplicate check, and
    /// List.Remove drops only the first match.
    /// </summary>
    private List<UnitBase> m_inRange = new List<UnitBase>();
    private GameObject m_burningFXInstance;
    private ParticleEmitter m_burningFXEmitter;
    private bool m_bWaitingFXDone;

    private void OnDestroy()
    {
        this.m_burningFX = null;
        this.m_litUnitDefaultFX = null;
        this.m_instigator = null;
        this.m_burningFXInstance = null;
        this.m_burningFXEmitter = null;
        this.m_inRange = null;
    }

    private void Start()
    {
    }

    private void Update()
    {
        // While waiting here, the units already in m_inRange keep being lit each frame.
        if (this.m_bWaitingFXDone && this.m_burningFX.particleEmitter.particleCount <= 0)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            foreach (UnitBase current in this.m_inRange)
            {
                this.SetDudeOnFire(current);
            }
        }
    }

    private void SetDudeOnFire(UnitBase unit)
    {
        if (unit == null)
        {
            return;
        }
        if (unit.IsOnFire != null)
        {
            Flaming isOnFire = unit.IsOnFire;
            // An existing burn that is as strong or stronger is kept. Its time is only raised,
            // never lowered: with m_litUnitBurnTime 5 and 2.3 seconds left, it becomes 5.
            if (isOnFire.m_damagePerSecond >= this.m_damagePerSecond)
            {
                isOnFire.m_burnTime = Mathf.Max(this.m_litUnitBurnTime, isOnFire.m_burnTime);
                return;
            }
        }
        GameObject original;
        if (unit.m_OnFireFX != null)
        {
            original = unit.m_OnFireFX;
        }
        else
        {
            original = this.m_litUnitDefaultFX;
        }
        // The spawn position does not matter, because AttachToUnit reparents the object and zeroes
        // its local position.
        GameObject gameObject = UnityEngine.Object.Instantiate(original, Vector3.zero, Quaternion.identity) as GameObject;
        Flaming flaming = gameObject.AddComponent<Flaming>();
        flaming.m_burnTime = this.m_litUnitBurnTime;
        flaming.m_damagePerSecond = this.m_damagePerSecond;
        // Credit for the burn comes from a WeaponBase on this same object, if there is one, not
        // from m_instigator.
        WeaponBase component = base.GetComponent<WeaponBase>();
        if (component != null)
        {
            flaming.m_instigator = component.m_instigator;
        }
        flaming.AttachToUnit(unit);
    }

    /// <summary>
    /// The trigger accepts any collider carrying a UnitBase, not only those on the infected layer
    /// used by StartFire.
    /// </summary>
    private void OnTriggerEnter(Collider coll)
    {
        UnitBase component = coll.gameObject.GetComponent<UnitBase>();
        if (component != null)
        {
            this.m_inRange.Add(component);
            this.SetDudeOnFire(component);
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        UnitBase component = coll.gameObject.GetComponent<UnitBase>();
        if (component != null)
        {
            this.m_inRange.Remove(component);
        }
    }

    public void StartFire()
    {
        // Unity sends trigger events only when at least one side has a rigidbody, so a kinematic
        // one is added without letting physics move the object.
        Rigidbody rigidbody = base.gameObject.AddComponent<Rigidbody>();
        rigidbody.isKinematic = true;
        Collider[] hits = Physics.OverlapSphere(base.transform.position, this.m_radius, InfectedBase.INFECTED_LAYER);
        for (int i = 0; i < hits.Length; i++)
        {
            Collider collider = hits[i];
            UnitBase component = collider.GetComponent<UnitBase>();
            if (component != null)
            {
                this.SetDudeOnFire(component);
            }
        }
        SphereCollider sphereCollider = base.gameObject.AddComponent<SphereCollider>();
        sphereCollider.radius = this.m_radius;
        sphereCollider.isTrigger = true;
        if (this.m_burningFX != null)
        {
            this.m_burningFXInstance = (UnityEngine.Object.Instantiate(this.m_burningFX, base.transform.position, Quaternion.identity) as GameObject);
            this.m_burningFXEmitter = this.m_burningFXInstance.GetComponent<ParticleEmitter>();
        }
    }

    /// <summary>
    /// Needs StartFire to have run first, so that the trigger collider and the effect emitter
    /// exist.
    /// </summary>
    public void StopFire()
    {
        UnityEngine.Object.Destroy(base.collider);
        if (this.m_burningFXEmitter != null)
        {
            this.m_burningFXEmitter.particleEmitter.emit = false;
            this.m_bWaitingFXDone = true;
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
}
