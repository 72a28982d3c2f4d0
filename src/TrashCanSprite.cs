/*
 * Damage volume of a trash can's sprite. An attacking player touching it kills the can and adds to
 * the trash and enemy kill counts. Any other contact calls Injure on every stay step.
 */
using UnityEngine;

public class TrashCanSprite : LandMineSprite {

	protected override void Awake ()
	{
		base.Awake ();
		
		//TYPE CAN BE DAMAGED
		Vulnerable = true;
	}

	protected override void OnTriggerStay (Collider other)
	{
	
		if(other.CompareTag("Player"))
		{
			
			if (_player.CheckAttacking())
			{
				
				_player.AttackMadeContact();
				
				_parent.Die();
				
				//Trash Achievements
				AchievementData.DestroyedTrashCount++;
				AchievementData.KilledEnemyCount++;

			}
			else
			{

				_player.Injure(DamageElement.Normal);

			}
		}
	}

	protected override void OnTriggerExit (Collider other)
	{
		if(other.CompareTag("Player")){
			
			PlayerContact = false;
			
		}
	}
}
