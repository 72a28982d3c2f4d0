/*
 * Plays clips looked up by name from a list set in the inspector, using the play helpers of the
 * base class. The indexer finds every entry whose name matches: reading picks one match at random,
 * and writing replaces the clip in all of them.
 */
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
	
	public AudioClip this[string soundName] {
		get {
			if (sounds != null && sounds.Length > 0) {
				List<Sound> matches = new List<Sound>();

				for (int i = 0; i < sounds.Length; i++)
					if (soundName == sounds[i].audioName) matches.Add(sounds[i]);

				if (matches.Count == 1)  return matches[0].clip;
				// Random.Range with int bounds excludes the upper bound, so with 3 matches the
				// index is 0, 1 or 2, each equally likely.
				if (matches.Count > 1)  return matches[Random.Range(0, matches.Count)].clip;
			}
			// A null list, an empty list or no match all give null, which PlaySound ignores.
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
	
	public void PlaySoundAtPoint(string soundName, Vector3 point) {
		AudioClip clip = this[soundName];

		// Plays through a temporary source at the point, at this object's source volume; a name
		// with no clip plays nothing.
		if (clip != null) AudioSource.PlayClipAtPoint(clip, point, audio.volume);
	}
	
	/// <summary>
	/// Mutes and stops every AudioSource on this object, including any added through
	/// SetupAudioSource.
	/// </summary>
	public void DisableAudio() {
		AudioSource[] sources = GetComponents<AudioSource>();
		foreach (AudioSource source in sources) {
			source.volume = 0;
			source.Stop();
		}
	}
}
