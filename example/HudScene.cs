using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The "HUD" scene, which a day's level and the main menu load additively. Its root lives on across
/// level loads (the icons over the level are the day's, on its HUDManager). Under it: the in-run
/// HUD controller with its view model, and the panels the HUD switches, among them the building
/// search (four rooms to tap), the day's results (AreaTransitionController, with three friend
/// faces) and the end of the run (EndOfGameController). The objects their code plays, fades or
/// copies are set up here; every other object a controller names is a plain child named after its
/// field.
/// </summary>
public static class HudScene
{
	public static void Build()
	{
		GameObject root = new GameObject("HUDRoot");
		GameObject prefabs = Child(root, "Prefabs");
		prefabs.SetActive(false);

		GameObject go = Child(root, "InGameHUD");
		InGameHUDControl hud = go.AddComponent<InGameHUDControl>();
		HUDViewModel model = go.AddComponent<HUDViewModel>();
		model.View = go.AddComponent<NguiRootContext>();
		model.Model = hud;
		model.m_thumbAreaLoc = Child(go, "ThumbArea").transform;
		hud.m_HUDViewModel = model;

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
		hud.m_deathUpsellPanel = Animated(Child(go, "DeathUpsell"), "AreaCompleteAnimEnter", "AreaCompleteAnimExit");
		hud.m_newDayStartPanel = Animated(Child(go, "NewDayStart"), "AreaCompleteAnimEnter", "AreaCompleteAnimExit");
		hud.m_newDayAnim = hud.m_newDayStartPanel.animation;
		// The building search: rooms to tap, each with the tint its search fades.
		hud.m_buildingSearchPanel = Child(go, "BuildingSearch");
		hud.m_buildingSearchPanel.SetActive(false);
		Building building = hud.m_buildingSearchPanel.AddComponent<Building>();
		building.m_hvm = model;
		building.m_timeRemaining = 20f;
		building.m_damagePerSecond = 5f;
		building.m_rooms = new List<Room>();
		for (int i = 0; i < 4; i++)
		{
			Room room = Child(hud.m_buildingSearchPanel, "Room" + i).AddComponent<Room>();
			room.m_searchTime = 2f;
			Child(room.gameObject, "Tint").AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			UIButtonMessage tap = room.gameObject.AddComponent<UIButtonMessage>();
			tap.target = room.gameObject;
			tap.functionName = "StartSearch";
			building.m_rooms.Add(room);
		}

		AreaTransitionController results = (hud.m_areaTransitionPanel = Child(go, "AreaTransition")).AddComponent<AreaTransitionController>();
		hud.m_areaTransitionController = results;
		results.m_hudControl = hud;
		results.m_areaTransitionInfoPanel = Animated(Child(results.gameObject, "AreaTransitionInfo"), "AreaCompleteAnimEnter");
		results.m_collectButton = Child(results.gameObject, "CollectButton");
		results.m_collectButton.AddComponent<TweenScale>();
		// One highlight for each rarity of the sheet.
		results.m_itemHighlights = new GameObject[6];
		for (int i = 0; i < results.m_itemHighlights.Length; i++)
		{
			results.m_itemHighlights[i] = Child(results.gameObject, "ItemHighlight" + i);
		}
		results.m_FBFriendFaces = new EOG_FBFriendFace[3];
		for (int i = 0; i < results.m_FBFriendFaces.Length; i++)
		{
			EOG_FBFriendFace face = Child(results.gameObject, "FriendFace" + i).AddComponent<EOG_FBFriendFace>();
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

		Fill(hud);
		Fill(results);
		Fill(end);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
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
