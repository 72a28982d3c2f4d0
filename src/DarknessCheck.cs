using System;
using UnityEngine;

/// <summary>
/// Raises onPull once, when the darkness (layer 14) touches this trigger while canBePulled.
/// </summary>
public class DarknessCheck : MonoBehaviour {
	
	private const int darknessLayer = 14;
	
	public bool canBePulled = true;
	public event Action onPull;
	
	private bool pulled;
	
	private void OnTriggerEnter(Collider other) {
		Check(other);
	}
	
	/// <summary>
	/// Also checked while touching, so a creature that becomes pullable inside the darkness is
	/// still caught.
	/// </summary>
	private void OnTriggerStay(Collider other) {
		Check(other);
	}
	
	private void Check(Collider other) {
		if (!pulled && canBePulled && other.gameObject.layer == darknessLayer) {
			pulled = true;
			if (onPull != null)
				onPull();
		}
	}
}
