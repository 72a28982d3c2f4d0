// Stand-in for the UIToolkit plug-in: UIObject (position, size, pivot, anchors, colour, hidden), its value types and enums, and the positioning extensions.
// Coordinates: world x grows right, world y grows up with 0 at the screen top (so on-screen y is negative); z is the depth (smaller is in front).
// Screen rectangles (touch frames, ListShown, hit tests) use pixels with the origin top-left and y growing downward.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UIxAnchor { Left = 0, Center = 1, CENTER = 1, center = 1, Right = 2 }
public enum UIyAnchor { Top = 0, top = 0, Center = 1, Middle = 1, MIDDLE = 1, middle = 1, Bottom = 2 }
public enum UIPrecision { Percentage = 1 }
public enum UIClippingPlane { Top, Bottom }

public struct UIAnchorInfo
{
	public UIxAnchor ParentUIxAnchor, UIxAnchor;
	public UIyAnchor ParentUIyAnchor, UIyAnchor;
	public UIPrecision UIPrecision;
	public float OffsetX, OffsetY;
}

public struct UIEdgeOffsets
{
	public int top, left, bottom, right;
	public UIEdgeOffsets(int offset) : this(offset, offset, offset, offset) { }
	public UIEdgeOffsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public struct UIEdgeInsets
{
	internal int top, left, bottom, right;
	public UIEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public struct UIUVRect
{
	internal Vector2 lowerLeftUV, uvDimensions;
	public static UIUVRect zero { get { return new UIUVRect(); } }

	internal UIUVRect(Rect frame, Vector2 textureSize)
	{
		lowerLeftUV = new Vector2(frame.x / textureSize.x, 1 - (frame.y + frame.height) / textureSize.y);
		uvDimensions = new Vector2(frame.width / textureSize.x, frame.height / textureSize.y);
	}

	public UIUVRect rectClippedToBounds(float width, float height, UIClippingPlane plane, Vector2 textureSize)
	{
		UIUVRect r = this;
		float h = height / textureSize.y;
		if (plane == UIClippingPlane.Bottom)
			r.lowerLeftUV.y += r.uvDimensions.y - h;
		r.uvDimensions = new Vector2(width / textureSize.x, h);
		return r;
	}
}

public interface IPositionable
{
}

public class UIObject : IPositionable
{
	internal Vector3 _local;
	internal UIObject _parentUI;
	internal List<UIObject> _kids = new List<UIObject>();
	internal float _w, _h, _pivotX, _pivotY;
	internal bool _destroyed, _anchored, _moved;
	internal string _label = "UIObject";
	int _updates;
	bool _hidden;
	Vector3 _scale = Vector3.one;
	Color _color = Color.white;
	UIAnchorInfo _anchor;
	GameObject _client;

	public bool autoRefreshPositionOnScaling = true;
	/// <summary>
	/// In this stub the angles are only stored and nothing is rotated, unlike UIToolkit, where this
	/// property sets the rotation of the client object's transform.
	/// </summary>
	public Vector3 eulerAngles { get; set; }

	public UIObject()
	{
	}

	public GameObject client
	{
		get
		{
			if (_client == null)
			{
				_client = new GameObject(_label);
				_client.AddComponent<UIElement>();
			}
			return _client;
		}
	}

	public Transform parent { get { return client.transform.parent; } set { client.transform.parent = value; } }

	public UIObject parentUIObject
	{
		get { return _parentUI; }
		set
		{
			if (value == _parentUI || value == this)
				return;
			Vector3 world = position;
			bool moved = _moved;
			if (_parentUI != null)
				_parentUI._kids.Remove(this);
			_parentUI = value;
			if (value != null)
				value._kids.Add(this);
			position = world;
			_moved = moved;
		}
	}

	public Vector3 position
	{
		get { return _parentUI == null ? _local : _parentUI.position + _local; }
		set { _local = _parentUI == null ? value : value - _parentUI.position; _moved = true; changed(); }
	}

	public Vector3 localPosition { get { return _local; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; resized(); } }
	public Vector3 localScale { get { return scale; } set { scale = value; } }
	public virtual Color color { get { return _color; } set { _color = value; } }
	public virtual bool hidden { get { return _hidden; } set { _hidden = value; } }
	public int zIndex { set { Vector3 p = position; p.z = value; position = p; } }
	public virtual float width { get { return _w * _scale.x; } }
	public virtual float height { get { return _h * _scale.y; } }
	public UIAnchorInfo anchorInfo { get { return _anchor; } set { _anchor = value; _anchored = true; } }

	public virtual void setSize(float width, float height)
	{
		_w = width;
		_h = height;
		resized();
	}

	internal void resized()
	{
		if (autoRefreshPositionOnScaling && _anchored)
			refreshPosition();
		changed();
	}

	internal virtual void changed()
	{
	}

	public void beginUpdates()
	{
		_updates++;
	}

	public void endUpdates()
	{
		if (_updates > 0 && --_updates == 0)
			updatesEnded();
	}

	internal bool updating { get { return _updates > 0; } }

	internal virtual void updatesEnded()
	{
	}

	// Screen rectangle, origin top-left, y down.
	internal Rect screenRect
	{
		get
		{
			Vector3 p = position;
			float w = width, h = height;
			return new Rect(p.x - _pivotX * w, -p.y - _pivotY * h, w, h);
		}
	}

	internal virtual Rect visibleRect { get { return screenRect; } }

	Rect parentRect { get { return _parentUI == null ? new Rect(0, 0, Screen.width, Screen.height) : _parentUI.screenRect; } }

	static float fx(UIxAnchor a) { return a == UIxAnchor.Left ? 0 : a == UIxAnchor.Right ? 1 : 0.5f; }
	static float fy(UIyAnchor a) { return a == UIyAnchor.Top ? 0 : a == UIyAnchor.Bottom ? 1 : 0.5f; }

	// Offsets count inward from the parent's named edge: from Right a positive x moves left, from Bottom
	// a positive y moves up; from Left, Top and Center x moves right and y down.
	static float ix(UIxAnchor a) { return a == UIxAnchor.Right ? -1 : 1; }
	static float iy(UIyAnchor a) { return a == UIyAnchor.Bottom ? -1 : 1; }

	// Places the object so that its own anchor point sits at the parent's anchor point plus the offset
	// (Percentage offsets are fractions of the parent's size).
	public void refreshPosition()
	{
		_anchored = true;
		UIAnchorInfo a = _anchor;
		Rect pr = parentRect;
		bool pct = a.UIPrecision == UIPrecision.Percentage;
		float sx = pr.x + fx(a.ParentUIxAnchor) * pr.width + ix(a.ParentUIxAnchor) * (pct ? a.OffsetX * pr.width : a.OffsetX);
		float sy = pr.y + fy(a.ParentUIyAnchor) * pr.height + iy(a.ParentUIyAnchor) * (pct ? a.OffsetY * pr.height : a.OffsetY);
		float w = width, h = height;
		float left = sx - fx(a.UIxAnchor) * w, top = sy - fy(a.UIyAnchor) * h;
		position = new Vector3(left + _pivotX * w, -(top + _pivotY * h), position.z);
		_moved = false;
	}

	// The inverse: keeps the current place and rewrites the anchor offsets to describe it.
	internal void refreshAnchorInformation()
	{
		Rect pr = parentRect, r = screenRect;
		UIAnchorInfo a = _anchor;
		bool pct = a.UIPrecision == UIPrecision.Percentage;
		float ox = ix(a.ParentUIxAnchor) * (r.x + fx(a.UIxAnchor) * r.width - (pr.x + fx(a.ParentUIxAnchor) * pr.width));
		float oy = iy(a.ParentUIyAnchor) * (r.y + fy(a.UIyAnchor) * r.height - (pr.y + fy(a.ParentUIyAnchor) * pr.height));
		a.OffsetX = pct ? (pr.width != 0 ? ox / pr.width : 0) : ox;
		a.OffsetY = pct ? (pr.height != 0 ? oy / pr.height : 0) : oy;
		anchorInfo = a;
	}

	UIAnimation run(UIAnimation anim)
	{
		UI.instance.StartCoroutine(anim.animate());
		return anim;
	}

	public UIAnimation alphaTo(float duration, float target) { return alphaTo(duration, target, Easing.Linear.easeInOut); }
	public UIAnimation alphaTo(float duration, float target, Func<float, float> ease) { return alphaFromTo(duration, color.a, target, ease); }
	public UIAnimation alphaFrom(float duration, float start, Func<float, float> ease) { return alphaFromTo(duration, start, color.a, ease); }
	public UIAnimation alphaFromTo(float duration, float start, float target, Func<float, float> ease) { return run(new UIAnimation(this, duration, UIAnimationProperty.Alpha, start, target, ease)); }
	public UIAnimation colorTo(float duration, Color target, Func<float, float> ease) { return run(new UIAnimation(this, duration, UIAnimationProperty.Color, color, target, ease)); }
	public UIAnimation eulerAnglesFromTo(float duration, Vector3 start, Vector3 target, Func<float, float> ease) { return run(new UIAnimation(this, duration, UIAnimationProperty.Rotation, start, target, ease)); }
	public UIAnimation positionTo(float duration, Vector3 target) { return positionTo(duration, target, Easing.Linear.easeInOut); }
	public UIAnimation positionTo(float duration, Vector3 target, Func<float, float> ease) { return positionFromTo(duration, position, target, ease); }
	public UIAnimation positionFrom(float duration, Vector3 start, Func<float, float> ease) { return positionFromTo(duration, start, position, ease); }
	public UIAnimation positionFromTo(float duration, Vector3 start, Vector3 target, Func<float, float> ease) { return run(new UIAnimation(this, duration, UIAnimationProperty.Position, start, target, ease)); }
	public UIAnimation scaleTo(float duration, Vector3 target, Func<float, float> ease) { return scaleFromTo(duration, scale, target, ease); }
	public UIAnimation scaleFrom(float duration, Vector3 start, Func<float, float> ease) { return scaleFromTo(duration, start, scale, ease); }
	public UIAnimation scaleFromTo(float duration, Vector3 start, Vector3 target, Func<float, float> ease) { return run(new UIAnimation(this, duration, UIAnimationProperty.Scale, start, target, ease)); }

	internal void destroyClient()
	{
		_destroyed = true;
		if (_parentUI != null)
			_parentUI._kids.Remove(this);
		if (_client != null)
			UnityEngine.Object.Destroy(_client);
	}
}

// The helpers pass offsets on inward (see refreshPosition), except positionFromBottom*, the
// four-argument pixelsFromBottom* and pixelsFromTopRight, whose callers give screen-axis offsets
// (x right, y down: -0.1 from Bottom is up, -0.07 from BottomRight is left, -400 from TopRight is left).
public static class IPositionablePositioningExtensions
{
	static void at(IPositionable p, float y, float x, UIyAnchor py, UIxAnchor px, UIyAnchor sy, UIxAnchor sx, bool pct)
	{
		UIObject o = (UIObject)p;
		UIAnchorInfo a = o.anchorInfo;
		a.ParentUIyAnchor = py;
		a.ParentUIxAnchor = px;
		a.UIyAnchor = sy;
		a.UIxAnchor = sx;
		a.OffsetX = x;
		a.OffsetY = y;
		a.UIPrecision = pct ? UIPrecision.Percentage : 0;
		o.anchorInfo = a;
		o.refreshPosition();
	}

	const UIyAnchor T = UIyAnchor.Top, M = UIyAnchor.Center, B = UIyAnchor.Bottom;
	const UIxAnchor L = UIxAnchor.Left, C = UIxAnchor.Center, R = UIxAnchor.Right;

	public static void positionCenter(this IPositionable p) { at(p, 0, 0, M, C, M, C, true); }
	public static void positionFromCenter(this IPositionable p) { at(p, 0, 0, M, C, M, C, true); }
	public static void positionFromCenter(this IPositionable p, float y, float x) { at(p, y, x, M, C, M, C, true); }
	public static void positionFromCenter(this IPositionable p, float y, float x, UIyAnchor ya, UIxAnchor xa) { at(p, y, x, M, C, ya, xa, true); }
	public static void positionFromTop(this IPositionable p, float y) { at(p, y, 0, T, C, T, C, true); }
	public static void positionFromTop(this IPositionable p, float y, float x) { at(p, y, x, T, C, T, C, true); }
	public static void positionFromTop(this IPositionable p, float y, float x, UIyAnchor ya, UIxAnchor xa) { at(p, y, x, T, C, ya, xa, true); }
	public static void positionFromBottom(this IPositionable p, float y) { at(p, -y, 0, B, C, B, C, true); }
	public static void positionFromBottom(this IPositionable p, float y, float x, UIyAnchor ya, UIxAnchor xa) { at(p, -y, x, B, C, ya, xa, true); }
	public static void positionFromLeft(this IPositionable p, float y) { at(p, y, 0, M, L, M, L, true); }
	public static void positionFromLeft(this IPositionable p, float y, float x) { at(p, y, x, M, L, M, L, true); }
	public static void positionFromRight(this IPositionable p, float y) { at(p, y, 0, M, R, M, R, true); }
	public static void positionFromRight(this IPositionable p, float y, float x) { at(p, y, x, M, R, M, R, true); }
	public static void positionFromTopRight(this IPositionable p, float y, float x) { at(p, y, x, T, R, T, R, true); }
	public static void positionFromTopRight(this IPositionable p, float y, float x, UIyAnchor ya, UIxAnchor xa) { at(p, y, x, T, R, ya, xa, true); }
	public static void positionFromBottomLeft(this IPositionable p, float y, float x) { at(p, -y, x, B, L, B, L, true); }
	public static void positionFromBottomLeft(this IPositionable p, float y, float x, UIyAnchor ya, UIxAnchor xa) { at(p, -y, x, B, L, ya, xa, true); }
	public static void positionFromBottomRight(this IPositionable p, float y, float x) { at(p, -y, -x, B, R, B, R, true); }
	public static void positionFromBottomRight(this IPositionable p, float y, float x, UIyAnchor ya, UIxAnchor xa) { at(p, -y, -x, B, R, ya, xa, true); }

	public static void pixelsFromCenter(this IPositionable p, int y, int x) { at(p, y, x, M, C, M, C, false); }
	public static void pixelsFromCenter(this IPositionable p, int y, int x, UIyAnchor ya, UIxAnchor xa) { at(p, y, x, M, C, ya, xa, false); }
	public static void pixelsFromTop(this IPositionable p, int y) { at(p, y, 0, T, C, T, C, false); }
	public static void pixelsFromTopLeft(this IPositionable p, int y, int x) { at(p, y, x, T, L, T, L, false); }
	public static void pixelsFromTopRight(this IPositionable p, int y, int x) { at(p, y, -x, T, R, T, R, false); }
	public static void pixelsFromTopRight(this IPositionable p, int y, int x, UIyAnchor ya, UIxAnchor xa) { at(p, y, -x, T, R, ya, xa, false); }
	public static void pixelsFromLeft(this IPositionable p, int x) { at(p, 0, x, M, L, M, L, false); }
	public static void pixelsFromLeft(this IPositionable p, int y, int x, UIyAnchor ya, UIxAnchor xa) { at(p, y, x, M, L, ya, xa, false); }
	public static void pixelsFromRight(this IPositionable p, int x) { at(p, 0, x, M, R, M, R, false); }
	public static void pixelsFromRight(this IPositionable p, int y, int x) { at(p, y, x, M, R, M, R, false); }
	public static void pixelsFromBottom(this IPositionable p, int y) { at(p, y, 0, B, C, B, C, false); }
	public static void pixelsFromBottom(this IPositionable p, int y, int x, UIyAnchor ya, UIxAnchor xa) { at(p, -y, x, B, C, ya, xa, false); }
	public static void pixelsFromBottomLeft(this IPositionable p, int y, int x) { at(p, y, x, B, L, B, L, false); }
	public static void pixelsFromBottomLeft(this IPositionable p, int y, int x, UIyAnchor ya, UIxAnchor xa) { at(p, -y, x, B, L, ya, xa, false); }
	public static void pixelsFromBottomRight(this IPositionable p, int y, int x) { at(p, y, x, B, R, B, R, false); }
	public static void refreshAnchorInformation(this IPositionable p) { ((UIObject)p).refreshAnchorInformation(); }
}
