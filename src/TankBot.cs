/*
 * Drives a walking robot enemy through a state machine. It paces between platform edges, or within
 * moveRadius of its starting x, and stops to watch when the player detector reports the player. It
 * rises when the player is airborne above it, stands for shiftUpTimer seconds, then lowers and
 * resumes. Animation-finish callbacks perform most transitions, so each state's animation must end
 * before the bot moves on. Platform collision events toggle onGround. Body-part children report
 * player contact, and Die either picks a death animation by state or defers death until the rise
 * ends.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlatformSound))]
public class TankBot : PlatformCollidableAI, IKillable
{
    public enum Status { Wandering, PlayerWatch, ShiftingUp, Standing, ShiftingDown, Death };
    public Status status;

    public float moveSpeed = 1.5f, moveRadius;
    public float minPlayerXProximity = 2.0f, minPlayerYProximity = 1.0f, shiftUpTimer = 3.0f;

    public OTAnimatingSprite spark1, spark2, bodySpark;
    public float minSparkTime = 0.3f, maxSparkTime = 1.2f;

    public float loopMinDistance = 4, loopMaxDistance = 10;

    private PlatformPlayer _player;
    private PlatformSound _sound;
    private AudioSource sparkLoop;
    private PlayerDetector _detector;
    private TankBotBodyPart[] _bodyPartColliders;
    private TankBotBodyPart _botLegs;

    /// <summary>
    /// Set when Die is called during ShiftingUp and checked when the rise animation finishes, so
    /// the bot dies at that point.
    /// </summary>
    private bool willDie;
    /// <summary>
    /// Recorded in Start; the wander limits are startingX minus and plus moveRadius.
    /// </summary>
    private float startingX;
    private bool playerInVicinity;

    public bool Vulnerable { get; private set; }

    void OnDrawGizmosSelected()
    {
              // Draws the wander span only when moveRadius is nonzero, matching Update, where zero
              // means no limit.
              if (moveRadius != 0.0f)
              {
                  Gizmos.color = Color.cyan;
                  Gizmos.DrawLine
                  (
                      new Vector3(transform.position.x - moveRadius, transform.position.y, transform.position.z),
                      new Vector3(transform.position.x + moveRadius, transform.position.y, transform.position.z)
                  );
              }

    }

    protected override void Awake()
    {
        base.Awake();

        _player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
        _sound = GetComponent<PlatformSound>();
        _detector = GetComponentInChildren<PlayerDetector>();
        _bodyPartColliders = GetComponentsInChildren<TankBotBodyPart>();

        // Assigned with =, so these replace any callbacks already set on the sprite.
        _sprite.onAnimationFinish = OnAnimationFinish;
        _sprite.onAnimationFrame = OnAnimationFrame;

        _detector.PlayerEnterEvent += () => 
        {
            PlayerInRange();
        };

        _detector.PlayerExitEvent += () =>
        {
            PlayerLeftRange();
        };

        this.OnNewCollision += (Platform platform) =>
        {
            // A landing counts only when Handler reports a platform beneath; walking then restarts
            // in the current direction, which also sets status back to Wandering.
            if (!onGround && Handler.OnTop())
            {
                onGround = true;
                WalkInDirection(moveDirection);
            }
        };

        this.OnEndCollision += (Platform platform) =>
        {
            // Ending a contact causes a fall only if Handler reports no platform still beneath.
            if (onGround && !Handler.OnTop())
            {
                onGround = false;
                Fall();
            }
        };
    }

    protected override void Start()
    {
        base.Start();

        // A looping spark sound that copies volume, priority and spread from the object's
        // AudioSource; linear rolloff fades it to silence at loopMaxDistance.
        sparkLoop = _sound.SetupAudioSource(_sound["Spark"], true, true, audio.volume, audio.priority, audio.spread, loopMinDistance, loopMaxDistance);
        sparkLoop.rolloffMode = AudioRolloffMode.Linear;
        sparkLoop.Play();

        Vulnerable = false;
        playerInVicinity = false;
        startingX = transform.position.x;

        // Starts walking in whatever moveDirection the base class holds.
        WalkInDirection(moveDirection);

        //Declare and create delegate function within parameter
        if (spark1 != null && spark2 != null)
        {
            spark1.visible = false;
            spark2.visible = false;

            // Each spark hides itself when its animation ends, so the visibility set by
            // CreateSpark lasts for one play.
            spark1.onAnimationFinish += delegate(OTObject spark)
            {
                spark.visible = false;
            };

            spark2.onAnimationFinish += delegate(OTObject spark)
            {
                spark.visible = false;
            };

            // Started only when both spark sprites exist, because AnimateSparks uses both.
            StartCoroutine(AnimateSparks());
        }

        //Locate bot legs
        for (int x = 0; x < _bodyPartColliders.Length; x++)
        {
            // Takes the first Legs part found; ShiftDown and the ShiftingUp finish callback use
            // _botLegs, so the bot needs a Legs part.
            if (_bodyPartColliders[x].bodyPart == TankBotBodyPart.BodyPart.Legs)
            {
                _botLegs = _bodyPartColliders[x];
                break;
            }
        }
    }

    void Update()
    {
        if (onGround)
        {
            switch (status)
            {
                case Status.Wandering:
                {
                    // The bot advances only on the frames FrameMove accepts and stands still on
                    // the others.
                    if (FrameMove())
                    {
                        // Turns around when Move returns false or CheckForPlatformEdge returns
                        // false for the current direction.
                        if (!Move() || !CheckForPlatformEdge(moveDirection))
                        {
                            WalkInOppositeDirection();
                        }
                        else if (moveRadius != 0.0f)
                        {
                            // Example: startingX 10 and moveRadius 3; walking right past x 13
                            // turns left, and walking left below x 7 turns right.
                            if (moveDirection == Direction.Right)
                            {
                                if (transform.position.x > startingX + moveRadius)
                                {
                                    WalkInDirection(Direction.Left);
                                }
                            }
                            else if (moveDirection == Direction.Left)
                            {
                                  if (transform.position.x < startingX - moveRadius)
                                  {
                                      WalkInDirection(Direction.Right);
                                  }
                            }
                        }

                    }

                } break;

                case Status.PlayerWatch:
                {
                    // If the player is gone, the bot leaves watch mode and resumes walking; the
                    // proximity check below then returns false because it tests _player for null.
                    if (_player == null)
                    {
                        PlayerLeftRange();
                    }

                    // Rising is triggered only from PlayerWatch.
                    if (PlayerProximityCheck())
                    {
                        ShiftUp();
                    }
                } break;
            }            
        }
        else
        {
            // Off the ground the state machine is skipped and only Move(false) runs each frame.
            Move(false);
        }
    }

    public void Die()
    {
        // Only Standing and Wandering kill at once; ShiftingUp defers through willDie, and in
        // PlayerWatch, ShiftingDown or Death the call has no effect.
        bool diesNow = false;

        if (status == Status.Standing)
        {
            diesNow = true;
            // Two death animations: "Death" from standing and "Death2" from walking.
            _sprite.PlayOnce("Death");
        }
        else if (status == Status.ShiftingUp)
        {
            willDie = true;
        }
        else if (status == Status.Wandering)
        {
            diesNow = true;
            _sprite.PlayOnce("Death2");
        }

        if (diesNow)
        {
            status = Status.Death;
            _sound.PlayGenericSound("Death");
            sparkLoop.Stop();
            // Teardown destroys the body-part children, so there is no more contact damage, and
            // removes the detector and the spark loop sound.
            _detector.DestroyDetector();

            for (int x = 0; x < _bodyPartColliders.Length; x++)
			{
			    Destroy(_bodyPartColliders[x].gameObject);
			}

            collider.enabled = false;
            enabled = false; //Remove script so it doesn't interrupt animation

            // AnimateSparks checks status after each wait, so once status is Death it never
            // touches these destroyed sprites.
            if (spark1 != null) Destroy(spark1.gameObject);
            if (spark2 != null) Destroy(spark2.gameObject);
            
            if (bodySpark != null) Destroy(bodySpark.gameObject);
        }
    }

    bool FrameMove()
    {
        // Returns true only for a fixed set of frame indices, and Wandering moves only in those
        // frames.
        int frame = _sprite.frameIndex;

        if(frame == 38 || frame == 39 || frame == 40 || frame == 41 || frame == 48 || frame == 49)
        {
            return true; //Can move
        }

        return false; //Cannot move
    }

    /// <summary>
    /// Any direction other than Left becomes Left.
    /// </summary>
    void WalkInOppositeDirection()
    {
        if (moveDirection == Direction.Left)
        {
            WalkInDirection(Direction.Right);
        }
        else
        {
            WalkInDirection(Direction.Left);
        }
    }

    void WalkInDirection(Direction newDirection)
    {
        // Every call resets status to Wandering; landing, leaving range and lowering all resume
        // walking this way.
        status = Status.Wandering;
        moveDirection = newDirection;

        if(moveDirection == Direction.Right)
        {
            // Speed sign follows direction, so the default moveSpeed gives 1.5 going right and
            // -1.5 going left.
            velocity.x = moveSpeed;
            _sprite.PlayOnce("WalkRight");
        }
        else
        {
            velocity.x = -moveSpeed;
            _sprite.PlayOnce("Walk");
        }
    }

    bool PlayerProximityCheck()
    {
        if (_player != null && !_player.OnGround())
        {
            // Example: minPlayerXProximity 2, minPlayerYProximity 1 and the bot at (0,0). An
            // airborne player at (1.5,1.2) passes; at (2.5,3) the x test fails, and at (1,0.8) the
            // height test fails.
            Vector3 playerPos = _player.transform.position;

            //Check in x direction
            if (Mathf.Abs(playerPos.x - transform.position.x) < minPlayerXProximity)
            {
                //Check for height of player
                if (playerPos.y > transform.position.y + minPlayerYProximity)
                {
                    return true;
                }
            }
        }

        return false;
    }

    void Fall()
    {
        // Horizontal velocity is zeroed so the bot drops straight down; onGround stays false until
        // OnNewCollision finds a platform beneath.
        onGround = false;
        velocity.x = 0.0f;
        _sprite.Stop(); //May look weird on a descending platform
    }

    void CreateSpark(OTAnimatingSprite spark)
    {
        // The onAnimationFinish handler added in Start hides the spark again after this play.
        spark.visible = true;
        spark.PlayOnce("Spark");
    }

    public void HurtPlayer()
    {
        _sound.PlayGenericSound("Zap");
        _player.Injure(DamageElement.Normal);
    }

    /// <summary>
    /// Called from Update in PlayerWatch; when "Up" ends, OnAnimationFinish moves the bot to
    /// Standing.
    /// </summary>
    public void ShiftUp()
    {
        status = Status.ShiftingUp;
        _sprite.PlayOnce("Up");
        _sound.PlayGenericSound("UpDown");
    }

    public void ShiftDown()
    {
        // The legs lose vulnerability as soon as lowering starts.
        _botLegs.Vulnerable = false;
        status = Status.ShiftingDown;
        _sprite.PlayOnce("Down");
        _sound.PlayGenericSound("UpDown");
    }

    public void PlayerInRange()
    {
        // Only records the flag; the switch to PlayerWatch waits until the current walk animation
        // ends in OnAnimationFinish.
        playerInVicinity = true;
    }

    public void PlayerLeftRange()
    {
        playerInVicinity = false;

        // Standing lowers and PlayerWatch resumes walking; in other states only the flag changes,
        // and OnAnimationFinish reads it later.
        if(status == Status.Standing)
        {
            ShiftDown();
        }
        else if(status == Status.PlayerWatch)
        {
            WalkInDirection(moveDirection);
        }
    }

    /* CALLBACK EVENTS */

    public void OnAnimationFrame(OTObject owner)
    {
        switch(_sprite.frameIndex)
        {
            case 43: case 49: //Boot step frames
            _sound.PlayGenericSound("Stomp");
            break;

            default:
            break;
        }
    }

    public void OnAnimationFinish(OTObject owner)
    {
        switch(status)
        {
            case Status.Wandering:
                // At the end of each walk cycle, a nearby player switches the bot to the waiting
                // loop; otherwise the walk replays.
                if (playerInVicinity)
                {
                    status = Status.PlayerWatch;
                    _sprite.PlayLoop("Waiting");
                }
                else if (moveDirection == Direction.Right)
                {
                    // Later cycles to the right play "Walk" backward; the first one, started by
                    // WalkInDirection, uses "WalkRight".
                    _sprite.PlayBackward("Walk");
                }
                else
                {
                    _sprite.PlayOnce("Walk");
                }
            break;

            case Status.ShiftingUp:
                // After the rise the legs become vulnerable and Standing starts; a pending willDie
                // fires now, and Die, finding Standing, plays "Death".
                _botLegs.Vulnerable = true;
                status = Status.Standing;
                _sprite.PlayLoop("Standing");

                if(willDie)
                {
                    Die();
                }
                else
                {
                    // Otherwise ShiftTimer lowers the bot after shiftUpTimer seconds if it is
                    // still standing.
                    StartCoroutine(ShiftTimer());
                }
            break;

            case Status.ShiftingDown:
                // After lowering, the bot walks on if the player has left, or else goes back to
                // watching.
                if (!playerInVicinity)
                {
                    WalkInDirection(moveDirection);
                }
                else
                {
                    _sprite.PlayLoop("Waiting");
                    status = Status.PlayerWatch;
                }
            break;

            case Status.Death:
                // Reached when a death animation ends; Die has already disabled the script.
                this.enabled = false;
            break;
        }
    }

    /* ENUMERATORS */

    IEnumerator AnimateSparks()
    {
        // Alternates the two sparks, each after a random delay between minSparkTime and
        // maxSparkTime. Sparks show only while Wandering or PlayerWatch, and the loop ends once
        // status is Death.
        while(status != Status.Death)
        {   
            yield return new WaitForSeconds(Random.Range(minSparkTime, maxSparkTime));
            if(status == Status.Wandering || status == Status.PlayerWatch) CreateSpark(spark1);

            yield return new WaitForSeconds(Random.Range(minSparkTime, maxSparkTime));
            if (status == Status.Wandering || status == Status.PlayerWatch) CreateSpark(spark2);

        }
    }

    IEnumerator ShiftTimer()
    {
        yield return new WaitForSeconds(shiftUpTimer);
        // Status is checked again because PlayerLeftRange may already have lowered the bot during
        // the wait.
        if (status == Status.Standing)
        {
            ShiftDown();
        }   
    }
}
