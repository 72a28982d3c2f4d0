/*
 * Small interfaces and enums for an input layer covering bindings, control state, key and mouse
 * identifiers, log messages and touch control layout.
 */
using UnityEngine;


namespace InControl
{
	/// <summary>
	/// Reset clears any listening state. Listen then tries to produce a BindingSource from the
	/// given device under the options.
	/// </summary>
	public interface BindingSourceListener
	{
		void Reset();
		BindingSource Listen( BindingListenOptions listenOptions, InputDevice device );
	}


	/// <summary>
	/// Tells apart the three kinds of binding source, with None for an unset binding.
	/// </summary>
	public enum BindingSourceType
	{
		None,
		DeviceBindingSource,
		KeyBindingSource,
		MouseBindingSource,
	}


	/// <summary>
	/// Per-frame button state. WasPressed and WasReleased describe transitions, while IsPressed
	/// describes the current state.
	/// </summary>
	public interface IInputControl
	{
		bool HasChanged { get; }
		bool IsPressed { get; }
		bool WasPressed { get; }
		bool WasReleased { get; }
	}


	/// <summary>
	/// Reads a control's analog value or on/off state from a given device.
	/// </summary>
	public interface InputControlSource
	{
		float GetValue( InputDevice inputDevice );
		bool GetState( InputDevice inputDevice );
	}


	/// <summary>
	/// Includes both side-agnostic modifiers, such as Shift, and left and right variants.
	/// </summary>
	public enum Key
	{
		None,
		Shift,
		Alt,
		Command,
		Control,
		LeftShift,
		LeftAlt,
		LeftCommand,
		LeftControl,
		RightShift,
		RightAlt,
		RightCommand,
		RightControl,
		Escape,
		F1,
		F2,
		F3,
		F4,
		F5,
		F6,
		F7,
		F8,
		F9,
		F10,
		F11,
		F12,
		Key0,
		Key1,
		Key2,
		Key3,
		Key4,
		Key5,
		Key6,
		Key7,
		Key8,
		Key9,
		A,
		B,
		C,
		D,
		E,
		F,
		G,
		H,
		I,
		J,
		K,
		L,
		M,
		N,
		O,
		P,
		Q,
		R,
		S,
		T,
		U,
		V,
		W,
		X,
		Y,
		Z,
		Backquote,
		Minus,
		Plus,
		Backspace,
		Tab,
		LeftBracket,
		RightBracket,
		Backslash,
		Semicolon,
		Quote,
		Return,
		Comma,
		Period,
		Slash,
		Space,
		Insert,
		Delete,
		Home,
		End,
		PageUp,
		PageDown,
		LeftArrow,
		RightArrow,
		UpArrow,
		DownArrow,
		Pad0,
		Pad1,
		Pad2,
		Pad3,
		Pad4,
		Pad5,
		Pad6,
		Pad7,
		Pad8,
		Pad9,
		Numlock,
		PadDivide,
		PadMultiply,
		PadMinus,
		PadPlus,
		PadEnter,
		PadPeriod,
		Clear,
		PadEquals,
		F13,
		F14,
		F15,
	}


	public struct LogMessage
	{
		public string text;
		public LogMessageType type;
	}


	public enum LogMessageType
	{
		Info,
		Warning,
		Error,
	}


	/// <summary>
	/// Each mouse axis is split into a positive and a negative direction, so a movement or scroll
	/// can be bound like a button.
	/// </summary>
	public enum Mouse
	{
		None,
		LeftButton,
		RightButton,
		MiddleButton,
		NegativeX,
		PositiveX,
		NegativeY,
		PositiveY,
		PositiveScrollWheel,
		NegativeScrollWheel,
	}


	/// <summary>
	/// Nine anchor points, from a 3 by 3 grid of screen positions.
	/// </summary>
	public enum TouchControlAnchor
	{
		TopLeft,
		CenterLeft,
		BottomLeft,
		TopCenter,
		Center,
		BottomCenter,
		TopRight,
		CenterRight,
		BottomRight,
	}


	public enum TouchSpriteShape
	{
		Oval,
		Rectangle,
	}


	/// <summary>
	/// Chooses whether touch control sizes and positions are read as percentages or as pixels.
	/// </summary>
	public enum TouchUnitType
	{
		Percent,
		Pixels,
	}
}
