/*
 * Builds the space level's HUD on top of PauseMenu. Start derives ScaleFactor from the screen
 * width and creates a top container. The container holds the pause and play buttons, four menu
 * buttons, hearts, a distance counter, a tip label and a left-edge race bar scaled by raceScale.
 * Start then snaps everything to its hidden layout. The visibility setters and ShowPauseMenu
 * reveal these pieces and slide them in, HidePauseMenu puts them back at once, and
 * UpdateRaceDarkness turns a progress value into the bar marker's height. Win and lose paths
 * destroy every HUD element before showing their screens, and SpaceWinScreen routes the base
 * achievement setters to three star images.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SpaceHUD : PauseMenu {
	/// <summary>
	/// Sprite names for the sound button, chosen from the Music preference in both Start and
	/// UpdateMusicButton.
	/// </summary>
	private const string audioOn = "spaceButton_Audio.png";
	private const string audioOff = "spaceButton_AudioOFF.png";

	private const int menuButtonsRow = 46;
	private const int pauseButtonX = -32;
	private const int pauseButtonY = 118;
	private const int starYOffset = -10;
	private const float popupDuration = 0.4f;
	private const int FACECAM_X = 13;
	private const int FACECAM_Y = 13;

	#region Race HUD Constants

	/// <summary>
	/// Marker range on the race bar in unscaled art pixels: progress 0 puts the marker at 713 and
	/// progress 1 at 40; see UpdateRaceDarkness.
	/// </summary>
	private const int raceBottom = 713;
	private const int raceTop = 40;
	private const int raceX = 45;

	#endregion

	/// <summary>
	/// End-screen star icons animate from this scale in AnimateWinScreenPoint.
	/// </summary>
	private static readonly Vector3 starIconScale = new Vector3(1.2f, 1.2f, 1.2f);

	[HideInInspector]
	public bool infiniteTip = false;
	public SpaceWinScreen winScreen;

	private float raceScale;
	/// <summary>
	/// Starts at 0; Start sets it to -1, so that first setter call differs and triggers a redraw.
	/// </summary>
	private float _raceDarknessProgress;
	private Vector3 raceDelta;
	private UIText computerFont;
	private UITextInstance _countdown;
	private UIButton _pauseButton, _playButton;
	private UISprite _container;
	private UIButton _stagesButton, _replayButton, _soundButton, _controlsButton;
	private UISprite _controlsPopup;

	private UISprite _raceBackground, _raceDarkness, _raceCap;
	private UITextInstance tipLabel;

	public bool CountdownVisible {
		set {
			_countdown.hidden = !value;
		}
	}

	public int CountdownDistance {
		// Shows the number as given; InfiniteSpace passes the floored, scaled distance.
		set {
			_countdown.text = value.ToString();
		}
	}

	protected override bool GameMenuVisibility {
		set {
			// Note the inversion: the parts are hidden when the game menu is not shown.
			bool hidden = !value;

			_raceBackground.hidden = hidden;
			_raceDarkness.hidden = hidden;
			_raceCap.hidden = hidden;
			_container.hidden = hidden;

			// Because it runs after the unhide above, this re-hides the marker when progress is 0
			// or less.
			if (value)
				UpdateRaceDarkness();
		}
	}
	/// <summary>
	/// True means paused: the pause button hides while play and the four menu buttons show.
	/// </summary>
	protected override bool MenuVisibility {
		set {
			_pauseButton.hidden = value;
			_playButton.hidden = !value;

			_replayButton.hidden = !value;
			_stagesButton.hidden = !value;
			_soundButton.hidden = !value;
			_controlsButton.hidden = !value;
		}
	}
	public float RaceDarknessProgress {
		set {
			var oldProgress = _raceDarknessProgress;
			_raceDarknessProgress = value;
			// Only redraws on change, so per-frame calls with an unchanged value do no layout
			// work.
			if (_raceDarknessProgress != oldProgress)
				UpdateRaceDarkness();
		}
	}

	protected override bool PauseButtonVisibility {
		set {
			_pauseButton.hidden = !value;
		}
	}

	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();

		// Scales art to the screen width: a 1536-wide screen over 768-wide container art gives 2.
		ScaleFactor = Screen.width / UI.firstToolkit.frameForFilename("spaceHUD_Container.png").width;

		// Padding values of 20 and 15 art pixels, scaled and rounded to whole pixels; 20 at scale
		// 1.5 gives 30.
		var padding = new UIEdgeOffsets(Mathf.RoundToInt(20 * ScaleFactor));
		var secondPadding = new UIEdgeOffsets(Mathf.RoundToInt(15 * ScaleFactor));

		_container = UI.firstToolkit.addSprite("spaceHUD_Container.png", 0, 0, 2);
		_container.setSize(_container.width * ScaleFactor, _container.height * ScaleFactor);

		_pauseButton = BuildMenuButton("spaceButton_Pause.png", _container, pauseButtonX, pauseButtonY, padding, PauseGame);
		// Pause and play share one spot; only the pause button gets z = 1.
		_pauseButton.position = new Vector3(_pauseButton.position.x, _pauseButton.position.y, 1);

		_playButton = BuildMenuButton("spaceButton_Play.png", _container, pauseButtonX, pauseButtonY, padding, UnpauseGame);

		_replayButton = BuildMenuButton("spaceButton_Replay.png", _container, -(400), menuButtonsRow, secondPadding, ReloadLevel);
		_stagesButton = BuildMenuButton("spaceButton_Menu.png", _container, -(300), menuButtonsRow, secondPadding, LoadMainMenu);
		_soundButton = BuildMenuButton(UserPrefs.Boolean["Music"] ? audioOn : audioOff, _container, -(200), menuButtonsRow, secondPadding, ToggleMusic);
		_controlsButton = BuildMenuButton("spaceButton_Controls.png", _container, -(100), menuButtonsRow, secondPadding, ShowControls);

		_raceCap = UI.firstToolkit.addSprite("raceHUD_ship.png", 0, 0, 2);
		_raceBackground = UI.firstToolkit.addSprite("raceHUD_back.png", 0, 0, 2);

		// Fits the cap plus the bar into the height left under the container: a 2048-high screen,
		// a 184-high container and 932 of art give 2.
		raceScale = (Screen.height - _container.height) / (_raceBackground.height + _raceCap.height);

		// Slide distance for the tip label and darkness marker when the pause menu opens; it is
		// raceX scaled, so the race bar shifts by exactly its hidden width.
		raceDelta = new Vector3(raceX * raceScale, 0, 0);

		_raceCap.setSize(_raceCap.width * raceScale, _raceCap.height * raceScale);
		_raceCap.parentUIObject = _container;

		_raceBackground.setSize(_raceBackground.width * raceScale, _raceBackground.height * raceScale);
		_raceBackground.parentUIObject = _container;

		_raceDarkness = UI.firstToolkit.addSprite("raceHUD_darkness.png", 0, 0, 0);
		_raceDarkness.setSize(_raceDarkness.width * raceScale, _raceDarkness.height * raceScale);
		_raceDarkness.parentUIObject = _container;

		var player = GameObject.FindWithTag("Player").GetComponent<Spaceship>();
		// Hearts start from the current health and then follow HealthChanged.
		ChangeHearts(player.Health);
		player.HealthChanged += ChangeHearts;

		computerFont = new UIText("Computer-Regular", "Computer-Regular_0.png");
		_countdown = computerFont.addTextInstance("0", 0, 0, 1.5f * ScaleFactor);
		_countdown.parentUIObject = _container;
		_countdown.pixelsFromTopRight(Mathf.RoundToInt(96 * ScaleFactor), Mathf.RoundToInt(-520 * ScaleFactor));

		tipLabel = computerFont.addTextInstance(string.Empty, 0, 0, ScaleFactor, depth: 5);
		tipLabel.parentUIObject = _container;
		tipLabel.alignMode = UITextAlignMode.Center;
		tipLabel.verticalAlignMode = UITextVerticalAlignMode.Top;

		// Start finishes with the menu buttons and countdown hidden, the bar and container in
		// their hidden positions, and the pause button off until the game enables it.
		MenuVisibility = false;
		RaceDarknessProgress = -1;
		HidePauseMenu();
		CountdownVisible = false;
		PauseButtonVisible = false;
	}

	#region UI Control
	protected override void PositionFacecam() {
		Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.BottomLeft);
		Everyplay.FaceCamSetPreviewPositionX(FACECAM_X);
		Everyplay.FaceCamSetPreviewPositionY(FACECAM_Y);
	}
	/// <summary>
	/// The container slides to y = 0 and the cap and bar slide to x = 0 over slideInDuration. The
	/// tip label and marker do not sit at 0, so they move by raceDelta instead.
	/// </summary>
	protected override void ShowPauseMenu() {
		_container.manager.StartCoroutine(new UIAnimation(
			_container,
			slideInDuration,
			UIAnimationProperty.Position,
			_container.position,
			new Vector3(_container.position.x, 0, _container.position.z),
			Easing.Linear.easeInOut,
			false
		).animate());
		_raceBackground.manager.StartCoroutine(new UIAnimation(
			_raceBackground,
			slideInDuration,
			UIAnimationProperty.Position,
			_raceBackground.localPosition,
			new Vector3(0, _raceBackground.localPosition.y, _raceBackground.localPosition.z),
			Easing.Linear.easeInOut,
			false
		).animate());
		_raceCap.manager.StartCoroutine(new UIAnimation(
			_raceCap,
			slideInDuration,
			UIAnimationProperty.Position,
			_raceCap.localPosition,
			new Vector3(0, _raceCap.localPosition.y, _raceCap.localPosition.z),
			Easing.Linear.easeInOut,
			false
		).animate());
		tipLabel.manager.StartCoroutine(new UIAnimation(
			tipLabel,
			slideInDuration,
			UIAnimationProperty.Position,
			tipLabel.localPosition,
			tipLabel.localPosition + raceDelta,
			Easing.Linear.easeInOut,
			false
		).animate());
		_raceDarkness.manager.StartCoroutine(new UIAnimation(
			_raceDarkness,
			slideInDuration,
			UIAnimationProperty.Position,
			_raceDarkness.localPosition,
			_raceDarkness.localPosition + raceDelta,
			Easing.Linear.easeInOut,
			false
		).animate());
	}
	protected override void HidePauseMenu() {
		// Places everything instantly: the container 92 scaled pixels above the top, the cap at
		// the bottom and the bar stacked on it at cap height, both pushed left by their scaled
		// raceX width.
		_container.pixelsFromTop(Mathf.RoundToInt(-92 * ScaleFactor));

		_raceCap.pixelsFromBottomLeft(0, -Mathf.RoundToInt(raceX * raceScale));
		_raceBackground.pixelsFromBottomLeft(Mathf.RoundToInt(_raceCap.height), -Mathf.RoundToInt(raceX * raceScale));
		tipLabel.pixelsFromBottomLeft(Mathf.RoundToInt(10 * ScaleFactor), Mathf.RoundToInt(62 * ScaleFactor));

		// The marker's height includes the cap height, so it is placed after the cap.
		UpdateRaceDarkness();
	}

	protected override void UpdateMusicButton() {
		_soundButton.setSpriteImage(UserPrefs.Boolean["Music"] ? audioOn : audioOff);
	}
	protected override void ShowControls() {
		// Created once on first use and then reused; HideControls only hides it.
		if (_controlsPopup == null) {
			_controlsPopup = UI.firstToolkit.addSprite("space_ctrlPopUp.png", 0, 0);
			_controlsPopup.setSize(_controlsPopup.width * ScaleFactor, _controlsPopup.height * ScaleFactor);

			_controlsPopup.pixelsFromCenter(0, 0);
		}

		_controlsPopup.hidden = false;
	}
	protected override void HideControls() {
		if (_controlsPopup != null)
			_controlsPopup.hidden = true;
	}

	protected override void AddHeart() {
		AddHeart(UI.firstToolkit, "space_Life.png", _container, 32, 180, 102);
	}
	protected override void RemoveHeart() {
		RemoveHeart("space_LifeLost.png");
	}

	protected override IEnumerator ShowWinMenu() {
		CleanUpForEnd();

		// The cast needs this level's saved detail to be a SpaceProgress, or it throws.
		SpaceProgress points = (SpaceProgress)GameProgress.instance[Application.loadedLevelName].detail;

		winScreen.FirstStarAchieved = points.oneStar;
		winScreen.SecondStarAchieved = points.twoStars;
		winScreen.ThirdStarAchieved = points.threeStars;

		winScreen.Show();

		yield break;
	}
	protected override IEnumerator ShowLoseMenu() {
		CleanUpForEnd();
		deathScreen.Show();

		yield break;
	}
	/// <summary>
	/// Destroys every HUD element so none stays over the end screens; the controls popup only if it
	/// was ever built.
	/// </summary>
	private void CleanUpForEnd() {
		_countdown.destroy();
		_container.destroy();
		_playButton.destroy();
		_pauseButton.destroy();

		_replayButton.destroy();
		_stagesButton.destroy();
		_soundButton.destroy();
		_controlsButton.destroy();
		tipLabel.destroy();

		_raceBackground.destroy();
		_raceCap.destroy();
		_raceDarkness.destroy();
		if (_controlsPopup != null)
			_controlsPopup.destroy();
	}
	#endregion

	#region End Level Control
	private const float END_BUTTON_SPACING = 60f;
	private const float END_BUTTON_OFFSET = 190f;
	private const float END_LEFT_COLUMN = -0.35f;
	private const float END_SHARE_SPACING = .2f;
	private const float END_SHARE_MIDDLE = 0f;
	private const float END_SHARE_TOP = -END_SHARE_SPACING;
	private const float END_SHARE_BOTTOM = END_SHARE_SPACING;
	private const float END_COMPLEX_FONT_SCALE = 0.75f;
	private static readonly Vector2 END_MENU_ORB_ICON_POSITION = new Vector2(0.35f, 0.4f);
	/// <summary>
	/// The text sits 0.125 left of the orb icon, at (0.225, 0.4).
	/// </summary>
	private static readonly Vector2 END_MENU_ORB_TEXT_POSITION = END_MENU_ORB_ICON_POSITION + new Vector2(-0.125f, 0f);

	private static UISprite BuildEndBackground(string spriteName) {
		// Placed 70 scaled pixels right of screen center at depth 5, then adjusted by
		// ActuallyCenterize.
		var end = UI.firstToolkit.addSprite(spriteName, Screen.width / 2 + Mathf.RoundToInt(70 * ScaleFactor), Screen.height / 2, 5, true);
		end.setSize(end.width * ScaleFactor, end.height * ScaleFactor);

		ActuallyCenterize(end);

		return end;
	}
	private static UIHorizontalLayout BuildEndContainer(UISprite end) {
		// Children sit 60 scaled pixels apart and are centered vertically.
		var horizCont = new UIHorizontalLayout(Mathf.RoundToInt(END_BUTTON_SPACING * ScaleFactor));
		horizCont.parentUIObject = end;
		horizCont.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.middle;

		return horizCont;
	}

	private UITextInstance BuildEndOrbLabel() {
		var orbLabel = computerFont.addTextInstance(startingOrbCount.ToString(), 0, 0, 2 * ScaleFactor, 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
		// Passes y = 0.4 first and then the negated x = -0.225, anchored to the right.
		orbLabel.positionFromCenter(END_MENU_ORB_TEXT_POSITION.y, -END_MENU_ORB_TEXT_POSITION.x, UIyAnchor.Center, UIxAnchor.Right);

		return orbLabel;
	}
	private Coroutine AnimateWinScreenPoint(UISprite sprite, string soundName) {
		ActuallyCenterize(sprite);
		// The icon animates from starIconScale over 0.5 s and plays its sound at the end, while
		// the returned coroutine waits on the 0.5 s alpha fade to 1.
		sprite.scaleFrom(0.5f, starIconScale, Easing.Exponential.easeIn).onComplete = () => {
			sound.PlayGenericSound(soundName);
		};
		return StartCoroutine(sprite.alphaTo(0.5f, 1, Easing.Linear.easeInOut).runningChain());
	}
	#endregion

	public void PopupText(string text) {
		// Large centered text at four times ScaleFactor, at depth 1.
		var popup = computerFont.addTextInstance(text, 0, 0, 4 * ScaleFactor, depth:1, color:Color.white, alignMode: UITextAlignMode.Center, verticalAlignMode: UITextVerticalAlignMode.Middle);
		popup.positionCenter();
		popup.autoRefreshPositionOnScaling = false;
		// The text drops from 20 scaled pixels above center to center over popupDuration, then
		// falls 20 more, so it moves 40 pixels in 0.8 s.
		popup.positionFrom(popupDuration, popup.localPosition + new Vector3(0, 20 * ScaleFactor, 0), Easing.Sinusoidal.easeOut).onComplete = () => {
			popup.positionTo(popupDuration, popup.localPosition - new Vector3(0, 20 * ScaleFactor, 0), Easing.Sinusoidal.easeIn);
		};
		// Autoreverse fades the popup in and then back out over twice popupDuration, after which
		// it is destroyed.
		var fade = popup.alphaFrom(popupDuration, 0, Easing.Linear.easeInOut);
		fade.autoreverse = true;
		fade.onComplete = () => popup.destroy();
	}

	public void UpdateRaceDarkness() {
		_raceDarkness.hidden = _raceDarknessProgress <= 0;
		// Height is (-(713 - 40) * p + 713) * raceScale + cap height; with p = 0.5, raceScale 2
		// and a 100-high cap, that is 376.5 * 2 + 100 = 853.
		_raceDarkness.pixelsFromBottomLeft(Mathf.RoundToInt((-(raceBottom - raceTop) * _raceDarknessProgress + raceBottom) * raceScale + _raceCap.height), 0, UIyAnchor.Center, UIxAnchor.Center);
	}

	protected override IEnumerator Tip(string text, float duration) {
		// Each call bumps tipCount, so an older loop stops without touching the label, and only
		// the latest tip blinks and later hides it.
		int count = ++tipCount;
		tipLabel.text = text;
		double end = Time.time + duration;

		// The end time uses scaled Time.time, which stands still at timeScale 0, so a paused game
		// keeps the tip alive.
		while (count == tipCount && Time.time < end) {
			// Blinks on real time so it keeps going while paused: visible for 0.5 s, hidden for
			// 0.03 s.
			double toggleTime = Time.realtimeSinceStartup + (tipLabel.hidden ? 0.03f : 0.5f);
			while (Time.realtimeSinceStartup < toggleTime)
				yield return null;

			if (count == tipCount)
				tipLabel.hidden = !tipLabel.hidden;
		}

		if (count == tipCount)
			tipLabel.hidden = true;
	}
}

/// <summary>
/// Win screen whose achievement flags color three star images with the base ACHIEVED_COLOR or
/// UNACHIEVED_COLOR.
/// </summary>
public class SpaceWinScreen : WinScreen {
	public Image firstStar, secondStar, thirdStar;

	public bool FirstStarAchieved {
		set {
			firstStar.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR;
		}
	}
	public bool SecondStarAchieved {
		set {
			secondStar.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR;
		}
	}
	public bool ThirdStarAchieved {
		set {
			thirdStar.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR;
		}
	}
	/// <summary>
	/// The base class's extra setters map one to one onto the stars; ThirdExtraIcon feeds
	/// ThirdStarAchieved.
	/// </summary>
	public override bool FirstExtraAchieved {
		set {
			FirstStarAchieved = value;
		}
	}
	public override bool SecondExtraAchieved {
		set {
			SecondStarAchieved= value;
		}
	}
	public override bool ThirdExtraIcon {
		set {
			ThirdStarAchieved = value;
		}
	}
}
