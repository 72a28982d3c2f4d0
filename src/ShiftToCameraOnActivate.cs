/*
 * On each enable, moves the object to the main camera's x and y, keeping its z.
 */
using UnityEngine;

public class ShiftToCameraOnActivate: MonoBehaviour
{
	private void OnEnable ()
	{
		Vector3 camerapos = Camera.main.transform.position;
		transform.position = new Vector3 (camerapos.x, camerapos.y, transform.position.z);
	}
}
