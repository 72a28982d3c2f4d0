using UnityEngine;
using System.Collections;

/// <summary>
/// This enemy type sits idle until the player reaches a certain distance from it, it then shakes
/// for a certain amount of time before attacking.
/// </summary>
[RequireComponent(typeof(PlatformSound))]
public class GooTypeAIBase : MonoBehaviour 
{
    /// <summary>
    /// The possible statuses the AI can have.
    /// </summary>
    public enum Status
    {
        Sitting,
        Shaking,
        Attacking,
        Cooldown,
        Death,
    }

    /// <summary>
    /// The time in seconds this enemy waits before attacking.
    /// </summary>
    public float timeTilAttack = 1.0f;

    /// <summary>
    /// The time in seconds this enemy waits before returning to the sitting idle state.
    /// </summary>
    public float cooldownTime = 1.0f;

    /// <summary>
    /// A reference to the player. Set during the Awake method.
    /// </summary>
    protected PlatformPlayer _player;

    /// <summary>
    /// A reference this enemy type's animating sprite. Set during the Awake method.
    /// </summary>
    protected OTAnimatingSprite _sprite;

    /// <summary>
    /// A reference to PlatformSound script. Needed to play sounds. Set during the Awake method.
    /// </summary>
    protected PlatformSound _sound;

    /// <summary>
    /// A reference to the audio source playing during the "Shaking" state. Set during the Awake method.
    /// </summary>
    protected AudioSource _shakingLoop;

    /// <summary>
    /// The current status this enemy type is in.
    /// </summary>
    public Status status;

    /// <summary>
    /// A boolean indicating whether or not this status should remain in the "Shaking" status 
    /// after a attack cycle is finished (if it is being shaken).
    /// </summary>
    public bool maintainShake;

    /// <summary>
    /// Sets the player, sprite and sound properties.
    /// The AI object must have a collider as a trigger.
    /// </summary>
    protected void Awake ()
    {
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
        _sprite = GetComponentInChildren<OTAnimatingSprite>();
        _sound = GetComponent<PlatformSound>();

        // The loop source takes its volume and 3D distance range from this object's own
        // AudioSource, so this object needs one besides PlatformSound.
        _shakingLoop = _sound.SetupAudioSource(_sound["Shaking"], false, true, audio.volume, 128, 0f,
                                               audio.minDistance, audio.maxDistance);

        // Both callbacks are hooked up here, so the sprite must be a child of this object before
        // Awake runs.
        _sprite.onAnimationFinish = OnAnimationFinish;
        _sprite.onAnimationFrame = OnAnimationFrame;

        _sprite.Play("Sitting");
    }
    #region Cube Collision

    /// <summary>
    /// Logic for playing when the player collides with it.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && status != Status.Death)
        {
            // Checked before any shake logic, so an attacking player kills the enemy on contact
            // even while it is attacking.
            if (_player.CheckAttacking())
            {
                _player.State = PlayerState.Normal;
                KillAI();
            }
            else
            {
                // Re-entering during an attack never restarts the shake, and a shake that is
                // already held is not started twice, which would queue a second AttackTimer.
                if (status != Status.Attacking && (!maintainShake || status != Status.Shaking))
                {
                    StartShake();
                }
                // The player stays slowed until OnTriggerExit restores Normal.
                _player.State = PlayerState.Slowed;
            }
        }
    }

    /// <summary>
    /// Logic for playing when the cube collider is no longer colliding with the AI object.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other)
    {
        // Leaving in any living status ends the shake; an attack under way still plays out and then
        // cools down to Sitting.
        if (other.CompareTag("Player") && status != Status.Death)
        {
            _player.State = PlayerState.Normal;
            EndShake();
        }
    }
    #endregion

    #region Animation Callbacks

    /// <summary>
    /// Callback needed by the sprite engine in order to set the animation frame callback.
    /// </summary>
    public virtual void OnAnimationFrame(OTObject owner)
    {
    }

    /// <summary>
    /// Detect when the death animation finishes and kills this gameObject.
    /// </summary>
    /// <param name="owner">A reference to the sprite that has triggered this event.</param>
    public virtual void OnAnimationFinish(OTObject owner)
    {
        switch (_sprite.animationFrameset)
        {
            case "Attacking":
                // Status is set before Cooldown starts, so StartShake during the wait takes its
                // Cooldown branch and only marks maintainShake.
                status = Status.Cooldown;
                StartCoroutine(Cooldown());

                if (maintainShake)
                {
                    _sprite.PlayLoop("Shaking");
                    _shakingLoop.Play();
                }
                else
                {
                    _sprite.PlayOnce("Sitting");
                    _shakingLoop.Stop();
                }
                break;

            case "Death":
                Destroy(gameObject);
                break;
        }
    }

    #endregion
    /// <summary>
    /// Plays the animation for when the enemy has already attacked and is now waiting to become idle.
    /// After this wait, it will reset status back to "Shaking". In this way the Cooldown will only last
    /// for as long as the first wait time that the enemy starts off with the very first time that it
    /// is shaken.
    /// </summary>
    public virtual void StartShake()
    {
        // During Cooldown no new AttackTimer is started; the Cooldown coroutine restarts the shake
        // itself when its wait ends.
        if (status == Status.Cooldown)
        {
            maintainShake = true;
            _sprite.PlayLoop("Shaking");
        }
        else
        {
            // Don't try to use a sound that hasn't been set yet. 
            if (_shakingLoop.clip != null)
            {
                _shakingLoop.Play();
            }

            maintainShake = true;
            status = Status.Shaking;
            _sprite.PlayLoop("Shaking");
            StartCoroutine(AttackTimer());
        }
    }

    /// <summary>
    /// Stops the AI motion of shaking, returns back to a sitting state.
    /// </summary>
    public virtual void EndShake()
    {
        
        // Don't try to use a sound that hasn't been set yet. 
        if (_shakingLoop.clip != null)
        {
            _shakingLoop.Stop();
        }

        maintainShake = false;
        if (status == Status.Shaking || status == Status.Cooldown)
        {
            status = Status.Sitting;
            _sprite.PlayOnce("Sitting");
        }

        // This stops every coroutine on the object, including a pending AttackTimer or Cooldown,
        // so an ended shake cannot attack later.
        StopAllCoroutines();
    }

    /// <summary>
    /// Plays the attack animation and stops the shaking animation.
    /// </summary>
    protected virtual void InitiateAttack()
    {
        _shakingLoop.Stop();
        _sound.PlayGenericSound("Attack");
        status = Status.Attacking;
        _sprite.PlayOnce("Attacking");
    }

    /// <summary>
    /// Tells the AI to die. The player has jumped on this enemy type.
    /// </summary>
    public virtual void KillAI()
    {
        _sound.PlayGenericSound("Death");
        status = Status.Death;
        _sprite.PlayOnce("Death");
    }

    /// <summary>
    /// Waits for a the given time in seconds before telling this enemy type to attack. 
    /// </summary>
    protected virtual IEnumerator AttackTimer()
    {
        yield return new WaitForSeconds(timeTilAttack);
        // The shake may have ended or the enemy may have died during the wait, so the attack only
        // fires while the status is still Shaking.
        if (status == Status.Shaking)
        {
            InitiateAttack();
        }
    }

    /// <summary>
    /// Waits for a the given time in seconds before returning this enemy type to idle. 
    /// </summary>
    protected virtual IEnumerator Cooldown()
    {
        yield return new WaitForSeconds(cooldownTime);
        if (maintainShake)
        {
            // The status is set to Shaking before StartShake so that call takes its non-Cooldown
            // branch and starts a fresh AttackTimer.
            status = Status.Shaking;
            StartShake();
        }
        else
        {
            status = Status.Sitting;
            _sprite.PlayOnce("Sitting");
        }
    }

    /// <summary>
    /// Tells the AI its purpose is complete. Called when this AI kills the player. 
    /// </summary>
    public void KilledPlayer()
    {
        // Both triggers are turned off so no further enter, exit or stay events reach this enemy
        // after it has killed the player.
        collider.enabled = false;
        _sprite.collider.enabled = false;
        EndShake();
        // This is set after EndShake, so the status ends as Sitting even when EndShake found a
        // status other than Shaking.
        status = Status.Sitting;
    }

    
}
