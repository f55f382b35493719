/*
 * On purchase success, hands out the special offer's item.
 */
using UnityEngine;

public class StoreItem_GiveItemOfTheDay : MonoBehaviour, IRRGStoreItemResponder
{
    public void JALVANEXBuySuccess()
    {
        MonoSingleton<SpecialOfferManager>.Instance.GiveOfferItem();
    }
}
