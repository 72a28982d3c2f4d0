// Stand-in for the Orthello 2D plug-in (OT): easing, tweens of named members and path controllers.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class OTEase
{
	public virtual float Ease(float t) { return t; }
}

public class OTEaseSineIn : OTEase
{
	public override float Ease(float t) { return 1 - Mathf.Cos(t * Mathf.PI / 2); }
}

public static class OTEasing
{
	public static OTEase Linear { get { return new OTEase(); } }
}

// Moves each named public property or field of the target (float, int, Vector2, Vector3 or Color)
// from its value when Tween is called to the given value over the duration in scaled time.
// It ends early when the target is a destroyed engine object.
public class OTTween
{
	readonly object target;
	readonly float duration;
	readonly OTEase ease;
	readonly List<System.Action<float>> setters = new List<System.Action<float>>();
	float time;

	public OTTween(object target, float duration) : this(target, duration, OTEasing.Linear) { }

	public OTTween(object target, float duration, OTEase ease) {
		this.target = target; this.duration = duration; this.ease = ease ?? OTEasing.Linear;
		OT.Run(Step);
	}

	public OTTween Tween(string name, object to) {
		const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
		PropertyInfo p = target.GetType().GetProperty(name, flags);
		FieldInfo f = p == null ? target.GetType().GetField(name, flags) : null;
		if (p == null && f == null) throw new System.ArgumentException("OTTween: no member " + name + " on " + target.GetType().Name);
		System.Type type = p != null ? p.PropertyType : f.FieldType;
		object from = p != null ? p.GetValue(target, null) : f.GetValue(target);
		object end = to is System.IConvertible && type.IsPrimitive ? System.Convert.ChangeType(to, type) : to;
		setters.Add(t => {
			object v = Lerp(from, end, t);
			if (p != null) p.SetValue(target, v, null); else f.SetValue(target, v);
		});
		return this;
	}

	static object Lerp(object a, object b, float t) {
		if (a is float) return (float)a + ((float)b - (float)a) * t;
		if (a is int) return Mathf.RoundToInt((int)a + ((int)b - (int)a) * t);
		if (a is Vector2) return Vector2.Lerp((Vector2)a, (Vector2)b, t);
		if (a is Vector3) return Vector3.Lerp((Vector3)a, (Vector3)b, t);
		if (a is Color) return Color.Lerp((Color)a, (Color)b, t);
		return t < 1 ? a : b;
	}

	bool Step(float dt) {
		Object o = target as Object;
		if (target == null || (o is Object && o == null)) return false;
		time += dt;
		float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1;
		foreach (var set in setters) set(ease.Ease(t));
		return t < 1;
	}
}

// Moves the owner through the points at even speed over the duration (scaled time), turning it to
// startRotation + addRotation; at the end it stops and calls onFinish, or starts over when looping.
public class OTPathController
{
	public delegate void PathNotify(OTShape path, Object owner);
	public enum UpVector { None }

	public PathNotify onFinish;
	public float addRotation;
	public UpVector upVector;

	readonly OTShape path;
	readonly GameObject owner;
	readonly List<Vector3> points;
	readonly float duration, startRotation;
	readonly bool loop;
	float time;
	bool running;

	internal OTPathController(OTShape path, GameObject owner, List<Vector3> points, float duration, bool loop, float startRotation) {
		this.path = path; this.owner = owner; this.points = points;
		this.duration = duration; this.loop = loop; this.startRotation = startRotation;
	}

	public void Start() {
		if (running) return;
		running = true; time = 0;
		OT.Run(Step);
	}

	public void Stop() { running = false; }

	bool Step(float dt) {
		if (!running || owner == null) return running = false;
		time += dt;
		bool end = time >= duration;
		if (end && loop) { time = duration > 0 ? time % duration : 0; end = false; }
		Vector3 at = PointAt(duration > 0 ? Mathf.Clamp01(time / duration) : 1);
		owner.transform.position = new Vector3(at.x, at.y, owner.transform.position.z);
		Vector3 e = owner.transform.eulerAngles;
		owner.transform.eulerAngles = new Vector3(e.x, e.y, startRotation + addRotation);
		if (!end) return true;
		running = false;
		if (onFinish != null) onFinish(path, owner);
		return false;
	}

	Vector3 PointAt(float t) {
		if (points.Count == 0) return owner.transform.position;
		float total = 0;
		for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
		float d = t * total;
		for (int i = 1; i < points.Count; i++) {
			float l = Vector3.Distance(points[i - 1], points[i]);
			if (d <= l && l > 0) return Vector3.Lerp(points[i - 1], points[i], d / l);
			d -= l;
		}
		return points[points.Count - 1];
	}
}
