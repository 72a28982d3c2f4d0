using UnityEngine;
using System.Collections;

/// <summary>
/// One ring of the crying effect around a caged baby. Each cry it grows from nothing to
/// ringNumber times scalePerNumber while it fades, so the rings spread out wider and wider.
/// </summary>
public class BabyRing : MonoBehaviour {
	
	public int ringNumber = 1;
	public float duration = 0.6f;
	public float scalePerNumber = 0.25f;
	
	private OTSprite sprite;
	
	private void Awake() {
		sprite = GetComponentInChildren<OTSprite>();
		if (sprite != null)
			sprite.visible = false;
	}
	
	public void Activate() {
		StopAllCoroutines();
		StartCoroutine(Ring());
	}
	
	private IEnumerator Ring() {
		if (sprite != null)
			sprite.visible = true;
		for (float t = 0; t < duration; t += Time.deltaTime) {
			transform.localScale = Vector3.one * (ringNumber * scalePerNumber * t / duration);
			if (sprite != null)
				sprite.alpha = 1 - t / duration;
			yield return null;
		}
		if (sprite != null)
			sprite.visible = false;
	}
}
