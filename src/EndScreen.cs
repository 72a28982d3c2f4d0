/*
 * End-of-level panel. Show activates it, fills the level and environment labels for the loaded
 * scene, and enables Continue only if progress marks that level completed. GoToMainMenu and
 * ReplayLevel revert GameProgress and leave through LoadingScene, while GoToNextLevel moves on
 * only for a completed level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class EndScreen: MonoBehaviour
{
    public Selectable firstSelected;
    public Text environmentNameLabel;
    public Text levelNameLabel;
    public Button continueButton;

    public string EnvironmentName
    {
        get
        {
            return environmentNameLabel.text;
        }
        set
        {
            environmentNameLabel.text = value;
        }
    }

    public string LevelName
    {
        get
        {
            return levelNameLabel.text;
        }
        set
        {
            levelNameLabel.text = value;
        }
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        LevelName = LevelManager.LookupLevel(Application.loadedLevelName).FriendlyNameOrName;
        EnvironmentName = FriendlyEnvironmentNames.Instance[LevelManager.LookupLevel(Application.loadedLevelName).environment];
        // ContainsLevel is checked first, so the indexer runs only for a level that has recorded
        // progress.
        continueButton.interactable = GameProgress.instance.ContainsLevel(Application.loadedLevelName) && GameProgress.instance[Application.loadedLevelName].completed;
        if (firstSelected)
            firstSelected.Select();
    }

    public void GoToMainMenu()
    {
        // Restores the preferred landscape orientation before the menu loads.
        Screen.orientation = ScreenRotationManager.preferredLandscape;
        GameProgress.Revert();
        LoadingScene.Load();
    }

    public void ReplayLevel()
    {
        FlurryWrapper.EndTimedEvent(PauseMenu.analyticsFullPlayEventName);
        GameProgress.Revert();
        LoadingScene.Load(Application.loadedLevelName);
    }

    public void GoToNextLevel()
    {
        if (GameProgress.instance[Application.loadedLevelName].completed)
        {
            PurchaseUtil.LoadNextGateOrLevel();
        }
    }
}
