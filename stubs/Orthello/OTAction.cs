// Stand-in for the Orthello 2D plug-in (OT): named actions run on an object by its action controller.
using System.Collections.Generic;
using UnityEngine;

// An action starts on its owner and is stepped with the scaled frame time until it answers done.
public class OTAction
{
	protected OTObject owner;
	protected OTActionController controller;

	internal virtual void Begin(OTObject owner, OTActionController controller) { this.owner = owner; this.controller = controller; }
	internal virtual bool Step(float dt) { return true; }
}

// Names actions and runs one of them on its owner; the owner steps it from its Update once the
// controller is added (OTObject.AddController).
public class OTActionController
{
	readonly OTObject owner;
	readonly Dictionary<string, OTAction> actions = new Dictionary<string, OTAction>();
	OTAction running;

	public OTActionController(OTObject owner, string name) { this.owner = owner; }

	public void Add(string name, OTAction action) { actions[name] = action; }

	internal OTAction Get(string name) { return actions[name]; }

	public void Run(string name) {
		running = actions[name];
		running.Begin(owner, this);
	}

	internal void Step(float dt) {
		if (running != null && running.Step(dt)) running = null;
	}
}

public class OTActionMove : OTAction
{
	protected Vector2 from, to;
	readonly float duration;
	readonly OTEase ease;
	float time;

	public OTActionMove(Vector2 from, Vector2 to, float duration, OTEase ease) {
		this.from = from; this.to = to; this.duration = duration; this.ease = ease ?? OTEasing.Linear;
	}

	internal override void Begin(OTObject owner, OTActionController controller) { base.Begin(owner, controller); time = 0; }

	internal override bool Step(float dt) {
		time += dt;
		float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1;
		owner.position = Vector2.Lerp(from, to, ease.Ease(t));
		return t >= 1;
	}
}

public class OTActionMoveBy : OTActionMove
{
	readonly Vector2 by;

	public OTActionMoveBy(Vector2 by, float duration, OTEase ease) : base(Vector2.zero, by, duration, ease) { this.by = by; }

	internal override void Begin(OTObject owner, OTActionController controller) {
		base.Begin(owner, controller);
		from = owner.position; to = from + by;
	}
}

public class OTActionShow : OTAction
{
	internal override bool Step(float dt) { owner.visible = true; return true; }
}

// Steps run one after another: Action starts a new step, And adds an action to the current step
// (run together), Destroy adds a last step that destroys the owner's GameObject.
public class OTActionTree : OTAction
{
	readonly List<List<string>> steps = new List<List<string>>();
	readonly List<OTAction> current = new List<OTAction>();
	bool destroy;
	int step;

	public OTActionTree Action(string name) { steps.Add(new List<string> { name }); return this; }
	public OTActionTree And(string name) { steps[steps.Count - 1].Add(name); return this; }
	public OTActionTree Destroy() { destroy = true; return this; }

	internal override void Begin(OTObject owner, OTActionController controller) {
		base.Begin(owner, controller);
		step = -1;
		Next();
	}

	void Next() {
		current.Clear();
		if (++step >= steps.Count) return;
		foreach (string n in steps[step]) { OTAction a = controller.Get(n); a.Begin(owner, controller); current.Add(a); }
	}

	internal override bool Step(float dt) {
		while (step < steps.Count) {
			current.RemoveAll(a => a.Step(dt));
			if (current.Count > 0) return false;
			Next();
			dt = 0;
		}
		if (destroy) OT.DestroyObject(owner.gameObject);
		return true;
	}
}
