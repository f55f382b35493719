/*
 * Tests the framework services every level relies on. These are the level reset manager, which
 * restores moved and self-removed objects and removes ones spawned later; the object pool and its
 * pool-safe pointers; A/B values reaching listeners and scene components; the transform and UV
 * animators; and the cached URL fetcher with its file hash check. Scenes are built with
 * Engine.BuildScene and advanced with Run, so each assertion reads state after a fixed amount of
 * played time. PoolSpawnCounter is the pooled prefab's script, letting the pool tests count
 * forwarded OnPoolSpawn calls.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>A pooled script that counts the OnPoolSpawn calls its pool member forwards.</summary>
public class PoolSpawnCounter : MonoBehaviour, JALVANEXGameObjectPoolReceiver
{
	/// <summary>
	/// Counts OnPoolSpawn calls; the pool test expects 2 after the same object has been handed out
	/// twice.
	/// </summary>
	public int m_spawns;
	public void OnPoolSpawn() { m_spawns++; }
}

/// <summary>The framework's foundation jobs: level reset, pools, A/B data, effects, the download cache.</summary>
public class FoundationTests : GameTest
{
	static JALVANEXLevelResetManager ResetManager { get { return AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance; } }

	[Fact]
	public void LevelResetPutsBackMovedObjectsRemovesSpawnedOnesAndNotifies()
	{
		AnimateXF mover = null;
		Engine.BuildScene(() =>
		{
			mover = new GameObject("Door").AddComponent<AnimateXF>();
			mover.m_translateSpeeds = new Vector3(1f, 0f, 0f);
			mover.m_animTime = 1f;
		});
		// Two seconds at 1 unit per second with an m_animTime of 1 leave the door near x = 1 and
		// its animator disabled, so the reset must both move it back and re-enable it.
		Run(2f);
		Assert.True(ResetManager.LevelStarted);
		Assert.InRange(mover.transform.position.x, 0.9f, 1.1f);
		Assert.False(mover.enabled);

		// Made after the level started, unlike the door built with the scene; after the reset this
		// object is destroyed rather than restored.
		GameObject spawned = new GameObject("Zombie");
		spawned.AddComponent<JALVANEXResetable>();
		Run(0.1f);

		ResetManager.Reset();
		// Position and enabled state are back at once, while the spawned object is only gone after
		// frames have played.
		Assert.Equal(0f, mover.transform.position.x);
		Assert.True(mover.enabled);
		Run(2f);
		Assert.True(spawned == null);
		Assert.InRange(mover.transform.position.x, 0.9f, 1.1f);
		Assert.False(mover.enabled);
	}

	[Fact]
	public void LevelObjectThatRemovedItselfComesBackAtResetWithItsCountdown()
	{
		SelfDestruct fx = null;
		Engine.BuildScene(() =>
		{
			fx = new GameObject("Barrel").AddComponent<SelfDestruct>();
			fx.m_deathTime = 1f;
		});
		// At 1.5 s the one-second countdown has run out; the object is deactivated, not destroyed,
		// which is what lets the reset bring it back.
		Run(1.5f);
		Assert.False(fx.gameObject.activeSelf);
		Assert.False(fx == null);

		ResetManager.Reset();
		Run(0.5f);
		Assert.True(fx.gameObject.activeSelf);
		// Half a second after the reset it is active again, and one more second passes its
		// restarted one-second countdown.
		Run(1f);
		Assert.False(fx.gameObject.activeSelf);
	}

	JALVANEXGameObjectPool MakePool()
	{
		JALVANEXGameObjectPool pool = null;
		Engine.BuildScene(() =>
		{
			GameObject prefab = new GameObject("Spit");
			prefab.SetActive(false);
			prefab.AddComponent<PoolSpawnCounter>();
			pool = new GameObject("Pools").AddComponent<JALVANEXGameObjectPool>();
			pool.m_prefab = prefab;
			// A single pooled instance, so the object returned is the one handed out again.
			pool.m_initialPoolSize = 1;
		});
		return pool;
	}

	[Fact]
	public void PoolHandsAReturnedObjectOutAgainAndTellsItOnPoolSpawn()
	{
		JALVANEXGameObjectPool pool = MakePool();
		GameObject first = pool.SpawnObject(new Vector3(1f, 0f, 0f));
		Run(0.1f);
		pool.ReturnObject(first);
		Assert.False(first.activeSelf);
		Assert.True(pool.PoolFull);

		GameObject again = pool.SpawnObject(new Vector3(5f, 0f, 0f));
		Assert.Same(first, again);
		Assert.True(again.activeInHierarchy);
		Assert.Equal(5f, again.transform.position.x, 3);
		// Two spawns give two OnPoolSpawn calls forwarded by the pool member and a LifeStamp of 2,
		// one per life.
		Assert.Equal(2, again.GetComponent<PoolSpawnCounter>().m_spawns);
		Assert.Equal(2, again.GetComponent<JALVANEXGameObjectPoolMember>().LifeStamp);
	}

	[Fact]
	public void PoolSafePointerFromAnEarlierLifeIsStale()
	{
		JALVANEXGameObjectPool pool = MakePool();
		PoolSpawnCounter counter = pool.SpawnObject(Vector3.zero).GetComponent<PoolSpawnCounter>();
		// The conversion from the component captures the object's current life, and the
		// comparisons below check against that life.
		JALVANEXPoolSafePtr old = counter;
		pool.ReturnObject(old);
		pool.SpawnObject(Vector3.zero);

		JALVANEXPoolSafePtr fresh = counter;
		Assert.True(fresh == counter);
		// Same object but a newer life, so the old pointer neither equals it nor resolves, while
		// one taken now does.
		Assert.False(old == counter);
		Assert.Null(old.GetValue<PoolSpawnCounter>());
	}

	static RRGABTestComponent MakeABComponent(string id, string onValue)
	{
		RRGABTestComponent c = new GameObject("Offer " + onValue).AddComponent<RRGABTestComponent>();
		c.m_ABValueID = id;
		c.m_onValue = onValue;
		return c;
	}

	static void ReceiveOffer(string value)
	{
		AutoCreatedSingleton<RRGABTestManager>.Instance.ReceiveABTestData(new Dictionary<string, Dictionary<string, string>>
		{
			{ "shop.offer", new Dictionary<string, string> { { "description", value } } },
		});
	}

	[Fact]
	public void ABDataReachesListenerAndAMismatchedComponentRemovesItsObject()
	{
		RRGABTestManager ab = AutoCreatedSingleton<RRGABTestManager>.Instance;
		string heard = null;
		ab.RegisterForABData(() => heard = ab.GetTestValue("shop.offer"));
		ReceiveOffer("B");
		Assert.Equal("B", heard);

		RRGABTestComponent on = null, off = null;
		Engine.BuildScene(() => { on = MakeABComponent("shop.offer", "B"); off = MakeABComponent("shop.offer", "A"); });
		Run(0.1f);
		Assert.False(on == null);
		// The component whose m_onValue differs from the received "B" removes its object; the
		// matching one stays.
		Assert.True(off == null);
	}

	[Fact]
	public void ABValueOfTheLastSessionDecidesBeforeDataArrives()
	{
		ReceiveOffer("B");
		Engine.BuildScene(() => MakeABComponent("shop.offer", "B"));
		Run(0.1f);

		// Restart keeps only the saved files, so the next session has only what the last one
		// stored to decide from.
		Restart();
		RRGABTestComponent on = null, off = null;
		Engine.BuildScene(() => { on = MakeABComponent("shop.offer", "B"); off = MakeABComponent("shop.offer", "A"); });
		Run(0.1f);
		// No data has arrived in this session, yet the components are already decided by the last
		// session's "B".
		Assert.False(AutoCreatedSingleton<RRGABTestManager>.Instance.IsTestDataReady);
		Assert.False(on == null);
		Assert.True(off == null);
	}

	[Fact]
	public void AnimateCurveXFMovesToItsTargetOverFramesThenStops()
	{
		AnimateCurveXF anim = null;
		Engine.BuildScene(() =>
		{
			anim = new GameObject("Sign").AddComponent<AnimateCurveXF>();
			anim.m_targetPosition = new Vector3(2f, 0f, 0f);
			anim.m_numLoopTimes = 1;
		});
		// After 0.5 s the sign is near x = 1, the midpoint of its 2-unit move, and after 1.5 s it
		// is at the target and has disabled itself.
		Run(0.5f);
		Assert.InRange(anim.transform.position.x, 0.9f, 1.1f);
		Run(1f);
		Assert.Equal(2f, anim.transform.position.x, 3);
		Assert.False(anim.enabled);
	}

	[Fact]
	public void UVScrollMovesItsMaterialOffsetAndWrapsIt()
	{
		MeshRenderer r = null;
		Engine.BuildScene(() =>
		{
			GameObject river = new GameObject("River");
			r = river.AddComponent<MeshRenderer>();
			r.sharedMaterial = new Material(Shader.Find("Diffuse"));
			river.AddComponent<UVScroll>().m_xScrollRate = 0.75f;
		});
		Run(1f);
		// At 0.75 per second the offset is 0.75 after one second and 1.5 after two, which wraps to
		// 0.5.
		Assert.Equal(0.75f, r.material.GetTextureOffset("_MainTex").x, 2);
		Run(1f);
		Assert.Equal(0.5f, r.material.GetTextureOffset("_MainTex").x, 2);
	}

	string WriteSource(string text)
	{
		string path = Path.Combine(DataDir, "bulletin.txt");
		File.WriteAllText(path, text);
		return path;
	}

	static string FetchCached(string url)
	{
		string got = null;
		WWWProcessor p = WWWProcessor.CreateInstance();
		// CachedResults keeps the fetched text, so a later fetch of the same URL is still answered
		// after the source file is deleted.
		p.m_behavior = WWWProcessor.Behavior.CachedResults;
		// The callback leaves null on failure, which the tampering test relies on.
		p.GetURL(url, (ok, text) => got = ok ? text : null);
		Run(0.1f);
		return got;
	}

	[Fact]
	public void WWWProcessorFetchesAFileURLAndTheCacheKeepsIt()
	{
		string source = WriteSource("news of the day");
		string url = "file://" + source;
		Assert.Equal("news of the day", FetchCached(url));
		// No WWWProcessor object is left in the scene once the fetch has finished.
		Assert.Empty(Object.FindObjectsOfType(typeof(WWWProcessor)));

		File.Delete(source);
		Assert.Equal("news of the day", FetchCached(url));
		Assert.Equal("news of the day", WWWCachedData.CheckForCached(url));
		// A URL's cache file has the same name in every process.
		WWWCachedData.CacheData("file:///news", "news of the day");
		Assert.True(File.Exists(Path.Combine(DataDir, "RRGC_42D765A4")));
	}

	[Fact]
	public void TamperedCacheFileIsRefused()
	{
		JALVANEXCrypt.ms_applicationHash = "app salt";
		string source = WriteSource("price 100");
		string url = "file://" + source;
		FetchCached(url);
		File.Delete(source);
		string cache = Directory.GetFiles(DataDir, "RRGC_*")[0];

		// Editing the text without updating its stored hash makes the cache entry refused.
		File.WriteAllText(cache, File.ReadAllText(cache).Replace("price 100", "price 1"));
		Assert.Null(WWWCachedData.CheckForCached(url));
		// Even a file given a new hash by AddFileHash with false is refused.
		File.WriteAllText(cache, JALVANEXCrypt.AddFileHash("price 1", false));
		Assert.Null(WWWCachedData.CheckForCached(url));
		// With the cache refused and the source deleted, the fetch gives null.
		Assert.Null(FetchCached(url));
	}
}
