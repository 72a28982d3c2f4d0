using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CamCutscene : CamObjectBase {
	
	private CamFocus camFocus;
	private PlatformPlayer player;
	private CamProximityCheck _proximityCheck;
	private TheDarkness _darkness;
	private PlatformMenu platformGui;
	public GameObject proximityPrefab;
	public int activationLimit;
	private int activationCount;
	public Status status;
	public BaseSettings baseSettings;
	public string triggerTag = "Player";
	/// <summary>
	/// Entry 0 must have a target; StartCutscene refuses to start otherwise.
	/// </summary>
	public CutsceneTarget[] cutsceneTargets = new CutsceneTarget[1];
	/// <summary>
	/// Reused for both per-target zoom changes and the zoom back on return.
	/// </summary>
	private float zoomSmooth = 1;
	private float startZoom;
	private float targetZoom;
	/// <summary>
	/// Index of the current cutscene target.
	/// </summary>
	private int targetIndex;
	private float timer;
	private float zoomVelocity;
	private Vector2 velocity = new Vector2(0, 0);
	private float playerSpeed;
	
	// ===============
	// class settings
	// ===============
	[System.Serializable]
	public class BaseSettings {
		public bool collisionActivated = true;
		public ReturnSettings returnSetting;
		/// <summary>
		/// Set by the proximity check when the focus reaches the target, and reset on every new
		/// target; it moves the state machine on.
		/// </summary>
		public bool collided;
		public bool haltCameraObjects = true;
		public bool letterBox = true;
		public bool disablePlayerMovement = true;
		public bool pauseDarkness = true;
		public float travelBackSmooth = 1;
		public float proximityCheck = 1;
	}
	
	[System.Serializable]
	public class CutsceneTarget {
		public GameObject target;
		public float zoomAdjust;
		public float travelSmooth = 1;
		public float proximityCheck = 2;
		public float waitTime = 3;
		public float zoomSmooth = 1;
	}
	
	public enum Status {
		Setup,
		MovingTowards,
		Waiting,
		Returning,
		Done
	}
	
	public enum ReturnSettings {
		Player,
		Disabled
	}

	private void OnDrawGizmos () {
if (baseSettings.collisionActivated) {
		if (camSettings == null) {
			camSettings = GameObject.FindWithTag("CamFollow").GetComponent<CamGeneralSettings>();
		}
		// see if we have a collider
		if (collider != null) {
			Gizmos.color = camSettings.baseSettings.gizmoColor;
		}
		else {
			Gizmos.color = camSettings.noColliderColor;
		}
		// draw an icon
		if(camSettings.baseSettings.drawGizmos) {
			Gizmos.DrawIcon (transform.position, "CamIcon.png", false);
			
			// draw collider if we have
			if (collideSettings.collideType == CollideType.Sphere) {
				Gizmos.DrawWireSphere (transform.position, collideSettings.radius);
			}
			else if (collideSettings.collideType == CollideType.Box) {
				Gizmos.DrawWireCube (transform.position, new Vector3 (collideSettings.width, collideSettings.height, 1));
			}
		}
}
	}

	private void Awake () {
		// get camSetting if not set
		if (camSettings == null) {
			camSettings = GameObject.FindWithTag("CamFollow").GetComponent<CamGeneralSettings>();
		}
		
		camFocus = camSettings.camFocus.GetComponent<CamFocus>();
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();

		// get darkness
		GameObject darkness = GameObject.FindWithTag("TheDarkness");
		if (darkness != null)
			_darkness = darkness.GetComponent<TheDarkness>();

		// get platformgui
		platformGui = GameObject.FindWithTag("Level").GetComponent<PlatformMenu>();
		
		// setup some stuff
		camPriority = CamPriority.Ignore;
		camObjectType = CamObjectType.Update;
		// Done is the idle state, so a trigger can start the cutscene.
		status = Status.Done;
		
		// check if we have a collider
		if (collider == null) {
			SetupCollider ();
		}
	}

	private void OnTriggerEnter (Collider trigger) {
		// check collision
		if (baseSettings.collisionActivated) {
			// Ignores triggers while a cutscene is running, so it cannot restart midway.
			if (status == Status.Done && trigger.CompareTag(triggerTag)) {
				StartCutscene();
			}
		}
	}

	public override void UpdateObject () {
		switch (status) {
			case Status.Setup : 
				// reset cutscene vars
				targetIndex = 0;
				// The zoom at start is kept so the return can restore it.
				startZoom = OT.view.zoom;
				targetZoom = startZoom;
				
				// disable player movement
				if (baseSettings.disablePlayerMovement) {
					StartCoroutine(StopPlayer());
				}
				
				// disable darkness
				if (baseSettings.pauseDarkness && _darkness != null) {
					_darkness.Movement = false;
				}

				// make the letterboxes
				if (baseSettings.letterBox) {
					platformGui.LetterBox();
				}

				// disable smoothing
				camSettings.baseSettings.smoothEnable = false;
				// center on the camera
				camFocus.transform.position = new Vector3 (camSettings.transform.position.x, camSettings.transform.position.y, camFocus.transform.position.z);

				// setup a new proximity check object
				_proximityCheck = Instantiate(proximityPrefab).GetComponent<CamProximityCheck>();
				_proximityCheck.transform.parent = camFocus.transform;
				_proximityCheck.transform.localPosition = Vector3.zero;
				
				// set the cutscene object
				_proximityCheck.SetCutsceneObject(GetComponent<CamCutscene>());
				
				// set first target
				NewTarget(cutsceneTargets[targetIndex].target, cutsceneTargets[targetIndex].proximityCheck, cutsceneTargets[targetIndex].zoomAdjust, cutsceneTargets[targetIndex].zoomSmooth);
				
				// run cutscene loop
				status = Status.MovingTowards;
			break;
						
			case Status.MovingTowards : 
				if (baseSettings.collided == false) {
					Vector3 cTarget = cutsceneTargets[targetIndex].target.transform.position;
					MoveFocus(new Vector3 (cTarget.x, cTarget.y, camFocus.transform.position.z), cutsceneTargets[targetIndex].travelSmooth);
				}
				else {
					// Wait time is measured from arrival, not from when the cutscene began.
					timer = Time.time;
					status = Status.Waiting;
				}
			break;
			
			case Status.Waiting :
				if (Time.time - timer < cutsceneTargets[targetIndex].waitTime) {
					Vector3 cTarget = cutsceneTargets[targetIndex].target.transform.position;
					// Keeps tracking the target while waiting, so moving targets stay framed.
					MoveFocus(new Vector3 (cTarget.x, cTarget.y, camFocus.transform.position.z), cutsceneTargets[targetIndex].travelSmooth);
				}
				else {
					++targetIndex;

					// check if we're at the end of the targets
					if (targetIndex == cutsceneTargets.Length) {
						// check return setting
						if (baseSettings.returnSetting == ReturnSettings.Disabled) {
							EndCutscene();
						}
						else {
							targetZoom = startZoom;
							zoomSmooth = camSettings.orthelloSettings.zoomSmooth;
							status = Status.Returning;
							NewTarget(player.gameObject, baseSettings.proximityCheck);
						}
					}
					else {
						status = Status.MovingTowards;
						NewTarget(cutsceneTargets[targetIndex].target, cutsceneTargets[targetIndex].proximityCheck, cutsceneTargets[targetIndex].zoomAdjust, cutsceneTargets[targetIndex].zoomSmooth);
					}
					timer = Time.time;
				}
			break;
				
			case Status.Returning :
				if (baseSettings.collided == false) {
					Vector3 pPos = player.transform.position;
					MoveFocus(new Vector3 (pPos.x, pPos.y, camFocus.transform.position.z), baseSettings.travelBackSmooth);
				}
				else {
					EndCutscene();
				}
			break;
					
		}
		
		// Runs every frame in any state, so zoom keeps easing even while waiting.
		UpdateZoom();
	
	}

	private void UpdateZoom () {
		if (OT.view.zoom != targetZoom) {
			OT.view.zoom = Mathf.SmoothDamp(OT.view.zoom, targetZoom, ref zoomVelocity, zoomSmooth);

			// round off float precision
			if (Mathf.Abs(OT.view.zoom - targetZoom) < 0.001) {
				OT.view.zoom = targetZoom;
			}
		}
	}
	
	/// <summary>
	/// Zoom adjustments add up: two targets with zoomAdjust 1 and 2 raise targetZoom by 3 over
	/// startZoom.
	/// </summary>
	private void NewTarget (GameObject target, float proximityCheck, float zoom = 0, float zoomSmoothing = 1) {
		// set the target in our proximity object
		_proximityCheck.SetTargetObject (target, proximityCheck);

		// do a zoom change, if required
		if (zoom != 0) {
			// A zero zoom leaves both the target zoom and its smoothing as they were.
			targetZoom += zoom;
			zoomSmooth = zoomSmoothing;
		}
		
		// reset collided
		baseSettings.collided = false;
	}
	
	/// <summary>
	/// Velocity is shared across targets, so motion carries smoothly from one target to the next.
	/// </summary>
	private void MoveFocus (Vector3 pos, float smooth) {
		// smooth move to position
		float xPos = Mathf.SmoothDamp(camFocus.transform.position.x, pos.x, ref velocity.x, smooth);
		float yPos = Mathf.SmoothDamp(camFocus.transform.position.y, pos.y, ref velocity.y, smooth);
		camFocus.transform.position = new Vector3 (xPos, yPos, pos.z);
	}

	private void EndCutscene () {
		// end cutscene
		status = Status.Done;
		// restore smoothing
		camSettings.baseSettings.smoothEnable = camSettings.baseDefaults.smoothEnable;
		// reset collided
		baseSettings.collided = false;
		// setup Cutscene Proximity prefab for removal
		_proximityCheck.DestroySelf();
		
		// re-enable player movement; a player not yet landed stops waiting and gets its speed back
		if (baseSettings.disablePlayerMovement) {
			StopAllCoroutines();
			player.Settings.movement.runningSpeed = playerSpeed;
			player.GetComponent<PlayerControls>().enabled = true; 
			player.GetComponent<PlayerMovement>().enabled = true;
		}

		// re-enable darkness
		if (baseSettings.pauseDarkness && _darkness != null) {
			_darkness.Movement = true;
		}
		
		// matte letterboxes
		if (baseSettings.letterBox) {
			platformGui.UnLetterBox();
		}

		// setup the camera to re-enable all previously halted CamObjects
		camSettings.DisableCutscene();
		
		// check activation limit
		if (activationLimit != 0 && activationCount >= activationLimit) {
			Destroy(gameObject);
		}
	}
	
	public void StartCutscene () {
		// make sure first CutsceneTarget is valid
		if (cutsceneTargets[0].target) {
			status = Status.Setup;
			camSettings.EnableCutscene (GetComponent<CamCutscene>(), baseSettings.haltCameraObjects);
		}
		else {
			Debug.LogError ("Camera Cutscene has no initial target object!", this);
		}
		
		// increment activation count, if required 
		if (activationLimit != 0) {
			// Counted even when the start is refused for a missing target.
			++activationCount;
		}
	}

	private IEnumerator StopPlayer () {
		player.GetComponent<PlayerControls>().enabled = false; 
		// The running speed is saved so it can be restored after the player lands, or by
		// EndCutscene when the cutscene ends first.
		playerSpeed = player.Settings.movement.runningSpeed;

		if (!player.OnGround()) {
			player.Status = PlayerStatus.Falling;
			// In mid-air the player is made to fall straight down with zero running speed.
			player.Settings.movement.runningSpeed = 0;
			player.velocity = new Vector2 (0, 0);
		}

		while (!player.OnGround()) {
			yield return null;
		}

		player.Settings.movement.runningSpeed = playerSpeed;
		player.Status = PlayerStatus.Idle;
		// Movement is switched off only after landing, so gravity still brings the player down.
		player.GetComponent<PlayerMovement>().enabled = false;
	}
}
