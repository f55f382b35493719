/*
 * Scales particle emission and hides the particle renderer according to the current quality level.
 * Start caches the emitter's original min and max emission, then SetByQuality multiplies them by
 * the percentage for that level. Each frame, Update reapplies the scaling if the quality changed,
 * then culls by the camera's vertical distance. Both arrays are indexed by (int)quality, so they
 * need one entry per level.
 */
using UnityEngine;

public class FXPerformanceModify : MonoBehaviour
{
    public float[] m_cullDistance = new float[] { 30.0f, 50.0f, 75.0f, 100.0f, 200.0f, 1000.0f };
    public float[] m_emitPercentage = new float[] { 0.25f, 0.25f, 0.5f, 0.75f, 1.0f, 1.0f };
    private ParticleEmitter m_emitter;
    private ParticleRenderer m_rend;
    private QualityLevel m_currLevel;
    private float m_origEmitMin;
    private float m_origEmitMax;

    void Start()
    {
        m_emitter = GetComponent<ParticleEmitter>();
        // Keeping the unscaled values means every quality change scales from the originals, so
        // repeated changes do not compound.
        m_origEmitMin = m_emitter.minEmission;
        m_origEmitMax = m_emitter.maxEmission;

        m_rend = GetComponent<ParticleRenderer>();
        SetByQuality();
    }

    void SetByQuality()
    {
        QualityLevel quality = QualitySettings.currentLevel;

        m_emitter.maxEmission = m_origEmitMax * m_emitPercentage[(int)quality];
        m_emitter.minEmission = m_origEmitMin * m_emitPercentage[(int)quality];

        m_currLevel = quality;
    }

    void Update()
    {
        QualityLevel quality = QualitySettings.currentLevel;
        if (Camera.main == null) { return; } // main camera is found last in scene, skip

        if (m_currLevel != quality)
            SetByQuality();

        // Only height difference counts. For example, at level index 2 the renderer is hidden once
        // the main camera is more than 75 units above or below.
        if (Mathf.Abs(Camera.main.transform.position.y - transform.position.y) > m_cullDistance[(int)quality])
            m_rend.enabled = false;
        else
            m_rend.enabled = true;
    }
}
