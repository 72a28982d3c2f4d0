/*
 * While the player stays inside this trigger, it ends the parent object's tutorial and then
 * destroys itself.
 */
using UnityEngine;

public class EndTutorial : MonoBehaviour {

	protected void OnTriggerStay(Collider other){
		if(other.CompareTag("Player")){
			transform.parent.GetComponent<TutorialAnimationController>().EndTutorial();
			Destroy(gameObject);
		}
	}
	
}
