/*
 * Marks a spawn point that instantiates prefabs at its own position and rotation, with an optional
 * x and y offset. Reset makes it available again at once.
 */
using UnityEngine;

public class BreakawayGameplaySpawner : MonoBehaviour
{		
	public bool spawningAllowed;
	public float becomeAvailableAt;
	
	protected virtual void OnDrawGizmos()
	{
		if(spawningAllowed)
		{
			Gizmos.color = Color.blue;
		}
		else
		{
			Gizmos.color = Color.red;
		}
		
		// Draws three 50-unit rays 120 degrees apart, blue when spawning is allowed and red
		// otherwise.
		Vector3 theForward = transform.rotation * Vector2.up * 50;
		Gizmos.DrawRay(transform.position, theForward);
		Gizmos.DrawRay(transform.position, Quaternion.Euler(0, 0, 120) * theForward);
		Gizmos.DrawRay(transform.position, Quaternion.Euler(0, 0, -120) * theForward);
	}
	
	public virtual void Reset()
	{
		spawningAllowed = true;
		becomeAvailableAt = 0;
	}
	
	public virtual Transform Spawn(GameObject prefab, float xOffset = 0, float yOffset = 0)
	{
		return ((GameObject)Instantiate(prefab, transform.position + new Vector3(xOffset, yOffset, 0), transform.rotation)).transform;
	}
}
