/*
 * A trigger pickup that recharges the touching player's forcefield, plays the Pickup sound at its
 * position and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(GenericSoundScript))]
public class FallingForcefieldPickup : UnityEngine.MonoBehaviour
{
    protected void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            other.GetComponent<FallPlayer>().RechargeForcefield();
            GetComponent<GenericSoundScript>().PlaySoundAtPoint("Pickup", transform.position);
            Destroy(gameObject);
        }
    }
}
