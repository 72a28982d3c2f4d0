/*
 * Each UpdateFocus call places the focus at the player position plus offsets, clamped by axis
 * locks. Unless camera reaction is disabled, the Y offset follows the player state (sliding,
 * climbing or other). The X offset follows running direction except while climbing. Manual xAdjust
 * and yAdjust are added on top. Z is kept. Nothing moves while camera objects are disabled, and a
 * missing player sets that flag.
 */
using UnityEngine;

public class CamFocus : MonoBehaviour {
	private PlatformPlayer _player;
	private CamGeneralSettings camSettings;
	
	private void Awake () {
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		camSettings = GameObject.FindWithTag("CamFollow").GetComponent<CamGeneralSettings>();
	}

	public void UpdateFocus () {
		if (!camSettings.disableCameraObjects && _player != null) {
			Vector3 adjust = Vector3.zero;
			Vector3 objectAdjust = transform.position;
			CamGeneralSettings.BaseSettings cSettings = camSettings.baseSettings;
			
			if (!cSettings.disableCamReaction) {
				// adjust for player sliding / climbing
				switch (_player.Status) {
					case PlayerStatus.Sliding :
						adjust.y = cSettings.playerSlideYAdjust;
					break;
					
					case PlayerStatus.Climb :
						adjust.y = cSettings.playerClimbYAdjust;
					break;
					
					default :
						adjust.y = cSettings.playerNoStateYAdjust;
					break;
				}
				
				// adjust for player movement speed
				if (_player.Status != PlayerStatus.Climb) {
					if (_player.velocity.x < 0) {
						adjust.x = cSettings.playerLeftXAdjust;
					}
					else if (_player.velocity.x > 0) {
						adjust.x = cSettings.playerRightXAdjust;
					}
				}
			}
			
			// adjust the camera x and y manually
			if (cSettings.xAdjust != 0) {
				adjust.x += cSettings.xAdjust;
			}
			if (cSettings.yAdjust != 0) {
				adjust.y += cSettings.yAdjust;
			}
			
			// reposition target focus
			objectAdjust = _player.transform.position + adjust;
			
			// FORCE CAMERA LOCK ON CERTAIN AXES IF SETTINGS ARE RIGHT
			if (cSettings.xLock) {
				// With slack, the focus is held in target ± slack. For xTargetLock 10 and xSlack
				// 3, x 15 becomes 13 and x 8 is kept. Zero slack pins it to the target.
				if (cSettings.xSlack != 0) {
					if (cSettings.xTargetLock - cSettings.xSlack > objectAdjust.x) {
						objectAdjust.x = cSettings.xTargetLock - cSettings.xSlack;
					}
					else if (cSettings.xTargetLock + cSettings.xSlack < objectAdjust.x) {
						objectAdjust.x = cSettings.xTargetLock + cSettings.xSlack;
					}
				}
				else {
					objectAdjust.x = cSettings.xTargetLock;
				}
			}
			if (cSettings.yLock) {
				if (cSettings.ySlack != 0) {
					if (cSettings.yTargetLock - cSettings.ySlack > objectAdjust.y) {
						objectAdjust.y = cSettings.yTargetLock - cSettings.ySlack;
					}
					else if (cSettings.yTargetLock + cSettings.ySlack < objectAdjust.y) {
						objectAdjust.y = cSettings.yTargetLock + cSettings.ySlack;
					}
				}
				else {
					objectAdjust.y = cSettings.yTargetLock;
				}
			}

			transform.position = new Vector3 (objectAdjust.x, objectAdjust.y, transform.position.z);
		}
		else {
			// Setting the flag makes every later call skip the update.
			if (_player == null) {
				camSettings.disableCameraObjects = true;
			}
		}
	}
}
