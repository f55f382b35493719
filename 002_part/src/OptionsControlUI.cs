/*
 * Keeps the options screen's music and sound checkboxes matching the OptionsHandler settings, and
 * starts a purchase restore. The toggle methods flip the stored setting, and each checkbox is
 * refreshed from OptionsHandler when that setting's changed event fires. A restore subscribes to
 * the store kit's result events for one attempt only, and whichever result arrives shows an alert
 * and removes both subscriptions.
 */
using UnityEngine;

public class OptionsControlUI : MonoBehaviour
{
	public GameObject m_musicButton;
	public GameObject m_soundButton;

	LocalizedString m_restoreCompleteStr = new LocalizedString("Done restoring");
	LocalizedString m_restoreFailStr = new LocalizedString("Restore Failed");
	LocalizedString m_okStr = new LocalizedString("OK");
	
	UICheckbox m_musicCheckbox;
	UICheckbox m_soundCheckbox;

	void Start()
	{
		// Subscribed before the checkboxes are set up; until then the handlers see null checkboxes
		// and do nothing. OnDestroy unsubscribes.
		OptionsHandler.sMusicSettingChanged += MusicChanged;
		OptionsHandler.sSfxSettingChanged += SFXChanged;

		if(m_musicButton != null)
		{
			m_musicCheckbox = m_musicButton.GetComponent<UICheckbox>();
			m_musicCheckbox.isChecked = OptionsHandler.IsMusicOn;
		}

		if(m_soundButton != null)
		{
			m_soundCheckbox = m_soundButton.GetComponent<UICheckbox>();
			m_soundCheckbox.isChecked = OptionsHandler.IsSFXOn;
		}
	}

	void OnDestroy()
	{
		// Pairs with the subscriptions in Start, so the static events keep no reference to a
		// destroyed component.
		OptionsHandler.sMusicSettingChanged -= MusicChanged;
		OptionsHandler.sSfxSettingChanged -= SFXChanged;
	}

	void SFXChanged()
	{
		// Null until Start has found the button's checkbox, so events arriving earlier, or with no
		// button assigned, are ignored.
		if(m_soundCheckbox != null)
		{
			m_soundCheckbox.isChecked = OptionsHandler.IsSFXOn;
		}
	}

	void MusicChanged()
	{
		if(m_musicCheckbox != null)
		{
			m_musicCheckbox.isChecked = OptionsHandler.IsMusicOn;
		}
	}

	public void MusicButtonToggle()
	{
		// Flips the stored setting rather than reading the checkbox's current state.
		OptionsHandler.IsMusicOn = !OptionsHandler.IsMusicOn;
	}

	public void SoundButtonToggle()
	{
		OptionsHandler.IsSFXOn = !OptionsHandler.IsSFXOn;
	}

	//---------
	// Restore
	//---------
	public void OnRestoreButton()
	{
		// Skipping here keeps a second tap during a restore from adding the handlers twice.
		if(JALVANEXStoreKit.Instance.IsRestoring) 
			return;

		JALVANEXStoreKitManager.purchaseRestoredEvent += new System.Action<JALVANEXStoreKit.ReceiptBase>(JALVANEXStoreKitManager_purchaseRestoredEvent);
		JALVANEXStoreKitManager.purchaseRestoreFailedEvent += new System.Action<string>(JALVANEXStoreKitManager_purchaseRestoreFailedEvent);
					
		JALVANEXStoreKit.Instance.RestorePurchases();
	}
	
	void JALVANEXStoreKitManager_purchaseRestoreFailedEvent (string err)
	{
		// The error text passed to the handler becomes the alert body.
		JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton((string)m_restoreFailStr, err, (string)m_okStr);
		
		// Both handlers are removed whichever event fires, so the next attempt starts with no
		// leftover subscriptions.
		JALVANEXStoreKitManager.purchaseRestoredEvent -= JALVANEXStoreKitManager_purchaseRestoredEvent;
		JALVANEXStoreKitManager.purchaseRestoreFailedEvent -= JALVANEXStoreKitManager_purchaseRestoreFailedEvent;
	}

	void JALVANEXStoreKitManager_purchaseRestoredEvent (JALVANEXStoreKit.ReceiptBase receipt)
	{
		JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton((string)m_restoreCompleteStr, string.Empty, (string)m_okStr);

		JALVANEXStoreKitManager.purchaseRestoredEvent -= JALVANEXStoreKitManager_purchaseRestoredEvent;
		JALVANEXStoreKitManager.purchaseRestoreFailedEvent -= JALVANEXStoreKitManager_purchaseRestoreFailedEvent;
	}
}
