using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game's data: the sheets, the player's stats and level, the inventory and its items,
/// missions, stamina, offers, tiers, the unit catalogue and the tutorial state.</summary>
public class DataTests : GameTest
{
	/// <summary>
	/// Read on each use rather than kept, so no instance from before a RestartGame is held by these
	/// properties.
	/// </summary>
	static JALVANEXPlayer Player { get { return AutoCreatedSingleton<JALVANEXPlayer>.Instance; } }
	static PlayerStats Stats { get { return AutoCreatedSingleton<PlayerStats>.Instance; } }
	static JALVANEXCurrency Currency { get { return Singleton<JALVANEXCurrency>.Instance; } }
	static ProgressionManager PM { get { return SingletonResource<ProgressionManager>.Instance; } }

	/// <summary>The boot (services, profile, sheets), then what the main menu does on waking: data
	/// updates stop and the inventory loads.</summary>
	static void StartGame()
	{
		LANBEVO_GameInfo.StaticInitialize();
		// One simulated second of frames for the boot before the inventory is touched.
		Run(1f);
		PlayerStats.IsSafeToUpdateData = false;
		Stats.m_inventory.LoadInventory();
	}

	/// <summary>Saves the profile and starts the game again from it.</summary>
	static void RestartGame()
	{
		// Without this save, the second boot would read the profile as last written, and the
		// changes made since would not reach the assertions that follow.
		Player.SaveData();
		Restart();
		StartGame();
	}

	[Fact]
	public void ASheetChangedByHandFailsItsHashCheckAndTheOthersPass()
	{
		// The same resources with one price in the items sheet edited.
		string resources = Path.Combine(DataDir, "Resources");
		string original = Engine.ResourcesPath;
		foreach (string file in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
		{
			// The relative path keeps the folder layout, so Sheets/items.txt lands where the game
			// reads it under the new root.
			string copy = Path.Combine(resources, Path.GetRelativePath(original, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string items = Path.Combine(resources, "Sheets", "items.txt");
		// If the searched row is not found, Replace leaves the file as it was and the sheet would
		// pass its check, so the assertions below depend on this exact text.
		File.WriteAllText(items, File.ReadAllText(items).Replace("TORSO,1,10,1,50,", "TORSO,1,10,1,5000,"));
		string error = null;
		// Only errors are kept, and each one overwrites the last, so the assertion reads the last
		// error logged.
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error) error = text; });
		try
		{
			Engine.ResourcesPath = resources;
			// Restarting after the path change makes this boot read the sheets from the edited
			// copy.
			Restart();
			// The sheet that fails its check comes back as an empty string, while the untouched
			// Rarities sheet still parses into rows.
			Assert.Equal(string.Empty, SpreadSheetRepository.Items);
			Assert.Equal("items failed validation", error);
			Assert.NotEmpty(CSVParser.LoadCSV(SpreadSheetRepository.Rarities));
		}
		finally
		{
			// Restored in finally, even when an assertion fails, so later tests read the original
			// resources and log to no callback.
			Engine.ResourcesPath = original;
			Application.RegisterLogCallback(null);
		}
	}

	[Fact]
	public void RollingAnItemForALevelGivesAnItemOfThatLevelWithARarityAndAttributeFromTheSheets()
	{
		StartGame();
		// 3300 XP puts a new profile at level 5.
		Stats.AddPlayerXP(3300);
		Assert.Equal(5, Stats.GetPlayerLevel());
		PM.m_startingArea = 8;
		// The starting area takes effect on Reset, and the short Run lets it settle before
		// rolling.
		PM.Reset();
		Run(0.1f);
		// Online the game server is asked first; it answers offline, so the item is rolled here.
		Engine.Online = true;

		InventoryItem first = null, second = null;
		UnityEngine.Random.seed = 42;
		InventoryItem.RollForItem(item => first = item, 3, true);
		UnityEngine.Random.seed = 42;
		InventoryItem.RollForItem(item => second = item, 3, true);

		// Each roll asked the server once, at the player's level 5, before rolling locally.
		Assert.Equal(new[] { 5, 5 }, Srv_RequestItem.Levels);
		Assert.InRange(first.PlayerLevelReq, 1, 5);
		Assert.InRange(first.PrimaryRarity.Id, 3, 5);
		// The attribute must belong to the very rarity object the item rolled, not an equal copy.
		Assert.Same(first.PrimaryRarity, first.PrimaryAttribute.MyRarity);
		Assert.Contains(first.PrimaryAttribute.Name.m_string, new[] { "Designer", "Couture", "Unique" });
		Assert.Equal(first.FullName, second.FullName);
		Assert.Equal(first.RandomSeed, second.RandomSeed);
		Assert.Equal(first.GetStatBonusDisplayNum(0), second.GetStatBonusDisplayNum(0));
	}

	[Fact]
	public void InventoryAddsSellsEquipsAndCombinesWithinItsSlotsAndKeepsThemInTheProfile()
	{
		StartGame();
		Inventory inv = Stats.m_inventory;
		// Items are added in order, so index 0 is this shirt, 1 to 9 are caps at levels 2 to 10,
		// and 10 is the forced sneakers, as the indexes used below assume.
		InventoryItem shirt = InventoryItem.GenerateSpecific("T-Shirt", 1, "Common");
		Assert.True(inv.AddToInventory(shirt, false));
		for (int i = 2; i <= inv.MaxItems; i++)
			Assert.True(inv.AddToInventory(InventoryItem.GenerateSpecific("Baseball Cap", i, "Common"), false));
		// Without the force flag a full inventory refuses the item; the count of 10 shows MaxItems
		// is ten.
		Assert.False(inv.AddToInventory(InventoryItem.GenerateSpecific("Sneakers", 11, "Common"), false));
		Assert.Equal(10, inv.NumItems);
		// An item given to a full inventory goes past its slots.
		Assert.True(inv.AddToInventory(InventoryItem.GenerateSpecific("Sneakers", 11, "Common"), true));
		Assert.Equal(11, inv.NumItems);

		// A torso item fits only its own slot.
		Assert.False(inv.Equip(shirt, Inventory.Slot.HEAD));
		Assert.True(inv.Equip(shirt, Inventory.Slot.TORSO));

		// A new profile has no Cash; a cap sells for its value.
		Assert.True(inv.SellItem(inv.m_itemList[1]));
		// The cap at index 1 is the level-2 one.
		Assert.Equal(50, Currency.GetCurrencyAmount(0));

		// Two caps fed to the shirt: 2 x level 1 x 100 Cash, 100 XP each, which is level 2.
		List<InventoryItem> caps = new List<InventoryItem> { inv.m_itemList[2], inv.m_itemList[3] };
		// With 50 Cash against a cost of 200 the combine fails and changes nothing. Adding 150
		// makes exactly 200, which the successful combine spends down to 0.
		Assert.False(inv.CombineItems(shirt, caps));
		Currency.AddCurrency(0, 150);
		Assert.True(inv.CombineItems(shirt, caps));
		Assert.Equal(0, Currency.GetCurrencyAmount(0));
		Assert.Equal(2, shirt.Level);
		// 11 items, less the sold cap and the two consumed, gives 8; the equipped shirt still
		// counts.
		Assert.Equal(8, inv.NumItems);

		RestartGame();
		inv = Stats.m_inventory;
		Assert.Equal(8, inv.NumItems);
		// Index 10 still holds the sneakers with only 8 items left, so removed items leave their
		// slots empty instead of the rest shifting down.
		Assert.Equal("Sneakers", inv.m_itemList[10].Name.m_string);
		InventoryItem worn = inv.m_equippedItems[(int)Inventory.Slot.TORSO];
		Assert.Equal("T-Shirt", worn.Name.m_string);
		// 200 is the two caps' 100 XP each, kept through the save.
		Assert.Equal(200, worn.Experience);
		Assert.Equal(0, Currency.GetCurrencyAmount(0));
	}

	[Fact]
	public void XPAddsUpToLevelUpsThatGrantTheirBonuses()
	{
		StartGame();
		int cash = Currency.GetCurrencyAmount(0);
		// 499 XP still leaves a new profile at level 1.
		Stats.AddPlayerXP(499);
		Assert.Equal(1, Stats.GetPlayerLevel());

		// Levels 2 and 3 at once: 100 and 150 Cash, a mission slot, the first misc equipment slot.
		Stats.AddPlayerXP(701);
		// 1200 XP in total; both level-ups apply in one call rather than stopping at level 2.
		Assert.Equal(3, Stats.GetPlayerLevel());
		Assert.Equal(cash + 250, Currency.GetCurrencyAmount(0));
		Assert.Equal(2, PlayerStats.GetTotalStat(PlayerStats.TotalStat.NUM_MISSION_SLOTS));
		Assert.Equal(2, Stats.m_currentMissions.FindAll(m => m != null).Count);
		Assert.False(Stats.m_inventory.SlotLocked(Inventory.Slot.MISC1));
		Assert.True(Stats.m_inventory.SlotLocked(Inventory.Slot.MISC2));
		// With 1200 earned, 900 more are needed for level 4.
		Assert.Equal(900, Stats.XPToNextLevel());
	}

	[Fact]
	public void AMissionCountsProgressAndAwardsItsXPWhenComplete()
	{
		StartGame();
		LANBEVO_AchievementsAndMissions.MissionDef mission = Stats.m_currentMissions[0];
		Assert.Equal(1, mission.LevelMin);
		int start = PlayerStats.GetTotalStat(mission.Stat);
		// One short of the target. With a target of 5, the expected percentage is 4/5 = 0.8,
		// compared to four decimal places.
		PlayerStats.SetTotalStat(mission.Stat, start + mission.Target - 1);
		LANBEVO_AchievementsAndMissions.CheckMissions(PM, Stats.m_currentMissions);
		Assert.False(mission.IsCompleted);
		Assert.Equal((mission.Target - 1) / (float)mission.Target, LANBEVO_AchievementsAndMissions.GetMissionPercentage(PM, mission), 4);

		// The day's end as the results screen runs it: check, refill the slots, award the XP.
		PlayerStats.SetTotalStat(mission.Stat, start + mission.Target);
		LANBEVO_AchievementsAndMissions.CheckMissions(PM, Stats.m_currentMissions);
		Assert.True(mission.IsCompleted);
		// Completed missions in the list passed by ref are replaced, and the XP they award is
		// returned. The test adds that XP itself, as the results screen does.
		int xp = LANBEVO_AchievementsAndMissions.GetNewMissions(Stats.GetPlayerLevel(), ref Stats.m_currentMissions);
		Stats.AddPlayerXP(xp);
		Assert.Equal(100, xp);
		// A new profile starts at 0 current XP, so the total equals the award.
		Assert.Equal(100, PlayerStats.GetTotalStat(PlayerStats.TotalStat.PLAYER_CURRENT_XP));
		Assert.NotSame(mission, Stats.m_currentMissions[0]);

		RestartGame();
		// The old mission object keeps its completed flag, and no slot offers its objective again
		// after the reload.
		Assert.True(mission.IsCompleted);
		Assert.DoesNotContain(Stats.m_currentMissions, m => m.Objective == mission.Objective);
	}

	[Fact]
	public void StaminaDropsWhenUsedAndRefillsAPointPerIntervalFromTheSavedRefreshTime()
	{
		StartGame();
		StaminaManager stamina = AutoCreatedSingleton<StaminaManager>.Instance;
		// A new profile starts with 16.
		Assert.Equal(16, StaminaManager.GetStaminaLeft());
		// Day 15 costs 2 on the level sheet.
		Assert.True(stamina.SkipAhead(15));
		Assert.Equal(14, StaminaManager.GetStaminaLeft());

		// A quarter of an hour later, as the saved refresh time sees it.
		EvvolorNode refresh = Player.PlayerData["stamina_refresh"];
		// Moving the saved time 900 s earlier gives back one point, read from the profile without
		// a restart.
		refresh.SetValue(Convert.ToString(Convert.ToDateTime(refresh.AsString()).AddSeconds(-900)));
		Assert.Equal(15, StaminaManager.GetStaminaLeft());

		RestartGame();
		Assert.Equal(15, StaminaManager.GetStaminaLeft());
		// Asking for more than is left fails and spends nothing.
		Assert.False(AutoCreatedSingleton<StaminaManager>.Instance.UseStamina(16));
		Assert.Equal(15, StaminaManager.GetStaminaLeft());
	}

	[Fact]
	public void ASpecialOfferStartsCountsDownAndExpires()
	{
		StartGame();
		// Day 2 of a new player: the noob offer, an item (Bohemian Sneakers) for two seconds.
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialBasics);
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialShop_GiveItem);
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialEquip);
		SpecialOfferManager offers = null;
		PopupManager popups = null;
		Engine.BuildScene(() =>
		{
			// Creates the view models and panels the offer code reaches for. The store button
			// points at the same item the offer fills.
			PopupViewModel popupModel = new GameObject("PopupViewModel").AddComponent<PopupViewModel>();
			popupModel.View = popupModel.gameObject.AddComponent<NguiRootContext>();
			MainMenuViewModel menuModel = new GameObject("MainMenuViewModel").AddComponent<MainMenuViewModel>();
			menuModel.View = menuModel.gameObject.AddComponent<NguiRootContext>();
			popups = new GameObject("Popups").AddComponent<PopupManager>();
			popups.m_noobOfferPanel = new GameObject("NoobOffer");
			popups.m_noobOfferPanel.SetActive(false);
			offers = new GameObject("SpecialOffers").AddComponent<SpecialOfferManager>();
			offers.m_noobItem = new GameObject("NoobItem").AddComponent<JALVANEXStoreItem>();
			offers.m_noobOfferStoreButton = new GameObject("NoobButton").AddComponent<StoreButton>();
			offers.m_noobOfferStoreButton.m_storeItem = offers.m_noobItem;
			offers.m_noobOfferDuration = 2;
		});
		// A frame so the new components wake before CheckForOffer.
		Run(0.1f);

		offers.CheckForOffer();
		Run(0.1f);
		Assert.True(offers.HasActiveOffer);
		Assert.True(popups.m_noobOfferPanel.activeSelf);
		Assert.Equal("Sneakers", Player.PlayerExtra["specOffer"]["NAME"].AsString());
		// The 2 s offer, 0.1 s in, has 1.9 s left, which is shown as 01 whole seconds.
		Assert.Equal("00 : 01", MonoSingleton<PopupViewModel>.Instance.Context.SpecialOfferTimeLeft);

		// Real wall-clock time, not Run, passes the 2 s duration; Run then gives the manager
		// frames to act on it.
		System.Threading.Thread.Sleep(2100);
		Run(1f);
		Assert.False(offers.HasActiveOffer);
		Assert.False(popups.m_noobOfferPanel.activeSelf);
		Assert.False(Player.PlayerExtra.ContainsKey("specOffer"));
		// Expiry removes the saved offer and marks the noob offer as seen.
		Assert.True(TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.NoobOffer));
		Assert.Equal(string.Empty, MonoSingleton<PopupViewModel>.Instance.Context.SpecialOfferTimeLeft);
	}

	[Fact]
	public void AnOwnedTierItemRaisesTheCoinMultiplierAlsoAfterARestart()
	{
		StartGame();
		BillingService.SimulateNextPurchasePaid();
		// The purchase is marked paid beforehand, and the short Run lets it complete.
		Assert.True(SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Tier_Gold").Buy());
		Run(0.1f);
		Assert.Equal(4f, PlayerTier.CoinsMultiplier);

		RestartGame();
		Assert.Equal(4f, PlayerTier.CoinsMultiplier);
		// After the reload the tier is restored from what is owned, together with its item
		// modifier.
		Assert.Equal(0.2f, PlayerTier.ItemModifier);
	}

	[Fact]
	public void TheUnitCatalogueUnlocksAUnitAtItsLevel()
	{
		StartGame();
		// The catalogue's defenders, configured from the FightingUnits sheet when the game config
		// is first read (for the experience a level needs).
		Assert.Equal(1200, PlayerUser_Level.GetExpForLevel(3));
		InfectedObjectCatalogue.UnitInfo info = SingletonResource<InfectedObjectCatalogue>.Instance.GetUnitInfo("Brawler");
		HumanBase brawler = info.unit;
		HumanMeleeComponent melee = brawler.GetComponent<HumanMeleeComponent>();
		Assert.Equal(3, info.unlockedAtLevel);
		Assert.Equal(500, info.costZollars);
		Assert.Equal(15f, melee.m_meleeDamage);
		Assert.Equal(150f, brawler.Health);

		// The call with 1 and 2 is refused. The one with 2 and 3, which reaches the unit's level
		// 3, unlocks it.
		Assert.False(info.TryUnlock(1, 2, string.Empty, null));
		Assert.False(info.IsUnlocked());
		Assert.True(info.TryUnlock(2, 3, string.Empty, null));
		Assert.True(info.IsRecentlyUnlocked);
		Assert.True(info.IsPurchasable());
		// Unlocked is not yet available: IsAvailable only turns true after Bought.
		Assert.False(info.IsAvailable(false));
		info.Bought();
		Assert.True(info.IsAvailable(false));
	}

	[Fact]
	public void TheTutorialStateIsKeptInTheProfile()
	{
		StartGame();
		Assert.Equal(TutorialManager.eState.TutorialBasics, TutorialManager.CurrentState);
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialBasics);
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialEquip);
		TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Civilian_Tut, true);

		RestartGame();
		// With Basics and Equip done, the reloaded state is the shop item step, the one still
		// open.
		Assert.Equal(TutorialManager.eState.TutorialShop_GiveItem, TutorialManager.CurrentState);
		Assert.True(TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Civilian_Tut));
		Assert.False(TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.Powerup_Tut));

		// A profile of the old tutorial that got as far as the missions has finished the new one.
		Player.PlayerExtra["tutNew"].SetValue(0);
		Player.PlayerExtra["tut"].SetValue((int)TutorialManager.eOldState.TutorialMissions);
		RestartGame();
		Assert.Equal(TutorialManager.eState.Complete, TutorialManager.CurrentState);
	}
}
