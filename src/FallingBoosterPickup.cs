/*
 * A trigger pickup that, when the player touches it, boosts the player's FallPlayerControls and
 * plays the Pickup sound at its position. It then spawns the optional breakPrefab where it stood
 * and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(GenericSoundScript))]
public class FallingBoosterPickup : UnityEngine.MonoBehaviour
{
    public GameObject breakPrefab;

    protected void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            other.GetComponent<FallPlayerControls>().Boost();
            GetComponent<GenericSoundScript>().PlaySoundAtPoint("Pickup", transform.position);
            Break();
        }
    }

    public void Break() {
        if (breakPrefab != null)
            Instantiate(breakPrefab, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}
