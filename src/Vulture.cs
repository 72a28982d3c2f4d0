/*
 * Runs a vulture that sits hidden until the player enters its trigger. ScareBird then shows the
 * sprite, squawks, enlarges its sphere collider and picks a horizontal speed away from the player.
 * When the Squawk animation finishes, BirdFly moves it up and tilts it until it is above the view,
 * then destroys it. A collider on layer 14 calls Pull instead. Pull adds a DarknessPull, which
 * takes over any flight velocity, and removes this script.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GenericSoundScript))]
public class Vulture : MonoBehaviour 
{
	public enum Status
	{
		Sitting,
		Flying,
		Pulled
	}

	public Status status;

	public float yVelocity = 4.5f;
	public float minXVel = 1.5f;
	public float maxXVel = 3.0f;
	public float maxRotation = 20.0f;
	public bool canBePulled = true;
	
	public float scaredColliderRadius = 6.0f;

	private OTAnimatingSprite _sprite;
	private GenericSoundScript _sound;
	private PlatformPlayer _player;

	private Vector3 velocity;
	
	/// <summary>
	/// Set once in ScareBird, so the squawk and the velocity negation happen at most once.
	/// </summary>
	private bool scared = false;

	private void Awake()
	{
		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		_sound = GetComponent<GenericSoundScript>();
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		
		velocity = new Vector3(0.0f, yVelocity, 0.0f);
	}

	private void Start()
	{
		_sprite.PlayOnce("Sitting");
		
		_sprite.enabled = false;
		
		// Routes animation finishes to OnAnimationFinish, which starts flight after the squawk.
		_sprite.onAnimationFinish = OnAnimationFinish;
	}

	private void OnTriggerEnter(Collider other)
	{
		if(!scared && other.CompareTag("Player"))
		{
			ScareBird();
		}
		else if(canBePulled && other.gameObject.layer == 14)
		{
			Pull();
		}
	}
	
	public virtual void OnAnimationFinish(OTObject owner)
	{
		switch(_sprite.animationFrameset)
		{
			case "Squawk":

				StartCoroutine(BirdFly());

				break;
		}
	}

	private void ScareBird()
	{
		scared = true;
		_sprite.enabled = true;
		_sound.PlayGenericSound("Squawk");
		_sprite.PlayOnce("Squawk");

		
		SphereCollider bubble = GetComponent<SphereCollider>();
		if(bubble != null)
		{
			bubble.radius = scaredColliderRadius;
		}
		
		//if player is past the bird...
		if(_player.transform.position.x > transform.position.x)
		{
			minXVel = -minXVel;
			maxXVel = -maxXVel;
		}
		
		velocity.x = Random.Range(minXVel, maxXVel);
	}

	private void Pull()
	{
		canBePulled = false;

		DarknessPull darkPull = gameObject.AddComponent<DarknessPull>();
		
		if(_sprite.flipHorizontal)
		{
			_sprite.flipHorizontal = false;
		}

		if(scared)
		{
			// Stops BirdFly so that only DarknessPull moves the bird from here on. The pull starts
			// from the flight velocity, 1 unit per second further left.
			StopAllCoroutines();

			darkPull.velocity = new Vector3(velocity.x - 1.0f, velocity.y, velocity.z);
			darkPull.acceleration.y = -3.0f;
			darkPull.acceleration.x = -5.0f;
		}
		else
		{
			// A bird that was never scared is still hidden, so it is shown before the Pulled
			// animation.
			_sprite.enabled = true;
		}

		collider.enabled = false;
		_sprite.PlayOnce("Pulled");

		// Removes only this script, so the game object and the added DarknessPull remain.
		Destroy(this);
	}

	private IEnumerator BirdFly()
	{
		bool inBounds = true;
		
		float yBounds = OT.view.worldBounds.yMax + 1.0f;
		
		if(velocity.x > 0.0f)
		{
			_sprite.flipHorizontal = true;
		}
		else
		{
			_sprite.flipHorizontal = false;
		}

		_sound.PlayGenericSound("Fly");
		_sprite.PlayLoop("Flying");

		while(inBounds)
		{
			// The tilt grows with speed relative to maxXVel. With velocity.x at -1.5 and maxXVel
			// at -3 the ratio is 0.5, which gives 10 degrees when maxRotation is 20.
			float currentRotation = Mathf.Lerp(0.0f, maxRotation, Mathf.Abs(velocity.x / maxXVel));

			if(velocity.x > 0.0f)
			{
				// Moving right tilts the other way, as 360 minus the angle. A 20-degree tilt
				// becomes 340.
				_sprite.rotation = 360.0f - currentRotation;
			}
			else
			{
				_sprite.rotation = currentRotation;
			}
			
			_sprite.position = new Vector2(_sprite.position.x + velocity.x * Time.deltaTime, 
			                               _sprite.position.y + velocity.y * Time.deltaTime);
				
			if(transform.position.y > yBounds)
			{
				inBounds = false;
			}
				
			yield return null;
		}

		Destroy(gameObject);
	}
}
