/*
 * Wraps a platform GameObject and exposes its collider bounds as a cached Rectangle, along with
 * its tilt and tags. Equality is by GameObject, so platforms can be matched in collections.
 */
using UnityEngine;
public class Platform {
	private GameObject client;
	private Rectangle rectangle;
	public Platform(GameObject go) {
		client = go;
		rectangle = null;
	}
	public static bool IsSliding(GameObject go) {
		float rotation = go.transform.eulerAngles.z;
		// Euler z reads as 0 to 360, so a tilt beyond 0.3 degrees either way counts as sliding; a
		// negative one reads as 359.7 or less.
		return rotation <= 359.7f && rotation > 0.3f;
	}
	/// <summary>
	/// The rectangle is built from the collider's bounds on first read and cached, so later moves
	/// of the object are not reflected. With no GameObject, a new empty rectangle is returned each
	/// time and nothing is cached.
	/// </summary>
	public Rectangle Rectangle {
		get {
			if (rectangle == null) {
				return client != null
					? rectangle = new Rectangle(client.collider.bounds.center.x, client.collider.bounds.center.y, client.collider.bounds.size.x, client.collider.bounds.size.y)
					: new Rectangle(0, 0, 0, 0);
			} else {
				return rectangle;
			}
		}
	}
	public Collider Collider {
		get {
			return client.collider;
		}
	}
	/// <summary>
	/// A z rotation strictly between 0 and 180 degrees gives Left; 0, and 180 up to 360, give
	/// Right.
	/// </summary>
	public PlayerDirection SlopeDirection {
		get {
			float rotation = client.transform.eulerAngles.z % 360;
			// assume right (positive) by default
			return (rotation > 0) && (rotation < 180) ? PlayerDirection.Left : PlayerDirection.Right; 
		}
	}
    public bool isClimbable() {
        if (client != null)
            return client.CompareTag("ClimbablePlatform");
        else return false;
    }
    public bool IsCeilingClimbable() {
        if (client != null)
            return client.CompareTag("CeilingClimbablePlatform");
        else return false;
    }
    public bool IsSliding() {
        return IsSliding(client);
    }
    public override string ToString() {
        return "Platform " + client.name;
    }
    /// <summary>
    /// Two platforms are equal when they wrap the same GameObject, and GetHashCode agrees by
    /// hashing that object.
    /// </summary>
    public bool Equals(Platform p) {
        return this.client == p.client;
    }
    public override bool Equals(object obj) {
        return this.Equals((Platform)obj);
    }
    public override int GetHashCode() {
        return client != null ? client.GetHashCode () : 0;
    }
}
