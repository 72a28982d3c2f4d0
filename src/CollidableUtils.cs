using UnityEngine;

public class CollidableUtils : MonoBehaviour {
  
  [ContextMenu ("Snap to nearest platform")]
	public void SnapToNearestPlatform()
  {
    PlatformLevel level = GameObject.FindWithTag("Level").GetComponent<PlatformLevel>();

    Platform foundPlatform = null;
    float minDist = -1f;
    foreach(Platform platform in level.Platforms)
    {
      float dist = Vector3.Distance(transform.position, platform.Collider.ClosestPointOnBounds(transform.position));

      // A distance of zero means the object is inside or touching that platform's bounds, which
      // makes it the nearest.
      if(dist >= 0)
      {
        if(minDist < 0 || dist < minDist)
        {
          foundPlatform = platform;
          minDist = dist;
        }
      }
    }

    if(foundPlatform != null)
    {
      SnapToPlatformTop(foundPlatform);
    }
  }

  public void SnapToPlatformTop(Platform platform)
  {
    // Moves the object so its collider's bottom lands on the platform's top edge.
    transform.Translate(0, -collider.bounds.min.y + platform.Rectangle.Top, 0);
  }
}
