/*
 * Drives a flower enemy through sitting, shaking, attacking, withdrawing, cooldown and death,
 * mostly from its sprite's animation-finish callback. EnableShake starts a looping twitch sound
 * and the shaking, and InitiateAttack plays the attack. When the attack animation ends, the flower
 * withdraws at once if DarkFlowerAttack reported that the player left. Otherwise it sets
 * attackDone so that detector withdraws it on exit. The child sprite object is vulnerable from the
 * end of the attack until Withdraw.
 */
using UnityEngine;

public class DarkFlowerScript : LandMineAIBase {

	public bool attackDone;
	public bool playerLeft;

	private AudioSource twitchLoop;
	
	protected override void Awake(){
		
		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		shakeDetector = GetComponentInChildren<LandMineShakeDetector>();
		attackDetector = GetComponentInChildren<DarkFlowerAttack>();
		spriteObject = GetComponentInChildren<DarkFlowerSprite>();
		_sound = GetComponent<PlatformSound>();
		
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();

		// A separate source for the twitching clip that copies volume, priority, spread and
		// distances from this object's own AudioSource.
		twitchLoop = _sound.SetupAudioSource(
			_sound["Twitching"],
			false,
			true,
			audio.volume,
			audio.priority,
			audio.spread,
			audio.minDistance,
			audio.maxDistance
		);
		
		_sprite.onAnimationFinish = OnAnimationFinish;
		_sprite.onAnimationFrame = OnAnimationFrame;
		
		_sprite.Play("Sitting");
		
		// Colliders start disabled, and nothing in this class turns them back on.
		ToggleColliders(false);

		Vulnerable = false;
	}

	public override void OnAnimationFinish (OTObject owner)
	{
		
		switch(_sprite.animationFrameset){
			
		case "Attacking":
			spriteObject.Vulnerable = true;
			
			if(playerLeft == true)
				Withdraw();
			else
				attackDone = true;

			break;

		// Status is already CoolDown from Withdraw. This case starts the base CoolDown coroutine
		// and clears attackAble.
		case "Withdraw":
			_sprite.Play("Sitting");
			StartCoroutine(CoolDown());
			attackAble = false;
			break;
			
		// While maintainShake is set, the one-shot Shaking animation repeats. Otherwise the flower
		// drops back to Sitting.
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
		
		default:
			break;
		}
		
	}

	public override void ToggleColliders(bool enable)
	{

		_sprite.collider.enabled = enable;
		attackDetector.collider.enabled = enable;

	}

	public override void InitiateAttack ()
	{
		if (attackAble == true){

			status = Status.Attacking;
			_sprite.PlayOnce("Attacking");

			if (twitchLoop.isPlaying)
				twitchLoop.Stop();

			_sound.PlayGenericSound("Attack");
			
		}
	}
	
	public override void EnableShake (bool enable)
	{
		
		// Shaking only starts from Sitting while attacks are allowed. Any other call stops the
		// twitch loop. maintainShake is stored in both cases and decides whether Shaking repeats.
		if(status == Status.Sitting && enable == true && attackAble == true){
			
			if(twitchLoop.clip != null)
				twitchLoop.Play();

			status = Status.Shaking;
			_sprite.PlayOnce("Shaking");
		}
		else
			twitchLoop.Stop();
			
		maintainShake = enable;
	}

	public override void Die ()
	{

		// Disables colliders, shake detection and attacks before the Death animation, whose finish
		// destroys the GameObject. StopAllCoroutines cancels any pending cooldown.
		status = Status.Death;
		ToggleColliders(false);
		attackAble = false;
		
		shakeDetector.collider.enabled = false;

		_sprite.PlayOnce("Death");
		_sound.PlayGenericSound("Break");
		twitchLoop.Stop();
		StopAllCoroutines();
	}


	public void Withdraw(){
		
		spriteObject.Vulnerable = false;
		// Clears both flags shared with DarkFlowerAttack so the next attack starts fresh.
		attackDone = false;
		playerLeft = false;
		
		status = Status.CoolDown;
		_sprite.PlayOnce("Withdraw");
		_sound.PlayGenericSound("Fall");
		
	}
}
