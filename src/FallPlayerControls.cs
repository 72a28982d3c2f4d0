/*
 * Each frame, horizontal input is turned into the player's targetRotationSpeed. The input is stick
 * X from the active InControl device, or else the arrow keys as -1, 0 or 1. It is clamped to
 * ±currentTilt and then scaled by maximumRotationSpeed. Boost widens the clamp until a countdown,
 * or a direct StopBoost, restores it, and the player is told of both so it can raise its boost
 * events. For example, stick 0.8 with tilt 0.5 and a maximum of 40 gives 20; with boost tilt 1 it
 * gives 32.
 */
using UnityEngine;

[ RequireComponent( typeof( DirectionInput ) ) ]
[ RequireComponent( typeof( FallPlayer ) ) ]
public class FallPlayerControls : MonoBehaviour
{
	public float maximumRotationSpeed = 40f;
	public float normalMaximumTilt    = 0.5f;
	public float boostMaximumTilt     = 1f;
	public float boostDuration        = 5f;

	private FallPlayer player;
	private int boostCount;
	private float currentTilt;
	private DirectionInput input;

	protected void Awake()
	{
		this.player = GetComponent<FallPlayer>();
		this.boostCount = 0;
		this.currentTilt = this.normalMaximumTilt;
		this.input = GetComponent<DirectionInput>();
	}

	protected void Update()
	{
		InControl.InputDevice device = InControl.InputManager.ActiveDevice;
		// Without a real device, keys are used, and Left wins when both arrows are held.
		if ( InControl.InputDevice.Null != device )
			this.player.targetRotationSpeed = this.maximumRotationSpeed
			                          * Mathf.Clamp(
						                      device.LeftStickX.Value,
				                              -this.currentTilt,
				                              this.currentTilt);
		else
			this.player.targetRotationSpeed = this.maximumRotationSpeed
			                          * Mathf.Clamp(
						                      ( Input.GetKey( KeyCode.LeftArrow ) ? -1 : 
							                      ( Input.GetKey( KeyCode.RightArrow ) ? 1 : 0 ) ),
						                      -this.currentTilt,
						                      this.currentTilt);
	}

	[ContextMenu("Boost")]
	public void Boost()
	{
		this.currentTilt = this.boostMaximumTilt;
		StartCoroutine( this.BoostCountdown() );
		this.player.OnBoostStarted();
	}

	[ContextMenu("Stop Boost")]
	public void StopBoost()
	{
		this.currentTilt = this.normalMaximumTilt;
		this.player.OnBoostStopped();
	}

	private System.Collections.IEnumerator BoostCountdown()
	{
		// Each Boost takes a new count, so only the latest countdown may end the boost. A second
		// Boost 3 s into a 5 s boost makes the boost end 5 s after that second call.
		int count = ++this.boostCount;

		yield return new WaitForSeconds( this.boostDuration);
		if (count == this.boostCount)
			this.StopBoost();
	}
}
