/*
 * Flashes a full-screen overlay at random intervals. Awake builds a child GUITexture that covers
 * the screen at alpha 0, and Start launches the HandleFlash coroutine. HandleFlash moves fadeStep
 * through FadeDone, FadeIn and FadeOut, writing alpha to the overlay through ApplyAlpha. Destroy
 * reads the same fadeStep, so removal waits until a running flash has faded out.
 */
using UnityEngine;
using System.Collections;

public class ScreenFlasher : MonoBehaviour {
	public enum FadeStep { FadeIn, FadeOut, FadeDone }
	public FadeStep fadeStep;
	
	
	public Color targetOverlayColor = new Color(0,0,0,1);
	public Texture2D fadeTexture;
	public float initialDelay=1;
	public float fadeSpeed = 10;
	public bool destroyOnFlash;
	public float maxAlpha = 0.8f;
	public float minFlashTime=15;
	public float maxFlashTime=30;
	
	private GUIStyle backgroundStyle= new GUIStyle();
	private GUITexture guiImage;
	private float alpha;
	
	public AudioClip flashSound;
	
	void Awake(){
		alpha=0;
		if(fadeTexture==null){
			fadeTexture = new Texture2D(1,1);
			// Forcing the texture opaque means the overlay's visible opacity comes only from the
			// alpha applied to guiImage.color.
			targetOverlayColor.a=1;
			fadeTexture.SetPixel(0,0,targetOverlayColor);
			fadeTexture.Apply();
		}

		backgroundStyle.normal.background = fadeTexture; 
		
		GameObject clone = new GameObject("FadingGUITexture");
		clone.transform.parent=transform;
		clone.AddComponent("GUITexture");
		guiImage = clone.GetComponent<GUITexture>();	// get a reference to the guitex component of the duplicated object
		guiImage.transform.position = Vector3.zero;		// set the inherited transform of the object to (0,0,0)
		guiImage.transform.localScale = Vector3.zero;	// set the scaling factor to be zero (prevents dummy object twitching...)
		guiImage.pixelInset = new Rect(0f,0f, Screen.width+10, Screen.height+10); // scale the image to the screen size
		guiImage.texture = fadeTexture;
		ApplyAlpha();
		
		
	}
	
	void Start () {
		StartCoroutine(HandleFlash());
	}
	
	
	
	/// <summary>
	/// Before the first flash, fadeStep still holds its default value FadeIn, so a call during
	/// initialDelay also only sets destroyOnFlash.
	/// </summary>
	public void Destroy(){
		if(fadeStep==FadeStep.FadeDone){
			Destroy(gameObject);
		}else{
			destroyOnFlash=true;
		}
	}
	
	
	void ApplyAlpha(){
		Color c = guiImage.color;
		c.a = alpha;
		guiImage.color = c;
	}
	
	IEnumerator HandleFlash(){
		
		yield return new WaitForSeconds(initialDelay);
		fadeStep = FadeStep.FadeDone;
		while(true){
		
			switch(fadeStep){
				
				case FadeStep.FadeIn:
					// Example: with fadeSpeed 10 at 60 fps, alpha rises by about 0.167 per frame
					// and reaches maxAlpha 0.8 on the fifth frame, where it is clamped.
					alpha+=fadeSpeed*Time.deltaTime;
					if(alpha>=maxAlpha){
						alpha = maxAlpha;
						fadeStep = FadeStep.FadeOut;
					}
					ApplyAlpha();
					break;
				
				case FadeStep.FadeOut:
					alpha-=fadeSpeed*Time.deltaTime;
					if(alpha<=0){
						alpha=0;
						ApplyAlpha();
						if(destroyOnFlash){Destroy (gameObject);}
						fadeStep=FadeStep.FadeDone;
						// During this wait fadeStep is FadeDone, so a call to Destroy removes the
						// object at once.
						yield return new WaitForSeconds(Random.Range(minFlashTime,maxFlashTime));
					}else{
						ApplyAlpha();
					}
					
					break;
				
				case FadeStep.FadeDone:
					fadeStep=FadeStep.FadeIn;
					if(flashSound!=null){
						AudioSource.PlayClipAtPoint(flashSound,transform.position);
					}
					break;
			}
			yield return null;
			
		}
	
	}
}
