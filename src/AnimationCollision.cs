/*
 * Plays this object's Animation when a Player-tagged collider enters the trigger, unless it is
 * already playing.
 */
using UnityEngine;

public class AnimationCollision : MonoBehaviour {
	private Animation anim;
	
	
	private void Awake() {
		anim = GetComponent<Animation>();
	}
	
	private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !anim.isPlaying)
	    {
			anim.Play();
        }
	 }
}
