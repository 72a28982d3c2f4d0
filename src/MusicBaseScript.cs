/*
 * Moves an AudioSource's volume toward a target at a fixed rate per second. FadeIn, FadeOut and
 * FadeTo only set status and fadeTarget. The volume changes only while a subclass calls UpdateFade
 * each frame, which sets status back to Normal once the target is met. UpdateFade and SetVolume
 * keep the volume at or below maxVolume.
 */
using UnityEngine;

public abstract class MusicBaseScript : SoundBaseScript {

	public Status status = Status.Normal;
	public float fadeTarget = 0.0f;
	public float maxVolume = 0.5f;

	public bool fadeInOnStart = true;
	public float fadeSpeed = 0.2f;
	
	
	protected MusicBaseScript() { }

	/// <summary>
	/// With fadeSpeed 0.2 and a 0.05 s frame, each call moves the volume by 0.01, so a fade from 0
	/// to 0.5 takes about 2.5 s.
	/// </summary>
	public void UpdateFade(AudioSource _audioSource) {
		switch (status) {
			case Status.FadeIn:
				_audioSource.volume += fadeSpeed * Time.deltaTime;
				if (_audioSource.volume >= fadeTarget) {
					_audioSource.volume = fadeTarget;
					status = Status.Normal;
				}
				break;
			case Status.FadeOut:
				_audioSource.volume -= fadeSpeed * Time.deltaTime;
				if (_audioSource.volume <= fadeTarget) {
					_audioSource.volume = fadeTarget;
					status = Status.Normal;
				}
				break;
		}
		// The cap applies in every status. If fadeTarget is above maxVolume, a fade-in stays at
		// maxVolume, and its status never returns to Normal.
		if (_audioSource.volume > maxVolume) _audioSource.volume = maxVolume;
	}
	
	/// <summary>
	/// Steps the volume like the overload above, but with a status and target from the caller; the
	/// component's own status and fadeTarget are neither read nor changed.
	/// </summary>
	public void UpdateFade(AudioSource _audioSource, Status _status, float target) {
	switch (_status) {
		case Status.FadeIn:
			_audioSource.volume += fadeSpeed * Time.deltaTime;
			if (_audioSource.volume >= target) {
				_audioSource.volume = target;
				_status = Status.Normal;
			}
			break;
		case Status.FadeOut:
			_audioSource.volume -= fadeSpeed * Time.deltaTime;
			if (_audioSource.volume <= target) {
				_audioSource.volume = target;
				_status = Status.Normal;
			}
			break;
		}
		if (_audioSource.volume > maxVolume) _audioSource.volume = maxVolume;
	}
	
	public void FadeIn(AudioSource _audioSource) {
		// This is an exact float comparison: a source already at maxVolume starts no fade.
		if (_audioSource.volume != maxVolume){
			status = Status.FadeIn;
			fadeTarget = maxVolume;
		}
	}
	
	public void FadeOut(AudioSource _audioSource) {
		if (_audioSource.volume != 0.0f){
			status = Status.FadeOut;
			fadeTarget = 0.0f;
		}
	}
	
	/// <summary>
	/// The target is first clamped to 0–1, and a rise starts only when the target is below
	/// maxVolume. For example, with volume 0.2 and maxVolume 0.5, FadeTo(0.8) changes nothing. A
	/// target equal to the current volume also leaves status as it is.
	/// </summary>
	public void FadeTo(AudioSource _audioSource, float targetFade) {
		if (targetFade > 1.0f) targetFade = 1.0f;
		if (targetFade < 0.0f) targetFade = 0.0f;
		if (targetFade > _audioSource.volume && targetFade < maxVolume) {
			status = Status.FadeIn;
			fadeTarget = targetFade;
		} else if (targetFade < _audioSource.volume) {
			status = Status.FadeOut;
			fadeTarget = targetFade;
		}
	}
	
	public void MuteMusic(AudioSource _audioSource, bool enableMute) {
		_audioSource.mute = enableMute;
	}
	
	public void SetVolume(AudioSource _audioSource, float volume) {
		if (volume > maxVolume)
			_audioSource.volume = maxVolume;
		else
			_audioSource.volume = volume;
	}
	
	public enum Status { Normal, FadeIn, FadeOut }

}
