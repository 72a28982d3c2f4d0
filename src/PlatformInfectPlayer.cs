/*
 * Works like its base, but only hurts and infects the player while the player is vulnerable, on
 * each physics step inside.
 */
using UnityEngine;

public class PlatformInfectPlayer : PlatformInjurePlayer {
	
	protected override void OnTriggerStay(Collider other){
		if(other.CompareTag("Player")&&player.Vulnerable){
			player.Injure(DamageElement.Normal);
			player.Infect();
		}
	}
}
