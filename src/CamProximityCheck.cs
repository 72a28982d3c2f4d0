using UnityEngine;

/// <summary>
/// Rides on the camera focus during a camera cutscene and tells the cutscene when the focus has
/// come within the proximity of its current target.
/// </summary>
public class CamProximityCheck : MonoBehaviour {
	
	private CamCutscene cutscene;
	private GameObject target;
	private float proximity;
	
	public void SetCutsceneObject(CamCutscene cutsceneObject) {
		cutscene = cutsceneObject;
	}
	
	public void SetTargetObject(GameObject targetObject, float proximityCheck) {
		target = targetObject;
		proximity = proximityCheck;
	}
	
	public void DestroySelf() {
		target = null;
		Destroy(gameObject);
	}
	
	private void Update() {
		// Measured on x and y only; the focus keeps its own depth.
		if (cutscene != null && target != null && Vector2.Distance(transform.position, target.transform.position) <= proximity) {
			cutscene.baseSettings.collided = true;
		}
	}
}
