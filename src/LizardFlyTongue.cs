/*
 * Stretches a tongue toward the animal's target and pulls it back. TongueStretch aims the tongue
 * and grows its x scale by stretchSpeed a second while _animal.targetTransform stays the same.
 * Once the target changes, it retracts at the same speed, pointing forward, then rests at zero
 * scale. An orb touched by the tongue is collected to the tongue and reported to
 * AnimalOrbCollect.OrbCollected.
 */
using UnityEngine;
using System.Collections;

public class LizardFlyTongue : MonoBehaviour {
	private OTAnimatingSprite _sprite;
	private AnimalOrbCollect _orbCollect;
	private AnimalBase _animal;
	private bool _stretching;
	public bool IsStretching {
		get {
			return _stretching;
		}
	}
	public float stretchSpeed;

	private void Awake () {
		// Expects the hierarchy animal, then sprite, then tongue.
		_sprite = transform.parent.GetComponent<OTAnimatingSprite>();
		_orbCollect = transform.parent.parent.GetComponent<AnimalOrbCollect>();
		_animal = transform.parent.parent.GetComponent<AnimalBase>();
		// Zero x scale hides the tongue until it stretches.
		transform.localScale = new Vector3 (0, transform.localScale.y, transform.localScale.z);
	}

	private void OnTriggerEnter (Collider other) {
		if (other.CompareTag("Orb")) {
			Orb orb = other.GetComponent<Orb>();
			orb.Collect(transform);
			_orbCollect.OrbCollected(other.transform);
		}
	}

	public IEnumerator TongueStretch () {
		// Stops a second run while one is active.
		if (!_stretching) {
			_stretching = true;
			Transform targetObject = _animal.targetTransform;
			// The loop ends when the target is reset or replaced, for example by OrbCollected
			// after a catch.
			while (targetObject == _animal.targetTransform) {
				float xDist = targetObject.position.x - transform.position.x;
				float yDist = targetObject.position.y - transform.position.y;
				float degrees = Mathf.Atan2(yDist, xDist) * Mathf.Rad2Deg;
				// The angle is taken relative to the sprite's rotation, then moved 180 degrees by
				// facing.
				degrees = _sprite.rotation - degrees;
	
				if (_animal.direction == AnimalDirection.Right) {
					degrees += 180;
				}
				else {
					degrees -= 180;
				}
				transform.localEulerAngles = new Vector3 (0, 0, degrees);

				transform.localScale = new Vector3 (transform.localScale.x + stretchSpeed * Time.deltaTime, transform.localScale.y, transform.localScale.z);
				yield return null;
			}

			while (transform.localScale.x > 0) {
				if (_animal.direction == AnimalDirection.Right) {
					transform.localEulerAngles = new Vector3 (0, 0, 180);
				}
				else {
					transform.localEulerAngles = new Vector3 (0, 0, 0);
				}
				transform.localScale = new Vector3 (transform.localScale.x - stretchSpeed * Time.deltaTime, transform.localScale.y, transform.localScale.z);
				yield return null;
			}

			// Retraction can overshoot below zero, for example 0.05 - 0.1, so the scale is set
			// back to 0.
			transform.localScale = new Vector3 (0, transform.localScale.y, transform.localScale.z);
			_stretching = false;
		}
	}
}
