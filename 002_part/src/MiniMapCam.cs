/*
 * Minimap camera that copies SkyCam's rotation at Start and swaps its viewport's width and height
 * in portrait.
 */
using UnityEngine;

public class MiniMapCam : MonoBehaviour
{
    Rect m_startingRect;

    // Use this for initialization
    void Start()
    {
        transform.rotation = MonoSingleton<SkyCam>.Instance.transform.rotation;
        m_startingRect = camera.rect;

        GameObject miniMapMesh = GameObject.FindGameObjectWithTag("MiniMapMesh");
        if ( miniMapMesh != null )
        {
        }
    }

    public void UpdateOrientation( bool bPortrait )
    {
        if ( bPortrait )
        {
            // For example, a rect 0.3 wide and 0.2 tall becomes 0.2 wide and 0.3 tall; x and y
            // stay the same, and landscape restores the rect saved at Start.
            Rect newRect = new Rect( m_startingRect ); 
            newRect.width = newRect.height;
            newRect.height = m_startingRect.width;

            camera.rect = newRect;
        }
        else
        {
            camera.rect = m_startingRect;

        }
    }
}
