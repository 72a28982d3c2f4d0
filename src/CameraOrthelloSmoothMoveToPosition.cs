using UnityEngine;

/// <summary>
/// Eases the camera toward target each frame, so menus can pan between areas. Only x and y move;
/// the camera keeps its depth.
/// </summary>
public class CameraOrthelloSmoothMoveToPosition : MonoBehaviour
{
	public Vector3 target;
	public float speed = 5f;

	void Awake()
	{
		target = transform.position;
	}

	void Update()
	{
		Vector3 to = new Vector3(target.x, target.y, transform.position.z);
		transform.position = Vector3.Lerp(transform.position, to, Mathf.Clamp01(speed * Time.deltaTime));
	}
}
