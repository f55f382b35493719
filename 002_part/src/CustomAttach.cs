/*
 * Keeps this object at the offset from m_object that it had in Awake, per axis: each followed axis
 * tracks m_object, and each unfollowed axis keeps its current value.
 */
using UnityEngine;

public class CustomAttach : MonoBehaviour
{
    public Transform    m_object;
    private Vector3     m_startOffset;

    public bool         m_bFollowX = true;
    public bool         m_bFollowY = true;
    public bool         m_bFollowZ = true;

    // Use this for initialization
    void Awake()
    {
        m_startOffset = this.transform.position - m_object.transform.position;
    }

    /// <summary>
    /// Running in LateUpdate applies the offset after m_object has moved in this frame's Update
    /// calls.
    /// </summary>
    void LateUpdate()
    {

        Vector3 targetPos = m_object.transform.position + m_startOffset;

        Vector3 devPos = this.transform.position;
        if (!m_bFollowX)
            targetPos.x = devPos.x;

        if (!m_bFollowY)
            targetPos.y = devPos.y;

        if (!m_bFollowZ)
            targetPos.z = devPos.z;

        this.transform.position = targetPos;
    }
}
