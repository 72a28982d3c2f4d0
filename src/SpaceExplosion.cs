using UnityEngine;

/// <summary>
/// Sets up the explosion animation where it was spawned on the spaceship.
/// </summary>
public class SpaceExplosion : MonoBehaviour
{
	public string animationName;
	public string container;
	
	OTAnimatingSprite _sprite;
	Vector3 _initialPosition;
	Quaternion _initialRotation;
	
	public void Awake()
	{
		// The spawn pose is captured in Awake so that Start can hand it to the sprite once the
		// sprite is set up.
		_initialPosition = transform.position;
		_initialRotation = transform.rotation;
		
		_sprite = GetComponent<OTAnimatingSprite>();
	}
	
	public void Start()
	{
		_sprite.spriteContainer = OT.ContainerByName(container);
	    _sprite.animation = OT.AnimationByName(animationName);
	    _sprite.position = _initialPosition;
	    _sprite.rotation = _initialRotation.eulerAngles.z;
	}
}
