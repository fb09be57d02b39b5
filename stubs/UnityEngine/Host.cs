// Stand-in for the Unity player loop (UnityEngine): the scene, messages in Unity's order, coroutines, plain physics, and the Host API the start and tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// Drives a fake frame loop over a static scene. Host reads its settings from environment
	/// variables, resets state, registers levels and assets, queues input and delayed actions, and
	/// runs one Unity-style frame per Frame call. Engine holds the scene lists, sends messages by
	/// reflection, runs coroutines, detects box overlaps and carries out pending destroys. Since
	/// all of this state is static, Host.Reset has to run before each test, or objects, routines
	/// and settings carry over from the last one.
	/// </summary>
	public static class Host
	{
		public static string DataDir;   // GAME_DATA_DIR, default "gamedata"
		public static int Seed;         // GAME_SEED, default 1
		public static bool Offline;     // GAME_OFFLINE=1
		public static event Action Resetting;

		static Host()
		{
			string dir = System.Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			DataDir = string.IsNullOrEmpty(dir) ? "gamedata" : dir;
			int seed;
			Seed = int.TryParse(System.Environment.GetEnvironmentVariable("GAME_SEED"), out seed) ? seed : 1;
			Offline = System.Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1";
		}

		public static bool QuitRequested { get; internal set; }
		public static IEnumerable<GameObject> SceneRoots { get { return Engine.roots.ToArray(); } }

		// Empties the scene without messages and puts every engine setting back to its start.
		public static void Reset()
		{
			foreach (GameObject g in Engine.roots.ToArray()) Engine.Kill(g);
			Engine.roots.Clear(); Engine.doomed.Clear(); Engine.routines.Clear(); Engine.later.Clear(); Engine.touching.Clear();
			Engine.levels.Clear(); Engine.assets.Clear();
			Engine.pendingLevel = -1;
			Time.Reset(); Input.Reset();
			QuitRequested = false;
			Application.targetFrameRate = -1; Application.loadedLevel = 0; Application.openedURL = null;
			Social.Active = null;
			Random.rng = new System.Random(Seed);
			PlayerPrefs.Load();
			EventSystem.current = null; RenderTexture.active = null;
			if (Resetting != null) Resetting();
		}

		public static void RegisterLevel(int index, Action build) { Engine.levels[index] = build; }

		// Now: destroys every scene object (OnDisable, OnDestroy), sets loadedLevel, builds the level.
		public static void LoadLevel(int index)
		{
			Action build;
			if (!Engine.levels.TryGetValue(index, out build)) throw new ArgumentException("Level " + index + " is not registered");
			Engine.Unload();
			Application.loadedLevel = index;
			build();
		}

		public static void RegisterAsset(string path, Object asset) { Engine.assets[path] = asset; }

		public static GameObject NewPrefab(string name, bool ui = false) { return new GameObject(name, ui, false) { prefab = true }; }

		// Between frames, frames = 1 means the next Frame(); during a frame, the one after it.
		public static void Later(Action action, int frames = 1)
		{
			Engine.later.Add(new KeyValuePair<int, Action>((Engine.inFrame ? Time.frameCount : Time.frameCount - 1) + frames, action));
		}

		public static void Touch(float x, float y) { Input.AddTouch(x, y); }
		public static void PressKey(KeyCode key) { Input.AddKey(key); }

		public static void ApplicationPause(bool paused)
		{
			foreach (Behaviour b in Engine.Behaviours()) if (b.enabledSent) Engine.Send(b, "OnApplicationPause", paused);
		}

		public static void Frame()
		{
			Engine.inFrame = true;
			Input.Begin();
			int frameStamp = ++Engine.stamp;
			for (int i = 0; i < Engine.later.Count;)
			{
				KeyValuePair<int, Action> l = Engine.later[i];
				if (l.Key > Time.frameCount) { i++; continue; }
				Engine.later.RemoveAt(i);
				try { l.Value(); } catch (Exception e) { Engine.Error(e, "Host.Later"); }
			}
			// Physics runs once per frame, before Start and Update, and only ever sends
			// OnCollisionEnter; no FixedUpdate, OnCollisionStay, OnCollisionExit or trigger
			// message is sent, all of which Unity would send.
			Engine.StepPhysics();
			for (int pass = 0; pass < 8; pass++)
			{
				bool any = false;
				foreach (Behaviour b in Engine.Behaviours())
					if (b.enabledSent && !b.started && !b.destroyed) { b.started = any = true; Engine.Send(b, "Start"); }
				if (!any) break;
			}
			Engine.Phase("Update");
			Engine.Resume(false, frameStamp);
			Engine.Phase("LateUpdate");
			foreach (Behaviour b in Engine.Behaviours())
			{
				Camera cam = b.GetComponent<Camera>();
				if (b.enabledSent && cam != null && cam.enabled) Engine.Send(b, "OnPostRender");
			}
			Engine.Resume(true, ++Engine.stamp);
			Engine.DestroyPending();
			if (Engine.pendingLevel >= 0)
			{
				int level = Engine.pendingLevel;
				Engine.pendingLevel = -1;
				try { LoadLevel(level); } catch (Exception e) { Engine.Error(e, "Application.LoadLevel"); }
			}
			Time.Advance();
			Input.End();
			Engine.inFrame = false;
		}
	}

	static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
		internal static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		internal static int pendingLevel = -1, stamp;
		internal static bool inFrame;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// Scene objects in hierarchy order; activeOnly skips inactive subtrees.
		internal static List<GameObject> All(bool activeOnly)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject r in roots) Walk(r, list, activeOnly);
			return list;
		}
		static void Walk(GameObject g, List<GameObject> list, bool activeOnly)
		{
			if (activeOnly && !g.on) return;
			list.Add(g);
			foreach (Transform k in g.transform.kids) Walk(k.go, list, activeOnly);
		}
		static List<GameObject> Subtree(GameObject g)
		{
			List<GameObject> list = new List<GameObject>();
			Walk(g, list, false);
			return list;
		}
		internal static List<Behaviour> Behaviours(List<GameObject> objects = null)
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject g in objects ?? All(true)) foreach (Component c in g.comps) if (c is Behaviour b) list.Add(b);
			return list;
		}

		// Awake when first active, then OnEnable/OnDisable as the behaviour's active-and-enabled state changes.
		internal static void Sync(GameObject g)
		{
			foreach (Behaviour b in Behaviours(Subtree(g))) SyncB(b);
		}
		internal static void SyncB(Behaviour b)
		{
			if (b.destroyed || b.go == null) return;
			if (!b.go.activeInHierarchy)
			{
				if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
				if (b is MonoBehaviour m) Stop(m);
				return;
			}
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			bool want = !b.destroyed && b.enabled && b.go.activeInHierarchy;
			if (want && !b.enabledSent) { b.enabledSent = true; Send(b, "OnEnable"); }
			else if (!want && b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
		}

		internal static void Phase(string message)
		{
			foreach (Behaviour b in Behaviours()) if (b.enabledSent && b.started && !b.destroyed) Send(b, message);
		}

		// Private or public instance method of that name (0 or 1 parameter), looked up once per type.
		internal static void Send(Behaviour b, string message, object arg = null)
		{
			Type type = b.GetType();
			MethodInfo m;
			if (!methods.TryGetValue((type, message), out m))
			{
				for (Type t = type; m == null && t != typeof(Behaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (mi.Name == message && mi.GetParameters().Length <= 1) { m = mi; break; }
				methods[(type, message)] = m;
			}
			if (m == null) return;
			try
			{
				object r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (Exception e) { Error(e, type.Name + "." + message); }
		}

		internal static void Error(Exception e, string where)
		{
			// Unlike Unity, which logs an uncaught exception with its stack trace, this logs a
			// single line of exception type, message and the place given.
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Debug.LogError(e.GetType().Name + ": " + e.Message.Replace('\n', ' ') + " (in " + where + ")");
		}

		internal static void Advance(Coroutine c)
		{
			try
			{
				if (!c.it.MoveNext()) { c.done = true; return; }
			}
			catch (Exception e) { c.done = true; Error(e, "coroutine of " + c.owner.GetType().Name); return; }
			c.wait = c.it.Current;
			c.stamp = stamp;
			if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
		}

		// Resumes routines that yielded before this point: null/WaitForSeconds (due)/Coroutine (done), or WaitForEndOfFrame.
		internal static void Resume(bool endOfFrame, int before)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done || c.stamp >= before) continue;
				if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				object w = c.wait;
				bool ready = endOfFrame ? w is WaitForEndOfFrame
					: w is WaitForEndOfFrame ? false
					: w is WaitForSeconds ? Time.time >= c.until
					: w is Coroutine inner ? inner.done : true;
				if (ready) Advance(c);
			}
			routines.RemoveAll(c => c.done);
		}

		internal static void Stop(MonoBehaviour m)
		{
			foreach (Coroutine c in routines) if (ReferenceEquals(c.owner, m)) c.done = true;
		}

		internal static List<BoxCollider> Colliders()
		{
			List<BoxCollider> list = new List<BoxCollider>();
			foreach (GameObject g in All(true)) foreach (Component c in g.comps) if (c is BoxCollider b && b.enabled) list.Add(b);
			return list;
		}
		static Rigidbody Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody r = t.go.GetComponent<Rigidbody>();
				if (r != null) return r;
			}
			return null;
		}

		// OnCollisionEnter for pairs that start to overlap, where at least one side has a Rigidbody (on it or a parent).
		internal static void StepPhysics()
		{
			List<BoxCollider> cols = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> enter = new List<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
			{
				Rigidbody ra = Body(cols[i]);
				Vector3 amin, amax;
				cols[i].Box(out amin, out amax);
				for (int j = i + 1; j < cols.Count; j++)
				{
					Rigidbody rb = Body(cols[j]);
					if (ra is null && rb is null || ReferenceEquals(ra, rb)) continue;
					Vector3 bmin, bmax;
					cols[j].Box(out bmin, out bmax);
					// Only enabled BoxColliders are tested, as axis-aligned boxes, and boxes that
					// only share a face do not count as overlapping.
					if (amin.x >= bmax.x || bmin.x >= amax.x || amin.y >= bmax.y || bmin.y >= amax.y || amin.z >= bmax.z || bmin.z >= amax.z) continue;
					(Collider, Collider) key = cols[i].id < cols[j].id ? (cols[i], cols[j]) : (cols[j], cols[i]);
					now.Add(key);
					if (!touching.Contains(key)) enter.Add(key);
				}
			}
			touching = now;
			foreach ((Collider a, Collider b) in enter) { Collide(a.go, b); Collide(b.go, a); }
		}
		static void Collide(GameObject g, Collider other)
		{
			if (!g.activeInHierarchy) return;
			Collision collision = new Collision(other);
			foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour m) Send(m, "OnCollisionEnter", collision);
		}

		internal static void Kill(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.comps) c.destroyed = true;
			foreach (Transform k in g.transform.kids) Kill(k.go);
		}

		static void Retire(List<GameObject> objects)
		{
			List<Behaviour> list = Behaviours(objects);
			foreach (Behaviour b in list) if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
			foreach (Behaviour b in list) if (b.awoken && !b.destroyed) Send(b, "OnDestroy");
		}

		internal static void DestroyPending()
		{
			while (doomed.Count > 0)
			{
				Object o = doomed[0];
				doomed.RemoveAt(0);
				if (o.destroyed) continue;
				if (o is GameObject g)
				{
					Retire(Subtree(g));
					g.transform.Detach();
					Kill(g);
				}
				else if (o is Component c)
				{
					// Destroying a Transform is silently skipped here, while Unity refuses it with
					// an error message.
					if (c is Transform) continue;
					if (c is Behaviour b)
					{
						if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
						if (b.awoken) Send(b, "OnDestroy");
					}
					c.go.comps.Remove(c);
					c.destroyed = true;
				}
				else o.destroyed = true;
			}
			routines.RemoveAll(c => c.done || c.owner.destroyed);
		}

		internal static void Unload()
		{
			Retire(All(false));
			foreach (GameObject g in roots.ToArray()) Kill(g);
			roots.Clear();
			doomed.RemoveAll(o => o.destroyed);
			routines.RemoveAll(c => c.owner.destroyed);
			touching.Clear();
		}
	}
}
