/*
 * Places a trigger sphere relative to the player and forwards its enter, exit and stay contacts to
 * the parent AnimalBase. AdjustDistance is called by the animal each flying frame and whenever its
 * facing changes. It moves the sphere ahead of the player in the player's facing direction, by a
 * lead that grows with running speed, and always one unit above.
 */
using UnityEngine;


/// <summary>
/// Detector with AnimalBase, detects if the player is near.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class AnimalDetector : MonoBehaviour {

	private PlatformPlayer _player;
	private AnimalBase _animal;
	private Vector3 playerPosition;
	public float detectionDistanceX = 2.5f;
	public float detectionDistanceY = 1;
	public float detectionRadius = 6f;

	// Use this for initialization
	void Awake () {
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		// The detector must be a direct child of the animal.
		_animal = transform.parent.GetComponent<AnimalBase>();
	}

	void OnTriggerEnter(Collider other){
		_animal.DetectorOnEnter(other);
	}
	
	void OnTriggerExit(Collider other){
		_animal.DetectorOnExit(other);
	}

	void OnTriggerStay(Collider other){
		_animal.DetectorOnStay(other);
	}
	
	public void AdjustDistance(){
		if(_player != null){
			playerPosition = _player.transform.position;
			Vector2 adjustDistance = new Vector2(0, 0);
			
			// Lerp clamps its factor, so the lead is 0 when standing and detectionDistanceX at
			// running speed or faster; for example, speed 3 with running speed 6 gives 1.25. A
			// zero running speed skips the division.
			if(_player.Settings.movement.runningSpeed != 0){
				adjustDistance.x = Mathf.Lerp(0, detectionDistanceX, 
				                                   Mathf.Abs(_player.velocity.x / _player.Settings.movement.runningSpeed)); 
				}
			else{
				adjustDistance.x = 0;
			}
			
			adjustDistance.y = detectionDistanceY;
			
			switch(_player.Facing){
            case PlayerDirection.Left:
					transform.position = new Vector3(playerPosition.x - adjustDistance.x, 
					                                 playerPosition.y + adjustDistance.y,
					                                 playerPosition.z);
					break;
            case PlayerDirection.Right:
					transform.position = new Vector3(playerPosition.x + adjustDistance.x, 
					                                 playerPosition.y + adjustDistance.y,
					                                 playerPosition.z);
					break;
				default:
					transform.position = new Vector3(playerPosition.x,
					                         		 playerPosition.y + adjustDistance.y,
					                                 playerPosition.z);
					break;
			}
		}
		else{
			// Without a player, the sphere sits on the animal.
			transform.position = _animal.transform.position;
		}
	}
}
