using UnityEngine;

/// <summary>
/// This script allows the player of other enemies to detect attacks from the player. 
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class PlayerAttackDetector : MonoBehaviour 
{
    /// <summary>
    /// If this attacker is from a non-attackable enemy then the enemy can injure the player.
    /// </summary>
    public bool injurePlayer;

    public bool buckarooAchievement;

    /// <summary>
    /// The THEORETICAL parent of this object. The settings check to see if it has a rigidbody, and
    /// destroys this and its parent if so.
    /// </summary>
    private IKillable _parentObj;

    /// <summary>
    /// A reference to the player. Set in the on trigger stay method.
    /// </summary>
    private PlatformPlayer _player;

    /// <summary>
    /// Sets the parentObject.
    /// </summary>
    void Awake() 
    {
        // The parent must have an IKillable component, or _parentObj stays unset and the first
        // attack contact will throw.
        _parentObj = transform.parent.GetComponentByType<IKillable>();
    }
	
    
    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Ensures such a cast can happen in the future.
            if (_player == null)
            {
                // The player reference is cached on first contact with the player.
                _player = other.GetComponent<PlatformPlayer>();
            }

            if (_player.CheckAttacking())
            {
                if (_parentObj.Vulnerable)
                {
                    // The trigger is disabled before Die, so the achievement count and Die run
                    // only once for each contact.
                    collider.enabled = false;
                    if (buckarooAchievement)
                    {
                        AchievementData.DestroyedCactiCount++;
                    }
                    _player.AttackMadeContact();
                    _parentObj.Die();
                }
            }
            else if (injurePlayer && _player.Vulnerable)
            {
                // Injury needs injurePlayer and a vulnerable player, and only happens when the
                // player is not attacking.
                _player.Injure(DamageElement.Normal);
            }
        }
    }

    /// <summary>
    /// Matches this gameobject's box collider to its parent box collider.
    /// </summary>
    [ContextMenu("Match Collider With Parent")]
    public void MatchCollider()
    {
        BoxCollider collider = GetComponent<BoxCollider>();
        BoxCollider parentCollider = transform.parent.GetComponent<BoxCollider>();

        if (collider != null && parentCollider != null)
        {
            collider.size = parentCollider.size;
            collider.center = parentCollider.center;
        }
        else
        {
            Debug.LogWarning("Could bnot successfuly get box colliders to set size.");
        }
    }
}
