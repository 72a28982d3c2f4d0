using UnityEngine;

/// <summary>
/// A helper class to assist the StackableObject class in collision detection.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class StackableDetectorHelper : MonoBehaviour
{
    /// <summary>
    /// A refernece to the parent stackable class.
    /// </summary>
    private StackableObject _stackable;

    /// <summary>
    /// A lots of stackable calls involve checking the platform the material is on. This gets a
    /// reference to that.
    /// </summary>
    private PlatformLevel _level;

    /// <summary>
    /// Implement the awake method for the StackableDetectorHelper.
    /// </summary>
    public void Awake()
    {
		_stackable = (StackableObject) transform.parent.GetComponent(typeof(StackableObject));
        _level = GameObject.FindWithTag("Level").GetComponent<PlatformLevel>();
    }

    /// <summary>
    /// By the time the start method is called, the room has been generated for the level,
    /// so it should not have issues finding the platforms or colliders.
    /// </summary>
    public void Start()
    {
        foreach (Platform platform in _level.Platforms)
        {
            // This catches platforms that already overlap at spawn, since no enter event fires for
            // them.
            if (platform.Collider.bounds.Intersects(collider.bounds))
            {
                _stackable.Platforms.Add(platform);
            }
        }
    }
    
    /// <summary>
    /// On the detector detecting a nearby collider, we update it if it is a stackable object, and at least
    /// one platform object, to its parent's list of objects to allow for bind collider resizing. Also ensures
    /// the collider objects returned are used in the equality check for stackable objects to grow.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        // We do only want to update the Platorms list once, not per gameObject we find in there,
        // since platforms are just highlights.
        if (other.gameObject.layer == _level.platformLayer)
        {
            Platform platform = _level.GetPlatformByName(other.name);
            if (platform != null)
            {
			    _stackable.Platforms.Add(platform);
            }
        }
        // Since we have the binding collider class set as a trigger, we do not need to
        // worry about checking for it.
        else if (other.GetInstanceID() != _stackable.collider.GetInstanceID())
        {
            IStackable stackable = (IStackable)other.GetComponent(typeof(IStackable));
            if (stackable != null)
            {
                _stackable.Stackables.Add(stackable);
            }
        }
    }

    /// <summary>
    /// Removes the platform/object from the stackableObject. This allows us to properly shrink the bind
    /// collider. However due to inconsistencies in how the trigger works, we can't rely on this alone.
    /// </summary>
    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == _level.platformLayer)
        {
            Platform platform = _level.GetPlatformByName(other.name);
            if (platform != null)
            {
                _stackable.Platforms.Remove(platform);
            }
        }
        else
        {
            IStackable stackable = (IStackable)other.GetComponent(typeof(IStackable));
            if (stackable != null)
            {
                _stackable.Stackables.Remove(stackable);
            }
        }
    }
}
