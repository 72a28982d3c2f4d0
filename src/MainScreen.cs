/*
 * Top-level menu screen whose back action quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScreen : MenuScreen {
	public void Quit() {
		Application.Quit();
	}

	public override void GoUp ()
	{
		Quit();
	}
}
