// Stand-in for the Orthello 2D plug-in (OT): registries by name, prototypes, the view and the runner for tweens and paths.
using System.Collections.Generic;
using UnityEngine;

public delegate void OTObjectDelegate(OTObject owner);

public enum OTObjectType { AnimatingSprite }

// One OT object runs the tweens and path controllers each frame (scaled time). The scene may hold one;
// otherwise the first tween or path creates it. Prototypes for CreateObject are registered by the start
// with RegisterPrototype (a template GameObject, keyed by its name).
public class OT : MonoBehaviour
{
	static OT inst;
	static OTView _view;
	static readonly List<OTAnimation> animations = new List<OTAnimation>();
	static readonly List<OTContainer> containers = new List<OTContainer>();
	static readonly Dictionary<string, GameObject> prototypes = new Dictionary<string, GameObject>();
	static readonly List<System.Func<float, bool>> jobs = new List<System.Func<float, bool>>();

	public static OTView view {
		get {
			if (_view == null) _view = (OTView)FindObjectOfType(typeof(OTView));
			if (_view == null) _view = new GameObject("OTView").AddComponent<OTView>();
			return _view;
		}
	}

	// The prototype is deactivated so that only its clones run.
	public static void RegisterPrototype(GameObject prototype) {
		prototype.SetActive(false);
		prototypes[prototype.name] = prototype;
	}

	public static GameObject CreateObject(string name) {
		GameObject proto;
		if (!prototypes.TryGetValue(name, out proto) || proto == null) {
			Debug.LogError("OT.CreateObject: no prototype named " + name);
			return null;
		}
		GameObject go = Instantiate<GameObject>(proto);
		go.name = name;
		go.SetActive(true);
		return go;
	}

	public static OTObject CreateSprite(OTObjectType type) {
		return new GameObject("AnimatingSprite").AddComponent<OTAnimatingSprite>();
	}

	public static void DestroyObject(GameObject go) { if (go != null) Destroy(go); }

	// Sprites update themselves; OT holds no control over them to give up.
	public static void NotControlling(OTObject o) { }

	public static void RegisterAnimation(OTAnimation a) { if (!animations.Contains(a)) animations.Add(a); }
	public static void RegisterContainer(OTContainer c) { if (!containers.Contains(c)) containers.Add(c); }

	public static OTAnimation AnimationByName(string name) { return Find(animations, name); }
	public static OTContainer ContainerByName(string name) { return Find(containers, name); }

	static T Find<T>(List<T> list, string name) where T : Object {
		list.RemoveAll(o => o == null);
		return list.Find(o => o.name == name);
	}

	// A job gets the scaled frame time and answers true while it still runs.
	internal static void Run(System.Func<float, bool> job) {
		if (inst == null) inst = (OT)FindObjectOfType(typeof(OT));
		if (inst == null) inst = new GameObject("OT").AddComponent<OT>();
		jobs.Add(job);
	}

	void Awake() { inst = this; }

	void Update() {
		if (inst != this) return;
		foreach (var job in jobs.ToArray())
			if (!job(Time.deltaTime)) jobs.Remove(job);
	}
}
