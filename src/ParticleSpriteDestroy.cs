using UnityEngine;
using System.Collections;

/// <summary>
/// Break effect of bushes, cacti, breakable platforms and boulders: plays the particle system
/// under this object, flings the sprite away from the player (straight up when the player did not
/// hit it) while it spins and fades, then destroys this object.
/// </summary>
public class ParticleSpriteDestroy : MonoBehaviour {
	
	public float duration = 0.5f;
	public float speed = 4f;
	public float spin = 360f;
	
	/// <summary>
	/// The sprite is flung only when ownSprite is set; a boulder passes its own sprite, which it
	/// keeps, to an effect object of its own.
	/// </summary>
	public void StartParticle(PlatformPlayer player, OTSprite sprite, bool playerHit = true, bool ownSprite = true) {
		ParticleSystem particles = GetComponentInChildren<ParticleSystem>();
		if (particles != null)
			particles.Play();
		
		Vector2 direction = Vector2.up;
		if (playerHit && player != null)
			direction = new Vector2(transform.position.x < player.transform.position.x ? -1 : 1, 1).normalized;
		
		StartCoroutine(Break(ownSprite ? sprite : null, direction));
	}
	
	private IEnumerator Break(OTSprite sprite, Vector2 direction) {
		for (float t = 0; t < duration; t += Time.deltaTime) {
			if (sprite != null) {
				sprite.position = sprite.position + direction * (speed * Time.deltaTime);
				sprite.rotation += spin * Time.deltaTime;
				sprite.alpha = 1 - t / duration;
			}
			yield return null;
		}
		Destroy(gameObject);
	}
}
