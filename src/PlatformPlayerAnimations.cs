/*
 * Plays Animator states from the PlatformPlayer's status and makes the player blink while not
 * vulnerable. The state name is the status enum value as a string. It is applied when
 * StatusChanged fires, and LateUpdate also applies it whenever the stored status differs. A facing
 * change during Running, Walking or StormWalking restarts "TurnAround" from its start. Setting
 * HighFive holds "AbilityIdle" and blocks status-driven changes until it is cleared.
 */
using UnityEngine;

[RequireComponent(typeof(PlatformPlayer))]
[RequireComponent(typeof(Animator))]
public class PlatformPlayerAnimations : MonoBehaviour {
    #region Inspector Variables
    public float blinkOffDuration = .01f;
    public float blinkOnDuration = .025f;

    public GameObject[] toggleObjects;
    #endregion

    #region Private Properties
    private Animator animator;
    private PlatformPlayer player;

    private PlayerStatus lastKnownStatus;
    /// <summary>
    /// Real-time deadline for the next blink toggle; starting at 0 makes the first non-vulnerable
    /// frame toggle at once.
    /// </summary>
    private float nextToggleVisibility;

    private bool visible;
    public bool Visible {
        get { return visible; }
        set {
            visible = value;
            foreach (GameObject go in toggleObjects) {
                go.SetActive(value);
            }
        }
    }

    private bool highFive;
    public bool HighFive {
        get { return highFive; }
        set {
            highFive = value;
            if (highFive) {
                Play("AbilityIdle");
            } else {
                // Clearing HighFive replays the current status so the Animator leaves AbilityIdle.
                SetAnimatorStateFromPlayerStatus();
            }
        }
    }
    #endregion

    #region Unity Lifecycle
    private void Awake() {
        this.animator = GetComponent<Animator>();
        this.player = GetComponent<PlatformPlayer>();
    }

    private void Start() {
        this.player.StatusChanged += this.SetAnimatorStateFromPlayerStatus;

        this.player.FacingChanged += delegate() {
            switch (this.player.Status) {
            case PlayerStatus.Running:
            case PlayerStatus.Walking:
            case PlayerStatus.StormWalking:
                this.animator.Play("TurnAround", 0, 0f);
                break;
            }
        };
    }

    protected void LateUpdate() {
        // While HighFive is set, lastKnownStatus goes stale, so this check replays the missed
        // status once HighFive clears.
        if (this.player.Status != this.lastKnownStatus)
            this.SetAnimatorStateFromPlayerStatus();

        if (player.Vulnerable) {
            Visible = true;
        } else if (Time.realtimeSinceStartup > this.nextToggleVisibility) {
            Visible = !Visible;
            // Just made visible: the next toggle is 0.025 s away; just hidden: 0.01 s. Real time
            // keeps blinking going when the time scale is 0.
            nextToggleVisibility = Time.realtimeSinceStartup + (Visible ? this.blinkOnDuration : this.blinkOffDuration);
        }
    }
    #endregion

    #region Animation Control
    public void SetAnimatorStateFromPlayerStatus() {
        if (!HighFive) {
            this.lastKnownStatus = this.player.Status;
            // Animator state names must match the PlayerStatus enum names exactly.
            this.Play(this.lastKnownStatus.ToString());
        }
    }

    public void Play(string stateName) {
        this.animator.Play(stateName);
    }
    #endregion
}
