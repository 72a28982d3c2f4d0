/*
 * Static helpers for screen orientation. Lock turns every autorotate flag off and records the
 * current orientation as the preferred landscape or portrait one. The auto-rotate methods enable
 * one pair of orientations and hand control to the device by setting the orientation to
 * AutoRotation.
 */
using UnityEngine;

public static class ScreenRotationManager{
	public static ScreenOrientation preferredLandscape = ScreenOrientation.LandscapeLeft;
	public static ScreenOrientation preferredPortrait = ScreenOrientation.Portrait;
	
	/// <summary>
	/// Screen.orientation is left as it is, so the screen stays where it was; any value other than
	/// the four named leaves both preferences unchanged.
	/// </summary>
	public static void Lock(){
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		if (Screen.orientation == ScreenOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.LandscapeLeft){
			preferredLandscape = Screen.orientation;
		}
		if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown){
			preferredPortrait = Screen.orientation;
		}
	}
	
	public static void AutoRotateLandscape(){
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.orientation = ScreenOrientation.AutoRotation;
	}
	
	public static void AutoRotatePortrait(){
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
	}
	
	/// <summary>
	/// Keeps the current family, allowing both portrait or both landscape directions; any other
	/// orientation value changes nothing.
	/// </summary>
	public static void AutoRotateCurrent(){
		switch (Screen.orientation){
		case ScreenOrientation.Portrait:
		case ScreenOrientation.PortraitUpsideDown:
			AutoRotatePortrait();
			break;
		case ScreenOrientation.LandscapeLeft:
		case ScreenOrientation.LandscapeRight:
			AutoRotateLandscape();
			break;
		}
	}
}
