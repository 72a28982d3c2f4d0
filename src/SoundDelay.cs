/*
 * Stops the source at start, waits delay seconds, then plays it; with fadeInOnStart it rises from
 * 0 by calling UpdateFade itself each frame until reaching maxVolume.
 */
using System.Collections;
using UnityEngine;

public class SoundDelay : MusicBaseScript {
	public float delay = 1f;
	
	private void Start() {
		if (audio.isPlaying) audio.Stop();
		StartCoroutine(Delay());
	}
	
	private IEnumerator Delay() {
		yield return new WaitForSeconds(delay);
		if (fadeInOnStart) {
			audio.Play();
			audio.volume = 0.0f;
			status = Status.FadeIn;
			fadeTarget = maxVolume;
			
			while (audio.volume < maxVolume) {
				UpdateFade(audio);
				yield return null;
			}
		} else {
			audio.Play();
		}
	}
}
