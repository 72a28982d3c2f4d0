/*
 * Runs the in-level heads-up display and the slide-in pause menu for a platform level. Awake
 * caches the player controls and a clone of this level's stored progress, and Start builds every
 * sprite and label through the UI toolkit managers. Afterwards the game drives the display through
 * setter-only properties for orb counts, attack pills, the darkness overlay and goal icons.
 * Short-lived readouts (orb counters, attack meter, tips) share one pattern: each show bumps an
 * integer counter, and a later hide coroutine acts only if that counter is unchanged after its
 * wait, so a newer update cancels an older hide. The controls screen is built lazily on the first
 * ShowControls, and the win and lose paths call CleanupForEnd before handing off to separate
 * screen objects.
 */
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;

public class PlatformMenu : PauseMenu {
	/// <summary>
	/// Text scales are multiplied by ScaleFactor where they are used, so they are sizes for a
	/// 640-pixel-tall screen.
	/// </summary>
	private const float baseTextScale = 0.333333f;
	private const float pointTextScale = 0.3999996f;
	private const float orbCounterTextScale = 0.666666f;
	/// <summary>
	/// Layout positions in reference pixels. The point rows and the pointIcon and pointText columns
	/// are multiplied by ScaleFactor in BuildPointSprite and BuildPointText.
	/// </summary>
	private const int pauseButtonX = -48;
	private const int pauseButtonY = 40;
	private const int leftColumn = -185;
	private const int rightColumn = -77;
	private const int topButtonRow = 151;
	private const int middleButtonRow = 241;
	private const int bottomButtonRow = 325;
	private const int topPoint = 430;
	private const int middlePoint = 494;
	private const int bottomPoint = 558;
	private const int pointIcon = -186;
	private const int pointText = -100;
	/// <summary>
	/// Counted in real time (realtimeSinceStartup) by HideOrbCount and HideBigOrbCounter, so these
	/// timers keep running while timeScale is zero.
	/// </summary>
	private const float orbCountDisplayDuration = 3f;
	private const float orbCountHideDuration = 0.5f;
	/// <summary>
	/// Waited with WaitForSeconds in HideAttackMeter, so this delay stops while timeScale is zero.
	/// </summary>
	private const float attackMeterHideDelay = 2f;
	private const float attackMeterFadeInDuration = 0.05f;
	private const float attackMeterFadeOutDuration = 0.25f;
	private const float abilityPopupAppearDuration = 0.5f;
	private const int controlsPopupX = -130;
	private const int controlsPopupY = -40;
	private const string controlsPopupBacking = "Controls_ButtonBacking.png";
	private const float controlsButtonsLabelScale = 0.43333286f;
	private const float attackPillsSpacing = 47f;
	private const float explodingPillDuration = 1f;
	private const float pulseDuration = 1f;
	private const float WIN_POINTS_Y = 0.05f;
	private const float END_RIGHT_COLUMN_X = 0.4f;
	private const float END_SHARE_X = -0.4f;
	private const float END_SHARE_SPACING = 0.25f;
	private const float END_SHARE_MIDDLE = -0.05f;
	private const float END_SHARE_TOP = -0.3f;
	private const float END_SHARE_BOTTOM = 0.2f;
	private const float DEATH_MART_Y = 0.2f;
	private const float END_CENTER_X = 0f;
	private const float END_ITEM_SPACING = 0.175f;
	private const float END_LEFT_ITEM_X = -0.175f;
	private const float END_RIGHT_ITEM_X = 0.175f;
	private const float END_CROWMART_Y = 0.2f;
	private const float END_BAR_Y = -0.08f;
	private const float END_BAR_MAX_X = 0.86f;
	/// <summary>
	/// Facecam preview offsets from the top-left origin, applied in PositionFacecam.
	/// </summary>
	private const int FACECAM_X = 11;
	private const int FACECAM_Y = 65;

	/// <summary>
	/// Starting scales for the orb count pop: it grows from 1.25 when the count rises and from 0.8
	/// when it falls, then animates back to one.
	/// </summary>
	private static readonly Vector3 orbCountScaleUp = new Vector3(1.25f, 1.25f, 1.25f);
	private static readonly Vector3 orbCountScaleDown = new Vector3(0.8f, 0.8f, 0.8f);
	private static readonly Vector3 explodingPillScale = new Vector3(3f, 3f, 3f);
	/// <summary>
	/// Ability popup position in reference pixels from the screen center. BuildPopupText rounds z
	/// and passes it as the text's depth argument.
	/// </summary>
	private static readonly Vector3 popupPosition = new Vector3(0, -150, 5);
	private static readonly Vector2 END_MENU_ORB_ICON_POSITION = new Vector2(0.4f, -0.35f);
	/// <summary>
	/// The label sits 0.125 above the orb icon. BuildEndOrbLabel therefore places its text at y =
	/// -0.35 + 0.125 = -0.225 and x = 0.4 from the center.
	/// </summary>
	private static readonly Vector2 END_MENU_ORB_TEXT_POSITION = END_MENU_ORB_ICON_POSITION + new Vector2(0f, 0.125f);
	private static readonly Vector2 END_MENU_LEVEL_NAME_POSITION = new Vector2(0f, -0.25f);
	private static readonly Vector2 DEATH_MENU_TIP_POSITION = new Vector2(0f, -0.05f);

	/// <summary>
	/// Receives the three achievement flags from the live progress in ShowWinMenu and is then
	/// shown.
	/// </summary>
	public PlatformWinScreen winScreen;

	/// <summary>
	/// Found by the "Player" tag in Awake. It supplies the attack chunk count and the health
	/// events, and it is disabled and re-enabled around the pause menu.
	/// </summary>
	private PlayerControls _controls;
	/// <summary>
	/// Main font for the menu labels, counters, tips and ability popups. It is created in Start, so
	/// nothing that uses it may run before Start.
	/// </summary>
	private UIText hurryUp;

	/// <summary>
	/// True shows the attack meter backdrops, pills and bar together; false hides them together.
	/// Pill scale and alpha are left untouched.
	/// </summary>
	protected override bool GameMenuVisibility {
		set {
			bool hidden = !value;
			foreach (UISprite sprite in attackPillBackgrounds) {
				sprite.hidden = hidden;
			}

			foreach (UISprite sprite in attackPills) {
				sprite.hidden = hidden;
			}

			attackBar.hidden = hidden;
		}
	}

	/// <summary>
	/// True shows the pause menu's items and hides and disables the pause button; false reverses
	/// this. The vibrate button and the two divider strips are not toggled here.
	/// </summary>
	protected override bool MenuVisibility {
		set {
			_pauseButton.disabled = value;
			bool hidden = !value;

			PauseButtonVisible = hidden;
			_playButton.hidden = hidden;
			_playSprite.hidden = hidden;

			_menuBackground.hidden = hidden;
			_levelNameLabel.hidden = hidden;
			_menuReplayButton.hidden = hidden;
			_menuStagesButton.hidden = hidden;

			_menuSoundButton.hidden = hidden;
			_menuControlsButton.hidden = hidden;

			_orbsPointSprite.hidden = hidden;
			_orbsPointLabel.hidden = hidden;

			_animalPointSprite.hidden = hidden;
			_animalPointLabel.hidden = hidden;

			_heartPointSprite.hidden = hidden;
			_heartPointLabel.hidden = hidden;
		}
	}

	/// <summary>
	/// Hides or shows the pause button and its icon together.
	/// </summary>
	protected override bool PauseButtonVisibility {
		set {
			_pauseButton.hidden = !value;
			_pauseSprite.hidden = !value;
		}
	}

	/// <summary>
	/// The value is ORed with the start-of-level snapshot, so a goal met in an earlier play keeps
	/// its achieved image. For example, HeartPoint = false while didntLoseHeart was already true
	/// still shows level_heart.png.
	/// </summary>
	public bool HeartPoint { 
		set {
			if (value || originalProgress.didntLoseHeart) {
				_heartPointSprite.setSpriteImage("level_heart.png");
			} else {
				_heartPointSprite.setSpriteImage("level_heart_broke.png");
			}
		}
	}

	/// <summary>
	/// Same rule as HeartPoint: passing false shows the "no" image only when allOrbsCollected was
	/// false at level start.
	/// </summary>
	public bool OrbPoint { 
		set {
			if (value || originalProgress.allOrbsCollected) {
				_orbsPointSprite.setSpriteImage("level_orb.png");
			} else {
				_orbsPointSprite.setSpriteImage("level_orb_no.png");
			}
		}
	}

	/// <summary>
	/// Same rule as HeartPoint, using the snapshot's animalCollected flag.
	/// </summary>
	public bool BabyPoint { 
		set {
			if (value || originalProgress.animalCollected) {
				_animalPointSprite.setSpriteImage("level_baby.png");
			} else {
				_animalPointSprite.setSpriteImage("level_baby_caged.png");
			}
		}
	}

	/// <summary>
	/// Shows the counter, pops it according to the direction of change, then schedules a hide.
	/// ShowOrbCount bumps the update counter first, so any hide pending from an earlier set sees
	/// the change and skips.
	/// </summary>
	public int OrbCount {
		set {
			ShowOrbCount();

			// Scale depending on if we will be up or down
			int oldCount;
			// If the current text does not parse, TryParse leaves oldCount at 0. With "4" showing,
			// a value of 5 pops from 1.25, a value of 3 pops from 0.8, and another 4 gives no pop.
			int.TryParse(_orbCount.text, out oldCount);
			_orbCount.text = value.ToString();

			if (value > oldCount) {
				_orbCount.scaleFromTo(0.5f, orbCountScaleUp, Vector3.one, Easing.Linear.easeInOut);	
			} else if (value < oldCount) {
				_orbCount.scaleFromTo(0.5f, orbCountScaleDown, Vector3.one, Easing.Linear.easeInOut);	
			}
			StartCoroutine(HideOrbCount());
		}
	}

	/// <summary>
	/// Shows the counter as "value / 3" (2 becomes "2 / 3") without clamping, then schedules the
	/// same kind of cancellable hide as OrbCount.
	/// </summary>
	public int BigOrbCount {
		set {
			ShowBigOrbCounter();
			_bigOrbCount.text = string.Format("{0} / 3", value);
			StartCoroutine(HideBigOrbCounter());
		}
	}

	/// <summary>
	/// Read only once in Start to widen the overlay, so changing it later has no effect.
	/// </summary>
	public float darknessWarningHorizontalScale = 2.0f;
	/// <summary>
	/// Clamps the value to 0..1 and slides the overlay in from the left: offset = width × value −
	/// width. With a width of 400, a value of 0 gives -400 (fully off-screen), 0.25 gives -300 and
	/// 1 gives 0.
	/// </summary>
	public float DarknessOverlay {
		set {
			darknessOverlay.pixelsFromLeft(Mathf.RoundToInt(darknessOverlay.width * Mathf.Clamp01(value) - darknessOverlay.width));
		}
	}

	/// <summary>
	/// The value must lie within 0..attackPills.Count, because both loops index attackPills
	/// directly. Going from 2 to 4 grows pills 2 and 3 from zero scale; going from 4 to 1 shrinks
	/// pills 1, 2 and 3. The meter fades in only when the count leaves 0 and is scheduled to fade
	/// out only when it returns to 0.
	/// </summary>
	public int AttackPillsCount {
		set {
			if (value > _attackPillCount) {
				if (_attackPillCount == 0) {
					ShowAttackMeter();
				}
				for (int i = _attackPillCount; i < value; i++) {
					UISprite sprite = attackPills[i];
					sprite.manager.StartCoroutine(new UIAnimation(sprite, 0.05f, UIAnimationProperty.Scale, Vector3.zero, Vector3.one, Easing.Bounce.easeIn, false).animate());
				}
			} else if (value < _attackPillCount) {
				for (int i = value; i < _attackPillCount; i++) {
					UISprite sprite = attackPills[i];
					UIAnimation action = new UIAnimation(sprite, 0.05f, UIAnimationProperty.Scale, Vector3.one, Vector3.zero, Easing.Linear.easeInOut, false);
					sprite.manager.StartCoroutine(action.animate());
				}

				if (value == 0) {
					StartCoroutine(HideAttackMeter());
				}
			}

			// Stored after the animations, because both loops need the previous count as a bound.
			_attackPillCount = value;
		}
	}

	/// <summary>
	/// Abilities whose controls button and popup already exist. This set is never cleared, so each
	/// learned ability is built at most once.
	/// </summary>
	private HashSet<CollectibleAbility> builtControlPopups = new HashSet<CollectibleAbility>();
	/// <summary>
	/// Abilities that have a locked backing. ShowControls clears this set and destroys the backings
	/// when the ability count changes.
	/// </summary>
	private HashSet<CollectibleAbility> lockedControlPopups = new HashSet<CollectibleAbility>();
	private LinkedList<UISprite> lockedControls = new LinkedList<UISprite>();
	/// <summary>
	/// Labels under the controls buttons, shown and hidden as a group with the rest of the controls
	/// screen.
	/// </summary>
	private LinkedList<UITextInstance> controlsLabels = new LinkedList<UITextInstance>();
	/// <summary>
	/// Backdrops in left-to-right order. AddAttackPill sizes the bar from the First and Last
	/// entries, and the same index here matches the pill in attackPills.
	/// </summary>
	private LinkedList<UISprite> attackPillBackgrounds = new LinkedList<UISprite>();
	/// <summary>
	/// A list so AttackPillsCount can index pills. Each pill is a child of the backdrop at the same
	/// index.
	/// </summary>
	private List<UISprite> attackPills = new List<UISprite>();

	/// <summary>
	/// Show counter for the orb readout, compared by HideOrbCount after its wait.
	/// </summary>
	private int _orbCountUpdateCount;
	/// <summary>
	/// Kept so ShowOrbCount can stop a slide-away that is still running.
	/// </summary>
	private UIAnimation _orbCountHideAnim;
	/// <summary>
	/// Clone of the level progress taken in Awake. The point setters read this clone, while
	/// ShowWinMenu reads the live detail.
	/// </summary>
	private PlatformProgress originalProgress;

	private int _bigOrbCounterUpdateCount;
	private UIAnimation _bigOrbCounterHideAnim;
	/// <summary>
	/// Show counter for the attack meter, compared by HideAttackMeter after its delay.
	/// </summary>
	private int _attackMeterShowCount;
	/// <summary>
	/// Last ability count seen by ShowControls. It starts at 0, so the first ShowControls after any
	/// ability is learned takes the new-power path, which is harmless when nothing is locked yet.
	/// </summary>
	private int abilityCount;
	private int _attackPillCount;

	private bool controlsShowing;
	/// <summary>
	/// Holds the controls' enabled state from before DisableControls, so EnableControls restores it
	/// instead of forcing true.
	/// </summary>
	private bool priorControlsEnabled;
	/// <summary>
	/// Scaled height of the controls background. BuildControlsPopup uses it for touch offsets, so
	/// it is captured before any popup is built.
	/// </summary>
	private float popupBackgroundHeight;

	private UIButton _pauseButton;
	private UISprite _pauseSprite;
	private UIButton _playButton;
	private UISprite _playSprite;
	private UIButton _menuStagesButton;
	private UISprite _menuBackground;
	private UIButton _menuReplayButton;
	private UIButton _menuSoundButton;
	private UIButton _menuControlsButton;
	private UIButton _menuVibrateButton;
	private UISprite _menuStripOne;
	private UISprite _menuStripTwo;
	private UITextInstance _levelNameLabel;
	private UISprite _orbsPointSprite;
	private UITextInstance _orbsPointLabel;
	private UISprite _animalPointSprite;
	private UITextInstance _animalPointLabel;
	private UISprite _heartPointSprite;
	private UITextInstance _heartPointLabel;
	private UIObject _orbCountContainer;
	private UISprite _orbIcon;
	private UITextInstance _orbCount;
	private UIObject _bigOrbCounterContainer;
	private UISprite _bigOrbIcon;
	private UITextInstance _bigOrbCount;
	private UIToolkit controlsPopupToolkit;
	private UISprite controlsPopupBackgroud;
	/// <summary>
	/// Map each controls button to its large popup and its description text. Both are built lazily
	/// and are filled only by BuildControlsPopup.
	/// </summary>
	private Dictionary<UIButton, UIButton> popups;
	private Dictionary<UIButton, UITextInstance> popupsText;
	private HashSet<UISprite> icons;
	private UIText controlsFont;
	private UITextInstance tipLabel;
	private UISprite darknessOverlay;
	private UIObject attackPillsContainer;
	private UISprite attackBar;

	/// <summary>
	/// Caches the player controls and clones the level's stored progress after ensuring the level
	/// has an entry. Start reads the clone when it sets the goal icons.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		this._orbCountUpdateCount = 0;
		// The scene must contain an object tagged "Player" that carries PlayerControls; otherwise
		// GetComponent is called on null and Awake throws.
		_controls = GameObject.FindWithTag("Player").GetComponent<PlayerControls>();
		abilityCount = 0;
		_attackPillCount = 0;
		controlsShowing = false;
		priorControlsEnabled = true;

		// Make sure GameProgress has an entry for this level
		GameProgress.instance.EnsureLevel (LevelManager.LookupLevel (Application.loadedLevelName));

		// Get original data
		originalProgress = (PlatformProgress)GameProgress.instance [Application.loadedLevelName].detail.Clone ();
	}

	// Initialization code goes here
	protected override void Start() {
		// Sizes below are in reference pixels for a 640-pixel-tall screen. A 1080-pixel screen
		// gives 1.6875, so a 20-pixel offset becomes RoundToInt(33.75) = 34.
		ScaleFactor = Screen.height / 640f;
		
		// The overlay is stretched to 1.5 screen heights and parked one full width left of the
		// screen, which matches the placement a DarknessOverlay value of 0 produces.
		darknessOverlay = GetManager.addSprite ("darknessWarning.png", 0, 0, 15);
		darknessOverlay.setSize(
			darknessOverlay.width * ScaleFactor * darknessWarningHorizontalScale,
		    Screen.height * 1.5f);
		darknessOverlay.pixelsFromLeft (-Mathf.CeilToInt (darknessOverlay.width));
		
		// call the super class Start
		base.Start ();

		UIEdgeOffsets containerMenuOffsets = new UIEdgeOffsets(Mathf.RoundToInt(20 * ScaleFactor));
		UIEdgeOffsets menuOffsets = new UIEdgeOffsets(Mathf.RoundToInt(17 * ScaleFactor));

		hurryUp = new UIText("hurry_up_platform", "hurry_up_platform_0.png");

		// Black side panel, 274 reference pixels wide and 40 taller than the screen, anchored top
		// right. HidePauseMenu moves it off the right edge and ShowPauseMenu slides it back in.
		_menuBackground = kitManager.addSprite("filler.png", 0, 0, 1);
		_menuBackground.setSize(274 * ScaleFactor, Screen.height + 40 * ScaleFactor);
		_menuBackground.pixelsFromTopRight(0, 0);
		_menuBackground.color = Color.black;

		// The pause button is parented to the panel's parent rather than to the panel, so it stays
		// put while the panel slides. It is then moved to depth 3 and enlarged by
		// buttonPressScaleFactor.
		_pauseButton = BuildMenuButton("pause_play_background.png", _menuBackground.parentUIObject, pauseButtonX, pauseButtonY, containerMenuOffsets, PauseGame, 1.0f);
		_pauseButton.position = new Vector3(_pauseButton.position.x, _pauseButton.position.y, 3f);
		_pauseButton.setSize(_pauseButton.width * buttonPressScaleFactor, _pauseButton.height * buttonPressScaleFactor);
		_pauseSprite = BuildMenuSprite("pause.png", _pauseButton, 0, 0, 2);
		_pauseSprite.positionCenter();
		_pauseSprite.setSize(_pauseSprite.width * buttonPressScaleFactor, _pauseSprite.height * buttonPressScaleFactor);
		
		// The play button lives on the panel and so slides with it.
		_playButton = BuildMenuButton("pause_play_background.png", _menuBackground, -58, 60, containerMenuOffsets, UnpauseGame, 1.0f);
		_playButton.setSize(_playButton.width * buttonPressScaleFactor, _playButton.height * buttonPressScaleFactor);
		_playSprite = BuildMenuSprite("play.png", _playButton, 0, 0);
		_playSprite.positionFromCenter(0.0f, 0.05f, UIyAnchor.Center, UIxAnchor.Center);
		_playSprite.setSize(_playSprite.width * buttonPressScaleFactor, _playSprite.height * buttonPressScaleFactor);
		// The play icon rides on the panel here; ShowPauseMenu moves it onto the play button once
		// the slide-in completes.
		_playSprite.parentUIObject = _menuBackground;

		// Touchables
		_levelNameLabel = PauseMenu.BuildMenuLabel(hurryUp, Application.loadedLevelName, _menuBackground, -135, 50, orbCounterTextScale);

		_menuStripOne = kitManager.addSprite("filler.png", 0, 0, 0);
		_menuStripOne.parentUIObject = _menuBackground;
		_menuStripOne.setSize(210 * ScaleFactor, 3 * ScaleFactor);
		_menuStripOne.positionFromCenter(-0.34f, 0f, UIyAnchor.Center, UIxAnchor.Center);

		_menuStagesButton = BuildMenuButton("level_select.png", _menuBackground, rightColumn, topButtonRow, menuOffsets, LoadMainMenu, 0.75f);
		_menuReplayButton = BuildMenuButton("replay.png", _menuBackground, leftColumn, topButtonRow, menuOffsets, ReloadLevel, 0.8f);
		_menuSoundButton = BuildMenuButton("audio.png", _menuBackground, leftColumn, middleButtonRow, menuOffsets, ToggleMusic);
		// Colored from the Music preference; UpdateMusicButton applies the same rule later.
		_menuSoundButton.color = UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
		_menuControlsButton = BuildMenuButton("controls.png", _menuBackground, rightColumn, middleButtonRow, menuOffsets, ToggleControls, 1f);
		_menuVibrateButton = BuildMenuButton("vibrate.png", _menuBackground, leftColumn, bottomButtonRow, menuOffsets, ToggleVibrate);
		// When GetVibrateButtonFunction reports false, the button is greyed out and disabled.
		// Otherwise its color follows the Rumble preference.
		if (!GetVibrateButtonFunction()) {
			_menuVibrateButton.color = Color.gray;
			_menuVibrateButton.disabled = true;
		} else {
			UpdateVibrateButton();
		}
			
		_menuStripTwo = kitManager.addSprite("filler.png", 0, 0, 0);
		_menuStripTwo.parentUIObject = _menuBackground;
		_menuStripTwo.setSize(210 * ScaleFactor, 3 * ScaleFactor);
		_menuStripTwo.positionFromCenter(0.07f, 0, UIyAnchor.Center, UIxAnchor.Center);

		// point text
		_orbsPointSprite = BuildPointSprite(kitManager, "level_orb_no.png", middlePoint, _menuBackground);
		_orbsPointLabel = BuildPointText(hurryUp, "Get all\nthree orbs", _menuBackground, middlePoint);

		_animalPointSprite = BuildPointSprite(kitManager, "level_baby_caged.png", topPoint, _menuBackground);
		_animalPointLabel = BuildPointText(hurryUp, "Save the\nbaby", _menuBackground, topPoint);

		_heartPointSprite = BuildPointSprite(kitManager, "level_heart_broke.png", bottomPoint, _menuBackground);
		// Only the heart icon is stretched, to 1.2 times its height.
		_heartPointSprite.setSize(_heartPointSprite.width, _heartPointSprite.height * 1.2f);
		_heartPointLabel = BuildPointText(hurryUp, "Don't lose\nheart", _menuBackground, bottomPoint);

		// The container is a sibling of the panel, so the counter does not slide with the menu.
		_orbCountContainer = new UIObject();
		_orbCountContainer.parent = _menuBackground.parent;
		_orbCountContainer.parentUIObject = _menuBackground.parentUIObject;

		_orbIcon = kitManager.addSprite("orb_icon.png", 0, 0);
		_orbIcon.setSize(_orbIcon.width * ScaleFactor * 0.5f, _orbIcon.height * ScaleFactor * 0.5f);
		_orbIcon.parentUIObject = _orbCountContainer;
		_orbIcon.pixelsFromBottomLeft(-Mathf.RoundToInt(32 * ScaleFactor), Mathf.RoundToInt(32 * ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);

		_orbCount = hurryUp.addTextInstance("0", 0, 0, orbCounterTextScale * ScaleFactor);
		_orbCount.alignMode = UITextAlignMode.Left;
		_orbCount.verticalAlignMode = UITextVerticalAlignMode.Middle;
		_orbCount.parentUIObject = _orbCountContainer;
		_orbCount.pixelsFromBottomLeft(-Mathf.RoundToInt(26 * ScaleFactor), Mathf.RoundToInt(56 * ScaleFactor), UIyAnchor.Center, UIxAnchor.Left);

		// The container starts five icon heights below its anchor. It stays hidden until
		// ShowOrbCount snaps it to 0.
		_orbCountContainer.pixelsFromBottomLeft(-Mathf.RoundToInt(_orbIcon.height * 5), 0);

		// Built the same way as the orb counter, but centered at the bottom and using the big orb
		// icon.
		_bigOrbCounterContainer = new UIObject();
		_bigOrbCounterContainer.parent = _menuBackground.parent;
		_bigOrbCounterContainer.parentUIObject = _menuBackground.parentUIObject;

		_bigOrbIcon = kitManager.addSprite("level_orb.png", 0, 0);
		_bigOrbIcon.setSize(_bigOrbIcon.width * ScaleFactor, _bigOrbIcon.height * ScaleFactor);
		_bigOrbIcon.parentUIObject = _bigOrbCounterContainer;
		_bigOrbIcon.pixelsFromBottom(-Mathf.RoundToInt(32 * ScaleFactor), -Mathf.RoundToInt(48 * ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);

		_bigOrbCount = hurryUp.addTextInstance("0 / 3", 0, 0, orbCounterTextScale * ScaleFactor);
		_bigOrbCount.alignMode = UITextAlignMode.Right;
		_bigOrbCount.verticalAlignMode = UITextVerticalAlignMode.Middle;
		_bigOrbCount.parentUIObject = _bigOrbCounterContainer;
		_bigOrbCount.pixelsFromBottom(-Mathf.RoundToInt(26 * ScaleFactor), -Mathf.RoundToInt(48 * ScaleFactor), UIyAnchor.Center, UIxAnchor.Right);

		_bigOrbCounterContainer.pixelsFromBottom(-Mathf.RoundToInt(_bigOrbIcon.height * 5));

		// The attack meter is anchored to the top left. Its bar starts black and fully transparent
		// until ShowAttackMeter fades it in.
		attackPillsContainer = new UIObject();
		attackPillsContainer.parent = kitManager.transform;
		attackPillsContainer.client.name = "Attack pills";
		attackPillsContainer.pixelsFromTopLeft(Mathf.RoundToInt(62 * ScaleFactor), Mathf.RoundToInt(16 * ScaleFactor));

		attackBar = kitManager.addSprite("filler.png", 0, 0, 3);
		attackBar.parentUIObject = attackPillsContainer;
		attackBar.color = new Color(0f, 0f, 0f, 0);
		// One pill per attack chunk. This count is the upper bound for AttackPillsCount.
		for (int i = 0; i < _controls.Player.Settings.attack.chunks; i++) {
			AddAttackPill();
		}

		// The tip label starts fully transparent; Tip fades it in and out.
		tipLabel = hurryUp.addTextInstance(string.Empty, 0, 0, ScaleFactor * baseTextScale * 2, -1, new Color(1f, 1f, 1f, 0f));
		tipLabel.alignMode = UITextAlignMode.Center;
		tipLabel.verticalAlignMode = UITextVerticalAlignMode.Top;
		tipLabel.pixelsFromTop(Mathf.RoundToInt(16 * ScaleFactor));
		
		// Hearts are drawn for the current health before subscribing, so later events only apply
		// changes.
		ChangeHearts(_controls.Player.Health);
		_controls.Player.OnHealthChanged += ChangeHearts;
		// Adds or removes one temporary heart per unit of change. A delta of -2 gives two
		// removals, and a delta of 0 takes the else branch with no iterations.
		_controls.Player.OnTemporaryHealthChanged += (int deltaHealth) => {
			if (deltaHealth > 0) {
				for (int i = 0; i < deltaHealth; i++) {
					AddTemporaryHeart();
				}
			} else {
				for (int i = 0; i > deltaHealth; i--) {
					RemoveTemporaryHeart();
				}
			}
		};
		
		// The goal icons come from the start-of-level snapshot. HeartPoint = true shows a full
		// heart because no heart has been lost yet.
		OrbPoint = originalProgress.allOrbsCollected;
		BabyPoint = originalProgress.animalCollected;
		HeartPoint = true;
		// Hides the menu and moves the panel off-screen. HidePauseMenu also re-enables controls
		// and locks rotation.
		MenuVisibility = false;
		HidePauseMenu();

		StartCoroutine(ShowLevelName(hurryUp, orbCounterTextScale));
	}

	/// <summary>
	/// Returns the coroutine so callers can yield on it until the popup has faded away. The scale
	/// is multiplied by baseTextScale and ScaleFactor in BuildPopupText.
	/// </summary>
	public Coroutine AbilityPopup(string header, string ability, string footer, float scale = 4) {
		return StartCoroutine(AbilityPopup(hurryUp, header, ability, footer, scale));
	}

	/// <summary>
	/// Bumps the show counter so any pending HideAttackMeter skips its fade. It then fades every
	/// backdrop and the bar from 0 to 1 over 0.05 seconds.
	/// </summary>
	public void ShowAttackMeter() {
		++_attackMeterShowCount;
		foreach (UISprite backdrop in attackPillBackgrounds) {
			backdrop.manager.StartCoroutine(new UIAnimation(backdrop, attackMeterFadeInDuration, UIAnimationProperty.Alpha, 0, 1, Easing.Linear.easeInOut, false).animate());
		}

		attackBar.manager.StartCoroutine(new UIAnimation(attackBar, attackMeterFadeInDuration, UIAnimationProperty.Alpha, 0, 1, Easing.Linear.easeInOut, false).animate());
	}

	/// <summary>
	/// Each backdrop is placed Count × 47 × ScaleFactor pixels from the left, so at ScaleFactor 1
	/// the third pill sits at 94. Its full pill is a child at zero scale, hidden until
	/// AttackPillsCount grows it.
	/// </summary>
	public void AddAttackPill() {
		UISprite backdrop = kitManager.addSprite("attackPill_Empty.png", 0, 0, 2);
		backdrop.setSize(backdrop.width * ScaleFactor, backdrop.height * ScaleFactor);
		backdrop.parentUIObject = attackPillsContainer;
		backdrop.pixelsFromTopLeft(0, Mathf.RoundToInt(attackPillBackgrounds.Count * attackPillsSpacing * ScaleFactor));
		backdrop.color = new Color(1f, 1f, 1f, 0f);
		attackPillBackgrounds.AddLast(backdrop);

		UISprite sprite = kitManager.addSprite("attackPill_Full.png", 0, 0, 1);
		sprite.setSize(sprite.width * ScaleFactor, sprite.height * ScaleFactor);
		sprite.parentUIObject = backdrop;
		sprite.positionCenter();
		ActuallyCenterize(sprite);

		sprite.scale = Vector3.zero;

		attackPills.Add(sprite);

		// The bar spans from the first backdrop's x to the last one's, so it has zero width with
		// one pill and is 94 wide with three pills at ScaleFactor 1. It is three quarters of a
		// backdrop tall.
		attackBar.setSize(attackPillBackgrounds.Last.Value.localPosition.x - attackPillBackgrounds.First.Value.localPosition.x,
			backdrop.height * 0.75f);
		// The bar is centered vertically on the backdrops and starts half a backdrop width in, at
		// the first pill's center.
		attackBar.pixelsFromTopLeft(Mathf.RoundToInt((backdrop.height - attackBar.height) / 2), Mathf.RoundToInt(backdrop.width / 2));
	}

	/// <summary>
	/// Spawns a temporary full pill over each pill, whatever the current count. Each copy grows to
	/// 3 times its size while fading out over one second and destroys itself when the fade
	/// completes. The pill counts and meter state are left unchanged.
	/// </summary>
	public void ExplodeAttackMeter() {
		foreach (UISprite pill in attackPills) {
			UISprite explodingPill = kitManager.addSprite("attackPill_Full.png", 0, 0, 0, true);
			explodingPill.setSize(explodingPill.width * ScaleFactor, explodingPill.height * ScaleFactor);
			// The copy is centered while it is a child of the pill, then moved under the
			// container.
			explodingPill.parentUIObject = pill;
			explodingPill.positionCenter();
			ActuallyCenterize(explodingPill);
			explodingPill.parentUIObject = attackPillsContainer;


			explodingPill.scaleTo(explodingPillDuration, explodingPillScale, Easing.Quartic.easeOut);

			UIAnimation fadeOut = explodingPill.alphaTo(explodingPillDuration, 0f, Easing.Linear.easeInOut);
			fadeOut.onComplete = delegate {
				explodingPill.destroy();
			};
		}
	}

	/// <summary>
	/// Prepares the level-end screens. The pause button and its sprite are destroyed here, so the
	/// pause-button and menu-visibility setters cannot be used after this runs.
	/// </summary>
	private void CleanupForEnd() {
		FadeLetterBox(2);
		
		_pauseSprite.destroy();
		_pauseButton.destroy();
		foreach (UISprite sprite in attackPills) {
			sprite.hidden = true;
		}
		foreach (UISprite sprite in attackPillBackgrounds) {
			sprite.hidden = true;
		}
		attackBar.hidden = true;
		tipLabel.hidden = true;
		_orbCount.hidden = true;
		_orbIcon.hidden = true;

		ScreenRotationManager.AutoRotateLandscape();
	}

	/// <summary>
	/// Black bar twice the screen width and 96 reference pixels tall, placed one pixel below the
	/// bottom edge.
	/// </summary>
	private static UISprite BuildBottomBar(UIToolkit manager) {
		UISprite endMenuBottomBar = manager.addSprite("filler.png", 0, 0, 2);
		endMenuBottomBar.setSize(Screen.width * 2, 96 * ScaleFactor);
		endMenuBottomBar.color = Color.black;
		endMenuBottomBar.pixelsFromBottom(-1);
		return endMenuBottomBar;
	}

	private UITextInstance BuildEndOrbLabel() {
		// Shows startingOrbCount at the orb text position from the screen center.
		// positionFromCenter takes y before x.
		UITextInstance endMenuOrbCount = hurryUp.addTextInstance(startingOrbCount.ToString(), 0, 0, orbCounterTextScale * ScaleFactor, 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		endMenuOrbCount.positionFromCenter(END_MENU_ORB_TEXT_POSITION.y, END_MENU_ORB_TEXT_POSITION.x);
		return endMenuOrbCount;
	}
	
	/// <summary>
	/// Builds the shop shortcut for the end screen. Each baby or skin item is a candidate only when
	/// orbsCollected is strictly above its cost, it is not already stored, and the platform allows
	/// it. For example, 500 orbs against a cost of 500 leaves that item out.
	/// </summary>
	private EndMenuIconButton BuildEndCrowmartButton(float x, float y, Color tint) {
		PurchasableData purchasableData = PurchasableData.instance;
		GameProgress progress = GameProgress.instance;
		List<string> purchaseableItems = new List<string>();
		if (progress.orbsCollected > purchasableData["HelperBaby"].cost 
			&& !progress.IsPurchaseStored("HelperBaby")
		    && purchasableData["HelperBaby"].IsPlatformAllowed(Application.platform))
		{
			purchaseableItems.Add("HelperBaby");
		}
		if (progress.orbsCollected > purchasableData["DragonBaby"].cost 
		    && !progress.IsPurchaseStored("DragonBaby")
		    && purchasableData["DragonBaby"].IsPlatformAllowed(Application.platform))
		{
			purchaseableItems.Add("DragonBaby");
		}
		if (progress.orbsCollected > purchasableData["AltBabySkin1"].cost
		    && !progress.IsPurchaseStored("AltBabySkin1")
		    && purchasableData["AltBabySkin1"].IsPlatformAllowed(Application.platform))
		{
			purchaseableItems.Add("AltBabySkin1");
		}
		if (progress.orbsCollected > purchasableData["AltBabySkin2"].cost 
			&& !progress.IsPurchaseStored("AltBabySkin2") 
			&& purchasableData["AltBabySkin2"].IsPlatformAllowed(Application.platform))
		{
			purchaseableItems.Add("AltBabySkin2");
		}
		if (progress.orbsCollected > purchasableData["AltBabySkin3"].cost
			&& !progress.IsPurchaseStored("AltBabySkin3")
			&& purchasableData["AltBabySkin3"].IsPlatformAllowed(Application.platform))
		{
			purchaseableItems.Add("AltBabySkin3");
		}
		// These two items are offered regardless of orbs or platform. The "Assist" entry is keyed
		// on the ExtraHeart purchase.
		if (!progress.IsPurchaseStored("OrbDoubler")) {
			purchaseableItems.Add("OrbDoubler");
		}
		if (!progress.IsPurchaseStored("ExtraHeart")) {
			purchaseableItems.Add("Assist");
		}
		
		
		// The integer Range excludes its upper bound. An empty list gives idx 0, so the guard
		// below selects the default: crowmart.png on the Orb tab.
		int idx = UnityEngine.Random.Range(0, purchaseableItems.Count);
		string spriteName = "crowmart.png";
		string tab = "Orb";
		float scale = 1.0f;
		switch (purchaseableItems.Count > 0 ? purchaseableItems[idx] : string.Empty) {
		case "DragonBaby":
			tab = "Baby";
			spriteName = "shadowDragon_fly1.png";
			scale = 1.5f;
			break;
		case "HelperBaby":
			tab = "Baby";
			spriteName = "helper_fly1.png";
			scale = 1.5f;
			break;
		case "AltBabySkin1":
			tab = "Baby";
			spriteName = "altSkin_fly1.png";
			scale = 1.5f;
			break;
		case "AltBabySkin2":
			tab = "Baby";
			spriteName = "fairyGrub_Cry1.png";
			scale = 1.5f;
			break;
		case "AltBabySkin3":
			tab = "Baby";
			spriteName = "mac_happy1.png";
			scale = 1.5f;
			break;
		case "OrbDoubler":
			tab = "Orb";
			spriteName = ORB_CURRENCY_SPRITE_NAME;
			break;
		case "Assist":
			tab = "Assist";
			spriteName = "assist.png";
			break;
		}
		// Pressing the button records the requested menu mode and the chosen tab, then loads the
		// main menu.
		EndMenuIconButton button = EndMenuIconButton.Create(
			kitManager, spriteName, scale, tint, sound, delegate() {
			ModeSelect.requestedMode = typeof(CrowmartMenu);
			CrowmartMenu.requestedTab = tab;
			LoadMainMenu();
		});
		// Placed by center fraction (y first), then centered on that point. The icon is refreshed
		// so it follows the moved backing.
		button.backing.positionFromCenter(y, x);
		button.backing.centerize();
		button.icon.refreshPosition();
		return button;
	}
	
	/// <summary>
	/// Shows the collected icon, flying it from startPosition to where it already sits while it
	/// scales from 0 to 1 over winScreenPointDuration. On completion it hides the uncollected icon
	/// and plays the sound. The returned coroutine can be yielded on.
	/// </summary>
	private Coroutine AnimateWinScreenPoint(UISprite uncollected, UISprite collected, Vector2 startPosition, string sfx) {
		collected.hidden = false;
		collected.positionFromTo(winScreenPointDuration, startPosition, collected.localPosition, Easing.Linear.easeInOut);
		UIAnimation scale = collected.scaleFromTo(winScreenPointDuration, Vector3.zero, Vector3.one, Easing.Linear.easeInOut);
		scale.onComplete = delegate() {
			uncollected.hidden = true;
			sound.PlayGenericSound(sfx);
		};
		return StartCoroutine(scale.runningChain());
	}
	
	private UITextInstance BuildEndLevelName() {
		// The label reads "Level " plus the loaded scene name.
		UITextInstance endMenuLevelName = hurryUp.addTextInstance("Level " + Application.loadedLevelName, 0, 0, 0.9999989f * ScaleFactor);
		endMenuLevelName.alignMode = UITextAlignMode.Center;
		endMenuLevelName.verticalAlignMode = UITextVerticalAlignMode.Middle;
		endMenuLevelName.positionFromCenter(END_MENU_LEVEL_NAME_POSITION.y, END_MENU_LEVEL_NAME_POSITION.x);
		return endMenuLevelName;
	}
	
	/// <summary>
	/// Large centered text; y is a fraction from the screen center.
	/// </summary>
	private UITextInstance BuildEndPopupText(string text, float y) {
		UITextInstance popup = hurryUp.addTextInstance(text, 0, 0, 1.5999984f * ScaleFactor);
		popup.alignMode = UITextAlignMode.Center;
		popup.verticalAlignMode = UITextVerticalAlignMode.Middle;
		popup.positionFromCenter(y, 0f);
		return popup;
	}

	/// <summary>
	/// Reads the live level detail rather than the start-of-level clone, so achievements from this
	/// play are included. The yield break only makes this an iterator; the win screen takes over
	/// from here.
	/// </summary>
	protected override IEnumerator ShowWinMenu() {
		CleanupForEnd();

		PlatformProgress points = null;
		
		points = (PlatformProgress)GameProgress.instance[Application.loadedLevelName].detail;

		winScreen.BabyAchieved = points.animalCollected;
		winScreen.OrbsAchieved = points.allOrbsCollected;
		winScreen.HeartsAchieved = points.didntLoseHeart;
		winScreen.Show();

		yield break;
	}

	protected override IEnumerator ShowLoseMenu() {
		CleanupForEnd();

		deathScreen.Show();

		yield break;
	}

	/// <summary>
	/// Builds the controls screen on first use into its own toolkit and refreshes ability buttons
	/// and locked backings. It ends in the grid view: buttons, icons, labels and backings are
	/// shown, while the large popups and their texts are hidden.
	/// </summary>
	protected override void ShowControls() {
		controlsShowing = true;

		// If we gained a power, destroy all the locked button backings
		bool newPower = abilityCount != GameProgress.instance.AbilityCount;
		abilityCount = GameProgress.instance.AbilityCount;
		if (newPower) {
			foreach (UISprite lockedButton in lockedControls) {
				lockedButton.destroy();
			}
			lockedControls.Clear();
			lockedControlPopups.Clear();
		}

		if (controlsPopupToolkit == null) {
			// create the toolkit object			
			GameObject controlsObject = new GameObject("ControlsPopups");
			// The object is inactive while the toolkit is added and configured. Unity defers a
			// component's Awake on an inactive object, so the material, config name and layer are
			// set before the object is activated and the texture is loaded.
			controlsObject.SetActive(false);
			controlsObject.layer = UI.instance.layer;
			controlsObject.transform.parent = UI.instance.transform;
			controlsPopupToolkit = controlsObject.AddComponent<UIToolkit>();
			controlsPopupToolkit.material = kitManager.material;
			controlsPopupToolkit.texturePackerConfigName = "Platformer Controls Popups";
			controlsPopupToolkit.layer = -5;
			controlsObject.SetActive(true);
			controlsPopupToolkit.loadTextureAndPrepareForUse();
			
			controlsFont = new UIText(controlsPopupToolkit, "platform_controls_hurryUp", "platform_controls_hurryUp_0.png");
			controlsFont.wrapMode = UITextLineWrapMode.MinimumLength;
			// Description text wraps at 500 reference pixels.
			controlsFont.lineWrapWidth = 500 * ScaleFactor;
			
			controlsPopupBackgroud = controlsPopupToolkit.addSprite("controls_background.png", 0, 0);
			controlsPopupBackgroud.setSize(controlsPopupBackgroud.width * ScaleFactor,
			                               controlsPopupBackgroud.height * ScaleFactor * 1.2f);
			controlsPopupBackgroud.pixelsFromCenter(Mathf.RoundToInt(controlsPopupY * ScaleFactor), 
			                                        Mathf.RoundToInt(controlsPopupX * ScaleFactor));
			
			// Captured before any popup is built, because BuildControlsPopup needs it for touch
			// offsets.
			popupBackgroundHeight = controlsPopupBackgroud.height;
			
			popups = new Dictionary<UIButton, UIButton>();
			popupsText = new Dictionary<UIButton, UITextInstance>();
			icons = new HashSet<UISprite> ();
			
			// basic buttons
			UIButton runButton = BuildControlsButton("move.png", -190, -150, "run");
			BuildControlsPopup("Controls_Move.png", GetControlsText("run"), controlsPopupBackgroud, runButton);
			
			UIButton fallButton = BuildControlsButton("fall.png", -61, -150, "fall");
			BuildControlsPopup("Controls_QuickFall.png", GetControlsText("fall"), controlsPopupBackgroud, fallButton);
		}

		// Each call builds a learned ability's button, or an unlearned one's locked backing, only
		// once; the backings are built anew after a new power.
		BuildPopupForAbility(CollectibleAbility.BigFlap, "jump.png", 61, -150, "Controls_Jump.png", "jump");
		BuildPopupForAbility(CollectibleAbility.Attack, "attack.png", 190, -150, "Controls_Attack.png", "attack");

		BuildPopupForAbility(CollectibleAbility.Flutter, "flutter.png", -190, -15, "Controls_Flutter.png", "flutter");
		BuildPopupForAbility(CollectibleAbility.Duck, "duck.png", -61, -15, "Controls_Duck.png", "duck");
		BuildPopupForAbility(CollectibleAbility.WallHop, "wallHop.png", 61, -15, "Controls_WallHop.png", "peg grab");
		
		BuildPopupForAbility(CollectibleAbility.AttackInAir, "airAttack.png", 190, -15, "Controls_AirAttack.png", "air attack");
		BuildPopupForAbility(CollectibleAbility.ClimbAttack, "controls_climbattack.png", -190, 120, "climb_attack.png", "climb attack");
		BuildPopupForAbility(CollectibleAbility.Dive, "controls_diveattack.png", -61, 120, "dive_attack.png", "dive");
		
		controlsPopupBackgroud.hidden = false;
		foreach (KeyValuePair<UIButton, UIButton> popupButton in popups) {
			popupButton.Key.hidden = false;
			popupButton.Value.hidden = true;
		}
		foreach (KeyValuePair<UIButton, UITextInstance> popupText in popupsText) {
			popupText.Value.hidden = true;
		}
		foreach (UISprite icon in icons) {
			icon.hidden = false;
		}
		foreach (UISprite lockedButton in lockedControls) {
			lockedButton.hidden = false;
		}
		foreach (UITextInstance controlsLabel in controlsLabels) {
			controlsLabel.hidden = false;
		}
	}

	/// <summary>
	/// A learned ability gets a button and popup, built only once. An unlearned ability gets a
	/// locked backing unless it already has one. After a new power clears the locked set, each
	/// still-unlearned ability receives a fresh backing. Positions are reference pixels from the
	/// background's center.
	/// </summary>
	private void BuildPopupForAbility(CollectibleAbility ability, string iconName, int x, int y, string popupName, string labelText) {
		if (GameProgress.instance.IsLearned(ability)) {
			if (!builtControlPopups.Contains(ability)) {
				// the ability isn't built yet
				UIButton controlsButton = BuildControlsButton(iconName, x, y, labelText);
				BuildControlsPopup(popupName, GetControlsText(labelText), controlsPopupBackgroud, controlsButton);
				builtControlPopups.Add(ability);
			}
		} else if (!lockedControlPopups.Contains(ability)) {
			// the ability isn't available, so build the locked backing
			UISprite controlBackdrop = controlsPopupToolkit.addSprite("Controls_ButtonBacking_Locked.png", 0, 0, -1);
			controlBackdrop.setSize(controlBackdrop.width * ScaleFactor, controlBackdrop.height * ScaleFactor);
			controlBackdrop.parentUIObject = controlsPopupBackgroud;
			controlBackdrop.pixelsFromCenter(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor));
			lockedControls.AddLast(controlBackdrop);
			lockedControlPopups.Add(ability);
		}
	}

	/// <summary>
	/// Creates a backing button, its icon at 0.8 scale, and a label 50 reference pixels below. The
	/// highlighted touch area is enlarged by half the size lost to buttonPressScaleFactor; for a
	/// 100-pixel button and a factor of 0.9, 5 pixels are added to the top and bottom.
	/// </summary>
	private UIButton BuildControlsButton(string iconName, int x, int y, string labelText) {
		// add the new button
		UIButton newButton = UIButton.create(controlsPopupToolkit, controlsPopupBacking, controlsPopupBacking, 0, 0, -1);
		newButton.setSize(newButton.width * ScaleFactor, newButton.height * ScaleFactor);
		newButton.parentUIObject = controlsPopupBackgroud;
		newButton.pixelsFromCenter(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor));
		newButton.normalTouchOffsets = new UIEdgeOffsets(Mathf.RoundToInt(15 * ScaleFactor));
		int offsetY = Mathf.RoundToInt((newButton.height - newButton.height * buttonPressScaleFactor) / 2f);
		int offsetX = Mathf.RoundToInt((newButton.width - newButton.width * buttonPressScaleFactor) / 2);
		newButton.highlightedTouchOffsets = new UIEdgeOffsets(newButton.normalTouchOffsets.top + offsetY, 
			newButton.normalTouchOffsets.left + offsetX,
			newButton.normalTouchOffsets.bottom + offsetY, 
			newButton.normalTouchOffsets.right + offsetX);
		// Hiding everything first leaves only this button's popup and text. controlsShowing is set
		// back to true because HideControls cleared it. The lookups need an entry from
		// BuildControlsPopup for this button, or the press throws KeyNotFoundException.
		BuildPressActions(newButton, sound, delegate() {
			// show the controls popup
			HideControls();
			controlsPopupBackgroud.hidden = false;
			controlsShowing = true;
			popups[newButton].hidden = false;
			popupsText[newButton].hidden = false;
		});

		// add the new icon
		UISprite icon = controlsPopupToolkit.addSprite(iconName, 0, 0, -1);
		icon.setSize(icon.width * ScaleFactor * 0.8f, icon.height * ScaleFactor * 0.8f);
		icon.parentUIObject = newButton;
		icon.positionCenter();
		icons.Add(icon);

		// add the new text below
		UITextInstance controlsText = controlsFont.addTextInstance(labelText, 0, 0, controlsButtonsLabelScale * ScaleFactor, -1);
		controlsText.alignMode = UITextAlignMode.Center;
		controlsText.verticalAlignMode = UITextVerticalAlignMode.Top;
		controlsText.parentUIObject = controlsPopupBackgroud;
		controlsText.pixelsFromBottom(Mathf.RoundToInt(-20 * ScaleFactor));
		controlsText.pixelsFromCenter(Mathf.RoundToInt((y + 50) * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor), UIyAnchor.Top, UIxAnchor.Center);
		controlsLabels.AddLast(controlsText);

		return newButton;
	}

	/// <summary>
	/// Places the popup at the bottom of the parent and then unparents it. Touching it returns to
	/// the button grid. Its touch area reaches up to the background's height; a 600-pixel
	/// background and a 400-pixel popup give a top offset of 200.
	/// </summary>
	private UIButton BuildControlsPopup(string spriteName, string shownText, UIObject parent, UIButton controlsButton) {
		UIButton popup = UIButton.create(controlsPopupToolkit, spriteName, spriteName, 0, 0);
		popup.setSize(popup.width * ScaleFactor, popup.height * ScaleFactor);
		popup.parentUIObject = parent;
		popup.pixelsFromBottom(0);
		popup.parentUIObject = null;
		popup.onTouchUpInside += delegate(UIButton button) {
			ShowControls();
		};

		UIEdgeOffsets offset = new UIEdgeOffsets(Mathf.RoundToInt(popupBackgroundHeight - popup.height), 0, 0, 0);
		popup.normalTouchOffsets = offset;
		popup.highlightedTouchOffsets = offset;

		// Adding the same button twice throws, so each button gets exactly one popup.
		popups.Add(controlsButton, popup);

		UITextInstance descriptionText = controlsFont.addTextInstance(shownText,
		                                                              0, 0, 0.5633327f * ScaleFactor, -1,
		                                                              Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		descriptionText.parentUIObject = parent;
		descriptionText.positionFromTop(0.03f, 0f, UIyAnchor.Top, UIxAnchor.Center);
		popupsText.Add(controlsButton, descriptionText);
		
		return popup;
	}
	
	/// <summary>
	/// Toggles on controlsShowing, which a button press also sets while a single popup is open.
	/// </summary>
	private void ToggleControls() {
		if (controlsShowing) {
			HideControls();	
		} else {
			ShowControls();
		}
	}

	/// <summary>
	/// The keys are the labelText values passed by ShowControls and BuildPopupForAbility. An
	/// unknown key yields an empty description.
	/// </summary>
	private string GetControlsText(string ability) {
		switch (ability) {
		case "run":
			return "swipe left or right to move in that direction. " +
				"this can be done on the ground or in the air!";
		case "fall":
			return "swipe down while in the air to perform a quick fall.";
		case "jump":
			return "swipe up & hold while running to jump. " +
				"the longer you hold, the higher c&w will jump!";
		case "attack":
			return "swipe in the direction c&w are running to perform ground attack.";
		case "flutter":
			return "swipe up while in the air to perform a flutter jump.";
		case "duck":
			return "swipe down while running to perform a ducking slide.";
		case "peg grab":
			return "while hanging or climbing, swipe away from the wall c&w are on to jump in that direction.";
		case "air attack":
			return "while in the air, swipe in the same direction c&w are moving to perform an air attack.";
		case "climb attack":
			return "swipe up while climbing to perform a climbing attack.";
		case "dive":
			return "swipe down once to start a quick fall and then " +
				"swipe down again to perform a diving attack!";
		case "dig":
			return "um? stuff, i guess...";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Checks for the toolkit because it is built lazily and HideControls can run before any
	/// ShowControls.
	/// </summary>
	protected override void HideControls() {
		controlsShowing = false;

		if (controlsPopupToolkit != null) {
			controlsPopupBackgroud.hidden = true;
			foreach (KeyValuePair<UIButton, UIButton> popupButton in popups) {
				popupButton.Key.hidden = true;
				popupButton.Value.hidden = true;
			}
			foreach (KeyValuePair<UIButton, UITextInstance> popupText in popupsText) {
				popupText.Value.hidden = true;
			}
			foreach (UISprite icon in icons) {
				icon.hidden = true;
			}
			foreach (UISprite lockedButton in lockedControls) {
				lockedButton.hidden = true;
			}
			foreach (UITextInstance controlsLabel in controlsLabels) {
				controlsLabel.hidden = true;
			}
		}
	}

	protected override void PositionFacecam() {
		Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.TopLeft);
		Everyplay.FaceCamSetPreviewPositionX(FACECAM_X);
		Everyplay.FaceCamSetPreviewPositionY(FACECAM_Y);
	}

	/// <summary>
	/// Two calls without an EnableControls between them make the second call record false, so
	/// EnableControls then leaves the controls disabled.
	/// </summary>
	protected override void DisableControls() {
		priorControlsEnabled = _controls.enabled;
		_controls.enabled = false;
	}

	protected override void EnableControls() {
		_controls.enabled = priorControlsEnabled;
	}

	/// <summary>
	/// Slides the panel from its current position to x = Screen.width − (width − 10 × ScaleFactor)
	/// over slideInDuration. The play icon travels with the panel and is moved onto the play button
	/// when the slide completes. Both orb counters are shown and stay up until HidePauseMenu
	/// schedules their hides.
	/// </summary>
	protected override void ShowPauseMenu() {
		DisableControls();
		ScreenRotationManager.AutoRotateLandscape();
		UIAnimation menuSlideIn = new UIAnimation(_menuBackground, slideInDuration, UIAnimationProperty.Position, _menuBackground.position, new Vector3( Screen.width - (_menuBackground.width - 10 * ScaleFactor), _menuBackground.position.y, _menuBackground.position.z ), Easing.Linear.easeInOut, false);

		_playSprite.parentUIObject = _menuBackground;
		menuSlideIn.onComplete += () => {
			_playSprite.parentUIObject = _playButton;
		};
		_menuBackground.manager.StartCoroutine(menuSlideIn.animate());

		ShowOrbCount();
		ShowBigOrbCounter();
	}

	/// <summary>
	/// Moves the panel one full width past the right edge instantly, without animation. It then
	/// starts the hide timers, which run in real time.
	/// </summary>
	protected override void HidePauseMenu() {
		// making sure the screen is locked in now
		ScreenRotationManager.Lock();

		EnableControls();
		_menuBackground.pixelsFromRight(Mathf.RoundToInt(-_menuBackground.width));

		StartCoroutine(HideOrbCount());
		StartCoroutine(HideBigOrbCounter());
	}

	/// <summary>
	/// Each call takes a new tipCount, so only the latest tip fades out; an older tip's timer ends
	/// without touching the label. The fade-in starts from the current alpha, and the wait uses
	/// scaled time, so it stops while paused.
	/// </summary>
	protected override IEnumerator Tip(string text, float duration) {
		int count = ++tipCount;
		tipLabel.text = text;
		tipLabel.manager.StartCoroutine(new UIAnimation(tipLabel, 0.05f, UIAnimationProperty.Alpha, tipLabel.color.a, 1, Easing.Linear.easeInOut, false).animate());
		yield return new WaitForSeconds(duration);
		if (count == tipCount) {
			tipLabel.manager.StartCoroutine(new UIAnimation(tipLabel, 1f, UIAnimationProperty.Alpha, tipLabel.color.a, 0, Easing.Linear.easeInOut, false).animate());
		}
	}
	
	protected override void UpdateMusicButton() {
		_menuSoundButton.color = UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
	}

	/// <summary>
	/// Temporary and regular hearts share the parent and layout and differ only in image.
	/// </summary>
	protected override void AddHeart() {
		AddHeart(kitManager, "cw_life.png", _menuBackground.parentUIObject, 32, 20, 20);
	}

	private void AddTemporaryHeart() {
		AddHeart(kitManager, "cw_lifeTemp.png", _menuBackground.parentUIObject, 32, 20, 20);
	}

	protected override void RemoveHeart() {
		RemoveHeart("cw_lifeLoss.png");
	}

	private void RemoveTemporaryHeart() {
		RemoveHeart("cw_lifeLossTemp.png");
	}
	
	// labels
		
	private static UISprite BuildPointSprite(UIToolkit manager, string spriteName, int y, UIObject container) {
		// The icon sits y reference pixels down and pointIcon reference pixels across from the
		// container's top right, both scaled by ScaleFactor.
		UISprite pointSprite = manager.addSprite(spriteName, 0, 0);
		pointSprite.setSize(pointSprite.width * ScaleFactor, pointSprite.height * ScaleFactor);
		pointSprite.parentUIObject = container;
		pointSprite.pixelsFromTopRight(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(pointIcon * ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);
		return pointSprite;
	}

	private static UITextInstance BuildPointText(UIText font, string text, UIObject container, int y) {
		UITextInstance pointLabel = font.addTextInstance(text, 0, 0, pointTextScale * ScaleFactor);
		pointLabel.parentUIObject = container;
		pointLabel.alignMode = UITextAlignMode.Center;
		pointLabel.verticalAlignMode = UITextVerticalAlignMode.Middle;
		pointLabel.pixelsFromTopRight(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(pointText * ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);
		return pointLabel;
	}
	
	private static UITextInstance BuildDeathTip(UIText font) {
		// These settings change the passed font itself, not only this label.
		font.wrapMode = UITextLineWrapMode.MinimumLength;
		font.lineWrapWidth = 680 * ScaleFactor;
		
		string tipText = SurvivalTips.instance.FindRandomTipForEnvironment(LevelManager.LookupLevel(Application.loadedLevelName).environment);
		
		// lets replace the underscores with line breaks
		tipText = tipText.Replace("_", "\n");
		
		UITextInstance tipLabel = font.addTextInstance(tipText, 0, 0, 2.5f * ScaleFactor * baseTextScale, -2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		tipLabel.positionFromCenter(DEATH_MENU_TIP_POSITION.y, DEATH_MENU_TIP_POSITION.x);
		return tipLabel;
	}

	private static UITextInstance BuildPopupText(UIText font, string text, float scale, Vector3 position) {
		// Scales from zero and flies in from (Screen.width / 2, −Screen.height / 2) to its final
		// position with a bounce over 0.5 seconds. The size is scale × 0.333333 × ScaleFactor, so
		// the default ability scale of 4 gives about 1.33 × ScaleFactor.
		UITextInstance popupText = font.addTextInstance(text, 0, 0, scale * baseTextScale * ScaleFactor, Mathf.RoundToInt(position.z), Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		popupText.pixelsFromCenter(Mathf.RoundToInt(position.y * ScaleFactor), Mathf.RoundToInt(position.x * ScaleFactor));
		popupText.manager.StartCoroutine(new UIAnimation(popupText, abilityPopupAppearDuration, UIAnimationProperty.Scale, Vector3.zero, Vector3.one, Easing.Bounce.easeOut, false).animate());
		popupText.manager.StartCoroutine(new UIAnimation(popupText, abilityPopupAppearDuration, UIAnimationProperty.Position, new Vector3(Screen.width / 2, Screen.height / -2, popupText.localPosition.z), popupText.localPosition, Easing.Bounce.easeOut, false).animate());
		return popupText;
	}
	
	protected override void UpdateVibrateButton() {
		if (UserPrefs.Boolean["Rumble"] == true) {
			_menuVibrateButton.color = Color.white;
		} else {
			_menuVibrateButton.color = Color.grey;
		}
	}

	/// <summary>
	/// Stops any slide-away in progress, snaps the counter back into view, and bumps the counter so
	/// earlier hide coroutines skip their animation.
	/// </summary>
	private void ShowOrbCount() {
		if (_orbCountHideAnim != null) {
			_orbCountHideAnim.stop();
		}
		_orbCountContainer.pixelsFromBottomLeft(0, 0);
		++_orbCountUpdateCount;
	}

	private void ShowBigOrbCounter() {
		if (_bigOrbCounterHideAnim != null) {
			_bigOrbCounterHideAnim.stop();
		}
		_bigOrbCounterContainer.pixelsFromBottom(0);
		++_bigOrbCounterUpdateCount;
	}

	/// <summary>
	/// Waits three real seconds or until another show. If OrbCount is set at t = 0 and again at t =
	/// 2, the first coroutine exits at t = 2 without hiding and the second slides the counter away
	/// at t = 5.
	/// </summary>
	private IEnumerator HideOrbCount() {
		int count = _orbCountUpdateCount;
		// Hide after 3 seconds
		double hideTime = Time.realtimeSinceStartup + orbCountDisplayDuration;
		while (count == _orbCountUpdateCount && Time.realtimeSinceStartup < hideTime) {
			yield return null;
		}

		if (count == _orbCountUpdateCount) {
			// Slides the counter down past the screen bottom by the icon's offset plus two icon
			// heights.
			_orbCountHideAnim = new UIAnimation(_orbCountContainer, orbCountHideDuration, 
			                                    UIAnimationProperty.Position,
			                                    _orbCountContainer.localPosition, 
			                                    new Vector3(_orbCountContainer.localPosition.x, -Screen.height - _orbIcon.localPosition.y - (_orbIcon.height *2), _orbCountContainer.localPosition.z),
			                                    Easing.Linear.easeInOut, false);
			_orbCount.manager.StartCoroutine(_orbCountHideAnim.animate());
		}
	}

	/// <summary>
	/// Runs in two phases. First comes a fixed 3 seconds of Time.time, which stops while paused, so
	/// pausing lengthens it. Then up to 5 more seconds follow, ended early by a touch anywhere or
	/// an Action4 press while unpaused. The labels hide during any pause, and the pause button is
	/// hidden throughout and restored at the end.
	/// </summary>
	private IEnumerator AbilityPopup(UIText font, string header, string ability, string footer, float scale) {
		UITextInstance headerLabel = null;
		if (!string.IsNullOrEmpty(header)) {
			headerLabel = BuildPopupText(font, header, 1.6f, 
			                             new Vector3(0, -210, 5));
		}
		
		UITextInstance footerLabel = null;
		if (!string.IsNullOrEmpty(footer)) {
			footerLabel = BuildPopupText(font, footer, 2.5f, 
			                             new Vector3(0, 110, 5));
		}
		
		// The previous visibility is restored at the end, so a hidden pause button stays hidden.
		bool previousPauseButtonVisible = PauseButtonVisible;
		PauseButtonVisible = false;
		
		UITextInstance popupLabel = BuildPopupText(font, ability, scale, 
		                                           popupPosition);

		// Keep text visible for a few seconds
		double endTime = Time.time + 3;
		while (Time.time < endTime) {
			// If we pause during getting a power, poof the related labels
			bool paused = Time.timeScale == 0;
			if (headerLabel != null) {
				headerLabel.hidden = paused;
			}
			if (footerLabel != null) {
				footerLabel.hidden = paused;
			}
			popupLabel.hidden = paused;
			yield return null;
		}

		// Stick around a few seconds, or less if you receive input while unpaused
		bool show = true;
		// An invisible full-screen button at depth 10 catches the dismissing touch. A touch while
		// paused does not count.
		UIButton dismissButton = new UIButton(kitManager, new Rect(0, 0, Screen.width, Screen.height), 10, UIUVRect.zero, UIUVRect.zero);
		dismissButton.onTouchUpInside += delegate(UIButton button) {
			if (Time.timeScale != 0) {
				show = false;
			}
		};

		// The device is read once, so a device that becomes active during the popup is not seen.
		InputDevice controller = InputManager.ActiveDevice;

		endTime = Time.time + 5;
		while (show && (Time.timeScale == 0 || !controller.Action4.WasPressed) && Time.time < endTime) {
			// If we pause during getting a power, poof the related labels
			bool paused = Time.timeScale == 0;
			if (headerLabel != null) {
				headerLabel.hidden = paused;
			}
			if (footerLabel != null) {
				footerLabel.hidden = paused;
			}
			popupLabel.hidden = paused;
			yield return null;
		}
		// Each label fades over 0.5 seconds and destroys itself on completion. The coroutine
		// returns without waiting for the fades.
		dismissButton.destroy();
		
		popupLabel.alphaTo(0.5f, 0, Easing.Linear.easeInOut).onComplete = delegate() {
			popupLabel.destroy();
		};
		
		PauseButtonVisible = previousPauseButtonVisible;
		
		if (headerLabel != null) {
			headerLabel.alphaTo(0.5f, 0, Easing.Linear.easeInOut).onComplete = delegate() {
				headerLabel.destroy();
			};
		}
		
		if (footerLabel != null) {
			footerLabel.alphaTo(0.5f, 0, Easing.Linear.easeInOut).onComplete = delegate() {
				footerLabel.destroy();
			};
		}
	}

	/// <summary>
	/// Same cancellable hide as HideOrbCount, but it drops the counter one icon height past the
	/// bottom instead of two.
	/// </summary>
	private IEnumerator HideBigOrbCounter() {
		int count = _bigOrbCounterUpdateCount;
		// Hide after 3 seconds
		double hideTime = Time.realtimeSinceStartup + orbCountDisplayDuration;
		while (count == _bigOrbCounterUpdateCount && Time.realtimeSinceStartup < hideTime) {
			yield return null;
		}
		
		if (count == _bigOrbCounterUpdateCount) {
			_bigOrbCounterHideAnim = new UIAnimation(_bigOrbCounterContainer, orbCountHideDuration, UIAnimationProperty.Position,
			                                         _bigOrbCounterContainer.localPosition, 
			                                         new Vector3(_bigOrbCounterContainer.localPosition.x, -Screen.height - _bigOrbIcon.localPosition.y - _bigOrbIcon.height, _bigOrbCounterContainer.localPosition.z),
			                                         Easing.Linear.easeInOut, false);
			_bigOrbCount.manager.StartCoroutine(_bigOrbCounterHideAnim.animate());
		}
	}

	/// <summary>
	/// Waits two scaled seconds. Any ShowAttackMeter call in that window bumps the counter and
	/// cancels the fade. Otherwise each backdrop and the bar fade from 1 to 0, whatever their alpha
	/// is.
	/// </summary>
	private IEnumerator HideAttackMeter() {
		int count = _attackMeterShowCount;
		yield return new WaitForSeconds(attackMeterHideDelay);
		if (count == _attackMeterShowCount) {
			foreach (UISprite sprite in attackPillBackgrounds) {
				sprite.manager.StartCoroutine(
					new UIAnimation(sprite, attackMeterFadeOutDuration, UIAnimationProperty.Alpha, 1f, 0f, Easing.Linear.easeInOut, false).animate()
				);
			}
			attackBar.manager.StartCoroutine(
				new UIAnimation(attackBar, attackMeterFadeOutDuration, UIAnimationProperty.Alpha, 1f, 0f, Easing.Linear.easeInOut, false).animate());
		}
	}

	/// <summary> Creates random background orb sprites, fades them in and pulses them. </summary>
	private IEnumerator GenerateOrbBackings() {
		// declare constants
		const float INITIAL_DELAY = 1f;
		
		// position orb sprites
		LinkedList<UISprite> orbSprites = new LinkedList<UISprite>();
		// Each of the 20 orbs gets a random size of 0.7 to 2 times its scaled size and a random
		// spot within half a screen of the center.
		for (int x = 0; x < 20; x++) {
			UISprite orbSprite = kitManager.addSprite("orb.png", 0, 0, 10);
			float randomScale = UnityEngine.Random.Range(0.7f, 2f);
			orbSprite.setSize(orbSprite.width * ScaleFactor * randomScale, orbSprite.height * ScaleFactor * randomScale);
			orbSprite.positionFromCenter(UnityEngine.Random.Range(-0.5f, 0.5f), 
				UnityEngine.Random.Range(-0.5f, 0.5f), UIyAnchor.Center, UIxAnchor.Center);
			orbSprite.alphaFromTo(INITIAL_DELAY, 0, 1f, Easing.Linear.easeInOut);
			orbSprites.AddLast(orbSprite);
		}

		yield return new WaitForSeconds(INITIAL_DELAY);

		// Each orb pulses at its own random speed, set once here.
		foreach (UISprite sprite in orbSprites) {
			PauseMenu.PulseSprite(sprite, UnityEngine.Random.Range(0.3f, 1.25f),
				new Color(0.9f, 0.9f, 0.9f, 0.1f));
		}
	}

	/// <summary>
	/// Repeatedly scales a sprite from pulseSize back to the scale it had at construction. Each
	/// finished animation starts the next while pulse stays true. Stop resets the scale only when
	/// an animation is running at that moment.
	/// </summary>
	private class BouncingSprite {

		private UISprite sprite;
		private float duration;
		private Vector3 originalSize;
		private Vector3 pulseSize;
		private bool pulse;
		private UIAnimation animation;

		public BouncingSprite(UISprite sprite, float duration, Vector3 pulseSize) {
			this.sprite = sprite;
			this.duration = duration;
			this.pulseSize = pulseSize;
			this.originalSize = this.sprite.localScale;
		}

		public void Pulse() {
			pulse = true;
			InternalPulse();
		}

		public void Stop() {
			pulse = false;
			if (animation != null && animation.running) {
				animation.stop();
				sprite.localScale = originalSize;
			}
		}

		private void InternalPulse() {
			if (pulse) {
				animation = new UIAnimation(sprite, duration, UIAnimationProperty.Scale, pulseSize, originalSize, Easing.Bounce.easeOut, false);
				animation.onComplete = InternalPulse;
				// The animation runs as a coroutine on the sprite's own UIElement component.
				sprite.client.GetComponent<UIElement>().StartCoroutine(animation.animate());
			}
		}
	}
}
