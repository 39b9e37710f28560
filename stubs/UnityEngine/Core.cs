// Stand-in for the Unity engine's object model (UnityEngine: Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour with its lifecycle, coroutines and Invoke), written for this project's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base of engine objects; compares equal to null once destroyed.</summary>
	public class Object
	{
		internal bool destroyed;
		string objName;

		public virtual string name
		{
			get { return objName; }
			set { objName = value; }
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// The type appears by its short name here, while Unity's ToString gives the
		/// namespace-qualified name, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Destroys at the end of the current frame (a GameObject with its children).</summary>
		public static void Destroy(Object obj)
		{
			if (obj != null && !EngineHost.pendingDestroy.Contains(obj)) EngineHost.pendingDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.dontDestroyOnLoad = true;
		}

		/// <summary>Clones a GameObject (or a component's GameObject) with its components and children.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject or a component can be cloned here, and any other Object ends in an
			// invalid cast. Unity's Instantiate also clones assets such as materials and
			// ScriptableObjects.
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			GameObject clone = EngineHost.Clone(src);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			if (original is GameObject) return clone;
			return clone.components[src.components.IndexOf((Component)original)];
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		internal bool active = true;
		Transform tr;

		public GameObject(string name)
		{
			this.name = name;
			EngineHost.objects.Add(this);
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is accepted here, while Unity takes only layers 0 to 31 and logs an error for
		/// any other value.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			tr.ChangeActivity(() => active = value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			c.Added();
			if (c is MonoBehaviour mb) EngineHost.Register(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var objs = new List<GameObject>();
			tr.CollectSubtree(objs, g => includeInactive || g.activeInHierarchy);
			var list = new List<T>();
			foreach (GameObject g in objs)
				foreach (Component c in g.components)
					if (c is T t) list.Add(t);
			return list.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		/// <summary>Called once the component is on its GameObject.</summary>
		internal virtual void Added() { }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	/// <summary>Position, rotation and scale in a parent/child hierarchy.</summary>
	public class Transform : Component
	{
		internal Transform parentTr;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform() { }

		public Transform parent { get { return parentTr; } }

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>Moves under p (null: to the root), keeping the world position, rotation and scale if asked.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTr) return;
			Vector3 pos = position, scl = lossyScale;
			Quaternion rot = rotation;
			ChangeActivity(() =>
			{
				if (parentTr != null) parentTr.children.Remove(this);
				parentTr = p;
				if (p != null) p.children.Add(this);
				if (worldPositionStays)
				{
					position = pos;
					rotation = rot;
					Vector3 ps = p == null ? Vector3.one : p.lossyScale;
					localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
				}
			});
		}

		/// <summary>Makes the change, then wakes the objects below this one that it activated and disables those it deactivated.</summary>
		internal void ChangeActivity(Action change)
		{
			var was = new List<GameObject>();
			CollectSubtree(was, g => g.activeInHierarchy);
			change();
			var now = new List<GameObject>();
			CollectSubtree(now, g => g.activeInHierarchy);
			foreach (GameObject g in now)
				if (!was.Contains(g)) EngineHost.Activated(g);
			foreach (GameObject g in was)
				if (!now.Contains(g)) EngineHost.Deactivated(g);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		/// <summary>
		/// This is internal here, so scripts cannot read or set it, unlike Unity, where
		/// localRotation is public.
		/// </summary>
		internal Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		/// <summary>
		/// This is internal here, while Unity's lossyScale is a public read-only property.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl); }
		}

		public Quaternion rotation
		{
			get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
			set { localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}

		public Vector3 position
		{
			get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
			set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}

		/// <summary>
		/// TransformPoint and InverseTransformPoint are internal here, while both are public in
		/// Unity.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
		}

		/// <summary>Adds this object and its descendants (depth first) that match.</summary>
		internal void CollectSubtree(List<GameObject> list, Predicate<GameObject> match)
		{
			if (match(go)) list.Add(go);
			foreach (Transform c in children) c.CollectSubtree(list, match);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb) EngineHost.EnabledChanged(mb);
			}
		}
	}

	/// <summary>
	/// Script base: the engine calls Awake, OnEnable, Start, Update, OnDisable, OnDestroy,
	/// OnApplicationPause and OnApplicationQuit by name when the script declares them.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onEnableCalled, started, pendingBuild;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value == null ? -1 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			var routine = m.Invoke(this, args) as IEnumerator;
			return routine == null ? null : EngineHost.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
	}

	public class YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int yieldFrame;
		internal int waitKind; // 0 next frame, 1 scaled time, 2 real time, 3 end of frame, 4 other coroutine
		internal double resumeAt;
		internal List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal float seconds;
		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Frame gives this no wait of its own, so yielding it resumes the coroutine on the next frame
	/// as any unknown yield value does. Unity resumes it after the next fixed-time physics step.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A finished operation; yielding it waits one frame.</summary>
	public class AsyncOperation : YieldInstruction { }
}
