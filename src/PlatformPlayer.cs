/*
 * A Unity component that runs a platformer character: its health and temporary health, a
 * PlayerStatus state machine, facing, collider shape, an attack meter, ducking, jumps, flaps and
 * sliding on slopes. Input methods such as Jump, Launch, GroundAttack and BeginDuck change Status,
 * and UpdateStatus re-derives it from collision queries made through Handler. Every Status change
 * fires StatusChanged, reshapes the collider and sets StatusChangedThisFrame for one frame, which
 * several actions check to refuse a second change in the same frame. Timed actions run as
 * coroutines that each take a number from a shared counter, so only the latest run of each kind
 * acts when it wakes. Settings returns the storm override for the current storm state once Awake
 * has built the override map, and the base settings otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using InControl;

[RequireComponent(typeof(PlayerSounds))]
[RequireComponent(typeof(CollidableUtils))]
[RequireComponent(typeof(BoxCollider))]
public class PlatformPlayer : MonoBehaviour, ICollidable, IKillable {
	public delegate void PlayerEvent();

	/// <summary>
	/// deltaHealth is the new value minus the old, so it is negative on damage and positive on
	/// healing.
	/// </summary>
	public delegate void PlayerHealthChangedHandler (int deltaHealth);

	public event PlayerEvent OnDeath;
	public event PlayerHealthChangedHandler OnHealthChanged;
	public event PlayerHealthChangedHandler OnTemporaryHealthChanged;
	public event PlayerEvent OnLanded;
	public event PlayerEvent OnPlayerStarted;
	public event PlayerEvent OnAttackMakesContact;
	public event PlayerEvent FacingChanged;
	public event PlayerEvent StatusChanged;
	public event PlayerEvent Flapped;
	public event PlayerEvent AttackMeterFilled;

	[System.Serializable]
	public class ElementAssociation {
		public DamageElement element;
		public GameObject go;
	}

	public Vector2 velocity = Vector2.zero;

	/// <summary>
	/// Facing Left turns the whole transform 180 degrees about Y, which mirrors the sprite; Right
	/// restores the identity rotation.
	/// </summary>
	private static readonly IDictionary<PlayerDirection,Quaternion> facingRotations =
		new Dictionary<PlayerDirection, Quaternion>() {
			{PlayerDirection.Right, Quaternion.Euler(0, 0, 0)},
			{PlayerDirection.Left, Quaternion.Euler(0, 180, 0)},
		};

	public PlayerState State;
	/// <summary>
	/// Selects which entry of stormOverridesMap Settings returns; Against also makes Idle and
	/// BeginRun choose the storm statuses.
	/// </summary>
	public PlayerStormState storm;

	public ICollection<Platform> Platforms { get; private set; }
	public Rectangle BoundingBox { get; private set; }

	public Vector2 Position {
		get {
			return (Vector2)transform.position;
		}
		set {
			transform.position = new Vector3(value.x, value.y, depth);
		}
	}

	public bool Vulnerable { get; private set; }
	public CollisionHandler Handler { get; private set; }

	[SerializeField]
	private PlayerDirection _direction;
	public PlayerLocation Location { get; private set; }
	public bool AgainstEdge { get; private set; }
	public bool DidChangeDirection { get; private set; }
	public bool StatusChangedThisFrame { get; private set; }

	/// <summary>
	/// Searched by FindDeathPrefab on death; the first entry whose element matches the killing
	/// element is spawned.
	/// </summary>
	public ElementAssociation[] deathPrefabs;

	/// <summary>
	/// Values below zero are stored as 0, so setting -1 from 2 reports a change of -2. Die is
	/// called whenever the stored value is 0 after a set, even if it was already 0, and the rumble
	/// only fires on a decrease.
	/// </summary>
	public int Health {
		get { return _health; }
		set {
			// The change passed to listeners is _health - previousHealth.
			int previousHealth = _health;

			_health = Mathf.Max(value, 0);

			if (_health < previousHealth && UserPrefs.Boolean["Rumble"])
				InputManager.ActiveDevice.Vibrate(1.0f);

			if (_health != previousHealth && OnHealthChanged != null)
				OnHealthChanged(_health - previousHealth);

			if (_health == 0)
				Die(lastDamageElement);
		}
	}
	/// <summary>
	/// Clamped at 0 like Health, but reaching 0 never kills; Injure spends this pool before Health.
	/// </summary>
	public int TemporaryHealth {
		get { return _tempHealth; }
		set {
			int previousTempHealth = _tempHealth;

			_tempHealth = Mathf.Max(value, 0);

			if (_tempHealth != previousTempHealth && OnTemporaryHealthChanged != null)
				OnTemporaryHealthChanged(_tempHealth - previousTempHealth);
		}
	}

	public bool Infected { get { return _infected; } }

	private BoxCollider _boxCollider;
	private int _health;
	private int _tempHealth;
	/// <summary>
	/// Generation counter for InvulnerableCountdown: only the countdown started by the latest
	/// injury may make the player vulnerable again.
	/// </summary>
	private int _invulneraleCount;
	private CamGeneralSettings cameraSettings;
	/// <summary>
	/// Backing value for AttackMeter; writes through the property keep it between 0 and
	/// attack.chunks.
	/// </summary>
	public float _attackMeter;

	private PlayerSounds _playerSound;
	/// <summary>
	/// Generation counter shared by Duck and StopDuck; StopDuck bumps it so the running Duck sees
	/// its own number is no longer current.
	/// </summary>
	private int duckCount;

	public Texture2D infectTexture;

	private Vector3 colliderDefaultSize, colliderDefaultCenter;
	private PlatformLevel _level;
	private int _attackCount;
	private bool _landed;
	private double nextLaunchTime;
	/// <summary>
	/// Flaps used since the last landing; Launch allows at most fly.maxTaps, and setting Landed to
	/// true resets it.
	/// </summary>
	private int flapCount;
	/// <summary>
	/// Sliding platform under the player, kept so UpdateStatus can switch to Falling once the
	/// player passes its edge.
	/// </summary>
	private Platform slope;
	/// <summary>
	/// False while AttackCooldown waits for the meter to drain; ground and climb attacks, ground
	/// jumps, hang jumps and ducking all require it.
	/// </summary>
	private bool attackCooled;
	/// <summary>
	/// started becomes true one frame after the first status other than Idle or StormIdling;
	/// starting stops that start from being triggered twice.
	/// </summary>
	private bool started;
	private bool starting;
	private DamageElement lastDamageElement;
	/// <summary>
	/// Generation counter for RecycleAttack, so only the newest attack drains the meter.
	/// </summary>
	private int attackRecycles;

	/// <summary>
	/// Lets one air attack happen per airborne spell; only setting Landed to true re-arms it.
	/// </summary>
	private bool airAttackCooled = true;
	private bool _infected;

	public float depth = -1f;
	public int initialHealth = 2;
	public float invulnerableDuration = 3f;
	public float injuryBounceBack = 1f;

	/// <summary>
	/// Setting true always resets flapCount and airAttackCooled, but OnLanded fires only when the
	/// value actually changed from false.
	/// </summary>
	public bool Landed
	{
		get { return _landed; }
		set
		{
			var changed = (_landed != value);

			_landed = value;

			if (value)
			{
				flapCount = 0;
				airAttackCooled = true;

				if (changed && OnLanded != null)
					OnLanded();
			}
		}
	}

	[SerializeField]
	private PlayerStatus _status = PlayerStatus.Idle;

	/// <summary>
	/// The first non-idle status fires OnPlayerStarted once and schedules DelayStart. A real change
	/// then sets the one-frame flag, resizes the collider via UpdateCollider and fires
	/// StatusChanged; assigning the same status does none of these.
	/// </summary>
	public PlayerStatus Status
	{
		get { return _status; }
		set
		{
			var previousStatus = _status;

			_status = value;

			if (!started && !starting && _status != PlayerStatus.Idle && _status != PlayerStatus.StormIdling) {
				starting = true;
				StartCoroutine(DelayStart());

				if (OnPlayerStarted != null)
					OnPlayerStarted ();
			}

			if (_status != previousStatus)
			{
				StartCoroutine(DoStatusChangedThisFrame());
				UpdateCollider();

				if (StatusChanged != null)
					StatusChanged();
			}
		}
	}

	/// <summary>
	/// Only a real change rotates the transform, fires FacingChanged and starts
	/// BlockOnDirectionChange, which sets DidChangeDirection until the end of the frame and so
	/// blocks GroundAttack and most air attacks.
	/// </summary>
	public PlayerDirection Facing {
		get { return _direction; }
		set {
			PlayerDirection lastFacing = _direction;
			_direction = value;
			if(value != lastFacing) {
				transform.rotation = facingRotations[value];
				StartCoroutine(BlockOnDirectionChange());
				if(FacingChanged != null)
					FacingChanged();
			}
		}
	}

	/// <summary>
	/// The cooldown test uses the unclamped value, so any write reaching attack.chunks (3 by
	/// default) starts AttackCooldown.
	/// </summary>
	public float AttackMeter {
		get { return _attackMeter; }
		private set {
			_attackMeter = Mathf.Clamp(value, 0, Settings.attack.chunks);
			if(value >= Settings.attack.chunks)
				StartCoroutine(AttackCooldown());
		}
	}

	/// <summary>
	/// Base tuning used whenever storm has no entry in stormOverridesMap.
	/// </summary>
	[SerializeField]
	private CAndWSettings settings = new CAndWSettings() {
		movement = new CAndWSettings.BasicMovement() {
			runningSpeed = 3.0f,
			slidingSpeed = 4.0f,
			climbingSpeed = 3.0f,
			walkingSpeed = 1.0f
		},
		attack = new CAndWSettings.Attack() {
			speed = 7.0f,
			duration = 0.5f,
			chunks = 3,
			chunksEmptiedPerSecond = 0.5f
		},
		jump = new CAndWSettings.Jump() {
			minHeight = 2.5f,
			maxHeight = 4.5f,
			wallJumpHeight = 3.0f,
			hopHeight = 1.0f
		},
		fly = new CAndWSettings.Fly() {
			inAirLaunchHeight = 1.0f,
			maxTaps = 3
		},
		glide = new CAndWSettings.Glide() {
			maxHorizontalSpeed = 3.0f,
			horizontalAcceleration = 3.0f,
			maxFallingSpeed = 0.5f
		},
		duck = new CAndWSettings.Duck() {
			speed = 3.5f,
			maximumSpeed = 3.5f,
			minimumDuration = 0.5f,
			maxSpeedDuration = 0.5f,
			slowdownDuration = 1.0f,
			minimumSpeed = 2.5f
		},
		gravity = new CAndWSettings.Gravity() {
			acceleration = 9.8f,
			maxFallingSpeed = 8.0f
		},
		dive = new CAndWSettings.Dive() {
			speed = 10.0f
		}
	};

	[System.Serializable]
	public class StormMovementSetting {
		public PlayerStormState state;
		public CAndWSettings settings;
	}

	/// <summary>
	/// Per-storm tuning copied into stormOverridesMap in Awake; Against slows movement and With
	/// speeds it up. If two entries share a state, the later one wins.
	/// </summary>
	[SerializeField]
	private StormMovementSetting[] stormOverrides = new StormMovementSetting[] {
		new StormMovementSetting() {
			state = PlayerStormState.Against,
			settings = new CAndWSettings() {
				movement = new CAndWSettings.BasicMovement() {
					runningSpeed = 2.0f,
					slidingSpeed = 3.0f,
					climbingSpeed = 3.0f,
					walkingSpeed = 1.0f
				},
				attack = new CAndWSettings.Attack() {
					speed = 4.0f,
					duration = 0.5f,
					chunks = 3,
					chunksEmptiedPerSecond = 0.5f
				},
				jump = new CAndWSettings.Jump() {
					minHeight = 2.0f,
					maxHeight = 3.0f,
					wallJumpHeight = 2.5f,
					hopHeight = 0.5f
				},
				fly = new CAndWSettings.Fly() {
					inAirLaunchHeight = 1.0f,
					maxTaps = 1
				},
				glide = new CAndWSettings.Glide() {
					maxHorizontalSpeed = 2.0f,
					horizontalAcceleration = 2.0f,
					maxFallingSpeed = 0.4f
				},
				duck = new CAndWSettings.Duck() {
					speed = 3.0f,
					maximumSpeed = 3.0f,
					minimumDuration = 0.3f,
					maxSpeedDuration = 0.3f,
					slowdownDuration = 0.5f,
					minimumSpeed = 1.5f
				},
				gravity = new CAndWSettings.Gravity() {
					acceleration = 9.8f,
					maxFallingSpeed = 6.0f
				},
				dive = new CAndWSettings.Dive() {
					speed = 10.0f
				}
			}
		}, new StormMovementSetting() {
				state = PlayerStormState.With,
				settings = new CAndWSettings() {
					movement = new CAndWSettings.BasicMovement() {
						runningSpeed = 6.0f,
						slidingSpeed = 7.0f,
						climbingSpeed = 3.0f,
						walkingSpeed = 2.5f
					},
					attack = new CAndWSettings.Attack() {
						speed = 12.0f,
						duration = 0.5f,
						chunks = 3,
						chunksEmptiedPerSecond = 0.5f
					},
					jump = new CAndWSettings.Jump() {
						minHeight = 2.5f,
						maxHeight = 5.0f,
						wallJumpHeight = 3.0f,
						hopHeight = 1.0f
					},
					fly = new CAndWSettings.Fly() {
						inAirLaunchHeight = 1.5f,
						maxTaps = 1
					},
					glide = new CAndWSettings.Glide() {
						maxHorizontalSpeed = 4.0f,
						horizontalAcceleration = 3.0f,
						maxFallingSpeed = 0.5f
					},
					duck = new CAndWSettings.Duck() {
						speed = 7.0f,
						maximumSpeed = 7.0f,
						minimumDuration = 1.0f,
						maxSpeedDuration = 1.0f,
						slowdownDuration = 2.0f,
						minimumSpeed = 5.0f
					},
					gravity = new CAndWSettings.Gravity() {
						acceleration = 9.8f,
						maxFallingSpeed = 10.0f
					},
					dive = new CAndWSettings.Dive() {
						speed = 10.0f
					}
				}
			}
		};

	/// <summary>
	/// Filled only in Awake, so Settings returns the base settings until Awake has run.
	/// </summary>
	private Dictionary<PlayerStormState, CAndWSettings> stormOverridesMap =
		new Dictionary<PlayerStormState, CAndWSettings>();

	/// <summary>
	/// Returns the object itself, not a copy, so Duck's writes to duck.speed change whichever
	/// settings object is active at that moment.
	/// </summary>
	public CAndWSettings Settings {
		get {
			if (stormOverridesMap.ContainsKey(storm))
				return stormOverridesMap[storm];
			else
				return settings;
		}
	}

	/// <summary>
	/// Fraction of the standing collider height kept while ducking; it also sets how much headroom
	/// is needed to stand up again.
	/// </summary>
	public float duckRelativeHeight = 0.25f;

	/**
	 * Perform necessary initialization on this object at the opportune moment
	 */
	public void Awake () {
		Platforms = new HashSet<Platform>();
		// Runs through the Health setter, so OnHealthChanged fires here with the full starting
		// amount as a positive change.
		Health = initialHealth + GameProgress.instance.HeartsCollected;
		if (GameProgress.instance.IsPurchaseActive("ExtraHeart"))
			Health++;
		TemporaryHealth = 0;
		Vulnerable = true;
		Facing = PlayerDirection.Right;
		_invulneraleCount = 0;
		_boxCollider = GetComponentInChildren<BoxCollider>();
		BoundingBox = Rectangle.GetRectangle(_boxCollider);
		Handler = new CollisionHandler(this);
		// The leading slash makes Find look only at root-level objects; without the camera object,
		// injuries simply skip the shake.
		GameObject cameraController = GameObject.Find("/CamFollow");
		if (cameraController)
			cameraSettings = cameraController.GetComponent<CamGeneralSettings>();

		_playerSound = GetComponent<PlayerSounds>();


		duckCount = 0;
		// Default collider size and centre are saved before any status change so UpdateCollider
		// can always scale from the standing shape.
		colliderDefaultSize = _boxCollider.size;
		colliderDefaultCenter = _boxCollider.center;
		// The level object is required; HandlePlatformCollision resolves every touched platform
		// through it by GameObject name.
		_level = GameObject.FindWithTag("Level").GetComponent<PlatformLevel>();
		_attackCount = 0;
		_landed = true;
		nextLaunchTime = 0;
		flapCount = 0;
		DidChangeDirection = false;
		attackCooled = true;
		started = false;
		attackRecycles = 0;

		foreach (StormMovementSetting sms in stormOverrides)
			stormOverridesMap[sms.state] = sms.settings;
	}

	public void OnDrawGizmos () {
		Gizmos.color = Color.green;
		// Draws the current collider bounds, which change with Status through UpdateCollider.
		Gizmos.DrawWireCube(collider.bounds.center, collider.bounds.size);
	}

	/// <summary>
	/// Enter and Stay both forward to the same handler, so a slope already touched can still start
	/// a slide in a later frame.
	/// </summary>
	public void OnTriggerEnter (Collider other) {
		if (other.tag == "Platform")
			HandlePlatformCollision(other);
	}

	public void OnTriggerStay (Collider other) {
		if (other.CompareTag("Platform"))
			HandlePlatformCollision(other);
	}
	/**
	 * Reverse the x direction and update the sprite to represent this change.
	 */
	public void TurnAround () {
		switch (Facing) {
			case PlayerDirection.Left:
				Facing = PlayerDirection.Right;
				break;
			case PlayerDirection.Right:
				Facing = PlayerDirection.Left;
				break;
		}
	}
	public bool OnGround () {
		// Standing in quicksand counts as grounded whatever Location says.
		return (Location == PlayerLocation.OnGround || State == PlayerState.Quicksand);
	}
	public bool InAir () {
		return Location == PlayerLocation.InAir;
	}
	/*
	 * Update Location and Edge attributes based upon visible collisions
	 */
	public void UpdateLocation () {
		// Grounded only when the player is on top of a platform and not past its edge; standing
		// over the edge counts as InAir.
		if (Handler.OnTop() && !Handler.PastEdge())
			Location = PlayerLocation.OnGround;
		else
			Location = PlayerLocation.InAir;

		AgainstEdge = Handler.OnRightEdge() || Handler.OnLeftEdge();
	}

	public bool Jumping () {
		return Status == PlayerStatus.Jumping || Status == PlayerStatus.Hopping;
	}

	public bool CheckClimbing () {
		return Status == PlayerStatus.Climb || Status == PlayerStatus.CeilingClimbing;
	}

	public bool CheckAttacking () {
		return Status == PlayerStatus.Attacking || Status == PlayerStatus.VerticalClimbAttacking || Status == PlayerStatus.HorizontalClimbAttacking || Status == PlayerStatus.Diving;
	}

	public bool CheckFalling () {
		return Status == PlayerStatus.Falling || Status == PlayerStatus.FastFalling;
	}

	public bool IsRunning {
		get {
			return Status == PlayerStatus.Running || Status == PlayerStatus.StormWalking || PlayerStatus.QuicksandWalking == Status;
		}
	}

	public bool Idling {
		get {
			return Status == PlayerStatus.Idle || PlayerStatus.StormIdling == Status;
		}
	}

	/*
		1. determine status based on location
	*/
	public void UpdateStatus () {
		UpdateLocation();

		// Each branch below runs only if every earlier one failed, so a case placed lower, such as
		// starting to fall, never overrides a higher one like climbing.
		bool climbable = Handler.ClimbablePlatform();

		if (OnGround() && AgainstEdge && !climbable) {
			// The edge platform is looked up on the left first and then on the right. If the
			// player is not near its top, the player stops: Idle normally, or Walking while the
			// attack meter cools down.
			Platform edgePlatform = Handler.OnLeftEdgeOfPlatform() ?? Handler.AgainstRightEdgeOfPlatform();
			if (!Handler.NearTop(edgePlatform)) {
				if (attackCooled)
					Idle();
				else
					Status = PlayerStatus.Walking;
			}
		} else if (Status == PlayerStatus.Idle && storm == PlayerStormState.Against) {
			// Re-applies Idle so a plain Idle becomes StormIdling while the storm blows against
			// the player.
			Idle();
		} else if (Status == PlayerStatus.Rolling && OnGround()) {
			BeginRun();
		} else if (Handler.AboveTop() && Status == PlayerStatus.Climb) {
			// Climbing past the top of a wall turns into a roll over the edge.
			Landed = false;
			Status = PlayerStatus.Rolling;
		} else if (climbable && Status != PlayerStatus.VerticalClimbAttacking && !Handler.AboveTop()) {
			// A climb starts only when the player faces into the wall: facing Left while against a
			// right edge, or facing Right while against a left edge.
			if (Handler.OnRightEdge() && Facing == PlayerDirection.Left)
				Status = PlayerStatus.Climb;
			else if (Handler.OnLeftEdge() && Facing == PlayerDirection.Right)
				Status = PlayerStatus.Climb;
		} else if (OnGround() && !(State == PlayerState.Quicksand && Status == PlayerStatus.Flying) &&
		           !Jumping() && Status != PlayerStatus.Climb && !Idling && Status != PlayerStatus.Attacking &&
		           Status != PlayerStatus.Ducking) {
			// Landing from a dive becomes a roll; any other grounded status not excluded above
			// starts a run.
			if (Status == PlayerStatus.Diving) {
				Landed = true;
				Status = PlayerStatus.Rolling;
			} else
				BeginRun();
		} else if (Status == PlayerStatus.CeilingClimbing) {
			Platform ceilingPlatform = Handler.CeilingClimbablePlatform();
			// A ceiling climb ends in a fall when there is no ceiling above, when the player is
			// against an edge, or when the player has passed the ceiling's edge.
			if (ceilingPlatform == null || AgainstEdge || Handler.PastEdge(ceilingPlatform))
				Status = PlayerStatus.Falling;
		} else if (GameProgress.instance.IsLearned(CollectibleAbility.CeilingClimb) && !CheckAttacking() && Handler.CheckOnBottom() && Handler.CeilingClimbablePlatform() != null) {
			Status = PlayerStatus.CeilingClimbing;
		} else if (!Jumping() && !OnGround() && Status != PlayerStatus.Sliding && Status != PlayerStatus.Flying && 
		           Status != PlayerStatus.Glide && Status != PlayerStatus.Rolling && !CheckAttacking() &&
		           Status != PlayerStatus.Hanging && !CheckFalling() && Status != PlayerStatus.Diving) {
			// Walking off a platform in any ordinary status starts a fall and clears Landed.
			Landed = false;
			Status = PlayerStatus.Falling;
		} else if ((Jumping() || Status == PlayerStatus.Flying) && (velocity.y < 0)) {
			Status = PlayerStatus.Falling;
		} else if ((Jumping() || Status == PlayerStatus.Flying || Status == PlayerStatus.Falling) && Handler.CheckOnBottom()) {
			// Hitting a ceiling while rising turns the rise into a fall and cancels upward speed.
			Status = PlayerStatus.Falling;
			velocity.y = 0;
		} else if (Status == PlayerStatus.Sliding && slope != null && Handler.PastEdge(slope)) {
			Status = PlayerStatus.Falling;
			slope = null;
		}
	}

	public void UpdateBoundingBox () {
		BoundingBox.SetFromCollider(_boxCollider);
	}

	public void UpdateCollider () {
		// Width is read before reshaping so a wider new shape can be pushed out of walls below.
		float previousWidth = _boxCollider.bounds.size.x;
		switch (Status) {
			case PlayerStatus.Jumping:
			case PlayerStatus.Flying:
			case PlayerStatus.Falling:
			case PlayerStatus.Hanging:
			case PlayerStatus.Glide:
			case PlayerStatus.Hopping:
			case PlayerStatus.FastFalling:
			case PlayerStatus.Diving:
				_boxCollider.center = colliderDefaultCenter;
				_boxCollider.size = Vector3.Scale(colliderDefaultSize, new Vector3(0.5f, 1, 1));
				break;
			case PlayerStatus.Sliding:
				_boxCollider.center = colliderDefaultCenter;
				_boxCollider.size = Vector3.Scale(colliderDefaultSize, new Vector3(0.15f, 1, 1));
				break;
			case PlayerStatus.Ducking:
				// The centre drops by half the lost height so the feet stay put; a default height
				// of 2 with 0.25 gives height 0.5 and a centre 0.75 lower, so the bottom stays 1
				// below the old centre.
				_boxCollider.center = colliderDefaultCenter - new Vector3(0f, 0.5f * colliderDefaultSize.y * (1 - duckRelativeHeight), 0f);
				_boxCollider.size = Vector3.Scale(colliderDefaultSize, new Vector3(1, duckRelativeHeight, 1));
				break;
			default:
				// default pose
				_boxCollider.center = colliderDefaultCenter;
				_boxCollider.size = colliderDefaultSize;
				break;
		}

		UpdateBoundingBox();

		// Only widening can push into a wall. Left clearance is checked first and the player moves
		// right by the shortfall; the right side is checked only when the left is clear.
		if (_boxCollider.bounds.size.x > previousWidth) {
			float halfWidth = _boxCollider.bounds.size.x / 2;

			float clearance = Handler.RaycastGetHroizontalClearanceFromMiddle(halfWidth, PlayerDirection.Left);
			if (clearance < halfWidth) {
				Handler.ApplyMovement(new Vector2(halfWidth - clearance, 0));
				UpdateBoundingBox();
			} else {
				clearance = Handler.RaycastGetHroizontalClearanceFromMiddle(halfWidth, PlayerDirection.Right);
				if (clearance < halfWidth) {
					Handler.ApplyMovement(new Vector2(clearance - halfWidth ,0));
					UpdateBoundingBox();
				}
			}
		}
	}

	public void GroundAttack (PlayerDirection direction) {
		// Ground attacks need ground outside quicksand and a cooled meter. They are refused in the
		// very first status-change frame before start, and in any frame where facing changed.
		if (State == PlayerState.Quicksand || !OnGround() || !attackCooled)
			return;
		if (!started && StatusChangedThisFrame)
			return;
		if (DidChangeDirection)
			return;

		// From a duck the attack is allowed only with room to stand: the gap between standing and
		// ducking height, in world units.
		bool canAttack = IsRunning ||
			(Status == PlayerStatus.Ducking &&
			 Handler.RaycastCheckClearanceAbove((colliderDefaultSize.y - colliderDefaultSize.y * duckRelativeHeight) * transform.lossyScale.y));

		if (canAttack) {
			Facing = direction;
			// RecycleAttack fills the meter and Attack sets the status; both must start, or the
			// meter would not rise with each attack.
			StartCoroutine(RecycleAttack());
			StartCoroutine(Attack());
		}
	}

	public void GroundAttack () {
		GroundAttack(Facing);
	}

	public void AirAttack (PlayerDirection direction) {
		if (State == PlayerState.Quicksand)
			return;

		// A dive allows one air attack in any direction, turning first if needed; otherwise the
		// player must already face the requested direction.
		if (Status == PlayerStatus.Diving && airAttackCooled) {
			if (Facing != direction)
				Facing = direction;
			airAttackCooled = false;
			if (Flapped != null)
				Flapped();
			StartCoroutine(Attack());
		} else if (InAir() && airAttackCooled && !DidChangeDirection && Status != PlayerStatus.Sliding &&
		           Status != PlayerStatus.Hanging && Status != PlayerStatus.Climb && Status != PlayerStatus.CeilingClimbing &&
		           Status != PlayerStatus.HorizontalClimbAttacking && Facing == direction) {
			airAttackCooled = false;
			if (Flapped != null)
				Flapped();
			StartCoroutine(Attack());
		}
	}

	public void AirAttack () {
		AirAttack(Facing);
	}

	public void VerticalClimbAttack () {
		if (Status == PlayerStatus.Climb && attackCooled) {
			StartCoroutine(RecycleAttack());
			StartCoroutine(DoVerticalClimbAttack());
		}
	}

	public void HorizontalClimbAttack () {
		if (Status == PlayerStatus.CeilingClimbing && attackCooled) {
			StartCoroutine(RecycleAttack());
			StartCoroutine(DoHorizontalClimbAttack());
		}
	}

	/// <summary>
	/// Attacks end by returning to the status they came from; on the ground this goes through
	/// BeginRun, and any other status is left alone.
	/// </summary>
	public void StopAttack () {
		switch (Status) {
			case PlayerStatus.Attacking:
				switch (Location) {
					case PlayerLocation.OnGround:
						BeginRun();
						break;
					case PlayerLocation.InAir:
						Status = PlayerStatus.Falling;
						break;
				}
				break;
			case PlayerStatus.VerticalClimbAttacking:
				Status = PlayerStatus.Climb;
				break;
			case PlayerStatus.HorizontalClimbAttacking:
				Status = PlayerStatus.CeilingClimbing;
				break;
		}
	}

	public void BeginDuck () {
		// Ducking needs ground, a cooled meter, no quicksand and no duck already running.
		if (OnGround() && Status != PlayerStatus.Ducking && attackCooled && State != PlayerState.Quicksand)
			StartCoroutine(Duck());
	}

	public void StopDuck () {
		// Only bumps the counter; the running Duck notices on its next check and ends once there
		// is headroom.
		duckCount++;
	}

	public void BeginRun () {
		if (!OnGround())
			return;

		// Order sets priority: a cooling meter forces Walking even in a storm or quicksand, then
		// storm, then quicksand, then a normal run.
		if (!attackCooled) {
			Status = PlayerStatus.Walking;
		} else if (storm == PlayerStormState.Against) {
			if (Status != PlayerStatus.StormWalking)
				Status = PlayerStatus.StormWalking;
		} else if (State == PlayerState.Quicksand) {
			Status = PlayerStatus.QuicksandWalking;
		} else if (Status != PlayerStatus.Running) {
			Status = PlayerStatus.Running;
		}
	}

	public void Hop () {
		// Hops start only from Running or Idle; other statuses ignore the call.
		switch (Status) {
			case PlayerStatus.Running:
			case PlayerStatus.Idle:
				Landed = false;
				velocity.y = (float)Settings.HopVerticalLaunchSpeed;
				Status = PlayerStatus.Hopping;
				_playerSound.PlaySound(_playerSound.jump);
				break;
		}
	}

	public void Jump () {
		// Jump chooses by status: an attack on the ground becomes a ground jump and an attack in
		// the air a flap. Ground statuses jump only after started, climbing or hanging jumps off
		// the wall, and ducking jumps only with headroom.
		switch (Status) {
			case PlayerStatus.Attacking:
				if (OnGround())
					GroundJump();
				else
					Launch();
				break;
			case PlayerStatus.Running:
			case PlayerStatus.Idle:
			case PlayerStatus.Sliding:
			case PlayerStatus.Rolling:
			case PlayerStatus.Walking:
			case PlayerStatus.StormWalking:
			case PlayerStatus.QuicksandWalking:
				if (started)
					GroundJump();
				break;
			case PlayerStatus.Hanging:
			case PlayerStatus.Climb:
				HangJump();
				break;
			case PlayerStatus.Ducking:
				if (Handler.RaycastCheckClearanceAbove((colliderDefaultSize.y - colliderDefaultSize.y * duckRelativeHeight) * transform.lossyScale.y))
					GroundJump();
				break;
		}
	}

	public void Launch () {
		// Refused in a frame where status already changed and until FlapTime has passed since the
		// last flap.
		if (StatusChangedThisFrame || Time.time <= nextLaunchTime)
			return;

		bool canLaunch = CheckFalling() || Status == PlayerStatus.Jumping || Status == PlayerStatus.Diving ||
			(Status == PlayerStatus.Attacking && InAir());
		if (!canLaunch)
			return;

		if (Landed)
			Landed = false;

		// With base settings three flaps are allowed per airborne spell; both storm overrides
		// allow one.
		if (flapCount < Settings.fly.maxTaps) {
			nextLaunchTime = Time.time + Settings.FlapTime;
			Status = PlayerStatus.Flying;
			velocity.y = (float)Settings.FlapLaunchSpeed;
			flapCount++;
			_playerSound.PlaySound(_playerSound.flutter);
			if (Flapped != null)
				Flapped();
		}
	}

	public void BeginGlide () {
		if (Status == PlayerStatus.Falling)
			Status = PlayerStatus.Glide;
	}

	public void StopGlide () {
		if (Status == PlayerStatus.Glide)
			Status = PlayerStatus.Falling;
	}

	public void Fall () {
		// A rising or diving player first becomes Falling, and the next test then turns that into
		// FastFalling, so one call while jumping goes straight to a fast fall.
		if (Jumping() || Status == PlayerStatus.Flying || Status == PlayerStatus.Diving)
			Status = PlayerStatus.Falling;

		if (Status == PlayerStatus.Falling) {
			Status = PlayerStatus.FastFalling;
			_playerSound.PlaySound(_playerSound.flutter);
			if (Flapped != null)
				Flapped();
		} else if (Status == PlayerStatus.Climb || Status == PlayerStatus.Hanging) {
			Status = PlayerStatus.Falling;
			TurnAround();
		} else if (Status == PlayerStatus.CeilingClimbing) {
			Status = PlayerStatus.Falling;
		}
	}

	public void Dive () {
		// Because Fall changes status, calling Dive in the same frame as Fall does nothing; it
		// must come at least a frame later.
		if (!StatusChangedThisFrame && Status == PlayerStatus.FastFalling) {
			Status = PlayerStatus.Diving;
			_playerSound.PlaySound(_playerSound.flutter);
			if (Flapped != null)
				Flapped();
		}
	}

	public void Idle () {
		if (storm == PlayerStormState.Against)
			Status = PlayerStatus.StormIdling;
		else
			Status = PlayerStatus.Idle;
	}

	public void Die () {
		Die(DamageElement.Normal);
	}

	public void Die (DamageElement element) {
		// Death needs both pools empty; otherwise the else branch drains them and the Health
		// setter calls back in here.
		if (Health == 0 && TemporaryHealth == 0) {
			GameObject deathPrefab = FindDeathPrefab(element);
			if (deathPrefab != null)
				Instantiate(deathPrefab, BoundingBox.Center, Quaternion.identity);

			if (OnDeath != null)
				OnDeath();

			Destroy(gameObject);
		} else {
			// Temporary health is cleared first so the re-entrant Die call sees both at zero; the
			// element is kept for that call's death prefab.
			lastDamageElement = element;
			TemporaryHealth = 0;
			Health = 0;
		}
	}

	public void Injure (DamageElement element = DamageElement.Normal) {
		if (!Vulnerable)
			return;

		// Being hit ends a dive.
		if (Status == PlayerStatus.Diving)
			Status = PlayerStatus.Falling;

		lastDamageElement = element;
		// Starts invulnerability before health changes, so damage taken in the rest of
		// invulnerableDuration is ignored.
		StartCoroutine(InvulnerableCountdown());

		if (cameraSettings)
			cameraSettings.StartCamShake(0.004f, -0.15f, 0.15f, 0.5f);

		// Temporary health absorbs one hit at a time before real health is touched; reaching 0
		// Health kills through the setter.
		if (TemporaryHealth > 0)
			TemporaryHealth--;
		else
			Health--;

		// After a fatal hit Health is 0, so no hurt sound plays.
		if (Health > 0)
			_playerSound.PlayRandomSound(new AudioClip[] { _playerSound.hurt, _playerSound.hurt2 });
	}

	public void Infect () {
		// Only the first call adds a PlayerInfection; repeat calls do nothing while infected.
		if (!_infected) {
			_infected = true;
			gameObject.AddComponent<PlayerInfection>();
		}
	}

	public void Uninfect () {
		if (_infected) {
			// Every PlayerInfection on the object is told to remove itself, not just one.
			foreach (PlayerInfection infection in GetComponents<PlayerInfection>())
				infection.RemoveInfect();
			_infected = false;
		}
	}

	public void ApplyForce (Vector2 force) {
		velocity += force;
	}

	public void AttackMadeContact () {
		if (Status == PlayerStatus.Diving)
			Status = PlayerStatus.FastFalling;

		if (OnAttackMakesContact != null)
			OnAttackMakesContact();
	}

	private IEnumerator InvulnerableCountdown () {
		Vulnerable = false;
		// Example: hits at 0 s and 2 s with a 3 s duration; the first countdown wakes at 3 s with
		// a stale number and does nothing, so vulnerability returns at 5 s.
		int count = ++_invulneraleCount;
		yield return new WaitForSeconds(invulnerableDuration);
		if (count == _invulneraleCount)
			Vulnerable = true;
	}

	private void HandlePlatformCollision (Collider other) {
		// Only sliding platforms matter, and never while already sliding, in a frame where status
		// changed, or while standing near the platform's top.
		Platform platform = _level.GetPlatformByName(other.gameObject.name);
		if (!platform.IsSliding() || Status == PlayerStatus.Sliding || StatusChangedThisFrame)
			return;
		if (OnGround() && Handler.NearTop(platform))
			return;

		switch (platform.SlopeDirection) {
			case PlayerDirection.Right:
				Facing = PlayerDirection.Right;
				break;
			case PlayerDirection.Left:
				Facing = PlayerDirection.Left;
				break;
		}

		if (!OnGround()) {
			Status = PlayerStatus.Sliding;
			slope = platform;

			// The trailing lower corner is chosen: bottom-left when the slope runs right,
			// bottom-right when it runs left.
			Vector2 corner = platform.SlopeDirection == PlayerDirection.Right ? BoundingBox.BottomLeft : BoundingBox.BottomRight;
			Vector2 normal = other.transform.rotation * Vector3.up;
			Ray ray = new Ray(corner + normal, -normal);
			RaycastHit hit;

			// The ray starts one normal-length above the corner and points into the slope for 2
			// units; a hit snaps the corner onto the surface, and a miss drops the player into a
			// fall.
			if (other.Raycast(ray, out hit, 2f))
				Handler.ApplyMovement((Vector2)hit.point - corner);
			else
				Status = PlayerStatus.Falling;
		}
	}

	private IEnumerator Roll (Collider other) {
		// Rolls for half a second and then runs, unless something else changed the status
		// meanwhile.
		Status = PlayerStatus.Rolling;
		yield return new WaitForSeconds(0.5f);
		if (Status == PlayerStatus.Rolling)
			BeginRun();
	}

	private IEnumerator Attack () {
		// A later attack bumps the counter, so only the newest attack's timer calls StopAttack.
		int count = ++_attackCount;
		Status = PlayerStatus.Attacking;
		_playerSound.PlaySound(_playerSound.attack);
		yield return new WaitForSeconds(Settings.attack.duration);
		if (count == _attackCount)
			StopAttack();
	}

	private IEnumerator AttackCooldown () {
		_playerSound.PlaySound(_playerSound.cooldown);
		if (AttackMeterFilled != null)
			AttackMeterFilled();

		// Attacks stay locked until the meter drains below full by one chunk; with 3 chunks it
		// waits for a value of 2 or less.
		attackCooled = false;
		while (AttackMeter > Settings.attack.chunks - 1)
			yield return null;
		attackCooled = true;

		// Walking was only the forced pace while cooling, so the player goes back to a normal run.
		if (Status == PlayerStatus.Walking)
			BeginRun();
	}

	private IEnumerator DoVerticalClimbAttack () {
		// Same timing as Attack, with the climbing attack status so StopAttack returns the player
		// to Climb.
		int count = ++_attackCount;
		Status = PlayerStatus.VerticalClimbAttacking;
		_playerSound.PlaySound(_playerSound.attack);
		yield return new WaitForSeconds(Settings.attack.duration);
		if (count == _attackCount)
			StopAttack();
	}

	private IEnumerator DoHorizontalClimbAttack () {
		// Same timing as Attack, with the ceiling attack status so StopAttack returns the player
		// to CeilingClimbing.
		int count = ++_attackCount;
		Status = PlayerStatus.HorizontalClimbAttacking;
		_playerSound.PlaySound(_playerSound.attack);
		yield return new WaitForSeconds(Settings.attack.duration);
		if (count == _attackCount)
			StopAttack();
	}

	private IEnumerator Duck () {
		Status = PlayerStatus.Ducking;
		// Each duck starts at full speed; this writes into the active settings object, so it also
		// changes what Settings.duck.speed reads elsewhere.
		Settings.duck.speed = Settings.duck.maximumSpeed;
		int count = ++duckCount;
		yield return new WaitForSeconds(Settings.duck.minimumDuration);

		if (Status != PlayerStatus.Ducking)
			yield break;

		float startAt = Time.time;
		// Keeps ducking while the button is held or the ceiling is too low. Speed eases from
		// maximum to minimum over slowdownDuration; with base settings it goes from 3.5 to 2.5
		// over 1 s and then stays at 2.5.
		while (!Handler.RaycastCheckClearanceAbove((colliderDefaultSize.y - colliderDefaultSize.y * duckRelativeHeight) * transform.lossyScale.y) ||
		       count == duckCount) {
			float progress = Mathf.Clamp01((Time.time - startAt) / Settings.duck.slowdownDuration);
			Settings.duck.speed = Mathf.Lerp(Settings.duck.maximumSpeed, Settings.duck.minimumSpeed, Easing.Linear.easeInOut(progress));
			yield return new WaitForFixedUpdate();
		}

		if (Status == PlayerStatus.Ducking)
			BeginRun();
	}

	private void GroundJump () {
		// StopAttack runs first so an attack does not outlive the jump; the new status set below
		// then overrides whatever it chose.
		if (!attackCooled)
			return;

		Landed = false;
		StopAttack();

		// Quicksand turns the jump into a flap-strength rise in Flying status.
		if (State == PlayerState.Quicksand) {
			velocity.y = (float)Settings.FlapLaunchSpeed;
			Status = PlayerStatus.Flying;
		} else {
			velocity.y = (float)Settings.GroundJumpVerticalLaunchSpeed;
			Status = PlayerStatus.Jumping;
		}

		_playerSound.PlaySound(_playerSound.jump);
	}

	public void HangJump (PlayerDirection direction) {
		// Jumps off the wall facing the given direction, only while climbing or hanging with a
		// cooled meter.
		if (attackCooled && (Status == PlayerStatus.Climb || Status == PlayerStatus.Hanging)) {
			Landed = false;
			Status = PlayerStatus.Jumping;
			Facing = direction;
			velocity.y = (float)Settings.WallJumpVerticalLaunchSpeed;
			_playerSound.PlaySound(_playerSound.climbJump);
		}
	}

	public void HangJump () {
		// Jumps away from the wall by facing opposite to the current direction.
		switch (Facing) {
			case PlayerDirection.Left:
				HangJump(PlayerDirection.Right);
				break;
			case PlayerDirection.Right:
				HangJump(PlayerDirection.Left);
				break;
		}
	}

	private IEnumerator BlockOnDirectionChange () {
		// Cleared at the end of the frame, so checks later in the same frame still see the turn.
		DidChangeDirection = true;
		yield return new WaitForEndOfFrame();
		DidChangeDirection = false;
	}

	private IEnumerator DoStatusChangedThisFrame () {
		// Yielding null resumes on the next frame, so the flag covers the rest of this frame and
		// stops chained changes such as Fall followed by Dive.
		StatusChangedThisFrame = true;
		yield return null;
		StatusChangedThisFrame = false;
	}

	private IEnumerator DelayStart () {
		// Waiting until the end of the frame means the input that started play cannot also trigger
		// a ground jump in that frame.
		yield return new WaitForEndOfFrame();
		started = true;
	}

	private GameObject FindDeathPrefab (DamageElement element) {
		// Returns the first matching entry, or null when none matches, in which case Die spawns
		// nothing.
		foreach (ElementAssociation association in deathPrefabs) {
			if (association.element == element)
				return association.go;
		}
		return null;
	}

	private IEnumerator RecycleAttack () {
		int count = ++attackRecycles;
		// Rounds up after adding one, so a partly drained meter refills to the next whole chunk;
		// 0.4 becomes 2, and 2 becomes 3, which starts the cooldown.
		AttackMeter = Mathf.Ceil(AttackMeter + 1f);
		yield return new WaitForSeconds(Settings.attack.duration);
		// Draining starts after the attack duration and only while this is the newest attack; with
		// 0.5 per second, one chunk takes 2 s to empty.
		while (count == attackRecycles && AttackMeter > 0f) {
			AttackMeter -= Settings.attack.chunksEmptiedPerSecond * Time.deltaTime;
			yield return null;
		}
	}

}
