/*
 * Pop-up creature tied to a DarknessCheck. A player entering while it hides makes it pop up. It
 * then loops Animate for exposeTime seconds, the only time canBePulled is true, and pops down to
 * Hiding. Being pulled disables its collider, cancels the timer and hides it.
 */
using UnityEngine;
using System.Collections;

public class Gopher : MonoBehaviour {

	public float exposeTime = 2f;

	private OTAnimatingSprite _sprite;
	private DarknessCheck _check;
	
	private void Awake(){

		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		_sprite.onAnimationFinish = OnAnimationFinish;
		
		_check = GetComponent<DarknessCheck>();
		_check.canBePulled = false;
		_check.onPull += delegate {
			collider.enabled = false;
			StopAllCoroutines();
			_sprite.PlayOnce("Hiding");
		};
		
	}

	private void Start(){
		_sprite.PlayOnce("Hiding");
	}

	private void OnTriggerEnter(Collider other){

		if(other.CompareTag("Player") && _sprite.animationFrameset == "Hiding"){

			_sprite.PlayOnce("PopUp");

		}	

	}

	private void OnAnimationFinish(OTObject owner){

		switch(_sprite.animationFrameset){
		case "PopUp":
			StartCoroutine(Animate());
			break;
		case "PopDown":
			_sprite.PlayOnce("Hiding");
			break;
		}

	}

	private IEnumerator Animate(){

		_check.canBePulled = true;
		_sprite.PlayLoop("Animate");

		yield return new WaitForSeconds(exposeTime);

		_sprite.PlayOnce("PopDown");
		_check.canBePulled = false;

	}

}
