// Stand-in for the Unity engine's player loop (UnityEngine.EngineHost): the host's handle to run scenes,
// frames and input, written for this project's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Runs the engine for a host: scenes, frames, input and application events.</summary>
	public static class EngineHost
	{
		internal sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double at;
			public float repeat;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static string pendingLevel;
		internal static Vector3 mousePos, frameMousePos;
		internal static bool mouseHeld, frameMouseHeld, mouseDown, mouseUp;
		static List<MonoBehaviour> pendingAwake;
		static int buildDepth, yieldStamp;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static Dictionary<FieldInfo, object> snapshot;

		/// <summary>A fresh "process": every object gone, statics back to their first values, a new data folder.</summary>
		public static void Reset(string dataPath)
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			pendingLevel = null;
			pendingAwake = null;
			buildDepth = 0;
			mousePos = frameMousePos = Vector3.zero;
			mouseHeld = frameMouseHeld = mouseDown = mouseUp = false;
			string path = Path.GetFullPath(dataPath);
			Directory.CreateDirectory(path);
			if (snapshot == null)
			{
				snapshot = new Dictionary<FieldInfo, object>();
				foreach (Type t in typeof(EngineHost).Assembly.GetTypes())
				{
					if (t.ContainsGenericParameters || t == typeof(EngineHost)) continue;
					try
					{
						foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsLiteral && !f.IsInitOnly) snapshot[f] = f.GetValue(null);
					}
					catch (Exception e) { Console.WriteLine("EngineHost: statics of " + t + " not kept: " + e.GetBaseException().Message); }
				}
			}
			else
			{
				foreach (KeyValuePair<FieldInfo, object> kv in snapshot) kv.Key.SetValue(null, kv.Value);
			}
			Application.persistentDataPath = path;
		}

		/// <summary>Registers the builder that Application.LoadLevel(name) runs.</summary>
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Runs build with Awake/OnEnable held back, then wakes what it created (creation order).</summary>
		public static void Build(Action build)
		{
			if (pendingAwake == null) pendingAwake = new List<MonoBehaviour>();
			buildDepth++;
			try { build(); }
			finally { buildDepth--; }
			if (buildDepth > 0) return;
			List<MonoBehaviour> list = pendingAwake;
			pendingAwake = null;
			foreach (MonoBehaviour b in list) b.pendingBuild = false;
			foreach (MonoBehaviour b in list)
				if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
		}

		/// <summary>One frame: clocks, input edges, Start, Update, coroutines, Invoke, end of frame.</summary>
		public static void Frame(float dt = 1f / 60f)
		{
			Time.Advance(dt);
			int frame = Time.frameCount;
			mouseDown = mouseHeld && !frameMouseHeld;
			mouseUp = !mouseHeld && frameMouseHeld;
			frameMouseHeld = mouseHeld;
			frameMousePos = mousePos;

			MonoBehaviour[] live = behaviours.ToArray();
			foreach (MonoBehaviour b in live)
				if (!b.destroyed && b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					Call(b, "Start", null);
				}
			// Only Start and Update are called each frame here, while Unity also calls FixedUpdate
			// and LateUpdate, which this loop never calls.
			foreach (MonoBehaviour b in live)
				if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update", null);

			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.yieldFrame >= frame) continue;
				if (c.waitKind == 0 || (c.waitKind == 1 && Time.now >= c.resumeAt) || (c.waitKind == 2 && Time.real >= c.resumeAt)) Step(c);
			}

			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (!invokes.Contains(e)) continue;
				if (e.owner.destroyed) { invokes.Remove(e); continue; }
				if (Time.now < e.at) continue;
				if (e.repeat > 0f) e.at += e.repeat;
				else invokes.Remove(e);
				// If the script has no method of that name, Call returns without a message here,
				// while Unity logs that the invoked method couldn't be called.
				Call(e.owner, e.method, null);
			}

			// End of frame.
			int stamp = yieldStamp;
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.waitKind == 3 && c.resumeAt <= stamp) Step(c);
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
		}

		/// <summary>Mouse state as the host sees it; edges are taken against the previous frame.</summary>
		public static void SetMouse(Vector3 screenPos, bool held)
		{
			mousePos = screenPos;
			mouseHeld = held;
		}

		public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", new object[] { paused }); }

		public static void ApplicationQuit() { SendToAll("OnApplicationQuit", null); }

		/// <summary>Every live GameObject, in creation order.</summary>
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		static void SendToAll(string method, object[] args)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy) Call(b, method, args);
		}

		static void LoadLevelNow(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
				return;
			}
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad) DestroyNow(g);
			Application.loadedLevelName = name;
			Time.levelStart = Time.now;
			Build(build);
		}

		// ---- lifecycle ----

		internal static void Register(MonoBehaviour b)
		{
			behaviours.Add(b);
			if (buildDepth > 0)
			{
				b.pendingBuild = true;
				pendingAwake.Add(b);
			}
			else if (b.gameObject.activeInHierarchy) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null);
			}
			if (!b.destroyed && b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy)
			{
				b.onEnableCalled = true;
				Call(b, "OnEnable", null);
			}
		}

		internal static void Activated(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed && !b.pendingBuild && g.activeInHierarchy) Wake(b);
		}

		internal static void Deactivated(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour b)
				{
					if (b.onEnableCalled)
					{
						b.onEnableCalled = false;
						Call(b, "OnDisable", null);
					}
					StopCoroutines(b, x => true);
				}
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (b.enabled) { if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Wake(b); }
			else if (b.onEnableCalled)
			{
				b.onEnableCalled = false;
				Call(b, "OnDisable", null);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var g = o as GameObject;
			if (g == null)
			{
				var c = o as Component;
				// A Transform is left in place without any message here, while Unity refuses to
				// destroy a Transform component and logs an error.
				if (c == null || c is Transform) { o.destroyed = c == null; return; }
				var b = c as MonoBehaviour;
				if (b != null) EndBehaviour(b, true);
				if (b != null) Forget(b);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			var tree = new List<GameObject>();
			g.transform.CollectSubtree(tree, x => true);
			foreach (GameObject x in tree)
				foreach (Component c in x.components.ToArray())
					if (c is MonoBehaviour b) EndBehaviour(b, false);
			foreach (GameObject x in tree)
				foreach (Component c in x.components.ToArray())
					if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy", null);
			foreach (GameObject x in tree)
			{
				foreach (Component c in x.components)
				{
					if (c is MonoBehaviour b) Forget(b);
					c.destroyed = true;
				}
				x.destroyed = true;
				objects.Remove(x);
			}
			if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
		}

		static void EndBehaviour(MonoBehaviour b, bool andDestroy)
		{
			if (b.onEnableCalled)
			{
				b.onEnableCalled = false;
				Call(b, "OnDisable", null);
			}
			if (andDestroy && b.awoken) Call(b, "OnDestroy", null);
		}

		static void Forget(MonoBehaviour b)
		{
			StopCoroutines(b, x => true);
			invokes.RemoveAll(i => i.owner == (object)b);
			behaviours.Remove(b);
		}

		/// <summary>Finds an instance method by name up the class chain; argCount -1 takes 0 or 1 parameters.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && !m.IsGenericMethodDefinition && (n == argCount || (argCount == -1 && n <= 1)) && (found == null || n == 0)) found = m;
				}
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a script's method by name if it has one; an IEnumerator result runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour b, string name, object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args == null ? 0 : args.Length);
			if (m == null) return;
			try
			{
				var routine = m.Invoke(b, args) as IEnumerator;
				if (routine != null) StartCoroutine(b, routine, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more)
			{
				c.done = true;
				coroutines.Remove(c);
				foreach (Coroutine w in c.waiters)
					if (!w.done) Step(w);
				return;
			}
			object y = c.routine.Current;
			if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested, null);
			c.yieldFrame = Time.frameCount;
			c.waitKind = 0;
			if (y is WaitForSeconds ws) { c.waitKind = 1; c.resumeAt = Time.now + ws.seconds; }
			else if (y is WaitForSecondsRealtime wr) { c.waitKind = 2; c.resumeAt = Time.real + wr.seconds; }
			else if (y is WaitForEndOfFrame) { c.waitKind = 3; c.resumeAt = ++yieldStamp; }
			else if (y is Coroutine inner && !inner.done) { c.waitKind = 4; inner.waiters.Add(c); }
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && match(c))
				{
					c.done = true;
					coroutines.Remove(c);
				}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.now + time, repeat = repeat });
		}

		// ---- Instantiate ----

		internal static GameObject Clone(GameObject src)
		{
			var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
			var made = new List<Component>();
			GameObject root = CloneTree(src, null, map, made);
			foreach (Component c in made) Remap(c, map);
			foreach (Component c in made)
				if (c is MonoBehaviour b) Register(b);
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, Object> map, List<Component> made)
		{
			var g = new GameObject(src.name) { layer = src.layer };
			g.active = src.activeSelf;
			map[src] = g;
			map[src.transform] = g.transform;
			Transform t = g.transform, st = src.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null)
			{
				t.parentTr = parent;
				parent.children.Add(t);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				// MemberwiseClone copies every instance field, private and unserialized ones
				// included. Unity's Instantiate copies only serialized fields, so the other fields
				// of a Unity clone start at their initial values.
				var copy = (Component)c.ShallowCopy();
				copy.go = g;
				if (copy is MonoBehaviour b) b.awoken = b.onEnableCalled = b.started = b.pendingBuild = false;
				g.components.Add(copy);
				map[c] = copy;
				made.Add(copy);
			}
			foreach (Transform child in st.children) CloneTree(child.gameObject, t, map, made);
			return g;
		}

		/// <summary>Points the script fields that reference the original hierarchy at the clone (fields, arrays and lists).</summary>
		static void Remap(Component c, Dictionary<object, Object> map)
		{
			// Only references held directly in a field, an array or a List<T> are pointed at the
			// clone here. References inside nested plain objects keep pointing at the original,
			// while Unity also remaps references in nested serializable fields.
			for (Type t = c.GetType(); t.Namespace == null || !t.Namespace.StartsWith("UnityEngine"); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					Object mapped;
					if (v is Object o) { if (map.TryGetValue(o, out mapped)) f.SetValue(c, mapped); }
					else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					{
						var copy = (Array)a.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is object e && map.TryGetValue(e, out mapped)) copy.SetValue(mapped, i);
						f.SetValue(c, copy);
					}
					else if (v is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)
						&& typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						var copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object e in list) copy.Add(e != null && map.TryGetValue(e, out mapped) ? mapped : e);
						f.SetValue(c, copy);
					}
				}
		}
	}
}
