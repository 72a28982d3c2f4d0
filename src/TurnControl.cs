/*
 * Sets the player's facing from horizontal input, either from a started direction that points
 * mostly sideways or from the left stick's X axis moving past 0.5. Facing is left unchanged while
 * the player is climbing, hanging, sliding or doing a vertical climb attack.
 */
using UnityEngine;
using InControl;

public class TurnControl : CAndWControl {

	const float TRIGGER = 0.5f;

	protected void Start() {
		controls.DirectionStarted += delegate(object sender, int id, Vector2 direction) {
			if (controls.Player.Status != PlayerStatus.Climb 
			    && controls.Player.Status != PlayerStatus.Hanging 
			    && controls.Player.Status != PlayerStatus.Sliding 
			    && controls.Player.Status != PlayerStatus.VerticalClimbAttacking  
			    ) {
				// The comparison is strict, so a direction that is equally horizontal and
				// vertical, such as (1,1), leaves facing unchanged.
				if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
					if (direction.x > 0) {
					    controls.Player.Facing = PlayerDirection.Right;
					} else {
						controls.Player.Facing = PlayerDirection.Left;
					}
				}
			}
		};
	}

	protected void Update() {
		OneAxisInputControl leftStickX = InputManager.ActiveDevice.LeftStickX;
		float oldValue = leftStickX.LastValue;
		float newValue = leftStickX.Value;
		// Like RunControl, this reacts only on the frame when the stick's magnitude crosses above
		// 0.5, not while the stick is held there.
		if (Mathf.Abs(oldValue) <= TRIGGER && TRIGGER < Mathf.Abs(newValue) 
		    		&& controls.Player.Status != PlayerStatus.Climb 
			        && controls.Player.Status != PlayerStatus.Hanging 
			        && controls.Player.Status != PlayerStatus.Sliding 
			        && controls.Player.Status != PlayerStatus.VerticalClimbAttacking ) {
			// For example, if the stick goes from 0.2 to -0.8 while the player faces Right, facing
			// becomes Left; if the player already faces the stick's side, nothing changes.
			if (newValue < 0 && controls.Player.Facing == PlayerDirection.Right) {
				controls.Player.Facing = PlayerDirection.Left;
			} else if (0 < newValue && controls.Player.Facing == PlayerDirection.Left) {
				controls.Player.Facing = PlayerDirection.Right;
			}
		}
	}
}
