// Stand-in for Unity's object model (UnityEngine): Object with Unity null semantics, GameObject, Component, Behaviour, MonoBehaviour, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model over Engine's scene lists. A destroyed object compares equal
	/// to null. Components live in their GameObject's list with the Transform first. Adding a
	/// Behaviour or activating an object runs Awake and OnEnable through Engine. Instantiate builds
	/// a copied hierarchy, remaps references into it, then adds it as a root and wakes it.
	/// </summary>
	public class Object
	{
		static int lastId;
		internal readonly int id = ++lastId;
		internal bool destroyed, doomed;
		string objName = string.Empty;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, true, position, rotation); }

		// Takes effect at the end of the frame (Host.Frame), as in Unity.
		public static void Destroy(Object obj)
		{
			if (!obj || obj.doomed) return;
			obj.doomed = true;
			Engine.doomed.Add(obj);
		}

		// Active scene objects only; no assets (prefabs).
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject g in Engine.All(true))
			{
				if (g is T t) found.Add(t);
				foreach (Component c in g.comps) if (c is T ct) found.Add(ct);
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool on = true, prefab;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, true) { }
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
		{
			foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}
		internal GameObject(string name, bool rect, bool inScene)
		{
			this.name = name;
			transform = rect ? new RectTransform() : new Transform();
			transform.go = this;
			comps.Add(transform);
			if (inScene) Engine.roots.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return on; } }
		internal bool Chain { get { return on && (transform.parent == null || transform.parent.gameObject.Chain); } }
		internal bool IsAsset { get { return transform.root.gameObject.prefab; } }
		public bool activeInHierarchy { get { return !destroyed && Chain && !IsAsset; } }

		public void SetActive(bool value)
		{
			if (on == value || destroyed) return;
			on = value;
			Engine.Sync(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			comps.Add(c);
			if (c is Behaviour b) Engine.SyncB(b);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in comps) if (c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in comps) if (c is T t) list.Add(t);
			return list.ToArray();
		}
		// As in Unity, the InChildren/InParent lookups skip inactive objects unless asked.
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> list, bool inactive)
		{
			if (!inactive && !g.Chain) return;
			foreach (Component c in g.comps) if (c is T t) list.Add(t);
			foreach (Transform k in g.transform.kids) Collect(k.go, list, inactive);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.go.Chain && t.go.GetComponent<T>() is T found && found != null) return found;
			return default(T);
		}

		// Active scene objects only: "Name" anywhere, "/Name" roots only, "a/b" paths.
		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string[] p = (rootOnly ? name.Substring(1) : name).Split('/', 2);
			foreach (GameObject g in rootOnly ? Engine.roots.ToArray() : Engine.All(true).ToArray())
			{
				if (!g.activeInHierarchy || g.name != p[0]) continue;
				if (p.Length == 1) return g;
				Transform t = g.transform.Find(p[1]);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
		public Collider collider { get { return go.GetComponent<Collider>(); } }
		public Camera camera { get { return go.GetComponent<Camera>(); } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool awoken, enabledSent, started;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled != value) { m_Enabled = value; Engine.SyncB(this); } }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the routine to its first yield at once; like Unity, refuses on an inactive object.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, it = routine };
			Engine.routines.Add(c);
			Engine.Advance(c);
			return c;
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.routines) if (c.it == routine && c.owner == this) c.done = true;
		}
		public void StopAllCoroutines() { Engine.Stop(this); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator it;
		internal object wait;
		internal double until;
		internal int stamp;
		internal bool done;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// Only the one-type form exists here, while Unity's RequireComponent also takes two or three
	/// types.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	// Instantiate: copies what Unity serialises; references into the copied hierarchy point at the copies.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Only GameObjects and Components can be copied here, while Unity's Instantiate also
			// copies other objects such as materials or ScriptableObjects.
			if (src == null) throw new ArgumentException("Instantiate: only GameObjects and Components are copied");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Build(src, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = place ? position : src.transform.position;
			copy.transform.localRotation = place ? rotation : src.transform.rotation;
			Engine.roots.Add(copy);
			Engine.Sync(copy);
			return map[original];
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, src.transform is RectTransform, false);
			g.on = src.on; g.tag = src.tag; g.layer = src.layer;
			map[src] = g;
			map[src.transform] = g.transform;
			for (int i = 1; i < src.comps.Count; i++)
			{
				Component c = (Component)Activator.CreateInstance(src.comps[i].GetType());
				c.go = g;
				g.comps.Add(c);
				map[src.comps[i]] = c;
			}
			if (parent != null) g.transform.Attach(parent);
			foreach (Transform k in src.transform.kids) Build(k.go, g.transform, map);
			return g;
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialised(f.FieldType))
						list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		static bool Serialised(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialised(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialised(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (depth > 10) return null;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList list)
			{
				IList r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) r.Add(Copy(e, map, depth + 1));
				return r;
			}
			object n = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, n, map, depth + 1);
			return n;
		}
	}
}
