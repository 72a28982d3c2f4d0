/*
 * Makes the player hop when the jump button is pressed or when a direction starts that points
 * mostly upward, subscribing in Start and unsubscribing in OnDestroy.
 */
using UnityEngine;
using InControl;

public class HopControl : CAndWControl {

	protected void Start() {
		controls.DirectionStarted += Hop;
	}

	protected void OnDestroy() {
		if (controls != null) {
			controls.DirectionStarted -= Hop;
		}
	}

	protected void Update() {
		InputControl jump = InputManager.ActiveDevice.Action1;
		if (jump.WasPressed) {
			controls.Player.Hop();
		}
	}

	protected void Hop(object sender, int id, Vector2 direction) {
		if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x) && direction.y > 0) {
			controls.Player.Hop();
		}
	}
}
