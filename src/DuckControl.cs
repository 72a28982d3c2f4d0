/*
 * Ducks while a downward swipe is held or Action2 is held. The touch id that started the duck is
 * remembered, so only lifting that same finger stops it.
 */
using UnityEngine;
using InControl;

public class DuckControl : CAndWControl
{
    private const float TRIGGER = -0.5f;

    private int duckFinger;

    protected void Start()
    {
        controls.DirectionStarted += delegate(object sender, int id, Vector2 direction)
        {
            // The swipe must be on the ground, mostly vertical and downward.
            if (controls.Player.OnGround() && Mathf.Abs(direction.y) > Mathf.Abs(direction.x)
                && direction.y < 0)
            {
                controls.Player.BeginDuck();
                duckFinger = id;
            }
        };
        controls.DirectionReleased += delegate(object sender, int id)
        {
            // Releases from other fingers are ignored, so a second touch does not end the duck.
            if (id == duckFinger)
                controls.Player.StopDuck();
        };
    }

    protected void Update()
    {
        InputControl duck = InputManager.ActiveDevice.Action2;
        if (duck.WasPressed)
            controls.Player.BeginDuck();
        else if (duck.WasReleased)
            controls.Player.StopDuck();
    }
}
