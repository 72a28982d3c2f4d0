using UnityEngine;
using System.Collections;

/// <summary>
/// An orb pickup (tag "Orb"), collected by the player or by the baby chasing it. A small orb adds
/// value orbs, a big orb adds them and counts toward the level's big-orb point, and a dark orb
/// takes value orbs away.
/// </summary>
public class Orb : MonoBehaviour {
	
	public enum OrbType {
		Small,
		Big,
		DarkBig
	}
	
	public OrbType orbType;
	public int value = 1;
	/// <summary>
	/// Time the collected orb takes to fly into its collector before it goes.
	/// </summary>
	public float collectDuration = 0.25f;
	
	private PlatformLevel level;
	
	public bool Collected { get; private set; }
	
	private void Awake() {
		GameObject levelObject = GameObject.FindWithTag("Level");
		if (levelObject != null)
			level = levelObject.GetComponent<PlatformLevel>();
	}
	
	// A chasing baby collects the orb through its AnimalOrbCollect.
	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player"))
			Collect(other.transform);
	}
	
	public void Collect(Transform collector) {
		if (Collected)
			return;
		Collected = true;
		collider.enabled = false;
		
		if (level != null) {
			switch (orbType) {
			case OrbType.Small:
				level.CollectOrbs(value);
				break;
			case OrbType.Big:
				level.CollectOrbs(value);
				level.CollectBigOrb();
				break;
			case OrbType.DarkBig:
				level.CollectOrbs(-value);
				break;
			}
		}
		
		GenericSoundScript sound = GetComponent<GenericSoundScript>();
		if (sound != null)
			sound.PlayGenericSound("OrbCollect");
		
		StartCoroutine(FlyTo(collector));
	}
	
	/// <summary>
	/// Removes a dark orb without touching the orb count, as a baby does on sight.
	/// </summary>
	public void DarkOrbDestroy() {
		if (Collected)
			return;
		Collected = true;
		collider.enabled = false;
		Destroy(gameObject);
	}
	
	private IEnumerator FlyTo(Transform collector) {
		Vector3 start = transform.position;
		for (float t = 0; t < collectDuration && collector != null; t += Time.deltaTime) {
			transform.position = Vector3.Lerp(start, collector.position, t / collectDuration);
			yield return null;
		}
		Destroy(gameObject);
	}
}
