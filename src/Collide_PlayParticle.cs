/*
 * Plays this object's particle system whenever a collider tagged "Player" enters its trigger.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class Collide_PlayParticle : MonoBehaviour {
    public Collide_PlayParticle() {
    }

    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            particleSystem.Play();
        }
    }
}
