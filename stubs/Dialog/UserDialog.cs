// Stand-in for the native user-dialog plug-in (UserDialog, DialogAction): dialogs wait on a stack until the start presses a button.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogAction
{
	public readonly string text;
	readonly Action action;

	public DialogAction(string text, Action action) { this.text = text; this.action = action; }

	public void Invoke() { if (action != null) action(); }
}

// Each dialog gets the game's UserDialogHelper holding its actions; a press goes to the helper's
// Callback with the button text, so the cancel button closes the dialog and runs nothing.
// A dialog opened meanwhile shows on top; the one below shows again once it is answered. A dialog
// whose helper is gone (scene load, EngineHost.Reset) is gone too.
public static class UserDialog
{
	class Shown { public string title, message; public List<string> buttons; public UserDialogHelper helper; }

	static readonly List<Shown> stack = new List<Shown>();

	static Shown Top {
		get {
			stack.RemoveAll(d => !d.helper);
			return stack.Count > 0 ? stack[stack.Count - 1] : null;
		}
	}

	public static bool IsOpen { get { return Top != null; } }
	public static string Title { get { return IsOpen ? Top.title : null; } }
	public static string Message { get { return IsOpen ? Top.message : null; } }
	public static List<string> Buttons { get { return IsOpen ? new List<string>(Top.buttons) : new List<string>(); } }

	public static void ShowDialog(string title, string message, string cancel) { ShowDialog(title, message, cancel, null, null); }

	public static void ShowDialog(string title, string message, string cancel, DialogAction action) { ShowDialog(title, message, cancel, action, null); }

	public static void ShowDialog(string title, string message, string cancel, DialogAction first, DialogAction second)
	{
		var d = new Shown { title = title, message = message, buttons = new List<string> { cancel } };
		d.helper = new GameObject("UserDialogHelper").AddComponent<UserDialogHelper>();
		foreach (DialogAction a in new[] { first, second }) {
			if (a == null) continue;
			d.helper.Add(a);
			d.buttons.Add(a.text);
		}
		stack.Add(d);
		Debug.Log("Dialog: " + title + " - " + message + " [" + string.Join("] [", d.buttons) + "]");
	}

	// False when no dialog is open or it has no such button.
	public static bool Press(string buttonText)
	{
		Shown d = Top;
		if (d == null || !d.buttons.Contains(buttonText)) return false;
		stack.Remove(d);
		d.helper.Callback(buttonText);
		return true;
	}
}
