/*
 * Visible hit volume of the dark flower. Its child LandMineHitBox colliders are enabled only while
 * the player is inside this trigger. While the parent is shaking, an attacking player sets it to
 * SteppedOn and cancels its attacks. Leaving while it is in SteppedOn starts the parent's
 * SteppedOn coroutine.
 */
using UnityEngine;

public class DarkFlowerSprite : LandMineSprite, IKillable
{

	LandMineHitBox[] _hitBoxes;

	protected override void Awake ()
	{
		// base.Awake is not called, so all references are set here.
		_parent = transform.parent.GetComponent<LandMineAIBase>();
		_sound = transform.parent.GetComponent<GenericSoundScript>();
		
		
		_sprite = GetComponent<OTAnimatingSprite>();
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		_hitBoxes = GetComponentsInChildren<LandMineHitBox>();
		
		ToggleHitboxes(false);
		Vulnerable = false;
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		
		if(other.CompareTag("Player")){
			ToggleHitboxes(true);
			PlayerContact = true;
		}
		
	}
	
	protected override void OnTriggerStay(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			PlayerContact = true;
			
			switch(_parent.status)
			{
				
			case LandMineAIBase.Status.Shaking:
				
				if(_player.CheckAttacking())
				{
					
					_sprite.Play("Sitting");
					_parent.status = LandMineAIBase.Status.SteppedOn;
					_parent.attackAble = false;
					
				}
				
				break;
				
			case LandMineAIBase.Status.SteppedOn:
				
				// This runs on every stay step, so a SteppedOn coroutine started on exit is
				// stopped if the player comes back.
				_parent.StopCoroutine("SteppedOn");
				break;

			default: break;
			}
		}
	}
	
	protected override void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("Player")){
			
			PlayerContact = false;
			ToggleHitboxes(false);

			if(_parent.status == LandMineAIBase.Status.SteppedOn)
				_parent.StartCoroutine("SteppedOn");
			
		}
	}
	
	protected override void ToggleHitboxes (bool enabled)
	{
		
		for(int i = 0; i < _hitBoxes.Length; i++)
		{
			
			_hitBoxes[i].collider.enabled = enabled;
			
		}
		
	}
}
