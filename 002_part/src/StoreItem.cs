/// <summary>
/// The store's currency ids under the names the offers use: PREMIUM is the hard currency.
/// </summary>
public static class StoreItem
{
	public static class Currency { public const int PREMIUM = JALVANEXCurrency.HARD; }
}
