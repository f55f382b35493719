/*
 * Drives one store button: draws an item's name, descriptions, cost, sprite and currency icon, and
 * redraws when the item raises its changed delegate. A click is debounced, shows a processing
 * panel unless disabled, and calls Buy on the item. A failed non-IAP buy offers a
 * not-enough-currency popup and retries once that popup closes if the item is then affordable. A
 * successful non-IAP buy calls the configured completion message at once, while an IAP buy waits
 * for the store kit's success or failure event, subscribed per click and removed by
 * PurchaseActionDone.
 */
using UnityEngine;

public class StoreButton : MonoBehaviour
{
    public JALVANEXStoreItem m_storeItem;
    public UILabel m_title;
    public UILabel m_desc;
    public UILabel m_secondDesc;
    public UILabel m_cost;
    public UISprite m_currencyType;
    public UISprite m_itemSprite;

    public GameObject m_onCompleteReceiver;
    public string m_onCompleteMethod;

    public bool m_bNoProcessingPanel;

    public float debounceTime = 0.15f;
    /// <summary>
    /// Starting at float.MinValue lets the first press through whatever the current time is.
    /// </summary>
    private float m_lastPressTime = float.MinValue;

    /// <summary>
    /// Static, so every store button shares one failure title and button label.
    /// </summary>
    public static LocalizedString m_purchaseFailed = new LocalizedString("Purchase Incomplete.");
    public static LocalizedString m_purchaseFailedOK = new LocalizedString("OK.");
    
    public virtual void Start()
    {
        UpdateButton();
        // Subscribed only after the first draw. OnDestroy takes this
        // handler off again.
        m_storeItem.m_changedDelegate += UpdateButton;
    }

    private void OnDestroy()
    {
        if (m_storeItem != null)
        {
            m_storeItem.m_changedDelegate -= UpdateButton;
        }
    }

    public virtual void UpdateButton()
    {
        if (m_storeItem != null)
        {
            JALVANEXStoreItem.UpgradeInfo info = m_storeItem.GetItemInfo();

            if (m_title != null)
            {
                m_title.text = m_storeItem.m_displayName;
            }

            if (m_desc != null && info != null)
            {
                m_desc.text = info.desc;
            }

            if (m_secondDesc != null && info != null)
            {
                m_secondDesc.text = info.secondDesc;
            }

            if (m_cost != null)
            {
                m_cost.text = m_storeItem.GetCostString();
            }

            // An empty sprite name leaves the sprite's current image in place.
            if (m_itemSprite != null && m_storeItem.m_spriteName != string.Empty)
            {
                m_itemSprite.spriteName = m_storeItem.m_spriteName;
            }

            if (m_currencyType != null)
            {
                // The currency icon is chosen by the item's currency type and resized to its
                // source pixels.
                m_currencyType.spriteName = Singleton<JALVANEXCurrency>.Instance.GetCurrencyName(m_storeItem.GetCurrencyType());
                m_currencyType.MakePixelPerfect();
            }
        }
    }

    protected virtual void OnClick()
    {
        //debounce time
        if (Time.realtimeSinceStartup - m_lastPressTime < this.debounceTime)
        {
            return;
        }
        m_lastPressTime = Time.realtimeSinceStartup;
        
        // Items already fully owned do nothing on click.
        if (m_storeItem != null && !m_storeItem.IsFullyOwned())
        {
            if (!m_bNoProcessingPanel) MonoSingleton<PopupManager>.Instance.ShowProcessingPanel();

            JALVANEXStoreItemIAP asIap = m_storeItem as JALVANEXStoreItemIAP;

            if (asIap != null)
            {
                // Subscribed before Buy so that an outcome raised during Buy is still received;
                // both handlers come off again in PurchaseActionDone.
                JALVANEXStoreKitManager.purchaseFailedEvent += PurchaseActionFail;
                JALVANEXStoreKitManager.purchaseSucceededEvent += PurchaseActionSuccess;
            }

            if (!m_storeItem.Buy())
            {
                // IAP has other way of calling us off upon success or failure, so don't fire unless not IAP
                int currencyType = m_storeItem.GetCurrencyType();
                int cost = m_storeItem.GetCost();
                int needed = cost - Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(currencyType);

                // The processing panel is closed before any popup is shown.
                MonoSingleton<PopupManager>.Instance.DismissProcessingPanel();

                if (asIap == null)
                {
                    // Cash is soft currency(0)
                    MonoSingleton<PopupManager>.Instance.ShowNotEnoughCoinsPopupPanel(currencyType == 0);
                    // The popup runs this callback once when closed; OnClick is tried again only
                    // if the player can now afford the item.
                    MonoSingleton<PopupManager>.Instance.m_onCloseGetMoreCurrencyEventOnce = () =>
                    {
                        if (m_storeItem.CanAfford())
                        {
                            OnClick();
                        }
                    };
                }
            }
            else
            {
                SingletonResource<UISounds>.Instance.PlayPurchaseMade();

                // IAP completion instead comes through PurchaseActionSuccess.
                if (asIap == null)
                {
                    CallOnComplete();
                }
            }
        }
    }

    protected void PurchaseActionFail(string obj)
    {
        AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(m_purchaseFailed, string.Empty, m_purchaseFailedOK);
        // A failure also unsubscribes both store kit handlers.
        PurchaseActionDone(obj);
    }

    protected void PurchaseActionDone(string obj)
    {
        JALVANEXStoreKitManager.purchaseFailedEvent -= PurchaseActionFail;
        JALVANEXStoreKitManager.purchaseSucceededEvent -= PurchaseActionSuccess;
    }

    protected void PurchaseActionSuccess(string obj, JALVANEXStoreKit.ReceiptBase arg, bool bSuspcious)
    {
        PurchaseActionDone(obj);
        CallOnComplete();
    }

    protected void CallOnComplete()
    {
        // The message is sent only when a receiver is set, active in the hierarchy and a method
        // name is given.
        if (m_onCompleteReceiver != null && m_onCompleteReceiver.activeInHierarchy && m_onCompleteMethod != null && m_onCompleteMethod != string.Empty)
            m_onCompleteReceiver.SendMessage(m_onCompleteMethod);
    }
}
