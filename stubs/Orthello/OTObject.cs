// Stand-in for the Orthello 2D plug-in (OT): objects and sprites tied to their GameObject's transform and renderer.
using System.Collections.Generic;
using UnityEngine;

// position is the local x,y, depth the local z, size the local x,y scale, rotation the local z angle;
// visible is the Renderer's enabled flag (a Renderer is added when missing).
public class OTObject : MonoBehaviour
{
	public enum Pivot { Center }

	public Pivot pivot = Pivot.Center;
	public bool passive, dirtyChecks;
	readonly List<OTActionController> controllers = new List<OTActionController>();

	public Vector2 position {
		get { return transform.localPosition; }
		set { transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z); }
	}
	public int depth {
		get { return Mathf.RoundToInt(transform.localPosition.z); }
		set { Vector3 p = transform.localPosition; p.z = value; transform.localPosition = p; }
	}
	public Vector2 size {
		get { return transform.localScale; }
		set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
	}
	public float rotation {
		get { return transform.localEulerAngles.z; }
		set { Vector3 e = transform.localEulerAngles; e.z = value; transform.localEulerAngles = e; }
	}
	public bool visible {
		get { return Rend().enabled; }
		set { Rend().enabled = value; }
	}
	public bool collidable { get { return GetComponent<BoxCollider>() != null; } }

	protected Renderer Rend() {
		Renderer r = GetComponent<Renderer>();
		return r != null ? r : gameObject.AddComponent<Renderer>();
	}

	// Changes apply at once, so there is nothing pending to force.
	public void ForceUpdate() { }

	public void AddController(OTActionController c) { if (!controllers.Contains(c)) controllers.Add(c); }

	protected virtual void Awake() { Rend(); }

	protected virtual void Update() {
		foreach (var c in controllers.ToArray()) c.Step(Time.deltaTime);
	}
}

public class OTSprite : OTObject
{
	public float alpha = 1;
	public bool flipHorizontal;
	public int frameIndex;
	public string frameName;
	public Texture image;
	public OTContainer spriteContainer;
}

public class OTFilledSprite : OTSprite
{
	// World units per second; the texture offset moves by scrollSpeed / size each second.
	public Vector2 scrollSpeed;

	Material Mat() { Renderer r = GetComponent<Renderer>(); return r != null ? r.material : null; }

	public void Refill() { Material m = Mat(); if (m != null) m.mainTextureOffset = Vector2.zero; }

	protected override void Update() {
		base.Update();
		Material m = Mat();
		Vector2 s = size;
		if (m == null || s.x == 0 || s.y == 0) return;
		Vector2 o = m.mainTextureOffset;
		m.mainTextureOffset = new Vector2(o.x + scrollSpeed.x * Time.deltaTime / s.x, o.y + scrollSpeed.y * Time.deltaTime / s.y);
	}
}

// A path runs through the shape's child transforms in order (world positions).
public class OTShape : OTObject
{
	public OTPathController IsPathFor(GameObject owner, float duration, bool loop, float startRotation) {
		var pts = new List<Vector3>();
		for (int i = 0; i < transform.childCount; i++) pts.Add(transform.GetChild(i).position);
		return new OTPathController(this, owner, pts, duration, loop, startRotation);
	}
}

// Plays framesets of its animation: each frame lasts 1/animation.fps seconds of scaled time, so a
// paused game or a disabled sprite stops it. onAnimationFrame is raised on entering each frame,
// onAnimationFinish when a play that does not loop ends. frameIndex is the container frame shown.
// A frameset name the animation lacks (or no animation) plays a default blank frameset of 8 frames.
public class OTAnimatingSprite : OTSprite
{
	public OTObjectDelegate onAnimationFinish, onAnimationFrame;
	public new OTAnimation animation;
	public bool looping, playOnStart;
	public string animationFrameset { get; private set; }
	public bool isPlaying { get; private set; }

	readonly List<int> frames = new List<int>();
	readonly List<string> names = new List<string>();
	bool loop;
	float time;
	int shown, serial;

	public void Play() {
		if (animation != null && animation.framesets != null && animation.framesets.Length > 0) Begin(animation.framesets, looping, false);
		else Play("");
	}
	public void Play(string frameset) { Begin(Sets(frameset), looping, false); }
	public void PlayOnce(string frameset) { Begin(Sets(frameset), false, false); }
	public void PlayLoop(string frameset) { Begin(Sets(frameset), true, false); }
	public void PlayBackward(string frameset) { Begin(Sets(frameset), false, true); }
	public void Stop() { isPlaying = false; }

	OTAnimationFrameset[] Sets(string name) {
		OTAnimationFrameset fs = animation != null ? animation.GetFrameset(name) : null;
		return new[] { fs ?? new OTAnimationFrameset { name = name } };
	}

	void Begin(OTAnimationFrameset[] sets, bool loops, bool backward) {
		frames.Clear(); names.Clear();
		foreach (var fs in sets)
			for (int i = fs.startFrame; i <= fs.endFrame; i++) { frames.Add(i); names.Add(fs.name); }
		if (backward) { frames.Reverse(); names.Reverse(); }
		loop = loops; time = 0; shown = -1; serial++;
		isPlaying = frames.Count > 0;
		if (isPlaying) Show(0);
	}

	void Show(int i) { frameIndex = frames[i]; animationFrameset = names[i]; }

	void Start() { if (playOnStart) Play(); }

	protected override void Update() {
		base.Update();
		if (!isPlaying) return;
		float fps = animation != null ? animation.fps : OTAnimation.DefaultFps;
		time += Time.deltaTime;
		int target = (int)(time * fps), n = frames.Count, s = serial;
		if (loop && target >= 2 * n) { int k = target / n - 1; target -= k * n; time -= k * n / fps; }
		while (shown < target) {
			if (++shown >= n) {
				if (!loop) {
					shown = n - 1; isPlaying = false;
					if (onAnimationFinish != null) onAnimationFinish(this);
					return;
				}
				shown = 0; target -= n; time -= n / fps;
			}
			Show(shown);
			if (onAnimationFrame != null) onAnimationFrame(this);
			if (s != serial || !isPlaying) return;
		}
	}
}
