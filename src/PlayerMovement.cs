/*
 * Moves the player each frame according to its status. CalculatePlayerVelocityFromStatus sets a
 * base velocity for each status from the player's Settings, mirrors it when facing left, and adds
 * capped gravity in most states. Update stores that unscaled velocity on the player, scales it for
 * quicksand or slowed states, and adds quicksand sinking. It passes the per-frame step to Move,
 * which hands it to the CollisionHandler and then refreshes status and bounding box. The stored
 * velocity is read again next frame, so vertical speed builds up under gravity. Push knocks the
 * player away from another object.
 */
using UnityEngine;

[RequireComponent(typeof(PlatformPlayer))]
public class PlayerMovement : MonoBehaviour
{

    private PlatformPlayer _player;
    /// <summary>
    /// Multiplier picked from the state each frame; 1 unless in quicksand or slowed.
    /// </summary>
    private float speed;

    public float slowedFactor = 0.4f;
    public float quicksandSlowFactor = 0.5f;
    public float quicksandGravity = 20f;

    public void Start()
    {
        // Cached in Start, so calling Push or Move before Start has run finds no player.
        _player = GetComponent<PlatformPlayer>();
    }

    public void Update()
    {
        Vector2 movement = CalculatePlayerVelocityFromStatus();

        switch (_player.State)
        {
            case PlayerState.Quicksand:
                speed = quicksandSlowFactor;
                break;
            case PlayerState.Slowed:
                speed = slowedFactor;
                break;
            default:
                speed = 1f;
                break;
        }
        // for animations
        _player.velocity = movement;

        // The velocity is stored before scaling, so slow factors never compound across frames.
        // Running in quicksand moves at half speed while the stored velocity stays full.
        movement *= speed;
        if (_player.State == PlayerState.Quicksand && _player.Status != PlayerStatus.Flying)
        {
            // Not applied while flying. This term is multiplied by Time.deltaTime again below, so
            // at 60 fps it sinks the player about 20/3600 ≈ 0.0056 units a frame.
            movement += new Vector2(0, -quicksandGravity * Time.deltaTime);
        }

        Vector2 adjustment = movement * Time.deltaTime;

        Move(adjustment);

        // && binds tighter than ||. Landed is set when not yet landed, not jumping and on the
        // ground, or whenever sliding, climbing or hanging.
        if (!(_player.Landed) &&
            (!_player.Jumping() && _player.OnGround()) ||
                _player.Status == PlayerStatus.Sliding ||
                    _player.Status == PlayerStatus.Climb ||
                        _player.Status == PlayerStatus.Hanging
        )
        {
            _player.Landed = true;
        }
    }

    public void Push(GameObject go)
    {
        if (_player.Status == PlayerStatus.Sliding)
            _player.Status = PlayerStatus.Falling;
        // One immediate step of length injuryBounceBack pointing from the other object to the
        // player, not scaled by time. Identical positions give a zero vector, and then only the
        // status refresh runs.
        Move((_player.Position - (Vector2)go.transform.position).normalized * _player.injuryBounceBack);
    }

    public void Move(Vector2 adjustment)
    {
        // Check for collision
        CollisionHandler handler = _player.Handler;
        // A zero step skips the collision handler, but status and bounding box are refreshed on
        // every call.
        if (adjustment != Vector2.zero)
        {
            handler.ApplyMovement(adjustment);
        }

        // Method automatically moves character based on system state. Update those. 
        _player.UpdateStatus();
        _player.UpdateBoundingBox();
    }

    /// <summary>
    /// Applies the appropriate falling speed and falling acceleration to the vector
    /// provided and returns the result.
    /// </summary>
    /// <param name="v">The vector to apply falling gravity to.</param>
    /// <returns>The resulting vector after gravity has been applied.</returns>
    private Vector2 ApplyFallingGravity(Vector2 v)
    {
        // Example: v.y = −9, acceleration 30, deltaTime 0.02 gives −9.6, then it is capped at
        // −maxFallingSpeed.
        return 
            new Vector2(
                v.x, 
                Mathf.Max(
                    -_player.Settings.gravity.maxFallingSpeed, 
                    v.y - _player.Settings.gravity.acceleration * Time.deltaTime
                )
            );
    }

    public Vector2 CalculatePlayerVelocityFromStatus()
    {
        // Starts from last frame's velocity, so airborne statuses keep their y and gravity
        // accumulates; grounded statuses overwrite both parts.
        Vector2 pVelocity = _player.velocity;

        switch (_player.Status)
        {
            case PlayerStatus.Idle:
            case PlayerStatus.Hanging:
            case PlayerStatus.StormIdling:
                pVelocity.x = 0f;
                pVelocity.y = 0f;
                break;
            case PlayerStatus.Walking:
            case PlayerStatus.StormWalking:
                pVelocity.x = _player.Settings.movement.walkingSpeed;
                pVelocity.y = 0f;
                break;
            case PlayerStatus.Running:
            case PlayerStatus.CeilingClimbing:
            case PlayerStatus.QuicksandWalking:
                pVelocity.x = _player.Settings.movement.runningSpeed;
                pVelocity.y = 0f;
                break;
            case PlayerStatus.Attacking:
            case PlayerStatus.HorizontalClimbAttacking:
                pVelocity.x = _player.Settings.attack.speed;
                pVelocity.y = 0f;
                break;
            case PlayerStatus.VerticalClimbAttacking:
                pVelocity.x = 0f;
                pVelocity.y = _player.Settings.attack.speed;
                break;
            case PlayerStatus.Sliding:
                pVelocity.x = _player.Settings.movement.slidingSpeed;
                pVelocity.y = -_player.Settings.movement.slidingSpeed;
                break;
            case PlayerStatus.Ducking:
                pVelocity.x = _player.Settings.duck.speed;
                pVelocity.y = 0f;
                break;
            case PlayerStatus.Climb:
                pVelocity.x = 0f;
                pVelocity.y = _player.Settings.movement.climbingSpeed;
                break;
            case PlayerStatus.Jumping:
            case PlayerStatus.Flying:
            case PlayerStatus.Falling:
            case PlayerStatus.Rolling:
            case PlayerStatus.Hopping:
                pVelocity.x = _player.Settings.movement.runningSpeed;
                break;
            case PlayerStatus.Glide:
                // Glide keeps the carried-over signed x and only clamps it, so it is not mirrored
                // below.
                pVelocity.x = Mathf.Clamp(pVelocity.x, -_player.Settings.glide.maxHorizontalSpeed, _player.Settings.glide.maxHorizontalSpeed);
                pVelocity.y = Mathf.Max(pVelocity.y, -_player.Settings.glide.maxFallingSpeed);
                break;
            case PlayerStatus.FastFalling:
                pVelocity.x = _player.Settings.movement.runningSpeed;
                // FastFalling and Diving fall at a fixed speed and are excluded from gravity
                // below.
                pVelocity.y = -_player.Settings.gravity.maxFallingSpeed;
                break;
            case PlayerStatus.Diving:
                pVelocity.x = 0f;
                pVelocity.y = -_player.Settings.dive.speed;
                break;
            default:
                break;
        }

        if (_player.Status != PlayerStatus.Glide && _player.Facing == PlayerDirection.Left)
        {
            pVelocity.x *= -1;
        }

        // If we're not climbing, attack or hanging, apply falling gravity!
        if (!_player.CheckAttacking() && !_player.CheckClimbing() && 
            _player.Status != PlayerStatus.Hanging && _player.Status != PlayerStatus.Sliding &&
            _player.Status != PlayerStatus.FastFalling && _player.Status != PlayerStatus.Diving)
        {
            pVelocity = ApplyFallingGravity(pVelocity);
        }

        return pVelocity;
    }
}
