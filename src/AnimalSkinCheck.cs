/*
 * On its first LateUpdate it hands its animal to the level's baby skin purchase check, then
 * removes itself.
 */
using UnityEngine;

public class AnimalSkinCheck : MonoBehaviour {
	private void LateUpdate () {
		GameObject.FindWithTag("Level").GetComponent<PlatformLevel>().CheckBabySkinPurchase(GetComponent<AnimalBase>());
		Destroy(this);
	}
}
