/*
 * Lets a player standing inside this object's trigger sphere drive the shared platform music
 * volume from their distance along one axis. Awake finds the PlatformMusic handler and, if
 * fadeOutOnWin is set, hooks the level's win event to a fade-out coroutine. While the player stays
 * in the trigger, OnTriggerStay sends a volume request each physics step.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class MusicManipulator : MusicBaseScript 
{
	/// <summary>
	/// Chooses which single world axis is measured between this object and the player.
	/// </summary>
	public enum DistanceCheckType
	{
		xCoord,
		yCoord,
	}
	
	public DistanceCheckType distanceCheck;
	public float musicTakeoverDistance = 6f;
	
	public bool fadeOutOnWin;
	
	private PlatformMusic _musicHandler;
	
	private void Awake()
	{
		_musicHandler = (PlatformMusic) FindObjectOfType(typeof(PlatformMusic));
		
		if (fadeOutOnWin)
		{
			Level level = GameObject.FindWithTag("Level").GetComponent<Level>();
			
			if (level != null)
			{
				level.OnWin += () => StartCoroutine(FadeOutAtEnd());
			}
		}
	}
	
	private IEnumerator FadeOutAtEnd()
	{
		// Disabling the collider stops OnTriggerStay, so no further volume requests compete with
		// the fade.
		collider.enabled = false;
		
		FadeOut(audio);
		
		// Steps the fade once per frame until the volume reaches zero.
		while (audio.volume > 0)
		{
			UpdateFade(audio);
			yield return null;
		}
	}

	private void OnTriggerStay(Collider other)
	{		
		if (other.CompareTag("Player") && _musicHandler != null)
		{
			float distance = 0;
			switch (distanceCheck)
			{
			case DistanceCheckType.xCoord:
				distance = Mathf.Abs(this.transform.position.x - other.transform.position.x);
				break;
			case DistanceCheckType.yCoord:
				distance = Mathf.Abs(this.transform.position.y - other.transform.position.y);
				break;
			}

			// Example: distance 10, takeover 6, maxDistance 20 gives (10 - 6) / 20 = 0.2; closer
			// than the takeover distance, the value sent is negative.
			float volume = (distance - musicTakeoverDistance) / audio.maxDistance;

			_musicHandler.RequestVolumeChange(volume);
		}
	}
}
