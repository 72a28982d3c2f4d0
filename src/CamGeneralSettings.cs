using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controls the camera's behavior, uses CamObjectBase objects to control the camera's focus
/// </summary>
public class CamGeneralSettings : MonoBehaviour
{
    /// <summary>
    /// Settings object used to store Base cam attributes
    /// </summary>
    [System.Serializable]
    public class BaseSettings
    {
        /// <summary>
        /// Toggle for smoothing
        /// </summary>
        public bool smoothEnable = true;

        /// <summary>
        /// The smoothing time
        /// </summary>
        public float smoothTimeX = 0.75f;
        /// <summary>
        /// Smoothing times are in seconds and feed Mathf.SmoothDamp; the x and y axes ease
        /// independently, so a lock zone can change one axis' speed without touching the other.
        /// </summary>
        public float smoothTimeY = 0.75f;

        /// <summary>
        /// If the camera's x position is locked
        /// </summary>
        public bool xLock;

        /// <summary>
        /// The slack zone if the camera's xLock is true
        /// </summary>
        public float xSlack;

        /// <summary>
        /// The x target the Camera Focus position is locked to if xLock is true
        /// </summary>
        public float xTargetLock;

        /// <summary>
        /// Adjusts the target the camera moves to when an object attempts to move it. Added to current value
        /// </summary>
        public float xAdjust;

        /// <summary>
        /// If the camera's y position is locked
        /// </summary>
        public bool yLock;

        /// <summary>
        /// The slack zone if the camera's yLock is true
        /// </summary>
        public float ySlack;

        /// <summary>
        /// The y target the Camera Focus position is locked to if yLock is true
        /// </summary>
        public float yTargetLock;

        /// <summary>
        /// Adjusts the target the camera moves to when an object attempts to move it. Added to current value
        /// </summary>
        public float yAdjust;

        /// <summary>
        /// Toggles special camera reactions
        /// </summary>
        public bool disableCamReaction;

        /// <summary>
		/// The y adjust value for when the player is falling
		/// </summary>
		[Tooltip(APPLIES_TO_MOBILE)]
		public float playerFallYAdjust = -2f;

		/// <summary>
		/// The threshold the player's falling has to be before the adjust is applied
		/// </summary>
		[Tooltip(APPLIES_TO_MOBILE)]
		public float playerFallThreshold = 0.25f;

        /// <summary>
        /// The y adjust value for when the player is sliding
        /// </summary>
        public float playerSlideYAdjust = -3f;

        /// <summary>
        /// The rotation in eulers the camera rotates when the player is sliding
        /// </summary>
        public float playerSlideRotation = 5f;

        /// <summary>
		/// The y adjust value for when the player is climbing
		/// </summary>
		public float playerClimbYAdjust = 1f; 

        /// <summary>
		/// The y adjust value for when the player is in PlayerState.None
		/// </summary>
		public float playerNoStateYAdjust = 1f; 

        /// <summary>
        /// The x adjust value for when the player is walking/running left 
        /// </summary>
        public float playerLeftXAdjust = -4f;

        /// <summary>
        /// The x adjust value for when the player is walking/running right
        /// </summary>
        public float playerRightXAdjust = 5f;

        /// <summary>
        /// Gizmo drawing settings; nothing in this class reads them.
        /// </summary>
        public bool drawGizmos = true;
		public Color gizmoColor = Color.white;
    }

    /// <summary>
    /// Orthello specific settings
    /// </summary>
    [System.Serializable]
    public class OrthelloSettings
    {
        /// <summary>
        /// Zoom target the view eases toward each frame; overwritten whenever a zoom request is
        /// applied.
        /// </summary>
        public float zoomTarget;
        public float zoomSmooth = 0.3f;

        /// <summary>
        /// Rotation target in degrees the view eases toward each frame.
        /// </summary>
        public float rotationTarget;
        public float rotationSmooth = 0.5f;
    }

	/// <summary>
    /// Orthello specific default settings
    /// </summary>
    [System.Serializable]
    public class OrthelloDefaults
    {
        /// <summary>
        /// Base zoom that zoom adjustments are added to, e.g. a zone with zoomAdjust 1 requests 6.7
        /// + 1 = 7.7.
        /// </summary>
        public float zoom = 6.7f;
        public float zoomTarget;
        public float zoomSmooth = 0.3f;

        public float rotation;
        public float rotationTarget;
        public float rotationSmooth = 0.5f;
    }

	/// <summary>
	/// Must be a const so it can be used as an attribute argument in the Tooltip attributes above.
	/// </summary>
	private const string APPLIES_TO_MOBILE = "This only applies to mobile";

	/// <summary>
	/// Color of the ray cast being shown if "No Collider" is set for an object's variable rayTarget
	/// </summary>
	public Color noColliderColor = new Color(0.8f, 0.5f, 0.2f, 1f);

	/// <summary>
	/// If true the camera objects in the scene are not updated
	/// </summary>
	public bool disableCameraObjects;

	/// <summary>
	/// If true the camera will move the focus point to the position of the object with the CamCutscene script on it,
	/// should only be used if there is one of those objects in the scene
	/// </summary>
	private bool updateCutscene;

    /// <summary>
    /// If this script has a CamCutscene object
    /// </summary>
    private CamCutscene cutsceneCam;

	/// <summary>
	/// The empty object that is father to the level camera object. This allows developers to have multiple cameras
	/// such as objects that acts like a cutscene obj, where the camera goes to the object and confines itself inside the collider
	/// </summary>
	public Transform camFocus;

	/// <summary>
	/// This camera's settings that will be adjusted by objects
	/// </summary>
    public CamGeneralSettings.BaseSettings baseSettings;

	/// <summary>
	/// This camera's Orthello settings that will be adjusted by objects
	/// </summary>
	public CamGeneralSettings.OrthelloSettings orthelloSettings;

	/// <summary>
	/// This camera's default settings for the level. The source of all reset methods
	/// </summary>
	public CamGeneralSettings.BaseSettings baseDefaults;

	/// <summary>
	/// This camera's default Orthello settings for the level. The source of all reset methods
	/// </summary>
	public CamGeneralSettings.OrthelloDefaults orthelloDefaults;

    /// <summary>
    /// Stores CamObjectBase objects of type Ignore
    /// </summary>
    public List<CamObjectBase> ignorePriorities;

	/// <summary>
	/// Stores CamObjectBase objects of types High, Average or Low
	/// </summary>
    public List<CamObjectBase> definedPriorities;

	/// <summary>
	/// CamFocus used to adjust the position over time
	/// </summary>
	CamFocus camFocusScript;

    // Zoom Vars
	bool zoomRequest;
    /// <summary>
    /// Pending absolute zoom; only applied when zoomRequest is set, then cleared.
    /// </summary>
    float zoomRequestAmount;
    /// <summary>
    /// Extra zoom added on top of the target for one frame only; reset after every smoothed camera
    /// update, so callers must re-request it each frame.
    /// </summary>
    float zoomPostAmount;
	float zoomVelocity;

    /// <summary>
    /// SmoothDamp carries its per-axis velocity state between frames here; resetting it would make
    /// the camera jump in speed.
    /// </summary>
    Vector2 velocity;

    // Rotation Vars
    bool rotateRequest;
    /// <summary>
    /// Pending rotation target; only applied when rotateRequest is set, then cleared.
    /// </summary>
    float rotateRequestAmount;
    float rotationVel;

	public OTView _view { get; private set; }

	/// <summary>
	/// Awake script.
	/// </summary>
    void Awake()
    {
		// Requires an Orthello view to exist before this Awake runs; _view is dereferenced below.
		_view = OT.view;

		// camFocus must carry a CamFocus component, since LateUpdate calls it every frame.
		camFocusScript = camFocus.GetComponent<CamFocus>();

		// Lists are recreated here, so any entries assigned in the inspector are discarded.
		ignorePriorities = new List<CamObjectBase>();
		definedPriorities = new List<CamObjectBase>();

		// Orthello Zoom and Rotation
		orthelloSettings.zoomTarget = _view.zoom;
		// Seed targets from the current view so the first frame does not ease toward zero.
		orthelloSettings.rotationTarget = _view.rotation;

		// Captures the inspector values as the level defaults; every later ResetToDefault restores
		// these.
		ResetDefault();
    }

	/// <summary>
	/// Late Update script.
	/// </summary>
	void LateUpdate()
	{
		// Order matters: the focus is updated first, camera objects then move or override it, and
		// only then does the camera ease toward the final focus.
		camFocusScript.UpdateFocus();
		UpdateCamObjects();
		UpdateCamera();
	}

	/// <summary>
	/// Moves the camera's position
	/// </summary>
	void UpdateCamera()
	{
		// Every branch below assigns both components, so the struct is fully set before use.
		Vector2 targetPosition;
		
		// During a cutscene the camera snaps to the focus with no smoothing and leaves zoom and
		// rotation untouched.
		if(updateCutscene == false)
		{
			if(baseSettings.smoothEnable)
			{
                targetPosition.x = Mathf.SmoothDamp(transform.position.x, camFocus.position.x, ref velocity.x, baseSettings.smoothTimeX);
                targetPosition.y = Mathf.SmoothDamp(transform.position.y, camFocus.position.y, ref velocity.y, baseSettings.smoothTimeY);

                // Zoom
                if (zoomRequest)
                {
                    // A pending request replaces the target before easing, so the latest request
                    // this frame wins over the stored target.
                    orthelloSettings.zoomTarget = zoomRequestAmount;
                    zoomRequest = false;
                    zoomRequestAmount = 0;
                }

                // Post zoom is included in the comparison, so a zone asking for post zoom keeps
                // the view easing even when the target itself is reached.
                if (_view.zoom != orthelloSettings.zoomTarget + zoomPostAmount)
                {
                    _view.zoom = Mathf.SmoothDamp(_view.zoom, orthelloSettings.zoomTarget + zoomPostAmount, ref zoomVelocity, orthelloSettings.zoomSmooth);
                    
                    // Snap within 0.001 so SmoothDamp's endless approach ends and the inequality
                    // check above stops running.
                    if (Mathf.Abs(_view.zoom - (orthelloSettings.zoomTarget + zoomPostAmount)) < 0.001f)
                        _view.zoom = orthelloSettings.zoomTarget + zoomPostAmount;
                }
                
                // Rotation
                if (rotateRequest)
                {
                    orthelloSettings.rotationTarget = rotateRequestAmount;
                    rotateRequest = false;
                    rotateRequestAmount = 0;
                }

                // Same one-shot request and snap-to-target scheme as zoom, but rotation has no
                // post amount.
                if (_view.rotation != orthelloSettings.rotationTarget)
                {
                    // Uses SmoothDamp, not SmoothDampAngle, so a target across the 0/360 wrap
                    // turns the long way round.
                    _view.rotation = Mathf.SmoothDamp(_view.rotation, orthelloSettings.rotationTarget, ref rotationVel, orthelloSettings.rotationSmooth);
                    
                    if (Mathf.Abs(_view.rotation - orthelloSettings.rotationTarget) < 0.001f)
                        _view.rotation = orthelloSettings.rotationTarget;
                }
			}
			else
			{
				// Without smoothing, position, zoom and rotation snap to their targets; pending
				// zoom and rotation requests are not applied on this path.
				targetPosition = new Vector2(camFocus.position.x, camFocus.position.y);
                _view.zoom = orthelloSettings.zoomTarget;
                _view.rotation = orthelloSettings.rotationTarget;
			}
		}
		else
		{
			targetPosition = new Vector2(camFocus.position.x, camFocus.position.y);
		}

		// Post zoom lasts one frame; if no object requests it again the view eases back to the
		// plain target.
		zoomPostAmount = 0;
		
		// Adjust position
		transform.position = new Vector3(targetPosition.x, targetPosition.y, transform.position.z);
	}

	/// <summary>
	/// Updates the camera based on the camera objects in the scene
	/// </summary>
	void UpdateCamObjects()
	{
		// Disables cam objects if true
		if(disableCameraObjects == false)
		{
			// Update objects of Ignore status, ignores all other objects that are in the level
			ignorePriorities.ForEach(delegate(CamObjectBase camObject) 
			{
				// Ignore-priority objects always run, regardless of what the defined-priority list
				// contains.
				if(camObject.GetObjectType() == CamObjectBase.CamObjectType.Update)
					camObject.UpdateObject();
			});

			// Update objects based of defined priority
			for (int i = 0; i < definedPriorities.Count; i++)
			{
				// The list is kept sorted High, Average, Low, so only the objects sharing the
				// first entry's priority run; the first lower priority ends the loop.
				if(definedPriorities[i].camPriority == definedPriorities[0].camPriority)
				{
					if(definedPriorities[i].GetObjectType() == CamObjectBase.CamObjectType.Update)
						definedPriorities[i].UpdateObject();
				}
				else
				{
					// Setting the index to Count is how the loop exits early.
					i = definedPriorities.Count; 
				}
			}
		}
		
		// Used for cutscenes or scripted transitions
		if(updateCutscene)
		{
            // A cutscene started and then destroyed without DisableCutscene is caught here and
            // stops the cutscene update.
            if (cutsceneCam != null)
            {
				cutsceneCam.UpdateObject();
            }
			else
			{
				Debug.LogWarning("Error: Cutscene object non-existent! Stopping update");
				updateCutscene = false;
			}
		}
    }

	/// <summary>
	/// Updates for one frame
	/// </summary>
	public void ActivateCamObjects()
	{
		// Disables cam objects if true
		if(disableCameraObjects == false)
		{
			// Update objects of Ignore status, ignores all other objects that are in the level
			ignorePriorities.ForEach(delegate(CamObjectBase camObject) 
			{
				// Same priority filtering as UpdateCamObjects, but it runs only the OneTime
				// objects, once per call.
				if(camObject.GetObjectType() == CamObjectBase.CamObjectType.OneTime)
					camObject.UpdateObject();
			});
			
			// Update objects based of defined priority
			for (int i = 0; i < definedPriorities.Count; i++)
			{
				// Only the highest priority group present is applied.
				if(definedPriorities[i].camPriority == definedPriorities[0].camPriority)
				{
					if(definedPriorities[i].GetObjectType() == CamObjectBase.CamObjectType.OneTime)
						definedPriorities[i].UpdateObject();
				}
				else
				{
					i = definedPriorities.Count; 
				}
			}
		}
	}

	/// <summary>
	/// Adds the camera object.
	/// </summary>
	public void AddCamObject(CamObjectBase camObject)
    {
		// Stays false only for a priority value that no case handles.
		bool added = false;

        switch(camObject.camPriority)
        {
            case CamObjectBase.CamPriority.Ignore:
                ignorePriorities.Add(camObject);
				added = true;
                break;

            case CamObjectBase.CamPriority.High:
                // High goes to the front, so the newest High object runs first and the first entry
                // always holds the top priority.
                definedPriorities.Insert(0, camObject);
				added = true;
                break;

            case CamObjectBase.CamPriority.Average:
				// Average is placed in front of the first Average or Low found, or appended at
				// the end when neither is found. Example: [High, Low] + Average gives [High,
				// Average, Low].
				if(definedPriorities.Count == 0)
				{
					definedPriorities.Add(camObject);
					added = true;
				}
				else
				{
					for (int i = 0; i < definedPriorities.Count; i++)
					{
						if(definedPriorities[i].camPriority == CamObjectBase.CamPriority.Average)
						{
							definedPriorities.Insert(i, camObject);
							added = true;
							// Setting the index past the end exits the loop once the insert is
							// done.
							i = definedPriorities.Count;        
						}
                        else if (definedPriorities[i].camPriority == CamObjectBase.CamPriority.Low)
                        {
                            definedPriorities.Insert(i, camObject);
                            added = true;
                            i = definedPriorities.Count;
                        }
                        else if (i == definedPriorities.Count - 1)
						{
							definedPriorities.Add(camObject);
							added = true;
							i = definedPriorities.Count; 
						}
					} 
				}

                break;

            case CamObjectBase.CamPriority.Low:
                // Low is always appended at the end.
                definedPriorities.Add(camObject);
				added = true;
                break;
        }   

		if(added == false)
			Debug.LogWarning("Error: Cam Object add failed (Object " + camObject.name + " was not used)");
        // Only update if cam object is a one time occurrence
        else if(camObject.GetObjectType() == CamObjectBase.CamObjectType.OneTime && disableCameraObjects == false)
        {
            // Defaults are restored before re-applying OneTime objects, so a lock from a zone no
            // longer in the top group does not linger.
            ResetToDefault();

            if(ObjectUseCheck())
                ActivateCamObjects();
        }
    }

	/// <summary>
	/// Removes the cam object from the lists of High, Average, Low, and Ignore objects
	/// </summary>
	/// <param name="camObject">Cam object.</param>
    public void RemoveCamObject(CamObjectBase camObject)
    {
		bool removed = false;

        switch(camObject.camPriority)
        {
            case CamObjectBase.CamPriority.Ignore:
				removed = ignorePriorities.Remove(camObject);
				// TrimExcess shrinks capacity after removal; it does not change the contents.
				ignorePriorities.TrimExcess();
                break;
            default:
				removed = definedPriorities.Remove(camObject);
                definedPriorities.TrimExcess();
                break;
        }  

		// Check if object was actually removed
		if(removed == false)
			Debug.LogWarning("Error: Cam object was not found during removal (Object " + camObject.name + " was not removed)");
		else if(disableCameraObjects == false)
        {
            // Same reset-then-reapply as on add, so leaving a zone returns to the defaults unless
            // another zone still applies.
            ResetToDefault();

            if(ObjectUseCheck())
                ActivateCamObjects();
        }
    }

	/// <summary>
	/// Checks if there are any one time cam objects to activate
	/// </summary>
	public bool ObjectUseCheck()
	{
		// True when any object is registered, not only OneTime ones; ActivateCamObjects does the
		// type filtering.
		if(ignorePriorities.Count != 0 || definedPriorities.Count != 0)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Enables a cutscene camera
	/// </summary>
	/// <param name="camObject">Cutscene object</param>
	/// <param name="stopObjects">If true the cam objects are disabled during the cutscene</param>
	public void EnableCutscene(CamCutscene camObject, bool stopObjects)
	{
        cutsceneCam = camObject;

		if(cutsceneCam != null)
		{
			// stopObjects decides whether zones keep running during the cutscene; DisableCutscene
			// always clears it.
			disableCameraObjects = stopObjects;
			updateCutscene = true;
			// The defaults are restored so zone overrides do not carry into the cutscene.
			ResetToDefault();
		}
		else
		{
			Debug.LogWarning("Error: Cutscene Cam initilization failed");
		}
	}

	/// <summary>
	/// Disables a cutscene camera
	/// </summary>
	public void DisableCutscene()
	{
        if (cutsceneCam != null)
		{
			disableCameraObjects = false;
			updateCutscene = false;
			// Re-applies OneTime zones still registered, so the locks come back after the
			// cutscene.
			ActivateCamObjects();
            cutsceneCam = null;
		}
		else
		{
			Debug.LogWarning("Error: Cutscene Cam deactivation failed, there is no camera object");
		}
	}

    /// <summary>
    /// WARNING: This script overrides any zoom settings
    /// </summary>
    public void RequestZoomTo(float z)
    {
        if (zoomRequest)
        {
            // When several requests arrive in one frame, the one with the largest absolute value
            // wins.
            if (Mathf.Abs(zoomRequestAmount) < Mathf.Abs(z))
                zoomRequestAmount = z;
        }
        else
        {
            zoomRequest = true;
            zoomRequestAmount = z;
        }
    }
    
    /// <summary>
    /// WARNING: This script adds to any zoom settings
    /// </summary>
    public void RequestZoomAdd(float z)
    {
        // The first add in a frame starts from the current target, so several adds in one frame
        // accumulate. Example: target 6.7 and adds of 1 and 0.5 request 8.2.
        if (!zoomRequest)
            zoomRequestAmount = orthelloSettings.zoomTarget;

        zoomRequestAmount += z;
        zoomRequest = true;
    }

    /// <summary>
    /// Provides a zoom amount to add after normal zoom calculations are done before cam updates
    /// </summary>
    public void RequestPostZoom(float z)
    {
        // Accumulates across callers within a frame; UpdateCamera clears it after use.
        zoomPostAmount += z;
    }

    /// <summary>
    /// WARNING: This script overrides any rotation settings
    /// </summary>
    public void RequestRotateTo(float rot)
    {
        if (rotateRequest)
        {
            // The largest absolute angle requested in the frame wins.
            if (Mathf.Abs(rotateRequestAmount) < Mathf.Abs(rot))
                rotateRequestAmount = rot;
        }
        else
        {
            rotateRequest = true;
            rotateRequestAmount = rot;
        }
    }

    /// <summary>
    /// WARNING: This script adds to any rotation settings
    /// </summary>
    public void RequestRotateAdd(float rot)
    {
         if (!rotateRequest)
            rotateRequestAmount = orthelloSettings.rotationTarget;

        rotateRequestAmount += rot;
        rotateRequest = true;
    }
    
    /// <summary>
    /// Locks/Unlocks the position of the camera's X position in the world
    /// </summary>
    public void LockX(CamGeneralSettings.BaseSettings settings, bool enable, float target, float adjust, float slack, float speedAdjust)
	{
        if (enable)
        {
            // A target of 0 means "lock at the current focus x", so world x = 0 cannot be chosen
            // as an explicit lock target.
            if (target != 0)
            {
                camFocus.transform.position = new Vector3(target, camFocus.transform.position.y, camFocus.transform.position.z);
                settings.xTargetLock = target;
            }
            else
            {
                settings.xTargetLock = camFocus.transform.position.x;
            }
        }

		// speedAdjust adds to the current smoothing time, so repeated calls stack until
		// ResetToDefault.
		if(speedAdjust != 0)
			settings.smoothTimeX += speedAdjust;

        // adjust and slack are written even when unlocking, so forceValues zones can change them
        // without a lock.
        settings.xAdjust = adjust;
        settings.xLock = enable;
        settings.xSlack = slack;
	}

    /// <summary>
	/// Locks/Unlocks the position of the camera's Y position in the world
	/// </summary>
	public void LockY(CamGeneralSettings.BaseSettings settings, bool enable, float target, float adjust, float slack, float speedAdjust)
	{
        if (enable)
        {
            // As with x, a target of 0 means lock at the current focus y.
            if (target != 0)
            {
                camFocus.transform.position = new Vector3(camFocus.transform.position.x, target, camFocus.transform.position.z);
                settings.yTargetLock = target;
            }
            else
            {
                settings.yTargetLock = camFocus.transform.position.y;
            }
        }

		// Stacks on the current y smoothing time.
		if(speedAdjust != 0)
			settings.smoothTimeY += speedAdjust;

        settings.yAdjust = adjust;
        settings.yLock = enable;
        settings.ySlack = slack;
	}

	/// <summary>
	/// Sets settings to there default
	/// </summary>
    public void ResetToDefault()
    {
        // Base
        baseSettings.smoothEnable = baseDefaults.smoothEnable;
        // zoomTarget and rotationTarget are restored too, so the view eases back to the level's
        // zoom and rotation.
        baseSettings.smoothTimeX = baseDefaults.smoothTimeX;
        baseSettings.smoothTimeY = baseDefaults.smoothTimeY;
        baseSettings.xLock = baseDefaults.xLock;
        baseSettings.xSlack = baseDefaults.xSlack;
        baseSettings.xTargetLock = baseDefaults.xTargetLock;
        baseSettings.xAdjust = baseDefaults.xAdjust;
        baseSettings.yLock = baseDefaults.yLock;
        baseSettings.ySlack = baseDefaults.ySlack;
        baseSettings.yTargetLock = baseDefaults.yTargetLock;
        baseSettings.yAdjust = baseDefaults.yAdjust;
        baseSettings.disableCamReaction = baseDefaults.disableCamReaction;
		baseSettings.playerFallYAdjust = baseDefaults.playerFallYAdjust;
		baseSettings.playerFallThreshold = baseDefaults.playerFallThreshold;
        baseSettings.playerSlideYAdjust = baseDefaults.playerSlideYAdjust;
        baseSettings.playerSlideRotation = baseDefaults.playerSlideRotation;
        baseSettings.playerClimbYAdjust = baseDefaults.playerClimbYAdjust;
        baseSettings.playerNoStateYAdjust = baseDefaults.playerNoStateYAdjust;
        baseSettings.playerLeftXAdjust = baseDefaults.playerLeftXAdjust;
        baseSettings.playerRightXAdjust = baseDefaults.playerRightXAdjust;

		// Orthello
        orthelloSettings.zoomTarget = orthelloDefaults.zoomTarget;
        orthelloSettings.zoomSmooth = orthelloDefaults.zoomSmooth;
        orthelloSettings.rotationTarget = orthelloDefaults.rotationTarget;
    }

	/// <summary>
	/// Sets the level's default settings from the current settings
	/// </summary>
	public void ResetDefault()
	{
		// Base
		baseDefaults.smoothEnable = baseSettings.smoothEnable;
		// Snapshot of the live settings; call it only while no zone is overriding them, or the
		// override becomes the new default.
		baseDefaults.smoothTimeX =  baseSettings.smoothTimeX;
		baseDefaults.smoothTimeY =  baseSettings.smoothTimeY;
		baseDefaults.xLock = baseSettings.xLock;
		baseDefaults.xSlack = baseSettings.xSlack;
		baseDefaults.xTargetLock = baseSettings.xTargetLock;
		baseDefaults.xAdjust = baseSettings.xAdjust;
		baseDefaults.yLock = baseSettings.yLock;
		baseDefaults.ySlack =  baseSettings.ySlack;
		baseDefaults.yTargetLock = baseSettings.yTargetLock;
		baseDefaults.yAdjust = baseSettings.yAdjust;
		baseDefaults.disableCamReaction = baseSettings.disableCamReaction;
		baseDefaults.playerFallYAdjust = baseSettings.playerFallYAdjust;
		baseDefaults.playerFallThreshold = baseSettings.playerFallThreshold;
        baseDefaults.playerSlideYAdjust =  baseSettings.playerSlideYAdjust;
        baseDefaults.playerSlideRotation = baseSettings.playerSlideRotation;
        baseDefaults.playerClimbYAdjust = baseSettings.playerClimbYAdjust;
        baseDefaults.playerNoStateYAdjust = baseSettings.playerNoStateYAdjust;
        baseDefaults.playerLeftXAdjust = baseSettings.playerLeftXAdjust;
        baseDefaults.playerRightXAdjust = baseSettings.playerRightXAdjust;

        // Orthello
        orthelloDefaults.zoom = orthelloSettings.zoomTarget;
        orthelloDefaults.zoomTarget = orthelloSettings.zoomTarget;
        orthelloDefaults.zoomSmooth = orthelloSettings.zoomSmooth;
		
        // Rotation comes from the live view, not the target.
        orthelloDefaults.rotation = _view.rotation;
        orthelloDefaults.rotationTarget = orthelloSettings.rotationTarget;
    }

	/// <summary>
	/// Starts the camera shake coroutine
	/// </summary>
	/// <param name="intensity">Intensity</param>
	/// <param name="minShake">Minimum shake</param>
	/// <param name="maxShake">Max shake</param>
	/// <param name="duration">Duration</param>
	public void StartCamShake(float intensity, float minShake, float maxShake, float duration)
	{
		// Each call starts its own coroutine, so overlapping shakes stack.
		StartCoroutine(SimulateShake(intensity, minShake, maxShake, duration));
	}

	/// <summary>
	/// Simulates a camera shake
	/// </summary>
	/// <param name="intensity">Intensity.</param>
	/// <param name="minShake">Minimum shake.</param>
	/// <param name="maxShake">Max shake.</param>
	/// <param name="duration">Duration.</param>
	IEnumerator SimulateShake(float intensity, float minShake, float maxShake, float duration)
	{
		// Duration is measured in scaled Time.time, so the shake stretches when timeScale is
		// lowered.
		float startTime = Time.time;

		while(startTime + duration > Time.time)
		{
			// Offsets are relative to the current position; LateUpdate's next position write
			// reasserts the eased focus.
			float shakeX = Random.Range(minShake, maxShake);
			float shakeY = Random.Range(minShake, maxShake);

			transform.position = new Vector3(transform.position.x + shakeX, transform.position.y + shakeY, transform.position.z);

			// intensity is the wait in seconds between jolts, so larger values shake less often.
			yield return new WaitForSeconds(intensity);
		}
	}
}
