/*
 * Switches the emitter's emit flag at set times after start: off when the timer passes
 * m_timeToDisable and on when it passes m_timeToEnable. Once the timer passes the later of the
 * two, the component disables itself.
 */
using UnityEngine;

public class FXTimedEmitEnable : MonoBehaviour
{
    public ParticleEmitter m_emitter;
    public float m_timeToEnable;
    public float m_timeToDisable;
    private float m_timer;

    void Start()
    {
        if (m_emitter == null)
            m_emitter = GetComponent<ParticleEmitter>();
    }

    void Update()
    {
        if (m_timer >= Mathf.Max(m_timeToEnable, m_timeToDisable))
        {
            enabled = false;
        }
        else
        {
            float timerStart = m_timer;
            m_timer += Time.deltaTime;

            // Comparing the time before and after this frame makes each switch fire once. If both
            // thresholds are crossed in the same frame, only the disable applies.
            if (m_timer >= m_timeToDisable && timerStart < m_timeToDisable)
                m_emitter.emit = false;
            else if (m_timer >= m_timeToEnable && timerStart < m_timeToEnable)
                m_emitter.emit = true;
        }
    }
}
