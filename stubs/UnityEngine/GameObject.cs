// Stand-in for UnityEngine.GameObject: components, tag and layer, legacy per-object activation, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		Transform t;

		/// <summary>
		/// Any string can be set here and searched for by the Find methods below, unlike Unity,
		/// which throws when a tag not defined in the project is set or passed to FindWithTag.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { Engine.Created(new List<GameObject> { this }); }
		public GameObject(string name, params Type[] types) : this(name)
		{
			foreach (Type type in types) AddComponent(type);
		}
		internal GameObject(string name, bool quiet)
		{
			this.name = name;
			isAsset = Engine.buildingAssets > 0;
			t = new Transform();
			Attach(t);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }

		// Unity 3: each object is active or not by itself; SetActiveRecursively also does the children.
		public bool active
		{
			get { return activeFlag; }
			set
			{
				if (activeFlag == value) return;
				activeFlag = value;
				Engine.ActiveChanged(this);
			}
		}
		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in t.children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		public Component AddComponent(Type type)
		{
			if (type == null) return null;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.type) == null) AddComponent(req.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type) { return GetComponent(Engine.FindType(type)); }
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			return Typed(list, type);
		}
		public T[] GetComponents<T>() where T : class { return Array.ConvertAll(GetComponents(typeof(T)), c => c as T); }
		public Component GetComponentInChildren(Type type)
		{
			if (activeFlag)
			{
				Component c = GetComponent(type);
				if (c) return c;
			}
			foreach (Transform child in t.children)
			{
				Component c = child.gameObject.GetComponentInChildren(type);
				if (c) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren(typeof(T)) as T; }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return Typed(list, type);
		}
		public T[] GetComponentsInChildren<T>() where T : class { return Array.ConvertAll(GetComponentsInChildren(typeof(T)), c => c as T); }
		internal void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (activeFlag || includeInactive) list.AddRange(GetComponents(type));
			foreach (Transform child in t.children) child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, options); }
		public void BroadcastMessage(string methodName) { Messages.Broadcast(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { Messages.Broadcast(this, methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Messages.Broadcast(this, methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Messages.Broadcast(this, methodName, parameter, options); }
		public void SendMessageUpwards(string methodName) { Messages.Upwards(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { Messages.Upwards(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { Messages.Upwards(this, methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Messages.Upwards(this, methodName, value, options); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
				foreach (GameObject go in Engine.SceneObjects())
					if (go.activeFlag && go.name == parts[0] && go.transform.parent == null)
					{
						Transform found = go.transform.Find(parts[1]);
						if (found && found.gameObject.activeFlag) return found.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects()) if (go.activeFlag && go.name == name) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects()) if (go.activeFlag && go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects()) if (go.activeFlag && go.tag == tag) list.Add(go);
			return list.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
