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
	static Inventory Inventory { get { return AutoCreatedSingleton<PlayerStats>.Instance.m_inventory; } }
	static ProgressionManager PM { get { return SingletonResource<ProgressionManager>.Instance; } }

	/// <summary>What the game's start-up does for the economy (LANBEVO_GameInfo): the currencies,
	/// the local profile, the store catalogue, the currency packs and the store kit.</summary>
	static JALVANEXStoreRegistry StartGame()
	{
		JALVANEXCurrency.SetupCurrencies(new string[] { "Cash", "Coins" });
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetLocalPlayer();
		JALVANEXStoreRegistry store = SingletonResource<JALVANEXStoreRegistry>.Instance;
		AutoCreatedSingleton<JALVANEXCurrencyIAPManager>.Instance.InitIAPList();
		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.Init("public-key");
		return store;
	}

	/// <summary>The boot (services, profile, sheets, store), then the main menu, whose shop sells the
	/// soft-currency crate, for a profile past the tutorial.</summary>
	static JALVANEXStoreItem BootToShopCrate()
	{
		LANBEVO_GameInfo.StaticInitialize();
		Run(1f);
		TutorialManager.DebugSetState(TutorialManager.eState.Complete);
		Engine.BuildScene(MainMenuScene.Build);
		Run(1f);
		return SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("ItemSC");
	}

	[Fact]
	public void BuyingACrateWithEnoughCashSpendsItRecordsItInTheProfileAndGivesAnItem()
	{
		JALVANEXStoreItem crate = BootToShopCrate();
		int items = Inventory.NumItems;
		Currency.AddCurrency("Cash", 1500);

		Assert.True(crate.Buy());
		Assert.Equal(500, Currency.GetCurrencyAmount(0));
		Assert.Equal(1, crate.GetPurchased());
		Assert.Equal(items + 1, Inventory.NumItems);
		Assert.True(MainMenuControl.Instance.m_inventoryPanel.activeSelf);

		Run(0.1f);
		Restart();
		Assert.Equal(1, BootToShopCrate().GetPurchased());
		Assert.Equal(500, Currency.GetCurrencyAmount(0));
		Assert.Equal(items + 1, Inventory.NumItems);
	}

	[Fact]
	public void BuyingACrateWithTooLittleCashFailsAndSpendsNothing()
	{
		JALVANEXStoreItem crate = BootToShopCrate();
		int items = Inventory.NumItems;
		Currency.AddCurrency(0, 999);

		Assert.False(crate.Buy());
		Assert.Equal(999, Currency.GetCurrencyAmount(0));
		Assert.Equal(0, crate.GetPurchased());
		Assert.Equal(items, Inventory.NumItems);
	}

	[Fact]
	public void AnUpgradableItemGainsALevelPerPurchaseUntilFullyOwned()
	{
		JALVANEXStoreItemUpgradable bomb = (JALVANEXStoreItemUpgradable)StartGame().GetItem("UpgBomb");
		Assert.False(bomb.IsUnlocked());
		bomb.Unlock();
		Assert.True(bomb.IsUnlocked());
		Currency.AddCurrency(0, 12000);

		int[] costs = { 500, 1500, 3000, 6000 };
		for (int level = 0; level < costs.Length; level++)
		{
			Assert.False(bomb.IsFullyOwned());
			Assert.Equal(costs[level], bomb.GetCost());
			Assert.True(bomb.Buy());
			Assert.Equal(level + 1, bomb.PurchasedLevel());
		}
		Assert.True(bomb.IsFullyOwned());
		Assert.False(bomb.Buy());
		Assert.Equal(1000, Currency.GetCurrencyAmount(0));
	}

	[Fact]
	public void APaidIAPItemIsOwnedOnceAndSetsThePlayerTier()
	{
		JALVANEXStoreItem silver = StartGame().GetItem("Tier_Silver");
		// Read before the purchase, as the main menu's start does.
		Assert.Equal(PlayerTier.ePlayerTier.Normal, PlayerTier.CurrentTier);
		BillingService.SimulateNextPurchasePaid();

		Assert.True(silver.Buy());
		Run(0.1f);

		Assert.True(silver.IsFullyOwned());
		Assert.False(silver.Buy());
		Assert.Equal(PlayerTier.ePlayerTier.Silver, PlayerTier.CurrentTier);
	}

	[Fact]
	public void ARestoreGivesAnOwnedIAPItemBackWhileTheKitIsRestoring()
	{
		JALVANEXStoreItem bronze = StartGame().GetItem("Tier_Bronze");
		bool restoringWhenGiven = false;
		bronze.m_changedDelegate += () => restoringWhenGiven = AutoCreatedSingleton<JALVANEXStoreKit>.Instance.IsRestoring;
		BillingService.SimulateOwned("tier_bronze");

		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.RestorePurchases();
		Run(0.1f);

		Assert.Equal(1, bronze.GetPurchased());
		Assert.True(restoringWhenGiven);
		Assert.False(AutoCreatedSingleton<JALVANEXStoreKit>.Instance.IsRestoring);
	}

	[Fact]
	public void ARestoreThatFindsNothingStillAnswersTheOptionsScreenOnce()
	{
		StartGame();
		OptionsControlUI options = null;
		Engine.BuildScene(() => options = new GameObject("Options").AddComponent<OptionsControlUI>());

		// Each tap waits for one answer and shows one alert, also when the store holds nothing.
		options.OnRestoreButton();
		Run(0.1f);
		options.OnRestoreButton();
		Run(0.1f);

		Assert.Equal(2, AutoCreatedSingleton<JALVANEXEtcetera>.Instance.m_openAlerts.Count);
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
