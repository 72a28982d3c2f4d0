using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Audio/Generic Sound")]
public class GenericSoundScript : SoundBaseScript {
	[System.Serializable]
	public class Sound {
		public AudioClip clip = null;
		public string audioName = string.Empty;
	}
	
	public Sound[] sounds;
	public bool disableOnWin;
	public bool disableOnDeath;
	
	/// <summary>
	/// With duplicate names the getter picks one at random, and the setter overwrites every match.
	/// An unknown name or an empty array gives null.
	/// </summary>
	public AudioClip this[string soundName] {
		get {
			if (sounds != null && sounds.Length > 0) {
				List<Sound> tempSounds = new List<Sound>();

				for (int i = 0; i < sounds.Length; i++)
					if (soundName == sounds[i].audioName) tempSounds.Add(sounds[i]);

				if (tempSounds.Count == 1)  return tempSounds[0].clip;
				if (tempSounds.Count > 1)  return tempSounds[Random.Range(0, tempSounds.Count)].clip;
			}
			return null;
		}
		set {
			if (sounds != null && sounds.Length > 0) {
				for (int i = 0; i < sounds.Length; i++) {
					if (soundName == sounds[i].audioName)
						sounds[i].clip = value;
				}
			}
		}
	}

	public void PlayGenericSound(string soundName) {
		PlaySound(this[soundName]);
	}
	
	public void PlaySoundAtPoint(string soundName, Vector3 p) {
		AudioClip clip = this[soundName];

		// PlayClipAtPoint creates its own temporary source, so only the volume is taken from this
		// component.
		if (clip != null) AudioSource.PlayClipAtPoint(clip, p, audio.volume);
	}
	
	/// <summary>
	/// Mutes and stops every AudioSource on the object, including those added through
	/// SetupAudioSource.
	/// </summary>
	public void DisableAudio() {
		AudioSource[] sources = GetComponents<AudioSource>();
		foreach (AudioSource s in sources) {
			s.volume = 0;
			s.Stop();
		}
	}
}
