using UnityEngine;

/// <summary>
/// This enemy type sits idle until the player reaches a certain distance from it, it then shakes
/// until the player is withing range to attack. The attack range has no level contraints so its attack
/// will pass through doors or walls. Upon attacking the AI will have a cooldown before it can start
/// shaking or attacking again.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class LandMineShakeDetector : MonoBehaviour
{
    /// <summary>
    /// A reference to the parent object storing global values; landmine's AI class.
    /// </summary>
    private LandMineAIBase _parent;

    void Awake()
    {
        _parent = transform.parent.GetComponent<LandMineAIBase>();
    }

    /// <summary>
    /// Enable the shake conditions on the parent when the Player collides with it.
    /// </summary>
    protected void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Entering turns on the sprite and attack colliders, which Awake switched off, so the
            // mine is only active while the player is near.
            _parent.EnableShake(true);
            _parent.ToggleColliders(true);
        }
    }

    /// <summary>
    /// Stops the shake condition by which the landmine continously shakes on and off.
    /// </summary>
    protected void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _parent.EnableShake(false);
            // Leaving clears maintainShake, so the current "Shaking" cycle finishes and then the
            // mine returns to Sitting.
            _parent.ToggleColliders(false);
        }
    }
}
