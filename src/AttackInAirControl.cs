/*
 * Maps swipes and gamepad buttons to air attacks. Unlike the ground version, a horizontal swipe
 * may point either way. It still needs the player in the air, not sliding and not climbing.
 */
using UnityEngine;
using CnControls;
using InControl;

public class AttackInAirControl : CAndWControl
{
    private const float TRIGGER = 0.5f;

    private void Start()
    {
        controls.DirectionStarted += delegate(object sender, int id, Vector2 direction)
        {
            // The chosen direction follows the sign of the swipe. A swipe with x > 0 attacks
            // Right.
            if (controls.Player.InAir() && controls.Player.Status != PlayerStatus.Sliding && !controls.Player.CheckClimbing()
                && Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                controls.Player.AirAttack(direction.x > 0 ? PlayerDirection.Right : PlayerDirection.Left);
        };
    }

    protected void Update()
    {
        InputDevice InController = InputManager.ActiveDevice;

        InputControl rightTrigger = InController.RightTrigger;
        // This is the same rising-edge test as the ground attack: a pull from 0.3 to 0.6 fires
        // once, and a held trigger does not fire again.
        if (rightTrigger.LastValue <= TRIGGER && TRIGGER < rightTrigger.Value)
            controls.Player.AirAttack(PlayerDirection.Right);

        InputControl leftTrigger = InController.LeftTrigger;
        if (leftTrigger.LastValue <= TRIGGER && TRIGGER < leftTrigger.Value)
            controls.Player.AirAttack(PlayerDirection.Left);

        if (InController.Action3.WasPressed)
            controls.Player.AirAttack();
    }
}
