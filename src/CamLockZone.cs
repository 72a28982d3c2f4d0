using UnityEngine;

/// <summary>
/// This object will adjust certain settings in the camera. The Force Settings variable is used when
/// the override;s adjust method fails. This is most important during a continous fall because the target
/// position is larger than the current camera position when the player falls off the cliff
/// </summary>
public class CamLockZone : CamObjectBase
{
    /// <summary>
    /// Orthello version settings
    /// </summary>
    [System.Serializable]
    public class OrthelloSettings
    {
        /// <summary>
        /// Zoom set value 
        /// </summary>
        public float zoomSet;

        /// <summary>
        /// Zoom adjust value
        /// </summary>
        public float zoomAdjust;

        /// <summary>
        /// new zoom smooth value
        /// </summary>
        public float zoomSmoothSet;
    }

    /// <summary>
    /// The object tagged Player must exist with PlatformPlayer when this wakes up.
    /// </summary>
    private PlatformPlayer _player;
    /// <summary>
    /// Counts activations only when activationLimit is non-zero; reaching the limit destroys the
    /// zone on its next deactivation.
    /// </summary>
    private int activationCount;

    /// <summary>
    /// Used to react in OnTriggerStay only when the player's status changes.
    /// </summary>
    private PlayerStatus lastKnownStatus;

    /// <summary>
    /// 0 means unlimited activations.
    /// </summary>
    public int activationLimit;

	/// <summary>
	/// X target settings
	/// </summary>
    public XLockSettings xLockSettings;

	/// <summary>
	/// Y target settings
	/// </summary>
    public YLockSettings yLockSettings;

	/// <summary>
	/// Orthello target settings
	/// </summary>
	public OrthelloSettings orthelloSettings;

    /// <summary>
    /// If this object has been activated
    /// </summary>
    bool activated;

    /// <summary>
    /// The player status required to activate this box, only used if there is more than one player state
    /// </summary>
    public PlayerStatus[] requiredStatus;

    /// <summary>
    /// Tag that will activate this object
    /// </summary>
    public string triggerTag = "Player";

	/// <summary>
	/// Awake method
	/// </summary>
    void Awake()
    {
        if (camSettings == null)
            camSettings = GameObject.FindWithTag("CamFollow").GetComponent<CamGeneralSettings>();

        _player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();

        // OneTime: applied when it is added or removed and after cutscenes, not every frame.
        camObjectType = CamObjectType.OneTime;

        // Generate interest box if one is not made
        if (collider == null)
            SetupCollider();
    }

	/// <summary>
	/// Determines if the zone should be activated
	/// </summary>
	/// <param name="trigger">Collider that contacted this collider.</param>
    void OnTriggerEnter(Collider trigger)
    {
        // Checks if its the trigger tag that is being used
        if (trigger.CompareTag(triggerTag))
        {
            // With no required status, any matching tag activates the zone.
            if (requiredStatus.Length == 0)
            {
                ActivateZone();
            }
            else
            {
                for (int i = 0; i < requiredStatus.Length; i++)
                {
                    if (_player.Status == requiredStatus[i])
                    {
                        lastKnownStatus = _player.Status;
                        ActivateZone();

                        break;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Stays with a collider
	/// </summary>
	void OnTriggerStay(Collider trigger)
    {
        // Checks if its the trigger tag that is being used
        if(requiredStatus.Length > 0 && trigger.CompareTag(triggerTag))
        {
            // Re-checks only on a status change, so a player who enters in the wrong state can
            // still activate the zone later without leaving it.
            if(lastKnownStatus != _player.Status)
            {
				bool notActive = true;

                for (int i = 0; i < requiredStatus.Length; i++)
                {
                    if (_player.Status == requiredStatus[i])
                    {
                        ActivateZone();
						notActive = false;

                        break;
                    }
                    else
                    {
						notActive = true;
                    }
                }

				if(notActive)
                    DeactivateZone();

                // Recorded after the check so the same status is not processed twice.
                lastKnownStatus = _player.Status;
            }
        }
    }

	/// <summary>
	/// Deactivates the zone
	/// </summary>
	void OnTriggerExit(Collider trigger)
    {
        // Checks if its the trigger tag that is being used
        if (trigger.CompareTag(triggerTag))
        {
            DeactivateZone();
        }
    }

	/// <summary>
	/// Update script that only updates once
	/// </summary>
	public override void UpdateObject()
    {
        // forceValues lets a zone push adjust, slack and speed even while leaving the axis
        // unlocked.
        if (xLockSettings.xLock || xLockSettings.forceValues)
        {
            camSettings.LockX(camSettings.baseSettings, xLockSettings.xLock, xLockSettings.xLockTarget, xLockSettings.xPosAdjust, 
                xLockSettings.xLockSlack, xLockSettings.xSpeedAdjust);
        }


        if (yLockSettings.yLock || yLockSettings.forceValues)
        {
            camSettings.LockY(camSettings.baseSettings, yLockSettings.yLock, yLockSettings.yLockTarget, yLockSettings.yPosAdjust, 
                yLockSettings.yLockSlack, yLockSettings.ySpeedAdjust);
        }

        // An explicit zoomSet and zoomAdjust can both fire; RequestZoomTo keeps the larger
        // absolute value.
        if (orthelloSettings.zoomSet != 0)
        {
            camSettings.RequestZoomTo(orthelloSettings.zoomSet);
        }

        if (orthelloSettings.zoomAdjust != 0)
        {
            camSettings.RequestZoomTo(camSettings.orthelloDefaults.zoom + orthelloSettings.zoomAdjust);
        }

        if (orthelloSettings.zoomSmoothSet != 0)
        {
            // Written straight to the live settings; it holds until ResetToDefault.
            camSettings.orthelloSettings.zoomSmooth = orthelloSettings.zoomSmoothSet;
        }
    } 

	/// <summary>
	/// Activates the zone
	/// </summary>
	private void ActivateZone()
	{
        // The activated flag prevents duplicate list entries when status changes re-trigger
        // activation.
        if (!activated)
        {
            camSettings.AddCamObject(GetComponent<CamObjectBase>());
            activated = true;
        }

		// Status changes while inside the zone also count toward the limit.
		if(activationLimit != 0)
			activationCount++;
	}

	/// <summary>
	/// Deactivates the zone
	/// </summary>
	private void DeactivateZone()
	{
        if (activated)
        {
            camSettings.RemoveCamObject(GetComponent<CamObjectBase>());
            activated = false;
        }

		// Destruction happens only on deactivation, so the zone stays active until the player
		// leaves or changes status.
		if(activationLimit != 0 && activationCount >= activationLimit)
			Destroy(gameObject);
	}
}
