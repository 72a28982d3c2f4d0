using UnityEngine;

/// <summary>
/// This enemy is a trap immediately set to shake started when the player comes
/// within a short distance. It will shake continously and can only be killed by an attack. 
/// </summary>
[RequireComponent(typeof(OTAnimatingSprite))]
[RequireComponent(typeof(PlatformSound))]
public class OrthelloThornType : MonoBehaviour, IKillable
{
    /// <summary>
    /// The possible statuses the AI can have.
    /// </summary>
    public enum Status
    {
        Sitting,
        Breaking,
    }

    public bool Vulnerable
    {
        get;
        private set;
    }

    /// <summary>
    /// Default max rotational value in the shake.
    /// </summary>
    public float maxRotation = 3.0f;

    /// <summary>
    /// This is the max speed at which the shake happens.
    /// </summary>
    public float maxShakeSpeed = 25.0f;

    /// <summary>
    /// This will be divide this enemy type's shake speed.
    /// </summary>
    public float shakeSpeedDivider = 1.1f;

    /// <summary>
    /// The maximum number of shakes this enemy will do.
    /// </summary>
    public float maxShakes = 4;

    public float shakeDivider = 1.2f;

    /// <summary>
    /// The current status this enemy type is in.
    /// </summary>
    public Status status;

    /// <summary>
    /// A reference to the player. Set during the Awake method.
    /// </summary>
    private PlatformPlayer _player;

    /// <summary>
    /// A reference this enemy type's animating sprite. Set during the Awake method.
    /// </summary>
    private OTAnimatingSprite _sprite;

    /// <summary>
    /// A reference to PlatformSound script. Needed to play sounds. Set during the Awake method.
    /// </summary>
    private PlatformSound _sound;

    /// <summary>
    /// A reference to the audio source playing during the "Loop" state. Set during the Awake method.
    /// </summary>
    private AudioSource _soundLoop;

    /// <summary>
    /// Indicates whether or not the AI should still shake after the player has ran out of attack. Set in the
    /// OnTriggerExit method.
    /// </summary>
    private bool finishShaking;

    /// <summary>
    /// Used to determine if this object contributes towards the take out trash achievement
    /// </summary>
    public bool takingOutTrashAchievement;

    /// <summary>
    /// The current rotation offset of the shake.
    /// </summary>
    private float rotation;

    /// <summary>
    /// The rotation this thorn should attempt to aim for while shaking. Adds variance to the rocking motion.
    /// </summary>
    private float targetRotation;

    /// <summary>
    /// We save this so the AI looks like they are being shaken and not just flopping around.
    /// </summary>
    private float startRotation;

    /// <summary>
    /// The count of how many shakes this enemy has done.
    /// </summary>
    private int shakeCount;

    /// <summary>
    /// How fast this enemy will shake, changes.
    /// </summary>
    private float shakeSpeed;

    /// <summary>
    /// The volume of the "Loop" audio clip.
    /// </summary>
    public float soundLoopVolume = 0.7f;

    /// <summary>
    /// The spread, as in "spatial blend's spread value on the AudioSource", of the "Loop" sound clip.
    /// </summary>
    public float soundLoopSpread = 180.0f;


    private void Awake()
    {
        _sprite = GetComponent<OTAnimatingSprite>();
        _sprite.onAnimationFinish = OnAnimationFinish;
        _player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
        _sound = GetComponent<PlatformSound>();

        _soundLoop = _sound.SetupAudioSource(_sound["Loop"], false, true, soundLoopVolume, 128, soundLoopSpread, 
                                             5f, 10f);

        // The rest rotation is captured before Reset(true), which writes startRotation back to the
        // sprite.
        startRotation = _sprite.rotation;
        Reset(true);
    }

    /// <summary>
    /// Enables this enemy type. It is better to do it in Start instead of awake to make sure the object is assigned
    /// all needed components from within the Awake method.
    /// </summary>
    private void Start()
    {
        _sprite.PlayOnce("Sitting");
        Vulnerable = true;
        // The sprite stays disabled until the player is near or it breaks, so the sprite never
        // runs while the thorn is idle.
        _sprite.enabled = false;
    }

    private void Update()
    {
        switch (status)
        {
            case Status.Sitting:
                if (finishShaking)
                {
                    // After the player leaves, each swing overshoots the target, reverses, and
                    // loses speed by shakeSpeedDivider.
                    rotation += shakeSpeed * Time.deltaTime;

                    // Do checks to determine if the we have reached the target rotation or
                    // the bottom rotation value.
                    if (shakeSpeed > 0 && rotation > targetRotation ||
                        shakeSpeed < 0 && rotation < -targetRotation)
                    {
                        // With the defaults, 25 becomes -22.7 and then 20.7, so each swing is
                        // slower than the last.
                        shakeSpeed = -(shakeSpeed / shakeSpeedDivider);
                        shakeCount++;

                        // +1, so that we can show the AI get shaken down and not just return to normal.
                        if (shakeCount >= maxShakes + 1)
                        {
                            targetRotation = 0;
                        }
                        else
                        {
                            // With the defaults, the target falls to 3/(2*1.2)=1.25, then
                            // 3/(3*1.2)=0.83 and 3/(4*1.2)=0.625, before it is set to 0.
                            targetRotation = maxRotation / (shakeCount * shakeDivider);
                        }
                    }

                    // Adds in the starting rotation, so we don't default to 0.
                    _sprite.rotation = startRotation + rotation;


                    // Once we are done resume to normal idle state.
                    if (shakeCount >= maxShakes + 1 && Mathf.Abs(_sprite.rotation - startRotation) < 1)
                    {
                        // The swing settles once it is within 1 degree of rest after maxShakes+1
                        // swings; then the pose is snapped back and the flags are cleared.
                        Reset(true);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Deprecated
    /// </summary>
    /// <param name="other"></param>
    private void onTriggerEnter(Collider other)
    {
        // This lowercase method name never matches Unity's OnTriggerEnter message.
        if (other.CompareTag("Player") && status != Status.Breaking)
        {
            _sprite.enabled = true;
        }
        targetRotation = maxRotation;
    }
    #region Cube Collision

    /// <summary>
    /// Logic for playing when the player collides with it.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player") && status != Status.Breaking)
        {
            if (_player.CheckAttacking())
            {

                if (_soundLoop.isPlaying)
                {
                    _soundLoop.Stop();

                }
                _player.State = PlayerState.Normal;

                if (takingOutTrashAchievement)
                {
                    AchievementData.DestroyedTrashCount++;
                }
                // Die checks Status.Breaking, so this point is reached at most once.
                Die();
            }
            else
            {
                if (!_soundLoop.isPlaying)
                {
                    _soundLoop.Play();
                }



                // Have the AI start shaking again.
                if (finishShaking)
                {
                    // Re-entering in the middle of the fade-out brings the speed and target back
                    // to full size but keeps the current angle.
                    Reset(false);
                }

                // Rotates the shaking motion, and changes directions when needed.
                rotation += shakeSpeed * Time.deltaTime;
                if (shakeSpeed > 0 && rotation > targetRotation ||
                    shakeSpeed < 0 && rotation < -targetRotation)
                {
                    // While the player is inside, the speed is only flipped and never damped, so
                    // the thorn rocks without stopping.
                    shakeSpeed = -shakeSpeed;

                    // The ensures the AI starts back in the middle if we cap the rotation when the player re-enters
                    // the vicinity.
                    if (rotation > targetRotation)
                    {
                        // The angle is clamped to the target when it overshoots, which also pulls
                        // in an offset left by a larger earlier target.
                        rotation = targetRotation;
                    }
                    else
                    {
                        rotation = -targetRotation;
                    }
                    targetRotation = maxRotation;
                }

                _sprite.rotation = startRotation + rotation;
                // This is set on every stay step, and OnTriggerExit restores Normal.
                _player.State = PlayerState.Slowed;
            }
        }
    }

    /// <summary>
    /// Logic for playing when the cube collider is no longer colliding with the AI object.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") && status != Status.Breaking)
        {
            _sprite.enabled = false;

            if (_soundLoop.isPlaying)
            {
                _soundLoop.Stop();
            }

            finishShaking = true;
            _player.State = PlayerState.Normal;
        }
    }
    #endregion

    /// <summary>
    /// Tells the AI to die. The player has attacked this enemy type.
    /// </summary>
    public void Die()
    {
        _sprite.enabled = true;
        Vulnerable = false;
        _sound.PlaySoundAtPoint("Break", transform.position);
        status = Status.Breaking;
        _sprite.PlayOnce("Break");
        _player.AttackMadeContact();
    }

    #region Animation Callbacks
    /// <summary>
    /// Detect when the death animation finishes and kills this gameObject.
    /// </summary>
    /// <param name="owner">A reference to the sprite that has triggered this event.</param>
    private void OnAnimationFinish(OTObject owner)
    {
        // The finish callback is checked by status and not by frameset, so only the break
        // animation removes the object.
        switch (status)
        {
            case Status.Breaking:
                Destroy(gameObject);
                break;
        }
    }
    #endregion

    /// <summary>
    /// Resets important values for shaking. 
    /// </summary>
    /// <param name="resetRotation">Indicates whether or not to reset the ai's roation. Needed at the end.</param>
    private void Reset(bool resetRotation)
    {
        finishShaking = false;
        // The count starts at 1, which makes the first damped target maxRotation/(2*shakeDivider)
        // and avoids a division by zero.
        shakeCount = 1;
        shakeSpeed = maxShakeSpeed;
        targetRotation = maxRotation;

        if (resetRotation)
        {
            _sprite.rotation = startRotation;
            rotation = 0;
        }
    }
}
