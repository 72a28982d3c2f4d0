/*
 * Keeps the parent ICollidable's platform set current. At start it adds every level platform whose
 * collider bounds intersect this object's collider. After that, trigger entries and exits on the
 * level's platform layer add or remove the platform looked up by the other collider's name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity delivers trigger events only when a Rigidbody is involved.
/// </summary>
[RequireComponent (typeof(Rigidbody))]
public class PlatformDetectorHelper : MonoBehaviour {
	
	private ICollidable collidable;
	private PlatformLevel _level;
	
	public void Awake() {
		collidable = (ICollidable) transform.parent.GetComponent(typeof(ICollidable));
		_level = GameObject.FindWithTag ("Level").GetComponent<PlatformLevel> ();
	}
	public void Start() {
		foreach (Platform p in _level.Platforms) {
			if (p.Collider.bounds.Intersects (collider.bounds)) {
				collidable.Platforms.Add(p);
			}
		}
	}
	public void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == this._level.platformLayer) {
            Platform p = _level.GetPlatformByName(other.name);
            if (p != null)
				collidable.Platforms.Add(p);
        }
	}
	public void OnTriggerExit(Collider other) {
        if (other.gameObject.layer == this._level.platformLayer) {
			Platform p = _level.GetPlatformByName(other.name);
            if (p != null)
				collidable.Platforms.Remove(p);
		}
	}
}
