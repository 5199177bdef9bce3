// Stand-in for the game engine's GameObject: a named, tagged node holding components, with the
// engine's activation and messaging rules. No rendering or physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool awakened;
		internal bool keepOnLoad;
		internal bool isTemplate;
		private Transform m_transform;

		/// <summary>
		/// The tag is a plain field here, so any string is accepted, while Unity's tag setter
		/// rejects a tag that is not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// The layer takes any int here, while Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool template)
		{
			this.name = name;
			isTemplate = template;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			components.Add(m_transform);
			if (!template) { Engine.Objects.Add(this); awakened = true; }
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public bool activeInHierarchy
		{
			get { return activeSelfFlag && !destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool before = activeInHierarchy;
			if (!value) SendActivation(false);
			activeSelfFlag = value;
			if (value && !before && activeInHierarchy) SendActivation(true);
		}

		private void SendActivation(bool on)
		{
			if (!activeInHierarchy || isTemplate) return;
			foreach (Component c in components.ToArray())
			{
				if (!(c is Behaviour) || !((Behaviour)c).enabled) continue;
				if (on) { if (!c.IsAwake()) Engine.Awake(c); Engine.Call(c, "OnEnable"); }
				else { Engine.Call(c, "OnDisable"); Engine.StopCoroutines(c); }
			}
			foreach (Transform child in m_transform.children.ToArray())
				if (child.gameObject.activeSelfFlag) child.gameObject.SendActivation(on);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			components.Add(c);
			if (!isTemplate && activeInHierarchy)
			{
				Engine.Awake(c);
				if (c is Behaviour && ((Behaviour)c).enabled) Engine.Call(c, "OnEnable");
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T[] GetComponents<T>() where T : Component { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}

		private void Collect(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeSelfFlag) return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in m_transform.children) child.gameObject.Collect(type, includeInactive, found);
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public bool CompareTag(string t) { return tag == t; }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }

		/// <summary>
		/// Inactive GameObjects still get the message here, while Unity sends no messages to
		/// inactive objects.
		/// </summary>
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), method, value == null ? 0 : 1) ?? Engine.FindMethod(c.GetType(), method, value == null ? 1 : 0);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				object result = m.Invoke(c, args);
				if (result is System.Collections.IEnumerator) ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)result);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
					if (go.transform.parent == null && go.name == parts[0])
					{
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				}
				else if (go.name == name) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

		/// <summary>
		/// An unknown tag gives an empty array here, while Unity throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.Objects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			bool wasActive = activeInHierarchy;
			foreach (Transform child in m_transform.children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray())
			{
				if (wasActive && awakened && c is Behaviour && ((Behaviour)c).enabled && c.IsAwake()) Engine.Call(c, "OnDisable");
				Engine.StopCoroutines(c);
			}
			foreach (Component c in components.ToArray())
			{
				if (awakened && c.IsAwake()) Engine.Call(c, "OnDestroy");
				c.destroyed = true;
			}
			destroyed = true;
			if (m_transform.parent != null) m_transform.parent.children.Remove(m_transform);
			Engine.Objects.Remove(this);
		}

		/// <summary>Copies this object's tree with its components, references inside the tree pointing into the copy, then wakes it.</summary>
		internal GameObject Clone(Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(map, parent);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) Prefab.CopyFields((Component)pair.Key, (Component)pair.Value, map);
			copy.Wake();
			return copy;
		}

		private GameObject CopyTree(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name, true);
			copy.tag = tag;
			copy.layer = layer;
			copy.activeSelfFlag = activeSelfFlag;
			map[this] = copy;
			map[m_transform] = copy.m_transform;
			copy.m_transform.localPosition = m_transform.localPosition;
			copy.m_transform.localRotation = m_transform.localRotation;
			copy.m_transform.localScale = m_transform.localScale;
			if (parent != null) copy.m_transform.SetParentRaw(parent);
			foreach (Component c in components)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in m_transform.children) child.gameObject.CopyTree(map, copy.m_transform);
			return copy;
		}

		/// <summary>Brings a template-built tree into the scene: Awake then OnEnable on its active parts.</summary>
		internal void Wake()
		{
			List<GameObject> all = new List<GameObject>();
			GatherTree(all);
			foreach (GameObject go in all) { go.isTemplate = false; go.awakened = true; Engine.Objects.Add(go); }
			foreach (GameObject go in all)
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) Engine.Awake(c);
			foreach (GameObject go in all)
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed) Engine.Call(c, "OnEnable");
		}

		internal void GatherTree(List<GameObject> all)
		{
			all.Add(this);
			foreach (Transform child in m_transform.children) child.gameObject.GatherTree(all);
		}
	}
}
