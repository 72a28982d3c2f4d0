/*
 * Builds and drives the in-level interface for falling levels on top of PauseMenu. It has a black
 * side panel that slides in from the right and holds the pause/play, level select, replay, audio,
 * controls and vibrate buttons. It also shows hearts that follow the player's HealthChanged event
 * and full-screen effects: a booster overlay, goo splatters and floating text. The controls popup
 * lives on its own toolkit, created the first time it is shown. CleanUpForEnd removes the panel
 * controls before the win or lose screen appears.
 */
using System.Collections;
using UnityEngine;

public class FallingGUI : PauseMenu {
    /// <summary>
    /// Ignores the assigned value: any assignment hides both the pause button and its icon.
    /// </summary>
    protected override bool PauseButtonVisibility {
        set {
            _pauseButton.hidden = true;
            _pauseSprite.hidden = true;
        }
    }

    /// <summary>
    /// Assignments have no effect in this interface.
    /// </summary>
    protected override bool GameMenuVisibility {
        set {
            //nothing
        }
    }

    /// <summary>
    /// Ignores the assigned value: any assignment disables the pause button and hides the play
    /// button and its icon.
    /// </summary>
    protected override bool MenuVisibility {
        set {
            _pauseButton.disabled = true;
            _playButton.hidden = true;
            _playSprite.hidden = true;
        }
    }

    // Control popup
    private const string controlsPopupBacking = "Controls_ButtonBacking.png";

    // Pause Menu
    private const float baseTextScale = 0.333333f;
    private const float pointTextScale = 0.3999996f;
    private const float orbCounterTextScale = 0.666666f;
    private const int pauseButtonX = -48;
    private const int pauseButtonY = 40;

    /// <summary>
    /// Pixel offsets of the panel's two button columns and three button rows, handed to
    /// BuildMenuButton together with each button's image.
    /// </summary>
    private const int leftColumn = -185;
    private const int rightColumn = -77;
    private const int topButtonRow = 151;
    private const int middleButtonRow = 241;
    private const int bottomButtonRow = 325;

    // Controls Popup
    private const int controlsPopupX = -130;
    private const int controlsPopupY = 15;
    private const float baseFontScale = 0.33f;

    /// <summary>
    /// Flips the popup using controlsShowing, which ShowControls and HideControls keep up to date.
    /// </summary>
    private void ToggleControls() {
        if (controlsShowing) {
            HideControls();
        }
        else {
            ShowControls();
        }
    }

    // Win Screen
    private const int winScreenPointY = -12;

    // Win Screen Animations
    private static readonly Vector2 END_MENU_ORB_ICON_POSITION = new Vector2(0.35f, 0.4125f);
    /// <summary>
    /// Derived from the icon position: (0.35 - 0.075, 0.4125) = (0.275, 0.4125). BuildEndOrbLabel
    /// negates x and anchors the label on the right.
    /// </summary>
    private static readonly Vector2 END_MENU_ORB_TEXT_POSITION = END_MENU_ORB_ICON_POSITION + new Vector2(-0.075f, 0);
    private const float END_BUTTON_SPACING = 60;
    private const float END_BUTTON_OFFSET = 126;
    private const float END_LEFT_COLUMN = -0.4f;
    private const float END_SHARE_SPACING = 0.25f;
    private const float END_SHARE_MIDDLE = 0;
    private const float END_SHARE_TOP = -0.25f;
    private const float END_SHARE_BOTTOM = 0.25f;
    private const float END_COMPLEX_FONT_SCALE = 0.3f;

    // Facecam
    private const int FACECAM_X = 11;
    private const int FACECAM_Y = 65;

    // Hearts
    private const float boostFadeDuration = 1;

    // Splatters
    public float splatterMinimumFadeInDuration = 0;
    public float splatterMaximumFadeInDuration = 0.2f;
    public float splatterDuration = 6;
    public float splatterMinimumFadeOutDuration = 0.4f;
    public float splatterMaximumFadeOutDuration = 0.8f;
    /// <summary>
    /// A splatter's image is picked at random from these names, and an empty array turns Splatter
    /// into a no-op.
    /// </summary>
    public string[] splatterImages = new string[] {"splatter1.png", "splatter2.png", "splatter3.png", "splatter4.png"};

    //fields
    private bool controlsShowing = false;
    public FallingWinScreen winScreen;

    //gui elements
    private UIButton _pauseButton;
    private UISprite _pauseSprite;
    private UIButton _playButton;
    private UISprite _playSprite;
    private UISprite _menuBackground;
    private UIButton _menuSoundButton;
    private UIButton _menuVibrateButton;
    private UISprite _menuStripOne;
    private UISprite _menuStripTwo;
    private UIButton controlsButton;
    private UITextInstance controlsLabel;
    private UIText hurryUp;
    private UIText controlsFont;
    /// <summary>
    /// Separate toolkit, created by the first ShowControls, that holds the controls popup's sprites
    /// and font.
    /// </summary>
    private UIToolkit controlsPopupToolkit;
    private UISprite controlsPopupBackgroud;
    private UISprite _boosterSprite;

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Builds every on-screen element, so the other members that use these fields depend on it
    /// having run.
    /// </summary>
    protected override void Start() {
        // All pixel sizes are relative to a 640-pixel-tall screen; e.g. a 1280-pixel-tall screen
        // gives ScaleFactor 2, which doubles every scaled offset and size.
        ScaleFactor = Screen.height/640f;
        _boosterSprite = UI.firstToolkit.addSprite("clock_Effect.png", 0, 0, 15);
        // Stretches the booster overlay to the full screen height while keeping its aspect ratio;
        // e.g. a 320-high sprite on a 640 screen is scaled by 2. It starts fully transparent.
        float scale = Screen.height/_boosterSprite.height;
        _boosterSprite.setSize(_boosterSprite.width*scale, _boosterSprite.height*scale);
        _boosterSprite.positionCenter();
        Color c = _boosterSprite.color;
        c.a = 0;
        _boosterSprite.color = c;
        base.Start();

        UIEdgeOffsets buttonPadding = new UIEdgeOffsets(Mathf.RoundToInt(20*ScaleFactor));
        UIEdgeOffsets highlightedPadding = new UIEdgeOffsets(Mathf.RoundToInt(17*ScaleFactor));

        hurryUp = new UIText("falling_hurry_up", "falling_hurry_up_0.png");

        _menuBackground = UI.firstToolkit.addSprite("filler.png", 0, 0, 1);
        // The panel is 274 base pixels wide and 40 base pixels taller than the screen, anchored at
        // the top-right corner.
        _menuBackground.setSize(274*ScaleFactor, Screen.height + 40*ScaleFactor);
        _menuBackground.pixelsFromTopRight(0, 0);
        _menuBackground.color = Color.black;

        //Pause stuff
        _pauseButton = BuildMenuButton("pause_play_background.png", _menuBackground.parentUIObject, pauseButtonX,
                                       pauseButtonY, buttonPadding, PauseGame);
        _pauseButton.position = new Vector3(_pauseButton.position.x, _pauseButton.position.y, 3);
        _pauseButton.setSize(_pauseButton.width*buttonPressScaleFactor, _pauseButton.height*buttonPressScaleFactor);

        _pauseSprite = BuildMenuSprite("pause.png", _pauseButton, 0, 0, 2);
        _pauseSprite.positionCenter();
        _pauseSprite.setSize(_pauseSprite.width*buttonPressScaleFactor, _pauseSprite.height*buttonPressScaleFactor);

        _playButton = BuildMenuButton("pause_play_background.png", _menuBackground, -58, 60, buttonPadding, UnpauseGame);
        _playButton.setSize(_playButton.width*buttonPressScaleFactor, _playButton.height*buttonPressScaleFactor);
        _playSprite = BuildMenuSprite("play.png", _playButton, 0, 0, -1);
        _playSprite.positionFromCenter(0, 0.05f);
        _playSprite.setSize(_playSprite.width*buttonPressScaleFactor, _playSprite.height*buttonPressScaleFactor);

        // Reparented to the panel after being positioned against the play button, so the icon
        // follows the panel.
        _playSprite.parentUIObject = _menuBackground;

        BuildMenuLabel(hurryUp, "Portal", _menuBackground, -135, 50, orbCounterTextScale);

        _menuStripOne = UI.firstToolkit.addSprite("filler.png", 0, 0, 0);
        _menuStripOne.parentUIObject = _menuBackground;
        _menuStripOne.setSize(210*ScaleFactor, 3*ScaleFactor);
        _menuStripOne.positionFromCenter(-0.34f, 0);

        BuildMenuButton("level_select.png", _menuBackground, rightColumn, topButtonRow, highlightedPadding,
                        LoadMainMenu, 0.75f);
        BuildMenuButton("replay.png", _menuBackground, leftColumn, topButtonRow, highlightedPadding,
                        ReloadLevel, 0.8f);
        _menuSoundButton = BuildMenuButton("audio.png", _menuBackground, leftColumn, middleButtonRow, highlightedPadding,
                                           ToggleMusic);
        _menuSoundButton.color = UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
        BuildMenuButton("controls.png", _menuBackground, rightColumn, middleButtonRow, highlightedPadding,
                        ToggleControls);
        _menuVibrateButton = BuildMenuButton("vibrate.png", _menuBackground, leftColumn, bottomButtonRow,
                                             highlightedPadding, ToggleVibrate);
        // When GetVibrateButtonFunction returns false, the vibrate button is greyed out and
        // disabled; otherwise UpdateVibrateButton sets its look.
        if (!GetVibrateButtonFunction()) {
            _menuVibrateButton.color = Color.gray;
            _menuVibrateButton.disabled = true;
        }
        else {
            UpdateVibrateButton();
        }

        _menuStripTwo = UI.firstToolkit.addSprite("filler.png", 0, 0, 0);
        _menuStripTwo.parentUIObject = _menuBackground;
        _menuStripTwo.setSize(210*ScaleFactor, 3*ScaleFactor);
        _menuStripTwo.positionFromCenter(0.07f, 0);

        FallPlayer player = GameObject.FindWithTag("Player").GetComponent<FallPlayer>();

        // Hearts begin from the player's current health, and later health changes go through
        // UpdateHealth.
        ChangeHearts(player.Health);
        player.HealthChanged += () => UpdateHealth(player.Health);

        // Leaves the pause button disabled and the play button hidden, then parks the panel off
        // screen.
        MenuVisibility = false;

        HidePauseMenu();
    }

    /// <summary>
    /// Pins the Everyplay face camera preview at offsets 11 and 65 from the top-left corner.
    /// </summary>
    protected override void PositionFacecam() {
        Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.TopLeft);
        Everyplay.FaceCamSetPreviewPositionX(FACECAM_X);
        Everyplay.FaceCamSetPreviewPositionY(FACECAM_Y);
    }

    protected override void AddHeart() {
        AddHeart(UI.firstToolkit, "cw_life.png", _menuBackground.parentUIObject, 55, 32, 10);
    }

    protected override void RemoveHeart() {
        RemoveHeart("cw_lifeLoss.png");
    }

    protected override void ShowPauseMenu() {
        // Lets the screen rotate between landscape orientations and slides the panel over 0.25
        // seconds to x = Screen.width minus the panel width; e.g. 1280 - 548 = 732 at ScaleFactor
        // 2.
        ScreenRotationManager.AutoRotateLandscape();
        _menuBackground.manager.StartCoroutine(new UIAnimation(
            _menuBackground,
            0.25f,
            UIAnimationProperty.Position,
            _menuBackground.position,
            new Vector3(Screen.width - _menuBackground.width,
                        _menuBackground.position.y, _menuBackground.position.z), Easing.Linear.easeInOut, false
            ).animate());
    }

    protected override void HidePauseMenu() {
        // Locks rotation and places the panel one full width beyond the right edge, out of view.
        ScreenRotationManager.Lock();
        _menuBackground.pixelsFromRight(
            Mathf.RoundToInt(-_menuBackground.width));
    }

    protected override void ShowControls() {
        if (controlsPopupToolkit == null) {
            // The game object stays inactive while the toolkit is configured, so the component's
            // Awake runs only after its material, config name and layer are set. The texture is
            // loaded after activation.
            GameObject controlsObject = new GameObject("ControlsPopups");
            controlsObject.SetActive(false);
            controlsObject.layer = UI.instance.layer;
            controlsObject.transform.parent = UI.instance.transform;
            controlsPopupToolkit = controlsObject.AddComponent<UIToolkit>();
            controlsPopupToolkit.material = UI.firstToolkit.material;
            controlsPopupToolkit.texturePackerConfigName = "Platformer Controls Popups";
            controlsPopupToolkit.layer = -5;
            controlsObject.SetActive(true);
            controlsPopupToolkit.loadTextureAndPrepareForUse();

            controlsFont = new UIText(controlsPopupToolkit, "platform_controls_hurryUp",
                                      "platform_controls_hurryUp_0.png");
            controlsFont.wrapMode = UITextLineWrapMode.MinimumLength;
            // Label lines wrap at 500 base pixels.
            controlsFont.lineWrapWidth = 500*ScaleFactor;
        }

        // Each popup piece is created on the first show and only unhidden on later shows.
        if (controlsPopupBackgroud == null) {
            controlsPopupBackgroud = controlsPopupToolkit.addSprite("controls_background.png", 0, 0);
            controlsPopupBackgroud.setSize(controlsPopupBackgroud.width*ScaleFactor,
                                           controlsPopupBackgroud.height*ScaleFactor);
            // pixelsFromCenter takes the vertical offset first, so the popup sits 15 base pixels
            // off center vertically and -130 horizontally; e.g. 30 and -260 at ScaleFactor 2.
            controlsPopupBackgroud.pixelsFromCenter(Mathf.RoundToInt(controlsPopupY*ScaleFactor),
                                                    Mathf.RoundToInt(controlsPopupX*ScaleFactor));
        }
        else {
            controlsPopupBackgroud.hidden = false;
        }

        if (controlsButton == null) {
            controlsButton = UIButton.create(controlsPopupToolkit, "portal.png", "portal.png", 0, 0);
            controlsButton.setSize(controlsButton.width*ScaleFactor, controlsButton.height*ScaleFactor);
            // The button is parented only long enough to be pinned to the background's bottom,
            // then detached.
            controlsButton.parentUIObject = controlsPopupBackgroud;
            controlsButton.pixelsFromBottom(0);
            controlsButton.parentUIObject = null;
            controlsButton.onTouchUpInside += button => HideControls();

            // The first edge offset is background height minus button height, e.g. 300 - 60 = 240.
            // This widens the button's touch area by that much, so taps over the background also
            // close the popup.
            UIEdgeOffsets edgeOffsets = new UIEdgeOffsets(
                Mathf.RoundToInt(controlsPopupBackgroud.height - controlsButton.height), 0, 0, 0);
            controlsButton.normalTouchOffsets = edgeOffsets;
            controlsButton.highlightedTouchOffsets = edgeOffsets;
        }
        else {
            controlsButton.hidden = false;
        }

        if (controlsLabel == null) {
            controlsLabel = controlsFont.addTextInstance(
                "Rotate your device to the left or right to move!", 0, 0, 0.56333274f*ScaleFactor, -1, Color.white,
                UITextAlignMode.Center, UITextVerticalAlignMode.Top);
            controlsLabel.parentUIObject = controlsPopupBackgroud;
            controlsLabel.positionFromTop(0.03f, 0);
        }
        else {
            controlsLabel.hidden = false;
        }

        controlsShowing = true;
    }

    /// <summary>
    /// The null checks let this run before ShowControls has ever built the popup.
    /// </summary>
    protected override void HideControls() {
        if (controlsPopupBackgroud != null)
            controlsPopupBackgroud.hidden = true;

        if (controlsButton != null)
            controlsButton.hidden = true;

        if (controlsLabel != null)
            controlsLabel.hidden = true;

        controlsShowing = false;
    }

    /// <summary>
    /// All the work happens on the first step, then the coroutine ends.
    /// </summary>
    protected override IEnumerator ShowWinMenu() {
        CleanUpForEnd();

        FallingProgress points = null;
        // EnsureLevel guarantees a progress entry for this level before its detail is read. That
        // detail must be a FallingProgress for the cast to succeed.
        GameProgress.instance.EnsureLevel(LevelManager.LookupLevel(Application.loadedLevelName));
        points = (FallingProgress) GameProgress.instance[Application.loadedLevelName].detail;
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

    protected override void UpdateMusicButton() {
        _menuSoundButton.color = UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
    }

    /// <summary>
    /// Tips are not shown here; the coroutine ends at once.
    /// </summary>
    protected override IEnumerator Tip(string text, float duration) {
        yield break;
    }

    //cleanup to get ready for the win and lose animations
    private void CleanUpForEnd() {
        // Destroys the panel's buttons, icons and dividers, and also the controls button and label
        // when they exist. It then allows landscape rotation again and calls FadeLetterBox(2).
        _pauseButton.destroy();
        _pauseSprite.destroy();
        _playButton.destroy();
        _playSprite.destroy();
        _menuSoundButton.destroy();
        _menuVibrateButton.destroy();
        _menuStripOne.destroy();
        _menuStripTwo.destroy();

        if (controlsButton != null)
            controlsButton.destroy();

        if (controlsLabel != null)
            controlsLabel.destroy();

        // Just for safety
        ScreenRotationManager.AutoRotateLandscape();
        FadeLetterBox(2);
    }

    private static UISprite BuildEndBackground(string spriteName) {
        UISprite background = UI.firstToolkit.addSprite(spriteName, 0, 0);
        background.setSize(background.width*ScaleFactor, background.height*ScaleFactor);
        background.positionFromCenter(0, 0.1f);
        background.centerize();
        return background;
    }

    /// <summary>
    /// Lays children out horizontally 60 base pixels apart (e.g. 120 at ScaleFactor 2), centered
    /// vertically under the given parent.
    /// </summary>
    private static UIAbstractContainer BuildEndContainer(UIObject parent) {
        UIHorizontalLayout layout = new UIHorizontalLayout(Mathf.RoundToInt(END_BUTTON_SPACING*ScaleFactor));
        layout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        layout.parentUIObject = parent;
        return layout;
    }

    private UITextInstance BuildEndOrbLabel() {
        UITextInstance orbLabel = hurryUp.addTextInstance(startingOrbCount.ToString(), 0, 0, ScaleFactor, 2,
                                                          Color.white, UITextAlignMode.Right,
                                                          UITextVerticalAlignMode.Center);
        orbLabel.positionFromCenter(END_MENU_ORB_TEXT_POSITION.y, -END_MENU_ORB_TEXT_POSITION.x,
                                    UIyAnchor.Center, UIxAnchor.Right);

        return orbLabel;
    }

    /// <summary>
    /// Reveals a sprite by growing it from zero scale over 0.5 seconds and plays soundName when the
    /// growth completes. Meanwhile the sprite moves in from a vertical offset of -60 base pixels,
    /// and the returned Coroutine ends when that movement chain ends.
    /// </summary>
    private Coroutine AnimateWinScreenPoint(UISprite sprite, string soundName) {
        sprite.hidden = false;
        sprite.centerize();
        sprite.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Exponential.easeIn).onComplete = () => sound.PlayGenericSound(soundName);
        return StartCoroutine(sprite.positionFrom(0.5f, new Vector3(0, -60*ScaleFactor, sprite.localPosition.z),
                                                  Easing.Exponential.easeIn).runningChain());
    }

    //Called when the player is hit.
    public void UpdateHealth(int currentHealth) {
        // ChangeHearts receives a difference: e.g. with 3 hearts shown, health 2 gives -1 and
        // health 4 gives +1.
        ChangeHearts(currentHealth - hearts.Count);
    }

    //Called when the player hits a goo.
    public void Splatter(Vector2 position) {
        // Guards the random index in ShowSplatter, which would be out of range on an empty array.
        if (splatterImages.Length > 0)
            StartCoroutine(ShowSplatter(position));
    }

    /// <summary>
    /// Wraps FloatingText in a coroutine so callers can yield on the returned handle.
    /// </summary>
    public Coroutine FloatText(string text) {
        return StartCoroutine(FloatingText(text));
    }

    public IEnumerator FloatingText(string text) {
        UITextInstance newTextInstance = hurryUp.addTextInstance(text, 0, 0, 2*0.66f*ScaleFactor, 5);
        newTextInstance.alignMode = UITextAlignMode.Center;
        newTextInstance.verticalAlignMode = UITextVerticalAlignMode.Center;
        newTextInstance.autoRefreshPositionOnScaling = false;
        // Fades in from 0 to 1, grows from 0.1 to full scale and moves over the same 2.5 seconds,
        // and the yield waits for the movement chain. On a 720-pixel-tall screen y goes from -180
        // to -360.
        newTextInstance.alphaFromTo(2.5f, 0, 1, Easing.Linear.easeInOut);
        newTextInstance.scaleFromTo(2.5f, new Vector3(0.1f, 0.1f, 0.1f), Vector3.one, Easing.Linear.easeInOut);
        yield return
            newTextInstance.positionFromTo(2.5f, new Vector3(Screen.width/2, Screen.height/-4, 5),
                                           new Vector3(Screen.width/2, Screen.height/-2, 5), Easing.Linear.easeInOut)
                           .chain();
        yield return new WaitForSeconds(3f);
        // After a 3 second hold, the text grows to 1.09, moves to -0.525 of the height (-378 at
        // 720) and fades out over 0.25 seconds. It is destroyed once the fade completes.
        newTextInstance.scaleTo(0.25f, new Vector3(1.09f, 1.09f, 1.09f), Easing.Linear.easeInOut);
        newTextInstance.positionTo(0.25f, new Vector3(Screen.width/2, Screen.height*-0.525f, 5),
                                   Easing.Linear.easeInOut);
        newTextInstance.alphaTo(0.25f, 0, Easing.Linear.easeInOut).onComplete = () => newTextInstance.destroy();
    }

    public void ShowBoostSprite() {
        // Fades the full-screen booster overlay in over boostFadeDuration (1 second);
        // HideBoostSprite fades it back out the same way.
        _boosterSprite.alphaTo(boostFadeDuration, 1, Easing.Quartic.easeOut);
    }

    public void HideBoostSprite() {
        _boosterSprite.alphaTo(boostFadeDuration, 0, Easing.Quartic.easeOut);
    }

    // Actually spawns the goo spatter.
    private IEnumerator ShowSplatter(Vector2 position) {
        // Random.Range with integer bounds excludes the upper bound, so the index stays inside the
        // array.
        UISprite splatter = UI.firstToolkit.addSprite(splatterImages[Random.Range(0, splatterImages.Length)], 0, 0, 15);
        splatter.setSize(splatter.width*ScaleFactor, splatter.height*ScaleFactor);
        // Starts fully transparent, is placed from center with the vertical offset first, and is
        // turned by a random angle between 0 and 360 degrees.
        splatter.color = new Color(1, 1, 1, 0);
        splatter.positionFromCenter(position.y, position.x);
        splatter.eulerAngles = new Vector3(0, 0, Random.value*360);
        splatter.alphaTo(Random.Range(splatterMinimumFadeInDuration, splatterMaximumFadeInDuration), 1,
                         Easing.Exponential.easeIn);
        // Splatter sprites are faded out, then destroyed.
        yield return new WaitForSeconds(splatterDuration);
        splatter.alphaTo(Random.Range(splatterMinimumFadeOutDuration, splatterMaximumFadeOutDuration), 0,
                         Easing.Sinusoidal.easeIn).onComplete = () => splatter.destroy();
    }
}
