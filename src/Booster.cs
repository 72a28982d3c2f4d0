/*
 * Pickup that starts the player ship's boost when a Player-layer collider enters its trigger, then
 * plays its clip and destroys itself.
 */
using UnityEngine;

public class Booster : MonoBehaviour
{
    public AudioClip collect;
    private bool collected;

    /// <summary>
    /// Shared by all boosters; -1 means the layer has not been looked up yet.
    /// </summary>
    private static int playerLayer = -1;
    
    protected void Awake() {
        collected = false;
        if (playerLayer == -1) {
            playerLayer = LayerMask.NameToLayer("Player");
        }
    }
    
    protected void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == playerLayer && !collected) {
            collected = true;
            GameObject.FindWithTag("Player").GetComponent<Spaceship>().StartBoost();
            AudioSource.PlayClipAtPoint(collect, transform.position);
            Destroy(gameObject);
        }
    }
}
