/*
 * Reports swipes for each touch that starts inside frame, tracked by fingerId. A touch fires
 * OnSwipe once, when its distance from the start point first passes the threshold, then
 * OnSwipeHold each later frame it stays down, and OnTouchUp when it ends or is cancelled, but only
 * if it swiped. The threshold is set in inches and converted to pixels with Screen.dpi.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SwipeDetector : MonoBehaviour {
	// setting threshold to a fraction of an inch:
	// http://answers.unity3d.com/questions/4140/swipe-gesture-threshold.html
	public float swipeThreshold = 0.07f;
	public double tapDelay = 0.1;
	public Rect frame = new Rect(0, 0, Screen.width, Screen.height);

	public event Action<object, int, Vector2> OnSwipe;
	public event Action<object, int> OnSwipeHold;
	public event Action<object, int> OnTouchUp;

	private Dictionary<int, TouchTrackingInfo> _trackingInfo;

	public float PixelThreshold {
		// Example: 0.07 inches on a 326 dpi screen gives about 22.8 pixels.
		get { return swipeThreshold * Screen.dpi; }
	}

	public float SqrPixelThreshold {
		get {
			float p = PixelThreshold;
			// Squared so it can be compared with sqrMagnitude without a square root; 22.8 pixels
			// gives about 520.
			return p * p;
		}
	}

	private class TouchTrackingInfo {
		public Vector2 startPosition;
		public double startTime;
		/// <summary>
		/// Once set, the touch cannot fire OnSwipe again.
		/// </summary>
		public bool eventFired;

		public TouchTrackingInfo(Vector2 position, double time) {
			startPosition = position;
			startTime = time;
		}
	}

	void Awake() {
		_trackingInfo = new Dictionary<int, TouchTrackingInfo>();
	}

	void Update() {
		for (int i = 0; i < Input.touchCount; i++) {
			Touch t = Input.GetTouch(i);

			switch (t.phase) {
			case TouchPhase.Began:
				// Touches that begin outside frame are never tracked and raise no events.
				if (frame.Contains(t.position)) {
					TouchTrackingInfo touchInfo = new TouchTrackingInfo( t.position, Time.time );
					_trackingInfo.Add(t.fingerId, touchInfo);
				}
				break;
			case TouchPhase.Stationary:
			case TouchPhase.Moved:
				if (_trackingInfo.ContainsKey(t.fingerId)) {
					// Checked before detection, so hold events begin the frame after the swipe
					// fires.
					if (_trackingInfo[t.fingerId].eventFired && OnSwipeHold != null) {
						OnSwipeHold(this, t.fingerId);
					}

					DetectAndFire(_trackingInfo[t.fingerId], t);
				}
				break;
			case TouchPhase.Canceled:
			case TouchPhase.Ended:
				if (_trackingInfo.ContainsKey(t.fingerId)) {
					TouchTrackingInfo info = _trackingInfo[t.fingerId];
					// Detection still runs on the final position, so a swipe that crosses the
					// threshold only as the finger lifts fires before OnTouchUp.
					_trackingInfo.Remove(t.fingerId);

					DetectAndFire(info, t);
					if (info.eventFired && OnTouchUp != null) {
						OnTouchUp(this, t.fingerId);
					}
				}
				break;
			}
		}
	}

	void DetectAndFire(TouchTrackingInfo info, Touch touch) {
		// I added this since we are firing both SwipeHold and SwipeOn/SwipeRelease events
		// this fixed a bug that prevented them from working together correctly
		if (!info.eventFired && (touch.position - info.startPosition).sqrMagnitude > SqrPixelThreshold) {
			// The delta is measured from the touch's start point, not from the previous frame.
			if ( OnSwipe != null ) OnSwipe(this, touch.fingerId, touch.position - info.startPosition);
			info.eventFired = true;
		}
	}
}
