/*
 * A trigger sphere at a spot near a NavTarget that counts as free only while it is on the nav,
 * overlaps no collider other than the parent's and has no claimer. Each change between free and
 * taken moves the parent's m_freeAttackSpotCount by one. AttachToTarget has to run first, because
 * it creates the overlap list and the physics components.
 */
using System.Collections.Generic;
using UnityEngine;

public class NavTargetAttackSpot : MonoBehaviour {
    public const int LAYER_IDX = 17;

    private NavTarget m_parent;
    public GameObject m_claimer;
    private List<Collider> m_overlaps;
    public bool m_onNav = true;
    public bool SpotEnabled { get; set; }
    public Vector3 Offset { get; set; }

    public void AttachToTarget(NavTarget parent) {
        this.m_overlaps = new List<Collider>();
        this.gameObject.layer = LAYER_IDX;
        this.m_parent = parent;

        // A kinematic rigidbody with a trigger collider lets the spot receive trigger events
        // without physics moving it.
        Rigidbody rb = this.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
        rb.isKinematic = true;
        SphereCollider col = this.gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
        col.radius = this.m_parent.m_attackSpotRadius;
        col.isTrigger = true;

        // Starting from false makes the first check add one to the parent's count if the spot is
        // free.
        this.SpotEnabled = false;
        this.SpotEnableCheck();
    }

    public void OnTriggerEnter(Collider other) {
        if(this.m_parent == null || other.gameObject == this.m_parent.gameObject) { return; }
        this.m_overlaps.RemoveNulls();
        this.m_overlaps.Add(other);
        this.SpotEnableCheck();
    }

    public void OnTriggerExit(Collider other) {
        if(this.m_parent == null || other.gameObject == this.m_parent.gameObject) { return; }
        this.m_overlaps.Remove(other);
        this.SpotEnableCheck();
    }

    public void SpotEnableCheck() {
        this.m_overlaps.RemoveNulls(true);
        bool enable = this.m_onNav && this.m_overlaps.Count == 0 && this.m_claimer == null;
        if(enable == this.SpotEnabled) { return; }
        if(enable) {
            this.m_parent.m_freeAttackSpotCount++;
        }
        else {
            this.m_parent.m_freeAttackSpotCount--;
        }
        this.SpotEnabled = enable;

    }

    public void Claim(GameObject claimer) {
        if(this.m_claimer) {
            Debug.Log("double claimed target attack spot");
        }
        this.m_claimer = claimer;

        SpotEnableCheck();
    }
    /// <summary>
    /// The claimer argument is not compared; any call clears whatever claimer is set.
    /// </summary>
    public void Release(GameObject claimer) {
        this.m_claimer = null;

        SpotEnableCheck();
    }
}
