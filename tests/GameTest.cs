using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The base of every test: a fresh data folder, the engine stand-in reset, and the project's static
/// state put back as a new process would have it, so each test starts like a fresh start of the game.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataDir;

	protected GameTest()
	{
		DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Engine.Reset();
		ResetStatics();
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}

	/// <summary>Plays frames for the given seconds of game time.</summary>
	protected static void Run(float seconds) { Engine.Run(seconds); }

	/// <summary>Plays frames until the condition holds, for at most the given seconds.</summary>
	protected static void RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds && !condition(); t += 1f / 30f)
			Engine.Step(1f / 30f);
		Assert.True(condition());
	}

	/// <summary>The boot, the inventory and the HUD scene as the main menu loads them, then the given
	/// day's scene as the start builds it, with the test's own objects. The player has seen the
	/// level's tutorials (a civilian, a mystery box, an item).</summary>
	protected static void LoadDay(int day, Action extra)
	{
		LANBEVO_GameInfo.StaticInitialize();
		Run(0.5f);
		foreach (TutorialManager.eGeneralTutorial general in new[] { TutorialManager.eGeneralTutorial.Civilian_Tut, TutorialManager.eGeneralTutorial.Endless_Civ_tut,
			TutorialManager.eGeneralTutorial.Powerup_Tut, TutorialManager.eGeneralTutorial.Pickup_Item })
			TutorialManager.SetGeneralTutorialStatus(general, true);
		PlayerStats.Instance.m_inventory.LoadInventory();
		Engine.BuildScene(HudScene.Build);
		ProgressionManager pm = SingletonResource<ProgressionManager>.Instance;
		pm.m_startingArea = day;
		pm.AddStatThisArea(PlayerStats.TotalStat.LEVELS, day - 1);
		Engine.BuildScene(() =>
		{
			DayScene.Build(false);
			if (extra != null)
				extra();
		});
	}

	/// <summary>A fresh start of the game in the same data folder: the objects and static state go,
	/// the saved files stay.</summary>
	protected static void Restart()
	{
		Engine.Reset();
		ResetStatics();
	}

	static Dictionary<FieldInfo, object> s_initial;

	/// <summary>Puts every static field of the project and its plug-ins back to the value it had
	/// when its class was first initialised (collections as fresh copies).</summary>
	static void ResetStatics()
	{
		if (s_initial == null)
		{
			s_initial = new Dictionary<FieldInfo, object>();
			Assembly game = typeof(Engine).Assembly;
			var types = game.GetTypes().Where(t => t.Namespace != "UnityEngine" && !t.ContainsGenericParameters).ToList();
			var closedBases = types.SelectMany(t => Bases(t)).Where(b => b.IsGenericType && b.Assembly == game);
			List<Type> all = types.Concat(closedBases).Distinct().ToList();
			// Every class constructor runs before any value is kept, as one may set another class's
			// statics (LANBEVO_GameInfo registers the currencies).
			foreach (Type t in all)
				try { RuntimeHelpers.RunClassConstructor(t.TypeHandle); } catch (TypeInitializationException) { }
			foreach (Type t in all)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral) s_initial[f] = Copy(f.GetValue(null));
		}
		foreach (var p in s_initial)
		{
			if (!p.Key.IsInitOnly) p.Key.SetValue(null, Copy(p.Value));
			else if (p.Key.GetValue(null) is IList list && !(list is Array) && p.Value is IList first) { list.Clear(); foreach (object o in first) list.Add(o); }
			else if (p.Key.GetValue(null) is IDictionary dict && p.Value is IDictionary d0) { dict.Clear(); foreach (DictionaryEntry e in d0) dict.Add(e.Key, e.Value); }
		}
	}

	static object Copy(object v)
	{
		if (v is Array a) return a.Clone();
		if (v == null || !(v is ICollection) || !v.GetType().IsGenericType) return v;
		return Activator.CreateInstance(v.GetType(), v);
	}

	static IEnumerable<Type> Bases(Type t)
	{
		for (Type b = t.BaseType; b != null; b = b.BaseType) yield return b;
	}
}
