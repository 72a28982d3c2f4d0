/*
 * Reports accelerometer tilt on x and y, scaled and clamped to -1..1. A multiplier of 2 turns 0.7
 * into 1.
 */
using UnityEngine;

public class DirectionInput : MonoBehaviour
{
	public float accelerometerMultiplier = 1;

	public Vector2 direction
	{
		get
		{
			return new Vector2(
				Mathf.Clamp(Input.acceleration.x * accelerometerMultiplier, -1, 1),
				Mathf.Clamp(Input.acceleration.y * accelerometerMultiplier, -1, 1)
			);
		}
	}	
}
