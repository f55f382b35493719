/*
 * Store button that also watches other tier items and shows a purchased overlay once this item or
 * any watched item is fully owned. Start subscribes UpdateButton to each watched item's changed
 * delegate, and OnDestroy removes those handlers together with the main item's.
 */
using UnityEngine;

public class StoreButton_TierItem : StoreButton
{
    public GameObject m_purchasedOverlay;

    public JALVANEXStoreItem[] m_tierItemsToWatch;

    /// <summary>
    /// Once set to true it stays true, because nothing here sets it back to false.
    /// </summary>
    private bool m_setPurchased;

    public override void Start()
    {
        base.Start();
        // Any change to a watched tier item redraws this button as well.
        foreach (JALVANEXStoreItem item in m_tierItemsToWatch)
        {
            item.m_changedDelegate += UpdateButton;
        }
    }

    void OnDestroy()
    {
        m_storeItem.m_changedDelegate -= UpdateButton;
        foreach (JALVANEXStoreItem item in m_tierItemsToWatch)
        {
            item.m_changedDelegate -= UpdateButton;
        }
    }

    public override void UpdateButton()
    {
        base.UpdateButton();

        if (m_storeItem == null)
        {
            return;
        }

        foreach (JALVANEXStoreItem item in m_tierItemsToWatch)
        {
            // Owning any watched tier item marks this button as purchased too.
            if (item.IsFullyOwned())
            {
                m_setPurchased = true;
            }
        }

        if (m_storeItem.IsFullyOwned())
        {
            m_setPurchased = true;
        }
    

        if (m_purchasedOverlay != null)
        {
            // The overlay follows m_setPurchased, so it appears once anything in the tier is
            // owned.
            m_purchasedOverlay.SetActive(m_setPurchased);
        }
    }
}
