using UnityEngine;

/// <summary>
/// Counterpart to the Lock Zone object. Will move the cam towards an object with collision
/// in the x and y directions
/// </summary>
public class CamInterestPoint : CamObjectBase 
{
    /// <summary>
    /// Distance type that the object's collision will check to determine how close the player is from the trigger object
    /// </summary>
    public enum DistanceType
    {
        /// <summary>
        /// Horizontal and Vertical match the box's half width or half height; DistanceFormula uses
        /// the radius.
        /// </summary>
        Horizontal,
        Vertical,
        DistanceFormula
    }

    /// <summary>
    /// Which coordinates the camera will be pulled to
    /// </summary>
    public enum PullCoordType
    {
        xOnly,
        yOnly,
        Both
    }

    /// <summary>
    /// Interest point base settings
    /// </summary>
    [System.Serializable]
    public class BaseSettings
    {
        /// <summary>
        /// Distance Type variable
        /// </summary>
        public DistanceType distanceType;

        /// <summary>
        /// Base camera movement strength, leave at 0 if its not needed
        /// </summary>
        public float moveStrength;

        /// <summary>
        /// The max amount the camera can be pulled away from the player
        /// </summary>
        public float maxMoveLerp = 1.0f;

        /// <summary>
        /// Set which coordinates the camera will be pulled only to
        /// </summary>
        public PullCoordType pullCoordType = PullCoordType.Both;
    }

    /// <summary>
    /// Zoom Type enum
    /// </summary>
    public enum ZoomType
    {
        /// <summary>
        /// Adds a percent of the value to the camera
        /// </summary>
        Positional,

        /// <summary>
        /// Directly adds the value to the camera
        /// </summary>
        Absolute
    }

    /// <summary>
    /// Orthello version settings
    /// </summary>
    [System.Serializable]
    public class OrthelloSettings
    {
        /// <summary>
        /// Type of zoom change that is used in the camera
        /// </summary>
        public ZoomType zoomType;

        /// <summary>
        /// Slighty zoom in when player approaches to give more of a cinematic feel
        /// </summary>
        public float zoomStrength;

        /// <summary>
        /// If this object should use post zoom or normal zoom
        /// </summary>
        public bool usePostZoom;

        /// <summary>
        /// The max percentage the zoom options can reach
        /// </summary>
        public float maxZoomLerp = 1.0f;
    }

    /// <summary>
    /// CamFocus script of the camera's focus point
    /// </summary>
    private CamFocus camFocus;

    /// <summary>
    /// Gameobject that is holding the collider currently
    /// </summary>
    private GameObject triggerObject;

    /// <summary>
    /// Last known position of the gameobject for one frame
    /// </summary>
    private Vector3 lastKnownPosition;

    /// <summary>
    /// Interest point base settings
    /// </summary>
    public BaseSettings baseSettings;

    /// <summary>
    /// Interest point orthello settings
    /// </summary>
    public OrthelloSettings orthelloSettings;

    /// <summary>
    /// Tag that will trigger the checks
    /// </summary>
    public string triggerTag = "Player";

    /// <summary>
    /// awake script
    /// </summary>
    void Awake()
    {
        // Falls back to the object tagged CamFollow, which must exist and carry
        // CamGeneralSettings.
        if (camSettings == null)
            camSettings = GameObject.FindWithTag("CamFollow").GetComponent<CamGeneralSettings>();

        // Get the CamFocus script to change it
        camFocus = camSettings.camFocus.GetComponent<CamFocus>();

        // Update type: while registered and in the top priority group it runs every frame.
        camObjectType = CamObjectType.Update;

        // Generate interest box if one is not made
        if (collider == null)
            SetupCollider();
    }

    /// <summary>
    /// On trigger enter script
    /// </summary>
    void OnTriggerEnter(Collider trigger)
    {
        // Checks if its the trigger tag that is being used
        if(trigger.CompareTag(triggerTag))
        {
            // The remembered object is what UpdateObject measures the pull from.
            triggerObject = trigger.gameObject;
            camSettings.AddCamObject(GetComponent<CamObjectBase>());
        }
    }

    /// <summary>
    /// On trigger exit script
    /// </summary>
    void OnTriggerExit(Collider trigger)
    {
        // Checks if its the trigger tag that is being used
        if (trigger.CompareTag(triggerTag))
        {
            triggerObject = null;
            // Removal resets the camera to its defaults and re-applies the remaining OneTime
            // zones.
            camSettings.RemoveCamObject(GetComponent<CamObjectBase>());
        }
    }

    /// <summary>
    /// Update script
    /// </summary>
    public override void UpdateObject()
    {
        if (triggerObject != null)
        {
            // After exit the last position is kept, so a pending update still uses a valid
            // distance.
            lastKnownPosition = triggerObject.transform.position;
        }

        float distFromTrigger = 0;

        // Base movement
        switch (baseSettings.distanceType)
        {
            case DistanceType.Horizontal:
                // Distance is from this object's center to the trigger object, on the chosen axis.
                distFromTrigger = Mathf.Abs(transform.position.x - lastKnownPosition.x);
                break;
            case DistanceType.Vertical:
                distFromTrigger = Mathf.Abs(transform.position.y - lastKnownPosition.y);
                break;
            case DistanceType.DistanceFormula:
                distFromTrigger = Vector2.Distance(transform.position, lastKnownPosition);
                break;
        }

        // If base position is anything but zero do math
        if (baseSettings.moveStrength != 0)
        {
            float lerpCalc;

            // Check distance calc type
            if(collideSettings.collideType == CollideType.Box && baseSettings.distanceType == DistanceType.Horizontal)
            {
                // Ratio of half-extent to distance: it grows as the player nears the center and is
                // 1 at the edge. Example: width 10, distance 2.5 gives 2.
                lerpCalc = collideSettings.width / 2 / distFromTrigger;
            }
            else if(collideSettings.collideType == CollideType.Box && baseSettings.distanceType == DistanceType.Vertical)
            {
                lerpCalc = collideSettings.height / 2 / distFromTrigger;
            }
            else
            {
                // Anything that is not a Box with Horizontal or Vertical uses the radius,
                // including a Box with DistanceFormula.
                lerpCalc = collideSettings.radius / distFromTrigger;
            }

            // Calculate lerp
            lerpCalc = baseSettings.moveStrength * 0.2f * (lerpCalc * lerpCalc);

            // Clamp
            if (lerpCalc > baseSettings.maxMoveLerp)
                lerpCalc = baseSettings.maxMoveLerp;

            // The axis left out of the pull copies the current focus, so only the chosen axes
            // move.
            Vector3 newCamPos = new Vector3(0,0,0);

            // Set Position
            switch (baseSettings.pullCoordType)
            {
                case PullCoordType.Both:
                    newCamPos.x = Mathf.Lerp(camFocus.transform.position.x, transform.position.x, lerpCalc);
                    newCamPos.y = Mathf.Lerp(camFocus.transform.position.y, transform.position.y, lerpCalc);
                    break;
                case PullCoordType.xOnly:
                    newCamPos.x = Mathf.Lerp(camFocus.transform.position.x, transform.position.x, lerpCalc);
                    newCamPos.y = camFocus.transform.position.y;
                    break;
                case PullCoordType.yOnly:
                    newCamPos.x = camFocus.transform.position.x;
                    newCamPos.y = Mathf.Lerp(camFocus.transform.position.y, transform.position.y, lerpCalc);
                    break;
            }

            // Keeps the focus depth so the pull is purely 2D.
            newCamPos.z = camFocus.transform.position.z;

            // Transform the camera focus point down by a percent
            camFocus.transform.position = newCamPos;
        }

        // Orthello Zoom
        if(orthelloSettings.zoomStrength != 0 && orthelloSettings.zoomType == ZoomType.Positional)
        {
             float calc;

            // Check distance calc type
            if (collideSettings.collideType == CollideType.Box && baseSettings.distanceType == DistanceType.Horizontal)
            {
                // Zoom factor is 1 at the center and 0 at the edge. Example: width 10, distance
                // 2.5 gives 0.5.
                calc = 1 - distFromTrigger / (collideSettings.width / 2);
            }
            else if (collideSettings.collideType == CollideType.Box && baseSettings.distanceType == DistanceType.Vertical)
            {
                calc = 1 - distFromTrigger / (collideSettings.height / 2);
            }
            else
            {
                calc = 1 - distFromTrigger / (collideSettings.radius);
            }

            // Clamp
            if (calc > orthelloSettings.maxZoomLerp)
                calc = orthelloSettings.maxZoomLerp;

            // Mathf.Lerp clamps to 0..1, so a negative calc outside the edge yields no zoom and a
            // maxZoomLerp above 1 has no effect.
            float percentToZoom = Mathf.Lerp(0f, orthelloSettings.zoomStrength, calc);

            if (orthelloSettings.usePostZoom)
                camSettings.RequestPostZoom(percentToZoom);
            else
                camSettings.RequestZoomTo(camSettings.orthelloDefaults.zoom + percentToZoom);
        }
        else if(orthelloSettings.zoomStrength != 0 && orthelloSettings.zoomType == ZoomType.Absolute)
        {
            // Absolute zoom ignores distance and applies the full strength whenever the zone runs.
            camSettings.RequestZoomTo(camSettings.orthelloDefaults.zoom + orthelloSettings.zoomStrength);
        }
    }
}
