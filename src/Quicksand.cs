/*
 * Trigger area that sets a "Player"-tagged collider's PlatformPlayer to quicksand state on entry,
 * and back to Normal and not landed on exit.
 */
using UnityEngine;

public class Quicksand : MonoBehaviour {

    private PlatformPlayer player;

	private void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Player")) {
            if (null == this.player)
                this.player = other.GetComponent<PlatformPlayer>();
            player.State = PlayerState.Quicksand;
		}
	}

	private void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player")) {
            player.State = PlayerState.Normal;
            player.Landed = false;
		}
	}
}
