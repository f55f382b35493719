/*
 * On purchase success, closes the processing panel, adds m_numSlots to the player's inventory,
 * closes the add-slots popup and refreshes the main menu's slot count.
 */
using UnityEngine;

public class StoreItem_AddInventorySlots : MonoBehaviour, IRRGStoreItemResponder
{
    public int m_numSlots;

    public void JALVANEXBuySuccess()
    {
        MonoSingleton<PopupManager>.Instance.DismissProcessingPanel();
        AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AddSlots(m_numSlots);
        MonoSingleton<PopupManager>.Instance.DismissAddMoreSlotsPopupPanel();
        MonoSingleton<MainMenuControl>.Instance.RefreshItemSlotCount();
    }
}
