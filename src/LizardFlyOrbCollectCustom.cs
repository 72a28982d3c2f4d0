/*
 * Orb collection for an animal that catches with its tongue. While the target is not yet collected
 * and the tongue is idle, orbCheck fires a tongue stretch. That happens only if the animal faces
 * the orb and its sprite rotation is within minTongueRotation of the angle to the orb. A collected
 * orb sends it back to Fly and Following.
 */
using UnityEngine;

public class LizardFlyOrbCollectCustom : AnimalOrbCollect {

	private LizardFlyTongue _tongue;
	public float minTongueRotation = 15;

	protected override void Awake () {
		base.Awake();
		_tongue = _sprite.GetComponentInChildren<LizardFlyTongue>();
	}

	public override void orbCheck (Orb orb) {
		// if collected
		if (orb.Collected) {
			_sprite.PlayLoop("Fly");
			_animal.moveStatus = AnimalMovement.Following;
			_animal.ResetTargetObject();
		}
		else {
			if (!_tongue.IsStretching) {
				Vector3 orbPos = _animal.targetTransform.position;
				Vector3 myPos = transform.position;

				// if I'm facing the orb
				if ((orbPos.x <= myPos.x && _animal.direction == AnimalDirection.Left)
					|| (orbPos.x > myPos.x && _animal.direction == AnimalDirection.Right)) {
					// the bigger faster tongue
					
					float xDistance = orbPos.x - myPos.x;
					float yDistance = orbPos.y - myPos.y;
					// The angle is brought into 0..360, and 180 is taken off when facing left. An
					// orb at offset (-1, 1) gives 135, then -45, which is compared with the sprite
					// rotation.
					float degrees = Mathf.Atan2(yDistance, xDistance) * Mathf.Rad2Deg;
					
					if (degrees < 0) {
						degrees = 360 + degrees;
					}
					
					if (_animal.direction == AnimalDirection.Left) {
						degrees -= 180;
					}
					
					if (Mathf.Abs(degrees - _sprite.rotation) < minTongueRotation) {
						StartCoroutine(_tongue.TongueStretch());
					}
				}
			}
		}
	}
}
