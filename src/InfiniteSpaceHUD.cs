/*
 * Runs the heads-up display and end-of-run screens for the endless space mode, on top of the
 * pause-menu behaviour it inherits. Start builds a top container with pause, play and menu
 * buttons, hearts, a distance counter and a tip label, plus a vertical race gauge with a darkness
 * overlay, all scaled by a ScaleFactor taken from the container art's width. Start must run before
 * the public setters, which reach into sprites it creates. At the end of a run, CleanUpForEnd
 * tears the in-game HUD down and ShowWinMenu or ShowLoseMenu build a results panel that bounces in
 * from screen centre. The win screen compares the best distance read in Awake with the final
 * distance to swap in new medals and the best-distance label.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InfiniteSpaceHUD : PauseMenu {
	private const string audioOn = "spaceButton_Audio.png";
	private const string audioOff = "spaceButton_AudioOFF.png";
	//All the ratios are based on the iPhone dimensions of menus
	private const int menuButtonsRow = 46;
	/// <summary>
	/// Pause and play share one spot, so MenuVisibility can swap one for the other in place.
	/// </summary>
	private const int pauseButtonX = -32, pauseButtonY = 118;
	
	private static readonly Vector3 starIconScale = new Vector3(1.2f, 1.2f, 1.2f);
	private const float popupDuration = .4f;
	
	//Constants for the end-of-level screen
	private static readonly Color highScoreColor = new Color(.49f, .49f, .49f);
	/// <summary>
	/// raceBottom and raceTop are unscaled positions on the gauge art that UpdateRaceDarkness
	/// interpolates between, and raceX is how far the gauge sits off the left edge while the menu
	/// is hidden.
	/// </summary>
	private const int raceBottom = 713, raceTop = 40, raceX = 45;
	private const float highScoreGrey = .49f;
	private static readonly Vector2 medalPosition = new Vector2(87, 34);
	private static readonly Vector2 highScoreMedalPosition = new Vector2(36, -165);
	//End of level constants
	private const int SCORE_X = 200, SCORE_Y = 32, BUTTONS_Y = 190;
	private const float SCORE_SCALE = 2;
	private const int HIGHSCORE_X = 230, HIGHSCORE_Y = -164;
	private const float HIGHSCORE_SCALE = 1.5f;
	/// <summary>
	/// Medals and labels that replace older ones are built at NEW_DEPTH, so they sit at a different
	/// depth from the FORMER_DEPTH pieces they cover during the swap.
	/// </summary>
	private const int FORMER_DEPTH = -5, NEW_DEPTH = -6;
	/// <summary>
	/// The orb text sits 0.125 to the left of the icon, so its position works out to (.225, .40).
	/// </summary>
	private static readonly Vector2 END_MENU_ORB_ICON_POSITION = new Vector2(.35f, .40f), END_MENU_ORB_TEXT_POSITION = END_MENU_ORB_ICON_POSITION + new Vector2(-.125f, 0f);
	private const float END_LEFT_COLUMN = -.35f, END_SHARE_SPACING = .2f, END_SHARE_MIDDLE = 0, 
		END_SHARE_TOP = -END_SHARE_SPACING, END_SHARE_BOTTOM = END_SHARE_SPACING, END_COMPLEX_FONT_SCALE = 3f/4;
	private const int FACECAM_X = 13, FACECAM_Y = 13;
	
	/// <summary>
	/// previousBest is read once in Awake and is the baseline for the end screens, and
	/// currentDistance keeps the last value given to CountdownDistance.
	/// </summary>
	private int previousBest, currentDistance;
	private float raceScale;
	/// <summary>
	/// raceDelta is the scaled gauge offset, which is used to slide the tip label and darkness by
	/// the same amount as the gauge.
	/// </summary>
	private Vector3 raceDelta;
	
	private UIText computerFont;
	private UITextInstance _countdown;
	
	private UIButton _pauseButton, _playButton;
	private UISprite _container;
	private UIButton _stagesButton, _replayButton, _soundButton, _controlsButton;
	private UISprite _controlsPopup;
	
	private UITextInstance tipLabel;
	private UISprite _raceBackground, _raceCap;
	
	/// <summary>
	/// UpdateRaceDarkness maps this progress onto the gauge, and the overlay stays hidden at zero
	/// or below.
	/// </summary>
	private float _raceDarknessProgress;
	private UISprite _raceDarkness;
	
	public bool CountdownVisible { set { _countdown.hidden = !value; } }
	
	/// <summary>
	/// Below 10000 the full number is shown, and above that it is cut down by integer division:
	/// 12345 shows as "12K" and 2500000 as "2M".
	/// </summary>
	public int CountdownDistance {
		set {
			currentDistance = value;
			if (currentDistance < 1000) {
				_countdown.text = currentDistance.ToString();
			}
			else if (currentDistance < 10000) {
				_countdown.text = currentDistance.ToString();
			}
			else if (currentDistance < 1000000) {
				_countdown.text = string.Format("{0}K", Mathf.Floor(currentDistance / 1000));
			}
			else {
				_countdown.text = string.Format("{0}M", Mathf.Floor(currentDistance / 1000000));
			}
		}
	}
	
	/// <summary>
	/// Hides or shows every in-game piece together.
	/// </summary>
	protected override bool GameMenuVisibility { 
		set {
			bool invert = !value;
			_container.hidden = invert;
			_countdown.hidden = invert;
			_raceBackground.hidden = invert;
			_raceCap.hidden = invert;
			_raceDarkness.hidden = invert;

			// If it's being shown again, update the darkness.
			if (value) {
				UpdateRaceDarkness();
			}
		} 
	}
	
	/// <summary>
	/// When the menu is shown, the pause button hides and the play button appears in its place
	/// along with the other menu buttons.
	/// </summary>
	protected override bool MenuVisibility { 
		set {
			_pauseButton.hidden = value;
			bool invert = !value;
			_playButton.hidden = invert;
			_replayButton.hidden = invert;
			_stagesButton.hidden = invert;
			_soundButton.hidden = invert;
			_controlsButton.hidden = invert;
		} 
	}
	
	/// <summary>
	/// The darkness is repositioned only when the value actually changes, so setting the same
	/// progress every frame does no layout work.
	/// </summary>
	public float RaceDarknessProgress {
		set {
			float oldValue = _raceDarknessProgress;
			_raceDarknessProgress = value;
			if (_raceDarknessProgress != oldValue) {
				UpdateRaceDarkness();
			}
		}
	}
	
	protected override bool PauseButtonVisibility { set { _pauseButton.hidden = !value; } }
	
	protected override void Awake() {
		base.Awake();
		
		previousBest = GameProgress.instance.longestSpace;
	}
	
	// Use this for initialization
	protected override void Start() {
		base.Start();
		
		// Every later size is multiplied by this factor, for example a 1136-pixel-wide screen with
		// 568-pixel-wide container art gives 2.
		PauseMenu.ScaleFactor = Screen.width / UI.firstToolkit.frameForFilename("spaceHUD_Container.png").width;
		
		// Padding passed to BuildMenuButton, scaled and rounded to whole pixels.
		UIEdgeOffsets edge20 = new UIEdgeOffsets(Mathf.RoundToInt(20f * ScaleFactor));
		UIEdgeOffsets edge15 = new UIEdgeOffsets(Mathf.RoundToInt(15f * ScaleFactor));
		
		_container = UI.firstToolkit.addSprite("spaceHUD_Container.png", 0, 0, 2);
		_container.setSize(_container.width * ScaleFactor, _container.height * ScaleFactor);
		
		_pauseButton = BuildMenuButton("spaceButton_Pause.png", _container, pauseButtonX, pauseButtonY, edge20, PauseGame);
		// The pause button is moved to depth 1, while play, which takes the same spot, keeps the
		// default depth.
		_pauseButton.position = new Vector3(_pauseButton.position.x, _pauseButton.position.y, 1);
		_playButton = BuildMenuButton("spaceButton_Play.png", _container, 
				pauseButtonX, pauseButtonY, edge20, UnpauseGame);
		_replayButton = BuildMenuButton("spaceButton_Replay.png", _container, -400, menuButtonsRow, edge15, ReloadLevel);
		_stagesButton = BuildMenuButton("spaceButton_Menu.png", _container, -300, menuButtonsRow, edge15, LoadMainMenu);
		_soundButton = BuildMenuButton(UserPrefs.Boolean["Music"] ? audioOn : audioOff, _container, -200, menuButtonsRow, edge15, ToggleMusic);
		_controlsButton = BuildMenuButton("spaceButton_Controls.png", _container, -100, menuButtonsRow, edge15, ShowControls);
		
		_raceCap = UI.firstToolkit.addSprite("raceHUD_ship.png", 0, 0, 2);
		_raceBackground = UI.firstToolkit.addSprite("raceHUD_back.png", 0, 0, 2);
		
		// The gauge is scaled so that background plus cap fill the height left below the
		// container: with a 640 screen, a 92 container and 274+274 of art, raceScale is 1.
		raceScale = (Screen.height - _container.height) / (_raceBackground.height + _raceCap.height);
		raceDelta = new Vector3(raceX * raceScale, 0, 0);
		_raceCap.setSize(_raceCap.width * raceScale, _raceCap.height * raceScale);
		_raceCap.parentUIObject = _container;
		_raceBackground.setSize(_raceBackground.width * raceScale, _raceBackground.height * raceScale);
		_raceBackground.parentUIObject = _container;
		
		// The darkness is built at depth 0, unlike the gauge pieces at depth 2, and is parented to
		// the container so it moves with it.
		_raceDarkness = UI.firstToolkit.addSprite("raceHUD_darkness.png", 0, 0, 0);
		_raceDarkness.setSize(_raceDarkness.width * raceScale, _raceDarkness.height * raceScale);
		_raceDarkness.parentUIObject = _container;
		
		// This needs an object tagged Player with a Spaceship component, and it sets the hearts to
		// the current health before subscribing to later changes.
		Spaceship spaceship = GameObject.FindWithTag("Player").GetComponent<Spaceship>();
		ChangeHearts(spaceship.Health);
		spaceship.HealthChanged += ChangeHearts;
		
		computerFont = new UIText("Computer-Regular", "Computer-Regular_0.png");
		tipLabel = computerFont.addTextInstance(string.Empty, 0, 0, 2 * ScaleFactor, 5);
		tipLabel.parentUIObject = _container;
		tipLabel.alignMode = UITextAlignMode.Center;
		tipLabel.verticalAlignMode = UITextVerticalAlignMode.Top;
		// Both the tip label and the countdown are parented to the container so that they follow
		// its slide.
		_countdown = computerFont.addTextInstance("0", 0, 0, HIGHSCORE_SCALE * ScaleFactor);
		_countdown.parentUIObject = _container;
		_countdown.pixelsFromTopRight(Mathf.RoundToInt(96 * ScaleFactor), Mathf.RoundToInt(-520 * ScaleFactor));
		
		// The HUD starts with every menu hidden and each piece snapped to its off-screen position
		// by HidePauseMenu.
		MenuVisibility = false;
		HidePauseMenu();
		CountdownVisible = false;
		PauseButtonVisible = false;
	}
	
	protected override void PositionFacecam() {
		Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.BottomRight);
		Everyplay.FaceCamSetPreviewPositionX(FACECAM_X);
		Everyplay.FaceCamSetPreviewPositionY(FACECAM_Y);
	}
	
	/// <summary>
	/// Slides the container down to y 0 and the gauge parts from their negative x offset to x 0.
	/// The tip label and darkness move by raceDelta, which is the same distance, so everything
	/// stays lined up.
	/// </summary>
	protected override void ShowPauseMenu() {
		_container.manager.StartCoroutine(new UIAnimation(_container, slideInDuration, UIAnimationProperty.Position, _container.position, new Vector3(_container.position.x, 0, _container.position.z), Easing.Linear.easeInOut, false).animate());
		
		tipLabel.manager.StartCoroutine(new UIAnimation(tipLabel, slideInDuration, UIAnimationProperty.Position, tipLabel.localPosition, tipLabel.localPosition + raceDelta, Easing.Linear.easeInOut, false).animate());
		_raceBackground.manager.StartCoroutine(new UIAnimation(_raceBackground, slideInDuration, UIAnimationProperty.Position, _raceBackground.localPosition, new Vector3(0, _raceBackground.localPosition.y, _raceBackground.localPosition.z), Easing.Linear.easeInOut, false).animate());
		_raceCap.manager.StartCoroutine(new UIAnimation(_raceCap, slideInDuration, UIAnimationProperty.Position, _raceCap.localPosition, new Vector3(0, _raceCap.localPosition.y, _raceCap.localPosition.z), Easing.Linear.easeInOut, false).animate());
		_raceDarkness.manager.StartCoroutine(new UIAnimation(_raceDarkness, slideInDuration, UIAnimationProperty.Position, _raceDarkness.localPosition, _raceDarkness.localPosition + raceDelta, Easing.Linear.easeInOut, false).animate());
	}
	
	/// <summary>
	/// Snaps the pieces back to their hidden layout at once, with no animation, and then places the
	/// darkness for the current progress.
	/// </summary>
	protected override void HidePauseMenu() {
		_container.pixelsFromTop(Mathf.RoundToInt(-92 * ScaleFactor));
		tipLabel.pixelsFromBottomLeft(Mathf.RoundToInt(10 * ScaleFactor), Mathf.RoundToInt(62 * ScaleFactor), UIyAnchor.Top, UIxAnchor.Left);
		_raceCap.pixelsFromBottomLeft(0, -Mathf.RoundToInt(raceX * raceScale), UIyAnchor.Top, UIxAnchor.Left);
		// The background is stacked above the cap by the cap's height, and both sit raceX scaled
		// off the left edge.
		_raceBackground.pixelsFromBottomLeft(Mathf.RoundToInt(_raceCap.height), -Mathf.RoundToInt(raceX * raceScale), UIyAnchor.Top, UIxAnchor.Left);
		
		UpdateRaceDarkness();
	}
	
	protected override void UpdateMusicButton() { _soundButton.setSpriteImage(UserPrefs.Boolean["Music"] ? audioOn : audioOff); }
	
	/// <summary>
	/// The popup is created on first use and reused after that, and HideControls only hides it.
	/// </summary>
	protected override void ShowControls() {
		if (_controlsPopup == null) {
			_controlsPopup = UI.firstToolkit.addSprite("space_ctrlPopUp.png", 0, 0);
			_controlsPopup.setSize(_controlsPopup.width * ScaleFactor, _controlsPopup.height * ScaleFactor);
			_controlsPopup.pixelsFromCenter(0, 0, UIyAnchor.Center, UIxAnchor.Center);
		}
		_controlsPopup.hidden = false;
		
	}
	
	protected override void HideControls() {
		if (_controlsPopup != null) _controlsPopup.hidden = true;
	}
	
	protected override void AddHeart() { 
		AddHeart(UI.firstToolkit, "space_Life.png", _container, 32, 180, 102);
	}
	protected override void RemoveHeart() {	RemoveHeart("space_LifeLost.png"); }
	
	/// <summary>
	/// The results panel, buttons, orb count, optional share button, scores and medals are built
	/// first, then bounce in, and only after that do the medal and best-distance swaps play.
	/// </summary>
	protected override IEnumerator ShowWinMenu() {
		CleanUpForEnd();
		UISprite background = BuildEndBackground();
		
		UIAbstractContainer buttonLayout = BuildEndContainer(background);
		List<UIButton> buttons = new List<UIButton>();
		buttons.Add(BuildEndMenuButton("spaceButton_Menu.png", buttonLayout, LoadMainMenu));
		buttons.Add(BuildEndMenuButton("spaceButton_Replay.png", buttonLayout, ReloadLevel));
		
		List<UISprite> otherSprites = new List<UISprite>();
		otherSprites.Add(BuildEndOrbIcon(kitManager, END_MENU_ORB_ICON_POSITION.x, END_MENU_ORB_ICON_POSITION.y));
		
		List<UITextInstance> otherTexts = new List<UITextInstance>();
		UITextInstance orbLabel = BuildEndOrbLabel();
		otherTexts.Add(orbLabel);
		
		if (Everyplay.IsSupported()) {
			otherSprites.Add(BuildEndEveryplayButton(END_LEFT_COLUMN, END_SHARE_TOP, DEATH_MENU_GREY, computerFont, END_COMPLEX_FONT_SCALE, orbLabel).backing);
		}
		
		UITextInstance finalLabel = BuildEndScore(computerFont, currentDistance, background, SCORE_SCALE, SCORE_X, SCORE_Y, Utility.UI_ENABLED_COLOR);
		otherTexts.Add(finalLabel);
		// Both medals are built from previousBest so the panel first shows the old standing, and
		// either may be null below bronze.
		UISprite finalMedal = BuildMedalForDistance(UI.firstToolkit, previousBest, background, medalPosition, FORMER_DEPTH);
		UITextInstance previousBestLabel = BuildEndScore(computerFont, previousBest, background, HIGHSCORE_SCALE, HIGHSCORE_X, HIGHSCORE_Y, highScoreColor);
		otherTexts.Add(previousBestLabel);
		UISprite previousBestMedal = BuildHighScoreMedal(UI.firstToolkit, previousBest, background, highScoreMedalPosition, FORMER_DEPTH);

		// The horizontal layout only works out the button spacing, and then each button is moved
		// under the background inside begin/end updates so the layout does not re-arrange while
		// children are removed.
		buttonLayout.matchSizeToContentSize();
		buttonLayout.pixelsFromCenter(Mathf.RoundToInt(BUTTONS_Y * ScaleFactor), 0);
		buttonLayout.beginUpdates();
		foreach (UIButton button in buttons) {
			buttonLayout.removeChild(button, false);
			button.parentUIObject = background;
		}
		buttonLayout.endUpdates();
		
		// Y is negative because UI positions here grow downward from the top, and every piece
		// animates in from this point.
		Vector2 screenCenter = new Vector2(Screen.width / 2, -Screen.height / 2);
		
		foreach (UISprite sprite in otherSprites) {
			ActuallyCenterize(sprite);
			sprite.scaleFrom(.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
			sprite.positionFrom(.5f, screenCenter, Easing.Bounce.easeOut);
		}
		
		foreach (UITextInstance label in otherTexts) {
			// Turning off the auto refresh stops the scale tween from repositioning the label
			// while its position tween runs.
			label.autoRefreshPositionOnScaling = false;
			label.scaleFrom(.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
			label.positionFrom(.5f, screenCenter, Easing.Bounce.easeOut);
		}
		
		background.scaleFrom(.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
		// The coroutine waits for the background animation, and the buttons are recentred and
		// enabled only once it has landed.
		yield return StartCoroutine(background.positionFrom(.5f, screenCenter, Easing.Bounce.easeOut).runningChain());
		
		foreach (UIButton button in buttons) {
			ActuallyCenterize(button);
			button.disabled = false;
		}

		yield return new WaitForSeconds(.5f);

		// Runs only when LevelManager.CrossesMedal reports that the final distance reaches a new
		// medal relative to the previous best.
		if (LevelManager.CrossesMedal(previousBest, currentDistance)) {
			UISprite newMedal = BuildMedalForDistance(UI.firstToolkit, currentDistance, background, medalPosition, NEW_DEPTH);
			newMedal.scaleFrom(.5f, starIconScale, Easing.Exponential.easeIn);
			UIAnimation newMedalFadeIn = newMedal.alphaFrom(.5f, 0, Easing.Linear.easeInOut);
			newMedalFadeIn.onComplete = delegate {
				// The thresholds compare as in the medal builder, so the sound matches the medal.
				if (currentDistance >= LevelMetadatas.Instance.infiniteSpace.gold) sound.PlayGenericSound("gold");
				else if (currentDistance >= LevelMetadatas.Instance.infiniteSpace.silver) sound.PlayGenericSound("silver");
				else if (currentDistance >= LevelMetadatas.Instance.infiniteSpace.bronze) sound.PlayGenericSound("bronze");
			};
			yield return StartCoroutine(newMedalFadeIn.runningChain());
			
			// The old medal is destroyed after the new one has faded in over it, and the null
			// check covers a previous best below bronze.
			if (finalMedal != null) finalMedal.destroy();
			yield return new WaitForSeconds(0.5f);
			
			// The best-medal copy slides from the main medal spot to the best-distance spot, and
			// the old best medal is removed once the fade ends.
			UISprite newBestMedal = BuildHighScoreMedal(UI.firstToolkit, currentDistance, background, highScoreMedalPosition, NEW_DEPTH);
			newBestMedal.positionFrom(.5f, medalPosition, Easing.Linear.easeInOut);
			newBestMedal.alphaFrom(.5f, 0, Easing.Linear.easeInOut).onComplete = delegate {
				if (previousBestMedal != null) previousBestMedal.destroy();
			};
		}
		
		// This copy of the final distance moves from the score position to the best-distance
		// position, then the old best label is destroyed, and it happens on every win.
		UITextInstance newBestLabel = computerFont.addTextInstance(currentDistance.ToString(), 0, 0, HIGHSCORE_SCALE * ScaleFactor, FORMER_DEPTH, highScoreColor);
		newBestLabel.alignMode = UITextAlignMode.Right;
		newBestLabel.parentUIObject = finalLabel.parentUIObject;
		newBestLabel.anchorInfo = previousBestLabel.anchorInfo;
		newBestLabel.positionFromTo(.5f, finalLabel.localPosition, previousBestLabel.localPosition, Easing.Linear.easeInOut);
		yield return newBestLabel.alphaFrom(.5f, 0, Easing.Linear.easeInOut).chain();
		previousBestLabel.destroy();
	}
	
	/// <summary>
	/// Same build-up as the win screen, but the medal shown reflects the current distance, and
	/// nothing swaps after the bounce-in.
	/// </summary>
	protected override IEnumerator ShowLoseMenu() {
		CleanUpForEnd();
		UISprite background = BuildEndBackground();
		
		UIAbstractContainer buttonLayout = BuildEndContainer(background);
		List<UIButton> buttons = new List<UIButton>();
		buttons.Add(BuildEndMenuButton("spaceButton_Menu.png", buttonLayout, LoadMainMenu));
		buttons.Add(BuildEndMenuButton("spaceButton_Replay.png", buttonLayout, ReloadLevel));
		
		List<UISprite> otherSprites = new List<UISprite>();
		otherSprites.Add(BuildEndOrbIcon(kitManager, END_MENU_ORB_ICON_POSITION.x, END_MENU_ORB_ICON_POSITION.y));
		
		List<UITextInstance> otherTexts = new List<UITextInstance>();
		UITextInstance orbLabel = BuildEndOrbLabel();
		otherTexts.Add(orbLabel);
		
		if (Everyplay.IsSupported()) {
			otherSprites.Add(BuildEndEveryplayButton(END_LEFT_COLUMN, END_SHARE_TOP, DEATH_MENU_GREY, computerFont, END_COMPLEX_FONT_SCALE, orbLabel).backing);
		}
		
		otherTexts.Add(BuildEndScore(computerFont, currentDistance, background, SCORE_SCALE, SCORE_X, SCORE_Y, Utility.UI_ENABLED_COLOR));
		BuildMedalForDistance(UI.firstToolkit, currentDistance, background, medalPosition, FORMER_DEPTH);
		otherTexts.Add(BuildEndScore(computerFont, previousBest, background, HIGHSCORE_SCALE, HIGHSCORE_X, HIGHSCORE_Y, highScoreColor));
		BuildHighScoreMedal(UI.firstToolkit, previousBest, background, highScoreMedalPosition, FORMER_DEPTH);

		buttonLayout.matchSizeToContentSize();
		buttonLayout.pixelsFromCenter(Mathf.RoundToInt(BUTTONS_Y * ScaleFactor), 0);
		buttonLayout.beginUpdates();
		foreach (UIButton button in buttons) {
			buttonLayout.removeChild(button, false);
			button.parentUIObject = background;
		}
		buttonLayout.endUpdates();
		
		Vector2 screenCenter = new Vector2(Screen.width / 2, -Screen.height / 2);
		
		foreach (UISprite sprite in otherSprites) {
			ActuallyCenterize(sprite);
			sprite.scaleFrom(.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
			sprite.positionFrom(.5f, screenCenter, Easing.Bounce.easeOut);
		}
		
		foreach (UITextInstance label in otherTexts) {
			label.autoRefreshPositionOnScaling = false;
			label.scaleFrom(.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
			label.positionFrom(.5f, screenCenter, Easing.Bounce.easeOut);
		}
		
		background.scaleFrom(.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
		yield return StartCoroutine(background.positionFrom(.5f, screenCenter, Easing.Bounce.easeOut).runningChain());
		
		foreach (UIButton button in buttons) {
			ActuallyCenterize(button);
			button.disabled = false;
		}
	}
	
	/// <summary>
	/// Each call takes a new tipCount token, so when a newer tip starts, older loops stop changing
	/// the label. The label is visible for 0.5 s and blanks for 0.03 s, timed in real time, while
	/// the overall duration is measured in scaled game time.
	/// </summary>
	protected override IEnumerator Tip(string text, float duration) {
		int count = ++tipCount;
		tipLabel.text = text;
		double end = Time.time + duration;
		while (count == tipCount && Time.time < end) {
			double toggleTime = Time.realtimeSinceStartup + (tipLabel.hidden ? .03 : .5);
			while (Time.realtimeSinceStartup < toggleTime) yield return null;
			if (count == tipCount) tipLabel.hidden = !tipLabel.hidden;
		}
		// The label is hidden at the end only if no newer tip has taken over.
		if (count == tipCount) tipLabel.hidden = true;
	}
	
	/// <summary>
	/// Destroys the in-game HUD before an end screen is built.
	/// </summary>
	private void CleanUpForEnd() {
		_container.destroy();
		_playButton.destroy();
		_pauseButton.destroy();
		_countdown.destroy();
		if (_controlsPopup != null) _controlsPopup.destroy();
	}
	
	private static UISprite BuildEndBackground() {
		UISprite background = UI.firstToolkit.addSprite("infiniteSpace_EndScreen.png", 0, 0);
		background.setSize(background.width * ScaleFactor, background.height * ScaleFactor);
		// The background is offset by a fraction of the screen from centre before being recentred
		// on its own anchor.
		background.positionFromCenter(0, .15f);
		ActuallyCenterize(background);
		return background;
	}
	
	private static UIAbstractContainer BuildEndContainer(UISprite background) {
		UIHorizontalLayout buttonLayout = new UIHorizontalLayout(Mathf.RoundToInt(60 * ScaleFactor));
		buttonLayout.parentUIObject = background;
		buttonLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Middle;
		return buttonLayout;
	}
	
	/// <summary>
	/// The label is first parented to the background so that the scaled right and top offsets are
	/// measured from it. It is then moved up to the background's parent, which keeps it out of the
	/// background's own scale animation.
	/// </summary>
	private static UITextInstance BuildEndScore(UIText font, int score, UISprite background, float scale, int x, int y, Color color) {
		UITextInstance label = font.addTextInstance(score.ToString(), 0, 0, scale * ScaleFactor, FORMER_DEPTH, color);
		label.alignMode = UITextAlignMode.Right;
		label.parentUIObject = background;
		label.autoRefreshPositionOnScaling = false;
		label.pixelsFromRight(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor));
		label.parentUIObject = background.parentUIObject;
		return label;
	}
	
	private UITextInstance BuildEndOrbLabel() {
		// Shows startingOrbCount, right-aligned and mid-aligned, at the orb text position measured
		// from the right-centre anchor.
		UITextInstance label = computerFont.addTextInstance(startingOrbCount.ToString(), 0, 0, 2 * ScaleFactor, 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
		label.positionFromCenter(END_MENU_ORB_TEXT_POSITION.y, -END_MENU_ORB_TEXT_POSITION.x, UIyAnchor.Center, UIxAnchor.Right);
		return label;
	}
	
	/// <summary>
	/// The text starts offset by 20 scaled pixels and eases to the centre, and then eases the same
	/// distance past it. The fade autoreverses, so it fades in and back out over about twice
	/// popupDuration, 0.8 s, and then the text is destroyed.
	/// </summary>
	public void PopupText(string text) {
		UITextInstance popup = computerFont.addTextInstance(text, 0, 0, 4 * ScaleFactor, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		popup.positionCenter();
		popup.autoRefreshPositionOnScaling = false;
		popup.positionFrom(popupDuration, popup.localPosition + new Vector3(0, 20 * ScaleFactor, 0), Easing.Sinusoidal.easeOut).onComplete = delegate {
			popup.positionTo(popupDuration, popup.localPosition - new Vector3(0, 20 * ScaleFactor, 0), Easing.Sinusoidal.easeIn);
		};
		UIAnimation fade = popup.alphaFrom(popupDuration, 0, Easing.Linear.easeInOut);
		fade.autoreverse = true;
		fade.onComplete = delegate { popup.destroy(); };
	}
	
	/// <summary>
	/// The offset is interpolated from raceBottom at progress 0 to raceTop at 1, scaled, and lifted
	/// by the cap height. For example, progress 0.25 with raceScale 1 and a cap of 50 gives 713 -
	/// 168.25 = 544.75, plus 50, which is 594.75 and rounds to 595.
	/// </summary>
	public void UpdateRaceDarkness() {
		_raceDarkness.hidden = _raceDarknessProgress <= 0;
		_raceDarkness.pixelsFromBottomLeft(Mathf.RoundToInt((raceBottom - (raceBottom - raceTop) * _raceDarknessProgress) * raceScale + _raceCap.height), 0, UIyAnchor.Center, UIxAnchor.Center);
	}
	
	/// <summary>
	/// The thresholds nest, so gold needs the silver and bronze checks to pass too, and a distance
	/// below bronze returns null with nothing added. The sprite is scaled, parented and placed from
	/// the centre by the scaled position.
	/// </summary>
	private static UISprite BuildMedalForDistance(UIToolkit toolkit, int distance, UIObject parent, Vector2 position, int z = 0) {
		UISprite medal = null;
		if (distance >= LevelMetadatas.Instance.infiniteSpace.bronze) {
			if (distance >= LevelMetadatas.Instance.infiniteSpace.silver) {
				if (distance >= LevelMetadatas.Instance.infiniteSpace.gold) {
					medal = toolkit.addSprite("infiniteSpaceMedal_GOLD.png", 0, 0, z);
				}
				else {
					medal = toolkit.addSprite("infiniteSpaceMedal_SILVER.png", 0, 0, z);
				}
			}
			else {
				medal = toolkit.addSprite("infiniteSpaceMedal_BRONZE.png", 0, 0, z);
			}
			medal.setSize(medal.width * ScaleFactor, medal.height * ScaleFactor);
			medal.parentUIObject = parent;
			medal.pixelsFromCenter(Mathf.RoundToInt(position.y * ScaleFactor), Mathf.RoundToInt(position.x * ScaleFactor));
		}
		return medal;
	}
	
	/// <summary>
	/// Same thresholds and placement as BuildMedalForDistance, using the best-distance art instead.
	/// </summary>
	private UISprite BuildHighScoreMedal(UIToolkit toolkit, int distance, UIObject parent, Vector2 position, int z = 0) {
		UISprite medal = null;
		if (distance >= LevelMetadatas.Instance.infiniteSpace.bronze) {
			if (distance >= LevelMetadatas.Instance.infiniteSpace.silver) {
				if (distance >= LevelMetadatas.Instance.infiniteSpace.gold) {
					medal = toolkit.addSprite("infiniteSpaceHighScore_GOLD.png", 0, 0, z);
				}
				else {
					medal = toolkit.addSprite("infiniteSpaceHighScore_SILVER.png", 0, 0, z);
				}
			}
			else {
				medal = toolkit.addSprite("infiniteSpaceHighScore_BRONZE.png", 0, 0, z);
			}
			medal.setSize(medal.width * ScaleFactor, medal.height * ScaleFactor);
			medal.parentUIObject = parent;
			medal.pixelsFromCenter(Mathf.RoundToInt(position.y * ScaleFactor), Mathf.RoundToInt(position.x * ScaleFactor));
		}
		return medal;
	}
	
	/// <summary>
	/// Hides the sprite for the delay, then recentres it and pops it in from a larger scale while
	/// fading up from transparent.
	/// </summary>
	private static IEnumerator AnimateWinScreenPoint(UISprite sprite, float delay) {
		sprite.hidden = true;
		yield return new WaitForSeconds(delay);
		sprite.hidden = false;
		ActuallyCenterize(sprite);
		sprite.scaleFrom(.5f, starIconScale, Easing.Exponential.easeIn);
		sprite.alphaFrom(.5f, 0, Easing.Linear.easeInOut);
	}
}
