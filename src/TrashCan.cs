/*
 * Trash can enemy on LandMineAIBase with several TrashCanAttackDetector children. It shakes while
 * the player is near, then plays a normal, flipped or upward attack chosen by the detectors. After
 * the attack it returns to Sitting and runs the base cooldown. Death disables its colliders and
 * shake detector and removes the flies object, and the end of the Death animation destroys it.
 */
using UnityEngine;

public class TrashCan : LandMineAIBase
{

	public GameObject flies;
	private TrashCanAttackDetector[] attackDetectors;

	protected override void Awake(){
		
		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		shakeDetector = GetComponentInChildren<LandMineShakeDetector>();
		attackDetectors = GetComponentsInChildren<TrashCanAttackDetector>();
		spriteObject = GetComponentInChildren<LandMineSprite>();
		_sound = GetComponent<PlatformSound>();
			
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();

		_sprite.onAnimationFinish = OnAnimationFinish;
		_sprite.onAnimationFrame = OnAnimationFrame;

		_sprite.Play("Sitting");
		
		ToggleColliders(false);
	}

	/// <summary>
	/// Detectors call InitiateAttack(bool) or InitiateUpAttack instead, so this override only logs
	/// a warning.
	/// </summary>
	public override void InitiateAttack()
	{
		Debug.LogWarning("Tashcan's standard initiate attack does nothing, try InitiateAttack(bool)");
	}

	public override void EnableShake (bool enable)
	{
		// Shaking starts only from Sitting while attacks are allowed. Otherwise the looping audio
		// is stopped. maintainShake is stored in both cases and decides in OnAnimationFinish
		// whether Shaking repeats.
		if(status == Status.Sitting && enable == true && attackAble == true){
			status = Status.Shaking;
			_sprite.PlayOnce("Shaking");
			audio.Play();
		}
		else{
			audio.Stop();
		}

		maintainShake = enable;
	}

	public override void ToggleColliders(bool enable)
	{

		_sprite.collider.enabled = enable;
		for(int i = 0; i < attackDetectors.Length; i++)
		{
			attackDetectors[i].collider.enabled = enable;
		}

	}

	public override void Die()
	{
		status = Status.Death;
		ToggleColliders(false);
		attackAble = false;
		shakeDetector.collider.enabled = false;

		_sprite.PlayOnce("Death");
		_sound.PlayGenericSound("Break");

		StopAllCoroutines();
		if (flies != null)
			Destroy (flies);
	}

	public override void OnAnimationFinish (OTObject owner)
	{

		switch(_sprite.animationFrameset){

		// All three attack animations end the same way: CoolDown status, the Sitting animation,
		// the CoolDown coroutine, and a cleared attackAble.
		case "AttackingFLIP":
		case "AttackingUp":
		case "Attacking":
			status = Status.CoolDown;
			_sprite.Play("Sitting");
			StartCoroutine(CoolDown());
			attackAble = false;
			break;

		case "Shaking":
			if(maintainShake)
				_sprite.PlayOnce("Shaking");
			else{
				_sprite.Play("Sitting");
				status = Status.Sitting;
			}

			break;

		case "Death":
			Destroy(gameObject);
			break;

		default: break;
		}

	}

	public void InitiateAttack(bool flip)
	{
		if (attackAble == true){

			status = Status.Attacking;

			if (flip)
				_sprite.PlayOnce("AttackingFLIP");
			else
				_sprite.PlayOnce("Attacking");

			if (audio.isPlaying)
				audio.Stop();

			_sound.PlayGenericSound("Attack");

		}
	}

	public void InitiateUpAttack()
	{
		if (attackAble == true){
			
			status = Status.Attacking;
			_sprite.PlayOnce("AttackingUp");
			
			if (audio.isPlaying)
				audio.Stop();
			
			_sound.PlayGenericSound("Attack");
			
		}
	}

}
