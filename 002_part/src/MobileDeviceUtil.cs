/*
 * Polls Screen.orientation every frame and compares it with the last recorded orientation. On a
 * change, while the analytics singleton exists, it logs an event, records the new value and raises
 * m_SwitchOrientationEvent with whether it is now portrait. OrientedWidth and OrientedHeight use
 * the recorded orientation to report the screen size along the portrait or landscape axis.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MobileDeviceUtil : AutoCreatedSingleton<MobileDeviceUtil>
{
    public Action<bool> m_SwitchOrientationEvent;

    /// <summary>
    /// Starts as Portrait, so a device that starts in landscape reports one change on the first
    /// frame once the analytics singleton exists.
    /// </summary>
    private ScreenOrientation m_lastOrientation = ScreenOrientation.Portrait;

    public bool IsPortrait
    {
        get
        {
            return m_lastOrientation == ScreenOrientation.Portrait ||
                   m_lastOrientation == ScreenOrientation.PortraitUpsideDown;
        }
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        ApplySnapChanged(Screen.width, Screen.height);
    }

    private void ApplySnapChanged(int w, int h)
    {
        ScreenOrientation current = Screen.orientation;
        // The recorded orientation only advances inside this branch, so while the analytics
        // singleton is missing no event fires and the change is picked up once it appears.
        if (current != m_lastOrientation && AutoCreatedSingleton<JALVANEXAnalytics>.Exists())
        {
            Dictionary<string, string> parms = new Dictionary<string, string>();

            parms["from"] = m_lastOrientation.ToString();
            parms["to"] = current.ToString();

            JALVANEXAnalytics.LogEventWithParameters("OrientationChanged", parms, false, false);
            m_lastOrientation = current;


            bool bPortrait = current == ScreenOrientation.Portrait || current == ScreenOrientation.PortraitUpsideDown;
            Debug.Log("Orientation change: " + current.ToString(), "Platform");

            if (m_SwitchOrientationEvent != null)
            {
                m_SwitchOrientationEvent(bPortrait);
            }
        }
    }

    public int OrientedWidth
    {
        get
        {
            // Example: a 1080x1920 screen recorded as portrait returns 1080 here; if the recorded
            // state says landscape, the sides swap and 1920 is returned.
            if ((Screen.width < Screen.height) == IsPortrait)
            {
                return Screen.width;
            }
            else
            {
                return Screen.height;
            }
        }
    }

    public int OrientedHeight
    {
        get
        {
            if ((Screen.width < Screen.height) == IsPortrait)
            {
                return Screen.height;
            }
            else
            {
                return Screen.width;
            }
        }
    }
}
