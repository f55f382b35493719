/*
 * On purchase success, refills stamina and closes the processing panel.
 */
using UnityEngine;

public class StoreItem_RefreshStamina : MonoBehaviour, IRRGStoreItemResponder
{
    public void JALVANEXBuySuccess()
    {
        AutoCreatedSingleton<StaminaManager>.Instance.RefreshStamina();
        MonoSingleton<PopupManager>.Instance.DismissProcessingPanel();
    }
}
