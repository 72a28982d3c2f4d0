/*
 * A MenuTab that calls GoUp on Escape or on the cancel button set on the scene's InControl input
 * module. GoUp hides this screen and makes Parent interactable, and it does nothing when there is
 * no Parent unless a subclass overrides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using InControl;

[RequireComponent(typeof(CanvasGroup))]
public class MenuScreen : MenuTab {

	public MenuScreen Parent;

	private InControlInputModule m_InControlInputModule;

	public virtual void GoUp() {
		if(null != Parent) {
			Interactable = false;
			Parent.Interactable = true;
		}
	}

	protected override void Awake() {
		base.Awake();
		m_InControlInputModule = EventSystem.current.GetComponent<InControlInputModule>();
	}

	protected virtual void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)
			|| InputDevice.Null != InputManager.ActiveDevice 
				&& InputManager.ActiveDevice.GetControl((InputControlType)m_InControlInputModule.cancelButton).WasPressed) {
			GoUp();
		}
	}
}
