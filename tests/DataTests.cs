using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game's data: the sheets of SpreadSheetRepository and what is built from them.</summary>
public class DataTests : GameTest
{
	/// <summary>The start-up's part for the data: the currencies, the local profile, the store kit.</summary>
	static void StartGame()
	{
		JALVANEXCurrency.SetupCurrencies(new string[] { "Cash", "Coins" });
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetLocalPlayer();
		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.Init("public-key");
	}

	[Fact]
	public void SheetsPassTheirHashCheckAndASheetChangedByHandFailsIt()
	{
		Assert.Equal("T-Shirt", CSVParser.LoadCSV(SpreadSheetRepository.Items)[0]["Name"].AsString());
		foreach (string sheet in new[] { SpreadSheetRepository.Attributes, SpreadSheetRepository.Rarities,
			SpreadSheetRepository.AffectedStats, SpreadSheetRepository.LevelStats, SpreadSheetRepository.PlayerStats,
			SpreadSheetRepository.Missions, SpreadSheetRepository.Achievements, SpreadSheetRepository.Progression })
			Assert.NotEmpty(CSVParser.LoadCSV(sheet));

		// The same resources with one price in the items sheet edited.
		string resources = Path.Combine(DataDir, "Resources");
		string original = Engine.ResourcesPath;
		foreach (string file in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(resources, Path.GetRelativePath(original, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string items = Path.Combine(resources, "Sheets", "items.txt");
		File.WriteAllText(items, File.ReadAllText(items).Replace("TORSO,1,10,1,50,", "TORSO,1,10,1,5000,"));
		string error = null;
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error) error = text; });
		try
		{
			Engine.ResourcesPath = resources;
			Restart();
			Assert.Equal(string.Empty, SpreadSheetRepository.Items);
			Assert.Equal("items failed validation", error);
			Assert.NotEmpty(CSVParser.LoadCSV(SpreadSheetRepository.Rarities));
		}
		finally
		{
			Engine.ResourcesPath = original;
			Application.RegisterLogCallback(null);
		}
	}

	[Fact]
	public void AnOwnedTierItemRaisesTheCoinMultiplierAlsoAfterARestart()
	{
		StartGame();
		BillingService.SimulateNextPurchasePaid();
		Assert.True(SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Tier_Gold").Buy());
		Run(0.1f);
		Assert.Equal(4f, PlayerTier.CoinsMultiplier);

		Restart();
		StartGame();
		Assert.Equal(4f, PlayerTier.CoinsMultiplier);
		Assert.Equal(0.2f, PlayerTier.ItemModifier);
	}
}
