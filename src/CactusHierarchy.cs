/*
 * Handles one piece in a stack of breakable cacti. Each piece is parented under the piece below it
 * and keeps a link to the piece above. When a piece dies it detaches both neighbours. The piece
 * above is unparented and falls under HandleFalling. While falling, OnTriggerEnter snaps it onto
 * another cactus, which becomes its new parent, or onto a platform, which ends the fall.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlatformSound))]
[RequireComponent(typeof(ParticleSpriteDestroy))]
[RequireComponent(typeof(BoxCollider))]
public class CactusHierarchy : MonoBehaviour, IKillable
{
	public GravitySettings gravSettings;

	[HideInInspector]
	public bool _onGround;

	private Vector2 _velocity;
	private OTSprite _sprite;
	private CactusHierarchy _childCactus;
	private ParticleSpriteDestroy _particle;
	private PlatformSound _sound;
	private PlatformLevel _level;
	private BoxCollider _collider;



	public bool Vulnerable { get; protected set; }

	[System.Serializable]
	public class GravitySettings
	{
		public float gravityAccel = -9.8f;
		public float terminalVelocity = -8.0f;
	}

	private void Awake()
	{
		_sound = GetComponent<PlatformSound>();
		_particle = GetComponent<ParticleSpriteDestroy>();
		_collider = GetComponent<BoxCollider>();
	}
	
	private void Start()
	{
		_level = GameObject.FindWithTag("Level").GetComponent<PlatformLevel>();
		_sprite = transform.GetChild(2).GetComponent<OTSprite>();
		if (transform.childCount > 3)
		{
			// Child index 3 is the piece stacked above, and index 2 is the sprite. A middle piece,
			// with both a parent and a child, turns off its own collider. The bottom and top
			// pieces keep theirs.
			_childCactus = transform.GetChild(3).GetComponent<CactusHierarchy>();
			if(transform.parent != null)
			{
				collider.enabled = false;
			}
		}
		_onGround = true;
		Vulnerable = true;
		// The sprite stays hidden until ParticleSpriteDestroy uses it in Die.
		_sprite.enabled = false;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(!_onGround)
		{
			if(other.tag == "Enemy")
			{
				CactusHierarchy otherCactus = other.GetComponent<CactusHierarchy>();
				// The piece above and the piece this one hangs from are skipped, so a falling
				// piece never lands on its own neighbours.
				if(otherCactus != null && otherCactus != _childCactus)
				{
					if(transform.parent == null || transform.parent != otherCactus.transform)
					{
						// Moves the piece so its bottom meets the other cactus's top. A bottom at
						// 2.3 over a top at 2.0 moves it down by 0.3.
						transform.Translate(0, 
						                    -_collider.bounds.min.y + otherCactus.collider.bounds.max.y, 
						                    0, 
						                    Space.World);
						
						otherCactus.ConnectChildCactus(this);
						_onGround = true;
					}
				}
			}
			else if(other.tag == "Platform" || other.tag == "ClimbablePlatform" || other.tag == "CeilingClimbablePlatform")
			{
				// The platform is looked up by collider name. An unknown name leaves the piece
				// falling.
				Platform colPlatform = _level.GetPlatformByName(other.name);
				if (colPlatform != null)
				{
					transform.Translate(0, 
					                    -_collider.bounds.min.y + colPlatform.Rectangle.Top, 
					                    0, 
					                    Space.World);
					
					_onGround = true;
				}
			}
		}
	}
	
	
	public void Die()
	{
		Vulnerable = false;
		_collider.enabled = false;
		_sound.PlaySoundAtPoint("Break", transform.position);
		
		if(_childCactus != null)
		{
			// The piece above is unparented and starts falling.
			_childCactus.DisconnectParentCactus();
			_childCactus = null;
		}
		
		if (transform.parent != null)
		{
			CactusHierarchy parentCactus = transform.parent.GetComponent<CactusHierarchy>();
			if(parentCactus != null)
			{
				// The piece below drops its link and turns its collider back on.
				parentCactus.DisconnectChildCactus();
			}
		}
		
		_particle.StartParticle(GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>(), _sprite, true, true);
	}
	
	public void DisconnectParentCactus()
	{
		transform.parent = null;
		_onGround = false;
		
		collider.enabled = true;
		StartCoroutine(HandleFalling());
	}
	
	public void ConnectChildCactus(CactusHierarchy childCactus)
	{
		_childCactus = childCactus;
		childCactus.transform.parent = transform;
		
		if(transform.parent != null)
		{
			// A piece that has both a parent and a child keeps its collider off, as in Start.
			collider.enabled = false;
		}
	}

	public void DisconnectChildCactus()
	{
		_childCactus = null;
		collider.enabled = true;
	}
	
	private void UpdateGravity()
	{
		if (_onGround)
		{
			_velocity.y = 0;
		}
		else
		{
			// gravityAccel and terminalVelocity are both negative, so Max caps the falling speed.
			// With the defaults, speed reaches -8 after about 0.82 s.
			_velocity.y = Mathf.Max(gravSettings.terminalVelocity, _velocity.y + (gravSettings.gravityAccel * Time.deltaTime));
			transform.Translate(0, _velocity.y * Time.deltaTime, 0); // Translated-based movement is directly attached to the object
		}
	}
	
	private IEnumerator HandleFalling()
	{
		// Steps gravity once per frame until a landing in OnTriggerEnter sets _onGround.
		while (!_onGround)
		{
			UpdateGravity();
			yield return null;
		}
		_velocity.y = 0;
	}
}
