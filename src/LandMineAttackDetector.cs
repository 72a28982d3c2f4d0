using UnityEngine;

/// <summary>
/// This enemy type sits idle until the player reaches a certain distance from it, it then shakes
/// until the player is withing range to attack. The attack range has no level contraints so its attack
/// will pass through doors or walls. Upon attacking the AI will have a cooldown before it can start
/// shaking or attacking again.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class LandMineAttackDetector : MonoBehaviour
{
    /// <summary>
    /// A reference to the parent object storing global values; landmine's AI class.
    /// </summary>
    protected LandMineAIBase _parent;

    /// <summary>
    /// Sets the reference to the parent land mine.
    /// </summary>
    protected virtual void Awake()
    {
        _parent = transform.parent.GetComponent<LandMineAIBase>();
    }

    /// <summary>
    /// Triggers an attack when the Player enters the collider.  In this way an attack may
    /// span room gaps in the map.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        // The mine attacks only while Shaking and attackAble; the parent re-checks attackAble
        // before starting the attack.
        if (other.CompareTag("Player") && _parent.attackAble && _parent.status == LandMineAIBase.Status.Shaking)
        {
            _parent.InitiateAttack();
        }
    }
}
