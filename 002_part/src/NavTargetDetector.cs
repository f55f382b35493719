/*
 * Lets an agent take a new NavTarget into its query only if it scores no worse than the current
 * one. Detectors register in a single Schedule that is created lazily and shared by all instances,
 * and each detector holds a token so it is added at most once.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavTargetDetector : MonoBehaviour {
    const int _s_initNumMarkers = 4;
    private static List<NavTarget.Marker> _s_markerList = new List<NavTarget.Marker>(_s_initNumMarkers);

    // if target type matches any of these, we can become the target
    public List<NavTarget.TargetType> m_targetTypes;
    public NavTargetQuery Query { get;  set; }

    ScheduleToken m_detectorToken;
    static Schedule s_schedule;
    static Schedule DetectorSchedule {
        get {
            if (s_schedule == null) {
                s_schedule = new Schedule();
            }
            return s_schedule;
        }
    }
    List<NavTarget> m_consideredOneShots = new List<NavTarget>();

    public void UpdateQuery() {
    }

    void AddToSchedule() {
        if (m_detectorToken == null) {
            m_detectorToken = DetectorSchedule.Add(this);
        }
    }

    void RemoveFromSchedule() {
        if (m_detectorToken != null) {
            // The token is cleared after removal, so a later AddToSchedule adds it again.
            DetectorSchedule.Remove(m_detectorToken);
            m_detectorToken = null;
        }
    }

    public void SetTarget(NavTarget target) {
        // With no Query set, the call does nothing.
        if (this.Query != null) {
            GameObject originalTarget = this.Query.Target;
            if (originalTarget != null) {
                NavTarget orinalNav = originalTarget.GetComponent<NavTarget>();
                if (target != null) {
                    Vector3 pos = this.transform.position;
                    // The score is squared distance times m_priorityDistanceWeight, and the lower
                    // score wins: a current target 10 units away with weight 1 scores 100, and a
                    // new one 8 away with weight 2 scores 128, so the current target stays.
                    float originalScore = (orinalNav.transform.position - pos).sqrMagnitude * orinalNav.m_priorityDistanceWeight;
                    float newScore = (target.transform.position - pos).sqrMagnitude * target.m_priorityDistanceWeight;
                    // A tie replaces the current target. A null target is not compared, and
                    // clears the current target below.
                    if (newScore > originalScore) { return; }
                }
            }
            this.Query.Target = (target != null) ? target.gameObject : null;
        }
    }

    class Schedule {
        const int _s_initCap = 200;
        const int s_scheduleConsume = 4;

        int m_frameCount = 0;
        /// <summary>
        /// Wraps a Scheduler created with room for 200 detectors; Add returns the token that Remove
        /// needs later.
        /// </summary>
        public Scheduler<NavTargetDetector> m_schedule = new Scheduler<NavTargetDetector>(_s_initCap);

        public Schedule() {
        }

        public ScheduleToken Add(NavTargetDetector detector) {
            return m_schedule.Add(detector);
        }
        public void Remove(ScheduleToken token) {
            m_schedule.Remove(token);
        }
    }
}
