/*
 * A perched bird stays idle until the player enters its trigger. It then flies off away from the
 * player on a tilting path and destroys its object once it passes above the view. A trigger from
 * an object on layer 14 instead hands the bird to an added DarknessPull component and removes this
 * script, whether the bird is sitting or already flying.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GenericSoundScript))]
[RequireComponent(typeof(OTAnimatingSprite))]
public class CityBird : MonoBehaviour {

	public float yVelocity = 4.5f;
	public float minXVel = 1.5f;
	public float maxXVel = 3f;
	public float xAccel = -0.75f;
	public float maxRotation = 20f;
	public bool canBePulled = true;
	public float scaredColliderRadius = 6f;
	public Status status;
	
	private OTAnimatingSprite _sprite;
	private GenericSoundScript _sound;
	private PlatformPlayer _player;
	private Vector3 velocity;
	private bool scared = false;
	
	
	private void Awake()
	{
		_sprite = GetComponent<OTAnimatingSprite>();
		_sound = GetComponent<GenericSoundScript>();
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		velocity = new Vector3(0,yVelocity,0);
	}

	private void Start()
	{
		_sprite.PlayOnce("Sitting");
		// The sitting animation is queued and then the sprite is disabled, so it stays frozen
		// until ScareBird or Pull enables it again.
		_sprite.enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		// Once scared, later player triggers fall through to the layer check, so a flying bird can
		// still be pulled.
		if(!scared && other.CompareTag("Player"))
		{
			ScareBird();
		}
		else if(canBePulled && other.gameObject.layer==14)
		{
			Pull();
		}
	}
	
	private void ScareBird()
	{
		scared = true;
		_sprite.enabled = true;
		_sound.PlayGenericSound("Fly");
		SphereCollider coll = GetComponent<SphereCollider>();
		if(coll != null)
		{
			coll.radius = scaredColliderRadius;
		}
		_sprite.PlayLoop("Flying");
		// When the player is to the right, the signs are mirrored so the bird flies left. For
		// example, 1.5, 3 and -0.75 become -1.5, -3 and 0.75. These fields stay negated for the
		// rest of the bird's life.
		if(_player.transform.position.x > transform.position.x)
		{
			xAccel = -xAccel;
			minXVel = -minXVel;
			maxXVel = -maxXVel;
		}
		velocity.x = Random.Range(minXVel,maxXVel);
		StartCoroutine(BirdFly());
	}
	
	private void Pull()
	{
		DarknessPull pull = this.gameObject.AddComponent<DarknessPull>();
		if(scared)
		{
			StopAllCoroutines();
			pull.velocity = new Vector3(velocity.x-1, velocity.y, velocity.z);
			pull.acceleration.y = -3;
			pull.acceleration.x = -5;
		}
		else
		{
			_sprite.enabled = true;
		}
		
		this.collider.enabled = false;
		_sprite.PlayOnce("Pulled");

		// Only this component is destroyed, so the object and its DarknessPull keep running.
		Destroy(this);
	}
	
	private IEnumerator BirdFly()
	{
		bool inBounds = true;
		// The ceiling is taken once, when flight starts: one unit above the top of the view at
		// that moment.
		float yBounds = OT.view.worldBounds.yMax + 1;
		while(inBounds)
		{
			velocity.x += xAccel * Time.deltaTime;
			// xAccel slows the bird toward minXVel, then the speed is clamped and acceleration
			// stops. For example, from 2.4 at -0.75 per second the speed reaches 1.5 after 1.2
			// seconds.
			if(Mathf.Abs(velocity.x) < Mathf.Abs(minXVel))
			{
				velocity.x = minXVel;
				xAccel = 0;
			}
			// Tilt grows with the fraction of maxXVel: a speed of 3 out of 3 tilts by 20.
			// Rightward flight stores this as 360 - 20 = 340.
			float rotationAmount = Mathf.Lerp(0,maxRotation,Mathf.Abs(velocity.x/maxXVel));
			float currentRotation;
			if (velocity.x > 0)
			{
				currentRotation = 360-rotationAmount;
			}
			else
			{
				currentRotation = rotationAmount;
			}
			_sprite.rotation = currentRotation;
			_sprite.position = new Vector2(_sprite.position.x + (velocity.x * Time.deltaTime),
			                               _sprite.position.y + (velocity.y * Time.deltaTime));
			if(transform.position.y > yBounds)
			{
				inBounds = false;
			}

			yield return null;
		}
		
		Destroy(this.gameObject);
	}

	public enum Status
	{
		Sitting,
		Flying,
		Pulled
	}
}
