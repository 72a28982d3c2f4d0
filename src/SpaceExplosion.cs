using UnityEngine;

/// <summary>
/// Sets up the explosion animation where it was spawned on the spaceship.
/// </summary>
public class SpaceExplosion : MonoBehaviour
{
	public string animationName;
	public string container;
	
	OTAnimatingSprite _ots;
	Vector3 _initialPosition;
	Quaternion _initialRotation;
	
	public void Awake()
	{
		// The spawn pose is captured in Awake so that Start can hand it to the sprite once the
		// sprite is set up.
		_initialPosition = transform.position;
		_initialRotation = transform.rotation;
		
		_ots = GetComponent<OTAnimatingSprite>();
	}
	
	public void Start()
	{
		_ots.spriteContainer = OT.ContainerByName(container);
	    _ots.animation = OT.AnimationByName(animationName);
	    _ots.position = _initialPosition;
	    _ots.rotation = _initialRotation.eulerAngles.z;
	}
}
