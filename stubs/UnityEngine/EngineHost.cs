// Stand-in for the Unity engine (UnityEngine): the engine's own loop (object registry, messages, coroutines, scenes, frames) driven by the start program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>
		/// Unity builds this path from the platform and the company and product names. This stub
		/// starts with one fixed folder in the user's home directory.
		/// </summary>
		public static string PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
		public static bool DebugBuild;
		public static bool QuitRequested { get; internal set; }
		public static int ExceptionCount { get; private set; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<string> sceneNames = new List<string>();
		static List<Action> builders = new List<Action>();
		internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static List<Coroutine> routines = new List<Coroutine>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Object> doomed = new List<Object>();
		static List<GameObject> deferred = new List<GameObject>();
		static int building;
		internal static string pendingLoad;
		internal static int loadedLevel;
		internal static string loadedLevelName = "";
		internal static int fixedSteps;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void Reset()
		{
			foreach (GameObject g in objects) Kill(g);
			foreach (Object o in prefabs.Values) { GameObject g = o is GameObject ? (GameObject)o : null; if (g) Kill(g); else o.destroyed = true; }
			objects.Clear(); sceneNames.Clear(); builders.Clear(); prefabs.Clear(); routines.Clear(); behaviours.Clear(); doomed.Clear(); deferred.Clear();
			building = 0; pendingLoad = null; loadedLevel = 0; loadedLevelName = ""; fixedSteps = 0; QuitRequested = false; ExceptionCount = 0;
			Time.Reset(); Input.Reset(); Physics.Reset(); Resources.cache.Clear(); Screen.Reset(); Application.targetFrameRate = -1;
			// Unity seeds UnityEngine.Random differently at each start. Here every Reset seeds it
			// with 1, so runs repeat the same random sequence.
			AudioListener.pause = false; Random.rng = new System.Random(1); PlayerPrefs.Forget();
		}

		static void Kill(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.comps) c.destroyed = true;
			foreach (Transform t in g.tr.kids) Kill(t.go);
		}

		public static void RegisterScene(string name, Action build) { sceneNames.Add(name); builders.Add(build); }

		public static void RegisterPrefab(string path, Object prefab)
		{
			prefabs[path] = prefab;
			GameObject g = prefab as GameObject ?? (prefab is Component ? ((Component)prefab).go : null);
			if (g == null) return;
			if (g.tr.p != null) g.tr.SetParent(null, true);
			g.active = true;
			Template(g);
		}

		static void Template(GameObject g)
		{
			g.template = true;
			g.inScene = false;
			foreach (Component c in g.comps)
				if (c is MonoBehaviour)
				{
					((MonoBehaviour)c).onEnabled = false;
					StopRoutines((MonoBehaviour)c, null);
				}
			objects.Remove(g);
			deferred.Remove(g);
			foreach (Transform t in g.tr.kids) Template(t.go);
		}

		public static void LoadScene(string name)
		{
			int i = sceneNames.IndexOf(name);
			pendingLoad = null;
			if (i < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.tr.p == null && !g.keep) DestroyNow(g);
			loadedLevel = i;
			loadedLevelName = name;
			Time.levelStart = Time.now;
			building++;
			try { builders[i](); }
			catch (Exception e) { LogException(e); }
			finally { building--; }
			Flush();
			foreach (MonoBehaviour b in Behaviours()) Send(b, "OnLevelWasLoaded", i);
		}

		public static void Step(int frames = 1)
		{
			for (int f = 0; f < frames && !QuitRequested; f++) Frame();
		}

		static void Frame()
		{
			Input.BeginFrame();
			Time.Advance();
			RunStarts();
			while (Time.fixedTime + Time.fixedDelta <= Time.now + 1e-9)
			{
				Time.fixedTime += Time.fixedDelta;
				Time.inFixed = true;
				Call(0);
				Physics.Step();
				fixedSteps++;
				RunRoutines(2);
				Time.inFixed = false;
			}
			RunStarts();
			Call(1);
			RunRoutines(0);
			Call(2);
			GUI.Drawn.Clear();
			// OnGUI runs once per frame here. Unity calls it several times a frame: once for each
			// GUI event, such as layout, repaint and input events.
			Call(3);
			RunRoutines(3);
			while (doomed.Count > 0)
			{
				Object[] d = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in d) DestroyNow(o);
			}
			if (pendingLoad != null) LoadScene(pendingLoad);
		}

		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetMouse(Vector2 screenPos, bool leftDown) { Input.SetMouse(screenPos, leftDown); }
		public static void SetAcceleration(Vector3 a) { Input.accel = a; }

		// objects
		internal static void Register(GameObject g)
		{
			g.inScene = true;
			objects.Add(g);
		}

		internal static List<GameObject> Live()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject g in objects) if (!g.destroyed && g.activeInHierarchy) l.Add(g);
			return l;
		}

		internal static List<Object> FindAll(Type t)
		{
			List<Object> l = new List<Object>();
			foreach (GameObject g in Live())
			{
				if (t.IsInstanceOfType(g)) l.Add(g);
				foreach (Component c in g.comps) if (t.IsInstanceOfType(c) && !c.destroyed) l.Add(c);
			}
			return l;
		}

		// enabled behaviours on active scene objects (onEnabled is kept by Refresh), in order of adding
		internal static List<MonoBehaviour> Behaviours()
		{
			// Unity guarantees no order between scripts unless an execution order is set. Here
			// messages follow the order in which behaviours were added.
			return behaviours.FindAll(b => b.onEnabled);
		}

		internal static Type FindType(string name)
		{
			Type t = typeof(EngineHost).Assembly.GetType("UnityEngine." + name) ?? typeof(EngineHost).Assembly.GetType(name);
			if (t == null)
				foreach (Type x in typeof(EngineHost).Assembly.GetTypes()) if (x.Name == name && typeof(Component).IsAssignableFrom(x)) return x;
			return t;
		}

		internal static Component AddComponent(GameObject g, Type t)
		{
			if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
			{
				Debug.LogError("AddComponent: cannot add " + (t == null ? "an unknown type" : t.Name));
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(t)) return t.IsInstanceOfType(g.tr) ? g.tr : SwapTransform(g, t);
			adding.Add(t);
			try
			{
				foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
					if (r.type != null && !r.type.IsAbstract && g.Get(r.type) == null && !adding.Exists(a => r.type.IsAssignableFrom(a))) AddComponent(g, r.type);
			}
			finally { adding.Remove(t); }
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = g;
			Fill(c, 0);
			g.comps.Add(c);
			if (c is MonoBehaviour)
			{
				behaviours.Add((MonoBehaviour)c);
				Refresh(g, (MonoBehaviour)c);
			}
			return c;
		}

		static List<Type> adding = new List<Type>();

		static Transform SwapTransform(GameObject g, Type t)
		{
			Transform o = g.tr, n = (Transform)Activator.CreateInstance(t, true);
			n.go = g; n.p = o.p; n.kids = o.kids; n.lp = o.lp; n.lr = o.lr; n.ls = o.ls;
			foreach (Transform k in n.kids) k.p = n;
			if (n.p != null) n.p.kids[n.p.kids.IndexOf(o)] = n;
			g.comps[0] = g.tr = n;
			o.destroyed = true;
			return n;
		}

		internal static Object NewAsset(Type t)
		{
			Object o = (Object)Activator.CreateInstance(t, true);
			Fill(o, 0);
			Send(o, "Awake");
			Send(o, "OnEnable");
			return o;
		}

		// Awake / OnEnable / OnDisable bookkeeping after activation, enabling, adding or parenting
		internal static void Refresh(GameObject g, MonoBehaviour only)
		{
			if (building > 0) { if (!deferred.Contains(g)) deferred.Add(g); return; }
			bool act = g.inScene && !g.destroyed && g.activeInHierarchy;
			if (only != null) { Refresh(only, act); return; }
			foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour) Refresh((MonoBehaviour)c, act && g.activeInHierarchy);
			foreach (Transform t in g.tr.kids.ToArray()) Refresh(t.go, null);
		}

		static void Refresh(MonoBehaviour b, bool act)
		{
			if (b.destroyed) return;
			if (act && !b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
				act = !b.destroyed && b.go.activeInHierarchy;
			}
			bool want = act && b.en;
			if (want && !b.onEnabled) { b.onEnabled = true; Send(b, "OnEnable"); }
			else if (!want && b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
			if (!act) StopRoutines(b, null);
		}

		static void Flush()
		{
			if (building > 0) return;
			while (deferred.Count > 0)
			{
				GameObject[] d = deferred.ToArray();
				deferred.Clear();
				foreach (GameObject g in d) Refresh(g, null);
			}
		}

		// destruction
		internal static void Destroy(Object o, bool now)
		{
			if (o is GameObject && ((GameObject)o).template && !now) return;
			if (now) DestroyNow(o);
			else if (!doomed.Contains(o)) doomed.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if (g != null)
			{
				if (g.tr.p != null) { g.tr.p.kids.Remove(g.tr); g.tr.p = null; }
				DestroyTree(g);
			}
			else if (c != null)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				Dispose(c);
				c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Transform t in g.tr.kids.ToArray()) DestroyTree(t.go);
			foreach (Component c in g.comps.ToArray()) Dispose(c);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void Dispose(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.destroyed)
			{
				if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
				StopRoutines(b, null);
				if (b.awoken) Send(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		// messages
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		static MethodInfo FindMethod(Type t, string name, int argc)
		{
			var key = (t, name, argc);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type k = t; found == null && k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(All))
					if (m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters) { found = m; break; }
			methods[key] = found;
			return found;
		}

		internal static object Send(object target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args.Length);
			if (m == null && args.Length > 0) { m = FindMethod(target.GetType(), name, 0); args = new object[0]; }
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
			return null;
		}

		internal static void LogException(Exception e)
		{
			ExceptionCount++;
			Console.Out.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}

		static readonly string[] hot = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
		static Dictionary<Type, MethodInfo[]> hotCache = new Dictionary<Type, MethodInfo[]>();

		static void Call(int msg)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				MethodInfo[] m;
				if (!hotCache.TryGetValue(b.GetType(), out m)) hotCache[b.GetType()] = m = Array.ConvertAll(hot, h => FindMethod(b.GetType(), h, 0));
				if (m[msg] == null || !b.onEnabled || b.destroyed || !b.started) continue;
				try { m[msg].Invoke(b, null); }
				catch (TargetInvocationException e) { LogException(e.InnerException); }
			}
		}

		// One destroyed before its Start (as in its Awake) gets neither Start nor Update.
		static void RunStarts()
		{
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started && b.onEnabled && !b.destroyed && !Doomed(b))
				{
					b.started = true;
					IEnumerator e = Send(b, "Start") as IEnumerator;
					if (e != null) StartRoutine(b, e, null);
				}
		}

		static bool Doomed(MonoBehaviour b)
		{
			if (doomed.Contains(b)) return true;
			for (Transform t = b.go.tr; t != null; t = t.p) if (doomed.Contains(t.go)) return true;
			return false;
		}

		// coroutines: kind 0 = next frame or seconds, 2 = fixed step, 3 = end of frame, 4 = waiting on another
		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator e, string method)
		{
			Coroutine c = new Coroutine { owner = b, routine = e, method = method };
			if (e == null) { c.done = true; return c; }
			if (!b || !b.go.inScene || !b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				c.done = true;
				return c;
			}
			routines.Add(c);
			Resume(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			while (!c.done)
			{
				bool more = false;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { LogException(e); }
				if (c.done) return;
				if (!more) { Finish(c); return; }
				object y = c.routine.Current;
				c.stamp = Time.frameCount;
				c.kind = 0;
				c.until = 0;
				if (y is IEnumerator) y = StartRoutine(c.owner, (IEnumerator)y, null);
				if (y is Coroutine)
				{
					Coroutine w = (Coroutine)y;
					if (w.done) continue;
					c.kind = 4;
					w.waiters.Add(c);
				}
				else if (y is WaitForSeconds) c.until = Time.now + ((WaitForSeconds)y).seconds;
				else if (y is WaitForFixedUpdate) { c.kind = 2; c.stamp = fixedSteps; }
				else if (y is WaitForEndOfFrame) c.kind = 3;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			routines.Remove(c);
			foreach (Coroutine w in c.waiters.ToArray()) if (!w.done) Resume(w);
		}

		static void RunRoutines(int kind)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done || c.kind != kind) continue;
				if (kind == 0 && (c.stamp >= Time.frameCount || c.until > Time.now + 1e-6)) continue;
				if (kind == 2 && c.stamp >= fixedSteps) continue;
				Resume(c);
			}
		}

		internal static void StopRoutine(Coroutine c)
		{
			c.done = true;
			routines.Remove(c);
		}

		internal static void StopRoutines(MonoBehaviour b, string method)
		{
			foreach (Coroutine c in routines.ToArray())
				if (c.owner == (object)b && (method == null || c.method == method)) StopRoutine(c);
		}

		// serialized fields (public or [SerializeField]; every field of the engine's own types)
		static Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		internal static List<FieldInfo> Fields(Type t)
		{
			List<FieldInfo> l;
			if (fieldCache.TryGetValue(t, out l)) return l;
			l = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component) && k != typeof(Behaviour)
				&& k != typeof(MonoBehaviour) && k != typeof(ScriptableObject) && k != typeof(Transform); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(All))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
					if (k.Namespace == "UnityEngine") { l.Add(f); continue; }
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (Serializable(f.FieldType, 0)) l.Add(f);
				}
			fieldCache[t] = l;
			return l;
		}

		static bool Serializable(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), 1);
			if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], 1);
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
		}

		// what the serializer leaves in a fresh component: no null strings, arrays, lists or [Serializable] objects
		internal static void Fill(object o, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(o) != null || f.DeclaringType.Namespace == "UnityEngine" || typeof(Object).IsAssignableFrom(t)) continue;
				if (t == typeof(string)) f.SetValue(o, "");
				else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsClass && !t.IsAbstract)
				{
					object v = New(t);
					if (!(v is IList)) Fill(v, depth + 1);
					f.SetValue(o, v);
				}
			}
		}

		internal static object New(Type t)
		{
			ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return c != null ? c.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		// Instantiate
		internal static Object Clone(Object o, bool place, Vector3 pos, Quaternion rot)
		{
			if (!o) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = o as GameObject ?? (o is Component ? ((Component)o).go : null);
			if (src == null)
			{
				Object a = o.Copy();
				a.name = o.name + "(Clone)";
				return a;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			building++;
			try
			{
				root = CloneTree(src, null, map);
				root.name = src.name + "(Clone)";
				root.tr.lp = place ? pos : src.tr.position;
				root.tr.lr = place ? rot : src.tr.rotation;
				foreach (KeyValuePair<object, object> e in new List<KeyValuePair<object, object>>(map))
					if (e.Key is Component) CopyFields(e.Key, e.Value, map, 0);
			}
			finally { building--; }
			Refresh(root, null);
			Flush();
			return (Object)map[o];
		}

		static GameObject CloneTree(GameObject g, Transform parent, Dictionary<object, object> map)
		{
			GameObject n = new GameObject(g.name);
			n.tag = g.tag;
			n.layer = g.layer;
			n.active = g.active;
			if (g.tr.GetType() != typeof(Transform)) SwapTransform(n, g.tr.GetType());
			n.tr.p = parent;
			if (parent != null) parent.kids.Add(n.tr);
			n.tr.lp = g.tr.lp; n.tr.lr = g.tr.lr; n.tr.ls = g.tr.ls;
			map[g] = n;
			map[g.tr] = n.tr;
			foreach (Component c in g.comps)
			{
				if (c is Transform) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.go = n;
				if (c is Behaviour) ((Behaviour)d).en = ((Behaviour)c).en;
				n.comps.Add(d);
				if (d is MonoBehaviour) behaviours.Add((MonoBehaviour)d);
				map[c] = d;
			}
			foreach (Transform k in g.tr.kids) CloneTree(k.go, n.tr, map);
			return n;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map, depth));
		}

		static object Remap(object v, Dictionary<object, object> map, int depth)
		{
			object m;
			if (v == null) return null;
			if (map.TryGetValue(v, out m)) return m;
			Type t = v.GetType();
			if (v is Object || t.IsValueType || v is string || depth > 7) return v;
			if (t.IsArray)
			{
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) n.Add(Remap(x, map, depth + 1));
				return n;
			}
			// Unity's Instantiate deep-copies serialized [Serializable] class instances whatever
			// assembly declares them. Here an instance of a class from another assembly is shared
			// by reference between source and clone.
			if (t.Assembly != typeof(EngineHost).Assembly || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
			object c = New(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}
	}
}
