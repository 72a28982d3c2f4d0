using UnityEngine;

/// <summary>
/// Horizontal scroll list with optional clipping, touch start, stop and threshold callbacks, and an
/// overscroll resistance curve.
/// </summary>
public class UICustomHorizontalScrollable : UIScrollableHorizontalLayout
{		
	public delegate void TouchEvent();
	public TouchEvent onTouchStart;
	public TouchEvent onTouchStop;
	public TouchEvent onTouchMinReach;
	
	public bool noWidthMax = false; //they'll be a white bar under it, we could make it go full width but still scroll only inside frame with this activated
	public bool clipping = false;
	public float minTouchActivate = 3f;
	private bool minTouchActivated = false;
	
	public UICustomHorizontalScrollable (UIToolkit manager,int spacing) : base (manager, spacing)
	{
	
	}
	
	protected override void clipChild( UISprite child )
	{
		// When clipping is false, children are never clipped and may draw outside the frame.
		if( clipping )
			base.clipChild( child );
	}
	
	public override bool hitTest( Vector2 point )
	{
		// The touch x is forced inside the frame, so only the vertical position decides a hit and
		// the list can be dragged across its full width.
		if (noWidthMax)
			point.x = _touchFrame.x;
		return _touchFrame.Contains( point );
	}
	
	public override void onTouchBegan( Touch touch, Vector2 touchPos )
	{
		if( _activeTouchable != null )
		{
			_activeTouchable.highlighted = false;
			_activeTouchable = null;
		}

		_deltaTouch = 0f;
		_isDragging = true;
		_velocities.Clear();
		// The threshold callback is re-armed on every new touch so that it fires at most once per
		// drag.
		minTouchActivated = false;
		
		_manager.StartCoroutine( checkDelayedContentTouch() );	
		
		if (onTouchStart != null)
			onTouchStart();
	}


	public override void onTouchMoved( Touch touch, Vector2 touchPos )
	{
		_deltaTouch += touch.deltaPosition.x;
		_lastTouch = touch;

		// Fires once per drag, when the accumulated movement exceeds minTouchActivate (3 by
		// default) in either direction.
		if (!minTouchActivated && onTouchMinReach != null && Mathf.Abs (_deltaTouch) > minTouchActivate) {
			onTouchMinReach();
			minTouchActivated = true;
		}
		
		// cancel tracking the active touchable if we hit the max for a valid touch activation
		if( _activeTouchable != null && Mathf.Abs( _deltaTouch ) > TOUCH_MAX_DELTA_FOR_ACTIVATION )
		{
			_activeTouchable.onTouchEnded( touch, touchPos, true );
			_activeTouchable = null;
		}
		
		// calculate the min/max edges
		float newPosition = _scrollPosition + touch.deltaPosition.x; //y -> x
		// Scroll positions run from 0 down to _minEdgeInset.x, which is negative. Anything outside
		// that range is overscroll.
		_isDraggingPastExtents = ( newPosition > 0f || newPosition < _minEdgeInset.x );
	
		// add scrolloff
		if( _isDraggingPastExtents )
		{
			float edgeDistance = 0;
			
			// select the side to use to calculate the scrolloff and add the absolute val of the scroll position
			if( newPosition > 0 )
				edgeDistance = newPosition;
			else
				edgeDistance = Mathf.Abs( _contentWidth + newPosition - width );
			
			// calculate how far out past the extents we are as a percent
			float pos = edgeDistance / width;
			// when a user gets about 30% out from the edge the rest goes really slowly so its as if they cant go too far. the highest scale makes it stop sooner
			newPosition = _scrollPosition + touch.deltaPosition.x * Mathf.Pow( 0.001f, pos );
		}
		
		_scrollPosition = newPosition;
		layoutChildren();
		
		// add the touch delta position to our velocity queue
		if( _velocities.Count == 3 )
			_velocities.Dequeue();
		_velocities.Enqueue( touch.deltaPosition.x / Time.deltaTime ); //y -> x
	}
	
	
	public override void onTouchEnded( Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame )
	{
		_isDragging = false;
		
		if (onTouchStop != null)
			onTouchStop();
		
		// if we're tracking a touchable we completely ignore the rest of the code
		if( _activeTouchable != null )
		{
			if( onScrollEnd != null )
				onScrollEnd();
			
			_activeTouchable.onTouchEnded( touch, touchPos, true );
			_activeTouchable.highlighted = false;
			_activeTouchable = null;
		}
		else
		{
			// The fling only runs when no touchable captured the touch.
			_manager.StartCoroutine( decelerate() );
		}

	}
}
