/*
 * Builds and runs the game's title menu: a start button, a shop button, a gear that fades a panel
 * of option buttons in and out, and a scrolling credits screen. Load creates every widget, records
 * each in destructables so CleanUp can destroy them before another menu is shown, and records the
 * fading option buttons in optionsList for the Options property. UpdateBackground chooses which
 * scene object groups are active behind the menu from purchases and level progress. GoBack, the
 * gear and the credits coroutine move the base menu state between Primary and Secondary, and the
 * inputAllowed flag blocks taps while fades or credits run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InControl;

//This will take care of our button logic for the menu
public class MainMenu : MenuBase
{
    /// <summary>
    /// Option slot offsets. The nextSlot helper in Load walks every row of one column before moving
    /// to the next column, and each option button is placed with the row value as the first
    /// argument to positionFromLeft and the column value as the second.
    /// </summary>
    static readonly float[] optionsRows = { -0.38f, -0.23f, -0.08f, +0.07f, +0.22f };
    static readonly float[] optionsColumns = { 0.1f, 0.2f, 0.3f };

    /// <summary>
    /// Set as the texture packer config on this object's own UIToolkit in Load, before its texture
    /// is loaded and any button is built from it.
    /// </summary>
    public string configName;
    /// <summary>
    /// Backgrounds tied to a level environment; CleanEnvironmentData removes entries without an
    /// object group and sorts the rest by environment.
    /// </summary>
    public MenuEnvironment[] environmentGroups;
    /// <summary>
    /// Backgrounds tied to a purchase id; any active purchase takes priority over the level-based
    /// background in UpdateBackground.
    /// </summary>
    public PurchaseEnvironment[] purchaseGroups;
    /// <summary>
    /// Passed to every AttatchAnimations call in this class.
    /// </summary>
    public float touchOffset = 0.05f;

    const string _gearsSprite1 = "buttonGear1.png";
    const string _gearsSprite2 = "buttonGear2.png";
    const string _soundButton = "audio.png";
    const string _creditsButton = "info_Button.png";
    const string _facebookButton = "fb_Button.png";
    const string _twitterButton = "twitter_Button.png";
    const string _youtubeButton = "youTube_Button.png";
    const string vibrateName = "vibrate.png";
    const string resetButtonName = "reset_progress.png";
    const string gameServicesSpriteName = "games_controller_white.png";
    const string gamecenterSpriteName = "gamecenter_button.png";
    const string crowmartName = "crowmart.png";
    const string freeButtonName = "free.png";

    /// <summary>
    /// Seconds taken by each fade that the Options setter starts.
    /// </summary>
    const float extraButtonEnableDuration = 0.3f;

    /// <summary>
    /// Every menu sprite and button Load creates, so CleanUp can destroy them and RollCredits can
    /// hide and show them together.
    /// </summary>
    LinkedList<UISprite> destructables;
    /// <summary>
    /// Only the option buttons that fade as a group; the credits and FPS buttons are kept out of it
    /// and handled one by one in the Options setter.
    /// </summary>
    LinkedList<UISprite> optionsList;

    UIText _font;
    UIText _font2;
    UITextInstance startText;
    UITextInstance creditsText;
    UITextInstance fpsText;

    UIButton creditsButton;
    UISprite optionsback;
    UIButton everyplayPrefButton;
    UIButton fpsButton;

    /// <summary>
    /// True while the credits coroutine is scrolling; GoBack clears it to end the coroutine's loop.
    /// </summary>
    bool creditsRolling;
    bool _isOptionsOn;

    /// <summary>
    /// Camera position captured in Awake, before anything moves the camera, and sent back to the
    /// camera mover on each Load.
    /// </summary>
    Vector3 cameraStart;

    /// <summary>
    /// Setting this shows or hides the options panel, fading the panel backing to 0.8 alpha and the
    /// buttons to 1 alpha, or all of them to 0.
    /// </summary>
    bool Options
    {
        get { return _isOptionsOn; }
        set
        {
            // The field has to be written first, because the lines below read Options back to
            // choose the hidden flags.
            _isOptionsOn = value;
            // Only the fade of the first button in optionsList gets the callback, so input is
            // allowed again once, when that fade completes. If optionsList is empty, nothing sets
            // inputAllowed here.
            bool firstAnimate = true;
            optionsback.alphaTo(extraButtonEnableDuration, value ? 0.8f : 0f);
            creditsButton.hidden = !Options;
            creditsText.alphaTo(extraButtonEnableDuration, value ? 1f : 0f);
            fpsButton.hidden = !Options;
            fpsText.alphaTo(extraButtonEnableDuration, value ? 1f : 0f);
            foreach (UISprite button in optionsList)
            {
                button.hidden = !Options;
                UIAnimation anim = button.alphaTo(extraButtonEnableDuration, value ? 1f : 0f);
                if (firstAnimate)
                {
                    anim.onComplete += () =>
                    {
                        MenuBase.inputAllowed = true;
                    };
                    firstAnimate = false;
                }
            }
        }
    }

    /// <summary>
    /// Activates the object group of every entry whose environment equals the value and deactivates
    /// none, so UpdateBackground turns every group off before it assigns this.
    /// </summary>
    public LevelEnvironment ActiveEnvironment
    {
        set
        {
            foreach (MenuEnvironment env in environmentGroups)
            {
                if (env.environment == value)
                {
                    env.objectGroup.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Environment entry that sorts by its environment value, so System.Array.Sort in
    /// CleanEnvironmentData orders entries by environment.
    /// </summary>
    [System.Serializable]
    public class MenuEnvironment : System.IComparable<MenuEnvironment>
    {
        public LevelEnvironment environment;
        public GameObject objectGroup;

        public int CompareTo(MenuEnvironment other)
        {
            return environment.CompareTo(other.environment);
        }
    }

    /// <summary>
    /// Object group that is shown when the purchase with this id is active.
    /// </summary>
    [System.Serializable]
    public class PurchaseEnvironment
    {
        public string id;
        public GameObject objectGroup;
    }

    /// <summary>
    /// Editor context-menu command that strips entries whose object group is null and then sorts
    /// the array by environment.
    /// </summary>
    [ContextMenu("Clean Enivornment Data")]
    public void CleanEnvironmentData()
    {
        for (int i = 0; i < environmentGroups.Length;)
        {
            if (environmentGroups[i].objectGroup == null)
            {
                // Removal copies the part before i and the part after i into an array one shorter.
                // For example, [A, null, null, B] becomes [A, null, B] on the first removal.
                MenuEnvironment[] shorter = new MenuEnvironment[environmentGroups.Length - 1];
                System.Array.Copy(environmentGroups, shorter, i);
                System.Array.Copy(environmentGroups, i + 1, shorter, i, shorter.Length - i);
                environmentGroups = shorter;
                // The index is not advanced after a removal, because the next element has shifted
                // into slot i and has to be checked too. In the example, the second null lands at
                // index 1 and is removed next, which leaves [A, B].
                continue;
            }
            i++;
        }

        System.Array.Sort(environmentGroups);
    }

    /// <summary>
    /// Loads the common texture and the two fonts that Load and the credits need, then sets the
    /// background. When a mode was requested, ModeSelect.LoadLastMode runs instead of this menu's
    /// Load.
    /// </summary>
    void Start()
    {
        Camera.main.gameObject.GetOrAddComponent<CameraOrthelloSmoothMoveToPosition>();
        _commonManager.loadTextureAndPrepareForUse();
        _font = new UIText(_commonManager, font2Name, font2Tex);
        _font2 = new UIText(_commonManager, font3Name, font3Tex);
        ScreenRotationManager.AutoRotateLandscape();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        UpdateBackground();

        if (ModeSelect.requestedMode != null)
        {
            ModeSelect.LoadLastMode();
        }
        else
        {
            Load();
        }
    }

    protected void OnDestroy()
    {
        if (UserPrefs.Boolean["CloudSave"]) { }
    }

    /// <summary>
    /// Finds the other menus and managers in the scene by type or by object name. GameObject.Find
    /// returns null when no object has the name, so the GetComponent call after it would throw in
    /// that case.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _modeSelect = (ModeSelect) FindObjectOfType(typeof(ModeSelect));
        _darkGui = (DarkenedGUI) FindObjectOfType(typeof(DarkenedGUI));
        _crowmartMenu = (CrowmartMenu) FindObjectOfType(typeof(CrowmartMenu));
        _mainMenu = (MainMenu) FindObjectOfType(typeof(MainMenu));
        _menuSound = GameObject.Find("MenuSound").GetComponent<GenericSoundScript>();
        _musicHandler = GameObject.Find("MusicHandler").GetComponent<MusicHandler>();
        _commonManager = GameObject.Find("Common").GetComponent<UIToolkit>();
        _manager = GetComponent<UIToolkit>();

        destructables = new LinkedList<UISprite>();
        optionsList = new LinkedList<UISprite>();

        cameraStart = Camera.main.transform.position;

        // When the cloud save preference is on, a sync is started as soon as the menu wakes.
        if (UserPrefs.Boolean["CloudSave"]) { GameProgress.CloudSync(); }

        PurchaseUtil.RequestRealMoneyItems();
        enabled = true;
    }

    /// <summary>
    /// The controller's primary action starts the game on any frame in which this component is
    /// enabled.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (InputManager.ActiveDevice.Action1.WasPressed)
        {
            StartGame();
        }
    }

    /// <summary>
    /// Back on the start screen quits the application. On the secondary screen, back first stops
    /// any rolling credits, and otherwise closes the options panel and returns to Primary.
    /// </summary>
    protected override void GoBack()
    {
        switch (state)
        {
            case ShowState.Primary:
                Application.Quit();
                break;
            case ShowState.Secondary:
                print("Secondary");
                // Clearing the flag ends the RollCredits loop, which then tears down the credits
                // and restores the menu itself, so the state is left for it to reset.
                if (creditsRolling)
                {
                    creditsRolling = false;
                }
                else
                {
                    Options = false;
                    state = ShowState.Primary;
                }
                break;
        }
    }

    /// <summary>
    /// Builds every widget of the title screen. Each option button is created hidden and at zero
    /// alpha, placed in the current row and column slot, and the slot is then moved on with
    /// nextSlot. The method ends with the panel closed and the state set to Primary.
    /// </summary>
    public override void Load()
    {
        enabled = true;

        //Make sure our camers is reset.
        Camera.main.GetComponent<CameraOrthelloSmoothMoveToPosition>().target = cameraStart;

        _manager.texturePackerConfigName = configName;
        _manager.loadTextureAndPrepareForUse();

        creditsRolling = false;

        float scale = 0.6f;
        // The smaller of the two ratios sizes the start button and its text, so they fit whichever
        // screen dimension is tighter.
        float wRatio = Mathf.Min(WidthRatio, HeightRatio);

        startText = _font2.addTextInstance("start", 0, 0, 1.8f * wRatio, 0);
        // The start button is built with empty UV rects, so it shows no sprite of its own; the
        // start text is parented to it and centered on it.
        UIButton button = new UIButton(_manager, new Rect(Screen.width * 0.35f, -2, 170f * wRatio, 90f * wRatio), 0, UIUVRect.zero, UIUVRect.zero);

        AttatchAnimations(button, StartGame, touchOffset);

        button.positionFromBottom(-0.1f);
        startText.parentUIObject = button;
        startText.positionFromCenter();
        startText.alignMode = UITextAlignMode.Center;
        startText.verticalAlignMode = UITextVerticalAlignMode.Middle;

        destructables.AddLast(button);

        // The shop button destroys this menu's widgets before it switches to the shop menu, just
        // as StartGame does.
        UIButton buyButton = AttatchAnimations(BuildButton(_manager, crowmartName), () =>
        {
            CleanUp();
            GoToMenu(_crowmartMenu);
        }, touchOffset);
        buyButton.positionFromBottomRight(-0.1f, -0.07f);
        destructables.AddLast(buyButton);

        // Each enumerator is moved once at the start, so Current is the first row and the first
        // column before the first button is placed.
        IEnumerator<float> columnEnumerator = ((IEnumerable<float>) optionsColumns).GetEnumerator();
        columnEnumerator.MoveNext();

        IEnumerator<float> rowEnumerator = ((IEnumerable<float>) optionsRows).GetEnumerator();
        rowEnumerator.MoveNext();

        // Moves to the next row. When the rows run out, the row enumerator is rewound and the
        // column moves on, and when the columns also run out they start over. Nine slots are used:
        // sound, credits, reset, vibrate and Everyplay fill column 0.1 from row -0.38 to +0.22,
        // then FPS, cloud, Facebook and Twitter fill rows -0.38 to +0.07 of column 0.2.
        System.Action nextSlot = () =>
        {
            if (!rowEnumerator.MoveNext())
            {
                rowEnumerator.Reset();
                rowEnumerator.MoveNext();
                if (!columnEnumerator.MoveNext())
                {
                    columnEnumerator.Reset();
                    columnEnumerator.MoveNext();
                }
            }
        };

        UIButton optionsGearButton = BuildButton(_manager, _gearsSprite1);
        optionsGearButton.positionFromBottomLeft(-0.1f, _bottomSideOffset);
        optionsGearButton.setSize(optionsGearButton.width * scale, optionsGearButton.height * scale);
        optionsGearButton.addSpriteAnimation("turn", 0.08f, _gearsSprite1, _gearsSprite2);

        // The gear turns its two-frame animation, toggles the options panel and keeps the menu
        // state in step with it. The tap is ignored while inputAllowed is false.
        optionsGearButton.onTouchUpInside += (sender) =>
        {
            if (inputAllowed)
            {
                sender.playSpriteAnimation("turn", 2, true);
                _menuSound.PlayGenericSound("ButtonPress");
                Options = !Options;
                state = Options ? ShowState.Secondary : ShowState.Primary;
            }
        };

        destructables.AddLast(optionsGearButton);

        UIButton soundButton = BuildButton(_manager, _soundButton);
        // Flips the stored music preference, then either plays or stops the music and colors the
        // button to match the new value.
        AttatchAnimations(soundButton, () =>
        {
            UserPrefs.Boolean["Music"] = !UserPrefs.Boolean["Music"];
            if (UserPrefs.Boolean["Music"])
            {
                _musicHandler.Play();
                soundButton.color = Utility.UI_ENABLED_COLOR;
            }
            else
            {
                _musicHandler.audio.Stop();
                soundButton.color = Utility.UI_DISABLED_COLOR;
            }
        }, touchOffset);
        soundButton.hidden = true;
        soundButton.color = UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;

        soundButton.SetAlpha(0);
        soundButton.positionFromLeft(rowEnumerator.Current, columnEnumerator.Current);
        nextSlot();

        optionsList.AddLast(soundButton);
        destructables.AddLast(soundButton);

        // The credits button is a plain black background button with an "i" text parented to it.
        // It is kept out of optionsList, so the Options setter hides it and fades its text
        // directly.
        creditsButton = _darkGui.AddBackgroundButton(0, 0, null, "black.png", false);

        AttatchAnimations(creditsButton, () =>
        {
            if (inputAllowed)
            {
                // The credits run as a coroutine, so the menu keeps updating while they scroll.
                StartCoroutine(RollCredits());
            }
        }, touchOffset);
        creditsButton.setSize(64 * ScaleFactorToFit, 64 * ScaleFactorToFit);

        creditsButton.hidden = true;

        creditsButton.positionFromLeft(rowEnumerator.Current, columnEnumerator.Current);
        nextSlot();

        destructables.AddLast(creditsButton);

        // The text starts fully transparent, so it stays invisible until the Options setter fades
        // it in.
        creditsText = _font.addTextInstance("i", 0, 0, 1.8f * ScaleFactorToFit, -2, new Color(1f, 1f, 1f, 0f), UITextAlignMode.Center,
            UITextVerticalAlignMode.Middle);

        creditsText.parentUIObject = creditsButton;
        creditsText.positionFromCenter(_centerSideOffset, 0f);

        // Debug builds offer a reset or an unlock of all levels and abilities. Other builds ask
        // twice before they reset level progress.
        UIButton resetButton = AttatchAnimations(BuildButton(_manager, resetButtonName, UIxAnchor.Right, UIyAnchor.Top), () =>
        {
            if (Debug.isDebugBuild)
            {
                UserDialog.ShowDialog("Reset?", "Do you want to reset your progress?", "Keep", new DialogAction("Reset", () =>
                {
                    // Progress is saved before the reset and again after it, so the reset state is
                    // what gets stored.
                    GameProgress.instance.Save();
                    GameProgress.instance.Reset();
                    GameProgress.instance.Save();
                }), new DialogAction("Unlock All", () =>
                {
                    GameProgress.instance.UnlockLevels();
                    GameProgress.instance.GrantAllAbilites();
                    GameProgress.instance.Save();
                }));
            }
            else
            {
                UserDialog.ShowDialog("Reset?", "Do you want to reset all of your level progress? Purchases will be kept.", "Keep", new DialogAction("Reset", () =>
                {
                    UserDialog.ShowDialog("Really Reset?", "Reseting your progress cannot be undone. Are you sure you want to reset?", "Keep", new DialogAction("Reset", () =>
                    {
                        GameProgress.instance.Save();
                        GameProgress.instance.Reset();
                        GameProgress.instance.Save();
                    }));
                }));
            }
        }, touchOffset);

        resetButton.hidden = true;
        resetButton.SetAlpha(0);
        resetButton.positionFromLeft(rowEnumerator.Current, columnEnumerator.Current);
        nextSlot();
        optionsList.AddLast(resetButton);
        destructables.AddLast(resetButton);

        UIButton vibrateButton = BuildButton(_manager, vibrateName);

        // When GetVibrateButtonFunction returns false, the vibrate button gets no tap handler and
        // only shows the Rumble preference through its color.
        if (GetVibrateButtonFunction())
        {
            AttatchAnimations(vibrateButton, () => { }, touchOffset);
        }

        vibrateButton.color = UserPrefs.Boolean["Rumble"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
        vibrateButton.SetAlpha(0);
        vibrateButton.hidden = true;
        vibrateButton.positionFromLeft(rowEnumerator.Current, columnEnumerator.Current);
        nextSlot();
        optionsList.AddLast(vibrateButton);
        destructables.AddLast(vibrateButton);

        // The column is passed as x and the row as y, and BuildEveryplayPrefButton places the
        // button with y first. The button therefore gets the same row-then-column order as the
        // other buttons.
        BuildEveryplayPrefButton(columnEnumerator.Current, rowEnumerator.Current);
        UpdateEveryplayButtonColor();
        everyplayPrefButton.SetAlpha(0);
        everyplayPrefButton.hidden = true;
        nextSlot();

        // The button is recolored whenever the face camera permission result arrives; CleanUp
        // removes this handler.
        Everyplay.FaceCamRecordingPermission += UpdateEveryplayButtonColor;

        fpsButton = _darkGui.AddBackgroundButton(0, 0, null, "black.png", false);

        AttatchAnimations(fpsButton, () =>
        {
            if (inputAllowed)
            {
                // Dismissing the dialog with the keep choice leaves the frame rate unchanged. High
                // sets a target of 40 and Low a target of 30.
                UserDialog.ShowDialog("FPS", "Select FPS (Frames-Per-Second) quality.", "Keep (Recommended)",
                    new DialogAction("High", () =>
                                                 {
                                                     Application.targetFrameRate = 40;
                                                 }),
                    new DialogAction("Low", () =>
                                                {
                                                    Application.targetFrameRate = 30;
                                                }));
            }
        }, touchOffset);
        fpsButton.setSize(64 * ScaleFactorToFit, 64 * ScaleFactorToFit);

        fpsButton.hidden = true;

        fpsButton.positionFromLeft(rowEnumerator.Current, columnEnumerator.Current);
        nextSlot();

        destructables.AddLast(fpsButton);

        fpsText = _font2.addTextInstance("fps", 0, 0, 1.8f * ScaleFactorToFit, -2, new Color(1f, 1f, 1f, 0f), UITextAlignMode.Center,
            UITextVerticalAlignMode.Middle);

        fpsText.parentUIObject = fpsButton;
        fpsText.positionFromCenter(_centerSideOffset, 0f);

        UIButton cloudSaveButton = BuildButton(_manager, "cloud.png");
        // Writes the preference and the progress flag together and recolors the button.
        // SetColorFormerAlpha keeps the button's current alpha, so a toggle does not undo the
        // panel fade.
        System.Action<bool> setCloudSave = (bool value) =>
        {
            UserPrefs.Boolean["CloudSave"] = value;
            GameProgress.cloudSave = value;
            if (value)
            {
                cloudSaveButton.SetColorFormerAlpha(Utility.UI_ENABLED_COLOR);
            }
            else
            {
                cloudSaveButton.SetColorFormerAlpha(Utility.UI_DISABLED_COLOR);
            }
        };
        AttatchAnimations(cloudSaveButton, () =>
        {
            setCloudSave(!UserPrefs.Boolean["CloudSave"]);
        }, touchOffset);
        // At build time, the color is assigned before SetAlpha(0), so the zero alpha set on the
        // next line is what remains.
        cloudSaveButton.color = UserPrefs.Boolean["CloudSave"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
        cloudSaveButton.SetAlpha(0);
        cloudSaveButton.positionFromLeft(rowEnumerator.Current, columnEnumerator.Current);
        nextSlot();
        optionsList.AddLast(cloudSaveButton);
        destructables.AddLast(cloudSaveButton);

        UIButton facebookButton = AttatchAnimations(BuildButton(_manager, _facebookButton), () =>
        {
            // The Go choice opens the profile in the native app when its URL scheme can be opened,
            // and in the web page otherwise.
            UserDialog.ShowDialog("Facebook", "Get the latest news about Crowman and Wolfboy on Facebook!",
                                  "Cancel", new DialogAction("Go", () =>
                                  {
                                      if(IPhoneUtility.CanOpenURL("fb:"))
                                      {
                                          Application.OpenURL("fb://profile/100000000000001");
                                      }
                                      else
                                      {
                                          Application.OpenURL("https://www.facebook.com/100000000000001");
                                      }
                                  }));
        }, touchOffset);
        facebookButton.hidden = true;
        facebookButton.SetAlpha(0);
        facebookButton.positionFromLeft(rowEnumerator.Current, columnEnumerator.Current);
        nextSlot();
        optionsList.AddLast(facebookButton);
        destructables.AddLast(facebookButton);

        UIButton twitterButton = AttatchAnimations(BuildButton(_manager, _twitterButton), () =>
        {
            // The Go choice tries two third-party client schemes, then the official app scheme, in
            // that order, and falls back to the web page.
            UserDialog.ShowDialog("Twitter", "Follow Crowman & Wolfboy on Twitter to get the latest news!",
                                  "Cancel", new DialogAction("Go", () =>
                                  {
                                      if(IPhoneUtility.CanOpenURL("twitterrific:"))
                                      {
                                          Application.OpenURL("twitterrific:///profile?screen_name=ExampleGameNews");
                                      }
                                      else if(IPhoneUtility.CanOpenURL("tweetbot:"))
                                      {
                                          Application.OpenURL("tweetbot://user_profile/ExampleGameNews");
                                      }
                                      else if (IPhoneUtility.CanOpenURL("twitter:"))
                                      {
                                          Application.OpenURL("twitter:///user?screen_name=ExampleGameNews");
                                      }
                                      else
                                      {
                                          Application.OpenURL("https://twitter.com/ExampleGameNews");
                                      }
                                  }));
        }, touchOffset);
        twitterButton.hidden = true;
        twitterButton.SetAlpha(0);
        twitterButton.positionFromLeft(rowEnumerator.Current, columnEnumerator.Current);
        nextSlot();
        optionsList.AddLast(twitterButton);
        destructables.AddLast(twitterButton);

        // Dark backing behind the options column. It is created fully transparent at the left
        // edge, and the Options setter fades it to 0.8 alpha.
        optionsback = _darkGui.AddCustomSprite(2, new Color(0, 0, 0, 0), UIxAnchor.Center, UIyAnchor.Center, "black.png", false);
        optionsback.setSize(Screen.width * 0.28f, Screen.height + 2);
        optionsback.positionFromLeft(0);

        // After this check, the flag is true whichever value it had before.
        if (!UserPrefs.Boolean["PromptForCloudSave"])
        {
            UserPrefs.Boolean["PromptForCloudSave"] = true;
        }

        // Hides the option widgets and attaches the callback that allows input again once the
        // first option fade completes.
        Options = false;
        state = ShowState.Primary;
    }

    /// <summary>
    /// Destroys this menu's widgets before it hands control to the mode select menu.
    /// </summary>
    void StartGame()
    {
        CleanUp();
        GoToMenu(_modeSelect);
    }

    /// <summary>
    /// Destroys every widget Load created and empties both lists, so a later Load starts from
    /// nothing.
    /// </summary>
    void CleanUp()
    {
        // Unsubscribes first, so a late permission result cannot recolor a destroyed button.
        Everyplay.FaceCamRecordingPermission -= UpdateEveryplayButtonColor;
        // The field is cleared directly, not through the Options setter, so no fade is started on
        // sprites that are about to be destroyed.
        _isOptionsOn = false;
        optionsback.destroy();
        creditsText.destroy();
        fpsText.destroy();

        foreach (UISprite button in destructables)
        {
            button.destroy();
        }

        startText.destroy();

        destructables.Clear();
        optionsList.Clear();

        if (startText != null)
        {
            startText.destroy();
        }
    }

    /// <summary>
    /// Creates the Everyplay preference button, with its sprite and color taken from the current
    /// preference, and registers it in both lists. Each tap destroys the button, moves the
    /// preference on and builds a new button at the old button's offsets, so the sprite always
    /// matches the new preference.
    /// </summary>
    void BuildEveryplayPrefButton(float x, float y)
    {
        everyplayPrefButton = BuildButton(_manager, SpriteNameForEveryplayPref);
        AttatchAnimations(everyplayPrefButton, () =>
        {
            // The old button is taken out of both lists before it is destroyed, so CleanUp and the
            // Options setter never touch it again.
            optionsList.Remove(everyplayPrefButton);
            destructables.Remove(everyplayPrefButton);
            everyplayPrefButton.destroy();
            if (Everyplay.IsSupported())
            {
                // Cycles Off, Game, Audio, Facecam and back to Off; any other stored value resets
                // to Off. In a non-debug build on a single-core device, Game goes straight back to
                // Off.
                switch (UserPrefs.String["Everyplay"])
                {
                    case "Off":
                        {
                            UserPrefs.String["Everyplay"] = "Game";
                        }
                        break;
                    case "Game":
                        {
                            if (!Debug.isDebugBuild && Everyplay.IsSingleCoreDevice())
                                UserPrefs.String["Everyplay"] = "Off";
                            else
                                UserPrefs.String["Everyplay"] = "Audio";
                        }
                        break;
                    case "Audio":
                        {
                            UserPrefs.String["Everyplay"] = "Facecam";
                        }
                        break;
                    default:
                        {
                            UserPrefs.String["Everyplay"] = "Off";
                        }
                        break;
                }
            }
            else
            {
                UserPrefs.String["Everyplay"] = "Off";
                UserDialog.ShowDialog("Everyplay", "Everyplay recording is not supported on this device", "Dismiss");
            }

            // Both recording modes that use the face camera ask for permission. The answer arrives
            // through the event that UpdateEveryplayButtonColor is subscribed to.
            switch(UserPrefs.String["Everyplay"])
            {
                case "Audio":
                case "Facecam":
                    Everyplay.FaceCamRequestRecordingPermission();
                    break;
            }

            // The field still points at the destroyed button here, so its anchor offsets place the
            // new button in the same slot.
            BuildEveryplayPrefButton(everyplayPrefButton.anchorInfo.OffsetX, everyplayPrefButton.anchorInfo.OffsetY);
        }, touchOffset);
        UpdateEveryplayButtonColor();
        // The row value is passed first and the column value second, which matches the order Load
        // uses for the other option buttons.
        everyplayPrefButton.positionFromLeft(y, x);
        optionsList.AddLast(everyplayPrefButton);
        destructables.AddLast(everyplayPrefButton);
    }

    /// <summary>
    /// Its result decides whether Load attaches a tap handler to the vibrate button; it returns
    /// false.
    /// </summary>
    bool GetVibrateButtonFunction()
    {
        return false;
    }

    /// <summary>
    /// Activates the object group of every purchase entry whose id is an active purchase, and
    /// returns true when at least one was activated.
    /// </summary>
    bool SearchPurchasableEnvironments()
    {
        bool found = false;
        foreach (PurchaseEnvironment e in purchaseGroups)
        {
            if (GameProgress.instance.IsPurchaseActive(e.id))
            {
                e.objectGroup.SetActive(true);
                found = true;
            }
        }

        return found;
    }

    /// <summary>
    /// Turns every background group off, then turns on the purchased groups if there are any.
    /// Otherwise it shows the environment of the first level not yet completed, or a random
    /// environment when every level is completed.
    /// </summary>
    public void UpdateBackground()
    {
        foreach (MenuEnvironment env in environmentGroups)
        {
            env.objectGroup.SetActive(false);
        }
        foreach (PurchaseEnvironment prenv in purchaseGroups)
        {
            prenv.objectGroup.SetActive(false);
        }

        if (!SearchPurchasableEnvironments())
        {
            int i;
            // Stops at the first level not yet completed. With levels [L0 completed, L1 not
            // completed], i ends at 1 and the environment of L1 is shown.
            for (i = 0; i < LevelMetadatas.Instance.levels.Length; i++)
            {
                if (!GameProgress.instance[LevelMetadatas.Instance.levels[i].name].completed)
                {
                    break;
                }
            }

            if (i == LevelMetadatas.Instance.levels.Length)
            {
                //We have finished the game! Choose a random background.
                IEnumerable<LevelEnvironment> envQuery = (from me in environmentGroups select me.environment).Distinct();
                // Distinct leaves each environment once, so an environment listed in several
                // entries is not more likely to be picked. Random.Range with int arguments
                // excludes the upper bound, so the index falls between 0 and count-1.
                ActiveEnvironment = envQuery.ElementAt(Random.Range(0, envQuery.Count()));
            }
            else
            {
                ActiveEnvironment = LevelMetadatas.Instance.levels[i].environment;
            }
        }
    }

    /// <summary>
    /// Hides the menu and slides a black credits tray in from the left over half a second. It then
    /// scrolls the credit texts up each frame until the last one reaches the top or GoBack clears
    /// creditsRolling. Afterwards it destroys everything it built and shows the menu again.
    /// </summary>
    IEnumerator RollCredits()
    {
        // Taps on menu buttons are blocked for the whole credits run, and the flag is only set
        // back to true once the credits end.
        inputAllowed = false;

        creditsRolling = true;
        int baseCreditsDepth = -2;

        if (Options)
        {
            Options = false;
        }

        foreach (UISprite obj in destructables)
        {
            obj.hidden = true;
        }

        startText.hidden = true;

        LinkedList<UISprite> creditDestructs = new LinkedList<UISprite>();
        LinkedList<UITextInstance> creditTexts = new LinkedList<UITextInstance>();

        // The dimmed background sits seven depth units above the tray, while the tray, the white
        // bar and the texts use the base depth or lower values below it.
        _darkGui.AddBackground(baseCreditsDepth + 7, 0.75f);

        // Invisible button over the right 65% of the screen, so a tap outside the tray goes back
        // and stops the credits.
        UIButton guiButton = new UIButton(_manager, new Rect(Screen.width * 0.35f, 0, Screen.width * 0.65f, Screen.height),
            baseCreditsDepth, UIUVRect.zero, UIUVRect.zero);

        guiButton.onTouchUpInside += (obj) =>
        {
            GoBack();
        };

        guiButton.positionFromLeft(0.3f);

        //We are going to want to layout our credits.. I mean fun
        Credits.LoadCredits();

        UISprite traySprite = _darkGui.AddCustomSprite(baseCreditsDepth, new Color(0, 0, 0, 1), "black.png", true);
        traySprite.setSize(Screen.width * 0.35f, Screen.height + 2);
        traySprite.positionFromLeft(0);

        UISprite whiteBar = _darkGui.AddCustomSprite(baseCreditsDepth - 1, new Color(1f, 1f, 1f), "white.png", true);
        whiteBar.setSize(Screen.width * 0.003f, Screen.height);
        whiteBar.parentUIObject = traySprite;
        whiteBar.positionFromRight(0);

        creditDestructs.AddLast(whiteBar);

        UIText wrapFont = new UIText(_commonManager, font2Name, font2Tex);
        wrapFont.wrapMode = UITextLineWrapMode.Pixels;
        wrapFont.lineWrapWidth = traySprite.width * buttonTapScale;
        wrapFont.lineSpacing *= 1.2f;
        // Credits are stacked from a quarter of the screen height downward. On an 800-pixel-tall
        // screen the first text sits at y -200, and if it is 40 units tall the next one sits at
        // -250.
        int yPos = Screen.height / 4;
        for (int i = 0; i < Credits.creditGroups.Length; i++)
        {
            Credits.Group thisGroup = Credits.creditGroups[i];
            // Underscores in a credit line become line breaks with spaces around them, and the
            // wrap width keeps each line inside the tray.
            UITextInstance text = wrapFont.addTextInstance(thisGroup.text.Replace("_", " \n "), 0, 0, thisGroup.size * ScaleFactorToFit, -2, thisGroup.color);
            text.depth = baseCreditsDepth - 2;
            // Parenting to the tray centers the text horizontally, and unparenting lets y be set
            // directly. Parenting again then makes the text move with the tray's slide-in.
            text.parentUIObject = traySprite;
            text.positionCenter();
            text.alignMode = UITextAlignMode.Center;
            text.verticalAlignMode = UITextVerticalAlignMode.Top;
            text.parentUIObject = null;
            text.position = new Vector3(text.xPos, -yPos, text.position.z);
            yPos += (int)(text.height + 10);
            text.parentUIObject = traySprite;
            creditTexts.AddLast(text);
        }

        UITextInstance version = wrapFont.addTextInstance("Version: " + Utility.Version, 0, 0, 0.6f * ScaleFactorToFit, -2, Color.white);
        version.depth = baseCreditsDepth - 2;
        version.parentUIObject = traySprite;
        version.positionCenter();
        version.alignMode = UITextAlignMode.Center;
        version.verticalAlignMode = UITextVerticalAlignMode.Top;
        version.parentUIObject = null;
        version.position = new Vector3(version.xPos, -yPos, version.position.z);
        version.parentUIObject = traySprite;
        creditTexts.AddLast(version);

        // Default upward scroll speed, scaled to the screen the same way as the text sizes.
        float speed = 50 * ScaleFactorToFit;

        UITextInstance firstText = creditTexts.First.Value;

        // Limit for scrolling back: once the first credit is below three quarters of the screen
        // height, downward scrolling stops.
        float textYCheck = -Screen.height * 0.75f;
        

        // The slider spans twice the tray's height, and dragging it sets the scroll speed.
        UISlider slider = new UISlider(_manager, new Rect(0, 0, traySprite.width, traySprite.height * 2), baseCreditsDepth,
            UIUVRect.zero, traySprite, UISliderLayout.Vertical, false);
        slider.continuous = true;
        slider.fingerPosModifier = 2f;
        slider.onChange += (sender, value) =>
        {
            if (value >= 0)
            {
                // Maps the slider value to a speed: 0 gives -250, 0.5 gives 0 and 1 gives +250,
                // each multiplied by ScaleFactorToFit. Negative values scroll back down, up to the
                // limit in textYCheck.
                speed = (value * 500f - 250f) * ScaleFactorToFit;
                if (speed < 0 && firstText.yPos < textYCheck)
                {
                    speed = 0;
                }
            }
        };

        bool animateDone = false;
        // The tray's laid-out position is saved, the tray is moved off the left edge, and it is
        // then tweened back to that saved position.
        Vector3 animateTarget = traySprite.position;
        traySprite.positionFromLeft(-0.35f);
        traySprite.positionTo(0.5f, animateTarget).onComplete += () =>
        {
            animateDone = true;
        };

        // Scrolling starts only after the slide-in tween reports that it is complete.
        while (!animateDone) { yield return null; }
            
        UITextInstance lastText = creditTexts.Last.Value;

        while (creditsRolling)
        {
            foreach (UITextInstance text in creditTexts)
            {
                // Texts start below the top of the screen at negative y, so a positive speed moves
                // them up toward 0.
                text.position = new Vector3(text.xPos, text.yPos + (speed * Time.deltaTime), text.position.z);
            }

            // STOP autoscrolling if we reach the first credit, prevents looking lost on the menu
            if (speed < 0 && firstText.yPos < textYCheck)
            {
                speed = 0;
            }

            // The credits end on their own once the last text, the version line, reaches the top.
            // Otherwise the loop waits one frame and scrolls again.
            if (lastText.yPos >= 0)
            { 
                creditsRolling = false;
            }
            else
            {
                yield return null;
            }
        }

        inputAllowed = true;
        guiButton.destroy();
        slider.destroy();
        // Clears the dark GUI sprites the credits added, including the background and the tray;
        // the white bar and the texts are destroyed from their own lists.
        _darkGui.ClearSprites();
        foreach (UISprite sprite in creditDestructs)
        { 
            sprite.destroy(); 
        }
        foreach (UITextInstance text in creditTexts)
        { 
            text.destroy(); 
        }

        // Every menu widget is restored, then the closed options panel hides its buttons again and
        // back on the start screen quits.
        foreach (UISprite obj in destructables)
        {
            obj.hidden = false;
        }
        startText.hidden = false;
        Options = false;
        state = ShowState.Primary;
    }

    /// <summary>
    /// The unused bool parameter lets this method subscribe to the face camera permission event,
    /// which supplies the result as a bool.
    /// </summary>
    void UpdateEveryplayButtonColor(bool granted = true)
    {
        everyplayPrefButton.SetColorFormerAlpha(ColorForEveryplayPref);
    }

    /// <summary>
    /// Off is shown disabled, and Audio and Facecam are shown enabled only when face camera
    /// recording permission has been granted. Any other value, such as Game, is shown enabled.
    /// </summary>
    static Color ColorForEveryplayPref
    {
        get
        {
            switch (UserPrefs.String["Everyplay"])
            {
                case "Off":
                    {
                        return Utility.UI_DISABLED_COLOR;
                    }
                case "Audio":
                case "Facecam":
                    {
                        return Everyplay.FaceCamIsRecordingPermissionGranted() ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
                    }
                default:
                    return Utility.UI_ENABLED_COLOR;
            }
        }
    }

    /// <summary>
    /// Facecam and Audio have their own icons; every other value, Off and Game included, uses the
    /// logo sprite.
    /// </summary>
    static string SpriteNameForEveryplayPref
    {
        get
        {
            switch (UserPrefs.String["Everyplay"])
            {
                case "Facecam":
                    return "icon-facecam.png";
                case "Audio":
                    return "icon-audio.png";
                default:
                    return "everyplay-logo.png";
            }
        }
    }
}
