using UnityEngine;

/// <summary>
/// This enemy type sits idle until the player reaches a certain distance from it, it then shakes
/// for a certain amount of time before attacking.
/// </summary>
[RequireComponent(typeof(OTAnimatingSprite))]
public class GooTypeAISprite : MonoBehaviour
{
    /// <summary>
    /// A reference to the player. Set during the Awake method.
    /// </summary>
    protected PlatformPlayer _player;

    /// <summary>
    /// A reference to the parent. This parent stores data needed by child scripts.
    /// </summary>
    protected GooTypeAIBase _parent;

    /// <summary>
    /// A reference this enemy type's animating sprite. Set during the Awake method.
    /// </summary>
    protected OTAnimatingSprite _sprite;


    /// <summary>
    /// Sets the parent, player and sprite references.
    /// </summary>
    protected void Awake ()
    {
        _parent = transform.parent.GetComponent<GooTypeAIBase>();
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
        _sprite = GetComponent<OTAnimatingSprite>();
    }

    /// <summary>
    /// Detects hits to the player during the Attacking state.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player") && _parent.status != GooTypeAIBase.Status.Death)
        {
            // Injure runs on every physics step the player stays inside during the attack; any
            // invulnerability window has to come from the player.
            if (_parent.status == GooTypeAIBase.Status.Attacking)
            {
                _player.Injure(DamageElement.Normal);

                // Temporary health counts toward survival, so the enemy only stands down when both
                // pools together reach zero.
                if (_player.Health + _player.TemporaryHealth <= 0)
                {
                    _parent.KilledPlayer();
                }
            }

            // This runs even after injuring the player, so an attacking player can still kill the
            // enemy in the same step.
            if (_player.CheckAttacking())
            {
                _player.State = PlayerState.Normal;
                _parent.KillAI();
            }
        }
    }
}
