/*
 * Drives a companion animal that waits, caged or sitting, until collected, then flies after the
 * player, chases orbs and enemies through helper components, and is dragged away when the darkness
 * reaches it. Each frame in the Fly status, Update picks a target point in UpdateTargetObject,
 * steers velocity toward it in UpdateMovement, then flips and tilts the sprite in UpdateFacing. A
 * child detector trigger forwards its contacts to the Detector callbacks. status selects the
 * behaviour, moveStatus selects the steering mode, and collectedActivated makes CollectAnimal run
 * once. Die and StopDeath switch into and out of the pulled state, and OnDeath fires just before
 * the object is destroyed.
 */
using UnityEngine;

/// <summary>
/// Base class for all animals in the game
/// </summary>
[RequireComponent(typeof(PlatformSound))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
public class AnimalBase : MonoBehaviour, IKillable {

	
	/// <summary>
	/// Start derives uncaged from whether this is assigned, and CollectAnimal clears it.
	/// </summary>
	public GameObject Cage;
	public AnimalDirection direction = AnimalDirection.Right;
	public AnimalSkin animalSkin;
	public AnimalStatus status;
	public AnimalMovement moveStatus;
	/// <summary>
	/// Tuning defaults for a new instance; UpdateMovement, UpdateTargetObject and UpdateFacing read
	/// these groups, and serialized inspector values replace them.
	/// </summary>
	public AnimalSettings settings = new AnimalSettings{
		movement = new AnimalSettings.MovementSettings{
			topSpeed = 6.0f,
			topPullSpeed = 3.0f,
			minSpeed = 1.0f,
			minSpeedRequired = 0.05f,
			topAccel = 7.0f,
			topDecel = 10.0f,
			velThreshold = 0.1f,
			desiredVelThreshold = 0.1f,
			followAccel = 3.0f,
			followDecel = 9.0f,
			directionChangeThreshold = 0.25f
		},
		distanceChecks = new AnimalSettings.DistanceChecks{
			returnCheckX = 1f,
			returnCheckY = 1.2f,
			followCheckX = 0.5f,
			followCheckY = 0.7f
		},
		offsets = new AnimalSettings.PositionOffsets{
			offsetX = 0.5f,
			offsetY = 0.4f,
			idleOffsetX = 0.5f,
			idleOffsetY = 0.4f,
			duckOffsetX = 0.5f,
			duckOffsetY = 0.1f,
			airOffsetX = 0.3f,
			airOffsetY = -0.2f
		},
		rotation = new AnimalSettings.RotationSettings{
			maxRotation = 40.0f,
			minRotationSpeed = 0.1f,
			maxRotationSpeed = 4.0f
		}
	};
	/// <summary>
	/// What the animal steers toward: the player while following, or an enemy set by
	/// AnimalEnemyAttack; null makes UpdateTargetObject fall back to the player.
	/// </summary>
	public Transform targetTransform;

	protected PlatformPlayer _player;
	protected OTAnimatingSprite _sprite;
	protected PlatformSound _sounds;

	protected TheDarkness _darkness;
	/// <summary>
	/// Units per second, added to the transform position by hand each frame.
	/// </summary>
	public Vector2 velocity;
	/// <summary>
	/// World point written by UpdateTargetObject each Fly frame and read by UpdateMovement.
	/// </summary>
	public Vector2 targetPosition;
	protected float currentRotation;
	protected AnimalDetector _detector;
	protected AnimalOrbCollect _orbCollect;
	protected AnimalEnemyAttack _enemyAttack;
	/// <summary>
	/// Set once by CollectAnimal; it keeps CollectAnimal from running twice and is required for the
	/// escape check in the Death branch of Update.
	/// </summary>
	protected bool collectedActivated;

	/// <summary>
	/// Die does nothing while this is false, so a caged animal cannot be pulled.
	/// </summary>
	public bool uncaged = true;
	
	public string collectHint = string.Empty;
	public string babyBookName = string.Empty;

	public delegate void AnimalEvent(AnimalBase animal);

	public event AnimalEvent OnCollected;
	public event AnimalEvent OnDeath;

	/// <summary>
	/// Cleared while the animal is pulled, which keeps Update from calling Die again; enemy attacks
	/// also skip any IKillable whose flag is false.
	/// </summary>
	public bool Vulnerable { get; set; }


	private void OnDrawGizmosSelected()
	{
		if (status == AnimalStatus.Fly && targetTransform != null)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position, targetPosition);
		}
	}

	/// <summary>
	/// Caches components: a scene object tagged Player and a child named Detector must exist here,
	/// while the darkness and the attack and orb helpers may be absent and are null-checked later.
	/// </summary>
	protected virtual void Awake()
	{
		_sprite = transform.GetComponentInChildren<OTAnimatingSprite>();
		_player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
		// Routes the end of each animation to OnAnimationFinish so a one-shot animation can give
		// way to the looping one.
		_sprite.onAnimationFinish = OnAnimationFinish;
		_sounds = GetComponent<PlatformSound>();


		GameObject darknessObject = GameObject.FindGameObjectWithTag ("TheDarkness");
		if (darknessObject != null) {
			_darkness = darknessObject.GetComponent<TheDarkness>();
		}

		_detector = transform.FindChild("Detector").GetComponent<AnimalDetector>();
		_orbCollect = GetComponent<AnimalOrbCollect>();
		_enemyAttack = GetComponent<AnimalEnemyAttack>();
		Vulnerable = true;
		targetTransform = null;
	}

	/// <summary>
	/// The initial facing mirrors the sprite's flip state as set up in the scene.
	/// </summary>
	protected virtual void Start ()
	{
		
		if(!_sprite.flipHorizontal){
			direction = AnimalDirection.Right;
		}
		else{
			direction = AnimalDirection.Left;
		}

		if (Cage==null) {
			uncaged = true;
		}
		else {
			uncaged = false;
		}


		// Subscribed before the CollectAnimal call below, so an animal collected in Start also
		// shows its hint.
		if (!string.IsNullOrEmpty (collectHint)) {
			OnCollected += delegate(AnimalBase animal) {
				GameObject.FindWithTag ("Level").GetComponent<PlatformMenu> ().ShowTip (collectHint, 3f);
			};
		}


		// Animals without AnimalSitting are collected at once; sitting ones wait until something
		// else calls CollectAnimal.
		if(GetComponent<AnimalSitting>() == null){
			CollectAnimal();
		}
		PlayAnimation();
	}

	protected virtual void Update ()
	{
		

		// Within one unit of the darkness on x the pull starts; the status and Vulnerable checks
		// keep Die from being re-entered.
		if ((_darkness != null) && status != AnimalStatus.Death && Vulnerable) {
			if(Mathf.Abs(transform.position.x - _darkness.transform.position.x) < 1f){
				Die();
			}
		}

		switch (status) {
		case AnimalStatus.Fly:
			UpdateTargetObject ();
			UpdateMovement ();
			UpdateFacing ();
			break;
		case AnimalStatus.Death:
			// Pulled state: vertical speed decays toward zero at followAccel per second and snaps
			// to zero under 0.1, while horizontal speed grows negative until its size reaches
			// topPullSpeed. With defaults at 50 frames per second, x drops by 0.06 per frame and
			// reaches -3 after about one second.
			float dAccel = settings.movement.followAccel * Time.deltaTime;
			if(velocity.y > 0){
					velocity.y -= dAccel;
			}
			else if(velocity.y < 0){
				velocity.y += dAccel;
			}
			
			if(Mathf.Abs(velocity.y) < .1f){
				velocity.y = 0;
			}
			
			if(Mathf.Abs(velocity.x) < settings.movement.topPullSpeed){
				velocity.x -= dAccel;
			}
			transform.position = new Vector2 (transform.position.x + velocity.x * Time.deltaTime,
			                                  transform.position.y + velocity.y * Time.deltaTime);
			if(_darkness != null){
				// Once the darkness is more than 2.5 units past the animal on x, the animal is
				// gone: subscribers hear OnDeath and the object is destroyed.
				if(_darkness.transform.position.x - transform.position.x > 2.5f){
					collider.enabled = false;
					if (OnDeath != null) 
					{
						OnDeath (this);
					}
					Destroy(gameObject);
					break;
				}
			}

			// A collected animal that ends up more than 1.1 units on the positive-x side of the
			// darkness escapes the pull.
			if(_darkness != null && collectedActivated){
				if(transform.position.x  - _darkness.transform.position.x > 1.1f){
					StopDeath();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Computes targetPosition: while following or returning, it is an offset from the target
	/// chosen by the player's pose; otherwise it is the target's own position.
	/// </summary>
	protected virtual void UpdateTargetObject(){
		// Adjust detection distance based on player speed
		_detector.AdjustDistance();

		// if there is no target, go back to following the player
		if (targetTransform == null){
			moveStatus = AnimalMovement.Following;
			_sprite.PlayLoop("Fly");

			ResetTargetObject();
		}
		// if the target is an orb
		else if (targetTransform.CompareTag("Orb")){
			if(_orbCollect != null){
				_orbCollect.orbCheck(targetTransform.GetComponent<Orb>());
			}
		}

		if(_player != null){
			if(moveStatus == AnimalMovement.Following || moveStatus == AnimalMovement.Returning){
				
				float x = 0;
				float y = 0;
				

				// With defaults, ducking keeps the animal 0.5 back and 0.1 up, while in the air it
				// sits 0.3 back and 0.2 below.
				switch(_player.Status){
				case PlayerStatus.Idle: case PlayerStatus.StormIdling:
					x = settings.offsets.idleOffsetX;
					y = settings.offsets.idleOffsetY;
					break;
				case PlayerStatus.Ducking:
					x = settings.offsets.duckOffsetX;
					y = settings.offsets.duckOffsetY;
					break;
				case PlayerStatus.Jumping:case PlayerStatus.Flying: case PlayerStatus.Falling: case PlayerStatus.FastFalling:
					x = settings.offsets.airOffsetX;
					y = settings.offsets.airOffsetY;
					break;
				default:
					x = settings.offsets.offsetX;
					y = settings.offsets.offsetY;
					break;
				}
				
				
				// The x offset goes against the player's facing so the animal trails behind; for
				// any other facing value, targetPosition keeps its previous value.
				switch(_player.Facing){
					case PlayerDirection.Left:
						targetPosition = new Vector2(targetTransform.position.x + x, targetTransform.position.y + y);
						break;
					case PlayerDirection.Right:
						targetPosition = new Vector2(targetTransform.position.x - x, targetTransform.position.y + y);
						break;
				}
				return;
			}
		}
		
		// When Obtaining, or when there is no player, the animal heads straight for the target
		// itself.
		targetPosition = targetTransform.position;
	}

	/// <summary>
	/// Without a player the animal targets itself, which keeps targetTransform non-null.
	/// </summary>
	public void ResetTargetObject(){
		if(_player != null){
			targetTransform = _player.transform;
		}
		else{
			targetTransform = transform;
		}
	}
	
	/// <summary>
	/// Turns the unit direction to targetPosition into a desired velocity per axis, clamps it to
	/// topSpeed, then moves velocity toward it within the acceleration limits and integrates the
	/// position.
	/// </summary>
	protected virtual void UpdateMovement(){
		AnimalSettings.MovementSettings setting = settings.movement;
		
		Vector2 direct = new Vector2(targetPosition.x - transform.position.x,
		                             targetPosition.y - transform.position.y);
		direct /= direct.magnitude;

		Vector2 accel = new Vector2(setting.topAccel, setting.topAccel);
		Vector2 decel = new Vector2(setting.topDecel, setting.topDecel);

		switch(moveStatus){
		case AnimalMovement.Following:
			
			// Near the target the desired speed follows the player's speed so the animal keeps
			// pace. Under minSpeedRequired in size it stops; up to minSpeed it is raised to minSpeed,
			// keeping its sign; within desiredVelThreshold of the player's speed it takes that speed
			// exactly.
			if(Mathf.Abs(transform.position.x - targetPosition.x) < settings.distanceChecks.returnCheckX){
				// Example with defaults: direction x 0.8 times player speed 0.5 gives 0.4, which
				// is raised to minSpeed 1.0; that differs from 0.5 by more than 0.1, so 1.0 stays
				// as the desired speed.
				direct.x *= Mathf.Abs(_player.velocity.x);
				if(Mathf.Abs(direct.x) < setting.minSpeed){
					if(Mathf.Abs(direct.x) < setting.minSpeedRequired){
						direct.x = 0;
					}
					else{
						direct.x = Mathf.Sign(direct.x) * setting.minSpeed;
					}
				}
				if(Mathf.Abs(direct.x - _player.velocity.x) < setting.desiredVelThreshold){
					direct.x = _player.velocity.x;
				}
				accel.x = setting.followAccel;
				decel.x = setting.followDecel;
			} else {
				// Drifting past returnCheckX switches the mode to Returning for the next frame and
				// requests full speed on this axis now.
				moveStatus = AnimalMovement.Returning;
				direct.x *= setting.topSpeed;
			}
			
			if(Mathf.Abs(transform.position.y - targetPosition.y) < settings.distanceChecks.returnCheckY){
				direct.y *= Mathf.Abs(_player.velocity.y);
				if(Mathf.Abs(direct.y) < setting.minSpeed){
					if(Mathf.Abs(direct.y) < setting.minSpeedRequired){
						direct.y = 0;
					}
					else{
						direct.y = Mathf.Sign(direct.y) * setting.minSpeed;
					}
				}
				if(Mathf.Abs(direct.y - _player.velocity.y) < setting.desiredVelThreshold){
					direct.y = _player.velocity.y;
				}
				accel.y = setting.followAccel;
				decel.y = setting.followDecel;
			} else {
				moveStatus = AnimalMovement.Returning;
				direct.y *= setting.topSpeed;
			}
			break;
		case AnimalMovement.Returning:  
			
			bool returnToFollow = false;


			// Returning uses tighter bounds (0.5 and 0.7 by default) than the 1 and 1.2 that end
			// Following, so the mode does not flip at one edge; both axes must be inside before
			// Following resumes.
			if(Mathf.Abs(transform.position.x - targetPosition.x) < settings.distanceChecks.followCheckX){
				direct.x *= Mathf.Abs(_player.velocity.x);
				returnToFollow = true;
			} else {
				direct.x *= setting.topSpeed;
			}
			
			if(Mathf.Abs(transform.position.y - targetPosition.y) < settings.distanceChecks.followCheckY){
				direct.y *= Mathf.Abs(_player.velocity.y);
				if(returnToFollow){
					moveStatus = AnimalMovement.Following;
				}
			} else {
				direct.y *= setting.topSpeed;
			}
			break;
		case AnimalMovement.Obtaining:
			// Obtaining ignores the player's speed and flies at full speed along the direction.
			direct *= setting.topSpeed;
			break;
		}
		
		// Make sure velocity is based on max speed
		if(direct.x > setting.topSpeed){
			direct.x = setting.topSpeed;
		}
		else if(direct.x < -setting.topSpeed){
			direct.x = -setting.topSpeed;
		}
		
		if(direct.y > setting.topSpeed){
			direct.y = setting.topSpeed;
		}
		else if(direct.y < -setting.topSpeed){
			direct.y = -setting.topSpeed;
		}


		// Per axis, velocity snaps to the desired value when within velThreshold. Otherwise accel
		// applies when speeding up in the current direction, and decel applies when slowing,
		// reversing or starting from rest. Example: x at -2 with a desired 3 uses topDecel 10,
		// adding 0.2 per frame at 50 frames per second.
		if(Mathf.Abs(velocity.x - direct.x) < setting.velThreshold){
			velocity.x = direct.x;
		}
		else if(velocity.x < direct.x){
			if(velocity.x > 0){
				velocity.x += accel.x * Time.deltaTime;
			}
			else{
				velocity.x += decel.x * Time.deltaTime;
			}
		}
		else if(velocity.x > direct.x){
			if(velocity.x < 0){
				velocity.x -= accel.x * Time.deltaTime;
			}
			else{
				velocity.x -= decel.x * Time.deltaTime;
			}
		}
		
		if(Mathf.Abs(velocity.y - direct.y) < setting.velThreshold){
			velocity.y = direct.y;
		}
		else if(velocity.y < direct.y){
			if(velocity.y > 0){
				velocity.y += accel.y * Time.deltaTime;
			}
			else{
				velocity.y += decel.y * Time.deltaTime;
			}
		}
		else if(velocity.y > direct.y){
			if(velocity.y < 0){
				velocity.y -= accel.y * Time.deltaTime;
			}
			else{
				velocity.y -= decel.y * Time.deltaTime;
			}
		}
		

		
		transform.position = new Vector2 (transform.position.x + velocity.x * Time.deltaTime,
		                                  transform.position.y + velocity.y * Time.deltaTime);
	}
	
	/// <summary>
	/// Facing flips only after speed passes ±directionChangeThreshold, so jitter around zero keeps
	/// the current facing; each change also calls AdjustDistance.
	/// </summary>
	protected virtual void UpdateFacing(){
		if(velocity.x > settings.movement.directionChangeThreshold && direction == AnimalDirection.Left){
			direction = AnimalDirection.Right;
			_detector.AdjustDistance();
			_sprite.flipHorizontal = false;
		}
		else if(velocity.x < -settings.movement.directionChangeThreshold && direction == AnimalDirection.Right){
			direction = AnimalDirection.Left;
			_detector.AdjustDistance();
			_sprite.flipHorizontal = true;
		}
		// if the animal isn't moving, have it face the same direction as the player
		else if(velocity.x == 0 && _player != null && moveStatus == AnimalMovement.Following){
			
			switch(_player.Facing){
			case PlayerDirection.Right:
				if(direction != AnimalDirection.Right){
					direction = AnimalDirection.Right;
					_detector.AdjustDistance();
					_sprite.flipHorizontal = false;
				}
				break;
			case PlayerDirection.Left:
				if(direction != AnimalDirection.Left){
					direction = AnimalDirection.Left;
					_detector.AdjustDistance();
					_sprite.flipHorizontal = true;
				}
				break;
			}
		}
		
		
		// Rotation
		if(Mathf.Abs( velocity.y) > settings.rotation.minRotationSpeed){
			// Tilt grows with vertical speed, and Lerp clamps its factor: with defaults, |vy| of 2
			// gives 20 degrees and 4 or more gives the full 40. The angle is mirrored when facing
			// left, and falling uses 360 minus it to tilt the other way; below minRotationSpeed
			// the last rotation stays.
			if(velocity.y < settings.rotation.maxRotation){
				currentRotation = Mathf.Lerp(0, settings.rotation.maxRotation, 
				                                   Mathf.Abs(velocity.y/settings.rotation.maxRotationSpeed));
			}
			else{
				currentRotation = settings.rotation.maxRotation;
			}
			
			if(direction == AnimalDirection.Left){
				currentRotation = -currentRotation;
			}
			
			if(velocity.y > 0){
				_sprite.rotation = currentRotation;
			}
			// rotating back to normal
			else{
				_sprite.rotation = 360-currentRotation;
			}
		}
	}

	/// <summary>
	/// Called from AnimalDetector's trigger: a sad animal cheers up when the player comes into
	/// range, and a flying one reports enemies to the attack helper.
	/// </summary>
	public virtual void DetectorOnEnter(Collider other){
		if(other.CompareTag("Player")){
			if(status == AnimalStatus.Sad) {
				status = AnimalStatus.Happy;
				_sprite.PlayLoop("Happy");
			}
		}
		if(_enemyAttack != null){
			if(other.CompareTag("Enemy") && status == AnimalStatus.Fly){
				_enemyAttack.OnEnemySpot(other.transform);
			}
		}
		
	}
	
	/// <summary>
	/// Reverses the mood change when the player leaves; Sad plays once and then holds, because
	/// OnAnimationFinish does not restart it.
	/// </summary>
	public virtual void DetectorOnExit(Collider other){
		if(other.CompareTag("Player")){
			if(status == AnimalStatus.Happy){
				status = AnimalStatus.Sad;
				_sprite.PlayOnce("Sad");
			}
		}
		if(_enemyAttack != null){
			if(other.CompareTag("Enemy") && status == AnimalStatus.Fly){
				_enemyAttack.OnEnemyExit(other.transform);
			}
		}
	}

	/// <summary>
	/// Runs every physics step while an orb stays in range, so an uncollected orb keeps being
	/// offered to the collector during flight.
	/// </summary>
	public virtual void DetectorOnStay(Collider other){

		if(_orbCollect != null){
			if(other.CompareTag("Orb")){
				if(status == AnimalStatus.Fly){
					Orb orb = other.GetComponent<Orb>();
					if(!orb.Collected){
						_orbCollect.OnOrbSpot(orb);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the pull toward the darkness; it is ignored when the animal is already dead or still
	/// caged.
	/// </summary>
	public void Die(){
		if(status != AnimalStatus.Death && uncaged){
			collider.enabled = false;
			Vulnerable = false;
			// Positive x speed is dropped, so the pull in Update starts from rest or from existing
			// negative-x speed.
			if(velocity.x > 0){
				velocity.x = 0;
			}
			
			_sounds.PlaySoundAtPoint("Death", transform.position);
			
			status = AnimalStatus.Death;

			_sprite.PlayLoop("Pull");

			// An animal that dies before being collected also has RemoveSitting called on its
			// AnimalSitting, if it has one.
			if(!collectedActivated)
			{
				AnimalSitting animalSitting = GetComponent<AnimalSitting>();
				if(animalSitting != null)
				{
					animalSitting.RemoveSitting();
                }
			}
		}
	}

	/// <summary>
	/// Statuses not listed here, such as Attacking, leave the current animation playing.
	/// </summary>
	public void PlayAnimation(){
		switch(status){
		case AnimalStatus.Sad:
			_sprite.PlayOnce("Sad");
			break;
		case AnimalStatus.Happy:
			_sprite.PlayOnce("Happy");
			break;
		case AnimalStatus.Fly:
			_sprite.PlayLoop("Fly");
			break;
		case AnimalStatus.Death:
			_sprite.PlayLoop("Pull");
			break;
		}
	}
	
	/// <summary>
	/// Runs once per animal: it frees the animal from the cage, switches it to flying after the
	/// player, sets the detector radius to detectionRadius, raises OnCollected and records the baby
	/// book unlock when a name is set.
	/// </summary>
	public void CollectAnimal(){
		if(!collectedActivated){
			Cage = null;
			uncaged = true;
			collectedActivated = true;
			_sounds.PlayGenericSound("Saved");
			_sprite.PlayLoop("Fly");
			status = AnimalStatus.Fly;
			moveStatus = AnimalMovement.Following;
			if(_player != null){
				targetTransform = _player.transform;
			}
			else{
				targetTransform = transform;
			}
			_detector.GetComponent<SphereCollider>().radius = _detector.detectionRadius;


			if (OnCollected != null) 
			{
				OnCollected(this);
			}

			if (babyBookName != string.Empty)
			{
				GameProgress.instance.AddBabyBookUnlock(babyBookName, true);
			}
		}
	}
	
	/// <summary>
	/// Undoes Die's collider and Vulnerable changes and resumes flying; moveStatus and
	/// targetTransform keep their values.
	/// </summary>
	public void StopDeath(){
		if(status == AnimalStatus.Death){
			collider.enabled = true;
			Vulnerable = true;
			status = AnimalStatus.Fly;
			PlayAnimation();
			_sounds.PlayGenericSound("Saved");
		}
	}

	/// <summary>
	/// The listed frame sets hand back to the status animation when they end; other finishes are
	/// ignored.
	/// </summary>
	public virtual void OnAnimationFinish(OTObject owner){
		switch(_sprite.animationFrameset){
		case "DarkDestroy": case "Attack": case "Collect":
			PlayAnimation();
			break;
		}
	}

	
	/// <summary>
	/// Looks up the animation and container by name in the OT registry. If the registry has no such
	/// animation, the sprite's animation is copied, a container is copied too when none was found,
	/// and every frameset of the copy points at that container. When the registry returns the
	/// sprite's own animation, nothing changes.
	/// </summary>
	public void SetupContainer()
	{
		// Creates an instance of the animation and container so we don't modify the original assets

		OTContainer container = OT.ContainerByName(_sprite.animation.framesets[0].container.name);

		OTAnimation animation = OT.AnimationByName(_sprite.animation.name);
		if (animation != _sprite.animation){
			if (animation == null) {
				animation = Instantiate(_sprite.animation);
				if (!container)
					container = Instantiate(_sprite.animation.framesets[0].container);
				
				for (int i = 0; i < _sprite.animation.framesets.Length; i++) {
					animation.framesets[i].container = container;
				}
			}
			_sprite.spriteContainer = container;
			_sprite.animation = animation;
		}

	}

}
