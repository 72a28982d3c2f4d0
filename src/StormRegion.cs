/*
 * Sets the player's storm state on each frame the player is inside this trigger: With when the
 * player's facing matches direction, Against otherwise. It also starts and stops the particle
 * emitter. activateCount and particleStopCounter act as generation numbers, so only the most
 * recent UpdatePlayer or WaitForParticles coroutine keeps running or acts.
 */
using UnityEngine;
using System.Collections;

public class StormRegion : MonoBehaviour {

    public PlayerDirection direction;
    public ParticleSystem particles;

    private PlatformPlayer player;

    private uint activateCount;
    private uint particleStopCounter;

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            if (player == null) {
                player = other.GetComponent<PlatformPlayer>();
            }
            StartCoroutine(UpdatePlayer());

            particles.enableEmission = true;
            if (particles.particleCount == 0)
                particles.Play();
        }
    }

    IEnumerator UpdatePlayer() {
        // Example: the first entry makes count 1, an exit bumps activateCount to 2 and ends this
        // loop, and re-entry starts a new loop with 3.
        uint count = ++activateCount;
        while ((count == activateCount) && player != null) {
            player.storm = player.Facing == direction ? PlayerStormState.With : PlayerStormState.Against;
            yield return null;
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.CompareTag("Player")) {
            activateCount++;
            player.storm = PlayerStormState.None;
            particles.enableEmission = false;

            StartCoroutine(WaitForParticles());
        }
    }

    IEnumerator WaitForParticles() {
        uint count = ++particleStopCounter;
        while (count == particleStopCounter && particles.particleCount>0) {
            yield return null;
        }
        // Skips Stop when a later exit has started another wait.
        if (count == particleStopCounter) {
            particles.Stop();
        }

    }
}
