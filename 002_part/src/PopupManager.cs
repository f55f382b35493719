using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and dismisses the modal popups of the menus and the HUD, and calls the one-shot listeners
/// waiting on a popup when it closes: m_OnReceiveMoreStaminaEvent once the get-more-stamina popup
/// has refilled the stamina, m_onCloseGetMoreCurrencyEventOnce once the get-currency popup (reached
/// from not-enough-coins) closes. It also holds the items gained by a purchase and shows them one
/// by one. The popups live on its object, which survives level loads.
/// </summary>
public class PopupManager : MonoSingleton<PopupManager>
{
	public GameObject m_getMoreStaminaPopupPanel;
	public GameObject m_notEnoughCoinsPopupPanel;
	public UISprite m_notEnoughCurrencySprite;
	public GameObject m_getCurrencyPopupPanel;
	public GameObject m_processingPanel;
	public GameObject m_invSlotsFullPopupPanel;
	public GameObject m_addMoreSlotsPopupPanel;
	public GameObject m_reallySellItemPopupPanel;
	public GameObject m_endlessModePopupPanel;
	public GameObject m_getMoreItemsPopupPanel;
	public GameObject m_replayLevelsInfoPopup;
	public GameObject m_noobOfferPanel;
	public GameObject m_specialOfferPanel;
	public GameObject m_storeItemOfferPanel;
	public GameObject m_powerupUnlockedPanel;
	public GameObject m_powerupInfoPanel;
	public GameObject m_itemGainedPanel;

	public LocalizedString m_notEnoughStaminaTitle = new LocalizedString("You need {0} stamina!");
	public LocalizedString m_refillStaminaTitle = new LocalizedString("Refill stamina?");

	public Action m_OnReceiveMoreStaminaEvent;
	public Action m_onCloseGetMoreCurrencyEventOnce;

	/// <summary>
	/// Items waiting for the item-gained popup, shown in the order they were added.
	/// </summary>
	public List<InventoryItem> m_newItemsGained = new List<InventoryItem>();

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
		// A real-money purchase answers later: either answer closes the processing panel.
		JALVANEXStoreKitManager.purchaseFailedEvent += DismissProcessingPanel;
		JALVANEXStoreKitManager.purchaseSucceededEvent += DismissProcessingPanel;
	}

	void OnDestroy()
	{
		JALVANEXStoreKitManager.purchaseFailedEvent -= DismissProcessingPanel;
		JALVANEXStoreKitManager.purchaseSucceededEvent -= DismissProcessingPanel;
	}

	#region Stamina
	/// <summary>
	/// Offers a stamina refill; bNotEnough tells the player that cost stamina is needed. False, with
	/// nothing shown, when the stamina is full already (a refill would not help).
	/// </summary>
	public bool ShowGetMoreStaminaPopupPanel(bool bNotEnough, int cost)
	{
		int total = StaminaManager.GetTotalStamina();
		int left = StaminaManager.GetStaminaLeft();
		if (left >= total)
		{
			return false;
		}

		PopupContext context = MonoSingleton<PopupViewModel>.Instance.Context;
		context.RefillStaminaTitle = bNotEnough ? JALVANEXMiscTools.StringFormat(m_notEnoughStaminaTitle, cost) : m_refillStaminaTitle.ToString();
		context.RefillStaminaAmount = total - left;
		context.RefillStaminaButton = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Stamina").GetCostString();

		NGUITools.SetActive(m_getMoreStaminaPopupPanel, true);
		return true;
	}

	/// <summary>
	/// The refill button (a StoreButton) sends this once the refill is bought: the popup closes and
	/// the waiting listeners run once.
	/// </summary>
	public void GetMoreStaminaYesButtonPressed()
	{
		NGUITools.SetActive(m_getMoreStaminaPopupPanel, false);

		// Taken off first, so a listener that needs still more stamina can wait again.
		Action listeners = m_OnReceiveMoreStaminaEvent;
		m_OnReceiveMoreStaminaEvent = null;
		if (listeners != null)
		{
			listeners();
		}
	}

	/// <summary>
	/// No refill: the popup closes and the listeners stop waiting.
	/// </summary>
	public void GetMoreStaminaNoButtonPressed()
	{
		NGUITools.SetActive(m_getMoreStaminaPopupPanel, false);
		m_OnReceiveMoreStaminaEvent = null;
	}
	#endregion

	#region Currency
	/// <summary>
	/// Tells the player that the soft (Cash) or the hard currency is short, with that currency's
	/// sprite. The caller sets m_onCloseGetMoreCurrencyEventOnce to retry after a top-up.
	/// </summary>
	public void ShowNotEnoughCoinsPopupPanel(bool bSoft)
	{
		m_notEnoughCurrencySprite.spriteName = Singleton<JALVANEXCurrency>.Instance.GetCurrencyName(bSoft ? JALVANEXCurrency.SOFT : JALVANEXCurrency.HARD);
		NGUITools.SetActive(m_notEnoughCoinsPopupPanel, true);
	}

	/// <summary>
	/// "No" on not-enough-coins: nothing is retried.
	/// </summary>
	public void DismissNotEnoughCoinsPopupPanel()
	{
		NGUITools.SetActive(m_notEnoughCoinsPopupPanel, false);
		m_onCloseGetMoreCurrencyEventOnce = null;
	}

	/// <summary>
	/// "Get more" on not-enough-coins goes on to the get-currency popup.
	/// </summary>
	public void YesGetMoreCoinsButtonPressed()
	{
		NGUITools.SetActive(m_notEnoughCoinsPopupPanel, false);
		ShowGetCurrencyPopupPanel();
	}

	public void ShowGetCurrencyPopupPanel()
	{
		NGUITools.SetActive(m_getCurrencyPopupPanel, true);
	}

	/// <summary>
	/// Closes the get-currency popup and runs the retry that was waiting on it, once.
	/// </summary>
	public void BackFromGetCurrencyPopupPanel()
	{
		NGUITools.SetActive(m_getCurrencyPopupPanel, false);

		Action onClose = m_onCloseGetMoreCurrencyEventOnce;
		m_onCloseGetMoreCurrencyEventOnce = null;
		if (onClose != null)
		{
			onClose();
		}
	}
	#endregion

	#region Items gained
	/// <summary>
	/// Shows the gained items one by one, in a box drawn with boxSprite; OK moves to the next. The
	/// purchase that gave them is over, so the processing panel goes.
	/// </summary>
	public void ItemGainedSequenceStart(string boxSprite)
	{
		DismissProcessingPanel();
		MonoSingleton<PopupViewModel>.Instance.Context.GainedItemBoxSprite = boxSprite;
		NewItemOkButtonPressed();
	}

	/// <summary>
	/// Shows the next gained item, or closes the popup when none is left.
	/// </summary>
	public void NewItemOkButtonPressed()
	{
		if (m_newItemsGained.Count == 0)
		{
			ItemGainedPanelDisable();
			return;
		}
		MonoSingleton<PopupViewModel>.Instance.SetGainedItem(m_newItemsGained[0]);
		m_newItemsGained.RemoveAt(0);
		NGUITools.SetActive(m_itemGainedPanel, true);
	}

	public void ItemGainedPanelDisable()
	{
		NGUITools.SetActive(m_itemGainedPanel, false);
	}
	#endregion

	#region Offers
	public void ShowNoobOffer()
	{
		NGUITools.SetActive(m_noobOfferPanel, true);
	}

	public void ShowSpecialOffer()
	{
		NGUITools.SetActive(m_specialOfferPanel, true);
	}

	public void ShowStoreItemOffer()
	{
		NGUITools.SetActive(m_storeItemOfferPanel, true);
	}

	/// <summary>
	/// Closes whichever offer is up.
	/// </summary>
	public void DismissSpecialOffer()
	{
		NGUITools.SetActive(m_noobOfferPanel, false);
		NGUITools.SetActive(m_specialOfferPanel, false);
		NGUITools.SetActive(m_storeItemOfferPanel, false);
	}

	public bool IsOfferShowing()
	{
		return NGUITools.GetActive(m_noobOfferPanel) || NGUITools.GetActive(m_specialOfferPanel) || NGUITools.GetActive(m_storeItemOfferPanel);
	}
	#endregion

	#region Other popups
	public void ShowProcessingPanel()
	{
		NGUITools.SetActive(m_processingPanel, true);
	}

	public void DismissProcessingPanel()
	{
		NGUITools.SetActive(m_processingPanel, false);
	}

	public void DismissProcessingPanel(string productId)
	{
		DismissProcessingPanel();
	}

	public void DismissProcessingPanel(string productId, JALVANEXStoreKit.ReceiptBase receipt, bool bSuspicious)
	{
		DismissProcessingPanel();
	}

	public void ShowInvSlotsFullPopupPanel()
	{
		NGUITools.SetActive(m_invSlotsFullPopupPanel, true);
	}

	public void DismissInvSlotsFullPopupPanel()
	{
		NGUITools.SetActive(m_invSlotsFullPopupPanel, false);
	}

	public void ShowAddMoreSlotsPopupPanel()
	{
		NGUITools.SetActive(m_addMoreSlotsPopupPanel, true);
	}

	public void DismissAddMoreSlotsPopupPanel()
	{
		NGUITools.SetActive(m_addMoreSlotsPopupPanel, false);
	}

	public void ShowReallySellItemPopupPanel()
	{
		NGUITools.SetActive(m_reallySellItemPopupPanel, true);
	}

	public void DismissReallySellItemPopupPanel()
	{
		NGUITools.SetActive(m_reallySellItemPopupPanel, false);
	}

	public void ShowEndlessModePopupPanel()
	{
		NGUITools.SetActive(m_endlessModePopupPanel, true);
	}

	public void DismissEndlessModePopupPanel()
	{
		NGUITools.SetActive(m_endlessModePopupPanel, false);
	}

	public void ShowGetMoreItemsPopupPanel()
	{
		NGUITools.SetActive(m_getMoreItemsPopupPanel, true);
	}

	public void DismissGetMoreItemsPopupPanel()
	{
		NGUITools.SetActive(m_getMoreItemsPopupPanel, false);
	}

	public void ShowReplayLevelsInfoPopup()
	{
		NGUITools.SetActive(m_replayLevelsInfoPopup, true);
	}

	public void DismissReplayLevelsInfoPopup()
	{
		NGUITools.SetActive(m_replayLevelsInfoPopup, false);
	}

	public void ShowPowerupUnlockedPanel()
	{
		NGUITools.SetActive(m_powerupUnlockedPanel, true);
	}

	public void DismissPowerupUnlockedPanel()
	{
		NGUITools.SetActive(m_powerupUnlockedPanel, false);
	}

	public void ShowPowerupInfoPanel()
	{
		NGUITools.SetActive(m_powerupInfoPanel, true);
	}

	public void DismissPowerupInfoPanel()
	{
		NGUITools.SetActive(m_powerupInfoPanel, false);
	}
	#endregion
}
