/*
 * Drives a child OTAnimatingSprite from the PlatformPlayer's status through an inspector table
 * that maps each status to an animation name. Update polls the status and facing. A new status
 * picks the looping animation and offsets the sprite to line up with the collider. A facing change
 * while walking plays a one-shot turn-around. When a one-shot finishes, onAnimationFinish restores
 * the status animation. The same Update blinks the renderer while the player is not vulnerable and
 * spins the sprite while rolling. Reset and "Add New Statuses" fill the table with entries named
 * after the enum values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(PlatformPlayer))]
public class PlayerAnimations : MonoBehaviour {

	#region Custom Types
	/// <summary>
	/// Serializable so the entries can be edited and saved in the inspector.
	/// </summary>
	[Serializable]
	public class StatusAssociation {
		public PlayerStatus status;
		public string animationName;
	}
	#endregion

	#region Class Variables
	#region Sprite Alignment
	/// <summary>
	/// Sprite offsets chosen in SetAnimationFromStatus, in the same units as the sprite's position.
	/// </summary>
	private static readonly UnityEngine.Vector2 bottomAligned = new UnityEngine.Vector2(0, 70);
	private static readonly UnityEngine.Vector2 rightAligned = new UnityEngine.Vector2(-70, 0);
	private static readonly UnityEngine.Vector2 topAligned = new UnityEngine.Vector2(0, -70);
	#endregion
	#endregion
	
	#region Inspector Variables
	public StatusAssociation[] statusAssociations;

	// Secondary Animations
	public string turnAroundAnimation = "Turn Around";
    public string landingAnimation = "Landing";
	#endregion

	#region Member Variables
	/// <summary>
	/// Built in Awake. Add throws on a duplicate status, so each status may appear once. A status
	/// with no entry makes the lookup in SetAnimationFromStatus throw.
	/// </summary>
	private Dictionary<PlayerStatus, string> statusAnimationMap;
	private PlatformPlayer player;

	private OTAnimatingSprite _sprite;
	private double _blinkToggleTime;

	private PlayerStatus lastKnownStatus;
	private PlayerDirection lastKnownFacing;

	public bool Visible {
		get { return this._sprite.visible; }
		set { this._sprite.visible = value; }
	}
	#endregion

	#region Blinking Properties
	public const double blinkOffDuration = 0.01;
	public const double blinkOnDuration = 0.025;
	#endregion
	
	#region MonoBehavior
    public void Reset() {
        // Replaces any existing table with one entry per enum value.
        PlayerStatus[] statuses = Enum.GetValues(typeof(PlayerStatus)) as PlayerStatus[];
        statusAssociations = new StatusAssociation[statuses.Length];
        for (int i = 0; i < statuses.Length; i++) {
            statusAssociations[i] = new StatusAssociation() {
                status = statuses[i],
                animationName = statuses[i].ToString()
            };
        }
    }

	// Sets up the player's animations
	public void Awake () {
		this._sprite = this.GetComponentInChildren<OTAnimatingSprite>();
		this.player = this.GetComponent<PlatformPlayer>();

		this.statusAnimationMap = new Dictionary<PlayerStatus, string>();
		foreach(StatusAssociation association in statusAssociations) {
			this.statusAnimationMap.Add(association.status, association.animationName);
		}
		
		// A zero deadline makes the first non-vulnerable frame toggle the renderer at once.
		this._blinkToggleTime = 0.0;
	}

    public void Start() {
        this.SetAnimationFromStatus();

        // Only one-shot clips such as turn-around and landing trigger the restore; looping status
        // clips are left running.
        this._sprite.onAnimationFinish = delegate(OTObject owner) {
            if (!this._sprite.looping) {
                this.SetAnimationFromStatus();
            }
        };
    }

	// Updates the player's animations
	public void Update () {
		if (this._sprite.passive) {
			// OT Engine hack until OT turns this off for passive sprites
			OT.NotControlling(this._sprite);
		}

		this.UpdateAnimation();
		
		// Blinking switches renderer.enabled, which is separate from Visible (the sprite's visible
		// flag).
		if (player.Vulnerable) {
			// Vulnerable, player characters should go back to full visibility
			this._sprite.renderer.enabled = true;
		} else if (Time.realtimeSinceStartup > this._blinkToggleTime) {
			// Calculate the next toggle state
			this._blinkToggleTime = Time.realtimeSinceStartup 
				+ (this._sprite.renderer.enabled ? PlayerAnimations.blinkOffDuration : PlayerAnimations.blinkOnDuration);
			this._sprite.renderer.enabled = !this._sprite.renderer.enabled;
		}
		
		this._sprite.ForceUpdate();
	}
	#endregion
	
	#region Animations
	public void UpdateAnimation() {
		// This branch does not update lastKnownFacing. A turn made on the same frame as a status
		// change is therefore seen next frame, where it can play the turn-around.
		if (this.lastKnownStatus != player.Status) {
			// Player status has changed, revet animation to 
			// the animation associated with the new status
			this.SetAnimationFromStatus();
		} else if(this.lastKnownFacing != player.Facing) {
			// The player has turned around in the same status,
			// show this animation
			switch(player.Status) {
			case PlayerStatus.StormWalking:
			case PlayerStatus.Walking:
			case PlayerStatus.Running:
				// Non-looping, so the onAnimationFinish handler brings back the status animation
				// after the turn.
				this._sprite.looping = false;
				this._sprite.animation = OT.AnimationByName(this.turnAroundAnimation);
                this._sprite.Play();
				break;
			}
			// Recorded for every status, so turning while idle is tracked without playing
			// anything.
			this.lastKnownFacing = player.Facing;
		}

		// If the player is rolling, rotate them
		if (player.Status == PlayerStatus.Rolling) {
			// One full turn per second of frame time; at 60 fps that is 6 degrees a frame.
			_sprite.rotation -= 360 * Time.deltaTime;
		} else {
			_sprite.rotation = 0;
		}
	}

	private void SetAnimationFromStatus() {
		
		// Set the correct looping state
		this._sprite.looping = true;

		// Set animation
		this._sprite.animation = OT.AnimationByName(this.statusAnimationMap[player.Status]);
        this._sprite.Play();
		
		#region Set animation alignment
		switch(player.Status) {
		case PlayerStatus.Sliding:
			// Sliding shifts the sprite by half the bounding box width and 13 units down.
			this._sprite.position = new UnityEngine.Vector2(player.BoundingBox.Size.x / 2, -13);
			break;
		case PlayerStatus.Running:
		case PlayerStatus.Walking:
		case PlayerStatus.StormWalking:
            // Check for transition from jumping falling
            this._sprite.position = bottomAligned;
            // lastKnownStatus still holds the previous status here. When the landing clip ends,
            // the replay sees a walking status and does not land again.
            if((this.lastKnownStatus == PlayerStatus.Falling || 
                this.lastKnownStatus == PlayerStatus.FastFalling)) {
                // Play landing animation.
                this._sprite.looping = false;
				this._sprite.animation = OT.AnimationByName(this.landingAnimation);
                this._sprite.Play();
            }
            break;
		case PlayerStatus.Ducking:
		case PlayerStatus.Idle:
 		case PlayerStatus.Attacking:
			this._sprite.position = bottomAligned;
			break;
		case PlayerStatus.Climb:
		case PlayerStatus.VerticalClimbAttacking:
			this._sprite.position = rightAligned;
			break;
		case PlayerStatus.Hanging:
			this._sprite.position = topAligned;
			break;
		default:
			this._sprite.position = UnityEngine.Vector2.zero;
			break;
		}
		#endregion
		
		// Save the current status
		this.lastKnownStatus = player.Status;
	}
	#endregion
	
	#region Context Menu Code
	[ContextMenu("Add New Statuses")]
	public void AddNewStatuses() {
		// Lazy query over the current array; Contains scans it once for each enum value.
		IEnumerable<PlayerStatus> statuses = from association in this.statusAssociations
													   select association.status;
		IEnumerable<PlayerStatus> allStatuses = from statusValue in Enum.GetValues(typeof(PlayerStatus)).Cast<PlayerStatus>()
													   select statusValue;
		
		// Copy old ones
		List<StatusAssociation> newAssociations = new List<StatusAssociation>(allStatuses.Count());
		// Existing entries keep their order and names. Missing statuses are appended with their
		// enum name.
		newAssociations.AddRange(this.statusAssociations);
		foreach(PlayerStatus status in allStatuses) {
			if (!statuses.Contains(status)) {
				newAssociations.Add(new StatusAssociation {
                    status = status, 
                    animationName = status.ToString()
                });
			}
		}
		
		statusAssociations = newAssociations.ToArray();
	}
	#endregion

}
