/*
 * Scenery creature that bobs its head and body sprites in opposite directions. It laughs once, on
 * the first bob step where its body is left of laughPos in the viewport. It is pulled when a
 * collider on layer 14 enters its trigger. Pulling plays a sound, stops the bobbing, shows
 * pullFrame, enables DarknessPull, destroys the head and removes this component.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(DarknessPull))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(PlatformSound))]
public class ShadowCreature : MonoBehaviour {

	private const int darknessLayer = 14;

	public OTSprite headSprite;
	public OTSprite bodySprite;
	public int pullFrame;
	
	public float headAnimateDistance = 0.2f;
	public float headAnimateIntervals = 0.25f;

	public float bodyAnimateDistance = 0.2f;
	public float bodyAnimateIntervals = 0.25f;

	public float laughPos = 0.9f;

	private DarknessPull pullScript;
	private PlatformSound sound;
	private bool laughed = false;

	private void Awake(){

		pullScript = GetComponent<DarknessPull>();
		pullScript.enabled = false;

		sound = GetComponent<PlatformSound>();
	}

	private void Start(){

		if(headSprite != null)
			StartCoroutine(Animate(headSprite, headAnimateIntervals, -headAnimateDistance));
		
		if(bodySprite != null)
			StartCoroutine(Animate(bodySprite, bodyAnimateIntervals, bodyAnimateDistance));

	}

	private void OnTriggerEnter(Collider other){
		
		if(other.gameObject.layer == darknessLayer)
		{
			sound.PlayGenericSound("Pull");
			StopAllCoroutines();

			collider.enabled = false;
			bodySprite.frameIndex = pullFrame;
			pullScript.enabled = true;

			if(headSprite != null)
				Destroy(headSprite.gameObject);

			Destroy(this);
		}
		
	}

	private IEnumerator Animate(OTSprite sprite, float interval, float distance){

		while(true){

			yield return new WaitForSeconds(interval);

			sprite.transform.Translate(0f, distance, 0f, Space.World);
			// Negating the distance after each step makes the sprite alternate between two
			// heights. With 0.2, it moves up 0.2, then down 0.2, and so on.
			distance = -distance;

			if(!laughed){
				Vector3 view = Camera.main.WorldToViewportPoint(bodySprite.transform.position);

				if(view.x < laughPos){
					sound.PlayGenericSound("Laugh");
					laughed = true;
				}
			}

		}

	}

}
