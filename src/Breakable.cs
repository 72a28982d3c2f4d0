/*
 * When the attacking player touches it, it reports the hit to the player and spawns the break
 * effect sprite at its own spot. It then destroys itself and plays an optional sound there.
 */
using UnityEngine;

public class Breakable : MonoBehaviour {
	public GameObject BreakPrefab;
	public AudioClip BreakSound;
	private PlatformPlayer _player;

	public void Start () {
		_player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlatformPlayer>();
	}

	public void OnTriggerStay(Collider other ) {
		if (other.tag == "Player" && _player.CheckAttacking()) {
			_player.AttackMadeContact();
			GameObject breakEffect = (GameObject)Instantiate (BreakPrefab, transform.position, transform.rotation);
			// Destroy takes effect after this frame, so the lines below can still read transform
			// and name.
			Destroy (gameObject);
			OTAnimatingSprite sprite = breakEffect.GetComponent<OTAnimatingSprite>();
			sprite.name += name;
			sprite.position = new Vector2(transform.position.x, transform.position.y);
			sprite.enabled = true;
			if (BreakSound != null) {
				AudioSource.PlayClipAtPoint(BreakSound, transform.position);
			}
		}
	}
}
