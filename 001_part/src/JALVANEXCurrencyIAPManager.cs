using System.Collections.Generic;

/// <summary>
/// The currency packs sold for real money, from the config's product list; adds a pack's currency
/// when the store reports its product paid.
/// </summary>
public class JALVANEXCurrencyIAPManager : AutoCreatedSingleton<JALVANEXCurrencyIAPManager>
{
	/// <summary>
	/// One currency pack: the product id, its price in US dollars as text, the currency id and the
	/// amount it gives, and its shown price and sale price.
	/// </summary>
	public class IAPInfo
	{
		public string id;
		public string internalUSDPrice;
		public int currencyType;
		public int currencyValue;
		public float price;
		public float salePrice;
	}

	private List<IAPInfo> m_iapList = new List<IAPInfo>();

	public void InitIAPList()
	{
		m_iapList.Clear();
		JALVANEXStoreKitManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		JALVANEXStoreKitManager.purchaseSucceededEvent += OnPurchaseSucceeded;
	}

	void OnDestroy()
	{
		JALVANEXStoreKitManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
	}

	/// <summary>
	/// Replaces the list with the config's products, each a Dictionary&lt;string, string&gt; keyed by
	/// the IAPInfo field names, and returns their product ids.
	/// </summary>
	public IEnumerable<string> FillListProducts(List<object> products)
	{
		m_iapList.Clear();
		List<string> ids = new List<string>();
		foreach (object product in products)
		{
			Dictionary<string, string> data = product as Dictionary<string, string>;
			if (data == null)
			{
				continue;
			}
			IAPInfo info = new IAPInfo();
			info.id = data.SafeGetString("id");
			info.internalUSDPrice = data.SafeGetString("internalUSDPrice");
			int.TryParse(data.SafeGetString("currencyType"), out info.currencyType);
			int.TryParse(data.SafeGetString("currencyValue"), out info.currencyValue);
			float.TryParse(data.SafeGetString("price"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out info.price);
			float.TryParse(data.SafeGetString("salePrice"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out info.salePrice);
			m_iapList.Add(info);
			ids.Add(info.id);
		}
		return ids;
	}

	void OnPurchaseSucceeded(string productId, JALVANEXStoreKit.ReceiptBase receipt, bool bSuspicious)
	{
		IAPInfo info = m_iapList.Find(i => i.id == productId);
		// A restore gives back no currency.
		if (info != null && !receipt.restored)
		{
			Singleton<JALVANEXCurrency>.Instance.AddCurrency(info.currencyType, info.currencyValue);
		}
	}
}
