// Stand-in for InControl's InputManager and InControlManager: one keyboard device, read from UnityEngine.Input.
// Keyboard map (key -> control of InputManager.ActiveDevice):
//   Up arrow, W      -> DPadUp,    LeftStickUp,    LeftStickY +1
//   Down arrow, S    -> DPadDown,  LeftStickDown,  LeftStickY -1
//   Left arrow, A    -> DPadLeft,  LeftStickLeft,  LeftStickX -1
//   Right arrow, D   -> DPadRight, LeftStickRight, LeftStickX +1
//   Space, Return, KeypadEnter -> Action1 (jump, menu submit)
//   Escape, Backspace -> Action2 (duck, dive, fall faster, menu back)
//   X -> Action3 (attack)      C -> Action4 (skip cutscene, dismiss power popup)
//   Q -> LeftTrigger (attack left)   E -> RightTrigger (attack right)
//   P, Tab -> Menu (InputManager.MenuWasPressed: pause)
// No gamepad exists, so the keyboard is always the active device; InputDevice.Null is the sentinel
// device whose controls read 0. Controls read Input when asked, and Input is fixed within a frame, so
// every read in one Time.frameCount agrees and needs no update call or scene object.
namespace InControl
{
	public static class InputManager
	{
		public static InputDevice ActiveDevice { get { return InputDevice.Keyboard; } }

		public static bool MenuWasPressed { get { return InputDevice.Keyboard.Menu.WasPressed; } }
	}

	public class InControlManager : UnityEngine.MonoBehaviour { }
}
