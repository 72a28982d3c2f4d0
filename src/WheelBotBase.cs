/*
 * Runs a wheeled robot that sits until the player detector fires, then faces the player, starts a
 * rolling sound that fades in and accelerates toward topSpeed. While chasing it may leap at an
 * airborne player. Landing after a jump or fall, touching the player, hitting another killable
 * enemy, meeting a sliding platform or being blocked all end in Die. Die stops motion and plays
 * the death animation, whose finish callback destroys the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlatformSound))]
public class WheelBotBase : PlatformCollidableAI, IKillable
{
	public enum Status { Sitting, Detected, Chasing, Jumping, Death };
	public Status status;
	public bool Vulnerable { get; private set; }

	public float topSpeed = 3.5f;
	public float minSpeed = 0.5f;
	public float accel = 6.0f;
	public float jumpForceX = 7.0f;
	public float jumpForceY = 8.0f;
	public float jumpProximityMax = 6.0f;
	public float jumpProximityMin = 3.0f;
	public float playerMinYRequired = 3.0f;
	public float rollVolumeSpeed = 0.5f;

	private PlatformPlayer _player;
	private PlatformSound _sound;
	private PlayerDetector _detector;
	/// <summary>
	/// Set and cleared by the detector events; Chasing considers jumping only while it is true.
	/// </summary>
	private bool playerInVicinity;
	private AudioSource rollLoop;
	
	protected override void Awake()
	{
		base.Awake();
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		_sound = GetComponent<PlatformSound>();
		_detector = GetComponentInChildren<PlayerDetector>();
		
		_sprite.onAnimationFinish = OnAnimationFinish;
		// Set true here and not changed anywhere else in this class.
		Vulnerable = true;

		// The roll loop starts at zero volume; AudioRise raises it toward the object's AudioSource
		// volume once the chase begins.
		rollLoop = _sound.SetupAudioSource(_sound["Roll"], false, true, 0.0f, audio.priority, audio.spread, audio.minDistance, audio.maxDistance);

		_detector.PlayerEnterEvent += () => 
		{
			// The first detection only sets Detected, and Update does the setup. Entering again
			// during Chasing runs PlayerDetected, which may jump at once.
			if(status == Status.Sitting)
            {
                status = Status.Detected;
            }
            else if (status == Status.Chasing)
            {
                PlayerDetected();
            }

            playerInVicinity = true;
		};

		_detector.PlayerExitEvent += () =>
		{
			playerInVicinity = false;
		};

			this.OnNewCollision += (Platform platform) =>
			{
				// onGround is set only when Handler reports a platform beneath.
				if (!onGround && Handler.OnTop())
				{
					onGround = true;
				}
			};

			this.OnEndCollision += (Platform platform) =>
			{
				if (onGround && !Handler.OnTop())
				{
					onGround = false;
					// Rolling off a platform goes through Fall, so the next collision kills the
					// bot.
					Fall();
				}
			};
	}

	protected override void OnTriggerEnter(Collider other)
	{
		// Touching the player while alive injures the player and kills the bot, whether or not the
		// player is attacking.
		if (other.CompareTag("Player") && status != Status.Death)
		{
			_player.Injure(DamageElement.Normal);
			Die();
		}
		else if(status != Status.Sitting && status != Status.Death && other.CompareTag("Enemy"))
		{
			// Once moving, hitting an enemy that has an IKillable component kills both; an enemy
			// without one is ignored, and the base handler is not called.
			IKillable target = (IKillable)other.GetComponent(typeof(IKillable));
			if (target != null)
			{
				target.Die();
                Die();
			}
		}
		else
		{
			// Everything else, including any contact after death, goes to the base class.
			base.OnTriggerEnter(other);
		}
	}
	
	void Update() 
	{
        switch(status)
		{
				// Detected lasts one frame: MoveTowardsPlayer faces the player and starts the roll
				// sound, then PlayerDetected either jumps or switches to Chasing.
				case Status.Detected:
				{
						MoveTowardsPlayer();
						PlayerDetected();
                	    _sound.PlayGenericSound("Start"); //Sound plays next update frame
				}
				break;

				case Status.Chasing:
				{
					if(_player != null)
                	{
                	    float playerPosX = _player.transform.position.x;
					
    	                // A jump while chasing needs the player inside the detector range and
    	                // ahead in the travel direction. It happens either when the player is
    	                // airborne, facing the bot and between jumpProximityMin and
    	                // jumpProximityMax, or when airborne, facing away and closer than
    	                // jumpProximityMin.
    	                if(playerInVicinity && PlayerInDirection(playerPosX))
    	                {
    	                    if(PlayerInAir() && PlayerFacingAI(playerPosX) && PlayerInRange(playerPosX))
    	                    {
    	                        Jump();
    	                    }
    	                
    	                    if(PlayerInAir() && !PlayerFacingAI(playerPosX))
    	                    {
    	                        if(Mathf.Abs(playerPosX - transform.position.x) < jumpProximityMin)
    	                        {
    	                            Jump();
    	                        }
    	                    }
    	                }

						// Jump may have set Jumping this frame, so velocity is updated only if the
						// bot is still chasing.
						if(status == Status.Chasing) UpdateVelocity();
				    }
				    else
				    {
						UpdateVelocity();
				    }
				}
				break;

				case Status.Jumping:
				{
					// The collision handlers added by Jump or Fall usually kill the bot first;
					// this catches a landing that only sets onGround.
					if(onGround)
					{
						Die();
					}
				}
				break;
		}

		// Move runs every frame until death and applies whatever velocity the states set.
		if(status != Status.Death)
		{
			Move(false);
		}
		
	}
            
	/// <summary>
	/// True only when the player is strictly ahead in moveDirection.
	/// </summary>
	bool PlayerInDirection(float playerPosX)
	{
		if(moveDirection == Direction.Left)
		{
			if(playerPosX < transform.position.x)
			{
				return true;
			}
		}

		if(moveDirection == Direction.Right)
		{
			if (playerPosX > transform.position.x)
			{
				return true;
			}
		}

		return false;
	}
            
	/// <summary>
	/// True when the player faces toward the bot: facing right while left of it, or facing left
	/// while right of it.
	/// </summary>
	bool PlayerFacingAI(float playerPosX)
	{
		if(_player.Facing == PlayerDirection.Right)
		{
			if(playerPosX < transform.position.x)
			{
				return true;
			}
		}

		if(_player.Facing == PlayerDirection.Left)
		{
			if (playerPosX > transform.position.x)
			{
				return true;
			}
		}

		return false;
	}
            
	bool PlayerInRange(float playerPosX)
	{
		// Both bounds are exclusive: with min 3 and max 6, distances of 3 and 6 fail and 4.5
		// passes.
		float length = Mathf.Abs(_player.transform.position.x - transform.position.x);
		if(length < jumpProximityMax && length > jumpProximityMin)
		{
			return true;
		}

		return false;
	}
            
	bool PlayerInAir()
	{
		// An airborne player counts, except one falling no more than playerMinYRequired above the
		// bot. With the bot at y 0 and min 3: falling at y 2 gives false, falling at y 4 gives
		// true, rising at y 1 gives true.
		if (!_player.OnGround())
		{
			if(_player.CheckFalling()) //Player falling off platform
			{
				if(!(_player.transform.position.y > transform.position.y + playerMinYRequired))
				{
					return false;
				}
			}

			return true;
		}

		return false;
	}

	void PlayerDetected()
	{
	    if(Mathf.Abs(_player.transform.position.x - transform.position.x) < jumpProximityMin && PlayerInAir()
	       )
	    {
	        // From Detected the bot turns toward the player before jumping; while Chasing it keeps
	        // its heading, so the direction check in Jump may refuse the jump.
	        if(status != Status.Chasing)
	        {
	            FacePlayer();
	        }

	        Jump();
	    }
	    else
	    {
	        _sprite.PlayLoop("Rolling");
	        status = Status.Chasing;
	    }
	}

	void FacePlayer()
    {
        if(_player.transform.position.x > transform.position.x)
        {
            // velocity.x starts at plus or minus minSpeed, so acceleration begins from minSpeed
            // rather than from zero.
            moveDirection = Direction.Right;
            _sprite.flipHorizontal = true; //Need to flip sprite as it's not designed as such
            velocity.x = minSpeed;
            
        }
        else
        {
            moveDirection = Direction.Left;
	        _sprite.flipHorizontal = false; //Need to flip sprite as it's not designed as such
            velocity.x = -minSpeed;
            // Turning left makes accel and topSpeed negative, so their signs follow the direction
            // however often it is called.
            accel = -Mathf.Abs(accel);
            topSpeed = -Mathf.Abs(topSpeed);
        }
    }

	void MoveTowardsPlayer()
	{
		FacePlayer();
        // The loop was set up at zero volume, so AudioRise fades it in.
        rollLoop.Play();
        StartCoroutine(AudioRise());

        // Every call adds another handler; from then on any new contact with a sliding platform
        // kills the bot.
        OnNewCollision += (Platform platform) =>
        {
            if (platform.IsSliding())
            {
                Die();
            }
        };
	}

	public void Die()
	{
        if(rollLoop.isPlaying) rollLoop.Stop();
		
		// With velocity cleared and status set to Death, Update stops calling Move and
		// OnTriggerEnter treats the bot as dead.
		velocity = new Vector2(0.0f, 0.0f);
		status = Status.Death;

		_sprite.PlayOnce("Death");
		_sound.PlaySoundAtPoint("Death", transform.position);
	}

	void UpdateVelocity()
	{
	    // Example: accel 6, topSpeed 3.5, starting at 0.5 going right; at 60 frames per second
	    // each frame adds 0.1, so speed reaches 3.5 after 30 frames, and any overshoot is clamped
	    // to topSpeed. Going left, accel and topSpeed are negative and the clamp gives -3.5.
	    if(Mathf.Abs(velocity.x) < Mathf.Abs(topSpeed))
	    {
			velocity.x += accel * Time.deltaTime; //I.e. pending on moveDirection, negative or positive

	        if(Mathf.Abs(velocity.x) > Mathf.Abs(topSpeed))
	        {
	            velocity.x = topSpeed;
	        }
	    }

	    // Being blocked in its direction ends the chase in death.
	    if(!CanMoveInDirection(moveDirection))
	    {
	        Die();
	    }   
	}

	void Jump()
	{
		//Determine ai-player normal trajectory
		Vector2 playerPos = new Vector2(_player.transform.position.x + _player.velocity.x / 2, _player.transform.position.y + _player.velocity.y / 2);
		// Aims at the player's position plus half the player's velocity. Example: player at (4,2)
		// with velocity (2,0) gives the point (5,2); from a bot at (1,2) the direction is (4,0),
		// normalized to (1,0).
		Vector2 direction = new Vector2(playerPos.x - transform.position.x, playerPos.y - transform.position.y); 
		// A zero-length direction gives NaN components, which fail both direction checks below.
		direction /= direction.magnitude;
		
		//Correct direction check
		if( (moveDirection == Direction.Left && direction.x < 0.0f)
	   	|| (moveDirection == Direction.Right && direction.x > 0.0f))
	    {   

			// x and y are scaled separately: jumpForceX 7 and jumpForceY 8 with direction
			// (0.6,0.8) give velocity (4.2,6.4).
			velocity = new Vector2(direction.x * jumpForceX, (direction.y * jumpForceY));
			status = Status.Jumping;
			onGround = false;

			// After launch, the next new collision of any kind kills the bot.
			OnNewCollision += (Platform platform) =>
			{
				Die();
			};

			if(rollLoop.isPlaying) rollLoop.Stop();
			
			_sprite.PlayOnce("Jumping");
	        _sound.PlayGenericSound("Jump");
	
	    }
	    else if(status == Status.Detected) //Didn't get a jump in where it matters
	    {
	        // A refused jump from Detected falls back to Chasing; a refused jump from Chasing
	        // changes nothing.
	        status = Status.Chasing;
	    }
	}

	void Fall()
	{
		onGround = false;
		// A fall is handled like a jump, so the added handler kills the bot on landing.
		status = Status.Jumping;

		OnNewCollision += (Platform platform) => 
        {
            Die();
        };
	}

	/* CALLBACK EVENTS */

	public void OnAnimationFinish(OTObject owner)
	{
		switch (status)
		{
		case Status.Death:
			// The object is destroyed only when the death animation ends.
			Destroy(gameObject);
			break;
		}
	}

	/* ENUMERATORS */

	IEnumerator AudioRise()
	{
		// Example: with rollVolumeSpeed 0.5 and a target volume of 1, the fade takes about two
		// seconds from zero; it stops early if the loop stops.
		while(rollLoop.isPlaying && rollLoop.volume < audio.volume)
		{	
			rollLoop.volume += rollVolumeSpeed * Time.deltaTime;
			yield return null;
		}
	}
}
