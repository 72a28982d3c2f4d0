using System;
using UnityEngine;

/// <summary>
/// Trigger that reports the player coming into and leaving its range.
/// </summary>
public class PlayerDetector : MonoBehaviour {
	
	public event Action PlayerEnterEvent;
	public event Action PlayerExitEvent;
	
	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player") && PlayerEnterEvent != null)
			PlayerEnterEvent();
	}
	
	private void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player") && PlayerExitEvent != null)
			PlayerExitEvent();
	}
	
	/// <summary>
	/// Removes the detector's object, so it belongs on a child of its owner.
	/// </summary>
	public void DestroyDetector() {
		Destroy(gameObject);
	}
}
