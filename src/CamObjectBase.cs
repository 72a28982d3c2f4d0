using UnityEngine;

/// <summary>
/// Base of the camera objects (lock zones, adjusters, interest points, cutscenes) that
/// CamGeneralSettings keeps in its priority lists and runs through UpdateObject.
/// </summary>
public abstract class CamObjectBase : MonoBehaviour {
	
	public enum CollideType {
		Sphere,
		Box
	}
	
	/// <summary>
	/// Update objects run every frame while listed; OneTime objects run when the lists change.
	/// </summary>
	public enum CamObjectType {
		Update,
		OneTime
	}
	
	/// <summary>
	/// Ignore objects always run; of the others only the highest listed priority runs.
	/// </summary>
	public enum CamPriority {
		Ignore,
		High,
		Average,
		Low
	}
	
	/// <summary>
	/// Shape of the trigger SetupCollider makes: width and height for a box, radius for a sphere.
	/// </summary>
	[System.Serializable]
	public class CollideSettings {
		public CollideType collideType = CollideType.Box;
		public float width = 1;
		public float height = 1;
		public float radius = 1;
	}
	
	[System.Serializable]
	public class XLockSettings {
		public bool xLock;
		public bool forceValues;
		public float xLockTarget;
		public float xPosAdjust;
		public float xLockSlack;
		public float xSpeedAdjust;
	}
	
	[System.Serializable]
	public class YLockSettings {
		public bool yLock;
		public bool forceValues;
		public float yLockTarget;
		public float yPosAdjust;
		public float yLockSlack;
		public float ySpeedAdjust;
	}
	
	public CamPriority camPriority;
	/// <summary>
	/// Subclasses fall back to the object tagged CamFollow when this is not set.
	/// </summary>
	public CamGeneralSettings camSettings;
	public CollideSettings collideSettings = new CollideSettings();
	protected CamObjectType camObjectType;
	
	public abstract void UpdateObject();
	
	public CamObjectType GetObjectType() {
		return camObjectType;
	}
	
	/// <summary>
	/// Adds a trigger shaped by collideSettings, for objects placed without a collider.
	/// </summary>
	protected void SetupCollider() {
		if (collideSettings.collideType == CollideType.Sphere) {
			SphereCollider sphere = gameObject.AddComponent<SphereCollider>();
			sphere.radius = collideSettings.radius;
			sphere.isTrigger = true;
		}
		else {
			BoxCollider box = gameObject.AddComponent<BoxCollider>();
			box.size = new Vector3(collideSettings.width, collideSettings.height, 1);
			box.isTrigger = true;
		}
	}
}
