/*
 * Makes a bush hurt and push the vulnerable player on contact, then wobble its sprite in shrinking
 * back-and-forth swings. OnPlayerCollision starts Shaking and sets the direction, Update turns the
 * sprite and reverses it at each target from SetTargetRotation, and the last swing restores the
 * resting state.
 */
using UnityEngine;

[RequireComponent(typeof(PlatformSound))]
public class BushType : MonoBehaviour 
{
	public enum Status
	{
		Sitting,
		Shaking,
		Breaking
	};

	public Status status = Status.Sitting;
	
	public float maxRotation = 10;
	public float maxShakeSpeed = 100;
	public float shakeSpeedDivider = 1.1f;
	public float maxShakes = 4;
	public float shakeDivider = 1.2f;
	
	protected float startRotation;
	protected float targetRotation;
	protected float rotationControl;
	protected int shakeCount;
	protected float shakeSpeed;
	
	protected OTSprite _sprite;
	protected PlatformSound _sound;
	protected PlatformPlayer player;
	
	protected virtual void Awake() 
	{
		_sprite = GetComponentInChildren<OTSprite>();
		_sound = GetComponent<PlatformSound>();
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
		startRotation = _sprite.rotation;
		shakeCount = 1;
		shakeSpeed = maxShakeSpeed;
	}
	
	protected virtual void Update()
	{
		switch(status)
		{
		case Status.Shaking:
			float delta = shakeSpeed * Time.deltaTime;
			_sprite.rotation += delta;
			rotationControl += delta;
			// rotationControl counts the rotation since the last target was set, so which way the
			// test compares follows the sign of shakeSpeed.
			if((shakeSpeed > 0 && rotationControl > targetRotation) || (shakeSpeed < 0 && rotationControl < targetRotation))
			{
				// With maxShakes 4 the bush makes five swings: shakeCount runs from 1 to 5 and the
				// fifth crossing ends the shake.
				if(shakeCount >= maxShakes + 1)
				{
					status = Status.Sitting;
					_sprite.rotation = startRotation;
					shakeCount = 1;
					shakeSpeed = maxShakeSpeed;
				}
				else
				{
					// Each swing reverses and slows the speed, so 100 becomes about -90.9, then
					// about 82.6.
					shakeSpeed = -(shakeSpeed / shakeSpeedDivider);
					shakeCount += 1;
					SetTargetRotation();
				}
			}
			break;
		}

	}

	public virtual void OnTriggerStay(Collider other)
	{
		if(other.tag == "Player")
		{
			if(status == Status.Sitting || status == Status.Shaking)
			{
				OnPlayerCollision(other);
			}
		}
	}
	
	protected virtual void OnPlayerCollision(Collider other)
	{
		if(player.Vulnerable)
		{
			status = Status.Shaking;
			// A player left of the bush makes shakeSpeed negative, and one to the right makes it
			// positive.
			if((player.transform.position.x < transform.position.x && shakeSpeed > 0) ||
				(player.transform.position.x > transform.position.x && shakeSpeed < 0))
			{
				shakeSpeed = -shakeSpeed;
			}
			SetTargetRotation();
			player.Injure(DamageElement.Normal);
			player.GetComponent<PlayerMovement>().Push(gameObject);
		}
	}

	protected virtual void SetTargetRotation()
	{
		// With maxRotation 10 and shakeDivider 1.2, count 1 gives 10, count 2 gives 8.33, count 4
		// gives 4.17 and the final count 5 gives 1.67.
		if(shakeCount >= maxShakes + 1)
		{
			targetRotation = maxRotation / (shakeCount * shakeDivider);
		}
		else if(shakeCount > 1)
		{
			targetRotation = maxRotation * 2 / (shakeCount * shakeDivider);
		}
		else
		{
			targetRotation = maxRotation;
		}
		
		if(shakeSpeed < 0)
		{
			targetRotation = -targetRotation;
		}
		rotationControl = 0;
	}
}
