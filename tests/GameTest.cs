using System;
using System.IO;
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

	/// <summary>A fresh start of the game in the same data folder: the objects and static state go,
	/// the saved files stay.</summary>
	protected static void Restart()
	{
		Engine.Reset();
		ResetStatics();
	}

	static void ResetStatics()
	{
		Assembly game = typeof(Engine).Assembly;
		var types = game.GetTypes().Where(t => t.Namespace != "UnityEngine" && !t.IsGenericTypeDefinition).ToList();
		var closedBases = types.SelectMany(t => Bases(t)).Where(b => b.IsGenericType && b.Assembly == game).Distinct();
		foreach (Type t in types.Concat(closedBases).Distinct())
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer != null)
				try { Rerun(t.TypeInitializer); } catch (TargetInvocationException) { }
		}
	}

	/// <summary>Runs a static constructor again (ConstructorInfo.Invoke does nothing once it has run).</summary>
	static void Rerun(ConstructorInfo cctor)
	{
		var dm = new System.Reflection.Emit.DynamicMethod("rerun", null, Type.EmptyTypes, cctor.Module, true);
		var il = dm.GetILGenerator();
		il.Emit(System.Reflection.Emit.OpCodes.Call, cctor);
		il.Emit(System.Reflection.Emit.OpCodes.Ret);
		dm.Invoke(null, null);
	}

	static System.Collections.Generic.IEnumerable<Type> Bases(Type t)
	{
		for (Type b = t.BaseType; b != null; b = b.BaseType) yield return b;
	}
}
