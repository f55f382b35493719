/*
 * Builds one row per defined stat in the main menu's PlayerStatsUI and fills each row with the
 * player's current value. When an inventory item is selected, the row also shows the value the
 * stat would reach if that item were equipped. Start creates the rows once, subscribes
 * RefreshStatUI to InventoryControlUI.OnRefreshStats and draws them, and OnDestroy unsubscribes.
 * Each refresh reads the PlayerStats singleton's inventory, adds equipped bonuses to a base value,
 * then adds the selected item's bonus less the bonuses of equipped items in slots it may take.
 */
using System.Globalization;
using UnityEngine;

public class StatsUIView : MonoBehaviour
{
    /// <summary>
    /// Taken from the view model in Start; the stat rows live in its PlayerStatsUI list.
    /// </summary>
    private MainMenuUi m_menuUI;

    public MainMenuViewModel m_menuViewModel;

    // Use this for initialization
    void Start()
    {
        // Must be set before RefreshStatUI runs, because the refresh writes into this context's
        // rows.
        m_menuUI = m_menuViewModel.Context;
        PlayerStats playerStats = AutoCreatedSingleton<PlayerStats>.Instance;

        // Inventory changes call RefreshStatUI through this event with the current selection.
        InventoryControlUI.OnRefreshStats += RefreshStatUI;

        // Casts each index 0 to 15 to a Stat value; indices with no AffectedStat get no row.
        for (int i = 0; i < 16; i++)
        {
            AffectedStat.Stat si = (AffectedStat.Stat)i;
            AffectedStat stat = AffectedStat.GetAffectedStat(si);
            if (AffectedStat.GetAffectedStat(si) != null)
            {
                // The row keeps the Stat value so RefreshStatUI can find it again by comparing
                // StoredStat.
                m_menuUI.PlayerStatsUI.Add(new UIPlayerStat{ StatName = stat.Name + ":", StoredStat =  si });
            }
        }

        // First draw with nothing selected, so every row shows its base value and no change.
        RefreshStatUI(false, null);
    }

    void OnDestroy()
    {
        InventoryControlUI.OnRefreshStats -= RefreshStatUI;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Recomputes every row; isItemSelected and selectedItem come from the inventory screen's
    /// current selection.
    /// </summary>
    public void RefreshStatUI(bool isItemSelected, UIInvItem selectedItem)
    {
        PlayerStats playerStats = AutoCreatedSingleton<PlayerStats>.Instance;
        Inventory inventory = playerStats.m_inventory;
        InventoryItem storedItem = null;
        if (isItemSelected && selectedItem != null)
        {
            for (int i = 0; i < inventory.m_itemList.Count; i++)
            {
                // Compares by reference to find the inventory's own instance behind the UI item's
                // data.
                if ((object)inventory.m_itemList[i] == (object)selectedItem.ItemData)
                {
                    storedItem = inventory.m_itemList[i];
                }
            }
        }

        for (int i = 0; i < 16; i++)
        {
            // Most stats start from 100 before bonuses are added.
            float baseNumber = 100f;
            float potentionalNumber = 100f;
            float change = 0f;
            bool hasChange = false;

            AffectedStat.Stat si = (AffectedStat.Stat)i;
            AffectedStat stat = AffectedStat.GetAffectedStat(si);
            if (AffectedStat.GetAffectedStat(si) != null)
            {
                // These two stats start from 0 instead of 100.
                if (si == AffectedStat.Stat.TIME || si == AffectedStat.Stat.HEALTH_REGEN)
                {
                    baseNumber = 0f;
                    potentionalNumber = 0f;
                }

                // Get a list of equipped items that have this stat affected by them
                // Get their total bonus value for this stat
                System.Collections.Generic.List<InventoryItem> sameStatItems =
                    new System.Collections.Generic.List<InventoryItem>();

                // For each equipped item, a matching stat slot's bonus is added to baseNumber; if
                // several of its three slots match, the last one's value is used.
                for (int j = 0; j < inventory.m_equippedItems.Count; j++)
                {
                    float totalEquippedBonus = 0f;
                    if (inventory.m_equippedItems[j] != null)
                    {
                        // Get ALL stats for all equipped items
                        int numStatItems = 3;
                        for (int k = 0; k < numStatItems; k++)
                        {
                            // Check for matching item stat
                            if (inventory.m_equippedItems[j].GetItemStat(k) == si)
                            {
                                // Remembers every equipped item that touches this stat, for the
                                // swap calculation below.
                                sameStatItems.Add(inventory.m_equippedItems[j]);
                                totalEquippedBonus = inventory.m_equippedItems[j].GetStatBonusDisplayNum(k);
                            }
                        }
                        baseNumber += totalEquippedBonus;
                    }
                }

                // Only run calcuations if we're still selecting an item
                if (isItemSelected == true)
                {
                    // Even though we checked these variables before, it doesn't update before this loop executes next
                    if (storedItem == null)
                    {
                        Debug.LogWarning("Item is marked as selected in stats view, but no item data found. Something bad has happened");
                    }
                    // Get total bonus value
                    float totalSelectedStatBonus = 0f;
                    // The selected item's bonus for this stat comes from whichever of its three
                    // stat slots matches, the last match winning.
                    if (storedItem.GetItemStat(0) == si)
                    {
                        totalSelectedStatBonus = storedItem.GetStatBonusDisplayNum(0);
                        hasChange = true;
                    }
                    if (storedItem.GetItemStat(1) == si)
                    {
                        totalSelectedStatBonus = storedItem.GetStatBonusDisplayNum(1);
                        hasChange = true;
                    }
                    if (storedItem.GetItemStat(2) == si)
                    {
                        totalSelectedStatBonus = storedItem.GetStatBonusDisplayNum(2);
                        hasChange = true;
                    }
                    // Subtracts the bonus of each equipped item that sits in a slot the selected
                    // item may go into, since equipping would replace it.
                    for (int j = 0; j < sameStatItems.Count; j++)
                    {
                        InventoryItem compareItem = sameStatItems[j];
                        Inventory.Slot slot = compareItem.EquippedSlot;

                        // Only subtract if we we're planning on subbing it on
                        if (storedItem.IsAllowedInSlot(slot))
                        {
                            // Get total bonus value
                            float totalEquippedStatBonus = 0f;
                            if (compareItem.GetItemStat(0) == si)
                            {
                                totalEquippedStatBonus = compareItem.GetStatBonusDisplayNum(0);
                                hasChange = true;
                            }
                            if (compareItem.GetItemStat(1) == si)
                            {
                                totalEquippedStatBonus = compareItem.GetStatBonusDisplayNum(1);
                                hasChange = true;
                            }
                            if (compareItem.GetItemStat(2) == si)
                            {
                                totalEquippedStatBonus = compareItem.GetStatBonusDisplayNum(2);
                                hasChange = true;
                            }
                            // If we're considering equipping this item, remove old equip and add new
                            totalSelectedStatBonus -= totalEquippedStatBonus;
                        }
                    }
                    // Example: base 100, an equipped ring gives +5 so base is 105; a selected ring
                    // giving +8 for the same slot yields 8 − 5 = 3, so potential is 108 and change
                    // is 3.
                    potentionalNumber = baseNumber + totalSelectedStatBonus;
                    change = potentionalNumber - baseNumber;
                }
                else
                {
                    // With nothing selected, both values are equal and change stays 0.
                    potentionalNumber = baseNumber;
                }

                // Set number directly
                for (int j = 0; j < m_menuUI.PlayerStatsUI.Count; j++)
                {
                    UIPlayerStat uiStat = m_menuUI.PlayerStatsUI.GetItem(j);
                    if (uiStat.StoredStat == si)
                    {
                        uiStat.StatValue = baseNumber;
                        uiStat.PotentionalStatValue = potentionalNumber;
                        // "0.#" shows at most one decimal place and drops a trailing zero, with a
                        // culture-independent decimal point.
                        uiStat.DisplayStatValue = baseNumber.ToString("0.#", CultureInfo.InvariantCulture);
                        uiStat.DisplayPotentionalStatValue = potentionalNumber.ToString("0.#", CultureInfo.InvariantCulture);
                        uiStat.StatHasChange = hasChange;
                        
                        // A zero or positive change gets a "+" prefix, so no change reads "+0"; a
                        // negative change keeps its own minus sign.
                        if (baseNumber <= potentionalNumber)
                        {
                            uiStat.StatDifference = "+" + change.ToString("0.#", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            uiStat.StatDifference = change.ToString("0.#", CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
        }
    }
}
