/*
 * Shows an on-screen guide that asks the player to turn the device until gravity points the way
 * the desired orientation expects. A caller sets toolkit and DesiredOrientation, then calls
 * BuildAttitudeControl, which creates the sprites and enables the component. Update then reads the
 * accelerometer each frame, tilting the horizon and the view and pulsing hint sprites while
 * misaligned. Once gravity stays within closeAngle of the target for longer than closeTime, it
 * hides the guide, plays a sound, raises AttitudeLeveled and destroys itself.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(GenericSoundScript))]
public class AttitudeController : MonoBehaviour
{
    /// <summary>
    /// Raised once, right before the component destroys itself after the device has stayed level
    /// long enough.
    /// </summary>
    public event Action AttitudeLeveled;

    public UIToolkit toolkit;

    /// <summary>
    /// Angle in degrees between target and measured gravity that counts as aligned.
    /// </summary>
    private const float closeAngle = 20.0f;
    private const float blinkDuration = 0.3f;
    /// <summary>
    /// Seconds the alignment must hold, measured in real or scaled time depending on realTime.
    /// </summary>
    private const float closeTime = 1.0f;

    private static readonly Vector2 down = -Vector2.up;
    /// <summary>
    /// Peak tilt of the device sprite: RotateDevice swings it between -30 and +30 degrees about z.
    /// </summary>
    private static readonly Vector3 deviceRotation = new Vector3(0.0f, 0.0f, 30.0f);

    /// <summary>
    /// When true, timing uses Time.realtimeSinceStartup, so the hold timer still advances while
    /// Time.timeScale is zero.
    /// </summary>
    public bool realTime = false;

    private UISprite horizon;
    private UISprite stationary;
    private UISprite arrow;
    private UISprite rotateArrow;
    private UISpriteAnimation rotateArrowAnimation;
    private UISprite rotate;
    private UIAnimation arrowBlink;
    private UIAnimation rotateBlink;
    private UISprite device;
    private UIAnimation deviceRotate;

    public ScreenOrientation DesiredOrientation { get; set; }

    /// <summary>
    /// Cleared while the application is paused, so Update skips all work.
    /// </summary>
    private bool foreground;
    /// <summary>
    /// True while aligned, with the hold timer counting from closeStarted.
    /// </summary>
    private bool close;
    private float closeStarted;
    /// <summary>
    /// These flags keep at most one blink or swing coroutine per sprite at a time, and each
    /// animation's onComplete clears its flag.
    /// </summary>
    private bool blinkingArrow;
    private bool blinkingRotate;
    private bool rotatingDevice;

    /// <summary>
    /// Arrow orientations for the two turning directions, filled at the end of
    /// BuildAttitudeControl.
    /// </summary>
    private Vector3 notFlipped;
    private Vector3 flipped;

    /// <summary>
    /// Rotation from the current to the desired orientation. desiredGravityVector is down rotated
    /// by it and flattened to 2D.
    /// </summary>
    private Quaternion rotateAction;
    private Vector2 desiredGravityVector;

    protected void Awake()
    {
        close = false;
        // Stays disabled until BuildAttitudeControl has created the sprites, because Update
        // dereferences all of them.
        enabled = false;
        foreground = true;
        blinkingArrow = false;
        blinkingRotate = false;
    }

    protected void Update()
    {

        if (foreground)
        {

            // Only x and y of the accelerometer are kept and then normalized, giving the gravity
            // direction in the screen plane.
            Vector2 attitude = Input.acceleration.normalized;

            Vector3 newEulers = Quaternion.FromToRotation(down, attitude).eulerAngles;
            horizon.eulerAngles = newEulers;
            // The view counter-rotates by the same z angle, so the scene tilts with the horizon
            // sprite.
            OT.view.rotation = -newEulers.z;

            float angle = Vector2.Angle(desiredGravityVector, attitude);

            // The z angle of the turn from target to measured gravity picks the arrow image: below
            // 180 degrees uses flipped, otherwise notFlipped, so the arrow mirrors when the needed
            // turn changes side.
            rotateArrow.eulerAngles = Quaternion.FromToRotation(desiredGravityVector, attitude).eulerAngles.z < 180.0f ? flipped : notFlipped;

            float time = realTime ? Time.realtimeSinceStartup : Time.time;

            // Example: with target gravity (1,0) and measured (0.98,-0.17), the angle is about 10
            // degrees, under closeAngle, so the hold timer starts or continues.
            if (angle < closeAngle)
            {
                if (close)
                {
                    // Strictly more than closeTime must pass, and any frame outside closeAngle
                    // resets close and restarts the count.
                    if (time - closeStarted > closeTime)
                    {
                        // Close time has elapsed
                        enabled = false;
                        stationary.hidden = true;
                        horizon.hidden = true;
                        // Leaves the view at the target orientation's angle rather than at the
                        // last measured one.
                        OT.view.rotation = -rotateAction.eulerAngles.z;
                        GetComponent<GenericSoundScript>().PlayGenericSound("Attitude Leveled");
                        if (AttitudeLeveled != null) AttitudeLeveled();
                        // Only this component is destroyed; the sprites made in
                        // BuildAttitudeControl are left hidden.
                        Destroy(this);
                    }
                }
                else
                {
                    // Just close now
                    close = true;
                    closeStarted = time;
                    // Entering the zone hides the hints and stops the arrow animation, leaving
                    // horizon and stationary visible during the hold.
                    arrow.hidden = true;
                    rotateArrow.hidden = true;
                    rotateArrowAnimation.stop();
                    rotate.hidden = true;
                    device.hidden = true;
                }
            }
            else
            {
                close = false;
                arrow.hidden = false;
                rotateArrow.hidden = false;
                rotate.hidden = false;
                device.hidden = false;
                // Restarts the arrow animation only when it was stopped on entering the zone, so
                // it is not restarted every frame.
                if (!rotateArrowAnimation.isPlaying)
                    rotateArrow.playSpriteAnimation(rotateArrowAnimation, -1, false);
                // Each call starts a new cycle only after the previous one has completed.
                BlinkArrow();
                BlinkRotate();
                RotateDevice();
           }
        }
    }

    protected void OnApplicationPause(bool pause)
    {
        // Resetting close makes the hold start over after resuming, so time spent paused never
        // counts toward closeTime.
        foreground = !pause;
        close = false;
    }

    public void BuildAttitudeControl()
    {
        // Must run after DesiredOrientation is set, because the target gravity follows from it.
        // Example: if rotateAction is +90 degrees about z, down (0,-1) becomes (1,0).
        rotateAction = Utility.RotationForOrientationChange(Screen.orientation, DesiredOrientation);
        desiredGravityVector = (Vector2)(rotateAction * down);

        // Every sprite is rescaled by PauseMenu.ScaleFactor right after creation.
        horizon = toolkit.addSprite("attitude_horizon.png",0,0,2,true);
        horizon.setSize(horizon.width * PauseMenu.ScaleFactor, horizon.height * PauseMenu.ScaleFactor);

        stationary = toolkit.addSprite("attitude_stationary.png",0,0,2,true);
        stationary.setSize(stationary.width * PauseMenu.ScaleFactor, stationary.height * PauseMenu.ScaleFactor);

        rotateArrow = toolkit.addSprite("rotate_arrow1.png",0,0,1, true);
        rotateArrow.setSize(rotateArrow.width * PauseMenu.ScaleFactor, rotateArrow.height * PauseMenu.ScaleFactor);
        rotateArrow.parentUIObject = stationary;
        rotateArrow.hidden = true;

        rotateArrowAnimation = rotateArrow.addSpriteAnimation("rotate", 0.1f, new string[]{"rotate_arrow1.png","rotate_arrow2.png","rotate_arrow3.png","rotate_arrow4.png","rotate_arrow5.png"});

        arrow = toolkit.addSprite("launch_arrow.png",0,0,-2);
        arrow.setSize(arrow.width * PauseMenu.ScaleFactor, arrow.height * PauseMenu.ScaleFactor);
        arrow.parentUIObject = stationary;

        arrow.pixelsFromCenter(Mathf.RoundToInt(-186 * PauseMenu.ScaleFactor), 0);
        arrow.hidden = true;

        device = toolkit.addSprite("device.png",0,0,0,true);
        device.setSize(device.width * PauseMenu.ScaleFactor, device.height * PauseMenu.ScaleFactor);

        rotate = toolkit.addSprite("rotate.png",0,0,-1, true);
        rotate.setSize(rotate.width * PauseMenu.ScaleFactor, rotate.height * PauseMenu.ScaleFactor);
        rotate.hidden = true;

        // Positions are set only for a Portrait target from LandscapeLeft, LandscapeRight or
        // Portrait; other pairs keep the creation position. Example: on a 1920x1080 LandscapeLeft
        // screen, stationary goes to (540,-540), turned 90 degrees, while rotate and device go to
        // (1380,-540).
        switch(Screen.orientation)
        {
            case ScreenOrientation.LandscapeLeft:
                switch(DesiredOrientation) 
                {
                    case ScreenOrientation.Portrait:
                        stationary.position = new Vector3(Screen.height/2, -Screen.height/2, stationary.position.z);
                        stationary.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);

                        rotate.position = new Vector3(Screen.width - Screen.height/2, Screen.height/-2, rotate.position.z);
                        device.position = new Vector3(Screen.width - Screen.height/2, Screen.height/-2, device.position.z);
                        break;
                }
                break;
            case ScreenOrientation.LandscapeRight:
                switch(DesiredOrientation)
                {
                    case ScreenOrientation.Portrait:
                        stationary.position = new Vector3(Screen.width-Screen.height/2, Screen.height/-2, stationary.position.z);
                        stationary.eulerAngles = new Vector3(0.0f, 0.0f, -90.0f);

                        rotate.position = new Vector3(Screen.height/2, -Screen.height/2, rotate.position.z);
                        device.position = new Vector3(Screen.height/2, -Screen.height/2, device.position.z);
                        break;
                }
                break;
            case ScreenOrientation.Portrait:
                switch(DesiredOrientation)
                {
                    case ScreenOrientation.Portrait:
                        stationary.position = new Vector3(Screen.width/2, Screen.width/-2, stationary.position.z);
                        rotate.position = new Vector3(Screen.width/2, Screen.height/-2 - Screen.width/2, rotate.position.z);
                        device.position = new Vector3(Screen.width/2, Screen.height/-2 - Screen.width/2, device.position.z);
                        break;
                }
                break;
        }
        // rotate, horizon and rotateArrow copy stationary's placement, so the switch above
        // positions the whole guide.
        rotate.eulerAngles = stationary.eulerAngles;
        horizon.position = stationary.position;
        rotateArrow.position = stationary.position;

        // Enabling here starts Update, which needs every sprite created above.
        enabled = true;

        notFlipped = stationary.eulerAngles;
        // Composing a 180-degree turn about y mirrors the sprite, giving the arrow for the
        // opposite turning direction.
        flipped = (Quaternion.Euler(notFlipped) * Quaternion.Euler(new Vector3(0.0f,180.0f,0.0f))).eulerAngles;
    }

    private void BlinkArrow()
    {
        if(!blinkingArrow)
        {
            blinkingArrow = true;

            // Alpha animates from 0 to 1 over blinkDuration with autoreverse. On completion the
            // flag clears, and the next misaligned Update starts another blink.
            arrowBlink = new UIAnimation(arrow, blinkDuration, UIAnimationProperty.Alpha, 0.0f, 1.0f, Easing.Sinusoidal.easeInOut);
            arrowBlink.autoreverse = true;
            arrowBlink.onComplete = () => blinkingArrow = false;

            StartCoroutine(arrowBlink.animate());
        }
    }

    private void BlinkRotate()
    {
        if(!blinkingRotate)
        {
            blinkingRotate = true;

            rotateBlink = new UIAnimation(rotate, blinkDuration, UIAnimationProperty.Alpha, 0.0f, 1.0f, Easing.Sinusoidal.easeInOut);
            rotateBlink.autoreverse = true;
            rotateBlink.onComplete = () => blinkingRotate = false;

            StartCoroutine(rotateBlink.animate());
        }
    }

    private void RotateDevice()
    {
        if(!rotatingDevice)
        {
            rotatingDevice = true;

            // Swings the device sprite between -deviceRotation and deviceRotation, restarted the
            // same way as the blinks.
            deviceRotate = new UIAnimation(device, blinkDuration, UIAnimationProperty.Rotation, -deviceRotation, deviceRotation, Easing.Sinusoidal.easeInOut);
            deviceRotate.autoreverse = true;
            deviceRotate.onComplete = () => rotatingDevice = false;

            StartCoroutine(deviceRotate.animate());
        }
    }
}
