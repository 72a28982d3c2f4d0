/*
 * A breakable bush that reacts to the player touching it. An attacking player breaks it through
 * Die, which hands the sprite to the particle effect and sets the Breaking status. A vulnerable
 * player who is not attacking is injured and pushed, and the bush starts shaking. _sprite, _sound,
 * player, status and shakeSpeed are inherited from BushType.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSpriteDestroy))]
public class Bush : BushType, IKillable
{
	public bool agressiveLandscapingAchievement = true;

	public bool buckarooAchievemnt;

	public bool Vulnerable { get; private set; }

	private ParticleSpriteDestroy _particle;

	protected override void Awake ()
	{
		
		base.Awake ();
		
		_particle = GetComponent<ParticleSpriteDestroy>();
		
		Vulnerable = true;
	
	}
	
	public void Die()
	{

		// Awake is the only place that sets this back to true, so a broken bush stays not
		// vulnerable.
		Vulnerable = false;
		_sprite.pivot = OTObject.Pivot.Center;
		_sound.PlaySoundAtPoint("Break", transform.position);
		_particle.StartParticle(player, _sprite);
		status = Status.Breaking;
		
	}
	
	protected override void OnPlayerCollision(Collider other)
	{
		
		if(player.CheckAttacking())
		{

			player.AttackMadeContact();
			
			// If both flags are set, one hit raises both achievement counters.
			if(agressiveLandscapingAchievement == true)
				AchievementData.DestroyedBushCount++;

			if(buckarooAchievemnt == true)
				AchievementData.DestroyedCactiCount++;

			Die();

		}
		else if(player.Vulnerable){
			
			status = Status.Shaking;
			
			// The player's side sets the sign of shakeSpeed: negative when the player is left of
			// the bush, positive when right. For example, a speed of 3 with the player on the left
			// becomes -3. If the x values are equal, the current sign stays.
			if(player.transform.position.x < transform.position.x && shakeSpeed > 0f)
				shakeSpeed = -shakeSpeed;
			else if(player.transform.position.x > transform.position.x && shakeSpeed < 0f)
				shakeSpeed = -shakeSpeed;
			
			SetTargetRotation();
			
			player.Injure(DamageElement.Normal);
			player.GetComponent<PlayerMovement>().Push(gameObject);
		}
		
	}

}
