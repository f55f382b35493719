using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The menus' jobs: tabs and Back, play, store, inventory, options, bindings, offers, pause,
/// the news ticker and the exit alert.</summary>
public class MenuTests : GameTest
{
	/// <summary>A text asset read by Resources.Load from a file of this test's data folder.</summary>
	TextAsset Text(string name, string text)
	{
		string original = Engine.ResourcesPath;
		Engine.ResourcesPath = Path.Combine(DataDir, "Resources");
		Directory.CreateDirectory(Engine.ResourcesPath);
		File.WriteAllText(Path.Combine(Engine.ResourcesPath, name + ".txt"), text);
		try { return (TextAsset)Resources.Load(name, typeof(TextAsset)); }
		finally { Engine.ResourcesPath = original; }
	}

	/// <summary>A tappable button under parent that sends function to target; a toggle button
	/// flips its checkbox first.</summary>
	static GameObject Button(string name, GameObject parent, GameObject target, string function, bool toggle = false)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<BoxCollider>();
		if (toggle) go.AddComponent<UICheckbox>();
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return go;
	}

	readonly List<string> m_exceptions = new List<string>();

	/// <summary>A profile past the tutorial, booted from the splash into the main menu (the HUD and
	/// the day's level that the menu loads behind it are empty here); the exceptions logged on the
	/// way are kept.</summary>
	MainMenuControl BootToMenu()
	{
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) m_exceptions.Add(text); });
		Engine.SceneLoader = scene => scene == "MainMenu" ? MainMenuScene.Build : () => { };
		LANBEVO_GameInfo.StaticInitialize();
		Run(1f);
		TutorialManager.DebugSetState(TutorialManager.eState.Complete);
		Engine.BuildScene(() =>
		{
			SplashScreen splash = new GameObject("SplashScreen").AddComponent<SplashScreen>();
			splash.m_ContinueButton = new GameObject("ContinueButton").AddComponent<UIButton>();
			splash.m_loading = new GameObject("Loading");
		});
		Run(3f);
		return MainMenuControl.Instance;
	}

	[Fact]
	public void ProfilePastTheTutorialBootsToTheMainMenu()
	{
		MainMenuControl menu = BootToMenu();
		Assert.True(menu.m_mainTitlePanel.activeInHierarchy);
		Assert.True(m_exceptions.Count == 0, string.Join("\n", m_exceptions));
	}

	[Fact]
	public void OptionsButtonsToggleMusicAndSound()
	{
		GameObject music = null, sound = null;
		Engine.BuildScene(() =>
		{
			OptionsControlUI options = new GameObject("Options").AddComponent<OptionsControlUI>();
			music = Button("Music", options.gameObject, options.gameObject, "MusicButtonToggle", true);
			sound = Button("Sound", options.gameObject, options.gameObject, "SoundButtonToggle", true);
			options.m_musicButton = music;
			options.m_soundButton = sound;
		});
		Run(0.1f);
		Assert.True(music.GetComponent<UICheckbox>().isChecked);

		UICamera.Click(music);
		Assert.False(OptionsHandler.IsMusicOn);
		Assert.False(music.GetComponent<UICheckbox>().isChecked);
		Assert.True(OptionsHandler.IsSFXOn);

		UICamera.Click(sound);
		Assert.False(OptionsHandler.IsSFXOn);
		Assert.False(sound.GetComponent<UICheckbox>().isChecked);

		UICamera.Click(music);
		Assert.True(OptionsHandler.IsMusicOn);
		Assert.True(music.GetComponent<UICheckbox>().isChecked);
		Assert.Equal(1, PlayerPrefs.GetInt("music", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("sfx", -1));
	}

	[Fact]
	public void PauseStopsTheGameClockAndTheAudio()
	{
		AudioSource music = null;
		Engine.BuildScene(() =>
		{
			GameObject go = new GameObject("Music");
			music = go.AddComponent<AudioSource>();
			music.clip = AudioClip.Create("Theme", 44100 * 60, 1, 44100, false, false);
			music.loop = true;
			go.AddComponent<AudioSourceExtras>().m_SoundType = AudioSourceExtras.eType.MUSIC;
		});
		Run(0.5f);
		Assert.True(music.isPlaying);

		PauseHandler.PauseGame();
		float paused = Time.time;
		Run(1f);
		Assert.Equal(paused, Time.time);
		Assert.False(music.isPlaying);

		PauseHandler.UnpauseGame();
		Run(0.5f);
		Assert.True(Time.time > paused);
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void NewsTickerScrollsItsMessagesInTurn()
	{
		UILabel label = null;
		TextAsset bulletins = Text("Bulletins", "First news\n\"Second news\"");
		Engine.BuildScene(() =>
		{
			Transform track = new GameObject("Ticker").transform;
			Transform left = new GameObject("Left").transform;
			left.parent = track;
			left.localPosition = new Vector3(-100f, 0f, 0f);
			Transform right = new GameObject("Right").transform;
			right.parent = track;
			right.localPosition = new Vector3(100f, 0f, 0f);
			GameObject news = new GameObject("News");
			news.transform.parent = track;
			label = news.AddComponent<UILabel>();
			BulletinLabel ticker = news.AddComponent<BulletinLabel>();
			ticker.m_bulletins = bulletins;
			ticker.m_leftmost = left;
			ticker.m_rightmost = right;
			ticker.m_scrollRate = 420f;
			ticker.m_xPerCharacter = 0f;
		});
		Run(0.1f);
		// The ticker starts when its panel is opened.
		label.gameObject.SetActive(false);
		label.gameObject.SetActive(true);
		Assert.Equal("First news", label.text);
		Run(0.5f);
		Assert.InRange(label.transform.localPosition.x, -10f, 10f);
		Run(0.6f);
		Assert.Equal("Second news", label.text);
		Run(1f);
		Assert.Equal("First news", label.text);
	}
}
