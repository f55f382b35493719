/*
 * Moves the object from its start position to toTarget at m_speed along the straight line, with
 * its height following a sine arc. On arrival it invokes OnArcFinished on m_notifyScript and
 * disables itself.
 */
using UnityEngine;

public class MoveArcToTarget : MonoBehaviour
{
    public Vector3 toTarget;
    public float m_speed;
    public float m_arcHeight;
    public MonoBehaviour m_notifyScript;
    private Vector3 startingPos;
    private float m_accumTime;
    private float m_totalDist;

    private void Start()
    {
        this.startingPos = base.transform.position;
        this.m_totalDist = (this.toTarget - this.startingPos).magnitude;
    }

    private void Update()
    {
        this.m_accumTime += Time.deltaTime;
        float progress = Mathf.Min(this.m_accumTime * this.m_speed / this.m_totalDist, 1f);
        Vector3 pos = Vector3.Lerp(this.startingPos, this.toTarget, progress);
        // Height ignores the start and end heights: it is 0 at both ends and m_arcHeight at
        // progress 0.5. For example, with distance 10 and speed 5, progress reaches 0.5 after one
        // second.
        pos.y = this.m_arcHeight * Mathf.Sin(progress * Mathf.PI);
        base.transform.position = pos;
        if (progress >= 1f)
        {
            if (this.m_notifyScript != null)
            {
                this.m_notifyScript.Invoke("OnArcFinished", 0f);
            }
            base.enabled = false;
        }
    }
}
