/// <summary>
/// Store button that, after the base redraw, formats the second description with day_unlocked,
/// default 10, when an item is set and the A/B test manager exists.
/// </summary>
public class StoreButton_Endless : StoreButton
{
    public static int day_unlocked = 10;
    public override void UpdateButton()
    {
        base.UpdateButton();
        if (m_storeItem == null || !AutoCreatedSingleton<RRGABTestManager>.Exists()) { return; }
        JALVANEXStoreItem.UpgradeInfo info = m_storeItem.GetItemInfo();
        if (m_secondDesc != null && info != null)
        {
            m_secondDesc.text = JALVANEXMiscTools.StringFormat(info.secondDesc, day_unlocked);
        }

     }
}
