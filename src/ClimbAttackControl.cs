/*
 * Turns swipes and the Action3 button into climb attacks. The swipe axis that counts depends on
 * the climbing status: a vertical swipe on a wall, a horizontal swipe on a ceiling.
 */
using UnityEngine;
using CnControls;
using InControl;

public class ClimbAttackControl : CAndWControl
{
    protected void Start()
    {
        controls.DirectionStarted += delegate(object sender, int id, Vector2 direction)
        {
            // Any other status ignores the swipe.
            switch (controls.Player.Status)
            {
                case PlayerStatus.Climb:
                    if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x))
                        controls.Player.VerticalClimbAttack();
                    break;
                case PlayerStatus.CeilingClimbing:
                    if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                        controls.Player.HorizontalClimbAttack();
                    break;
            }
        };
    }

    protected void Update()
    {
        InputDevice InController = InputManager.ActiveDevice;

        if (InController.Action3.WasPressed)
        {
            // The button does not check status here. It calls both climb attacks in this order
            // every time it is pressed.
            controls.Player.VerticalClimbAttack();
            controls.Player.HorizontalClimbAttack();
        }
    }
}
