using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The tutorials: the menu steps (awards, the tutorial state in the profile, the button
/// gate) and the steps of the tutorial day.</summary>
public class TutorialTests : GameTest
{
	static JALVANEXPlayer Player { get { return AutoCreatedSingleton<JALVANEXPlayer>.Instance; } }
	static JALVANEXCurrency Currency { get { return Singleton<JALVANEXCurrency>.Instance; } }

	MainMenuControl m_menu;

	/// <summary>A menu tab whose button calls the menu control's handler.</summary>
	GameObject MenuTab(string name, string handler)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>();
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = m_menu.gameObject;
		message.functionName = handler;
		return go;
	}

	/// <summary>The main menu as far as the menu steps use it: its control with the title and shop
	/// panels, its view model, and the cheapest store items the shop badge is weighed by. The control
	/// only wakes: its Start, the whole menu's set-up, is not what these tests are about.</summary>
	void MakeMenu()
	{
		Engine.BuildScene(() =>
		{
			m_menu = new GameObject("MainMenuControl").AddComponent<MainMenuControl>();
			m_menu.enabled = false;
			m_menu.transform.parent = new GameObject("MainMenu").transform;
			MainMenuViewModel model = new GameObject("MainMenuViewModel").AddComponent<MainMenuViewModel>();
			model.View = model.gameObject.AddComponent<NguiRootContext>();
			m_menu.m_menuViewModel = model;
			m_menu.m_mainTitlePanel = new GameObject("MainTitle");
			m_menu.m_shopPanel = new GameObject("Shop");
			m_menu.m_shopPanel.SetActive(false);
			m_menu.m_backButton = new GameObject("Back");
			m_menu.m_shopItemsNotificationBadge = new GameObject("Badge");
			m_menu.m_cheapestSCStoreItem = new GameObject("CheapestSC").AddComponent<JALVANEXStoreItemConsumable>();
			m_menu.m_cheapestSCStoreItem.m_info.cost = 1000;
			m_menu.m_cheapestHCStoreItem = new GameObject("CheapestHC").AddComponent<JALVANEXStoreItemConsumable>();
			m_menu.m_cheapestHCStoreItem.m_currencyType = JALVANEXCurrency.HARD;
			m_menu.m_cheapestHCStoreItem.m_info.cost = 50;
		});
		// The tutorial day is over: the menu's tutorials come next.
		TutorialManager.CompleteTutorial(TutorialManager.eState.TutorialBasics);
	}

	/// <summary>A menu step as the scene holds it (its lists empty, not missing).</summary>
	static TutorialMenuButton MenuStep(string name, TutorialMenuButton.Button button, bool active)
	{
		TutorialMenuButton step = new GameObject(name).AddComponent<TutorialMenuButton>();
		step.m_whichButton = button;
		step.m_scrollToDisable = new UIDraggablePanel[0];
		step.m_buttonsToDisable = new List<UIButton>();
		step.m_watchedButtons = new List<Transform>();
		step.m_arrowsToActivate = new List<GameObject>();
		step.gameObject.SetActive(active);
		return step;
	}

	[Fact]
	public void MenuStepPressedAwardsItsCashMovesTheTutorialOnAndEnablesTheNextStep()
	{
		MakeMenu();
		TutorialMenuButton shopStep = null, itemStep = null;
		GameObject shopTab = null;
		Engine.BuildScene(() =>
		{
			shopTab = MenuTab("ShopTab", "ShopButtonPressed");
			itemStep = MenuStep("BuyItem", TutorialMenuButton.Button.SHOP_SCITEM, false);
			shopStep = MenuStep("OpenShop", TutorialMenuButton.Button.TAB_SHOP, true);
			shopStep.m_completedTutorialState = TutorialManager.eState.TutorialShop_GiveItem;
			shopStep.m_SCawarded = 250;
			shopStep.m_nextTutorial = itemStep;
		});
		Run(0.1f);
		Assert.Same(shopStep, TutorialMenuButton.s_activeTutorial);
		Assert.Equal(250, m_menu.m_menuViewModel.Context.TutorialSCAward);
		int cash = Currency.GetCurrencyAmount(0);

		UICamera.Click(shopTab);
		Run(0.1f);
		Assert.True(m_menu.m_shopPanel.activeSelf);
		Assert.Equal(cash + 250, Currency.GetCurrencyAmount(0));
		Assert.Equal(cash + 250, m_menu.m_menuViewModel.Context.PlayerCoins);
		Assert.Equal(TutorialManager.eState.TutorialEquip, TutorialManager.CurrentState);
		Assert.False(shopStep.gameObject.activeSelf);
		Assert.True(itemStep.gameObject.activeSelf && itemStep.enabled);
		Assert.Same(itemStep, TutorialMenuButton.s_activeTutorial);

		// The profile was saved with the new state.
		Restart();
		Player.SetLocalPlayer();
		Assert.Equal(TutorialManager.eState.TutorialEquip, TutorialManager.CurrentState);
	}

	[Fact]
	public void MenuStepLetsOnlyItsButtonThroughUntilItIsPressed()
	{
		MakeMenu();
		TutorialMenuButton step = null;
		GameObject shopTab = null, deliverTab = null;
		UIButton play = null;
		Engine.BuildScene(() =>
		{
			shopTab = MenuTab("ShopTab", "ShopButtonPressed");
			deliverTab = MenuTab("DeliverTab", "MainMenuButtonPressed");
			play = MenuTab("Play", "PlayButtonPressed").GetComponent<UIButton>();
			step = MenuStep("OpenShop", TutorialMenuButton.Button.TAB_SHOP, true);
			step.m_watchedButtons.Add(shopTab.transform);
			step.m_buttonsToDisable.Add(play);
		});
		Run(0.1f);
		Assert.False(play.isEnabled);
		Assert.True(TutorialMenuButton.CheckTutorialActive(shopTab.transform));
		Assert.False(TutorialMenuButton.CheckTutorialActive(deliverTab.transform));

		// Another tab does not complete it.
		UICamera.Click(deliverTab);
		Run(0.1f);
		Assert.True(step.gameObject.activeSelf);
		Assert.False(TutorialMenuButton.CheckTutorialActive(deliverTab.transform));

		UICamera.Click(shopTab);
		Run(0.1f);
		Assert.False(step.gameObject.activeSelf);
		Assert.Null(TutorialMenuButton.s_activeTutorial);
		Assert.True(play.isEnabled);
		Assert.True(TutorialMenuButton.CheckTutorialActive(deliverTab.transform));
	}
}
