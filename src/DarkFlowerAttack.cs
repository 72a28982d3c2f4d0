/*
 * Trigger volume of a dark flower that tells the flower whether the player left during an attack.
 * Leaving either withdraws the flower at once, if attackDone is set, or sets playerLeft so the
 * flower withdraws when its attack ends.
 */
using UnityEngine;

public class DarkFlowerAttack : LandMineAttackDetector
{
	
	protected DarkFlowerScript flower;
	
	protected override void Awake ()
	{
		
		base.Awake ();
		
		flower = transform.parent.GetComponent<DarkFlowerScript>();

	}
	
	protected void OnTriggerEnter (Collider other)
	{

		if(other.CompareTag("Player")){

			flower.playerLeft = false;

		}

	}

	protected void OnTriggerExit(Collider other)
	{

		if(other.CompareTag("Player") && _parent.status == LandMineAIBase.Status.Attacking)
		{
			
			if(flower.attackDone)
				flower.Withdraw();
			else
				flower.playerLeft = true;
			
		}
		
	}
	
}
