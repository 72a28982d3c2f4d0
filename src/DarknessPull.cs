using UnityEngine;

/// <summary>
/// While enabled, drags the creature into the darkness: velocity grows by acceleration each
/// second and moves the object in world space.
/// </summary>
public class DarknessPull : MonoBehaviour {
	
	public Vector3 velocity = Vector3.zero;
	public Vector3 acceleration = new Vector3(-5, -3, 0);
	
	private void Update() {
		velocity += acceleration * Time.deltaTime;
		transform.position += velocity * Time.deltaTime;
	}
}
