/*
 * Calls Launch on a mostly-upward swipe or on each Action1 press, with no status checks here.
 */
using UnityEngine;
using CnControls;
using InControl;

public class FlutterFly : CAndWControl
{
    public void Start()
    {
        controls.DirectionStarted += delegate(object sender, int id, Vector2 direction)
        {
            if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x) && direction.y > 0)
                controls.Player.Launch();
        };
    }

    protected void Update()
    {
        InputControl jump = InputManager.ActiveDevice.Action1;
        if (jump.WasPressed)
            controls.Player.Launch();
    }
}
