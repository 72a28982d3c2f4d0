/*
 * Runs an endless upward flight level. Awake caches the ship, its controls, the darkness and the
 * HUD. Start subscribes to ship events, keeps controls and powerups off, launches the opening
 * coroutines and disables Update. DelayStart may freeze time until the device is held level, then
 * OpenLevel runs a countdown that ends in BeginLevel. Its LevelState coroutine re-enables Update,
 * turns on the darkness and spawners, and raises the ship's base speed on a timer. Update adds up
 * distance for the HUD until the ship's Death event calls Lose, which stops everything, reports
 * the floored distance and shows the end screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class InfiniteSpace : MonoBehaviour {
	#region Constants
	/// <summary>
	/// Converts world units to shown numbers and to scroll speed: 12,345 units traveled show as 123
	/// after flooring.
	/// </summary>
	private const float levelScale = 0.01f;
	#endregion
	#region Assignables
	public int cloudCount = 4;
	public float increaseSpeed = 1;
	public float increaseInterval = 5;
	public float distanceOfMinimumSpacing = 200000;
	/// <summary>
	/// Darkness distance at which the HUD progress reaches 0: 1500 behind gives -1500/3000 + 1 =
	/// 0.5, 0 behind gives 1, and more than 3000 goes below 0.
	/// </summary>
	public float raceBottomDistance = 3000;
	public Texture boostStars;
	public OTFilledSprite stars;
	public OTFilledSprite haze;
	public BreakawayGameplaySpawnController meteorsSpawner;
	public InfiniteSpaceSpawnerController powerupSpawner;
	public Transform nebulaSpawner;
	public OTSprite atmosphere;
	public GameObject[] cloudPrefabs;
	public string friendlyName;
	public string distanceLeaderboardName;
	#endregion

	/// <summary>
	/// Kept from Awake so MotionBlur can put the normal star texture back after a boost.
	/// </summary>
	private Texture _regularStars;
	private InfiniteSpaceHUD _hud;
	private Spaceship _spaceship;
	private SpaceshipControls _controls;
	private SpaceDarkness darkness;
	private GenericSoundScript sfx;

	public float DistanceTraveled { get; private set; }
	public float Progress {
		get {
			// Clamped to 0..1, so 50,000 of 200,000 gives 0.25 and any negative distance gives 0.
			return Mathf.Clamp01(DistanceTraveled / distanceOfMinimumSpacing);
		}
	}

	private bool MotionBlur {
		set {
			// The texture offset is read before the swap and written back after Refill, so the
			// star field keeps its scroll position when the image changes.
			var offset = stars.GetComponent<Renderer>().material.mainTextureOffset;
			stars.image = value ? boostStars : _regularStars;
			stars.Refill();
			stars.GetComponent<Renderer>().material.mainTextureOffset = offset;
		}

	}

	protected void Awake() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		_regularStars = stars.image;
		DistanceTraveled = 0;
		_hud = GetComponent<InfiniteSpaceHUD>();

		// The face cam only starts with permission; "Facecam" shows a video preview, "Audio"
		// records sound only, and any other value starts nothing.
		if (Everyplay.FaceCamIsRecordingPermissionGranted()) {
			if (UserPrefs.String["Everyplay"] == "Facecam") {
				Everyplay.FaceCamSetPreviewVisible(true);
				Everyplay.FaceCamSetAudioOnly(false);
				Everyplay.FaceCamStartSession();
			}
			else if (UserPrefs.String["Everyplay"] == "Audio") {
				Everyplay.FaceCamSetAudioOnly(true);
				Everyplay.FaceCamStartSession();
			}
		}

		// Needs objects tagged Player and TheDarkness in the scene, or these lines throw.
		_spaceship = GameObject.FindWithTag("Player").GetComponent<Spaceship>();
		_controls = _spaceship.GetComponent<SpaceshipControls>();
		darkness = GameObject.FindWithTag("TheDarkness").GetComponent<SpaceDarkness>();
		sfx = GetComponent<GenericSoundScript>();
	}
	protected void Start() {
		_spaceship.Death += Lose;
		_spaceship.OnBoostStarted += () => {
			MotionBlur = true;
		};
		_spaceship.OnBoostEnded += () => {
			MotionBlur = false;
		};
		_spaceship.VelocityChanged += ApplyVelocityChange;
		UpdateStarsSpeed();

		_controls.enabled = false;
		powerupSpawner.enabled = false;

		StartCoroutine(DelayStart());
		StartCoroutine(OpeningCinematic());
		// Disabling stops Update, so no distance accrues before LevelState turns it back on; the
		// coroutines just started keep running.
		enabled = false;
	}
	protected void Update() {
		// Only vertical speed counts, and downward motion subtracts distance.
		DistanceTraveled += _spaceship.Velocity.y * Time.deltaTime;

		_hud.CountdownDistance = Mathf.FloorToInt(DistanceTraveled * levelScale);
		_hud.RaceDarknessProgress = -darkness.DistanceBehind / raceBottomDistance + 1;
	}

	private IEnumerator DelayStart() {
		// Resumes on the next frame, after the Start of every component in the loaded scene has
		// run.
		yield return null;
		_hud.Pausable = false;
		
		// A tilt of more than 10 degrees from the screen's down freezes time and hides the UI
		// until AttitudeLeveled calls OpenLevel, which sets timeScale back to 1.
		if (Mathf.Abs(Vector2.Angle(Input.gyro.gravity, Utility.DownForOrientation(Screen.orientation))) > 10) {
			AttitudeController ac = GetComponent<AttitudeController>();
			ac.AttitudeLeveled += OpenLevel;
			ac.DesiredOrientation = ScreenOrientation.Portrait;
			ac.BuildAttitudeControl();
			Time.timeScale = 0;
			_hud.UIVisible = false;
		}
		else OpenLevel();
	}
	private void OpenLevel() {
		Time.timeScale = 1;
		// Update is still disabled here, so the darkness marker is set once by hand.
		_hud.RaceDarknessProgress = -darkness.DistanceBehind / raceBottomDistance + 1;
		StartCoroutine(LevelOpening());
	}

	private IEnumerator LevelOpening() {
		_hud.LetterBox();
		
		// Shows and voices 3, 2, 1, 0 a second apart; WaitForSeconds uses scaled time, so a pause
		// stalls the countdown.
		for(int i = 3; i >= 0; i--) {
			_hud.PopupText(i.ToString());
			sfx.PlayGenericSound(i.ToString());
			yield return new WaitForSeconds(1f);
		}

		_controls.enabled = true;
		_hud.UnLetterBox();
		BeginLevel();
		_hud.Pausable = true;
	}

	public void BeginLevel() {
		if (UserPrefs.String["Everyplay"] != "Off")
			Everyplay.StartRecording();
		
		StartCoroutine(LevelState());
	}

	private IEnumerator OpeningCinematic() {
		atmosphere.enabled = false;

		float max = OT.view.pixelPerfectResolution.x * 0.5f;
		float min = -max;
		LinkedList<GameObject> clouds = new LinkedList<GameObject>();
		// With no prefabs no clouds are made, since indexing an empty array would throw.
		if (cloudPrefabs.Length > 0) {
			for (int i = 0; i < cloudCount; i++) {
				int index = Random.Range(0, cloudPrefabs.Length);
				GameObject cloud = Instantiate(cloudPrefabs[index]);
				Vector3 position = cloud.transform.position;
				position.x = Random.Range(min, max);
				cloud.transform.position = position;

				clouds.AddLast(cloud);
			}
		}

		// Clouds and atmosphere show for 7 s, the haze then fades to full alpha over 5 s, and at
		// 12 s the atmosphere and clouds are destroyed.
		yield return new WaitForSeconds(7f);

		OTFilledSprite hazeSprite = haze.GetComponent<OTFilledSprite>();
		new OTTween(hazeSprite, 5)
			.Tween("alpha", 1);

		yield return new WaitForSeconds(5f);

		Destroy(atmosphere.gameObject);
		foreach (GameObject go in clouds)
			Destroy(go);

		clouds.Clear();
	}

	private void UpdateStarsSpeed() {
		// Parallax: a velocity of (0, 1000) scrolls the stars at (0, 4) and the haze at (0, 1.6).
		stars.scrollSpeed = _spaceship.Velocity * levelScale * 0.4f;
		haze.scrollSpeed = _spaceship.Velocity * levelScale * 0.16f;
	}
	public void ApplyVelocityChange(Vector2 delta) {
		// The delta is ignored; both speeds are recomputed from the ship's current velocity.
		UpdateStarsSpeed();
	}

	private void Lose() {
		enabled = false;
		_hud.Pausable = false;

		// Ends LevelState's speed loop and any countdown or cinematic still running; ShowEnd is
		// started afterward, so it survives.
		StopAllCoroutines();

		MotionBlur = false;

		int dist = Mathf.FloorToInt(DistanceTraveled * levelScale);

		FlurryWrapper.EndTimedEvent(PauseMenu.analyticsFullPlayEventName, new Dictionary<string, string> {
			{"Distance", dist.ToString()}
		});

		Everyplay.SetMetadata(new Dictionary<string, object> {
			{"level", Application.loadedLevelName},
			{"level_name", friendlyName},
			{"distance", dist},
		});

		// The check uses the floored value, the one shown and stored as the best.
		if (dist > GameProgress.instance.longestSpace) {
			Debug.Log("No leaderboard on this platform");
			GameProgress.instance.longestSpace = dist;
			// Only a strictly greater distance counts. Save runs on a BackgroundWorker, and the
			// end screen waits for its Finished event.
			var worker = gameObject.AddComponent<BackgroundWorker>();
			worker.task = new ThreadStart(GameProgress.instance.Save);
			worker.Finished += () => StartCoroutine(ShowEnd(true));
		}
		else StartCoroutine(ShowEnd(false));
	}

	private IEnumerator LevelState() {
		// Distance starts counting here, after the countdown.
		enabled = true;

		_hud.CountdownVisible = true;
		yield return new WaitForSeconds(1);

		GameObject.FindWithTag("TheDarkness").GetComponent<SpaceDarkness>().enabled = true;
		meteorsSpawner.enabled = true;
		powerupSpawner.enabled = true;
		nebulaSpawner.gameObject.SetActive(true);

		while(true) {
			// With the defaults of 5 and 1, baseSpeed rises by 1 every 5 s until Lose stops this
			// loop.
			yield return new WaitForSeconds(increaseInterval);

			_spaceship.baseSpeed += increaseSpeed;
		}
	}

	private IEnumerator ShowEnd(bool newHighScore) {
		// A 1 s pause, then a 2 s fade and the end screen.
		yield return new WaitForSeconds(1);

		_hud.FadeScreen(2);
		_hud.ShowEnd(newHighScore, 0);
	}
}
