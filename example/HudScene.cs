using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The "HUD" scene, which a day's level and the main menu load additively. Its root (an NGUI root)
/// lives on across level loads (the icons over the level are the day's, on its HUDManager). Under
/// it, on a layer of its own: the UI camera, which draws that layer alone and hands a finger that
/// hits no button to the player's control, and the in-run HUD controller with its view model: the
/// thumb area low on the left of the camera's view, the main HUD with its pause and powerup buttons
/// and the label a picked-up item flies to, the pause panel (resume, main menu, restart, special
/// offer), the exit confirmation (yes, no), the respawn and death upsells (yes, no), the building
/// search (four rooms to tap and a button out), the day's results (AreaTransitionController:
/// collect, Facebook sign-in, the day-end buttons next day, menu, inventory and shop, and three
/// friend faces in the survivor cash reward, hidden until a reward shows them) and the end of the
/// run (EndOfGameController: the tap-through over it, restart, main menu and special offer, the
/// tutorial's main menu, the calendar of thirty days to mark, and the endless reward, hidden, with
/// its OK). Buttons are a collider and the message the code expects. The objects their code plays,
/// fades or copies are set up here (copies from an inactive holder of prefabs); every other object
/// a controller names is a plain child named after its field.
/// </summary>
public static class HudScene
{
	/// <summary>The layer of the UI (the first of a project's own layers).</summary>
	const int UILayer = 8;

	public static void Build()
	{
		GameObject root = new GameObject("HUDRoot");
		// As in NGUI, the HUD's objects lie on a layer of their own (each child takes its parent's),
		// which the UI camera alone draws.
		root.layer = UILayer;
		root.AddComponent<UIRoot>();
		GameObject prefabs = Child(root, "Prefabs");
		prefabs.SetActive(false);

		GameObject go = Child(root, "InGameHUD");
		InGameHUDControl hud = go.AddComponent<InGameHUDControl>();
		HUDViewModel model = go.AddComponent<HUDViewModel>();
		model.View = go.AddComponent<NguiRootContext>();
		model.Model = hud;
		hud.m_HUDViewModel = model;
		// NGUI's camera: orthographic, the screen's height two units, over the root's UI pixels.
		Camera camera = Child(root, "Camera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		camera.nearClipPlane = -10f;
		camera.farClipPlane = 10f;
		camera.cullingMask = 1 << UILayer;
		hud.m_uiCamera = camera.gameObject.AddComponent<UICamera>();
		model.m_thumbAreaLoc = Child(go, "ThumbArea").transform;
		model.m_thumbAreaLoc.localPosition = new Vector3(-420f, -200f, 0f);

		hud.m_mainHUDPanel = Child(go, "MainHUD");
		hud.m_HUDPauseButton = Button(hud.m_mainHUDPanel, "PauseButton", go, "OnMenuButtonPressed");
		Button(hud.m_mainHUDPanel, "PowerupButton", go, "OnPowerupButtonPressed");
		// The label a picked-up item's sprite flies to: its icon punches in.
		hud.m_itemCollectLabel = Child(hud.m_mainHUDPanel, "ItemCollectLabel");
		GameObject icon = Child(hud.m_itemCollectLabel, "Icon");
		icon.AddComponent<UISprite>();
		TweenScale punch = icon.AddComponent<TweenScale>();
		punch.from = new Vector3(0.01f, 0.01f, 1f);
		punch.enabled = false;
		icon.AddComponent<TweenRotation>().enabled = false;
		hud.m_itemCollectPrefab = Child(prefabs, "ItemCollectSprite");
		hud.m_itemCollectPrefab.AddComponent<UISprite>();

		hud.m_pausePanel = Child(go, "Pause");
		hud.m_pausedMissionsPanel = Child(hud.m_pausePanel, "Missions");
		hud.m_pausedEndlessPanel = Child(hud.m_pausePanel, "Endless");
		hud.m_pauseButtons = Child(hud.m_pausePanel, "Buttons");
		Button(hud.m_pauseButtons, "Resume", go, "OnResumeButtonPressed");
		Button(hud.m_pauseButtons, "MainMenu", go, "OnMainMenuButtonPressed");
		Button(hud.m_pauseButtons, "Restart", go, "OnResetButtonPressed");
		Button(hud.m_pauseButtons, "SpecialOffer", go, "OnSpecialOfferPause");
		hud.m_pauseTutorialButtons = Child(hud.m_pausePanel, "TutorialButtons");
		Button(hud.m_pauseTutorialButtons, "Resume", go, "OnResumeButtonPressed");
		hud.m_exitConfirmPanel = Child(go, "ExitConfirm");
		Button(hud.m_exitConfirmPanel, "Yes", go, "OnExitConfirmYesPressed");
		Button(hud.m_exitConfirmPanel, "No", go, "OnExitConfirmNoPressed");

		GoalItemCollectEffect effect = Child(prefabs, "CollectEffect").AddComponent<GoalItemCollectEffect>();
		Child(effect.gameObject, "Label").AddComponent<UILabel>();
		effect.m_cashSprite = Child(effect.gameObject, "Cash");
		effect.m_effectTime = 1.5f;
		hud.m_collectEffectPrefab = effect.gameObject;
		hud.m_goalItemList = Child(go, "GoalItemList");
		for (int i = 0; i < 3; i++)
		{
			Child(Child(hud.m_goalItemList, i.ToString()), "IngredientGroup");
		}
		MeshRenderer ring = Child(go, "HealthRing").AddComponent<MeshRenderer>();
		ring.sharedMaterial = new Material((Shader)null);
		hud.m_healthRing = ring;
		hud.m_respawnUpsellPanel = Animated(Child(go, "RespawnUpsell"), "AreaCompleteAnimEnter", "AreaCompleteAnimExit");
		Button(hud.m_respawnUpsellPanel, "Yes", go, "RespawnUpsellYesButtonPressed");
		Button(hud.m_respawnUpsellPanel, "No", go, "RespawnUpsellNoButtonPressed");
		hud.m_deathUpsellPanel = Animated(Child(go, "DeathUpsell"), "AreaCompleteAnimEnter", "AreaCompleteAnimExit");
		Button(hud.m_deathUpsellPanel, "Yes", go, "DeathUpsellShopButtonPressed");
		Button(hud.m_deathUpsellPanel, "No", go, "DeathUpsellNoButtonPressed");
		hud.m_newDayStartPanel = Animated(Child(go, "NewDayStart"), "AreaCompleteAnimEnter", "AreaCompleteAnimExit");
		hud.m_newDayAnim = hud.m_newDayStartPanel.animation;
		// The building search: rooms to tap, each with the tint its search fades, and a way out.
		hud.m_buildingSearchPanel = Child(go, "BuildingSearch");
		Button(hud.m_buildingSearchPanel, "Leave", go, "EndBuildingSearch");
		hud.m_buildingSearchPanel.SetActive(false);
		Building building = hud.m_buildingSearchPanel.AddComponent<Building>();
		building.m_hvm = model;
		building.m_timeRemaining = 20f;
		building.m_damagePerSecond = 5f;
		building.m_rooms = new List<Room>();
		for (int i = 0; i < 4; i++)
		{
			Room room = Button(hud.m_buildingSearchPanel, "Room" + i, null, "StartSearch").AddComponent<Room>();
			room.m_searchTime = 2f;
			Child(room.gameObject, "Tint").AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			building.m_rooms.Add(room);
		}

		AreaTransitionController results = (hud.m_areaTransitionPanel = Child(go, "AreaTransition")).AddComponent<AreaTransitionController>();
		hud.m_areaTransitionController = results;
		results.m_hudControl = hud;
		results.m_areaTransitionInfoPanel = Animated(Child(results.gameObject, "AreaTransitionInfo"), "AreaCompleteAnimEnter");
		results.m_collectButton = Button(results.gameObject, "CollectButton", results.gameObject, "CollectButtonPressed");
		results.m_collectButton.AddComponent<TweenScale>();
		results.m_fbLoginButton = Button(results.gameObject, "FBLoginButton", results.gameObject, "OnSignIn");
		results.m_dayEndButtons = new[]
		{
			Button(results.gameObject, "NextDayButton", go, "AreaTransitionEnd"),
			Button(results.gameObject, "MenuButton", go, "OnDayEndMenuButtonPressed"),
			Button(results.gameObject, "InventoryButton", go, "OnInventoryButtonPressed"),
			Button(results.gameObject, "ShopButton", go, "OnShopButtonPressed"),
		};
		// One highlight for each rarity of the sheet.
		results.m_itemHighlights = new GameObject[6];
		for (int i = 0; i < results.m_itemHighlights.Length; i++)
		{
			results.m_itemHighlights[i] = Child(results.gameObject, "ItemHighlight" + i);
		}
		// The friends saved show with the survivor cash reward; the reward sequences show or hide
		// each face.
		results.m_currencyReward = Child(results.gameObject, "CurrencyReward");
		results.m_FBFriendFaces = new EOG_FBFriendFace[3];
		for (int i = 0; i < results.m_FBFriendFaces.Length; i++)
		{
			EOG_FBFriendFace face = Child(results.m_currencyReward, "FriendFace" + i).AddComponent<EOG_FBFriendFace>();
			face.gameObject.SetActive(false);
			face.m_friendIndex = i;
			face.m_nameLabel = Child(face.gameObject, "Name").AddComponent<UILabel>();
			face.m_picture = Child(face.gameObject, "Picture").AddComponent<UITexture>();
			face.m_picture.material = new Material((Shader)null);
			results.m_FBFriendFaces[i] = face;
		}

		EndOfGameController end = (hud.m_endOfGamePanel = Child(go, "EndOfGame")).AddComponent<EndOfGameController>();
		results.m_endOfGameControllerHACK = end;
		end.m_HUDViewModel = model;
		end.m_calendarGroup = Animated(Child(end.gameObject, "CalendarGroup"), "CalendarSlam");
		end.m_calendarCompleteStamp = Child(end.gameObject, "CalendarCompleteStamp");
		end.m_calendarCompleteStamp.AddComponent<UIPanel>();
		end.m_levelUpPopupPanel = Child(end.gameObject, "LevelUpPopup");
		end.m_levelUpPopupPanel.AddComponent<UIPanel>();
		end.m_frontClickCollider = Button(end.gameObject, "FrontClickCollider", end.gameObject, "ClickedThrough");
		end.m_frontClickCollider.SetActive(false);
		end.m_buttonGroup = Child(end.gameObject, "ButtonGroup");
		end.m_buttonRestart = Button(end.m_buttonGroup, "Restart", go, "OnResetButtonPressed");
		Button(end.m_buttonGroup, "MainMenu", go, "OnMainMenuButtonPressed");
		Button(end.m_buttonGroup, "SpecialOffer", go, "OnSpecialOfferEOG");
		end.m_tutorialButtonGroup = Child(end.gameObject, "TutorialButtonGroup");
		Button(end.m_tutorialButtonGroup, "MainMenu", go, "OnMainMenuButtonPressed");
		end.m_endlessModeRewardPanel = Animated(Child(end.gameObject, "EndlessModeReward"), "AreaCompleteAnimEnter", "AreaCompleteAnimExit");
		end.m_endlessModeRewardPanel.SetActive(false);
		Button(end.m_endlessModeRewardPanel, "OK", end.gameObject, "EndlessModeOkPressed");
		// The calendar: a checkbox for each day of the month, named from 0, where the day's X goes.
		end.m_calendarPanel = Child(end.gameObject, "Calendar").AddComponent<UIPanel>();
		end.m_calendarButtonGrid = Child(end.m_calendarPanel.gameObject, "CalendarButtonGrid");
		for (int i = 0; i < 30; i++)
		{
			Child(end.m_calendarButtonGrid, i.ToString()).AddComponent<UICheckbox>();
		}
		end.m_dayXAnim = Child(prefabs, "DayXAnim");
		end.m_dustFXPrefab = Child(prefabs, "DustFX");

		Fill(hud);
		Fill(results);
		Fill(end);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.layer = parent.layer;
		return go;
	}

	/// <summary>A tappable button: a collider, and the message sent to target (or itself).</summary>
	static GameObject Button(GameObject parent, string name, GameObject target, string functionName)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = functionName;
		return go;
	}

	/// <summary>The object with an animation of a one-second clip for each name (the day scene's).</summary>
	static GameObject Animated(GameObject go, params string[] clipNames)
	{
		DayScene.AnimationWith(go, clipNames);
		return go;
	}

	/// <summary>Gives each object field the scene left empty a child of its own: a GameObject (one for
	/// an array), or a child holding the named plug-in component (a label, panel, tween, camera...).</summary>
	static void Fill(MonoBehaviour controller)
	{
		foreach (FieldInfo f in controller.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(controller) != null)
			{
				continue;
			}
			string name = f.Name.Substring(2);
			if (f.FieldType == typeof(GameObject))
			{
				f.SetValue(controller, Child(controller.gameObject, name));
			}
			else if (f.FieldType == typeof(GameObject[]))
			{
				f.SetValue(controller, new[] { Child(controller.gameObject, name) });
			}
			else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
			{
				f.SetValue(controller, Child(controller.gameObject, name).AddComponent(f.FieldType));
			}
		}
	}
}
