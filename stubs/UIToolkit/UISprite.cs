// Stand-in for the UIToolkit plug-in: sprites (blank placeholder images), buttons, the slider, sprite-frame animations and the touchable interface.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface ITouchable
{
	bool highlighted { get; set; }
	bool hidden { get; set; }
	bool hitTest(Vector2 point);
	void onTouchBegan(Touch touch, Vector2 touchPos);
	void onTouchMoved(Touch touch, Vector2 touchPos);
	void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame);
}

public class UISprite : UIObject
{
	internal UIToolkit _manager;
	internal string _image;
	internal UIAbstractContainer _container;
	UIUVRect _uv;
	bool _clipped;
	float _clipW, _clipH;
	UIClippingPlane _plane;
	Dictionary<string, UISpriteAnimation> _anims;

	public UISprite(Rect frame, int depth, UIUVRect uvFrame)
	{
		_label = "sprite";
		_uv = uvFrame;
		setSize(frame.width, frame.height);
		position = new Vector3(frame.x, -frame.y, depth);
	}

	public UIToolkit manager { get { return _manager; } }
	public UIUVRect uvFrame { get { return _uv; } }
	public UIUVRect uvFrameClipped { set { _uv = value; } }
	public bool clipped { get { return _clipped; } set { _clipped = value; } }

	public void setClippedSize(float width, float height, UIClippingPlane clippingPlane)
	{
		_clipped = true;
		_clipW = width;
		_clipH = height;
		_plane = clippingPlane;
	}

	internal override Rect visibleRect
	{
		get
		{
			Rect r = screenRect;
			if (!_clipped)
				return r;
			float w = Mathf.Min(r.width, _clipW * scale.x), h = Mathf.Min(r.height, _clipH * scale.y);
			return _plane == UIClippingPlane.Top ? new Rect(r.x, r.yMax - h, w, h) : new Rect(r.x, r.y, w, h);
		}
	}

	// Moves the pivot to the middle, keeping the sprite where it is on screen.
	public void centerize()
	{
		Rect r = screenRect;
		_pivotX = _pivotY = 0.5f;
		position = new Vector3(r.x + r.width / 2, -(r.y + r.height / 2), position.z);
	}

	public void setSpriteImage(string filename)
	{
		_image = filename;
		if (_manager != null)
			_uv = new UIUVRect(_manager.frameForFilename(filename), _manager.textureSize);
	}

	public virtual void destroy()
	{
		if (_destroyed)
			return;
		if (_container != null)
			_container.removeChild(this, false);
		if (_manager != null)
			_manager.forget(this);
		destroyClient();
	}

	public UISpriteAnimation addSpriteAnimation(string name, float frameTime, params string[] filenames)
	{
		if (_anims == null)
			_anims = new Dictionary<string, UISpriteAnimation>();
		return _anims[name] = new UISpriteAnimation(this, frameTime, filenames);
	}

	// Without a loop count the animation repeats until stopped.
	public void playSpriteAnimation(UISpriteAnimation anim) { playSpriteAnimation(anim, -1, false); }
	public void playSpriteAnimation(string name, int loopCount, bool loopReverse) { playSpriteAnimation(_anims[name], loopCount, loopReverse); }

	// loopCount below zero repeats until stopped.
	public void playSpriteAnimation(UISpriteAnimation anim, int loopCount, bool loopReverse)
	{
		anim.stop();
		UI.instance.StartCoroutine(anim.play(loopCount, loopReverse));
	}
}

public class UISpriteAnimation
{
	UISprite _sprite;
	float _frameTime;
	string[] _frames;
	int _run;

	internal UISpriteAnimation(UISprite sprite, float frameTime, string[] frames)
	{
		_sprite = sprite;
		_frameTime = frameTime;
		_frames = frames;
	}

	public bool isPlaying { get; private set; }

	public void stop()
	{
		_run++;
		isPlaying = false;
	}

	internal IEnumerator play(int loops, bool reverse)
	{
		int run = ++_run;
		isPlaying = true;
		List<int> order = new List<int>();
		for (int i = 0; i < _frames.Length; i++)
			order.Add(i);
		if (reverse)
			for (int i = _frames.Length - 2; i > 0; i--)
				order.Add(i);
		for (int n = 0; loops < 0 || n < Math.Max(1, loops); n++)
			foreach (int i in order)
			{
				if (run != _run || _sprite._destroyed)
					yield break;
				_sprite.setSpriteImage(_frames[i]);
				for (float t = 0; t < _frameTime; t += Time.deltaTime)
					yield return null;
			}
		if (run == _run)
		{
			_sprite.setSpriteImage(_frames[0]);
			isPlaying = false;
		}
	}
}

public class UIButton : UISprite, ITouchable
{
	public event Action<UIButton> onTouchUpInside, onTouchDown, onTouchUp;
	public bool disabled { get; set; }
	public UIEdgeOffsets normalTouchOffsets { get; set; }
	public UIEdgeOffsets highlightedTouchOffsets { get; set; }
	public bool highlighted { get; set; }
	internal string _highlightedImage;

	/// <summary>
	/// The highlightedUVframe argument is ignored in this stub, and highlighted only keeps a flag,
	/// so the button's frame never changes. In UIToolkit, a highlighted button shows its
	/// highlighted frame instead.
	/// </summary>
	public UIButton(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UIUVRect highlightedUVframe) : base(frame, depth, uvFrame)
	{
		_label = "button";
		if (manager != null)
			manager.addSprite(this);
	}

	public static UIButton create(UIToolkit manager, string normalSpriteName, string highlightedSpriteName, int xPos = 0, int yPos = 0, int depth = 1, int tag = 0)
	{
		Rect f = manager.frameForFilename(normalSpriteName);
		UIButton b = new UIButton(manager, new Rect(xPos, yPos, f.width, f.height), depth, new UIUVRect(f, manager.textureSize), UIUVRect.zero);
		b._image = normalSpriteName;
		b._highlightedImage = highlightedSpriteName;
		b._label = normalSpriteName;
		return b;
	}

	public static UIButton create(string normalSpriteName, string highlightedSpriteName)
	{
		return create(UI.firstToolkit, normalSpriteName, highlightedSpriteName);
	}

	public bool hitTest(Vector2 point)
	{
		Rect r = visibleRect;
		UIEdgeOffsets o = highlighted ? highlightedTouchOffsets : normalTouchOffsets;
		return new Rect(r.x - o.left, r.y - o.top, r.width + o.left + o.right, r.height + o.top + o.bottom).Contains(point);
	}

	public void onTouchBegan(Touch touch, Vector2 touchPos)
	{
		if (disabled)
			return;
		highlighted = true;
		if (onTouchDown != null)
			onTouchDown(this);
	}

	public void onTouchMoved(Touch touch, Vector2 touchPos)
	{
		if (!disabled)
			highlighted = hitTest(touchPos);
	}

	public void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame)
	{
		highlighted = false;
		if (disabled)
			return;
		if (onTouchUp != null)
			onTouchUp(this);
		if (touchWasInsideTouchFrame && onTouchUpInside != null)
			onTouchUpInside(this);
	}
}

public enum UISliderLayout { Vertical = 1 }

// Value runs 0..1 along the frame (left to right, or bottom to top when Vertical), stretched
// about the middle by fingerPosModifier. The knob is moved only when knobFollowsValue is true.
public class UISlider : UISprite, ITouchable
{
	UISprite _knob;
	UISliderLayout _layout;
	bool _moveKnob;
	public bool continuous;
	public float fingerPosModifier = 1;
	public event Action<UISlider, float> onChange;
	public bool highlighted { get; set; }
	float _value;

	public UISlider(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UISprite sliderKnob, UISliderLayout layout, bool knobFollowsValue) : base(frame, depth, uvFrame)
	{
		_label = "slider";
		_knob = sliderKnob;
		_layout = layout;
		_moveKnob = knobFollowsValue;
		if (manager != null)
			manager.addSprite(this);
	}

	public bool hitTest(Vector2 point) { return screenRect.Contains(point); }

	void track(Vector2 p, bool raise)
	{
		Rect r = screenRect;
		float f = _layout == UISliderLayout.Vertical ? 1 - (p.y - r.y) / Mathf.Max(1, r.height) : (p.x - r.x) / Mathf.Max(1, r.width);
		_value = Mathf.Clamp01(0.5f + (f - 0.5f) * fingerPosModifier);
		if (_moveKnob && _knob != null)
		{
			Vector3 k = _knob.position;
			if (_layout == UISliderLayout.Vertical)
				k.y = -(r.yMax - _value * r.height);
			else
				k.x = r.x + _value * r.width;
			_knob.position = k;
		}
		if (raise && onChange != null)
			onChange(this, _value);
	}

	public void onTouchBegan(Touch touch, Vector2 touchPos) { highlighted = true; track(touchPos, continuous); }
	public void onTouchMoved(Touch touch, Vector2 touchPos) { track(touchPos, continuous); }

	public void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame)
	{
		highlighted = false;
		if (!continuous && onChange != null)
			onChange(this, _value);
	}
}
