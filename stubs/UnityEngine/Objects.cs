// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string _name = "";

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.go != null ? c.go.name : _name; }
			set { Component c = this as Component; if (c != null && (object)c.go != null) c.go.name = value; else _name = value; }
		}

		public int GetInstanceID() { return id; }
		public static void Destroy(Object o) { if (o) EngineHost.Destroy(o, false); }
		public static void DestroyImmediate(Object o) { if (o) EngineHost.Destroy(o, true); }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o is Component ? ((Component)o).go : null);
			// A child object passed here gets its root kept in this stub. Unity applies
			// DontDestroyOnLoad only to root objects and warns otherwise.
			if (g) g.transform.Root.go.keep = true;
		}

		public static Object FindObjectOfType(Type t)
		{
			foreach (Object o in EngineHost.FindAll(t)) return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type t)
		{
			List<Object> l = EngineHost.FindAll(t);
			Object[] a = (Object[])Array.CreateInstance(t, l.Count);
			l.CopyTo(a);
			return a;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray(); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original, false, Vector3.zero, Quaternion.identity); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		internal Object Copy() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; o.destroyed = false; return o; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)EngineHost.NewAsset(typeof(T)); }
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return (object)go != null ? go.tr : null; } }
		/// <summary>
		/// tag has no setter in this stub. Unity also lets the tag be set through a component.
		/// </summary>
		public string tag { get { return go.tag; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public bool CompareTag(string t) { return go.tag == t; }
		public Component GetComponent(Type t)
		{
			if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
			return go.Get(t);
		}
		/// <summary>
		/// This generic lookup skips the destroyed check that GetComponent(Type) makes. A destroyed
		/// component therefore does not raise the MissingReferenceException that Unity throws.
		/// </summary>
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponents<T>() { return go.All<T>(false, false).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return go.All<T>(true, false).ToArray(); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.p)
			{
				T c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class Behaviour : Component
	{
		internal bool en = true, awoken, onEnabled, started;

		public bool enabled
		{
			get { return en; }
			set
			{
				if (en == value) return;
				en = value;
				if (this is MonoBehaviour && (object)go != null) EngineHost.Refresh(go, (MonoBehaviour)this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			return EngineHost.StartRoutine(this, EngineHost.Send(this, methodName) as IEnumerator, methodName);
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) EngineHost.StopRoutine(routine); }
		public void StopCoroutine(string methodName) { EngineHost.StopRoutines(this, methodName); }
		public void StopAllCoroutines() { EngineHost.StopRoutines(this, null); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool active = true, keep, template, inScene;
		public string tag { get; set; }
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			EngineHost.Register(this);
		}

		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return active; } }
		internal bool activeInHierarchy { get { return active && (tr.p == null || tr.p.go.activeInHierarchy); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			EngineHost.Refresh(this, null);
		}

		public Component GetComponent(Type type) { return Get(type); }

		internal Component Get(Type t)
		{
			foreach (Component c in comps) if (t.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps) if (c is T) return (T)(object)c;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			List<T> l = All<T>(true, true);
			return l.Count > 0 ? l[0] : default(T);
		}

		internal List<T> All<T>(bool children, bool first)
		{
			List<T> l = new List<T>();
			Collect(l, children, first);
			return l;
		}

		void Collect<T>(List<T> l, bool children, bool first)
		{
			if (children && !active) return;
			foreach (Component c in comps)
				if (c is T)
				{
					l.Add((T)(object)c);
					if (first) return;
				}
			if (children)
				foreach (Transform t in tr.kids)
				{
					t.go.Collect(l, true, first);
					if (first && l.Count > 0) return;
				}
		}

		public T AddComponent<T>() where T : Component { return (T)EngineHost.AddComponent(this, typeof(T)); }
		public Component AddComponent(string className) { return EngineHost.AddComponent(this, EngineHost.FindType(className)); }
		internal Component AddComponent(Type t) { return EngineHost.AddComponent(this, t); }

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject g in EngineHost.Live())
				if (g.name == path[0] && (path.Length == 1 || g.tr.p == null))
				{
					Transform t = path.Length == 1 ? g.tr : g.tr.FindChild(name.Trim('/').Substring(path[0].Length + 1));
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject g in EngineHost.Live()) if (g.tag == tag) return g;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.Live().FindAll(g => g.tag == tag).ToArray(); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal List<Transform> kids = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		internal Transform Root { get { return p == null ? this : p.Root; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int i) { return kids[i]; }
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
		public Transform parent { get { return p; } set { SetParent(value, true); } }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == p) return;
			for (Transform t = parent; t != null; t = t.p) if (t == this) return;
			Vector3 wp = position, s = lossyScale;
			Quaternion wr = rotation;
			if (p != null) p.kids.Remove(this);
			p = parent;
			if (p != null) p.kids.Add(this);
			if (worldPositionStays)
			{
				rotation = wr;
				position = wp;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
			EngineHost.Refresh(go, null);
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position { get { return p == null ? lp : p.TransformPoint(lp); } set { lp = p == null ? value : p.InverseTransformPoint(value); } }
		public Quaternion rotation { get { return p == null ? lr : p.rotation * lr; } set { lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 lossyScale { get { return p == null ? ls : Vector3.Scale(p.lossyScale, ls); } }
		public Vector3 TransformPoint(Vector3 v) { Vector3 l = lp + lr * Vector3.Scale(ls, v); return p == null ? l : p.TransformPoint(l); }

		public Vector3 InverseTransformPoint(Vector3 v)
		{
			if (p != null) v = p.InverseTransformPoint(v);
			v = Quaternion.Inverse(lr) * (v - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}

		public Vector3 TransformDirection(float x, float y, float z) { return rotation * new Vector3(x, y, z); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 v, Space relativeTo) { position = position + (relativeTo == Space.World ? v : rotation * v); }
		public void Rotate(float x, float y, float z) { lr = lr * Quaternion.Euler(x, y, z); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public bool IsChildOf(Transform t)
		{
			for (Transform x = this; x != null; x = x.p) if (x == t) return true;
			return false;
		}

		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.kids.Find(k => k.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}

	public class RectTransform : Transform
	{
		internal Rect r;
		public Rect rect { get { return r; } }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal int kind, stamp;
		internal double until;
		internal List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }
	public sealed class WaitForFixedUpdate { }
	public sealed class AsyncOperation { }

	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }
}
