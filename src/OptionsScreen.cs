/*
 * Options screen whose toggle starts out showing the stored Fullscreen preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsScreen : MenuScreen {

	public bool Fullscreen {
		get { return UserPrefs.Boolean["Fullscreen"]; }
		set { UserPrefs.Boolean["Fullscreen"] = value; }
	}

	public Toggle FullscreenToggle;

	protected virtual void Start() {
		FullscreenToggle.isOn = Fullscreen;
	}
}
