/*
 * Pickup that recharges the player ship's forcefield when a Player-layer collider enters its
 * trigger, then plays its clip and destroys itself.
 */
using UnityEngine;

public class ForcefieldPickup : MonoBehaviour
{
    public AudioClip collect;
    private bool collected;

    private static int playerLayer = -1;
    
    protected void Awake() {
        collected = false;
        if (playerLayer == -1) {
            playerLayer = LayerMask.NameToLayer("Player");
        }
    }
    
    protected void OnTriggerEnter(Collider other) {
        // Destroy takes effect after the frame, so the collected flag stops a second contact in
        // the meantime from recharging again.
        if (other.gameObject.layer == playerLayer && !collected) {
            collected = true;
            GameObject.FindWithTag("Player").GetComponent<Spaceship>().RechargeForcefield();
            AudioSource.PlayClipAtPoint(collect, transform.position);
            Destroy(gameObject);
        }
    }
}
