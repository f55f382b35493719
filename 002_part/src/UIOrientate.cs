using UnityEngine;

/// <summary>
/// Scales the NGUI manual height on each rotation so the UI keeps its design width.
/// </summary>
public class UIOrientate : MonoBehaviour
{
    public Camera	m_UICamera;
    public UIRoot	m_mainRoot;

    protected int manualHeight;

    void Start()
    {
        // The starting manual height is cached, so each rescale starts from the original and never
        // compounds.
        manualHeight = m_mainRoot.manualHeight;
        AutoCreatedSingleton<MobileDeviceUtil>.Instance.m_SwitchOrientationEvent += OnChangeOrientation;
		OnChangeOrientation( AutoCreatedSingleton<MobileDeviceUtil>.Instance.IsPortrait );
    }

    void OnDestroy()
    {
        AutoCreatedSingleton<MobileDeviceUtil>.Instance.m_SwitchOrientationEvent -= OnChangeOrientation;
    }

    protected virtual void OnChangeOrientation(bool bPortrait)
    {
        int height = AutoCreatedSingleton<MobileDeviceUtil>.Instance.OrientedHeight;
        int width = AutoCreatedSingleton<MobileDeviceUtil>.Instance.OrientedWidth;

        // aspect ratio
        float ratio = width / (float)height;

        if (bPortrait)
        {
            // our design resolution is 800x533 for landscape
            // so if ratio would increase by 1/ratio (our default width to designed width ratio)
            // the width is the same as our designed height;  for portrait mode.

            float scale = Mathf.Max(1, (2f / 3f) / ratio);
            m_mainRoot.manualHeight = Mathf.RoundToInt(manualHeight * scale);
        }
        else
        {
            // In landscape, above a 3:2 ratio the height grows. For example, 16:9 gives 1.78/1.5 ≈
            // 1.19.
            float scale = Mathf.Max(1, (ratio) / (1.5f));
            m_mainRoot.manualHeight = Mathf.RoundToInt(manualHeight * scale);
        }
    }
}
