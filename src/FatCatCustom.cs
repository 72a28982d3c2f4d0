/*
 * Replaces facing: direction flips only when horizontal speed passes the threshold against the
 * current facing, and the detector distance is readjusted then. Above the minimum speed, the
 * sprite spins on, at a rate scaled by speed.
 */
using UnityEngine;

// enables turning in proper direction, rotation in given direction


public class FatCatCustom : AnimalBase {

	protected override void UpdateFacing () {
		if (velocity.x > settings.movement.directionChangeThreshold && direction == AnimalDirection.Left) {
			direction = AnimalDirection.Right;
			_detector.AdjustDistance();
		}
		else if (velocity.x < -settings.movement.directionChangeThreshold && direction == AnimalDirection.Right) {
			direction = AnimalDirection.Left;
			_detector.AdjustDistance();
		}

		if (Mathf.Abs(velocity.x) > settings.rotation.minRotationSpeed) {
			// Lerp clamps its factor to 0..1. With maxRotation 10 and maxRotationSpeed 360, a
			// speed of 5 spins at 180 degrees a second and 10 or more at 360.
			float rotationRate = Mathf.Lerp(0, settings.rotation.maxRotationSpeed, Mathf.Abs(velocity.x / settings.rotation.maxRotation));
			if (direction == AnimalDirection.Left) {
				_sprite.rotation += rotationRate * Time.deltaTime;
			}
			else {
				_sprite.rotation -= rotationRate * Time.deltaTime;
			}
		}
	}
}
