/*
 * Obstacle that spins randomly on start. On hitting a Player-layer collider it takes one health
 * from the ship, which the ship ignores while its forcefield is active, plays a sound and breaks
 * into breakPrefab. Meteors flagged destroyForcefield end the shield when they touch it.
 */
using UnityEngine;

public class Meteor : MonoBehaviour {
    public Transform breakPrefab;
    public float maxRotationSpeed = 1f;
    public bool destroyForcefield = false;
    public AudioClip hitSpaceship;
    public bool randomizeRotation = true;

    private bool _hitShip;

    private static int playerLayer = -1;

    protected void Awake() {
        _hitShip = false;
        if (playerLayer == -1) {
            playerLayer = LayerMask.NameToLayer("Player");
        }
    }

    protected void Start() {
        if (randomizeRotation) {
            transform.rotation = Quaternion.FromToRotation(Vector2.up, Random.insideUnitCircle);
        }

        // Torque is scaled by mass, so the spin rate stays about the same whatever the meteor
        // weighs; maxRotationSpeed 1 gives up to ±100000 per unit of mass.
        rigidbody.AddTorque(0, 0, Random.Range(-maxRotationSpeed, maxRotationSpeed) * 100000 * rigidbody.mass);
    }

    public void OnCollisionEnter(Collision collision) {
        GameObject other = collision.gameObject;
        if (other.layer == playerLayer && !_hitShip) {
            _hitShip = true;
            GameObject.FindWithTag("Player").GetComponent<Spaceship>().ApplyHealth(-1);
            AudioSource.PlayClipAtPoint(hitSpaceship,
                                        transform.position);

            Break();
        }
    }

    protected void OnTriggerEnter(Collider other) {
        if (destroyForcefield && other.CompareTag("Forcefield")) {
            other.GetComponent<Forcefield>().StopProtect();
        }
    }

    public void Break() {
        Instantiate(breakPrefab, transform.position + Vector3.forward, transform.rotation);
        Destroy(gameObject);
    }
}
