/*
 * Injures the player with normal damage each time this object's particles hit something tagged
 * Player.
 */
using UnityEngine;

public class ParticleInjurePlatformPlayer : MonoBehaviour {

	PlatformPlayer player;

	protected void Awake () {
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
	}

	protected void OnParticleCollision (GameObject other) {

		if(other.CompareTag("Player")){

			player.Injure(DamageElement.Normal);

		}

	}

}
