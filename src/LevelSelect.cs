/*
 * Builds the level-select menu. On Awake it creates one toggle button per distinct environment
 * found in LevelMetadatas, subscribes each button's Chosen event to SwitchToEnvironment and
 * chooses the first button, which fills the level container with one button per level of that
 * environment. m_Levels holds the level buttons currently shown and is cleared before each
 * rebuild. m_MostRecentEnvironment and m_BuiltOnce skip the rebuild when the same environment is
 * chosen again. Each level button gets a background, its playability and explicit navigation: up
 * to its environment button, and sideways between unlocked levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelect : MenuScreen {

    public GameObject levelPrefab;
    public GameObject environmentPrefab;

    public RectTransform levelButtonContainer;
    public ScrollRect scrollLevels;
    public RectTransform environmentButtonContainer;

    public Sprite defaultLevelBackground;
    public EnvironmentSpriteAssociation[] levelBackgrounds;
    public StringSpriteAssociation[] LevelBackOverrides;

    public Sprite defaultEnvironmentPicure;
    public Sprite UnknownEnvironmentPicture;
    public EnvironmentSpriteAssociation[] EnvironmentBackgrounds;

    readonly List<LevelSelectLevel> m_Levels = new List<LevelSelectLevel>();
    List<LevelSelectEnvironment> m_Environments = new List<LevelSelectEnvironment>();

    Coroutine m_LevelBuilder;

    LevelEnvironment m_MostRecentEnvironment;
    bool m_BuiltOnce = false;

    public void SwitchToEnvironment(LevelEnvironment environment) {

        // The m_BuiltOnce check forces the first call to build, even if environment equals
        // whatever m_MostRecentEnvironment holds before any build.
        if (!m_BuiltOnce || m_MostRecentEnvironment != environment) {
            ClearAllLevels();

            // BuildLevels never yields before its end, so StartCoroutine runs the whole build,
            // including selecting the first level, before returning.
            m_LevelBuilder = StartCoroutine(BuildLevels(environment));
            m_MostRecentEnvironment = environment;

            m_BuiltOnce = true;
        }

    }

    protected override void Awake() {
        base.Awake();

        // One button per distinct environment; BuildEnvironment also ignores an environment
        // already present in m_Environments.
        foreach (var e in LevelMetadatas.Instance.levels.Select(l => l.environment).Distinct()) {
            BuildEnvironment(e);
        }

        if (0 < m_Environments.Count) {
            // Choosing the first environment turns its toggle on and, through the Chosen
            // subscription made in BuildEnvironment, builds its levels.
            m_Environments[0].OnChosen();
        }
    }

    protected override void OnDisable() {
        base.OnDisable();

        if (m_LevelBuilder != null) {
            StopCoroutine(m_LevelBuilder);
        }
    }

    private void BuildEnvironment(LevelEnvironment e) {
        if (m_Environments.All(lse => lse.Environment != e)) {
            GameObject go = Instantiate(environmentPrefab);
            go.transform.SetParent(environmentButtonContainer, false);

            // The first environment button created becomes the menu's inherited DefaultSelection.
            if (null == DefaultSelection) {
                DefaultSelection = go.GetComponent<Selectable>();
            }

            LevelSelectEnvironment environmentButton = go.GetComponent<LevelSelectEnvironment>();
            environmentButton.Environment = e;
            environmentButton.Text = FriendlyEnvironmentNames.Instance[e];
            environmentButton.Chosen += SwitchToEnvironment;

            bool interactable = LevelUtility.CheckEnvironmentUnlocked(e);
            environmentButton.Interactable = interactable;

            if (interactable) {
                EnvironmentSpriteAssociation[] pictures = EnvironmentBackgrounds.Where(esa => esa.Environment == e).ToArray();

                // A picture is used only when exactly one association matches; zero or several
                // matches fall back to defaultEnvironmentPicure.
                environmentButton.PictureSprite = 1 == pictures.Length ? pictures[0].Sprite : defaultEnvironmentPicure;

                environmentButton.Progress = LevelUtility.CalculateEnvironmentProgress(e);

            } else {
                // Locked environments show UnknownEnvironmentPicture and get no progress value.
                environmentButton.PictureSprite = UnknownEnvironmentPicture;
            }

            m_Environments.Add(environmentButton);
        }
    }

    private void ClearAllLevels() {
        foreach (var level in this.m_Levels) {
            // Destroy takes effect at the end of the frame, so the old buttons exist briefly, but
            // the list is emptied at once so BuildLevel's duplicate check starts fresh.
            Destroy(level.gameObject);
        }
        this.m_Levels.Clear();
    }

    void BuildLevel(string levelName) {

        if (m_Levels.All(lsl => lsl.LevelName != levelName)) {
            LevelDetails deets = LevelManager.LookupLevel(levelName);

            GameObject go = Instantiate(levelPrefab);
            go.transform.SetParent(levelButtonContainer, false);


            LevelSelectLevel lsl = go.GetComponent<LevelSelectLevel>();
            lsl.LevelName = levelName;

            // Background precedence: a per-level override when exactly one matches the name, else
            // the environment background when exactly one matches, else defaultLevelBackground; a
            // matched association with no sprite also uses the default. For example, two overrides
            // with the same level name are both ignored and the environment lookup decides.
            StringSpriteAssociation[] overrides = LevelBackOverrides.Where(ssa => ssa.String == levelName).ToArray();
            if (1 == overrides.Length) {
                StringSpriteAssociation assoc = overrides[0];
                lsl.background.sprite = assoc.Sprite ? assoc.Sprite : defaultLevelBackground;
            } else {
                EnvironmentSpriteAssociation[] backgrounds = levelBackgrounds.Where(esa => esa.Environment == deets.environment).ToArray();
                if (1 == backgrounds.Length) {
                    EnvironmentSpriteAssociation assoc = backgrounds[0];
                    lsl.background.sprite = assoc.Sprite ? assoc.Sprite : defaultLevelBackground;
                } else {
                    lsl.background.sprite = defaultLevelBackground;
                }
            }

            Button b = go.GetComponent<Button>();
            b.interactable = LevelUtility.CheckLevelPlayable(levelName);

            // Up always leads to the button of this level's environment; Single needs exactly one
            // such button, which the duplicate check in BuildEnvironment provides for environments
            // built in Awake.
            Navigation nav = new Navigation {
                mode = Navigation.Mode.Explicit,
                selectOnUp =  m_Environments.Single(e => e.Environment == LevelManager.LookupLevel(levelName).environment)
                                            .GetComponent<Selectable>()
            };

            // Only playable levels join the left/right chain: a new playable button links left to
            // the last playable one built so far, and that one links right to it, so locked
            // buttons are skipped.
            if (b.interactable) {
                LevelSelectLevel[] unlocked = m_Levels.Where(level => level.GetComponent<Selectable>().interactable).ToArray();

                if (0 < unlocked.Length) {
                    LevelSelectLevel lastUnlocked = unlocked[unlocked.Length - 1];
                    Button lastButton = lastUnlocked.GetComponent<Button>();

                    nav.selectOnLeft = lastButton;

                    // Navigation is a struct, so it is copied, changed and assigned back for the
                    // change to apply.
                    Navigation lastNav = lastButton.navigation;
                    lastNav.selectOnRight = b;
                    lastButton.navigation = lastNav;
                }
            }

            b.navigation = nav;

            m_Levels.Add(lsl);
        }

    }

    IEnumerator BuildLevels(LevelEnvironment environment) {
        foreach (var details in LevelMetadatas.Instance.levels.Where(level => level.environment == environment)) {
            BuildLevel(details.name);
        }

        // Requires at least one level in the environment, since the first built button is
        // selected.
        m_Levels[0].GetComponent<Selectable>().Select();

        yield break;
    }
}
