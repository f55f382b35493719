using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>The framework's services: ads, analytics, config, leaderboards, achievements, Facebook,
/// banner, intro sequence, global VFX, version check and platform filters.</summary>
public class FrameworkTests : GameTest
{
	[Fact]
	public void AdManagerPicksAWeightedUnitKeepsItsSkipCountAndShowsNothingAfterDisableAds()
	{
		JALVANEXAdManager ads = AutoCreatedSingleton<JALVANEXAdManager>.Instance;
		List<string> shown = new List<string>();
		ads.SetLocations(new[] { "MainMenu" }, new[] { 1 });
		// Weight 0 is never picked, so every show is the weight-1 interstitial.
		ads.AddUnit("MainMenu", "Unweighted", null, u => shown.Add(u.m_adName), u => { }, 0f);
		ads.AddUnit("MainMenu", "Interstitial", null, u => shown.Add(u.m_adName), u => { }, 1f);

		for (int i = 0; i < 4; ++i)
		{
			ads.ShowAd("MainMenu", true);
		}
		// Four calls give two shows, alternating with skipped calls, under the location's count of
		// 1.
		Assert.Equal(new[] { "Interstitial", "Interstitial" }, shown);
		Assert.True(ads.IsShowing("MainMenu"));

		ads.DisableAds();
		ads.ShowAd("MainMenu", true);
		ads.ShowAd("MainMenu", true);
		// After DisableAds neither call shows, whatever the skip count.
		Assert.Equal(2, shown.Count);
	}

	[Fact]
	public void AdRequesterShowsItsAdWhileItsObjectIsActive()
	{
		JALVANEXAdManager ads = AutoCreatedSingleton<JALVANEXAdManager>.Instance;
		List<string> calls = new List<string>();
		// No counts are given here, and the requester's first request shows at once.
		ads.SetLocations(new[] { "EndOfDay" }, null);
		ads.AddUnit("EndOfDay", "Banner", null, u => calls.Add("show"), u => calls.Add("hide"), 1f);

		GameObject panel = null;
		Engine.BuildScene(() =>
		{
			panel = new GameObject("EndOfDayPanel");
			panel.AddComponent<JALVANEXAdRequester>().m_adLocation = "EndOfDay";
		});
		Run(0.1f);
		Assert.True(ads.IsShowing("EndOfDay"));

		// Deactivating the panel hides the ad straight away, with no Run needed.
		panel.SetActive(false);
		Assert.Equal(new[] { "show", "hide" }, calls);
		Assert.False(ads.IsShowing("EndOfDay"));
	}

	[Fact]
	public void AnalyticsEventsReachFlurryWithTheirParametersAndALevelsTimedEventEnds()
	{
		JALVANEXAnalytics.StartSession("key");
		JALVANEXAnalytics.OnLevelStart("3", new Dictionary<string, string> { { "mode", "endless" } });
		Run(1f);
		// The second of Run lies between start and end. The beat adds result=win to the parameters
		// passed in.
		JALVANEXAnalytics.OnLevelBeat(new Dictionary<string, string> { { "score", "120" } });

		// Order matters: the timed event for level 3 ends before its LevelEnd is logged.
		Assert.Equal(new[]
		{
			"onStartSession",
			"logEvent Game.PlayLevel_3 {mode=endless}",
			"endTimedEvent Game.PlayLevel_3",
			"logEvent Game.LevelEnd_3 {score=120, result=win}",
		}, FlurryAndroid.Calls);
	}

	[Fact]
	public void JsonConfigFromAFileUrlReachesItsListenerAndAFailedDownloadUsesTheFallback()
	{
		JALVANEXConfigJSON cfg = null;
		Engine.BuildScene(() =>
		{
			cfg = new GameObject("Config").AddComponent<JALVANEXConfigJSON>();
			// Loaded before any download, so the fallback is at hand when one fails.
			cfg.m_fallbackCfg = Resources.Load("ConfigFallback", typeof(TextAsset)) as TextAsset;
		});
		List<Dictionary<string, object>> heard = new List<Dictionary<string, object>>();
		cfg.RegisterForUpdates(c => heard.Add(c.GetData()));

		string path = Path.Combine(DataDir, "cfg.json");
		File.WriteAllText(path, "{\"otherIAP\": [\"com.example.pack\"], \"analytics\": {\"bUseSwrve\": 0.0}}");
		cfg.DownloadCfg("file://" + path);
		Run(0.1f);
		// One notice for each download.
		Assert.Single(heard);
		Assert.Equal("com.example.pack", ((List<object>)heard[0]["otherIAP"])[0]);

		cfg.DownloadCfg("file://" + Path.Combine(DataDir, "missing.json"));
		Run(0.1f);
		Assert.Equal(2, heard.Count);
		// The failed download hands the listener the fallback's data, which has analytics but no
		// otherIAP.
		Assert.False(heard[1].ContainsKey("otherIAP"));
		Assert.True(heard[1].ContainsKey("analytics"));
	}

	[Fact]
	public void LeaderboardsMergeTheOnlineScoresInOrderWithThePlayersBestAndGiveTheRecordsAroundHim()
	{
		Engine.Online = true;
		new GameObject("GameCircle").AddComponent<GameCircleManager>();
		JALVANEXLeaderboards boards = Singleton<JALVANEXLeaderboards>.Instance;
		boards.SubmitHighScore("EndlessLB", 600);
		AGSLeaderboard online = new AGSLeaderboard { id = "EndlessLB" };
		foreach (string player in new[] { "ann", "me", "bob", "cat" })
		{
			// Scores drop by 200 in list order: ann 900, me 700, bob 500 and cat 300, at ranks 1
			// to 4.
			online.scores.Add(new AGSScore { playerAlias = player, scoreValue = 900 - 200 * online.scores.Count, rank = online.scores.Count + 1 });
		}
		AGSLeaderboardsClient.SimulatedLeaderboards = new List<AGSLeaderboard> { online };
		// Signing in as me makes the online 700 row the player's.
		AGSClient.SimulateSignIn("me");
		Run(0.1f);

		// A score submitted while the board is being fetched: each reports its own end.
		bool updated = false, submitted = false;
		boards.m_UpdatesDone += () => updated = true;
		boards.m_SubmitsDone += () => submitted = true;
		// The fetch starts before the submit, and both finish within the same Run.
		boards.CombineLeaderboards("EndlessLB", true);
		boards.SubmitHighScore("EndlessLB", 600);
		Run(0.1f);

		Assert.True(updated);
		Assert.True(submitted);
		// The online 700 beats the local 600, so it becomes the best score and heads the history.
		Assert.Equal(700, boards.GetMyHighscore("EndlessLB"));
		Assert.Equal(new[] { 700, 600 }, boards.GetHighScoresHistory("EndlessLB").Take(2));
		// Three rows around me at rank 2: one above and one below.
		Assert.Equal(new[] { "ann", "me", "bob" }, boards.GetNAroundMe("EndlessLB", 3).Select(r => r.displayName));
	}

	[Fact]
	public void ASubmittedScoreEntersTheLocalTopFive()
	{
		JALVANEXLeaderboards boards = Singleton<JALVANEXLeaderboards>.Instance;
		// Six scores go in, and only the best five are kept: 90, 70, 50, 30, 20.
		foreach (int score in new[] { 50, 90, 70, 10, 30, 20 })
		{
			boards.SubmitHighScore("EndlessLB", score);
		}
		// 80 enters in second place and pushes 20 out.
		boards.SubmitHighScore("EndlessLB", 80);

		Assert.Equal(new[] { 90, 80, 70, 50, 30 }, boards.GetHighScoresHistory("EndlessLB"));
		Assert.Equal(90, boards.GetMyHighscore("EndlessLB"));
	}

	[Fact]
	public void AnAchievementUnlocksAtItsThresholdAndTheTrackerListsIt()
	{
		JALVANEXAchievements.AchievementDef delivered = new JALVANEXAchievements.AchievementDef("Pizza Pro", "Deliver 3 pizzas", 10, 0, 3);
		// The tracker is created first, so it exists to record the unlock.
		Singleton<JALVANEXAchievementTracker>.CreateInstance();

		// The threshold is 3. Adding 2 falls short, the next 1 unlocks, and a further add returns
		// false because it is already unlocked.
		Assert.False(delivered.Add(2));
		Assert.Empty(Singleton<JALVANEXAchievementTracker>.Instance.GetRecentlyAchieved());
		Assert.True(delivered.Add(1));
		Assert.False(delivered.Add(1));

		Assert.True(delivered.IsUnlocked());
		Assert.Equal(new[] { delivered }, Singleton<JALVANEXAchievementTracker>.Instance.GetRecentlyAchieved());
	}

	[Fact]
	public void AFailedFacebookLoginLeavesThePlayerLoggedOutAndTellsTheCaller()
	{
		JALVANEXFacebook fb = AutoCreatedSingleton<JALVANEXFacebook>.Instance;
		fb.Init("app");
		bool? loggedIn = null;
		string message = null;

		// True only says the login request started; its failure comes through the callback, after
		// a frame.
		Assert.True(fb.LoginWithRequestedPermissions((ok, msg) => { loggedIn = ok; message = msg; }, "public_profile,email"));
		Run(0.1f);

		Assert.False(loggedIn);
		Assert.False(string.IsNullOrEmpty(message));
		Assert.False(fb.IsLoggedIn());
		Assert.Null(fb.CurrentUser);
	}

	[Fact]
	public void BannerRotatesTheImagesOfItsKeyValueConfigOnTime()
	{
		string path = Path.Combine(DataDir, "banner.txt");
		// Each line maps an image to a tap destination; those destinations are read back from the
		// log in order.
		File.WriteAllText(path, "banner_store.png=store\nbanner_like.png=https://example.com/like?src=banner\nbanner_duplex.png=adduplex\n");
		bool duplex = false;
		// Captures the bridge call so the duplex ad can be checked here. It is cleared at the end
		// so later tests do not reach this lambda.
		JALVANEXMetroBridge._ShowBannerAdDuplex = show => duplex = show;
		JALVANEXBanner.ShowBanner(true);
		JALVANEXBanner.Instance.DownloadSimpleCfg("file://" + path);

		Run(1f);
		Assert.Equal(new[] { "store" }, BannerShown());
		// One image at 1 s and still one at 19 s, so the first turn lasts more than 18 s.
		Run(18f);
		Assert.Single(BannerShown());
		Run(2f);
		// Hidden and shown again past its turn, it moves on to the duplex ad, shown in its place.
		Run(16f);
		JALVANEXBanner.ShowBanner(false);
		JALVANEXBanner.ShowBanner(true);
		Assert.True(duplex);
		// The duplex turn hands the space to the bridge and deactivates the banner object.
		Assert.False(JALVANEXBanner.Instance.gameObject.activeSelf);
		// Shown again, it takes the duplex ad's place and goes round to the first ad.
		JALVANEXBanner.ShowBanner(true);
		Assert.False(duplex);
		Run(21f);
		// The final log holds each destination once in config order, then store again.
		Assert.Equal(new[] { "store", "https://example.com/like?src=banner", "adduplex", "store" }, BannerShown());
		JALVANEXMetroBridge._ShowBannerAdDuplex = null;
	}

	[Fact]
	public void ABannerImageStillLoadingWhenTheNextIsDueGivesUpItsStream()
	{
		// A server on this machine that takes each request and never answers.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		// Port 0 lets the system pick a free port, read back here for the image URLs.
		string host = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port;
		// Kept open so that each download stays pending instead of failing.
		ConcurrentQueue<TcpClient> open = new ConcurrentQueue<TcpClient>(); // kept, so no request is closed
		ConcurrentQueue<string> asked = new ConcurrentQueue<string>();
		Task.Run(() =>
		{
			while (true)
			{
				TcpClient client = server.AcceptTcpClient();
				open.Enqueue(client);
				// The request path is the second word of the request line.
				asked.Enqueue(new StreamReader(client.GetStream()).ReadLine().Split(' ')[1]);
			}
		});
		string path = Path.Combine(DataDir, "banner.txt");
		File.WriteAllText(path, host + "/a.png=store\n" + host + "/b.png=store\n" + host + "/c.png=store\n");
		JALVANEXBanner.ShowBanner(true);
		JALVANEXBanner.Instance.DownloadSimpleCfg("file://" + path);

		// Two downloads run at once; a and b, each cut off by the next, leave room for c.
		Run(41f);
		// Run only advances simulated time, so this waits up to five real seconds for the socket
		// thread to see the third request.
		for (int i = 0; i < 50 && !asked.Contains("/c.png"); i++)
			Thread.Sleep(100);
		// Sorted, since the accepting thread may take requests in any order.
		Assert.Equal(new[] { "/a.png", "/b.png", "/c.png" }, asked.OrderBy(p => p));
		server.Stop();
	}

	static IEnumerable<string> BannerShown()
	{
		// Only events with an empty loc match; the rest of each entry up to the closing brace is
		// the destination.
		const string prefix = "logEvent JALVANEXBannerShown {loc=, dest=";
		return FlurryAndroid.Calls.Where(c => c.StartsWith(prefix)).Select(c => c.Substring(prefix.Length).TrimEnd('}')).ToList();
	}

	[Fact]
	public void IntroSequenceSwitchesItsObjectsOnAtTheirTimes()
	{
		GameObject hud = null, keg = null;
		Engine.BuildScene(() =>
		{
			hud = new GameObject("HUD");
			keg = new GameObject("Keg");
			JALVANEXIntroSequence seq = new GameObject("Intro").AddComponent<JALVANEXIntroSequence>();
			seq.m_eventObjs.AddRange(new[] { keg, hud });
			// Objects and times pair by index: keg at 2 s, hud at 1 s.
			seq.m_eventTimes.AddRange(new[] { 2f, 1f });
		});

		Run(0.5f);
		// Both start off and stay off until their time.
		Assert.False(hud.activeSelf);
		Assert.False(keg.activeSelf);
		Run(1f);
		Assert.True(hud.activeSelf);
		Assert.False(keg.activeSelf);
		Run(1f);
		Assert.True(keg.activeSelf);
		// After the last object the sequence turns itself off.
		Assert.False(JALVANEXIntroSequence.Instance.enabled);
	}

	[Fact]
	public void GlobalVfxSpawnsUnderTheContainerAndRemovesItselfWhenItsParticlesAreDone()
	{
		// The level is under way, so the effect counts as spawned during it.
		AutoCreatedSingleton<JALVANEXLevelResetManager>.CreateInstance();
		Run(0.1f);
		GameObject prefab = new GameObject("Sparks");
		ParticleSystem particles = prefab.AddComponent<ParticleSystem>();
		particles.loop = false;
		particles.duration = 1f;
		// Not looping, the effect ends after its duration of 1 s plus a lifetime of 0.5 s, 1.5 s
		// after spawning.
		particles.startLifetime = 0.5f;

		GameObject vfx = JALVANEXGlobalVFXContainer.SpawnGlobalVFX(prefab, new Vector3(1f, 2f, 3f), Quaternion.identity);
		Assert.Equal(JALVANEXGlobalVFXContainer.Instance.transform, vfx.transform.parent);
		Assert.Equal(new Vector3(1f, 2f, 3f), vfx.transform.position);

		Run(1.4f);
		// Compared with == rather than Assert.Null, since a destroyed object reads as null through
		// Unity's equality without being a null reference.
		Assert.True(vfx != null);
		Run(0.2f);
		// At 1.4 s the effect is still there, and 0.2 s more takes it past 1.5 s.
		Assert.True(vfx == null);
	}

	[Fact]
	public void CompareVersionsIsTrueOnlyForANewerVersionThanTheInstalledOne()
	{
		// The installed package is 1.0.0.
		Assert.True(JALVANEXMiscTools.CompareVersions("1.0.1"));
		// A version with fewer parts but a higher second part still counts as newer.
		Assert.True(JALVANEXMiscTools.CompareVersions("1.10"));
		// An equal version is not newer.
		Assert.False(JALVANEXMiscTools.CompareVersions("1.0.0"));
		Assert.False(JALVANEXMiscTools.CompareVersions("0.9.9"));
	}

	[Fact]
	public void PlatformHandlerRemovesAnObjectFilteredOutForThisBuild()
	{
		GameObject amazonOnly = null, notOnGooglePlay = null, everywhere = null;
		Engine.BuildScene(() =>
		{
			amazonOnly = new GameObject("AmazonOnly");
			// Switched off for Android, and the assert below shows this build removes it.
			amazonOnly.AddComponent<JALVANEXPlatformHandler>().m_Android = false;
			notOnGooglePlay = new GameObject("NotOnGooglePlay");
			// The destroy filter matches this build's disttag, so the object is removed.
			notOnGooglePlay.AddComponent<JALVANEXPlatformHandler>().m_destroyFilters = new[] { new JALVANEXPlatformHandler.Filter { m_key = "disttag", m_value = "gp" } };
			everywhere = new GameObject("Everywhere");
			// The keep filter leaves this object in place.
			everywhere.AddComponent<JALVANEXPlatformHandler>().m_keepFilters = new[] { new JALVANEXPlatformHandler.Filter { m_key = "disttag", m_value = "!^" } };
		});
		// The filters act during the first frame after the scene is built.
		Run(0.1f);

		Assert.True(amazonOnly == null);
		Assert.True(notOnGooglePlay == null);
		Assert.True(everywhere != null);
	}
}
