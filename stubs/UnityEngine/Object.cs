// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour): a plain scene tree driven by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name = "";
		internal bool destroyed;

		public static bool operator ==(Object a, Object b) {
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object o = Clone(original, null);
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
			return o;
		}

		static Object Clone(Object original, Transform parent) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			copy.prefab = false;
			if (parent != null) copy.transform.SetParent(parent, false);
			else Engine.Spawn(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map) {
			GameObject copy = new GameObject(source.name, false);
			copy.selfActive = source.selfActive;
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			foreach (Component c in source.components) {
				Component cc = c is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
				if (c is Transform && c.GetType() != copy.transform.GetType()) { cc = (Component)Activator.CreateInstance(c.GetType(), true); copy.ReplaceTransform((Transform)cc); }
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children) {
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.SetParent(copy.transform);
			}
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (t == typeof(Transform) && (f.Name.Contains("children") || f.Name.Contains("parent"))) continue;
					object v = f.GetValue(from);
					if (v != null && map.TryGetValue(v, out object mapped)) v = mapped;
					else if (v is ICloneable && !(v is string) && !(v is Array && v.GetType().GetElementType().IsSubclassOf(typeof(Object)))) v = ((ICloneable)v).Clone();
					f.SetValue(to, v);
				}
			}
		}

		/// <summary>
		/// Destruction happens at once in this stub: components are removed and OnDestroy runs
		/// during the call, while Unity defers the destroy to the end of the current frame.
		/// </summary>
		public static void Destroy(Object o) {
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go) go.DestroyTree();
			else if (o is Component c) c.gameObject.Detach(c);
		}
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) Engine.kept.Add(go.transform.root.gameObject);
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool awake;
		internal bool prefab;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool root) {
			this.name = name;
			transform = (Transform)Attach(new Transform());
			if (root) { Engine.roots.Add(this); awake = true; } else prefab = true;
		}
		internal void ReplaceTransform(Transform t) {
			Transform old = transform;
			components.Remove(old);
			transform = t;
			t.gameObject = this;
			components.Insert(0, t);
			t.Adopt(old);
		}
		internal Component Attach(Component c) { c.gameObject = this; components.Add(c); return c; }
		internal void Detach(Component c) {
			c.destroyed = true;
			components.Remove(c);
			if (awake) Engine.Call(c, "OnDestroy");
		}

		public bool activeSelf { get { return selfActive; } }
		public bool GetActive() { return selfActive; }
		public bool activeInHierarchy { get { return selfActive && !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Turning an object off here calls nothing, while Unity sends OnDisable to its enabled
		/// behaviours and those of its active children.
		/// </summary>
		public void SetActive(bool value) {
			if (selfActive == value) return;
			selfActive = value;
			if (value) Activate();
		}

		internal void Activate() {
			if (!activeInHierarchy) return;
			if (!awake) {
				awake = true;
				foreach (Component c in components.ToList()) if (c is MonoBehaviour) Engine.Call(c, "Awake");
			}
			foreach (Component c in components.ToList()) if (c is MonoBehaviour m && m.enabled) Engine.Call(c, "OnEnable");
			foreach (Transform child in transform.children.ToList()) child.gameObject.Activate();
		}

		internal void DestroyTree() {
			foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyTree();
			// Only OnDestroy runs for each removed component, through Detach and only once the
			// object is awake; Unity also sends OnDisable first to enabled behaviours that were
			// active.
			foreach (Component c in components.ToList().AsEnumerable().Reverse()) if (!(c is Transform)) Detach(c);
			destroyed = true;
			transform.destroyed = true;
			if (transform.parent != null) transform.parent.children.Remove(transform);
			Engine.roots.Remove(this);
			Engine.kept.Remove(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				ReplaceTransform((Transform)Activator.CreateInstance(type, true));
				return transform;
			}
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			if (awake && activeInHierarchy && c is MonoBehaviour) { Engine.Call(c, "Awake"); Engine.Call(c, "OnEnable"); }
			return c;
		}
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var all = new List<T>();
			if (includeInactive || activeInHierarchy) {
				all.AddRange(components.OfType<T>());
				foreach (Transform child in transform.children) all.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			}
			return all.ToArray();
		}

		public void SendMessage(string method, object value) {
			foreach (Component c in components.ToList()) if (c is MonoBehaviour) Engine.Call(c, method, value);
		}

		public static GameObject Find(string path) {
			bool absolute = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject root in Engine.roots.ToList()) {
				if (!root.activeInHierarchy) continue;
				foreach (Transform t in absolute ? new[] { root.transform } : root.GetComponentsInChildren<Transform>()) {
					GameObject found = t.name == parts[0] ? t.FindPath(parts, 1)?.gameObject : null;
					if (found != null && found.activeInHierarchy) return found;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Transform : Component, IEnumerable {
		internal List<Transform> children = new List<Transform>();
		Transform parentT;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return parentT; } set { SetParent(value); } }
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Vector3 position {
			// World position here is only the parent's position plus localPosition; parent
			// rotation and scale are ignored, while Unity applies both.
			get { return parentT == null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT == null ? value : value - parentT.position; }
		}
		/// <summary>
		/// Unlike Unity, where rotation is the world rotation made up with every parent's, this
		/// stub reads and writes only localRotation.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 lossyScale { get { Vector3 s = parentT == null ? Vector3.one : parentT.lossyScale; return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z); } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 world = position;
			if (parentT != null) parentT.children.Remove(this);
			else Engine.roots.Remove(gameObject);
			parentT = p;
			if (p != null) p.children.Add(this);
			else if (!gameObject.destroyed && !gameObject.prefab) Engine.roots.Add(gameObject);
			// Only position is kept when worldPositionStays is true; Unity also keeps the world
			// rotation and scale.
			if (worldPositionStays) position = world;
			gameObject.Activate();
		}
		internal void Adopt(Transform old) {
			children = old.children;
			foreach (Transform c in children) c.parentT = this;
			parentT = old.parentT;
			if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
			localPosition = old.localPosition; localScale = old.localScale; localRotation = old.localRotation;
		}
		public Transform GetChild(int index) { return children[index]; }
		public void SetSiblingIndex(int index) {
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
		}
		public Transform Find(string path) { return FindPath(path.Split('/'), 0); }
		public Transform FindChild(string path) { return Find(path); }
		internal Transform FindPath(string[] parts, int i) {
			if (i >= parts.Length) return this;
			foreach (Transform c in children) if (c.name == parts[i]) { Transform t = c.FindPath(parts, i + 1); if (t != null) return t; }
			return null;
		}
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (gameObject != null && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal float waitUntil;
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { routine = routine, owner = this };
			Engine.coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
		public void InvokeRepeating(string method, float time, float repeatRate) {
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = method, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke(string method) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == method); }
	}
}
