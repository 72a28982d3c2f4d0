/*
 * While enabled, distance grows by the player's fallingSpeed per second. Progress, which is
 * distance/levelLength clamped to 0–1, also grows the portal. Start wires up the player's events
 * and leaves the level disabled, then either lets a Started listener call BeginLevelLogic or calls
 * it directly. LevelControl waits, starts distance and spawning, stops spawning at
 * stopSpawningDistance, and finishes at levelLength with letterboxing, the player's win spin and
 * Win. Star flags start true and are cleared as health falls.
 */
using UnityEngine;
using System.Collections;

public class FallingLevel : Level
{
	public float levelLength = 25000;
    public FallingSpawnController spawnController;
    public float stopSpawningDistance = 24000;

    public float distance;
	public Transform portal;

	private FallPlayer 		player;
	private Vector3 		portalStartScale;
	public Vector3 		portalEndScale = new Vector3( 10, 10, 1 );
	private MusicHandler  music;
	private FallingGUI    _gui;
    private FallingProgress progressDetail;

    /// <summary>
    /// For example, 12500 / 25000 gives 0.5; past levelLength it stays at 1.
    /// </summary>
    public float Progress { get { return Mathf.Clamp01( distance / levelLength ); } }

	protected override LevelProgressDetail ProgressDetail { get { return progressDetail; } }

	public event LevelEvent Started;

	protected override void Awake()
	{
		base.Awake();

		player 					= GameObject.FindWithTag("Player").GetComponent<FallPlayer>();
		distance 				= 0;
		portalStartScale = portal.localScale;
		music				= GameObject.Find("MusicHandler").GetComponent<MusicHandler>();
        _gui                = GetComponent<FallingGUI>();

		progressDetail 			= new FallingProgress();
		progressDetail.oneStar = true;
		progressDetail.twoStars = true;
		progressDetail.threeStars = true;

		Screen.sleepTimeout     = SleepTimeout.NeverSleep;
		ScreenRotationManager.Lock();
	}

	protected override void WinDetails( bool playMusic )
	{
		if ( playMusic )
			music.PlayWinMusic();

		// The result is the highest star flag still set: losing one health leaves only twoStars
		// and oneStar, which gives 2.
		int stars = progressDetail.threeStars ? 3
				    : ( progressDetail.twoStars ? 2
				        : ( progressDetail.oneStar ? 1
				            : 0 ) );
		FlurryWrapper.EndTimedEvent(
			PauseMenu.analyticsFullPlayEventName,
			new System.Collections.Generic.Dictionary<string, string>
			{
				{ "Result", "Win" },
				{ "Stars", stars.ToString() },
			} );
		Everyplay.SetMetadata( "stars", stars );
	}

	protected override void LoseDetails()
	{
		music.PlayLoseMusic();
		// Nothing more spawns once the player is gone: new junk would look for the player.
		StopAllCoroutines();
		spawnController.gameObject.SetActive( false );

		FlurryWrapper.EndTimedEvent(
			PauseMenu.analyticsFullPlayEventName,
			new System.Collections.Generic.Dictionary<string, string>
			{
				{ "Result", "Lose" },
			} );
	}

	protected override void SaveWinDetails()
	{
		// Saved flags are only ever set to true, so a weaker run never removes stars earned
		// earlier. Health 2 sets oneStar and twoStars.
		FallingProgress info = (FallingProgress)GameProgress.instance[Application.loadedLevelName].detail;
		if ( player.Health >= 1 )
		{
			info.oneStar = true;
			if ( player.Health >= 2 )
			{
				info.twoStars = true;
				if ( player.Health >= 3 )
				{
					info.threeStars = true;
				}
			}
		}
		GameProgress.instance[Application.loadedLevelName].detail = info;
	}

	protected override void CheckForPurchases() {}

	protected void Start()
	{
		player.Died              += Lose;
		player.BoostStarted      += _gui.ShowBoostSprite;
		player.BoostStopped      += _gui.HideBoostSprite;
		// Health 1 clears threeStars and twoStars; health 0 also clears oneStar.
		player.HealthChanged     +=
			() =>
			{
				if ( player.Health < 3 )
				{
					progressDetail.threeStars = false;
					if ( player.Health < 2 )
					{
						progressDetail.twoStars = false;
						if ( player.Health < 1 )
						{
							progressDetail.oneStar = false;
						}
					}
				}
			};

		spawnController.gameObject.SetActive( false );
		// The level stays disabled so Update adds no distance before LevelControl enables it.
		enabled = false;
		if ( Started != null )
			Started();
		else
			BeginLevelLogic();
	}

	public void BeginLevelLogic()
	{
		// Recording starts unless the preference is exactly "Off".
		if ( UserPrefs.String["Everyplay"] != "Off" )
			Everyplay.StartRecording();

		StartCoroutine( LevelControl() );
	}

	private IEnumerator LevelControl()
	{
		yield return new WaitForSeconds( 2 );

		enabled 							= true;
		spawnController.enabled 			= true;
		spawnController.gameObject.SetActive( true );

		while ( distance < stopSpawningDistance )
			yield return null;
		spawnController.gameObject.SetActive( false );

		while ( distance < levelLength )
			yield return null;

		// Distance stops growing, the controls are switched off and the target speed is zeroed, so
		// the player eases to a stop before the win.
		enabled                                                                = false;
		gui.LetterBox();

		player.GetComponent<FallPlayerControls>().enabled                      = false;
		player.targetRotationSpeed                                             = 0;

		yield return new WaitForSeconds( 1 );

		player.PlayWin();

		// The wait covers the player's whole win coroutine plus one second.
		yield return new WaitForSeconds( player.winDuration + 1 );

		Win( true, 0f );
	}

	protected void Update()
	{
		distance += player.fallingSpeed * Time.deltaTime;

		portal.localScale = Vector3.Lerp( portalStartScale, portalEndScale, Progress );
	}
}
