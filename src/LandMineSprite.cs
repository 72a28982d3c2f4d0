using UnityEngine;

/// <summary>
/// This enemy type sits idle until the player reaches a certain distance from it, it then shakes
/// until the player is withing range to attack. The attack range has no level contraints so its attack
/// will pass through doors or walls. Upon attacking the AI will have a cooldown before it can start
/// shaking or attacking again.
/// </summary>
[RequireComponent(typeof(OTAnimatingSprite))]
public class LandMineSprite : MonoBehaviour, IKillable
{
    /// <summary>
    /// A reference to the parent object storing values relevant to the Land Mine AI.
    /// </summary>
    protected LandMineAIBase _parent;

    /// <summary>
    /// A reference this enemy type's animating sprite. Set during the Awake method.
    /// </summary>
    protected OTAnimatingSprite _sprite;

    /// <summary>
    /// A reference to the player. Set during the Awake method.
    /// </summary>
    protected PlatformPlayer _player;

    /// <summary>
    /// The sound script of the parent Land Mine. Used to exploit the sounds of its parent and save
    /// as clutter.
    /// </summary>
    protected GenericSoundScript _sound;


    /// <summary>
    /// Indicates whether the player is currently in contact with this sprite.
    /// </summary>
    public bool PlayerContact
    {
        get;
        protected set;
    }

    public bool Vulnerable
    {
        get;
        set;
    }

    /// <summary>
    /// Sets the player, sprite and sound properties.
    /// The AI object must have a collider as a trigger.
    /// </summary>
    protected virtual void Awake()
    {
        _parent = transform.parent.GetComponent<LandMineAIBase>();
        _sound = transform.parent.GetComponent<GenericSoundScript>();
        _sprite = GetComponent<OTAnimatingSprite>();
        _player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
        PlayerContact = false;
        Vulnerable = false;
    }

    /// <summary>
    /// Records that the player is in contact with this sprite.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerContact = true;
        }
    }
    #region Cube Collision

    /// <summary>
    /// Logic for playing when the player collides with it.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            switch (_parent.status)
            {
                case LandMineAIBase.Status.Attacking:
                    if (_player.CheckAttacking())
                    {
                        _player.AttackMadeContact();
                        _parent.Die();
                        // Die disables the sprite collider, so this count is not repeated on later
                        // stay events.
                        AchievementData.KilledEnemyCount++;
                    }
                    else
                    {
                        _player.Injure(DamageElement.Normal);
                    }
                    break;

                case LandMineAIBase.Status.Shaking:
                    if (_player.CheckAttacking())
                    {
                        _sprite.Play("Sitting");
                        // A stomp during the shake stops the mine from attacking, and it stays in
                        // SteppedOn until the player leaves.
                        _parent.status = LandMineAIBase.Status.SteppedOn;
                        _parent.attackAble = false;
                    }
                    break;

                case LandMineAIBase.Status.SteppedOn:
                    // Contact again during the stepped-on wait cancels the pending reset, so the
                    // wait starts over on the next exit.
                    _parent.StopCoroutine("SteppedOn");
                    break;
            }
        }
    }

    /// <summary>
    /// Logic for playing when the cube collider is no longer colliding with the AI object.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerContact = false;
            if (_parent.status == LandMineAIBase.Status.SteppedOn)
            {
                // The coroutine is started by its string name so that StopCoroutine("SteppedOn")
                // above can cancel it.
                _parent.StartCoroutine("SteppedOn");

            }
        }
    }


    #endregion

    /// <summary>
    /// Triggers the death sequence of the landmine. No player interaction required.
    /// </summary>
    public virtual void Die()
    {
        Vulnerable = false;
        _parent.Die();
    }

    public virtual void HitBoxCollide()
    {
        switch (_parent.status)
        {
            case LandMineAIBase.Status.Attacking:
                if (_player.CheckAttacking())
                {
                    _player.AttackMadeContact();
                    _parent.Die();
                    ToggleHitboxes(false);
                    AchievementData.KilledEnemyCount++;
                }
                else
                {
                    _player.Injure(DamageElement.Normal);
                }
                break;
        } 
    }

    /// <summary>
    /// Disable or enable both hitboxes simultaneously.
    /// </summary>
    protected virtual void ToggleHitboxes(bool enabled)
    {
        
    }
}
