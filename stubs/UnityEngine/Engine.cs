// Stand-in only (no such class in Unity): the engine's frame loop and object registry. The example and
// the tests call Engine.Step/Run to play frames; Time advances by the step, never by the wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly List<string> s_levelNames = new List<string>();
		static int s_deferWake;
		static List<GameObject> s_deferred;

		/// <summary>Builds a scene's objects: given a scene name, returns the action that builds it,
		/// or null for a scene that is not in the build.</summary>
		public static Func<string, Action> SceneLoader;
		/// <summary>Raised by Reset, so stand-ins can clear their static state.</summary>
		public static event Action OnReset;
		/// <summary>Where Resources.Load reads; the Resources folder beside the binaries by default.</summary>
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>The data folder (Application.persistentDataPath, PlayerPrefs), from GAME_DATA_DIR.</summary>
		public static string DataPath { get; private set; }
		/// <summary>Whether Application.Quit was called.</summary>
		public static bool QuitRequested;
		/// <summary>Whether Application.internetReachability reports a network (a test's switch; off
		/// after Reset). The services still answer only through their stand-ins.</summary>
		public static bool Online;

		static Engine() { ReadDataPath(); }

		static void ReadDataPath()
		{
			string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-standin-data");
			Directory.CreateDirectory(dir);
			DataPath = dir;
		}

		/// <summary>Destroys every object without messages, sets the clock to zero, rereads the data
		/// folder and raises OnReset.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToList()) Kill(go);
			s_objects.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroyQueue.Clear(); s_pendingLoads.Clear();
			s_levelNames.Clear(); s_deferWake = 0; s_deferred = null;
			Physics.ResetState();
			Resources.ClearCache();
			Time.ResetClock();
			Random.seed = 0;
			SceneLoader = null;
			QuitRequested = false; Online = false;
			Application.s_loadedLevelName = string.Empty;
			ReadDataPath();
			PlayerPrefs.Reload();
			if (OnReset != null) OnReset();
		}

		/// <summary>Runs frames for the given seconds of game time.</summary>
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			// Rounds to the nearest whole frame and plays at least one: Run(1f) at the default dt
			// plays 30 steps, and Run(0f) still plays one.
			int frames = Mathf.Max(1, (int)Math.Round(seconds / dt));
			for (int i = 0; i < frames; i++) Step(dt);
		}

		/// <summary>Plays one frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			RunStarts();
			// FixedUpdate and Physics.Simulate run exactly once per Step whatever dt is, where
			// Unity runs them as many times as fixed time steps fit into the frame, possibly none.
			ForEachBehaviour(mb => Messages.Call(mb, "FixedUpdate"));
			Physics.Simulate();
			RunStarts();
			ForEachBehaviour(mb => Messages.Call(mb, "Update"));
			RunInvokes();
			ResumeCoroutines(false);
			ForEachBehaviour(mb => Messages.Call(mb, "LateUpdate"));
			ResumeCoroutines(true);
			RunDestroyQueue();
			RunPendingLoads();
		}

		/// <summary>Builds objects the way a scene load does: their Awake and OnEnable run once the
		/// whole build is done, after their fields are set.</summary>
		public static void BuildScene(Action build)
		{
			// A counter rather than a flag, so a build inside another build saves and restores the
			// outer list; the inner build's objects still wake when the inner call ends.
			s_deferWake++;
			List<GameObject> outer = s_deferred;
			s_deferred = new List<GameObject>();
			try { build(); }
			finally
			{
				List<GameObject> built = s_deferred;
				s_deferred = outer;
				s_deferWake--;
				foreach (GameObject go in built)
					if (!go.m_destroyed && go.activeInHierarchy) WakeObject(go);
			}
		}

		/// <summary>Sends a message to every MonoBehaviour of the active scene (OnApplicationPause etc.).</summary>
		public static void SendToAll(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours().ToList())
				if (!mb.m_destroyed) Messages.Call(mb, message, arg, arg != null);
		}

		// ---- registry ----
		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
			if (s_deferWake > 0) s_deferred.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects() { return s_objects.Where(g => !g.m_destroyed).ToList(); }

		static IEnumerable<MonoBehaviour> ActiveBehaviours()
		{
			return s_objects.Where(g => !g.m_destroyed && g.activeInHierarchy)
				.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).Where(m => !m.m_destroyed && m.m_enabled).ToList();
		}

		static void ForEachBehaviour(Action<MonoBehaviour> act)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours())
				if (!mb.m_destroyed && mb.m_enabled && mb.m_started && mb.m_gameObject.activeInHierarchy) act(mb);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				List<MonoBehaviour> pending = ActiveBehaviours().Where(m => m.m_awoken && !m.m_started).ToList();
				if (pending.Count == 0) return;
				foreach (MonoBehaviour mb in pending)
				{
					if (mb.m_destroyed || mb.m_started || !mb.m_enabled || !mb.m_gameObject.activeInHierarchy) continue;
					mb.m_started = true;
					object r = Messages.Call(mb, "Start");
					if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r, "Start");
				}
			}
		}

		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			return null;
		}

		internal static T[] TypedArray<T>(Type type, IEnumerable<T> items)
		{
			List<T> list = items.ToList();
			Array arr = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (T[])arr;
		}

		internal static Object[] Find(Type type, bool includeInactive, bool includeAssets)
		{
			IEnumerable<GameObject> gos = s_objects.Where(g => !g.m_destroyed && (includeInactive || g.activeInHierarchy));
			if (includeAssets) gos = gos.Concat(Resources.LoadedAssets());
			IEnumerable<Object> found = type == typeof(GameObject) || type == typeof(Object)
				? gos.Cast<Object>()
				: gos.SelectMany(g => g.m_components).Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).Cast<Object>();
			return TypedArray(type, found);
		}

		// ---- components and activation ----
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null) { Debug.LogError("AddComponent asking for invalid component type"); return null; }
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			foreach (object a in type.GetCustomAttributes(true))
				if (a.GetType().Name == "RequireComponent")
					foreach (FieldInfo f in a.GetType().GetFields())
						if (f.GetValue(a) is Type req && go.GetComponent(req) == null) AddComponent(go, req);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			// Added during a deferred build, the component waits with its object, which is put on
			// the build's list if it is not there yet.
			if (s_deferWake == 0 && go.activeInHierarchy) Wake(c);
			else if (s_deferred != null && !s_deferred.Contains(go)) s_deferred.Add(go);
			return c;
		}

		static void Wake(Component c)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				c.EngineAwake();
				return;
			}
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (!mb.m_destroyed && mb.m_enabled && !mb.m_onEnableCalled && mb.m_gameObject.activeInHierarchy)
			{
				mb.m_onEnableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}

		static void WakeObject(GameObject go) { foreach (Component c in go.m_components.ToList()) Wake(c); }

		static void Sleep(GameObject go)
		{
			foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.m_onEnableCalled) { mb.m_onEnableCalled = false; Messages.Call(mb, "OnDisable"); }
				StopCoroutines(mb, c => true);
			}
		}

		/// <summary>Applies a change to the tree under go and sends Awake/OnEnable or OnDisable to the
		/// objects whose activeInHierarchy it changed.</summary>
		internal static void ChangeActive(GameObject go, Action apply)
		{
			List<Transform> subtree = go.transform.SelfAndDescendants().ToList();
			List<bool> before = subtree.Select(t => t.gameObject.activeInHierarchy).ToList();
			apply();
			// While a build is deferred only the change is applied; the built objects are woken
			// from their final state when the build ends.
			if (s_deferWake > 0) return;
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject g = subtree[i].gameObject;
				bool now = g.activeInHierarchy;
				if (now == before[i]) continue;
				if (now) WakeObject(g); else Sleep(g);
			}
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			b.m_enabled = value;
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_gameObject.activeInHierarchy || s_deferWake > 0) return;
			if (value && mb.m_awoken && !mb.m_onEnableCalled) { mb.m_onEnableCalled = true; Messages.Call(mb, "OnEnable"); }
			else if (!value && mb.m_onEnableCalled) { mb.m_onEnableCalled = false; Messages.Call(mb, "OnDisable"); }
		}

		// ---- destruction ----
		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, t)));
		}

		static void RunDestroyQueue()
		{
			List<KeyValuePair<Object, float>> due = s_destroyQueue.Where(p => p.Value <= Time.time).ToList();
			foreach (var p in due) s_destroyQueue.Remove(p);
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<Transform> subtree = go.transform.SelfAndDescendants().ToList();
				foreach (Transform t in subtree) if (t.gameObject.activeInHierarchy) Sleep(t.gameObject);
				foreach (Transform t in subtree)
					foreach (MonoBehaviour mb in t.gameObject.m_components.OfType<MonoBehaviour>().ToList())
						if (mb.m_awoken && !mb.m_destroyed) Messages.Call(mb, "OnDestroy");
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				foreach (Transform t in subtree) Kill(t.gameObject);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					if (mb.m_onEnableCalled) { mb.m_onEnableCalled = false; Messages.Call(mb, "OnDisable"); }
					if (mb.m_awoken) Messages.Call(mb, "OnDestroy");
					StopCoroutines(mb, x => true);
					CancelInvoke(mb, null);
				}
				c.m_destroyed = true;
				if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
				return;
			}
			obj.m_destroyed = true;
		}

		static void Kill(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
			{
				c.m_destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
			}
			s_objects.Remove(go);
			Physics.Forget(go);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject src = comp != null ? comp.gameObject : original as GameObject;
			if (src == null)
			{
				// An Object that is not on a GameObject is copied field by field, so its arrays,
				// lists and class fields are shared with the original, where Unity's Instantiate
				// copies them through serialization.
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.m_instanceId = CloneSupport.NextId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			s_deferWake++;
			GameObject root;
			try
			{
				root = CloneTree(src, null, map, pairs);
				foreach (var p in pairs) CloneSupport.CopyFields(p.Key, p.Value, map);
				root.name = src.name + "(Clone)";
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
			}
			finally { s_deferWake--; }
			if (s_deferWake == 0)
			{
				foreach (Transform t in root.transform.SelfAndDescendants().ToList())
					if (!t.m_destroyed && t.gameObject.activeInHierarchy) WakeObject(t.gameObject);
			}
			return comp != null ? map[comp] : root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, false);
			// Inside a BuildScene the clone joins that build's list and the wake at the end of
			// Clone is skipped, so its objects get Awake when the scene build ends.
			if (s_deferWake > 1 && s_deferred != null) s_deferred.Add(dst);
			s_objects.Add(dst);
			dst.m_activeSelf = src.m_activeSelf;
			dst.layer = src.layer;
			dst.m_tag = src.m_tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null) { dst.transform.m_parent = parent; parent.m_children.Add(dst.transform); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = dst;
				dst.m_components.Add(n);
				if (c is Behaviour) ((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.m_children.ToList())
				CloneTree(child.gameObject, dst.transform, map, pairs);
			return dst;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_owner = mb, m_methodName = methodName };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.m_done) return;
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine && ((Coroutine)y).m_done) continue;
				co.m_wait = y;
				co.m_waitFrame = Time.frameCount;
				if (y is WaitForSeconds) co.m_until = Time.time + ((WaitForSeconds)y).m_seconds;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			s_coroutines.Remove(co);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_until;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return Time.frameCount > co.m_waitFrame;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToList())
			{
				if (co.m_done) continue;
				if (co.m_owner == null || !co.m_owner.m_gameObject.activeInHierarchy) { Finish(co); continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in s_coroutines.Where(c => c.m_owner == (object)mb && which(c)).ToList()) Finish(co);
		}

		// ---- Invoke ----
		class InvokeEntry { public MonoBehaviour owner; public string method; public float time; }

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
		{
			s_invokes.Add(new InvokeEntry { owner = mb, method = method, time = Time.time + delay });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_invokes.RemoveAll(e => e.owner == (object)mb && (method == null || e.method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.Where(x => x.time <= Time.time).OrderBy(x => x.time).ToList())
			{
				// An entry cancelled by an earlier call in this same pass is skipped.
				if (!s_invokes.Contains(e)) continue;
				if (e.owner == null) { s_invokes.Remove(e); continue; }
				s_invokes.Remove(e);
				Messages.Invoke(e.owner, e.method, null, false);
			}
		}

		// ---- scenes ----
		internal static AsyncOperation LoadLevel(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			s_pendingLoads.Add(new KeyValuePair<string, AsyncOperation>((additive ? "+" : "") + name, op));
			return op;
		}

		/// <summary>Finishes the first pending load, as Unity finishes one load at a time over frames; a
		/// scene not in the build only logs its error.</summary>
		static void RunPendingLoads()
		{
			while (s_pendingLoads.Count > 0)
			{
				var p = s_pendingLoads[0];
				s_pendingLoads.RemoveAt(0);
				bool additive = p.Key.StartsWith("+");
				string name = additive ? p.Key.Substring(1) : p.Key;
				Action build = SceneLoader == null ? null : SceneLoader(name);
				p.Value.m_done = true;
				// The loop goes past a failed name, whose AsyncOperation still reports done, so a
				// later pending load can still finish in this same step; once one load succeeds,
				// the rest wait for later steps.
				if (build == null)
				{
					Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
					continue;
				}
				if (!additive)
				{
					// As Unity unloads a scene: every object is disabled first, then they are destroyed.
					List<GameObject> roots = s_objects.Where(g => !g.m_destroyed && g.transform.m_parent == null && !g.m_dontDestroyOnLoad).ToList();
					foreach (Transform t in roots.SelectMany(g => g.transform.SelfAndDescendants()).ToList())
						if (t.gameObject.activeInHierarchy) Sleep(t.gameObject);
					foreach (GameObject go in roots) DestroyNow(go);
				}
				// Level indices count scenes in the order they were first loaded since Reset,
				// starting at 0, not in build settings order as in Unity; this index is what
				// OnLevelWasLoaded receives.
				if (!s_levelNames.Contains(name)) s_levelNames.Add(name);
				int index = s_levelNames.IndexOf(name);
				if (!additive) Application.s_loadedLevelName = name;
				BuildScene(build);
				if (!additive) SendToAll("OnLevelWasLoaded", index);
				break;
			}
		}
	}

	/// <summary>Stand-in only: calls the script messages by reflection at any access level.</summary>
	internal static class Messages
	{
		const BindingFlags kAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<string, MethodInfo> s_cache = new Dictionary<string, MethodInfo>();

		static MethodInfo Find(Type type, string name, bool withArg)
		{
			string key = type.FullName + ":" + name + ":" + withArg;
			MethodInfo m;
			if (s_cache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(kAll | BindingFlags.DeclaredOnly).Where(x => x.Name == name && !x.IsGenericMethodDefinition).ToArray();
				// A method with the wanted parameter count wins; failing that, any with at most
				// one parameter. So a message sent with an argument can reach a method without
				// one, and a message sent without one passes null to a one-parameter method.
				m = ms.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0))
					?? ms.FirstOrDefault(x => x.GetParameters().Length <= 1);
			}
			s_cache[key] = m;
			return m;
		}

		static object Run(MethodInfo m, object target, object arg)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>Calls a lifecycle message if the script has it; an exception is logged.</summary>
		internal static object Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = Find(mb.GetType(), name, withArg);
			return m == null ? null : Run(m, mb, arg);
		}

		internal static object Invoke(MonoBehaviour mb, string name, object arg, bool withArg)
		{
			MethodInfo m = Find(mb.GetType(), name, withArg);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return null; }
			return Run(m, mb, arg);
		}

		/// <summary>SendMessage: every script of an active object that has the method; false if none.</summary>
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool found = false;
			foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.m_destroyed) continue;
				MethodInfo m = Find(mb.GetType(), name, arg != null);
				// As in Unity, an argument the method cannot take calls its overload without one.
				if (m != null && arg != null && m.GetParameters().Length == 1 && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
					m = Find(mb.GetType(), name, false);
				if (m == null) continue;
				found = true;
				Run(m, mb, arg);
			}
			return found;
		}
	}
}
