/*
 * Removes anything on its own layer that enters its trigger, letting an IDestructable handle its
 * own removal and otherwise destroying the whole GameObject.
 */
using UnityEngine;

public class ObjectDestructor : MonoBehaviour {
    public void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == gameObject.layer) {
            IDestructable destruct = other.GetComponentByType<IDestructable>();
            if (destruct != null) {
                destruct.Destroy();
            } else {
                Destroy(other.gameObject);
            }
        }
    }
}
