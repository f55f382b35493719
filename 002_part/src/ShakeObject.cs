/*
 * Offsets the object from the rest position captured in Awake by a cosine on each axis whose
 * amplitude fades over the duration. When the duration ends it puts the object back at rest and
 * either disables or removes itself. StartShake draws a new amplitude, frequency and duration
 * around the Awake values and re-enables the component.
 */
using UnityEngine;

/// <summary>
/// Shakes the object with a degrading sine.
/// </summary>
public class ShakeObject : MonoBehaviour {
    public float m_duration = 2.0f;

    public Space m_space = Space.World;
    public Vector3 m_amplitude = Vector3.one;
    public Vector3 m_frequency = Vector3.one;

    public Vector3 m_randAmplitude = Vector3.zero;
    public Vector3 m_randFrequency = Vector3.zero;
    public float m_randDuration = 0f;

    public bool m_destroyOnComplete = false;

    protected Vector3 m_initialPosition;
    protected Vector3 m_initialAmplitude;
    protected Vector3 m_initialFrequency;
    protected float m_initialDuration;
    protected Vector3 m_startingAmplitude;

    protected Transform m_myTrans;
    protected float m_timer = 0f;

    void Awake() {
        m_myTrans = transform;

        switch(m_space) {
            case Space.Self:
                m_initialPosition = m_myTrans.localPosition;
                break;
            case Space.World:
                m_initialPosition = m_myTrans.position;
                break;
        }

        m_initialAmplitude = m_amplitude;
        m_initialFrequency = m_frequency;
        m_initialDuration = m_duration;
    }

    public void StartShake() {
        // Each random term is the x of a point inside the unit circle, between -1 and 1, so each
        // axis varies by at most its m_rand value in either direction.
        m_amplitude = m_initialAmplitude + new Vector3(UnityEngine.Random.insideUnitCircle.x * m_randAmplitude.x, UnityEngine.Random.insideUnitCircle.x * m_randAmplitude.y, UnityEngine.Random.insideUnitCircle.x * m_randAmplitude.z);
        m_startingAmplitude = m_initialAmplitude;
        m_frequency = m_initialFrequency + new Vector3(UnityEngine.Random.insideUnitCircle.x * m_randFrequency.x, UnityEngine.Random.insideUnitCircle.x * m_randFrequency.y, UnityEngine.Random.insideUnitCircle.x * m_randFrequency.z);
        m_duration = m_initialDuration + m_randDuration * UnityEngine.Random.insideUnitCircle.x;

        m_timer = 0f;
        enabled = true;
    }

    void Update() {
        m_timer += Time.deltaTime;

        Vector3 newPosition;
        if(m_timer > m_duration) {
            // Past the duration the offset is zero, so the write below puts the object back at
            // rest; Destroy(this) removes only this component.
            newPosition = Vector3.zero;
            if(m_destroyOnComplete) {
                Destroy(this);
            }
            else {
                enabled = false;
            }
        }
        else {
            // The cosine starts at full amplitude: with frequency 1, the x offset is m_amplitude.x
            // at t = 0 and 0 at t = 0.25 s.
            newPosition = new Vector3(
                m_amplitude.x * Mathf.Cos(m_timer * 2f * Mathf.PI * m_frequency.x),
                m_amplitude.y * Mathf.Cos(m_timer * 2f * Mathf.PI * m_frequency.y),
                m_amplitude.z * Mathf.Cos(m_timer * 2f * Mathf.PI * m_frequency.z)
            );
						// The fade envelope is taken from m_initialAmplitude: cos(t / duration ×
						// π/2) falls from 1 to 0, so with a duration of 2 it is about 0.71 at t =
						// 1.
						m_amplitude = m_initialAmplitude * Mathf.Cos(m_timer / m_duration * Mathf.PI / 2);
        }

        switch(m_space) {
            case Space.Self:
                m_myTrans.localPosition = m_initialPosition + newPosition;
                break;
            case Space.World:
                m_myTrans.position = m_initialPosition + newPosition;
                break;
        }
    }
}
