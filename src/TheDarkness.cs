using UnityEngine;
using System.Collections;

/// <summary>
/// The wall of darkness that chases the player through a platform level. Its x is its front
/// edge. Once the player starts moving it advances at speed while Movement is on, and the player
/// dies when it comes within killDistance. Creatures react to it through their own triggers, as
/// it sits on the darkness layer.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TheDarkness : MonoBehaviour {
	
	private const int darknessLayer = 14;
	
	public float speed = 4f;
	public float killDistance = 0.5f;
	/// <summary>
	/// Optional sprite that DisplayFlash shows; nothing is shown without it.
	/// </summary>
	public OTSprite flash;
	public float flashDuration = 1f;
	
	private PlatformPlayer player;
	private bool started;
	
	/// <summary>
	/// Camera cutscenes switch this off to hold the darkness still.
	/// </summary>
	public bool Movement { get; set; }
	
	private void Awake() {
		gameObject.layer = darknessLayer;
		Movement = true;
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		player.OnPlayerStarted += () => started = true;
	}
	
	private void Update() {
		if (started && Movement) {
			transform.Translate(speed * Time.deltaTime, 0, 0);
		}
		if (player != null && player.transform.position.x - transform.position.x < killDistance) {
			player.Die();
			player = null;
		}
	}
	
	/// <summary>
	/// Shows the named frame on the flash sprite and fades it out, e.g. when a head start pushes
	/// the darkness back.
	/// </summary>
	public void DisplayFlash(string spriteName) {
		if (flash != null) {
			StopAllCoroutines();
			StartCoroutine(Flash(spriteName));
		}
	}
	
	private IEnumerator Flash(string spriteName) {
		flash.frameName = spriteName;
		flash.visible = true;
		for (float t = 0; t < flashDuration; t += Time.deltaTime) {
			flash.alpha = 1 - t / flashDuration;
			yield return null;
		}
		flash.visible = false;
	}
}
