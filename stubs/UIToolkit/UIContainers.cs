// Stand-in for the UIToolkit plug-in: layout containers and the vertical/horizontal scrollable layouts (drag, fling, overscroll, paging, clipping).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Children are laid out from the container's top-left corner along one axis. The scroll position is
// 0 at the start and negative as the content moves up (vertical) or left (horizontal).
public class UIAbstractContainer : UIObject
{
	public enum UIContainerVerticalAlignMode { Center = 1, Middle = 1, middle = 1 }

	public List<UISprite> _children = new List<UISprite>();
	protected UIToolkit _manager;
	protected float _contentWidth, _contentHeight;
	protected float _scrollPosition;
	internal bool _vertical, _sizeToContent;
	int _spacing;
	UIEdgeInsets _insets;
	UIContainerVerticalAlignMode _valign;

	internal UIAbstractContainer(UIToolkit manager, int spacing, bool vertical, bool sizeToContent)
	{
		_label = "container";
		_manager = manager;
		_spacing = spacing;
		_vertical = vertical;
		_sizeToContent = sizeToContent;
	}

	public int spacing { get { return _spacing; } set { _spacing = value; relayout(); } }
	public UIEdgeInsets edgeInsets { set { _insets = value; relayout(); } }
	public UIContainerVerticalAlignMode verticalAlignMode { set { _valign = value; relayout(); } }

	public override bool hidden
	{
		get { return base.hidden; }
		set
		{
			base.hidden = value;
			foreach (UISprite c in _children)
				c.hidden = value;
			if (!value)
				relayout();
		}
	}

	public void addChild(params UISprite[] children)
	{
		foreach (UISprite c in children)
		{
			if (c._container != null)
				c._container.removeChild(c, false);
			c._container = this;
			c.parentUIObject = this;
			_children.Add(c);
		}
		relayout();
	}

	public void removeChild(UISprite child, bool removeFromManager)
	{
		if (_children.Remove(child))
		{
			child._container = null;
			child.parentUIObject = null;
		}
		if (removeFromManager)
			child.destroy();
		relayout();
	}

	public void matchSizeToContentSize()
	{
		layoutChildren();
		setSize(_contentWidth, _contentHeight);
	}

	internal void relayout()
	{
		if (!updating)
			layoutChildren();
	}

	internal override void updatesEnded()
	{
		layoutChildren();
	}

	protected void layoutChildren()
	{
		_children.RemoveAll(c => c._destroyed);
		float cursor = _vertical ? _insets.top : _insets.left, tallest = 0;
		foreach (UISprite c in _children)
			tallest = Mathf.Max(tallest, c.height);
		foreach (UISprite c in _children)
		{
			float w = c.width, h = c.height;
			if (_vertical)
				c.position = position + new Vector3(_insets.left + c._pivotX * w, -(cursor + c._pivotY * h) - _scrollPosition, c.localPosition.z);
			else
			{
				float top = _insets.top + ((int)_valign == 1 ? (tallest - h) / 2 : 0);
				c.position = position + new Vector3(cursor + c._pivotX * w + _scrollPosition, -(top + c._pivotY * h), c.localPosition.z);
			}
			cursor += (_vertical ? h : w) + _spacing;
		}
		float content = cursor - (_children.Count > 0 ? _spacing : 0) + (_vertical ? _insets.bottom : _insets.right);
		if (_vertical)
		{
			_contentHeight = content;
			_contentWidth = tallest;
		}
		else
		{
			_contentWidth = content;
			_contentHeight = tallest;
		}
		if (_sizeToContent && (_w != _contentWidth || _h != _contentHeight))
		{
			_w = _contentWidth;
			_h = _contentHeight;
			resized();
		}
		changed();
		if (!hidden)
			foreach (UISprite c in _children.ToArray())
				clipChild(c);
	}

	// Hides a child that lies wholly outside the container's frame and shows it otherwise.
	protected virtual void clipChild(UISprite child)
	{
		if (child == null)
			return;
		child.hidden = !overlaps(child);
		recurseAndClipChildren(child);
	}

	protected void recurseAndClipChildren(UIObject child)
	{
		foreach (UIObject k in child._kids.ToArray())
		{
			k.hidden = !overlaps(k);
			recurseAndClipChildren(k);
		}
	}

	bool overlaps(UIObject o)
	{
		Rect f = screenRect, r = o.screenRect;
		return r.xMax > f.xMin && r.xMin < f.xMax && r.yMax > f.yMin && r.yMin < f.yMax;
	}
}

public class UIHorizontalLayout : UIAbstractContainer
{
	public UIHorizontalLayout(int spacing) : base(null, spacing, false, true)
	{
	}
}

public class UIAbstractTouchableContainer : UIAbstractContainer, ITouchable
{
	protected const float TOUCH_MAX_DELTA_FOR_ACTIVATION = 5;
	protected ITouchable _activeTouchable;
	protected float _deltaTouch;
	protected bool _isDragging, _isDraggingPastExtents;
	protected Touch _lastTouch;
	protected Vector2 _minEdgeInset;
	protected Rect _touchFrame;
	protected Queue<float> _velocities = new Queue<float>();
	public Action onScrollEnd;
	public bool pagingEnabled;
	float _pageWidth;
	internal Touch _beganTouch;
	internal Vector2 _beganPos;

	internal UIAbstractTouchableContainer(UIToolkit manager, int spacing, bool vertical) : base(manager, spacing, vertical, false)
	{
		_label = "scrollable";
		if (manager != null)
			manager.addTouchable(this);
	}

	public bool highlighted { get; set; }
	public float pageWidth { set { _pageWidth = value; } }
	public Rect touchFrame { get { changed(); return _touchFrame; } }
	float pageSize { get { return _pageWidth > 0 && !_vertical ? _pageWidth + spacing : _vertical ? height : width; } }
	float extent { get { return _vertical ? _minEdgeInset.y : _minEdgeInset.x; } }

	internal override void changed()
	{
		_touchFrame = screenRect;
		_minEdgeInset = _vertical ? new Vector2(0, Mathf.Min(0, height - _contentHeight)) : new Vector2(Mathf.Min(0, width - _contentWidth), 0);
	}

	public virtual bool hitTest(Vector2 point)
	{
		return _touchFrame.Contains(point);
	}

	// Delta along the scroll axis in scroll-position units (positive moves toward the start).
	float along(Touch touch) { return _vertical ? -touch.deltaPosition.y : touch.deltaPosition.x; }

	public virtual void onTouchBegan(Touch touch, Vector2 touchPos)
	{
		_activeTouchable = null;
		_deltaTouch = 0;
		_isDragging = true;
		_velocities.Clear();
		UI.instance.StartCoroutine(checkDelayedContentTouch());
	}

	public virtual void onTouchMoved(Touch touch, Vector2 touchPos)
	{
		_deltaTouch += along(touch);
		_lastTouch = touch;
		if (_activeTouchable != null && Mathf.Abs(_deltaTouch) > TOUCH_MAX_DELTA_FOR_ACTIVATION)
		{
			_activeTouchable.onTouchEnded(touch, touchPos, false);
			_activeTouchable = null;
		}
		float next = _scrollPosition + along(touch);
		_isDraggingPastExtents = next > 0 || next < extent;
		_scrollPosition = _isDraggingPastExtents ? _scrollPosition + along(touch) * 0.3f : next;
		layoutChildren();
		if (_velocities.Count == 3)
			_velocities.Dequeue();
		_velocities.Enqueue((_vertical ? touch.deltaPosition.y : touch.deltaPosition.x) / Mathf.Max(Time.deltaTime, 1e-4f));
	}

	public virtual void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame)
	{
		_isDragging = false;
		if (_activeTouchable != null)
		{
			_activeTouchable.onTouchEnded(touch, touchPos, true);
			_activeTouchable.highlighted = false;
			_activeTouchable = null;
			if (onScrollEnd != null)
				onScrollEnd();
		}
		else
			UI.instance.StartCoroutine(decelerate());
	}

	// Runs at once when the touch begins: if the finger has not moved far, the touchable under it among
	// the container's descendants takes the touch (so a plain tap on a row presses that row's button).
	protected IEnumerator checkDelayedContentTouch()
	{
		if (_isDragging && Mathf.Abs(_deltaTouch) < TOUCH_MAX_DELTA_FOR_ACTIVATION && _activeTouchable == null)
		{
			ITouchable best = null;
			float z = float.MaxValue;
			find(this, ref best, ref z);
			if (best != null)
			{
				_activeTouchable = best;
				best.onTouchBegan(_beganTouch, _beganPos);
				best.highlighted = true;
			}
		}
		yield break;
	}

	// The front-most visible touchable among the descendants under the touch.
	void find(UIObject o, ref ITouchable best, ref float z)
	{
		foreach (UIObject k in o._kids)
		{
			ITouchable t = k as ITouchable;
			if (t != null && !k.hidden && !k._destroyed && k.position.z <= z && t.hitTest(_beganPos))
			{
				best = t;
				z = k.position.z;
			}
			find(k, ref best, ref z);
		}
	}

	internal static bool nested(UIObject o)
	{
		for (UIObject p = o._parentUI; p != null; p = p._parentUI)
			if (p is UIAbstractTouchableContainer)
				return true;
		return false;
	}

	// Fling with the last drag speeds, then settle inside the extents (on a page when paging).
	protected IEnumerator decelerate()
	{
		float v = 0;
		foreach (float f in _velocities)
			v += f / _velocities.Count;
		if (_vertical)
			v = -v;
		while (!_isDragging && Mathf.Abs(v) > 30)
		{
			_scrollPosition += v / 60;
			v *= _scrollPosition > 0 || _scrollPosition < extent ? 0.5f : 0.92f;
			layoutChildren();
			yield return null;
		}
		if (_isDragging)
			yield break;
		float target = Mathf.Clamp(_scrollPosition, extent, 0);
		if (pagingEnabled && pageSize > 0)
			target = Mathf.Clamp(-Mathf.RoundToInt(-_scrollPosition / pageSize) * pageSize, Mathf.Min(extent, 0), 0);
		IEnumerator settle = slide(target, 0.2f);
		while (settle.MoveNext())
		{
			if (_isDragging)
				yield break;
			yield return null;
		}
		_isDraggingPastExtents = false;
		if (onScrollEnd != null)
			onScrollEnd();
	}

	IEnumerator slide(float target, float seconds)
	{
		float start = _scrollPosition;
		for (float t = 0; t < seconds; t += 1 / 60f)
		{
			_scrollPosition = Mathf.Lerp(start, target, Easing.Sinusoidal.easeOut(t / seconds));
			layoutChildren();
			yield return null;
		}
		_scrollPosition = target;
		layoutChildren();
	}

	public void scrollTo(int newOffset, bool animated = true)
	{
		if (animated && _manager != null)
			UI.instance.StartCoroutine(slide(newOffset, 0.3f));
		else
		{
			_scrollPosition = newOffset;
			layoutChildren();
		}
	}

	public void scrollToPage(int page)
	{
		scrollTo(Mathf.RoundToInt(-page * pageSize));
	}

	public int getPageNumber()
	{
		return pageSize > 0 ? Mathf.RoundToInt(-_scrollPosition / pageSize) : 0;
	}
}

public class UIScrollableVerticalLayout : UIAbstractTouchableContainer
{
	public UIScrollableVerticalLayout(UIToolkit manager, int spacing) : base(manager, spacing, true)
	{
	}
}

public class UIScrollableHorizontalLayout : UIAbstractTouchableContainer
{
	public UIScrollableHorizontalLayout(UIToolkit manager, int spacing) : base(manager, spacing, false)
	{
	}
}
