/*
 * Calls Fall on a mostly-downward swipe or on an Action2 press. The handler is a named method
 * rather than an anonymous delegate so that OnDestroy can unsubscribe it.
 */
using UnityEngine;
using CnControls;
using InControl;

public class FallFasterControl : CAndWControl
{
    protected void Start()
	{
        controls.DirectionStarted += Fall;
	}

    protected void Update()
    {
        InputDevice InController = InputManager.ActiveDevice;

        InputControl fall = InController.Action2;
        if (fall.WasPressed)
            controls.Player.Fall();
    }

    protected void OnDestroy()
    {
        // This guards the case where controls was never assigned.
        if(controls != null)
            controls.DirectionStarted -= Fall;
    }

    private void Fall(object sender, int id, Vector2 direction)
    {
        if (direction.y < 0 && Mathf.Abs(direction.y) > Mathf.Abs(direction.x))
            controls.Player.Fall();
    }
}
