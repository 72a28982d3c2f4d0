using UnityEngine;

/// <summary>
/// Full-screen fade overlay drawn with OnGUI from a 1x1 texture whose single pixel holds the
/// current overlay color; callers poll FadeOutTest/FadeInTest to know when a fade ends.
/// </summary>
public class CameraFade : MonoBehaviour {
	
	// Constants
	private enum FadeStep {FadeIn, FadeOut, FadeDone, NoFade};		// FadeIn: gradually decrease the screen overlay alpha until it's completely transparent, FadeOut: gradually increase the screen overlay alpha until it's fully opaque, FadeDone: the fade out has finished, NoFade: no fade is in progress
	
	// Public variables
	public int fadeGUIDepth = -1000;
	public bool startFaded = true;
	
	// Private variables
	private FadeStep fadeStep;
	private GUIStyle backgroundStyle = new GUIStyle();
	private Texture2D fadeTexture;
	private Color currentScreenOverlayColor; 							// Default value: transparent black
	private Color targetScreenOverlayColor;								// Default value: transparent black
	private Color deltaColor;											// The delta color by which the current screen overlay color is being modified in each Update

	/// <summary>
	/// Starting faded puts the state at FadeDone with an opaque overlay, so FadeOutTest is already
	/// true and a FadeIn is needed to reveal the scene.
	/// </summary>
	public void Awake(){
		if(startFaded){
			currentScreenOverlayColor = new Color(0, 0, 0, 1);
			fadeStep = FadeStep.FadeDone;
		}else{
			currentScreenOverlayColor = new Color(0, 0, 0, 0);
			fadeStep = FadeStep.NoFade;
		}
		targetScreenOverlayColor = new Color(0, 0, 0, 0);
		deltaColor = new Color(0, 0, 0, 0);
		fadeTexture = new Texture2D(1, 1);
		backgroundStyle.normal.background = fadeTexture;
		SetScreenOverlayColor(currentScreenOverlayColor, false);
	}

	/// <summary>
	/// Nothing is drawn once alpha reaches 0, so a finished fade-in costs no GUI call.
	/// </summary>
	public void OnGUI(){
		if(currentScreenOverlayColor.a > 0){
			GUI.depth = fadeGUIDepth;
			// The rect starts at -10 and runs past the screen so no edge pixels stay uncovered; a
			// lower GUI depth draws on top of other OnGUI content.
			GUI.Label(new Rect(-10, -10, Screen.width + 10, Screen.height + 10), fadeTexture, backgroundStyle);
		}
	}
	
	public void Update(){
		HandleFade();
	}

	private void HandleFade(){
		switch(fadeStep){
		case FadeStep.FadeOut:
			// Each frame adds deltaColor scaled by frame time, so a delta alpha of 1 per second
			// moves from 0 to 1 in about one second whatever the frame rate.
			SetScreenOverlayColor(currentScreenOverlayColor + deltaColor * Time.deltaTime);		// Increase opacity
			if(currentScreenOverlayColor.a >= 1){
				// Snapping to the target removes any overshoot past 1 left by the last frame step.
				currentScreenOverlayColor = targetScreenOverlayColor;
				SetScreenOverlayColor(currentScreenOverlayColor);
				deltaColor = new Color(0, 0, 0, 0);
				fadeStep = FadeStep.FadeDone;
			}
			break;
		case FadeStep.FadeIn:
			SetScreenOverlayColor(currentScreenOverlayColor + deltaColor * Time.deltaTime);		// Decrease opacity	
			// The fade-in check only looks at alpha, so a custom FadeIn target with alpha above 0
			// keeps the step from ever reaching NoFade.
			if(currentScreenOverlayColor.a <= 0){
				currentScreenOverlayColor = targetScreenOverlayColor;
				SetScreenOverlayColor(currentScreenOverlayColor);
				deltaColor = new Color(0, 0, 0, 0);
				fadeStep = FadeStep.NoFade;
			}
			break;
		default:
			break;
		}
	}
	
	// Update screen overlay color with input value
	public void SetScreenOverlayColor(Color newScreenOverlayColor){
		currentScreenOverlayColor = newScreenOverlayColor;
		fadeTexture.SetPixel(0, 0, currentScreenOverlayColor);
		fadeTexture.Apply();
	}
	
	public void SetScreenOverlayColor(Color newScreenOverlayColor, bool forceFadeDone){
		currentScreenOverlayColor = newScreenOverlayColor;
		fadeTexture.SetPixel(0, 0, currentScreenOverlayColor);
		fadeTexture.Apply();
		if(forceFadeDone)
			fadeStep = FadeStep.FadeDone;
	}
	
	// Start fading out to the default color (opaque black); Duration is 1 second by default
	public void FadeOut(){
		fadeStep = FadeStep.FadeOut;
		targetScreenOverlayColor = new Color(0, 0, 0, 1);
		deltaColor = new Color(0, 0, 0, 1);
	}
	
	// Start fading out with the assigned color and duration
	public void FadeOut(Color newScreenOverlayColor, float fadeDuration){
		fadeStep = FadeStep.FadeOut;
		targetScreenOverlayColor = newScreenOverlayColor;
		// The FadeOut step only ends when alpha reaches 1, so a target alpha below 1 never
		// finishes.
		deltaColor = (targetScreenOverlayColor - currentScreenOverlayColor) / fadeDuration;	
	}
	
	// Start fading in with the default color (transparent black); Duration is 1 second by default
	public void FadeIn(){
		fadeStep = FadeStep.FadeIn;
		targetScreenOverlayColor = new Color(0, 0, 0, 0);
		deltaColor = new Color(0, 0, 0, -1);
	}
	
	// Start fading in with the assigned color and duration
	public void FadeIn(Color newScreenOverlayColor, float fadeDuration){
		fadeStep = FadeStep.FadeIn;
		targetScreenOverlayColor = newScreenOverlayColor;
		deltaColor = (targetScreenOverlayColor - currentScreenOverlayColor) / fadeDuration;
	}
	
	// Return TRUE if fading out has finished; otherwise return FALSE
	public bool FadeOutTest(){
		if(fadeStep == FadeStep.FadeDone)
			return true;	
		return false;
	}
	
	// Return TRUE if no fade is in progress (fading in has finished); otherwise return FALSE
	public bool FadeInTest(){
		if(fadeStep == FadeStep.NoFade)
			return true;
		return false;
	}
}
