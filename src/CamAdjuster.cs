/*
 * A camera trigger that, when an object tagged triggerTag enters, writes its lock, zoom and
 * world-bounds settings into the shared CamGeneralSettings. X and Y locks are sent only when
 * locking or forcing values. Zoom and bounds apply only when nonzero, so zero means leave
 * unchanged. Unless setOnlyToDefault is set, it then resets to defaults and reactivates camera
 * objects. A nonzero activationLimit destroys the trigger after that many activations.
 */
using UnityEngine;

public class CamAdjuster : CamObjectBase {
	
	public int activationLimit;
	public bool setOnlyToDefault;
	private int activationCount;
	public string triggerTag = "Player";
	public CamObjectBase.XLockSettings xLockSettings;
	public CamObjectBase.YLockSettings yLockSettings;
	public OrthelloSettings orthelloSettings;
	
	// ===============
	// class settings
	// ===============
	[System.Serializable]
	public class OrthelloSettings {
		public float zoomSet;
		public float zoomSmoothSet;
		public Rect worldBounds = new Rect(0, 0, 0, 0);
	}
	
	private void Awake () {
		// get camSettings if not set
		if (camSettings == null) {
			camSettings = GameObject.FindWithTag("CamFollow").GetComponent<CamGeneralSettings>();
		}

		// Marked OneTime, so its camera type is fixed whatever the inspector says.
		camObjectType = CamObjectType.OneTime;
		// setup collider if nonexistent
		if (collider == null) {
			SetupCollider();
		}
	}

	private void OnTriggerEnter (Collider trigger) {
		if (trigger.CompareTag(triggerTag)) {
			UpdateObject();
		}
	}

	public override void UpdateObject () {
		// setup X
		if (xLockSettings.xLock || xLockSettings.forceValues) {
			camSettings.LockX(camSettings.baseDefaults, xLockSettings.xLock, xLockSettings.xLockTarget, xLockSettings.xPosAdjust, xLockSettings.xLockSlack, xLockSettings.xSpeedAdjust);
		}
		// setup Y
		if (yLockSettings.yLock || yLockSettings.forceValues) {
			camSettings.LockY(camSettings.baseDefaults, yLockSettings.yLock, yLockSettings.yLockTarget, yLockSettings.yPosAdjust, yLockSettings.yLockSlack, yLockSettings.ySpeedAdjust);
		}
		// setup orthello
		if (orthelloSettings.zoomSet != 0) {
			camSettings.orthelloDefaults.zoom = orthelloSettings.zoomSet;
			camSettings.orthelloDefaults.zoomTarget = orthelloSettings.zoomSet;
		}
		if (orthelloSettings.zoomSmoothSet != 0) {
			camSettings.orthelloDefaults.zoomSmooth = orthelloSettings.zoomSmoothSet;
		}
		// An all-zero rect means unset. Any nonzero field applies the whole rect, with zeros in
		// the rest.
		if (orthelloSettings.worldBounds.x != 0 || orthelloSettings.worldBounds.y != 0
			|| orthelloSettings.worldBounds.width != 0 || orthelloSettings.worldBounds.height != 0) {
			OT.view.worldBounds = orthelloSettings.worldBounds;
		}
		
		// check if we set everything to default settings
		if (!setOnlyToDefault) {
			camSettings.ResetToDefault();
			camSettings.ActivateCamObjects();
			
		}
		// check activation limit
		if (activationLimit != 0) {
			++activationCount;
			if (activationCount >= activationLimit) {
				Destroy(gameObject);
			}
		}
	}
}
