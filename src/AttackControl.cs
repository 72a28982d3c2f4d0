/*
 * Maps touch swipes and gamepad buttons to ground attacks. A horizontal swipe attacks only when it
 * points the way the player already faces. Each trigger attacks toward its own side once per
 * press. Action3 attacks with no direction given.
 */
using UnityEngine;
using CnControls;
using InControl;

public class AttackControl : CAndWControl
{
    public const float TRIGGER = 0.5f;

    private float previousRight;

    private void Start()
    {
        controls.DirectionStarted += delegate(object sender, int id, Vector2 direction)
        {
            // The swipe must be mostly horizontal, the player must be on the ground, and the
            // swipe's side must match Facing. A swipe against Facing is ignored here.
            if (controls.Player.OnGround() && Mathf.Abs(direction.x) > Mathf.Abs(direction.y)
                && DirectionFromX(direction.x) == controls.Player.Facing)
                controls.Player.GroundAttack();
        };
    }

    protected void Update()
    {
        InputDevice InController = InputManager.ActiveDevice;

        InputControl rightTrigger = InController.RightTrigger;
        // This fires only on the frame the trigger rises past 0.5. For example, LastValue 0.4 and
        // Value 0.7 fires once; holding at 0.8 keeps LastValue above the threshold, so it does not
        // repeat until the trigger drops to 0.5 or below.
        if (rightTrigger.LastValue <= TRIGGER && TRIGGER < rightTrigger.Value)
            controls.Player.GroundAttack(PlayerDirection.Right);

        InputControl leftTrigger = InController.LeftTrigger;
        if (leftTrigger.LastValue <= TRIGGER && TRIGGER < leftTrigger.Value)
            controls.Player.GroundAttack(PlayerDirection.Left);

        if (InController.Action3.WasPressed)
            controls.Player.GroundAttack();
    }
}
