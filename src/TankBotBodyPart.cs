/*
 * Passes contact between a TankBot body-part trigger and the player to the owning TankBot, found
 * two transform levels up. Body and head hurt a vulnerable player. Legs kill the bot when an
 * attacking player touches them while it stands or rises, and otherwise hurt the player as well.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class TankBotBodyPart : MonoBehaviour, IKillable
{
    public enum BodyPart { Body, Legs, Head };
    public BodyPart bodyPart;
    public bool Vulnerable { get; set; }

    private TankBot _parent;
    private PlatformPlayer _player;

    void Awake()
    {
        // The part must sit exactly two levels below the TankBot in the hierarchy, or _parent is
        // null.
        _parent = transform.parent.parent.GetComponent<TankBot>();
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
        Vulnerable = false;
    }

    void OnTriggerStay(Collider other)
    {
        // OnTriggerStay runs on every physics step of contact, so a hit or a kill is tried again
        // for as long as the overlap lasts.
        if(other.CompareTag("Player"))
        {
            PlayerCollision();
        }
    }

    public void Die()
    {
        _parent.Die();
    }

    private void PlayerCollision()
    {
        switch(bodyPart)
        {
            case BodyPart.Body:
            case BodyPart.Head:
                if(_player.Vulnerable)
                {
                    _parent.HurtPlayer();
                }
            break;

            case BodyPart.Legs: 
                if(_player.CheckAttacking()
                    && (_parent.status == TankBot.Status.Standing
                        || _parent.status == TankBot.Status.ShiftingUp))
                {
                    // The counters go up as soon as the hit lands, even during ShiftingUp, when
                    // Die only sets willDie.
                    _parent.Die();
                    _player.AttackMadeContact();
                    // game statistics
                    AchievementData.DestroyedRobotCount++;
                    AchievementData.KilledEnemyCount++;
                }
                else if(_player.Vulnerable)
                {
                    _parent.HurtPlayer();
                }
            break;
        }
    }
}
