// Stand-in for the Orthello 2D plug-in (OT): the view, driving the camera.
using UnityEngine;

// Works on the Camera of its own GameObject, else Camera.main. position is the camera's world x,y,
// rotation its z angle. Setting zoom sets the orthographic size to half the resolution's height
// divided by (1 + zoom / 10). worldBounds is kept for the game to read; it does not hold the camera.
public class OTView : MonoBehaviour
{
	float _zoom, _rotation;

	public Rect worldBounds;

	public Camera camera {
		get { Camera c = GetComponent<Camera>(); return c != null ? c : Camera.main; }
	}

	Transform Cam() { Camera c = camera; return c != null ? c.transform : transform; }

	public Vector2 pixelPerfectResolution { get { return new Vector2(Screen.width, Screen.height); } }

	public Vector2 position {
		get { return Cam().position; }
		set { Transform t = Cam(); t.position = new Vector3(value.x, value.y, t.position.z); }
	}

	public float rotation {
		get { return _rotation; }
		set {
			_rotation = value;
			Transform t = Cam();
			Vector3 e = t.eulerAngles;
			t.eulerAngles = new Vector3(e.x, e.y, value);
		}
	}

	public float zoom {
		get { return _zoom; }
		set {
			_zoom = value;
			Camera c = camera;
			if (c != null) c.orthographicSize = pixelPerfectResolution.y / 2 / Mathf.Max(0.1f, 1 + value / 10);
		}
	}

	// The world rectangle the camera sees (the bounding box when the view is turned).
	public Rect worldRect {
		get {
			Camera c = camera;
			float h = c != null ? c.orthographicSize : pixelPerfectResolution.y / 2, w = h * (c != null ? c.aspect : 1.5f);
			float r = _rotation * Mathf.Deg2Rad, cs = Mathf.Abs(Mathf.Cos(r)), sn = Mathf.Abs(Mathf.Sin(r));
			float hw = w * cs + h * sn, hh = w * sn + h * cs;
			Vector2 p = position;
			return new Rect(p.x - hw, p.y - hh, 2 * hw, 2 * hh);
		}
	}
}
