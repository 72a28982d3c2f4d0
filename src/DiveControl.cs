/*
 * Starts and cancels dives. A mostly-downward swipe, or Action2 while not diving, calls Dive. An
 * upward swipe, or Action2 while diving, calls Fall.
 */
using UnityEngine;
using CnControls;
using InControl;

public class DiveControl : CAndWControl
{
    protected void Start()
    {
        controls.DirectionStarted += delegate(object sender, int id, Vector2 direction)
            {
                // The Dive branch does not check status. The Fall branch accepts any swipe with
                // positive y, even a mostly horizontal one, as long as the player is diving.
                if (direction.y < 0 && Mathf.Abs(direction.y) > Mathf.Abs(direction.x))
                    controls.Player.Dive();
                else if (direction.y > 0 && controls.Player.Status == PlayerStatus.Diving)
                    controls.Player.Fall();
            };
    }

    protected void Update()
    {
        InputDevice InController = InputManager.ActiveDevice;

        if (InController.Action2.WasPressed)
        {
            if (controls.Player.Status == PlayerStatus.Diving)
                controls.Player.Fall();
            else
                controls.Player.Dive();
        }
    }
}
