/*
 * Starts the player running when a direction starts that points mostly sideways, or when the left
 * stick's X axis moves past 0.5, except while the player is attacking or jumping.
 */
using UnityEngine;
using InControl;

public class RunControl : CAndWControl {

	const float TRIGGER = 0.5f;

	protected void Start() {
		controls.DirectionStarted += delegate(object sender, int id, Vector2 direction) {
			if (controls.Player.Status != PlayerStatus.Attacking
			    && controls.Player.Status != PlayerStatus.Jumping)  {
				if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
					controls.Player.BeginRun();
				}
			}
		};
	}

	protected void Update() {
		OneAxisInputControl leftStickX = InputManager.ActiveDevice.LeftStickX;
		float oldValue = leftStickX.LastValue;
		float newValue = leftStickX.Value;
		if (controls.Player.Status != PlayerStatus.Attacking
		    && controls.Player.Status != PlayerStatus.Jumping
		    && Mathf.Abs(oldValue) <= TRIGGER && TRIGGER < Mathf.Abs(newValue)) {
			controls.Player.BeginRun();
		}
	}
}
