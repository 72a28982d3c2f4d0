using UnityEngine;

/// <summary>
/// A baby's shot, on a child of the projectile prefab: flies the whole prefab along direction and
/// kills the first vulnerable enemy it touches; it is removed then, or after lifetime seconds.
/// </summary>
public class AnimalProjectile : MonoBehaviour {
	
	public Vector2 direction = Vector2.right;
	public float speed = 10f;
	public float lifetime = 2f;
	
	private Transform root;
	private float age;
	
	private void Awake() {
		root = transform;
		while (root.parent != null)
			root = root.parent;
	}
	
	private void Update() {
		root.position += (Vector3)(direction * (speed * Time.deltaTime));
		age += Time.deltaTime;
		if (age >= lifetime)
			Destroy(root.gameObject);
	}
	
	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Enemy")) {
			IKillable killable = (IKillable)other.GetComponent(typeof(IKillable));
			if (killable != null && killable.Vulnerable) {
				killable.Die();
				Destroy(root.gameObject);
			}
		}
	}
}
