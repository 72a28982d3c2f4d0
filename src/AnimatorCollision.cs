/*
 * Fires a configured Animator trigger whenever a collider with the configured tag enters this
 * object's trigger volume.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorCollision : MonoBehaviour {

    private Animator animator;

    public string otherTag = "Player";
    public string trigger = "Collision";

    private void Awake() {
        // Cached once in Awake; RequireComponent keeps the Animator present.
        animator = GetComponent<Animator>();
    }

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag(otherTag)) {
            animator.SetTrigger(trigger);
        }
    }

}
