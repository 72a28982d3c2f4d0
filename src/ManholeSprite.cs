/*
 * Handles player contact with the manhole sprite by acting on the parent LandMineAIBase's status
 * and fields.
 */
using UnityEngine;

public class ManholeSprite : LandMineSprite 
{
	protected override void OnTriggerStay(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			switch(_parent.status)
			{
			case LandMineAIBase.Status.Attacking:
				// While attacking, a player attack in frames 43 to 50 kills the manhole. An attack
				// outside that window resets it to SteppedOn without a kill. With no attack, the
				// player is injured.
				if(_player.CheckAttacking() && _sprite.frameIndex>=43 && _sprite.frameIndex<=50)
				{
					_player.AttackMadeContact();
					_parent.audio.Stop();
					_parent.Die();
					AchievementData.KilledEnemyCount++;
				}
				else
				{
					if(_player.CheckAttacking() && (_sprite.frameIndex<43 || _sprite.frameIndex>50))
					{
						_parent.audio.Stop();
						_sprite.Play("Sitting");
						_parent.status = LandMineAIBase.Status.SteppedOn;
						_parent.attackAble = false;
			
					}
					else
					{
						_player.Injure();
					}
				}
				break;
			case LandMineAIBase.Status.Shaking:
				_sprite.Play("Sitting");
				_parent.status = LandMineAIBase.Status.SteppedOn;
				_parent.attackAble = false;
				break;
			case LandMineAIBase.Status.SteppedOn:
				// While the player stays on it, the coroutine started under the name SteppedOn is
				// stopped on every physics step.
				_parent.StopCoroutine("SteppedOn");
				break;
			}
		}
	}
}
