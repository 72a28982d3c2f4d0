// Stand-in for InControl's player actions (PlayerActionSet, PlayerAction, PlayerTwoAxisAction, BindingSource): bindings to device controls and keys.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public class BindingSource { }

	public class BindingListenOptions { }

	// Reads the strongest of its bindings: a control of the active device, or a key combination all held.
	public class PlayerAction : OneAxisInputControl
	{
		internal readonly string name;
		internal bool destroyed;
		readonly List<InputControlType> controls = new List<InputControlType>();
		readonly List<KeyCode[]> keys = new List<KeyCode[]>();

		internal PlayerAction(string name) : base(null, null) { this.name = name; }

		public void AddDefaultBinding(InputControlType control) { controls.Add(control); }

		// A key with no KeyCode of the same name leaves the combination unbound.
		public void AddDefaultBinding(params Key[] keys)
		{
			var codes = new KeyCode[keys.Length];
			for (int i = 0; i < keys.Length; i++)
				if (!Enum.TryParse(keys[i] == Key.PadEnter ? "KeypadEnter" : keys[i].ToString(), out codes[i])) return;
			this.keys.Add(codes);
		}

		internal override float Read(bool last)
		{
			if (destroyed) return 0;
			float v = 0;
			foreach (InputControlType c in controls) v = Mathf.Max(v, InputManager.ActiveDevice.GetControl(c).Read(last));
			foreach (KeyCode[] combo in keys)
				if (Array.TrueForAll(combo, k => Held(k, last))) v = 1;
			return v;
		}
	}

	public class PlayerTwoAxisAction
	{
		internal readonly PlayerAction left, right, down, up;

		internal PlayerTwoAxisAction(PlayerAction left, PlayerAction right, PlayerAction down, PlayerAction up)
		{
			this.left = left; this.right = right; this.down = down; this.up = up;
		}
	}

	public abstract class PlayerActionSet
	{
		readonly List<PlayerAction> actions = new List<PlayerAction>();

		protected PlayerAction CreatePlayerAction(string name)
		{
			var a = new PlayerAction(name);
			actions.Add(a);
			return a;
		}

		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			return new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
		}

		// Its actions read 0 from now on.
		public void Destroy()
		{
			foreach (PlayerAction a in actions) a.destroyed = true;
		}
	}
}
