/*
 * Kills the player on contact, but only while the parent goo AI is in its Attacking status, and
 * then tells the parent it killed the player.
 */
using UnityEngine;

[RequireComponent(typeof(OTAnimatingSprite))]
public class GooMonsterSprite : GooTypeAISprite
{
	#region MonoBehaviours Methods

	protected override void OnTriggerStay(Collider other)
	{
		if(other.CompareTag("Player") && _parent.status != GooTypeAIBase.Status.Death && _parent.status == GooTypeAIBase.Status.Attacking)
		{
			_player.Die(DamageElement.Normal);
			_parent.KilledPlayer();
		}
	}

	#endregion
}
