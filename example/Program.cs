using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part. It sets the data folder (GAME_DATA_DIR, or a folder under the
/// system temp folder, so a second start finds the profile of the first), builds the splash scene's
/// objects, tells the engine which scenes it can build and runs the frame loop until the boot is
/// over. The log goes to standard output as it is written.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-start"));
		}
		Engine.Reset();
		Console.WriteLine("Data folder: " + Application.persistentDataPath);

		Engine.SceneLoader = SceneFor;

		// "--past-tutorial": the saved profile's tutorial is marked done before the boot, through the
		// project's own debug call, as if it had been played through.
		if (Array.IndexOf(args, "--past-tutorial") >= 0)
		{
			LANBEVO_GameInfo.StaticInitialize();
			Engine.Run(1f);
			TutorialManager.DebugSetState(TutorialManager.eState.Complete);
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.SaveData();
		}

		BuildSplash();

		for (float t = 0f; t < 60f && (SplashScreen.s_isUp || t < 1f); t += 1f / 30f)
		{
			Engine.Step(1f / 30f);
		}
		Engine.Run(1f);
		Console.WriteLine("Boot over; loaded scene: '" + Application.loadedLevelName + "'");
		if (MainMenuControl.Exists())
		{
			Console.WriteLine("Main menu up: " + MainMenuControl.Instance.IsActive);
		}

		// A day the boot went on into (not the one the menu loads behind it): the player comes in and runs.
		else if (LevelSetup.Exists())
		{
			Engine.Run(5f);
			LevelSetup level = LevelSetup.Instance;
			Console.WriteLine("Day live: " + level.IsLevelLive + ", player in control: " + level.HasControl + ", at " + level.GetVIP(0).transform.position + ", level time " + level.m_LevelTimer.ToString("0.0") + " s");

			// In the tutorial: the step the player is on, once its panel has come up.
			Func<TutorialWithPanel> panelUp = () => Array.Find((TutorialWithPanel[])UnityEngine.Object.FindObjectsOfType(typeof(TutorialWithPanel)), s => s.m_tutorialPanel.activeSelf);
			for (float t = 0f; t < 5f && level.m_isTutorial && panelUp() == null; t += 1f / 30f)
			{
				Engine.Step(1f / 30f);
			}
			foreach (TutorialBase step in UnityEngine.Object.FindObjectsOfType(typeof(TutorialBase)))
			{
				Console.WriteLine("Tutorial step: " + step.name + (step == panelUp() ? ", its panel up" : ""));
			}
		}
		return 0;
	}

	/// <summary>The splash scene: the splash screen with its Continue button and loading indicator.</summary>
	public static SplashScreen BuildSplash()
	{
		SplashScreen splash = null;
		Engine.BuildScene(() =>
		{
			splash = new GameObject("SplashScreen").AddComponent<SplashScreen>();
			splash.m_ContinueButton = new GameObject("ContinueButton").AddComponent<UIButton>();
			splash.m_loading = new GameObject("Loading");
		});
		return splash;
	}

	/// <summary>
	/// The scenes the start can build: the empty scene the levels are switched through, which holds
	/// nothing, a day's level (the map of the level sheet and the endless level), the tutorial's
	/// day, the main menu, and the HUD that a day and the main menu load additively.
	/// </summary>
	public static Action SceneFor(string scene)
	{
		if (scene == "empty") return () => { };
		if (scene == "City" || scene == "Endless") return () => DayScene.Build(false);
		if (scene == "Tutorial") return TutorialScene.Build;
		if (scene == "MainMenu") return MainMenuScene.Build;
		if (scene == "HUD") return HudScene.Build;
		return null;
	}
}
