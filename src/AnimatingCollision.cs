/*
 * Keeps the sprite hidden until a collider tagged Player enters the trigger. It then shows the
 * sprite, plays its animation once with a sound, and hides it again when the animation finishes.
 */
using UnityEngine;

[RequireComponent(typeof(OTAnimatingSprite))]
public class AnimatingCollision : MonoBehaviour {
	private OTAnimatingSprite sprite;
	private GenericSoundScript soundManager;
	
	protected void Awake() {
		sprite = GetComponent<OTAnimatingSprite>();
		sprite.onAnimationFinish = (OTObject o) => 
		{
			o.visible = false;
		};
		
		sprite.visible = false;
		soundManager = GetComponent<GenericSoundScript>();
	}
	
	protected void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player") && !sprite.isPlaying) {
			sprite.visible = true;
			sprite.Play();
            soundManager.PlayGenericSound("Play");
		}
	}
}
