/*
 * Plays a cutscene movie on a RawImage, with its sound track routed through the attached
 * AudioSource. The level finishes when the movie's duration elapses, or earlier when a player who
 * has already completed this level skips it. Finishing marks the level completed, grants its
 * hidden collection item if it has one, saves, checks achievements and loads the next gate or
 * level.
 */
using System.Collections;
using InControl;
using UnityEngine;
using UnityEngine.UI;

[UnityEngine.RequireComponent(typeof(AudioSource))]
[UnityEngine.RequireComponent(typeof(Button))]
[UnityEngine.RequireComponent(typeof(RawImage))]
public class Cutscene : UnityEngine.MonoBehaviour
{
    protected void Awake()
    {
        // Removes every MusicHandler object in the scene, so their music does not play over the
        // cutscene's audio.
        foreach (MusicHandler music in FindObjectsOfType<MusicHandler>())
            Destroy(music.gameObject);
    }
    // Use this for initialization
    protected void Start()
    {
        FlurryWrapper.LogEvent("Play " + Application.loadedLevelName);

        RawImage image = GetComponent<RawImage>();
        // The image's texture must be a MovieTexture, because the cast throws otherwise.
        MovieTexture movie = (MovieTexture) image.texture;
        AudioSource audio = GetComponent<AudioSource>();
        audio.clip = movie.audioClip;
        movie.Play();
        audio.Play();

        StartCoroutine(DelayComplete(movie.duration));

        // The skip button stays interactable only when progress already holds this level marked
        // completed, so a first viewing cannot be skipped.
        if (!(GameProgress.instance.ContainsLevel(Application.loadedLevelName) &&
              GameProgress.instance[Application.loadedLevelName].completed))
            GetComponent<Button>().interactable = false;
    }

    protected virtual void Update()
    {
        if (GameProgress.instance.ContainsLevel(Application.loadedLevelName) &&
            GameProgress.instance[Application.loadedLevelName].completed)
        {
            if (InputManager.ActiveDevice.Action4.WasPressed)
                Complete();
            else if (Input.GetKeyDown(KeyCode.Escape))
                Complete();
        }
    }

    private IEnumerator DelayComplete(float time)
    {
        yield return new WaitForSeconds(time);

        Complete();
    }

    public void Complete()
    {
        GameProgress.instance.EnsureLevel(LevelManager.LookupLevel(Application.loadedLevelName));
        GameProgress.instance[Application.loadedLevelName].completed = true;
        LevelHidden level = LevelManager.LookupLevel(Application.loadedLevelName).hidden;

        if (level == LevelHidden.Collection)
        {
            GameProgress.instance.AddCollectedItem(
                LevelManager.LookupLevel(Application.loadedLevelName).hiddenItemName, true);
        }
        GameProgress.instance.Save();

        AchievementData.CheckAchievements();

        PurchaseUtil.LoadNextGateOrLevel();
    }
}
