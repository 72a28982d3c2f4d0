/*
 * Sets up the Orthello view once at start: it is rotated 90 degrees and zoomed from the
 * pixel-perfect width.
 */
using UnityEngine;


public class ConstantCameraTop : MonoBehaviour {
  public float desiredTop = 426.5f;

	protected virtual void Start () {
    OTView _view = OT.view;
    _view.rotation = 90;

    _view.camera.orthographicSize = _view.pixelPerfectResolution.x / 2;
    Vector2 position = _view.position;
    // The two factors of 2 cancel, so the centre sits orthographicSize times aspect below
    // desiredTop.
    position.y = desiredTop - 2 * _view.camera.orthographicSize * _view.camera.aspect / 2;
    _view.position = position;
	}
}
