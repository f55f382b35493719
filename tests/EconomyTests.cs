/*
 * Tests the economy by rebuilding the game's start-up order for the currencies, the local profile,
 * the store catalogue, the currency packs and the store kit. It then drives purchases, restores,
 * currency changes and A/B tuning through those singletons. Each test starts with StartGame or the
 * full static initialisation, because the item and currency lookups need the currencies set up
 * first. Purchases are resolved by the simulated billing service only while Run plays frames, so
 * every assertion follows a short played interval.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Currencies, store items bought with them, the store catalogue from its prefab, and real-money
/// purchases through the store kit over the billing stand-in.
/// </summary>
public class EconomyTests : GameTest
{
	static JALVANEXCurrency Currency { get { return Singleton<JALVANEXCurrency>.Instance; } }
	static ProgressionManager PM { get { return SingletonResource<ProgressionManager>.Instance; } }

	/// <summary>What the game's start-up does for the economy (LANBEVO_GameInfo): the currencies,
	/// the local profile, the store catalogue, the currency packs and the store kit.</summary>
	static JALVANEXStoreRegistry StartGame()
	{
		// The order of the names sets the indices the tests use: 0 for Cash and 1 for Coins.
		JALVANEXCurrency.SetupCurrencies(new string[] { "Cash", "Coins" });
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetLocalPlayer();
		JALVANEXStoreRegistry store = SingletonResource<JALVANEXStoreRegistry>.Instance;
		AutoCreatedSingleton<JALVANEXCurrencyIAPManager>.Instance.InitIAPList();
		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.Init("public-key");
		return store;
	}

	[Fact]
	public void ARestoreGivesAnOwnedIAPItemBackWhileTheKitIsRestoring()
	{
		JALVANEXStoreItem bronze = StartGame().GetItem("Tier_Bronze");
		bool restoringWhenGiven = false;
		// The handler reads IsRestoring at the moment the item changes, so the test can tell the
		// item was given during the restore and not after it.
		bronze.m_changedDelegate += () => restoringWhenGiven = AutoCreatedSingleton<JALVANEXStoreKit>.Instance.IsRestoring;
		BillingService.SimulateOwned("tier_bronze");

		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.RestorePurchases();
		// Run plays frames so the kit can handle the simulated billing answers; the restore and
		// the grant only complete while frames are played.
		Run(0.1f);

		Assert.Equal(1, bronze.GetPurchased());
		Assert.True(restoringWhenGiven);
		Assert.False(AutoCreatedSingleton<JALVANEXStoreKit>.Instance.IsRestoring);
	}

	[Fact]
	public void APaidCurrencyPackFromTheConfigAddsItsCurrency()
	{
		StartGame();
		List<object> products = new List<object> {
			new Dictionary<string, string> { { "id", "coins_100" }, { "currencyType", "1" }, { "currencyValue", "100" }, { "internalUSDPrice", "0.99" } } };
		Assert.Equal(new[] { "coins_100" }, AutoCreatedSingleton<JALVANEXCurrencyIAPManager>.Instance.FillListProducts(products));

		BillingService.SimulateNextPurchasePaid();
		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.PurchaseProduct("coins_100");
		Run(0.1f);

		Assert.Equal(100, Currency.GetCurrencyAmount(JALVANEXCurrency.HARD));
	}

	[Fact]
	public void AChangeDelegateHearsTheOldAndNewAmountOfItsCurrency()
	{
		StartGame();
		List<string> heard = new List<string>();
		// Only currency 1 is listened to. So AddCurrency(0, 5) is not heard, while "Coins" names
		// index 1, and 30 minus 12 gives "30>18".
		Currency.AddChangeDelegate(1, (oldAmount, newAmount) => heard.Add(oldAmount + ">" + newAmount));

		Currency.AddCurrency(1, 30);
		Currency.AddCurrency(0, 5);
		Currency.AddCurrency("Coins", -12);

		Assert.Equal(new[] { "0>30", "30>18" }, heard);
	}

	[Fact]
	public void TheRespawnUpsellsABDataTunesItsCostAndTheDayItIsOfferedFrom()
	{
		LANBEVO_GameInfo.StaticInitialize();
		Run(1f);
		AutoCreatedSingleton<RRGABTestManager>.Instance.ReceiveABTestData(new Dictionary<string, Dictionary<string, string>> {
			{ "Itm.RespawnUpsell", new Dictionary<string, string> { { "cost", "7" }, { "allowAfterDay", "6" } } } });
		Assert.Equal(7, SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("RespawnUpsell").GetCost());

		// Starting area 5 is before the A/B allowAfterDay of 6, so the check fails; area 6 passes.
		// Reset and a played second apply each area before the check.
		PM.m_startingArea = 5;
		PM.Reset();
		Run(1f);
		Assert.False(PM.CheckRespawnUpsell());
		PM.m_startingArea = 6;
		PM.Reset();
		Run(1f);
		Assert.True(PM.CheckRespawnUpsell());
	}
}
