/*
 * Spawns named effects and toggles a feather particle system in response to player events:
 * landings, attack contact, facing changes, status changes and flaps. The feather system plays
 * from Awake with emission switched off, and UpdateParticles turns emission on while airborne and
 * off otherwise. lastKnownStatus lets UpdateParticles react to the previous status.
 * streakActivated keeps at most one trail-streak coroutine running at a time.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlatformPlayer))]
public class PlayerParticles : MonoBehaviour {

	#region Inspector Variables
	public float maxVelocity = 7f;
	public float minVelocity = 4f;
	public float minVelocitySizeAdjustment = 0.5f;
	
	public float streakDelay = 0.15f;

    public int flapFeatherCount = 7;
	#endregion
	
	#region Local Variables
	private PlatformPlayer player;
	private ParticleSystem feathers;
    private ParticleEmitter poof;

	private PlayerStatus lastKnownStatus;
	private bool streakActivated;
	#endregion
	
	private void Awake () {
		this.player = this.GetComponent<PlatformPlayer>();
		this.feathers = GetComponentInChildren<ParticleSystem>();
        this.poof = GetComponentInChildren<ParticleEmitter>();

        if (this.feathers != null) {
            // The system plays with emission off, so later changes to enableEmission start and
            // stop the feathers without restarting it.
            this.feathers.enableEmission = false;
		    this.feathers.Play();
        }
	}

	private void Start () {
		this.player.OnLanded += delegate() {
			// A dive landing always makes the big poof. Other landings need a vertical speed above
			// minVelocity, and CreatePoof then applies its own movement check.
			if (this.player.Status == PlayerStatus.Diving) {
				this.CreateBigPoof();
			} else if (Mathf.Abs(this.player.velocity.y) > this.minVelocity) {
				this.CreatePoof();
			}
		};

		this.player.OnAttackMakesContact += this.CreateAttackBurst;
		this.player.FacingChanged += this.CreateTrail;
		this.player.StatusChanged += this.UpdateParticles;

        this.player.Flapped +=  delegate() {
            if (this.poof != null) {
                // Each flap emits flapFeatherCount particles at once, if a ParticleEmitter exists
                // in the children.
                this.poof.Emit(this.flapFeatherCount);
            }
        };
	}

    public void CreateAttackBurst() {
		OT.CreateObject("PlayerAttackBurst");
    }

	public void CreatePoof() {
        if ((this.player.State != PlayerState.Slowed && this.player.IsRunning) ||
            this.player.Status == PlayerStatus.Walking) {
                // Mathf.Lerp clamps its blend to 0..1. For example, with an adjustment of 0.5, a
                // velocity of −7 and a max falling speed of 14, the blend is 0.5 and the scale is
                // 0.75; falling at or above the max gives 1.
                float spriteFactor = Mathf.Lerp(this.minVelocitySizeAdjustment, 1,
                                             Mathf.Abs(this.player.velocity.y
                                                       / this.player.Settings.gravity.maxFallingSpeed));
                OT.CreateObject("PlayerPoof").transform.localScale = new Vector3(spriteFactor, spriteFactor, 1.0f);
        }
    }

    public void CreateTrail() {
        // A trail is made when running while not slowed, when idle, or when attacking on the
        // ground.
        if ((this.player.State != PlayerState.Slowed && player.Status == PlayerStatus.Running) ||
            player.Status == PlayerStatus.Idle ||
            (player.Status == PlayerStatus.Attacking && player.OnGround())) {
                OT.CreateObject("PlayerTrail");
        }
    }

	public void CreateBigPoof() {
        OT.CreateObject("PlayerBigPoof");
    }
	
	public void UpdateParticles() {
		switch(this.player.Status) {
		case PlayerStatus.Attacking:
			// A trail is made only when an attack starts straight from running, walking or storm
			// walking. This is why lastKnownStatus is kept.
			if (this.lastKnownStatus == PlayerStatus.Running || 
                this.lastKnownStatus == PlayerStatus.Walking ||
                this.lastKnownStatus == PlayerStatus.StormWalking) {
                    this.CreateTrail();
            }
            if (this.feathers != null) {
                this.feathers.enableEmission = false;
            }
			break;
		case PlayerStatus.Falling:
		case PlayerStatus.FastFalling:
		case PlayerStatus.Jumping:
            if (this.feathers != null) {
                this.feathers.enableEmission = true;
            }
			break;
		case PlayerStatus.Ducking:
			// The flag blocks a second streak while one is still running. Sliding after ducking
			// continues the same coroutine.
			if (!this.streakActivated) {
				StartCoroutine(this.ParticleStreak());
				this.streakActivated = true;
			}
			break;
		case PlayerStatus.Sliding:
			if (!this.streakActivated) {
				StartCoroutine(this.ParticleStreak());
				this.streakActivated = true;
			}
			break;
		default:
            if (this.feathers != null) {
                this.feathers.enableEmission = false;
            }
			break;
		}

		// This is recorded after the switch, so the next call compares against this call's status.
		this.lastKnownStatus = this.player.Status;
	}

	private IEnumerator ParticleStreak() {
		// The streak runs while running or ducking, then while sliding; after a status change it
		// ends and clears the flag.
		while (this.player.Status == PlayerStatus.Running || this.player.Status == PlayerStatus.Ducking) {
			OT.CreateObject("PlayerTrail");
			yield return new WaitForSeconds(this.streakDelay);
		}
		
		while (this.player.Status == PlayerStatus.Sliding) {
			OT.CreateObject("PlayerTrail");
			yield return new WaitForSeconds(this.streakDelay);
		}
		
		// Clearing the flag lets the next change to Ducking or Sliding start a new streak.
		this.streakActivated = false;
	}
}
