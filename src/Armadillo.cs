/*
 * Runs a patrolling enemy as a small state machine over the State enum. Awake subscribes to a
 * PlayerDetector and a child DarknessCheck, and those callbacks switch between Walking, Curled and
 * Pulling. Update moves it only while Walking or Dying. Die is reached either from a player attack
 * in OnTriggerStay or from outside through IKillable. It launches the body in an arc and starts
 * KillObject, which destroys the object once it has fallen below the view.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GenericSoundScript))]
public class Armadillo : MonoBehaviour, IKillable
{
	#region Declarations

	public enum State
	{
		Walking,
		Curled,
		Dying,
		Pulling
	}

	public enum Direction
	{
		Left,
		Right
	}

	public float moveRadius = 4.0f;
	public float moveSpeed = 1.0f;

	[HideInInspector]
	public State currentState;

	[HideInInspector]
	public Direction currentDirection;

	public bool Vulnerable { get; set; }

	private Animator _animator;
	private PlatformPlayer _player;
	private PlayerDetector _playerDetector;
	private DarknessPull _darkPull;
	private GenericSoundScript _sound;
	/// <summary>
	/// The patrol is centred on the x position captured in Start, not the current position. With
	/// start x 10 and radius 4, the armadillo turns above 14 and below 6.
	/// </summary>
	private float _startXPos;
	private Vector2 _velocity;
	/// <summary>
	/// Set by OnTriggerStay just before Die, so that Die can throw the body the way the player
	/// faces.
	/// </summary>
	private bool _deathByPlayer;

	#endregion

	#region MonoBehaviours Methods

	private void OnDrawGizmosSelected()
	{
		if(moveRadius != 0.0f)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(new Vector3(transform.position.x - moveRadius, transform.position.y, transform.position.z), 
							new Vector3(transform.position.x + moveRadius, transform.position.y, transform.position.z));
		}
	}

	private void Awake()
	{
		_animator = GetComponentInChildren<Animator>();
		_playerDetector = GetComponent<PlayerDetector>();
		_darkPull = GetComponent<DarknessPull>();
		_sound = GetComponent<GenericSoundScript>();
		
		// Kept off until a pull starts, so that DarknessPull cannot move the armadillo while it
		// patrols.
		_darkPull.enabled = false;
		
		_playerDetector.PlayerEnterEvent += () =>
		{
			// Only a walking armadillo curls, so a dying or pulled one ignores the player.
			if(currentState == State.Walking)
			{
				currentState = State.Curled;
				PlayAnim("Roll", 0.0f);
			}
		};
		
		_playerDetector.PlayerExitEvent += () =>
		{
			if(currentState == State.Curled)
			{
				currentState = State.Walking;
				PlayAnim("Walk", 1.0f);
			}
		};
		
		GetComponentInChildren<DarknessCheck>().onPull += () =>
		{
			if(currentState != State.Dying)
			{
				currentState = State.Pulling;
				currentDirection = Direction.Right;
				FaceDirection(currentDirection);
				
				// Both colliders are switched off so that neither the detector nor OnTriggerStay
				// can react while it is pulled. Update has no Pulling case, so only DarknessPull
				// moves it from here on.
				_playerDetector.collider.enabled = false;
				collider.enabled = false;
				
				_darkPull.enabled = true;
				PlayAnim("Pull", 1.0f);
			}
		};
	}

	
	private void Start()
	{
		currentState = State.Walking;
		Vulnerable = true;
		
		_deathByPlayer = false;
		
		_startXPos = transform.position.x;
		
		// A zero or negative radius would make it turn every frame, so it falls back to 1.
		if(moveRadius <= 0.0f)
		{
			moveRadius = 1.0f;
		}
		
		if(currentDirection == Direction.Left)
		{
			_velocity.x = -moveSpeed;
		}
		else
		{
			_velocity.x = moveSpeed;
		}
		
		FaceDirection(currentDirection);
		
		PlayAnim("Walk", 1.0f);
	}

	
	private void OnTriggerStay(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			// The PlatformPlayer is looked up once, on first contact, and cached.
			if(_player == null)
			{
				_player = other.GetComponent<PlatformPlayer>();
			}
			
			// This runs on every physics step of contact, so Die must ignore repeat calls.
			if(Vulnerable && _player.CheckAttacking())
			{
				_deathByPlayer = true;
				Die();
			}
		}
	}
	

	private void Update()
	{
		// Curled and Pulling have no case, so a curled armadillo stands still.
		switch(currentState)
		{
			case State.Walking:
				
				CheckForDirectionChange();
				
				transform.position = new Vector3(transform.position.x + _velocity.x * Time.deltaTime,
					transform.position.y,
					transform.position.z);
				break;
				
			case State.Dying:
				
				
				// Simple gravity for the death arc. Starting at vy = 2.5, the body peaks after
				// about 0.26 s and then falls until KillObject removes it.
				_velocity.y += -9.8f * Time.deltaTime;
				
				transform.position = new Vector3(transform.position.x + _velocity.x * Time.deltaTime,
					transform.position.y + _velocity.y * Time.deltaTime,
					transform.position.z);
				break;
		}
	}

	#endregion

	#region Methods

	public void Die()
	{
		// Guards against repeat calls from OnTriggerStay or other callers.
		if(currentState != State.Dying)
		{
			_sound.PlayGenericSound("Hit");
			
			currentState = State.Dying;
			collider.enabled = false;
			
			_playerDetector.collider.enabled = false;
			
			if(_deathByPlayer)
			{
				// The horizontal push follows the player's facing, between 0.5 and 2 units per
				// second. A death from any other source picks a random direction.
				if(_player.Facing == PlayerDirection.Left)
				{
					_velocity.x = Random.Range(-2.0f, -0.5f);
				}
				else
				{
					_velocity.x = Random.Range(2.0f, 0.5f);
				}
			}
			else
			{
				_velocity.x = Random.Range(-2.0f, 2.0f);
			}
			
			_velocity.y = Random.Range(2.0f, 2.75f);
			
			// Shifts the body one unit along -z, which changes its depth while it tumbles.
			transform.position = new Vector3(transform.position.x,
												transform.position.y,
												transform.position.z - 1.0f);
			
			
			PlayAnim("Roll", 1.0f);
			
			StartCoroutine(KillObject());
		}
	}

	private void CheckForDirectionChange()
	{
		// Turns only once the patrol edge is passed, so each turn flips the velocity exactly once.
		if(currentDirection == Direction.Right)
		{
			if(transform.position.x > _startXPos + moveRadius)
			{
				currentDirection = Direction.Left;
				FaceDirection(currentDirection);
				_velocity.x = -moveSpeed;
			}
		}
		else if(transform.position.x < _startXPos - moveRadius)
		{
			currentDirection = Direction.Right;
			FaceDirection(currentDirection);
			_velocity.x = moveSpeed;
		}
	}
	

	private void FaceDirection(Direction direction)
	{

		if(direction == Direction.Left)
		{
			_animator.transform.rotation = new Quaternion(0.0f, 180.0f, 0.0f, 0.0f);
		}
		else
		{
			_animator.transform.rotation = Quaternion.identity;
		}
	}
	

	private void PlayAnim(string anim, float speed)
	{
		_animator.Play(anim);
		_animator.speed = speed;
	}
	

	private IEnumerator KillObject()
	{
		// The limit is read once, when the death starts, so later camera movement is not followed.
		float bottomBounds = OT.view.worldBounds.yMin - 2.0f;
		
		while(transform.position.y > bottomBounds)
		{
			yield return null;
		}
		
		Destroy(gameObject);
	}

	#endregion
}
