/*
 * The target stays on a circle whose radius is its starting distance from the origin. At angle
 * zero it sits straight below the origin, and it follows the player's z angle through
 * SmoothDampAngle, so a change from 359 to 0 takes the short way round.
 */
using UnityEngine;

public class FallingCameraTarget : MonoBehaviour
{
    public float smooth = 0.3f;
    
    private FallPlayer player;
    private Vector2 initialPosition;
    private float rotation;
    private float currentSpeed;

    protected void Awake()
    {
		player 					= GameObject.FindWithTag("Player").GetComponent<FallPlayer>();
		initialPosition = new Vector2( 0, -transform.position.magnitude );
    }

    protected void Update()
    {
        rotation = Mathf.SmoothDampAngle(rotation, player.Rotation, ref currentSpeed, smooth);

		Quaternion newRotation = Quaternion.Euler( 0, 0, rotation );

        transform.position = newRotation * initialPosition;
        transform.rotation = newRotation;
    }
}
