// Stand-in for UnityEngine.GameObject (Unity 4 API): components, the active state of a real tree,
// tags and layers, Find*, SendMessage by reflection and the Unity 4 shortcuts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_isAsset;
		[NonSerialized] internal bool m_dontDestroyOnLoad;
		[NonSerialized] internal string m_tag = "Untagged";
		[NonSerialized] Transform m_transform;
		/// <summary>
		/// Any int is accepted as a layer in this stub, unlike Unity, which gives an error for a
		/// layer outside 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (register) Engine.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which rejects a tag that is
		/// not defined in the project's tag settings.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool CompareTag(string t) { return m_tag == t; }

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset) return false;
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}
		/// <summary>Unity 4's deprecated flag: reads as activeInHierarchy, sets as SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			Engine.ChangeActive(this, () => m_activeSelf = value);
		}
		public void SetActiveRecursively(bool state)
		{
			Engine.ChangeActive(this, () => { foreach (Transform t in m_transform.SelfAndDescendants()) t.m_gameObject.m_activeSelf = state; });
		}

		public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public Component GetComponent(Type type) { return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return Engine.TypedArray<Component>(type, m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c))); }
		public T[] GetComponents<T>() where T : Component { return (T[])GetComponents(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			foreach (Transform t in m_transform.SelfAndDescendants())
				if (t.gameObject.activeInHierarchy) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var all = m_transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)));
			return Engine.TypedArray<Component>(type, all);
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return (T[])GetComponentsInChildren(typeof(T), false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return (T[])GetComponentsInChildren(typeof(T), includeInactive); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
				{
					Transform t = root.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.SceneObjects().FirstOrDefault(g => g.m_tag == tag && g.activeInHierarchy); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.m_tag == tag && g.activeInHierarchy).ToArray(); }

		// The Unity 4 shortcuts.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}
}
