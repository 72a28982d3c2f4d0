using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Abstract class representing a collidable so it can be used for AI and other game objects
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(AIPlatformUtil))]
public abstract class PlatformCollidableAI : MonoBehaviour, ICollidable
{
    /// <summary>
    /// The current velocity of this object, with an x and y value.
    /// </summary>
    public Vector2 velocity;
    #region Events

    /// <summary>
    /// Redefines the collision events so Platform can be used in the handler.
    /// </summary>
    public delegate void CollisionEvent(Platform platform);

    /// <summary>
    /// Raised when a collision with a platform begins.
    /// </summary>
    public event CollisionEvent OnNewCollision;

    /// <summary>
    /// Raised when a collision with a platform ends.
    /// </summary>
    public event CollisionEvent OnEndCollision;

    #endregion

    #region Components

    /// <summary>
    /// The direction this collidable object is currently aiming to go.
    /// </summary>
    public enum Direction
    {
        Right,
        Left,
    }
    /// <summary>
    /// The level that this npc is in.
    /// </summary>
    protected PlatformLevel _level;

    /// <summary>
    /// A sprite component for the AI. Used for keeping the collider accurate in terms of bounding boxes.
    /// </summary>
    protected OTAnimatingSprite _sprite;

    /// <summary>
    /// The box around the current AI object.
    /// </summary>
    protected BoxCollider _collider;

    /// <summary>
    /// The platform the AI object is currently standing on.
    /// </summary>
    protected Platform mainBottomPlatform;
    #endregion

    /// <summary>
    /// Used to calculate gravity vaiables;
    /// </summary>
    [System.Serializable]
    public class GravitySettings
    {
        public float gravityAccel = -9.8f;
        /// <summary>
        /// The terminal velocity is negative, so Mathf.Max in UpdateGravity limits how fast the
        /// object can fall.
        /// </summary>
        public float terminalVelocity = -8;
    }

    /// <summary>
    /// The direction this AI object is going to initially start walking to.
    /// </summary>
    public Direction moveDirection = Direction.Left;

    /// <summary>
    /// The gravity with which this npc will automatically fall towards the ground with.
    /// </summary>
    public GravitySettings gravSettings;

    /// <summary>
    /// The extra tolerance before an AI object will consider it has hit a ledge.
    /// </summary>
    public float edgeTolerance = 0.25f;

    #region Accessors

    public Rectangle BoundingBox
    {
        get;
        protected set;
    }

    public Vector2 Position
    {
        get
        {
            return transform.position;
        }
        set
        {
            // Z is always forced to 0, so setting Position drops any depth the transform had.
            transform.position = new Vector3(value.x, value.y, 0);
        }
    }

    /// <summary>
    /// The platforms that the AI is currently colliding with.
    /// </summary>
    public ICollection<Platform> Platforms
    {
        get;
        protected set;
    }

    public CollisionHandler Handler 
    { 
        get; 
        protected set; 
    }

    /// <summary>
    /// Indicates whether the npc is on the ground.
    /// </summary>
    public bool onGround 
    {
        get;
        protected set;
    }
    
    #endregion

    #region Lifecycle Methods

    /// <summary>
    /// Overridable method for initializing the AI's state.
    /// </summary>
    protected virtual void Awake()
    {
        // A HashSet makes repeated enter events for the same platform leave only one entry.
        Platforms = new HashSet<Platform>();

        _level = GameObject.FindWithTag("Level").GetComponent<PlatformLevel>();
        _sprite = GetComponentInChildren<OTAnimatingSprite>();
        _collider = GetComponent<BoxCollider>();

        BoundingBox = Rectangle.GetRectangle(_collider);

        Handler = new CollisionHandler(this);

        onGround = true;

        velocity = new Vector2(0, 0);
    }

    /// <summary>
    /// Updates the characters bounding box.
    /// </summary>
    protected virtual void Start()
    {
        UpdateBoundingBox();
    }

    #endregion

    #region Collision

    // Process a collision on character enter
    protected virtual void OnTriggerEnter(Collider other)
    {
        // Events fire only for colliders on the level's platform layer whose names map to a known
        // Platform.
        if (OnNewCollision != null && other.gameObject.layer == _level.platformLayer)
        {
            Platform platform = _level.GetPlatformByName(other.name);

            if (platform != null)
            {
                OnNewCollision(platform);
            }
        }
    }

    /// <summary>
    /// Process a collision on character exit.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other)
    {
        if (OnEndCollision != null && other.gameObject.layer == _level.platformLayer)
        {
            Platform platform = _level.GetPlatformByName(other.name);

            if (platform != null)
            {
                OnEndCollision(platform);
            }
        }
    }

    #endregion

    #region World Interaction

    /// <summary>
    /// This function should be used to move a character in any AI script movement. The movement function
    /// is fairly basic and depends on updateGravity and moveDirection property being set in order to operate
    /// correctly. The collision handler is used because this function moves the parents gameObject as
    /// the colliders gameObject is a child.
    /// </summary>
    /// <param name="groundCheck" description="the movement should take into account ground checking for walking off."/>
    /// <returns>Returns if the AI object was able to move, if it couldn't it means they cannot walk,
    /// or are at the end of a platform so a hole.</returns>
    public virtual bool Move(bool groundCheck = true)
    {
        // The bounding box is refreshed before the edge test, since the transform may have moved
        // since the last frame.
        UpdateBoundingBox();

        // The ground check is skipped while airborne, so a falling object always keeps applying
        // gravity and moving.
        if (!onGround || !groundCheck || CanMoveInDirection(moveDirection))
        {
            UpdateGravity();
            Handler.ApplyMovement(velocity * Time.deltaTime);
            UpdateBoundingBox();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Updates the AI object's y direction with gravity based on whether or not
    /// this object is on the ground.
    /// </summary>
    public virtual void UpdateGravity()
    {
        if (onGround)
        {
            velocity.y = 0;
        }
        else
        {
            // With the defaults at 60 fps, about -0.16 is added each frame until the speed reaches
            // -8.
            velocity.y = Mathf.Max(gravSettings.terminalVelocity, velocity.y + gravSettings.gravityAccel * Time.deltaTime);
        }
    }

    /// <summary>
    /// Used by move calls to determine whether or not an AI object is walking off the edge
    /// of a cliff or platform.
    /// </summary>
    /// <returns>Returns true if we should move in the assigned direction</returns>
    public bool CheckForPlatformEdge(Direction movementDirection)
    {
        // This bypasses bugs with rooms that have an edge like a wall wall. 
        if (mainBottomPlatform == null)
        {
            // The standing platform is found lazily and kept until the ray below finds a new one.
            mainBottomPlatform = GrabStandingPlatform();

            // If there still is no platform, in all likelyhood this AI object got placed somewhere weird.
            if (mainBottomPlatform == null)
            {
                return false;
            }
        }

        Vector2 pos = new Vector2(0, 0);
        // Picks an origin point based on the direction.
        switch (movementDirection)
        {
            case Direction.Left:
                if (PastLeftEdge(mainBottomPlatform))
                {
                    // The ray is cast down from the leading edge at mid height, and 0.1 past the
                    // bottom of the box.
                    pos = new Vector2(BoundingBox.Left, BoundingBox.Center.y);
                }
                else
                {
                    return true;
                }
                break;
            case Direction.Right:
                if (PastRightEdge(mainBottomPlatform))
                {
                    pos = new Vector2(BoundingBox.Right, BoundingBox.Center.y);
                }
                else
                {
                    return true;
                }
                break;
        }

        // Defines a vertical ray to use to check for the platform under the object.
        RaycastHit hitInfo;
        int mask = 1 << _level.platformLayer;

        // Checks for a platform at the edge the object might move to.
        if (Physics.Raycast(pos, Vector3.down, out hitInfo, 0.1f + BoundingBox.Size.y / 2, mask))
        {
            Platform platform = _level.GetPlatformByName(hitInfo.transform.name);

            // Verifies the object is not moving on to a sliding platform 
            // by which it could walk off of because it is sliding, nor onto a
            // collider the level does not know as a platform.
            if (platform == null || platform.IsSliding())
            {
                return false;
            }

            // Updates the object's main standing platform class so other checks
            // can happen, and so the returns will obey its pls direction.
            mainBottomPlatform = platform;
            return true;
        }

        return false;
    }


    /// <summary>
    /// Used to ensure an ai object can move in the assigned direction.
    /// </summary>
    public bool CanMoveInDirection(Direction checkDirection)
    {

        switch (checkDirection)
        {
            case Direction.Left:
                foreach (Platform platform in Platforms)
                {
                    // When moving left, the platforms that count are those the handler reports
                    // this object is on the right edge of.
                    if (Handler.OnRightEdge(platform))
                    {
                        // The logic for this is that if the entityies top and bottom bounding
                        // boxes are bwteen the the platform's they cannot move otherwise they
                        // are able to move on one side of the object, and off the other,
                        // so can safely move.
                        if (BoundingBox.Bottom < platform.Rectangle.Top
                            && BoundingBox.Top > platform.Rectangle.Bottom)
                        {
                            return false;
                        }
                    }
                }
                return true;
            case Direction.Right:
                foreach (Platform platform in Platforms)
                {
                    if (Handler.OnLeftEdge(platform))
                    {
                        // The logic for this is that if the entityies top and bottom bounding
                        // boxes are bwteen the the platform's they cannot move otherwise they
                        // are able to move on one side of the object, and off the other,
                        // so can safely move.
                        if (BoundingBox.Bottom < platform.Rectangle.Top
                            && BoundingBox.Top > platform.Rectangle.Bottom)
                        {
                            return false;
                        }
                    }

                }
                return true;
        }
        return false;
    }

    /// <summary>
    /// Determines if an ai obkect has walked off the left edge of a platform.
    /// </summary>
    public bool PastLeftEdge(Platform platform)
    {
        // edgeTolerance lets the box stick out past the platform by up to 0.25 units before it
        // counts as off the edge.
        return BoundingBox.Left + edgeTolerance < platform.Rectangle.Left;
    }

    /// <summary>
    /// Determines if an ai obkect has walked off the right edge of a platform.
    /// </summary>
    public bool PastRightEdge(Platform platform)
    {
        return BoundingBox.Right - edgeTolerance > platform.Rectangle.Right;
    }

    /// <summary>
    /// Used by the CheckForPlatformEdge function to grab the initial platform
    /// so we can walk off in the correct direction, and to ensure the initial
    /// ground-check passes when the npc is not on an edge.
    /// </summary>
    /// <returns></returns>
    private Platform GrabStandingPlatform()
    {
        foreach (Platform platform in Platforms)
        {
            // Approximately needs a near exact match, so an object placed even slightly above its
            // platform will find none.
            if (Mathf.Approximately(BoundingBox.Bottom, platform.Rectangle.Top))
            {
                return platform;
            }
        }

        return null;
    }
    #endregion

    #region Helpers and Hacks

    /// <summary>
    /// This is based off a custom collidable class that has a bounding box function, because
    /// we need to move around the gameObject itself, the bounding box is not up to date and
    /// this function allows us to fix that.
    /// </summary>
    public void UpdateBoundingBox()
    {
        // The Rectangle is updated in place, so anyone holding BoundingBox sees the new values.
        BoundingBox.SetFromCollider(_collider);
    }

    /// <summary>
    /// The AI used to only use a box collider, however to fix problems with collisions on edges,
    /// there are now 4 seperate box colliders and this method must be called when the size of the
    /// sprite and the colliders mismatch.
    /// </summary>
    public void UpdateColliderToSprite()
    {
        // This may run from the editor before Awake has run, so the references are fetched on
        // demand.
        if (_collider == null || _sprite == null)
        {
            _collider = GetComponent<BoxCollider>();
            _sprite = GetComponentInChildren<OTAnimatingSprite>();
        }
        if (_sprite.collidable)
        { 
            // bounds.size is the world-space size, so it is divided by this object's scale to give
            // the collider the sprite's size in the world.
            Vector3 size = _sprite.GetComponent<BoxCollider>().bounds.size, scale = transform.lossyScale;
            _collider.size = new Vector3(size.x / scale.x, size.y / scale.y, size.z / scale.z);
        }
    }
    #endregion
}
