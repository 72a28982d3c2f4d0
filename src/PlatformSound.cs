/*
 * Sound script that mutes itself when the player dies or the level is won, depending on its flags.
 * It disables audio at once if the scene has no player.
 */
using UnityEngine;

public class PlatformSound : GenericSoundScript
{
	private PlatformLevel level;
	private PlatformPlayer player;
	
	protected void Awake()
	{
		GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
		if(playerObj == null)
		{
			DisableAudio();
		}
		else
		{
			this.player = playerObj.GetComponent<PlatformPlayer>();
		}
	}
	
	/// <summary>
	/// The level is found in Start, after other objects have run Awake.
	/// </summary>
	protected void Start()
	{
		GameObject levelObj = GameObject.FindWithTag("Level");
		this.level = levelObj != null ? levelObj.GetComponent<PlatformLevel>() : null;
			
		if(disableOnWin && this.level != null)
		{
			this.level.OnWin += DisableAudio;
		}

		if(disableOnDeath && this.player != null)
		{
			this.player.OnDeath += DisableAudio;
		}
	}
	
	/// <summary>
	/// Unsubscribes under the same conditions as Start, so destroyed sounds are not left on the
	/// level's or player's events.
	/// </summary>
	protected void OnDestroy()
	{
		if(disableOnWin && this.level != null)
		{
			this.level.OnWin -= DisableAudio;
		}

		if(disableOnDeath && this.player != null)
		{
			this.player.OnDeath -= DisableAudio;
		}
	}
}
