/*
 * Plays player sound effects in response to PlatformPlayer, menu and level events subscribed in
 * Start. Awake creates three looping AudioSources: sliding/running, climbing and the low-health
 * heartbeat. UpdatePlayerSound starts and stops the first two as the status changes. The health
 * handlers start the heartbeat when health plus temporary health equals exactly 1. Pause, win and
 * death gate these loops, while one-shot clips go through PlaySound. Requires a "Level"-tagged
 * object with a PlatformMenu, and an AudioSource on this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(PlatformPlayer))]
public class PlayerSounds : SoundBaseScript {

    #region Inspector Variables
    public AudioClip attack;
    public AudioClip death;
	public AudioClip dying;
    public AudioClip jump;
	public AudioClip climbJump;
	public AudioClip flutter;
    public AudioClip hurt;
	public AudioClip hurt2;
    public AudioClip landing;
	public AudioClip wallLanding;
	public AudioClip sliding;
	public AudioClip climbing;
	public AudioClip swiping;
    public AudioClip cooldown;
    #endregion

    #region Member Variables
    private PlatformPlayer _player;
    private PlatformMenu _menu;

    private AudioSource slidingAudio;
    private AudioSource dyingAudio;
    private AudioSource climbingAudio;

	/// <summary>
	/// Read only when UpdatePlayerSound runs; while set, loops are paused rather than stopped.
	/// </summary>
	private bool paused;
	private bool playerWon;
	public float dyingVolume = 0.8f;
	public float climbingVolume = 0.25f;
	public float minLandVolume = 0.1f;
	public float maxLandVolume = 1.0f;
	#endregion

	#region Unity Lifecycle
	private void Awake () {
		this._player = this.GetComponent<PlatformPlayer>();
        this._menu = GameObject.FindWithTag("Level").GetComponent<PlatformMenu>();

        this.slidingAudio = this.SetupAudioSource(this.sliding, false, true, audio.volume, 128, 0, 
                                                  this.audio.minDistance, this.audio.maxDistance);
        this.dyingAudio = this.SetupAudioSource(this.dying, false, true, this.dyingVolume, 128, 180, 
                                          this.audio.minDistance, this.audio.maxDistance);
        this.climbingAudio = this.SetupAudioSource(this.climbing, false, true, this.climbingVolume, 128, 0, 
                                                   this.audio.minDistance, this.audio.maxDistance);
	}

	private void Start () {
		this.paused = false;
		this.playerWon = false;
		
		Level level = GameObject.FindWithTag("Level").GetComponent<Level>();
		// Only the component is checked; FindWithTag must still find the tagged object.
		if (level != null) {
			level.OnWin += this.PlayerWin;
		}

        this._menu.OnPause += this.OnPause;
        this._menu.OnUnpause += this.OnUnPause;
		
		this._player.StatusChanged += this.UpdatePlayerSound;
        this._player.FacingChanged += this.OnFacingChanged;
		this._player.OnLanded += this.OnLandedSound;
		this._player.OnHealthChanged += this.OnHealthChangedSound;
        this._player.OnTemporaryHealthChanged += this.OnHealthChangedSound;
		
		// PlayClipAtPoint plays the death clip independently of this object's sources.
		// Unsubscribing freezes the paused flag after death.
		this._player.OnDeath += delegate() {
            AudioSource.PlayClipAtPoint(this.death, transform.position);
            this._menu.OnPause -= this.OnPause;
            this._menu.OnUnpause -= this.OnUnPause;
        };
    }
	#endregion
	
	#region Sound Controls
	public void UpdatePlayerSound() {
		if (!this.playerWon) {	
			if (!this.paused) {
				// Running and sliding share one loop, so switching between them does not restart
				// it.
				if (this._player.Status == PlayerStatus.Sliding || this._player.Status == PlayerStatus.Running) {
					if (!this.slidingAudio.isPlaying) {
                        if (this.slidingAudio.clip != null) {
						    this.slidingAudio.Play();
                        }
					}
				} else if ((this._player.Status != PlayerStatus.Sliding && this._player.Status != PlayerStatus.Running) &&
				           this.slidingAudio.isPlaying) {
					this.slidingAudio.Stop();
				}

				if (this._player.Status == PlayerStatus.Climb && !this.climbingAudio.isPlaying) {
                    if (this.climbingAudio.clip != null) {
					    this.climbingAudio.Play();
                    }
				} else if ((this._player.Status != PlayerStatus.Climb) &&
				           this.climbingAudio.isPlaying) {
					this.climbingAudio.Stop();
				}
			} else {
				if (this.slidingAudio.isPlaying) {
					this.slidingAudio.Pause();
				}
				
				if (this.climbingAudio.isPlaying) {
					this.climbingAudio.Pause();
				}
			}
		}
	}

	private void OnPause() {
		this.paused = true;
		
		if (this.dyingAudio.isPlaying) {
			this.dyingAudio.Pause();
		}
	}
	
	private void OnUnPause() {
		this.paused = false;
		// Only the heartbeat resumes here; the sliding and climbing loops wait for the next
		// StatusChanged.
		this.dyingAudio.UnPause();
	}

	private void OnFacingChanged() {
		// A turn on the same frame as a status change makes no swipe sound.
		if (!this._player.StatusChangedThisFrame) {
			this.PlaySound(this.swiping);
		}
	}

	private void OnLandedSound() {
		if (this._player.Status == PlayerStatus.Climb) {
			this.PlaySound(this.wallLanding);
		} else {
			this.PlaySound(this.landing);
		}
	}

	private void OnHealthChangedSound(int deltaHealth) {
		// Health 0 plus temporary 1 starts the heartbeat and its coroutine; a total above 1 stops
		// the loop.
		if (this._player.Health + this._player.TemporaryHealth == 1 && !this.dyingAudio.isPlaying) {
			if (this.dyingAudio.clip != null) {
				this.dyingAudio.Play();
				StartCoroutine(HeartBeat());
			}
		} else if (this._player.Health + this._player.TemporaryHealth > 1 && this.dyingAudio.isPlaying) {
			this.dyingAudio.Stop();
		}
	}

	private void PlayerWin() {
		this.playerWon = true;
		
		// Guards the case where the win arrives after the player is gone.
		if (this._player != null) {
			this.dyingAudio.Stop();
			this.climbingAudio.Stop();
			this.slidingAudio.Stop();
		}
	}
	#endregion
	
	/// <summary>
	/// Started only when the dying loop has a clip, so dying is assigned. The heart is animated
	/// once per clip length while the total health stays at 1.
	/// </summary>
	private IEnumerator HeartBeat() {
		// Animate the heartbeat interface
		float length = this.dying.length;

		while (this._player.Health + this._player.TemporaryHealth == 1) {			
			this._menu.AnimateHeart(length);
			yield return new WaitForSeconds(length);
		}
	}
}
