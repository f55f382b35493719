using System.Collections.Generic;
using UnityEngine;
using static DayScene;

/// <summary>
/// The "Tutorial" scene, a new player's first day: the day's level as a tutorial (DayScene) and the
/// chain of steps the player is led through, each starting the next once it is done; only the first
/// is active when the scene loads. The player comes in running south. Past z 45 the finger panel
/// shows how to steer; the step is done once the player reaches x 45, or five seconds after the
/// player first steers. The toppings panel then lays out the day's toppings, one a unit at x 30, z 50-40, for the
/// ten the tutorial asks for; once all are picked up the delivery panel opens the delivery point at
/// z 32; two seconds after the delivery the zombies come, and their panel opens the exit the player
/// came in by, which ends the day. A death brings the player back in the middle of the day, and the
/// zombies come again.
/// </summary>
public static class TutorialScene
{
	public static void Build()
	{
		DayScene.Build(true);
		PizzaSpawnManager spawns = (PizzaSpawnManager)Object.FindObjectOfType(typeof(PizzaSpawnManager));
		spawns.m_spaceBetween = 1f;
		GameObject root = new GameObject("Tutorial");

		TutorialZombies zombies = Step<TutorialZombies>(root, "Zombies", null);
		zombies.m_zombieSpawnLocations = new List<Transform> { At(Child(root, "ZombieSpawn1"), 20, 20).transform, At(Child(root, "ZombieSpawn2"), 40, 20).transform };
		zombies.m_target = zombies.m_zombieSpawnLocations[0];
		zombies.m_respawnTransform = At(Child(root, "Respawn"), 30, 30).transform;
		zombies.m_respawnTutorial = zombies;
		zombies.m_exit = GameObject.Find("Exit");

		TutorialDeliverPizza delivery = Step<TutorialDeliverPizza>(root, "DeliverPizza", zombies);
		delivery.m_deliveryLocation = (DeliveryLocation)Object.FindObjectOfType(typeof(DeliveryLocation));
		delivery.m_deliveryAnim = AnimationWith(Child(delivery.m_tutorialPanel, "FakeDelivery"), "FakeDelivery");

		TutorialPickupToppings toppings = Step<TutorialPickupToppings>(root, "PickupToppings", delivery);
		toppings.m_toppingBunch = new[] { (ToppingBunch)Object.FindObjectOfType(typeof(ToppingBunch)) };

		TutorialFollowFinger follow = Step<TutorialFollowFinger>(root, "FollowFinger", toppings);
		Trigger<BoxCollider>(At(follow.gameObject, 45, 30)).size = new Vector3(1, 4, 60);
		follow.m_letPlayerRunTime = 5f;
		follow.m_fakeFinger = Child(follow.m_tutorialPanel, "FakeFinger").transform;
		follow.m_fakeFinger.gameObject.AddComponent<UISprite>();
		follow.m_fakeFingerAnim = AnimationWith(Child(follow.m_tutorialPanel, "FakeFinger"), "FakeFinger");
		follow.m_fakeJoypadAnim = AnimationWith(Child(follow.m_tutorialPanel, "FakeJoypad"), "JoystickRotate");
		follow.m_fakePlayer = Child(follow.m_tutorialPanel, "FakePlayer").transform;

		TutorialTrigger runIn = Step<TutorialTrigger>(root, "RunIn", follow);
		Trigger<BoxCollider>(At(runIn.gameObject, 30, 45)).size = new Vector3(60, 4, 1);
		runIn.gameObject.SetActive(true);
	}

	/// <summary>A step, inactive until the one before it is done; a panel step's panel is a child
	/// (it moves to the HUD's pause panel when the step starts).</summary>
	public static T Step<T>(GameObject root, string name, TutorialBase next) where T : TutorialBase
	{
		GameObject go = Child(root, name);
		go.SetActive(false);
		T step = go.AddComponent<T>();
		step.m_nextTutorial = next;
		TutorialWithPanel withPanel = step as TutorialWithPanel;
		if (withPanel != null)
		{
			withPanel.m_tutorialPanel = Child(go, name + "Panel");
			withPanel.m_tutorialPanel.SetActive(false);
		}
		return step;
	}
}
