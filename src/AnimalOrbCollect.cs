/*
 * Chooses which orbs this animal chases and finishes collecting them. Another object passes each
 * spotted orb to OnOrbSpot. If the animal is not already obtaining, a matching Big or Small orb
 * becomes its target and ChaseOrb switches it to Obtaining. While obtaining, a nearer matching orb
 * replaces the target. Touching the current target completes collection and puts the animal back
 * to Following. Dark orbs can be destroyed on sight, apart from any chase.
 */
using UnityEngine;

public class AnimalOrbCollect : MonoBehaviour {

	protected AnimalBase _animal;
	protected OTAnimatingSprite _sprite;
	protected PlatformSound _sounds;
	public bool willGetBigOrbs;
	public bool willGetSmallOrbs;
	public bool destroyDarkOrbs;
	public bool hasCollectAnimation;
	public bool loopsCollectAnimation = true;

	protected virtual void Awake () {
		_animal = GetComponent<AnimalBase>();
		_sprite = transform.GetComponentInChildren<OTAnimatingSprite>();
		_sounds = GetComponent<PlatformSound>();
	}

	protected void OnTriggerEnter (Collider other) {
		// orb detection
		if (_animal.moveStatus == AnimalMovement.Obtaining && other.CompareTag("Orb")) {
			OrbCollected(other.transform);
		}
	}

	public void OrbCollected (Transform orbTransform) {
		// Only the current target is collected, so other orbs touched while obtaining are passed
		// by.
		if (orbTransform == _animal.targetTransform) {
			orbTransform.GetComponent<Orb>().Collect(transform);
			_animal.moveStatus = AnimalMovement.Following;
			_animal.ResetTargetObject();
			if (hasCollectAnimation) {
				_sprite.PlayLoop("Fly");
			}
		}
	}

	public virtual void orbCheck (Orb orb) {
		if (orb.Collected) {
			// Unlike OrbCollected, this plays the Fly loop whatever hasCollectAnimation is set to.
			_sprite.PlayLoop("Fly");
			_animal.moveStatus = AnimalMovement.Following;
			_animal.ResetTargetObject();
		}
	}

	// ----------------
	// Orb detection
	// ----------------
	public void OnOrbSpot (Orb orb) {
		// destroys dark orbs on sight
		if (destroyDarkOrbs && orb.orbType == Orb.OrbType.DarkBig) {
			// No return follows, so the chase checks below still run, but a DarkBig orb matches
			// neither Big nor Small and is never chased.
			_sounds.PlayGenericSound("DarkDestroy");
			_sprite.PlayOnce("DarkDestroy");
			orb.DarkOrbDestroy();
		}

		if (_animal.moveStatus != AnimalMovement.Obtaining) {
			if ((willGetBigOrbs && orb.orbType == Orb.OrbType.Big) ||
				(willGetSmallOrbs && orb.orbType == Orb.OrbType.Small)) {
				_animal.targetTransform = orb.transform;
				ChaseOrb();
			}
		}
		else if (_animal.moveStatus == AnimalMovement.Obtaining) {
			if ((willGetBigOrbs && orb.orbType == Orb.OrbType.Big) ||
				(willGetSmallOrbs && orb.orbType == Orb.OrbType.Small)) {

			// chase priority based on distance
				float orbX = Mathf.Abs(transform.position.x - orb.transform.position.x);
				// Only horizontal distance counts. With the animal at x 0, the target at x 5 and a
				// new orb at x -3, 3 < 5 switches the target; a tie keeps the current one.
				float targetX = Mathf.Abs(transform.position.x - _animal.targetTransform.position.x);

				if (orbX < targetX) {
					_animal.targetTransform = orb.transform;
					ChaseOrb ();
				}
			}
		}
	}

	/// <summary>
	/// Sets Obtaining, which makes OnTriggerEnter accept orb contact.
	/// </summary>
	protected void ChaseOrb () {
		_animal.moveStatus = AnimalMovement.Obtaining;
		_sounds.PlayGenericSound("OrbCollect");
		if (hasCollectAnimation) {
			if (loopsCollectAnimation) {
				_sprite.PlayLoop("Collect");
			}
			else {
				_sprite.PlayOnce("Collect");
			}
		}
	}
}
