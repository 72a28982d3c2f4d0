/*
 * Handles jumping and hang jumps from swipes and the Action1 button, with a variable height. The
 * touch id that started a jump is stored in jumpId. While that finger is held and the player
 * rises, an upward force is added each frame. Releasing it sets the status to Falling. The gamepad
 * path follows the same held and released rules using IsPressed and WasReleased.
 */
using UnityEngine;
using CnControls;
using InControl;

public class FlutterJump : CAndWControl
{
    /// <summary>
    /// -1 means no jump touch is tracked; it is reset on release.
    /// </summary>
    private int jumpId = -1;

    protected void Start()
    {
        // Removing HopControl from the same object leaves this component as the one handling
        // upward input.
        Destroy(controls.GetComponent<HopControl>());
        controls.DirectionStarted += delegate(object sender, int id, Vector2 direction)
        {
            if (controls.Player.Status == PlayerStatus.Climb || controls.Player.Status == PlayerStatus.Hanging)
            {
                // From Climb or Hanging, only a horizontal swipe away from Facing jumps off. For
                // example, facing Left with x > 0 gives HangJump(Right); a swipe toward the wall
                // is ignored.
                if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                    switch (controls.Player.Facing)
                    {
                        case PlayerDirection.Left:
                            if (direction.x > 0)
                                controls.Player.HangJump(PlayerDirection.Right);
                            break;
                        case PlayerDirection.Right:
                            if (direction.x < 0)
                                controls.Player.HangJump(PlayerDirection.Left);
                            break;
                    }
            }
            else if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x) && direction.y > 0)
            {
                // The id is stored before Jump so that later Held and Released events can be
                // matched to this finger.
                jumpId = id;
                controls.Player.Jump();
            }
        };
        controls.DirectionHeld += delegate(object sender, int id)
        {
            // The force is applied only for the finger that started the jump, and only while the
            // status is Jumping and vertical velocity is positive.
            if (controls.Player.Status == PlayerStatus.Jumping && controls.Player.velocity.y > 0 && id == jumpId)
            {
                CAndWSettings settings = controls.Player.Settings;
                // This passes g·(1 − minHeight/maxHeight)·dt upward each frame. With g = 20,
                // minHeight = 1 and maxHeight = 4, it is 15 per second, scaled by the frame time.
                controls.Player.ApplyForce(new Vector2(0, settings.gravity.acceleration * (1 - settings.jump.minHeight / settings.jump.maxHeight) * Time.deltaTime));
            }
        };
        controls.DirectionReleased += delegate(object sender, int id)
        {
            if (id == jumpId)
            {
                jumpId = -1;
                // Letting go during a jump switches the status straight to Falling, which stops
                // the force in the Held handler.
                if (controls.Player.Jumping())
                    controls.Player.Status = PlayerStatus.Falling;
            }
        };
    }

    protected void Update()
    {
        InputControl jump = InputManager.ActiveDevice.Action1;
        if (jump.WasPressed)
        {
            if (controls.Player.Status == PlayerStatus.Climb || controls.Player.Status == PlayerStatus.Hanging)
                controls.Player.HangJump();
            else
                controls.Player.Jump();
        }
        else if (jump.IsPressed)
        {
            if (controls.Player.Status == PlayerStatus.Jumping && controls.Player.velocity.y > 0)
            {
                CAndWSettings settings = controls.Player.Settings;
                controls.Player.ApplyForce(new Vector2(0, settings.gravity.acceleration * (1 - settings.jump.minHeight / settings.jump.maxHeight) * Time.deltaTime));
            }
        }
        else if (jump.WasReleased && controls.Player.Jumping())
            controls.Player.Status = PlayerStatus.Falling;
    }
}
