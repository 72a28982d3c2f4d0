/*
 * Displays one level button. Its label shows LevelName, and RefreshContent sets playability and,
 * by level type, the label and three extra icons, which are full white when achieved in
 * GameProgress and faded otherwise. LoadLevel hands the name to PurchaseUtil.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LevelSelectLevel : MonoBehaviour {

    public Text label;

    [SerializeField]
    string levelName = "1-1";
    public string LevelName {
        get { return levelName; }
        set {
            levelName = value;
            label.text = levelName;
        }
    }

    public Image background;

    public const float UNACHIEVED_EXTRA_OPACITY = 0.3f;

    /// <summary>
    /// Image color tints the sprite, so this keeps the sprite's colors at 30% opacity.
    /// </summary>
    public static readonly Color UNACHIEVED_EXTRA_COLOR = new Color(1f, 1f, 1f, UNACHIEVED_EXTRA_OPACITY);

    public Image firstExtra;

    public Image secondExtra;

    public Image thirdExtra;


    Button m_button;

    protected virtual void Awake() {
        m_button = GetComponent<Button>();
    }

    protected virtual void OnEnable() {
        RefreshContent();
    }

    /// <summary>
    /// When the button is instantiated active, Awake and OnEnable run inside Instantiate before
    /// LevelSelect assigns LevelName, so OnEnable refreshes with the serialized name; Start runs
    /// later and refreshes with the assigned one.
    /// </summary>
    protected virtual void Start() {
        RefreshContent();
    }

    public void LoadLevel() {
        PurchaseUtil.LoadGateOrLevel(LevelName);
    }

    void RefreshExtras(LevelProgressDetail progress) {

        // All three icons are reactivated first, since the default case in RefreshContent may have
        // hidden them.
        firstExtra.gameObject.SetActive(true);
        secondExtra.gameObject.SetActive(true);
        thirdExtra.gameObject.SetActive(true);

        firstExtra.color = progress.FirstPoint? Color.white : UNACHIEVED_EXTRA_COLOR;
        secondExtra.color = progress.SecondPoint? Color.white : UNACHIEVED_EXTRA_COLOR;
        thirdExtra.color = progress.ThirdPoint? Color.white : UNACHIEVED_EXTRA_COLOR;

    }

    void RefreshContent() {
        m_button.interactable = LevelUtility.CheckLevelPlayable(LevelName);

        switch (LevelManager.LookupLevel(LevelName).type) {
            case LevelType.Platform:
                label.gameObject.SetActive(true);

                if (GameProgress.instance.ContainsLevel(LevelName)) {
                    RefreshExtras(GameProgress.instance[LevelName].detail);
                } else {
                    // A level with no saved progress is shown with an UnknownProgress detail.
                    RefreshExtras(new UnknownProgress());
                }

                break;

            case LevelType.Space:
            case LevelType.Fall:
                label.gameObject.SetActive(false);

                if (GameProgress.instance.ContainsLevel(LevelName)) {
                    RefreshExtras(GameProgress.instance[LevelName].detail);
                } else {
                    RefreshExtras(new UnknownProgress());
                }

                break;
            // Other level types show neither label nor extras.
            default:
                label.gameObject.SetActive(false);

                firstExtra.gameObject.SetActive(false);
                secondExtra.gameObject.SetActive(false);
                thirdExtra.gameObject.SetActive(false);

                break;
        }
    }
}
