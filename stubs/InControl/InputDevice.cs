// Stand-in for InControl's InputDevice, InputControlType and input controls: values come from held keys (see InputManager.cs).
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public enum InputControlType
	{
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		Action1, Action2,
	}

	// Value is this frame's reading, LastValue the previous frame's, both worked out from Input's key edges.
	public class OneAxisInputControl
	{
		readonly KeyCode[] pos, neg;

		internal OneAxisInputControl(KeyCode[] pos, KeyCode[] neg) { this.pos = pos; this.neg = neg; }

		internal static bool Held(KeyCode k, bool last)
		{
			// InControl keeps the previous update's value, but this stub infers it from this
			// frame's key edges: a key that is held but not newly pressed, or that was released
			// this frame, counts as held last frame.
			return last ? Input.GetKey(k) && !Input.GetKeyDown(k) || Input.GetKeyUp(k) : Input.GetKey(k);
		}

		static float Any(KeyCode[] keys, bool last)
		{
			if (keys != null) foreach (KeyCode k in keys) if (Held(k, last)) return 1;
			return 0;
		}

		/// <summary>
		/// Opposite keys held together cancel to 0, and readings are only -1, 0 or 1, unlike the
		/// analog values a real stick gives.
		/// </summary>
		internal virtual float Read(bool last) { return Any(pos, last) - Any(neg, last); }

		public float Value { get { return Read(false); } }
		public float LastValue { get { return Read(true); } }
		public bool IsPressed { get { return Value != 0; } }
		public bool WasPressed { get { return IsPressed && LastValue == 0; } }
		public bool WasReleased { get { return !IsPressed && LastValue != 0; } }
	}

	public class InputControl : OneAxisInputControl
	{
		internal InputControl(params KeyCode[] keys) : base(keys, null) { }
	}

	public class InputDevice
	{
		/// <summary>
		/// Null's controls are built with no keys, so they always read 0.
		/// </summary>
		public static readonly InputDevice Null = new InputDevice(false);
		internal static readonly InputDevice Keyboard = new InputDevice(true);
		static readonly InputControl none = new InputControl();

		readonly Dictionary<InputControlType, InputControl> byType = new Dictionary<InputControlType, InputControl>();
		public InputControl Action1 { get; private set; }
		public InputControl Action2 { get; private set; }
		public InputControl Action3 { get; private set; }
		public InputControl Action4 { get; private set; }
		public InputControl DPadUp { get; private set; }
		public InputControl DPadDown { get; private set; }
		public InputControl DPadLeft { get; private set; }
		public InputControl DPadRight { get; private set; }
		public OneAxisInputControl LeftStickX { get; private set; }
		public OneAxisInputControl LeftStickY { get; private set; }
		public InputControl LeftTrigger { get; private set; }
		public InputControl RightTrigger { get; private set; }
		internal InputControl Menu { get; private set; }

		InputDevice(bool keyboard)
		{
			KeyCode[] up = K(keyboard, KeyCode.UpArrow, KeyCode.W), down = K(keyboard, KeyCode.DownArrow, KeyCode.S);
			KeyCode[] left = K(keyboard, KeyCode.LeftArrow, KeyCode.A), right = K(keyboard, KeyCode.RightArrow, KeyCode.D);
			Action1 = Add(InputControlType.Action1, K(keyboard, KeyCode.Space, KeyCode.Return, KeyCode.KeypadEnter));
			Action2 = Add(InputControlType.Action2, K(keyboard, KeyCode.Escape, KeyCode.Backspace));
			Action3 = new InputControl(K(keyboard, KeyCode.X));
			Action4 = new InputControl(K(keyboard, KeyCode.C));
			DPadUp = Add(InputControlType.DPadUp, up);
			DPadDown = Add(InputControlType.DPadDown, down);
			DPadLeft = Add(InputControlType.DPadLeft, left);
			DPadRight = Add(InputControlType.DPadRight, right);
			Add(InputControlType.LeftStickUp, up);
			Add(InputControlType.LeftStickDown, down);
			Add(InputControlType.LeftStickLeft, left);
			Add(InputControlType.LeftStickRight, right);
			LeftStickX = new OneAxisInputControl(right, left);
			LeftStickY = new OneAxisInputControl(up, down);
			LeftTrigger = new InputControl(K(keyboard, KeyCode.Q));
			RightTrigger = new InputControl(K(keyboard, KeyCode.E));
			Menu = new InputControl(K(keyboard, KeyCode.P, KeyCode.Tab));
		}

		static KeyCode[] K(bool keyboard, params KeyCode[] keys) { return keyboard ? keys : new KeyCode[0]; }

		InputControl Add(InputControlType type, KeyCode[] keys) { return byType[type] = new InputControl(keys); }

		public InputControl GetControl(InputControlType type)
		{
			InputControl c;
			return byType.TryGetValue(type, out c) ? c : none;
		}

		// No pad, nothing to rumble.
		public void Vibrate(float intensity) { }
	}
}
