using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertical scroll list with custom clipping against the touch frame, a scrollbar, and a hide
/// toggle.
/// </summary>
public class UICustomVerticalScrollable : UIScrollableVerticalLayout
{
	public delegate void TouchEvent();
	public TouchEvent onTouchStart;
	public TouchEvent onTouchStop;
	public TouchEvent onTouchMinReach;
	
	public bool clipping = false;
	public float minTouchActivate = 3f;
	private bool minTouchActivated = false;

	private UISprite frontBarSprite;
	private UISprite backBarSprite;
	private bool scrollBarEnabled;
	
	public UICustomVerticalScrollable (UIToolkit manager,int spacing) : base (manager, spacing)
	{

	}
	
	protected override void clipChild( UISprite child )
	{
		if( clipping && child != null )
		{
			// Sprite y grows downward as it becomes more negative, so the frame bounds are
			// negated. topClipping tests the child's top edge and bottomClipping its bottom edge
			// against the frame.
			bool topClipping = child.position.y < -_touchFrame.yMin && child.position.y > -_touchFrame.yMax;
			bool bottomClipping = ( child.position.y - child.height < -_touchFrame.yMin && child.position.y - child.height > -_touchFrame.yMax );

			// if child is landing perfectly fine, unclip it if it a) is clipped already or b) shows it
			if( topClipping && bottomClipping ) 
			{
				if( child.clipped )
					child.clipped = false;

				child.hidden = false;
			}
			else if (topClipping || bottomClipping)
			{
				// beginUpdates and endUpdates group the UV and size changes into one mesh update.
				child.beginUpdates();
				child.hidden = false;
				
				// we need to clip something
				if( topClipping ) // bottom clipping
				{
					// The visible height runs from the top edge down to the frame bottom. Sizes
					// are divided by scale because the clip works in unscaled sprite units.
					float height = child.position.y + _touchFrame.yMax;
					child.uvFrameClipped = child.uvFrame.rectClippedToBounds( child.width / child.scale.x, height / child.scale.y, UIClippingPlane.Bottom, child.manager.textureSize );
					child.setClippedSize( child.width / child.scale.x, height / child.scale.y, UIClippingPlane.Bottom );
				}
				else
				{
					// The child straddles the top of the frame, so only the part below the frame
					// top is kept.
					float height = child.height - child.position.y - _touchFrame.yMin;
					child.uvFrameClipped = child.uvFrame.rectClippedToBounds( child.width / child.scale.x, height / child.scale.y, UIClippingPlane.Top, child.manager.textureSize );
					child.setClippedSize( child.width / child.scale.x, height / child.scale.y, UIClippingPlane.Top );
				}
				
				child.endUpdates();
			}
			else
			{
				// Children fully outside the frame are hidden instead of clipped.
				child.hidden = true;
			}
			
			// we may have more children than just the sprite
			recurseAndClipChildren( child );
		}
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
		minTouchActivated = false;
		
		_manager.StartCoroutine( checkDelayedContentTouch() );	
		
		if (onTouchStart != null)
			onTouchStart();
	}


	public override void onTouchMoved( Touch touch, Vector2 touchPos )
	{
		_deltaTouch += touch.deltaPosition.y;
		_lastTouch = touch;
	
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
		float newPosition = _scrollPosition - touch.deltaPosition.y;
		_isDraggingPastExtents = ( newPosition > 0f || newPosition < _minEdgeInset.y );
	
		// add scrolloff
		if( _isDraggingPastExtents )
		{
			float edgeDistance = 0;
			
			// select the side to use to calculate the scrolloff and add the absolute val of the scroll position
			if( newPosition > 0 )
				edgeDistance = newPosition;
			else
				edgeDistance = Mathf.Abs( _contentHeight + newPosition - height );
			
			// calculate how far out past the extents we are as a percent
			float pos = edgeDistance / height;
			// when a user gets about 30% out from the edge the rest goes really slowly so its as if they cant go too far. the highest scale makes it stop sooner
			newPosition = _scrollPosition - touch.deltaPosition.y * Mathf.Pow( 0.04f, pos );
		}
		
		_scrollPosition = newPosition;
		layoutChildren();
		
		// add the touch delta position to our velocity queue
		if( _velocities.Count == 3 )
			_velocities.Dequeue();
		_velocities.Enqueue( touch.deltaPosition.y / Time.deltaTime );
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
			_manager.StartCoroutine( decelerate() );
		}
	}
	
	#region Scroll Bar
	
	/// <summary>
	/// Does nothing when the content fits. In that case no sprites are made and DestroyScrollbar
	/// has nothing to remove.
	/// </summary>
	public void BuildSidebar(UIToolkit manager, string spriteName, float width, int depth = -2) {
		float scrollSpace = 0.0f;
		
		scrollSpace = Mathf.Abs(_contentHeight) - height;
		
		if (scrollSpace <= 0) return; // no need to generate what we wont see
		
		backBarSprite = manager.addSprite(spriteName, 0, 0, depth);
		backBarSprite.setSize( width, height);
		UISpriteExtensions.SetPosition(backBarSprite, new Vector2(_touchFrame.x + _touchFrame.width, position.y));
		
		frontBarSprite = manager.addSprite(spriteName, 0, 0, depth - 1); // note if there are more then just this in the list, we want to nest those under this
		// The thumb is the frame height minus the hidden length, with a floor of 10% of the frame
		// height. For example, with height 400 and content 1000, scrollSpace is 600 and the thumb
		// is 40.
		frontBarSprite.setSize(width, Mathf.Max(height - scrollSpace, height*.1f));
		frontBarSprite.parentUIObject = backBarSprite;
		frontBarSprite.positionFromTop(0f);
		frontBarSprite.color = new Color (0.5f, 0.5f, 0.5f);
		
		scrollBarEnabled = true;
		
		manager.StartCoroutine(UpdateScrollbar());
	}
	
	public void DestroyScrollbar() {
		if (backBarSprite != null) {
			backBarSprite.destroy();
			backBarSprite = null;
		}
		if (frontBarSprite != null) {
			frontBarSprite.destroy();
			frontBarSprite = null;
		}
		scrollBarEnabled = false;
		// The string overload does not stop a coroutine started by IEnumerator, so the loop ends
		// only through scrollBarEnabled going false.
		_manager.StopCoroutine("UpdateScrollbar");
	}

	private IEnumerator UpdateScrollbar() {
		while (scrollBarEnabled) {
			// The scroll fraction runs from 0 at the top to 1 at _minEdgeInset.y, so the thumb
			// runs from the frame top to frame bottom. Overscroll pushes it past either end.
			float newPosition = Mathf.Lerp(position.y, position.y - height + frontBarSprite.height, _scrollPosition / _minEdgeInset.y);
			UISpriteExtensions.SetPosition(frontBarSprite, new Vector2(frontBarSprite.position.x, newPosition));
			
			yield return null;
		}
	}
	
	#endregion

	private Vector3 unhiddenPosition;
	
	public void ToggleHiddenScrollable(bool hide) {
		if (hide) {
			// A list already hidden keeps the position saved when it was hidden first.
			if (hidden)
				return;
			hidden = true;
			// Pushing the list back 15 units in z also takes it out of reach while hidden. The old
			// position is kept so it can be restored.
			unhiddenPosition = position;
			position = new Vector3(position.x, position.y, position.z + 15.0f);
		} else {
			hidden = false;
			// A zero vector doubles as "never hidden", so a list whose real position is the origin
			// is not restored.
			if (unhiddenPosition != Vector3.zero)
				position = unhiddenPosition;
		}		
	}
}
