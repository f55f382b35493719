/// <summary>
/// A store item bought with real money through JALVANEXStoreKit: Buy only starts the purchase, and
/// the item is given when the store reports m_productID paid or restored.
/// </summary>
public class JALVANEXStoreItemIAP : JALVANEXStoreItem
{
	public string m_productID = string.Empty;
	/// <summary>
	/// The price in US dollars, e.g. "2.99".
	/// </summary>
	public string m_price = string.Empty;

	void Awake()
	{
		JALVANEXStoreKitManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		JALVANEXStoreKitManager.purchaseRestoredEvent += OnPurchaseRestored;
	}

	void OnDestroy()
	{
		JALVANEXStoreKitManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		JALVANEXStoreKitManager.purchaseRestoredEvent -= OnPurchaseRestored;
	}

	/// <summary>
	/// No currency: -1.
	/// </summary>
	public override int GetCurrencyType()
	{
		return -1;
	}

	public override string GetCostString()
	{
		return "$" + m_price;
	}

	/// <summary>
	/// True when the purchase was started; its result comes through JALVANEXStoreKitManager.
	/// </summary>
	public override bool Buy()
	{
		if (IsFullyOwned())
		{
			return false;
		}
		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.PurchaseProduct(m_productID);
		return true;
	}

	/// <summary>
	/// A restored purchase is given by OnPurchaseRestored, not again here.
	/// </summary>
	void OnPurchaseSucceeded(string productId, JALVANEXStoreKit.ReceiptBase receipt, bool bSuspicious)
	{
		if (productId == m_productID && !receipt.restored)
		{
			BuySuccess();
		}
	}

	/// <summary>
	/// A restored purchase is given again only to a profile that does not own it.
	/// </summary>
	void OnPurchaseRestored(JALVANEXStoreKit.ReceiptBase receipt)
	{
		if (receipt.productId == m_productID && !IsFullyOwned())
		{
			BuySuccess();
		}
	}
}
