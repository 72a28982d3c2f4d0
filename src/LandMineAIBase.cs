using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This enemy type sits idle until the player reaches a certain distance from it, it then shakes
/// until the player is withing range to attack. The attack range has no level contraints so its attack
/// will pass through doors or walls. Upon attacking the AI will have a cooldown before it can start
/// shaking or attacking again.
/// </summary>
[RequireComponent(typeof(PlatformSound))]
public abstract class LandMineAIBase : MonoBehaviour, IKillable
{

    public bool Vulnerable 
    {
        get;
        protected set;
    }
    /// <summary>
    /// The possible statuses the AI can have.
    /// </summary>
    public enum Status
    {
        Sitting,
        SteppedOn,
        Shaking,
        Attacking,
        CoolDown,
        Death,
    }

    /// <summary>
    /// The current status this enemy type is in.
    /// </summary>
    public Status status;

    /// <summary>
    /// The time in seconds this enemy will wait after attacking before it can shake or attack again.
    /// </summary>
    public float coolDownTimer = 4.0f;

    /// <summary>
    /// The amount of time this object must wait on losing contact with the player before it becomes shakeable
    /// again.  If it is not reset the land mine will enter the attacking state immediately after shaking ends.
    /// </summary>
    public float steppedOnWait = 1.0f;

    /// <summary>
    /// Non-attack-initiate sections of the game use this boolean to check if they can trigger the land mine's attack;
    /// indicates whether the land mine is in a state where an attack is allowable.
    /// </summary>
    public bool attackAble = true;

    /// <summary>
    /// A reference to the player. Set during the Awake method.
    /// </summary>
    protected PlatformPlayer _player;

    /// <summary>
    /// A reference this enemy type's animating sprite. Set during the Awake method.
    /// </summary>
    protected OTAnimatingSprite _sprite;

    /// <summary>
    /// A reference to the shake detector gameobject. Set during the Awake method.
    /// </summary>
    protected LandMineShakeDetector shakeDetector;

    /// <summary>
    /// A reference to the attack detector gameobject. Set during the Awake method.
    /// </summary>
    protected LandMineAttackDetector attackDetector;

    /// <summary>
    /// A reference to the sprite child gameobject. Set during the Awake method.
    /// </summary>
    protected LandMineSprite spriteObject;

    /// <summary>
    /// The boolean suspenssion of the AI; indicates whether the AI can shake.
    /// </summary>
    protected bool maintainShake;


    /// <summary>
    /// A reference to PlatformSound script. Needed to play sounds. Set during the Awake method.
    /// </summary>
    protected PlatformSound _sound;

    /// <summary>
    /// Sets the player, sprite and sound properties.
    /// The AI object must have a collider as a trigger.
    /// </summary>
    protected virtual void Awake ()
    {
        _sprite = GetComponentInChildren<OTAnimatingSprite>();
        shakeDetector = GetComponentInChildren<LandMineShakeDetector>();
        attackDetector = GetComponentInChildren<LandMineAttackDetector>();
        spriteObject = GetComponentInChildren<LandMineSprite>();
        _sound = GetComponent<PlatformSound>();
        _player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();

        _sprite.onAnimationFinish = OnAnimationFinish;
        _sprite.onAnimationFrame = OnAnimationFrame;
        
        _sprite.Play("Sitting");

        // The detector colliders start off and are only switched on by the shake detector when the
        // player comes near.
        if (attackDetector != null)
        {
            ToggleColliders(false);
        }

        Vulnerable = false;
    }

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
                status = Status.CoolDown;
                // "Sitting" plays at once so CoolDown starts from the idle pose, and attackAble
                // blocks any outside trigger for the whole wait.
                _sprite.Play("Sitting");
                StartCoroutine(CoolDown());
                attackAble = false;
                break;

            case "Shaking":
                // "Shaking" is played once per cycle and restarted here while the shake is held,
                // so it stops cleanly at the end of a cycle when maintainShake clears.
                if (maintainShake)
                {
                    _sprite.PlayOnce("Shaking");
                }
                else
                {
                    _sprite.Play("Sitting");
                    status = Status.Sitting;
                }
                break;


            case "Death":
                Destroy(gameObject);
                break;
        }
    }

    #endregion

    /// <summary>
    /// Tells the AI to die, eliminating its abilities of attack or shake.
    /// </summary>
    public virtual void Die()
    {
        Vulnerable = false;
        status = Status.Death;
        ToggleColliders(false);
        attackAble = false;
        // The shake detector is also disabled, so the player's exit cannot call ToggleColliders or
        // EnableShake on a dying mine.
        shakeDetector.collider.enabled = false;
        _sprite.PlayOnce("Death");
        _sound.PlayGenericSound("Break");
        // This cancels a pending CoolDown or SteppedOn so neither can reset the status away from
        // Death.
        StopAllCoroutines();
    }

    /// <summary>
    /// Causes this land mine to attack, used for non player contact attack initiation.
    /// </summary>
    public virtual void InitiateAttack()
    {
        // attackAble is the only check here, so outside callers may start an attack from any
        // non-cooldown state.
        if (attackAble)
        {
            status = Status.Attacking;
            _sprite.PlayOnce("Attacking");
            _sound.PlayGenericSound("Attack");
        }
    }

    /// <summary>
    /// Basic on/off method for starting and stopping the shake sequence.  Used for non player based
    /// shake initiation.
    /// </summary>
    public virtual void EnableShake(bool enable)
    {
        // The shake only starts from Sitting, but maintainShake is always updated, so a request
        // that arrives during cooldown is honoured when the cooldown ends.
        if (status == Status.Sitting && enable && attackAble)
        {
            status = Status.Shaking;
            _sprite.PlayOnce("Shaking");
        }
        maintainShake = enable;
    }

    /// <summary>
    /// Toggles all collidebale areas of the land mine.
    /// </summary>
    public virtual void ToggleColliders(bool enable)
    {
        _sprite.collider.enabled = enable;
        if (attackDetector != null)
        {
            attackDetector.collider.enabled = enable;
        }
    }

    #region Coroutines

    /// <summary>
    /// Blocks the land mine from interaction until a delay is completed.  Additionally, it also resets the
    /// state of the mine to a point where it can resume its shaking or attacking behavior.
    /// </summary>
    protected virtual IEnumerator CoolDown()
    {
        yield return new WaitForSeconds(coolDownTimer);
        // If the player is still standing on the mine, it waits in SteppedOn and the SteppedOn
        // coroutine starts on exit.
        if (spriteObject.PlayerContact)
        {
            _sprite.Play("Sitting");
            attackAble = false;
            status = Status.SteppedOn;
        }
        else
        {
            attackAble = true;
            if (maintainShake)
            {
                status = Status.Sitting;
                attackAble = true;
                EnableShake(true);
            }
            else
            {
                status = Status.Sitting;
                EnableShake(false);
            }
        }
    }

    /// <summary>
    /// Checks to see if the player is in constact with the AI mine for a specified period before enabling
    /// shake behavior.
    /// </summary>
    protected virtual IEnumerator SteppedOn()
    {
        // The mine becomes attackable again steppedOnWait seconds after the player leaves, for
        // example 1 s with the default.
        yield return new WaitForSeconds(steppedOnWait);
        attackAble = true;
        status = Status.Sitting;
        if (maintainShake)
        {
            EnableShake(true);
        }
        else
        {
            _sprite.Play("Sitting");
            EnableShake(false);
        }
    }

    #endregion
}
