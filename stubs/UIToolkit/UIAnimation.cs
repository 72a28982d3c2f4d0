// Stand-in for the UIToolkit plug-in: UIAnimation (a property tweened over time as a coroutine) and the Easing functions.
using System;
using System.Collections;
using UnityEngine;

public enum UIAnimationProperty { Position, Scale, Rotation, Alpha, Color, Tint }

public class UIAnimation
{
	public Action onComplete;
	public bool autoreverse;
	UIObject _sprite;
	float _duration;
	UIAnimationProperty _prop;
	Vector3 _from, _to;
	Color _cFrom, _cTo;
	Func<float, float> _ease;
	bool _scaled, _running;
	int _run;

	UIAnimation(UIObject sprite, float duration, UIAnimationProperty property, Func<float, float> ease, bool affectedByTimeScale)
	{
		_sprite = sprite;
		_duration = duration;
		_prop = property;
		_ease = ease ?? Easing.Linear.easeInOut;
		_scaled = affectedByTimeScale;
	}

	public UIAnimation(UIObject sprite, float duration, UIAnimationProperty property, Vector3 start, Vector3 target, Func<float, float> ease, bool affectedByTimeScale = true) : this(sprite, duration, property, ease, affectedByTimeScale)
	{
		_from = start;
		_to = target;
	}

	public UIAnimation(UIObject sprite, float duration, UIAnimationProperty property, Color start, Color target, Func<float, float> ease, bool affectedByTimeScale = true) : this(sprite, duration, property, ease, affectedByTimeScale)
	{
		_cFrom = start;
		_cTo = target;
	}

	public UIAnimation(UIObject sprite, float duration, UIAnimationProperty property, float start, float target, Func<float, float> ease, bool affectedByTimeScale = true) : this(sprite, duration, property, ease, affectedByTimeScale)
	{
		_from = new Vector3(start, 0, 0);
		_to = new Vector3(target, 0, 0);
	}

	public bool running { get { return _running; } }

	void apply(float t)
	{
		float e = _ease(t);
		Vector3 v = _from + (_to - _from) * e;
		switch (_prop)
		{
			case UIAnimationProperty.Position: _sprite.position = v; break;
			case UIAnimationProperty.Scale: _sprite.scale = v; break;
			case UIAnimationProperty.Rotation: _sprite.eulerAngles = v; break;
			case UIAnimationProperty.Alpha:
				Color c = _sprite.color;
				c.a = v.x;
				_sprite.color = c;
				break;
			default: _sprite.color = _cFrom + (_cTo - _cFrom) * e; break;
		}
	}

	// Time-scaled animations use Time.deltaTime; the others use real time, so they run while paused.
	// A destroyed sprite is left alone but the animation still runs out and calls onComplete.
	public IEnumerator animate()
	{
		int run = ++_run;
		_running = true;
		float last = Time.realtimeSinceStartup;
		for (int pass = 0; pass < (autoreverse ? 2 : 1); pass++)
		{
			float elapsed = 0;
			while (true)
			{
				if (run != _run)
					yield break;
				float t = _duration > 0 ? Mathf.Clamp01(elapsed / _duration) : 1;
				if (!_sprite._destroyed)
					apply(pass == 0 ? t : 1 - t);
				if (t >= 1)
					break;
				yield return null;
				float now = Time.realtimeSinceStartup;
				elapsed += _scaled ? Time.deltaTime : now - last;
				last = now;
			}
		}
		_running = false;
		if (onComplete != null)
			onComplete();
	}

	public IEnumerator runningChain()
	{
		while (_running)
			yield return null;
	}

	public Coroutine chain()
	{
		return UI.instance.StartCoroutine(runningChain());
	}

	public void stop()
	{
		_run++;
		_running = false;
	}
}

namespace Easing
{
	public static class Linear
	{
		public static float easeInOut(float t) { return t; }
	}

	public static class Quartic
	{
		public static float easeOut(float t) { t -= 1; return 1 - t * t * t * t; }
	}

	public static class Sinusoidal
	{
		public static float easeIn(float t) { return 1 - Mathf.Cos(t * Mathf.PI / 2); }
		public static float easeOut(float t) { return Mathf.Sin(t * Mathf.PI / 2); }
		public static float easeInOut(float t) { return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1); }
	}

	public static class Exponential
	{
		public static float easeIn(float t) { return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1)); }

		public static float easeInOut(float t)
		{
			if (t <= 0 || t >= 1)
				return t <= 0 ? 0 : 1;
			return t < 0.5f ? 0.5f * Mathf.Pow(2, 20 * t - 10) : 1 - 0.5f * Mathf.Pow(2, -20 * t + 10);
		}
	}

	public static class Bounce
	{
		public static float easeIn(float t) { return 1 - easeOut(1 - t); }

		public static float easeOut(float t)
		{
			if (t < 1 / 2.75f)
				return 7.5625f * t * t;
			if (t < 2 / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
