using UnityEngine;

// for objects moving at a constant velocity (sort of)
[AddComponentMenu("Physics/Constant Movement")]
public class ConstantMovement : MonoBehaviour
{
	public Space relativeTo;
	public Vector2 velocity = Vector2.zero;
	public Vector2 targetVelocity = Vector2.zero;
	public float acceleration = 1;
	
	void FixedUpdate()
	{
		// Lerp by acceleration times the step eases velocity toward the target and reaches it
		// outright once the factor is 1 or more.
		velocity = Vector2.Lerp(velocity, targetVelocity, acceleration * Time.deltaTime);
		// Velocity is applied once per physics step, not scaled by time.
		transform.Translate(velocity, relativeTo);
	}
}
