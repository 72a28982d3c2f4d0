/*
 * Passes the player's entering, staying in and leaving this sphere trigger to the parent platform.
 * The parent then activates, rechecks the player's attack on each physics step, and deactivates in
 * turn.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class BreakablePlatformDetector : MonoBehaviour {

  private BreakablePlatformBase _parent;

  private void Awake()
  {
    _parent = transform.parent.GetComponent<BreakablePlatformBase>();
  }
  
  protected void OnTriggerEnter(Collider other) {
    if(other.CompareTag("Player"))
    {
      _parent.Activate();
    }
  }
  
  protected void OnTriggerStay(Collider other) {
    if(other.CompareTag("Player"))
    {
      _parent.UpdateStatus();
    }
  }
  
  protected void OnTriggerExit(Collider other) {
    if(other.CompareTag("Player"))
    {
      _parent.Deactivate();
    }
  }
}
