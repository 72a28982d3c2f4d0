using UnityEngine;

public class GrantAbilities : MonoBehaviour {

	[Tooltip("These will be granted for free when this script runs")]
	public CollectibleAbility[] abilities;

	/// <summary>
	/// Learn each ability in the array.
	/// </summary>
	protected void Awake() {
		// Each listed ability is learned before any Start runs in this scene.
		foreach (var ability in abilities) {
			GameProgress.instance.Learn(ability);
		}
	}
}
