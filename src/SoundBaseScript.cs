/*
 * Base for sound components: it plays clips through the required AudioSource, or adds extra
 * configured AudioSources to the same object.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public abstract class SoundBaseScript : MonoBehaviour {
	
	protected SoundBaseScript() { }
	
	/// <summary>
	/// A playing source is stopped first, so a new one-shot cuts off whatever was playing; a null
	/// clip or a disabled source plays nothing.
	/// </summary>
	public void PlaySound(AudioClip sound) {
		if (sound != null && audio.enabled) {
			if (audio.isPlaying) {
				audio.Stop();
				audio.PlayOneShot(sound);
			} else {
				audio.PlayOneShot(sound);
			}
		}
	}
	
	/// <summary>
	/// Picks a uniform index from 0 to Length-1; a call with no clips does nothing.
	/// </summary>
	public void PlayRandomSound(params AudioClip[] sounds) {
		if (sounds.Length != 0) {
			int rand = Random.Range(0, sounds.Length);
			PlaySound(sounds[rand]);
		}
	}
	
	/// <summary>
	/// Each call adds another AudioSource to this object and returns it; nothing is played here.
	/// </summary>
	public AudioSource SetupAudioSource(AudioClip clip, bool playAwake, bool loop, float volume) {
		AudioSource tempSource = gameObject.AddComponent<AudioSource>();
		tempSource.clip = clip;
		tempSource.playOnAwake = playAwake;
		tempSource.loop = loop;
		tempSource.volume = volume;
		return tempSource;
	}
	
	public AudioSource SetupAudioSource(AudioClip clip, bool playAwake, bool loop, float volume, int priority, float spread, float minDistance, float maxDistance) {
		AudioSource tempSource = gameObject.AddComponent<AudioSource>();
		tempSource.clip = clip;
		tempSource.playOnAwake = playAwake;
		tempSource.loop = loop;
		tempSource.volume = volume;
		tempSource.priority = priority;
		tempSource.spread = spread;
		tempSource.minDistance = minDistance;
		tempSource.maxDistance = maxDistance;
		return tempSource;
	}
}
