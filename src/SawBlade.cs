/*
 * A hazard saw plays a looping positional sound and injures the player on contact. Unless it is
 * stationary, it swings along x or y around its starting point. MoveSaw eases toward one end of a
 * span of length distance centred on the start. It flips reverseDirection once it is within
 * stopPoint of that end, so it moves back and forth forever.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlatformSound))]
[RequireComponent(typeof(OTSprite))]	
public class SawBlade : MonoBehaviour {
	
	private PlatformSound _sound;
	private AudioSource sawLoop;
	
	public MovePattern movePattern;
	public bool stationary = false;
	public float smoothAmount = 1;
	public float maxSpeed = 1;
	public float distance = 5;
	public float stopPoint = 0.01f;
	public float loopVolume = 0.2f;
	public float loopMaxDist = 13;
	public float loopMinDist = 1;
	public bool reverseDirection = false;
	
	private Vector2 startPos;
	private float velocity = 0;
	private PlatformPlayer _player;
	
	private void OnDrawGizmosSelected()
	{
		if(!stationary)
		{
			if(movePattern == MovePattern.Horizontal)
			{
				// The gizmo uses the current transform position, so it shows the real path only
				// while the saw sits at its start.
				Gizmos.DrawLine(new Vector3(transform.position.x - distance/2,transform.position.y,transform.position.z),new Vector3(transform.position.x + distance/2,transform.position.y,transform.position.z));
			}
			else
			{
				Gizmos.DrawLine(new Vector3(transform.position.x,transform.position.y - distance/2,transform.position.z),new Vector3(transform.position.x,transform.position.y + distance/2,transform.position.z));
			}
		}
	}
	private void Awake()
	{
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		_sound = GetComponent<PlatformSound>();
		startPos.x = transform.position.x;
		startPos.y = transform.position.y;
		// The loop's volume and its min and max distances come from the public fields. Logarithmic
		// rolloff then makes the sound fade with distance from the listener.
		sawLoop = _sound.SetupAudioSource(_sound["Loop"],false,true,loopVolume,128,audio.spread,loopMinDist,loopMaxDist);
		sawLoop.rolloffMode = AudioRolloffMode.Logarithmic;
		sawLoop.Play();
	}
	
	private void Start()
	{
		GetComponent<OTSprite>().enabled = false;
		if(!stationary)
		{
			StartCoroutine(MoveSaw());
		}
	}
	
	private void OnTriggerStay(Collider other)
	{
		// The hit sound and Injure fire only while the player is vulnerable, though this check
		// runs on every physics step of the overlap.
		if(other.tag == "Player" && _player.Vulnerable)
		{
			_sound.PlayGenericSound("Hit");
			_player.Injure();
		}
	}
	
	private IEnumerator MoveSaw()
	{
		while(true)
		{
			float newPos;
			if(movePattern == MovePattern.Horizontal)
			{
				if(!reverseDirection)
				{
					// One velocity value is shared by both targets. When the direction flips,
					// SmoothDamp turns the saw around smoothly instead of stopping it dead.
					newPos = Mathf.SmoothDamp(transform.position.x,startPos.x+(distance/2),ref velocity,smoothAmount,maxSpeed);
				}
				else
				{
					newPos = Mathf.SmoothDamp(transform.position.x,startPos.x-(distance/2),ref velocity,smoothAmount,maxSpeed);
				}
				transform.position = new Vector3(newPos,transform.position.y,transform.position.z);
				// Example: with start x 0, distance 5 and stopPoint 0.01, the saw heads right
				// until x > 2.49, then heads left until x < -2.49. SmoothDamp only approaches its
				// target, so a positive stopPoint is what lets these flips happen.
				if(transform.position.x > startPos.x + (distance/2 - stopPoint))
				{
					reverseDirection = true;
				}
				else if(transform.position.x < startPos.x - (distance/2 - stopPoint))
				{
					reverseDirection = false;
				}
			}
			else
			{
				if(!reverseDirection)
				{
					newPos = Mathf.SmoothDamp(transform.position.y,startPos.y+(distance/2),ref velocity,smoothAmount,maxSpeed);
				}
				else
				{
					newPos = Mathf.SmoothDamp(transform.position.y,startPos.y-(distance/2),ref velocity,smoothAmount,maxSpeed);
				}
				transform.position = new Vector3(transform.position.x,newPos,transform.position.z);
				if(transform.position.y > startPos.y + (distance/2 - stopPoint))
				{
					reverseDirection = true;
				}
				else if(transform.position.y < startPos.y - (distance/2 - stopPoint))
				{
					reverseDirection = false;
				}
			}
			yield return null;
		}
	}

	public enum MovePattern
	{
		Horizontal,
		Vertical
	}
}
