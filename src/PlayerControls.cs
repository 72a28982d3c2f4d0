/*
 * Each frame, polls the W, A, S and D keys and the active device's D-pad, and raises started, held
 * and released events for each direction with ids 0 up, 1 down, 2 left and 3 right. In Start it
 * adds control components to the player's object according to the learned abilities, so abilities
 * have to be learned before then. Enabling or disabling this component does the same to every
 * CAndWControl on the object.
 */
using UnityEngine;
using InControl;

[RequireComponent(typeof(PlatformPlayer))]
public class PlayerControls : MonoBehaviour {

	public PlatformPlayer Player { get; private set; }

	public event System.Action<object,int,Vector2> DirectionStarted;
	public event System.Action<object,int> DirectionHeld;
	public event System.Action<object,int> DirectionReleased;

	void Awake() {
		Player = GetComponent<PlatformPlayer>();
	}
	
	void Start() {
		GameObject go = Player.gameObject;
		if (GameProgress.instance.IsLearned(CollectibleAbility.Attack)) {
			go.GetOrAddComponent<AttackControl>();
		}
		if (GameProgress.instance.IsLearned(CollectibleAbility.AttackInAir)) {
			go.GetOrAddComponent<AttackInAirControl>();
		}
		// Adds FlutterJump when BigFlap is learned and HopControl otherwise, so this method never
		// adds both.
		if (GameProgress.instance.IsLearned(CollectibleAbility.BigFlap)) {
			go.GetOrAddComponent<FlutterJump>();
		} else {
			go.GetOrAddComponent<HopControl>();
		}
		if (GameProgress.instance.IsLearned(CollectibleAbility.Flutter)) {
			go.GetOrAddComponent<FlutterFly>();
		}
		if (GameProgress.instance.IsLearned(CollectibleAbility.Glide)) {
			go.GetOrAddComponent<GlideControl>();
		}
		if (GameProgress.instance.IsLearned(CollectibleAbility.Duck)) {
			go.GetOrAddComponent<DuckControl>();
		}
		if (GameProgress.instance.IsLearned(CollectibleAbility.ClimbAttack)) {
			go.GetOrAddComponent<ClimbAttackControl>();
		}
		if (GameProgress.instance.IsLearned(CollectibleAbility.Dive)) {
			go.GetOrAddComponent<DiveControl>();
		}
	}

	void Update() {
		// While time is frozen at timeScale 0, no direction events are raised.
		if (Time.timeScale != 0) {
			ApplyInput();
		}
	}

	protected void OnEnable() {
		foreach (CAndWControl control in GetComponents<CAndWControl>()) {
			control.enabled = true;
		}
	}

	protected void OnDisable() {
		foreach (CAndWControl control in GetComponents<CAndWControl>()) {
			control.enabled = false;
		}
	}

	/// <summary>
	/// For each direction the chain checks pressed, then held, then released, so each direction
	/// raises at most one event per frame; on the frame of a press only Started fires, even though
	/// the key also reads as held.
	/// </summary>
	public void ApplyInput() {
		var device = InputManager.ActiveDevice;

		// up
		if (Input.GetKeyDown (KeyCode.W) || device.DPadUp.WasPressed) {
			OnDirectionStarted (this,0,Vector2.up);
		} else if (Input.GetKey (KeyCode.W) || device.DPadUp.IsPressed) {
			OnDirectionHeld(this,0);
		} else if (Input.GetKeyUp (KeyCode.W) || device.DPadUp.WasReleased) {
			OnDirectionReleased (this,0);
		}
		
		// down
		if (Input.GetKeyDown (KeyCode.S) || device.DPadDown.WasPressed) {
			OnDirectionStarted (this,1,new Vector2(0f,-1f));
		} else if (Input.GetKey (KeyCode.S) || device.DPadDown.IsPressed) {
			OnDirectionHeld(this,1);
		} else if (Input.GetKeyUp (KeyCode.S) || device.DPadDown.WasReleased) {
			OnDirectionReleased (this,1);
		}

		// left
		if (Input.GetKeyDown (KeyCode.A) || device.DPadLeft.WasPressed) {
			OnDirectionStarted (this,2,new Vector2(-1f,0f));
		} else if (Input.GetKey (KeyCode.A) || device.DPadLeft.IsPressed) {
			OnDirectionHeld(this,2);
		} else if (Input.GetKeyUp (KeyCode.A) || device.DPadLeft.WasReleased) {
			OnDirectionReleased (this,2);
		}

		// right
		if (Input.GetKeyDown (KeyCode.D) || device.DPadRight.WasPressed) {
			OnDirectionStarted (this,3,Vector2.right);
		} else if (Input.GetKey (KeyCode.D) || device.DPadRight.IsPressed) {
			OnDirectionHeld(this,3);
		} else if (Input.GetKeyUp (KeyCode.D) || device.DPadRight.WasReleased) {
			OnDirectionReleased (this,3);
		}
	}

	/// <summary>
	/// The event is invoked only when a handler is subscribed, because invoking a null event would
	/// throw.
	/// </summary>
	protected void OnDirectionStarted(object firedBy, int sourceId, Vector2 direction ) {
		if (DirectionStarted != null) {
			DirectionStarted(firedBy, sourceId, direction);
		}
	}

	protected void OnDirectionHeld(object firedBy, int sourceId ) {
		if (DirectionHeld != null) {
			DirectionHeld(firedBy, sourceId);
		}
	}

	protected void OnDirectionReleased(object firedBy, int sourceId ) {
		if (DirectionReleased != null) {
			DirectionReleased(firedBy, sourceId);
		}
	}
}
