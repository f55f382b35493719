using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-app purchase front end over the app store's billing service (Google Play, or Amazon when
/// m_bUseAmazon is set): starts purchases and restores and reports their results through
/// JALVANEXStoreKitManager. What a product gives is up to the listeners for its id
/// (JALVANEXStoreItemIAP, JALVANEXCurrencyIAPManager).
/// </summary>
public class JALVANEXStoreKit : AutoCreatedSingleton<JALVANEXStoreKit>
{
	public static bool m_bUseAmazon = false;
	public static string m_jalvanexKey = string.Empty;
	public static string m_jalvanexVerifyTag = string.Empty;

	/// <summary>
	/// A paid or restored purchase.
	/// </summary>
	public class ReceiptBase
	{
		public string productId;
		public string orderId;
		/// <summary>A purchase a restore gave back: purchaseRestoredEvent's listeners give its item.</summary>
		public bool restored;

		public ReceiptBase(BillingService.Receipt receipt)
		{
			productId = receipt.productId;
			orderId = receipt.orderId;
		}
	}

	/// <summary>
	/// True from RestorePurchases until the store has answered it.
	/// </summary>
	public bool IsRestoring { get; private set; }

	/// <summary>
	/// Connects to the billing service; purchases are answered only after this. The public key is
	/// the one the store signs with.
	/// </summary>
	public void Init(string publicKey)
	{
		OnDestroy();
		BillingService.PurchaseSucceeded += OnPurchaseSucceeded;
		BillingService.PurchaseFailed += OnPurchaseFailed;
		BillingService.PurchasesRestored += OnPurchasesRestored;
		BillingService.RestoreFailed += OnRestoreFailed;
	}

	void OnDestroy()
	{
		BillingService.PurchaseSucceeded -= OnPurchaseSucceeded;
		BillingService.PurchaseFailed -= OnPurchaseFailed;
		BillingService.PurchasesRestored -= OnPurchasesRestored;
		BillingService.RestoreFailed -= OnRestoreFailed;
	}

	/// <summary>
	/// The products the game sells for real money, from the config.
	/// </summary>
	public void CheckProductList(string[] productIds)
	{
		Debug.Log("Store products: " + string.Join(", ", productIds), "IAP");
	}

	/// <summary>
	/// Starts a purchase; the result comes through JALVANEXStoreKitManager.
	/// </summary>
	public void PurchaseProduct(string productId)
	{
		Debug.Log("Purchase " + productId, "IAP");
		BillingService.Purchase(productId);
	}

	public void RestorePurchases()
	{
		IsRestoring = true;
		BillingService.RestorePurchases();
	}

	void OnPurchaseSucceeded(BillingService.Receipt receipt)
	{
		if (JALVANEXStoreKitManager.purchaseSucceededEvent != null)
		{
			JALVANEXStoreKitManager.purchaseSucceededEvent(receipt.productId, new ReceiptBase(receipt), false);
		}
	}

	void OnPurchaseFailed(string productId, string error)
	{
		Debug.Log("Purchase of " + productId + " failed: " + error, "IAP");
		if (JALVANEXStoreKitManager.purchaseFailedEvent != null)
		{
			JALVANEXStoreKitManager.purchaseFailedEvent(error);
		}
	}

	void OnPurchasesRestored(List<BillingService.Receipt> receipts)
	{
		// A restore that finds nothing still answers, so whoever waits on it stops waiting.
		if (receipts.Count == 0)
		{
			OnRestoreFailed("No purchases to restore");
			return;
		}
		foreach (BillingService.Receipt receipt in receipts)
		{
			ReceiptBase restored = new ReceiptBase(receipt) { restored = true };
			if (JALVANEXStoreKitManager.purchaseRestoredEvent != null)
			{
				JALVANEXStoreKitManager.purchaseRestoredEvent(restored);
			}
			// A restored purchase is one the player made: it is reported paid too (the ads go off).
			if (JALVANEXStoreKitManager.purchaseSucceededEvent != null)
			{
				JALVANEXStoreKitManager.purchaseSucceededEvent(receipt.productId, restored, false);
			}
		}
		IsRestoring = false;
	}

	void OnRestoreFailed(string error)
	{
		IsRestoring = false;
		if (JALVANEXStoreKitManager.purchaseRestoreFailedEvent != null)
		{
			JALVANEXStoreKitManager.purchaseRestoreFailedEvent(error);
		}
	}
}
