/*
 * When the player enters this trigger, it starts the parent's tutorial, and destroying the trigger
 * makes it fire only once.
 */
using UnityEngine;

public class StartTutorial : MonoBehaviour {

	protected void OnTriggerEnter(Collider other){
		if(other.CompareTag("Player")){
			transform.parent.GetComponent<TutorialAnimationController>().BeginTutorial();
			Destroy(gameObject);
		}
	}
}
