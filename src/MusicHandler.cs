/*
 * Plays level music on its own AudioSource, keeps the object across scene loads, and applies the
 * base-class fade in every LateUpdate. Win and death music replace the clip and set the volume at
 * once.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof (AudioSource))]
public class MusicHandler : MusicBaseScript {
	public AudioClip levelMusic;
	public AudioClip winMusic;
	public AudioClip deathMusic;
	public float startTime;
	
	public float deathMusicVolume = 0.8f;
	public float winMusicVolume = 0.5f;
	
	private float requestVolume;
	
	/// <summary>
	/// The object is moved to the scene root first because DontDestroyOnLoad only works on root
	/// objects.
	/// </summary>
	protected void Awake() {
		if (transform.parent != null)
			transform.parent = null;  // detach us from our parent
		DontDestroyOnLoad(gameObject);
	}
	
	protected virtual void Start() {
		requestVolume = 2f;

		if (fadeInOnStart) {
			status = Status.FadeIn;
			audio.volume = 0.0f;
			fadeTarget = maxVolume;
		} else {
			status = Status.Normal;
		}

		if (levelMusic != null) {
			audio.clip = levelMusic;
		}
		
		// Play starts only when the "Music" user pref is on; startTime is then applied as a seek
		// into the clip.
		Play();
		audio.time = startTime;
	}
	
	private void LateUpdate() {
		UpdateFade(audio);
		requestVolume = 2f;
	}

	public void Play() {
		if (UserPrefs.Boolean["Music"] && !audio.isPlaying) {
			audio.Play();
		}
	}
	
	public void PlayWinMusic() {
		if (UserPrefs.Boolean["Music"] && winMusic != null) {
			TurnOffLevelTypeSpecificMusic();
			
			audio.clip = winMusic;
			if (!audio.isPlaying) audio.Play();
			// This is set directly, but the next LateUpdate caps it at maxVolume if winMusicVolume
			// is higher.
			audio.volume = winMusicVolume;
		}
	}
	
	public void PlayLoseMusic() {
		if (UserPrefs.Boolean["Music"] && deathMusic != null) {
			TurnOffLevelTypeSpecificMusic();
			
			// maxVolume is raised so that the cap in UpdateFade does not cut the death-music
			// volume back down.
			if (maxVolume < deathMusicVolume) maxVolume = deathMusicVolume;
			fadeTarget = deathMusicVolume;
			audio.clip = deathMusic;
			audio.volume = deathMusicVolume;
			if (!audio.isPlaying) audio.Play();
		}
	}
	
	public void RequestVolumeChange(float desiredVolume) {
		// requestVolume is reset to 2 after each LateUpdate, so within a frame the lowest request
		// wins. For example, a request of 0.3 applies; a later 0.4 in the same frame is ignored,
		// and a 0.1 applies.
		if ((requestVolume > 1f && desiredVolume < 1f) || (requestVolume < 1f && desiredVolume < requestVolume)) {
			requestVolume = desiredVolume;
			if (requestVolume > maxVolume)
				requestVolume = maxVolume;
			audio.volume = requestVolume;
		}
	}
	
	public void FadeOutAndDestroy() {
		name = "OldMusicHandler";
		StartCoroutine(FadeToAndDestroy(0));
	}
	
	/// <summary>
	/// Hook for subclasses, called before win or death music replaces the clip.
	/// </summary>
	protected virtual void TurnOffLevelTypeSpecificMusic() {}
	
	/// <summary>
	/// Waits frame by frame until LateUpdate's fade brings the volume to 0, then destroys the
	/// object; FadeTo(0) does nothing when the volume is already 0, and the loop then exits at
	/// once.
	/// </summary>
	private IEnumerator FadeToAndDestroy(float target) {
		FadeTo(audio, target);
		while (audio.volume > 0) {
			yield return null;
		}
		Destroy(gameObject);
	}
}
