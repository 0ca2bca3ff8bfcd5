// Stand-in for UnityEngine.GameObject: a named node of the scene holding a Transform and components,
// with tags, layers, activation (OnEnable/OnDisable as in Unity), component lookup, the static finders,
// SendMessage and the Unity 4 component shortcuts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		readonly Transform transformComponent;
		internal bool activeSelfFlag = true;
		internal bool inScene = true;
		internal bool keepOnLoad;
		string tagName = "Untagged";

		/// <summary>
		/// Any int is stored in this field. Unity's layer property rejects values outside 0 to 31
		/// with an error.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transformComponent = new Transform();
			transformComponent.owner = this;
			components.Add(transformComponent);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return tagName; }
			// Any string is stored. Unity throws for a tag that is not defined in the project's
			// tag list.
			set { tagName = value; }
		}

		public bool CompareTag(string tag)
		{
			// This is a plain string comparison, so an undefined tag just gives false. Unity logs
			// an error for an undefined tag.
			return tagName == tag;
		}

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformComponent; t != null; t = t.parentTransform)
					if (!t.owner.activeSelfFlag)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			bool before = activeInHierarchy;
			activeSelfFlag = value;
			if (before != activeInHierarchy)
				Engine.ActiveInHierarchyChanged(this, !before);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transformComponent.children.ToArray())
				child.owner.SetActiveRecursively(state);
			SetActive(state);
		}

		// --- components ---

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		/// <summary>Adds the component whose class has that name, looked up in the loaded assemblies.</summary>
		public Component AddComponent(string className)
		{
			Type type = Engine.FindComponentType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: no component class named '" + className + "'");
				return null;
			}
			return AddComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type)
					return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			return Cast<T>(GetComponents(typeof(T)));
		}

		public Component[] GetComponents(Type type)
		{
			return components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		}

		/// <summary>Depth first over this object and its children; only active objects.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(transformComponent, type, includeInactive, found);
			return found.ToArray();
		}

		static void Collect(Transform t, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !t.owner.activeInHierarchy)
				return;
			foreach (Component c in t.owner.components)
				if (type.IsInstanceOfType(c))
					found.Add(c);
			foreach (Transform child in t.children)
				Collect(child, type, includeInactive, found);
		}

		static T[] Cast<T>(Component[] components) where T : Component
		{
			T[] result = new T[components.Length];
			for (int i = 0; i < components.Length; i++)
				result[i] = (T)components[i];
			return result;
		}

		// --- shortcuts of Unity 4 ---

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// --- messages ---

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the method of that name (private too, with 0 or 1 parameter) on every script here.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// --- finders ---

		/// <summary>
		/// An active scene object by name, or by path "a/b" (a leading '/' anchors it at a root).
		/// </summary>
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.AllObjects)
					if (go.name == name && go.activeInHierarchy)
						return go;
				return null;
			}
			bool rooted = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = path.Substring(0, slash), rest = path.Substring(slash + 1);
			foreach (GameObject go in Engine.AllObjects)
			{
				if (go.name != first || (rooted && go.transform.parent != null))
					continue;
				Transform found = go.transform.Find(rest);
				if (found != null && found.gameObject.activeInHierarchy)
					return found.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub. Unity throws a
		/// UnityException for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.AllObjects)
				if (go.tagName == tag && go.activeInHierarchy)
					found.Add(go);
			return found.ToArray();
		}
	}
}
