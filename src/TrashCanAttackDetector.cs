/*
 * Trigger under a trash can. While the player stays inside and the can is shaking with attacks
 * allowed, it starts an attack. A horizontal detector passes true when the player is to its right,
 * which plays AttackingFLIP. A vertical detector starts the upward attack.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class TrashCanAttackDetector : MonoBehaviour
{

	public enum DetectDirection{
		Horizontal,
		Vertical
	}

	public DetectDirection direction;

	private TrashCan _parent;
	
	void Awake () {
		
		_parent = transform.parent.GetComponent<TrashCan>();
		
	}


	void OnTriggerStay(Collider other)
	{
		
		if (other.CompareTag("Player") && _parent.attackAble == true && _parent.status == LandMineAIBase.Status.Shaking)
		{
			
			switch(direction)
			{
				
			case DetectDirection.Horizontal:
				
				if(other.transform.position.x > transform.position.x)
					_parent.InitiateAttack(true);
				else
					_parent.InitiateAttack(false);
				
				break;
				
			case DetectDirection.Vertical:
				_parent.InitiateUpAttack();
				
				break;
			}

		}
		
	}
}
