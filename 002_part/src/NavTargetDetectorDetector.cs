/*
 * Each frame offers this object's NavTarget to every NavTargetDetector within m_overrideRadius, or
 * within the zombie manager's notice radius when that is not positive; each detector's SetTarget
 * decides whether it switches.
 */
using UnityEngine;

public class NavTargetDetectorDetector : MonoBehaviour {
    public float m_overrideRadius;
    void Update() {
        float rad = (this.m_overrideRadius > 0f) ? this.m_overrideRadius : MonoSingleton<LANBEVOZombieManager>.Instance.m_zombieNoticeRad;
        foreach (Collider col in Physics.OverlapSphere(this.transform.position, rad, InfectedBase.INFECTED_LAYER)) {
            if (col != null) {
                NavTargetDetector detector;
                if ((detector = col.gameObject.GetComponent<NavTargetDetector>()) != null) {
                    detector.SetTarget(this.GetComponent<NavTarget>());
                }
            }

        }
    }
}
