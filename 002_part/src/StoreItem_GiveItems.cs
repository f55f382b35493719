/// <summary>
/// Gives m_num items when a purchase succeeds, except while the store kit is restoring. Each item
/// comes from a roll chosen by m_rollType, except that during the two shop tutorial states the
/// first item of a Normal roll is a fixed item described by a tutorial string. Every received item
/// goes through ItemReceived, which counts it, and when the count reaches m_num FinishedGiveItems
/// starts the item-gained popup, closes the processing panel, updates the menus and advances the
/// tutorial.
/// </summary>
public class StoreItem_GiveItems : UnityEngine.MonoBehaviour, IRRGStoreItemResponder
{
    public enum RarityType
    {
        /// <summary>
        /// Rolled with RollForItem using m_rarity and m_bMatchPlayerLevel.
        /// </summary>
        Normal,
        /// <summary>
        /// Rolled locally with m_rarity as an int.
        /// </summary>
        LocalRolled,
        /// <summary>
        /// Rolled locally with the Rarity that m_rarity maps to.
        /// </summary>
        Exact
    }

    public int m_num;
    public RarityType m_rollType;
    public int m_rarity;
    public bool m_bMatchPlayerLevel;

    /// <summary>
    /// Counts items received in the current purchase, compared against m_num.
    /// </summary>
    int m_numRecieved;

    protected virtual string ItemSprite
    {
        // Uses the sprite name of the store item on the same GameObject for the gained-item popup.
        get { return GetComponent<JALVANEXStoreItem>().m_spriteName; }
    }

    public void JALVANEXBuySuccess()
    {
        if (AutoCreatedSingleton<JALVANEXStoreKit>.Instance.IsRestoring) { return; }
        // Reset so each purchase counts its own items from zero.
        m_numRecieved = 0;

        for (int i = 0; i < m_num; i++)
        {
            if (i == 0)
            {
                // If this is our first item and we just purchased it from the tutorial prompt in the main menu
                if (m_rollType == RarityType.Normal && TutorialManager.CurrentState == TutorialManager.eState.TutorialShop_GiveItem)
                {
                    // The tutorial string is split on '|' into three parts passed to
                    // GenerateSpecific, the second part hashed; with fewer than three parts no
                    // item is given for this index.
                    string[] data = TutorialManager.SCItem.Split('|');
                    if (data.Length >= 3)
                    {
                        ItemReceived(InventoryItem.GenerateSpecific(data[0], JALVANEXCrypt.StableHash(data[1]), data[2]));
                    }
                    // Skips the random roll for this first item, whether or not a tutorial item
                    // was given.
                    continue;
                }
                else if (m_rollType == RarityType.Normal && TutorialManager.CurrentState == TutorialManager.eState.TutorialShop_HC)
                {
                    string[] data = TutorialManager.HCItem.Split('|');
                    if (data.Length >= 3)
                    {
                        ItemReceived(InventoryItem.GenerateSpecific(data[0], JALVANEXCrypt.StableHash(data[1]), data[2]));
                    }
                    continue;
                }
            }
                
            switch (m_rollType)
            {
                case RarityType.LocalRolled:
                    InventoryItem.LocalRollForItem(ItemReceived, m_rarity);
                    break;
                case RarityType.Normal:
                    InventoryItem.RollForItem(ItemReceived, m_rarity, m_bMatchPlayerLevel);
                    break;
                case RarityType.Exact:
                    InventoryItem.LocalRollForItem(ItemReceived, Rarity.GetRarity(m_rarity));
                    break;
            }
        }
    }

    void ItemReceived(InventoryItem item)
    {
        // Every received item is queued for the gained-items popup, whatever AddToInventory
        // returns.
        MonoSingleton<PopupManager>.Instance.m_newItemsGained.Add(item);

        if (!AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AddToInventory(item, true))
        {
            // Both outcomes of AddToInventory count as received, so the finish step does not
            // depend on whether the item was added.
            ItemFinishedAdded();
        }
        else
        {
            ItemFinishedAdded();
        }
    }

    void ItemFinishedAdded()
    {
        m_numRecieved++;
        // Marks the player data as changed after each item.
        AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();

        // The finish runs once the number of received items reaches m_num, however the roll
        // callbacks arrive.
        if (m_numRecieved >= m_num)
        {
            FinishedGiveItems();
        }
    }

    void FinishedGiveItems()
    {
        MonoSingleton<PopupManager>.Instance.ItemGainedSequenceStart(ItemSprite);
        MonoSingleton<PopupManager>.Instance.DismissProcessingPanel();

        MonoSingleton<MainMenuControl>.Instance.CheckIfNewItems();
        // Outside the two shop tutorial states, the menu goes back and opens the inventory.
        if (TutorialManager.CurrentState != TutorialManager.eState.TutorialShop_HC && TutorialManager.CurrentState != TutorialManager.eState.TutorialShop_GiveItem)
        {
            MonoSingleton<MainMenuControl>.Instance.BackHideBackButton();
            MonoSingleton<MainMenuControl>.Instance.InventoryButtonPressed();
        }

        if (MonoSingleton<InGameHUDControl>.Exists())
        {
            MonoSingleton<InGameHUDControl>.Instance.RefreshPlayerInfoUI();
        }
            


        // In a tutorial state, a Normal roll counts as pressing the matching tutorial button so
        // the tutorial can move on.
        if (m_rollType == RarityType.Normal && TutorialManager.CurrentState == TutorialManager.eState.TutorialShop_GiveItem)
        {
            TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.MAIN_FREEITEM);
        }
        else if (m_rollType == RarityType.Normal && TutorialManager.CurrentState == TutorialManager.eState.TutorialShop_HC)
        {
            TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.SHOP_HCITEM);
        }
    }
}
