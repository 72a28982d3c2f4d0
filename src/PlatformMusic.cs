using UnityEngine;

/// <summary>
/// The music handler of platform levels. MusicManipulators near the player turn it down through
/// RequestVolumeChange; once the win or lose music starts they stop doing so, and those that do
/// not fade out on their own stop playing.
/// </summary>
public class PlatformMusic : MusicHandler {
	protected override void TurnOffLevelTypeSpecificMusic() {
		foreach (MusicManipulator manipulator in FindObjectsOfType(typeof(MusicManipulator))) {
			manipulator.collider.enabled = false;
			if (!manipulator.fadeOutOnWin)
				manipulator.audio.Stop();
		}
	}
}
