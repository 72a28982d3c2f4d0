/*
 * Runs one space race level from countdown to finish, paced by distance rather than time. Start
 * hooks the spaceship's death, boost, velocity and health events, freezes controls and this
 * component's Update, then after one frame a 3-2-1-0 countdown unlocks controls and calls
 * BeginLevel unless a CountdownFinished handler exists. LevelState turns Update on, which
 * accumulates DistanceTraveled from the ship's vertical speed, and uses that distance to switch
 * spawners and start the ending that calls Win. Health changes clear the star flags WinDetails
 * reports, and LoseDetails stops all coroutines so the ending cannot follow a loss.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SpaceHUD))]
public class SpaceLevel : Level
{
    public const float starsMultiplier = 0.4f;
    public const float hazeMultiplier = 0.16f;

    private const float endFadeDelay = 3;
    private const float endFadeDuration = 1;

    public Texture boostStars;
    public OTFilledSprite stars;
    public OTFilledSprite haze;
    public SpaceSpawnController meteorsSpawner;
    public SpaceSpawnerController powerupSpawner;
    public Transform nebulaSpawner;
    public GameObject endCapPrefab;

    public float length = 250;
    public float raceBottomDistance = 3000;
    public float levelScale = 0.01f;
    public string infiniteSpacePurchase = "InfiniteSpaceMode";
    public float DistanceTraveled { get; private set; }
    /// <summary>
    /// Fraction of the level covered, clamped to 0..1: with length 250, a distance of 125 gives 0.5
    /// and anything past 250 gives 1.
    /// </summary>
    public float Progress
    {
        get
        {
            return Mathf.Clamp01(DistanceTraveled / length);
        }
    }

    public event LevelEvent CountdownFinished;
   
    private Texture _regularStars;
    /// <summary>
    /// Swaps the star texture between the boost and regular images; the texture offset is read
    /// before and written back after Refill so the scroll position carries across the swap.
    /// </summary>
    private bool MotionBlur
    {
        set
        {
            Vector2 offset = stars.renderer.material.mainTextureOffset;
            stars.image = value ? boostStars : _regularStars;
            stars.Refill();
            stars.renderer.material.mainTextureOffset = offset;
        }
    }
    private SpaceHUD _hud;
    private Spaceship _spaceship;
    private SpaceshipControls _controls;
    private SpaceDarkness darkness;

    private GenericSoundScript sfx;

    private SpaceProgress progressDetail;
    protected override LevelProgressDetail ProgressDetail
    {
        get
        {
            return progressDetail;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Keeps the screen from dimming during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Captured here so MotionBlur can restore the regular stars after a boost.
        _regularStars = stars.image;
        DistanceTraveled = 0;
        _hud = GetComponent<SpaceHUD>();
        _spaceship = GameObject.FindWithTag("Player").GetComponent<Spaceship>();
        _controls = _spaceship.GetComponent<SpaceshipControls>();
        darkness = GameObject.FindWithTag("TheDarkness").GetComponent<SpaceDarkness>();
        sfx = GetComponent<GenericSoundScript>();
        progressDetail = new SpaceProgress();
        // All three star flags start true and are only ever cleared by the health handler in
        // Start.
        progressDetail.oneStar = true;
        progressDetail.twoStars = true;
        progressDetail.threeStars = true;
    }

    protected override void SaveWinDetails()
    {
        // Once stored, Start sets the HUD's infiniteTip to false on later plays.
        GameProgress.instance.AddPurchase(infiniteSpacePurchase, true);
    }

    protected override void LoseDetails()
    {
        // Stops LevelState, so the ending and Win can no longer run after a loss.
        StopAllCoroutines();
        MotionBlur = false;
        Destroy(meteorsSpawner.gameObject);
        Destroy(nebulaSpawner.gameObject);

        FlurryWrapper.EndTimedEvent(PauseMenu.analyticsFullPlayEventName, new Dictionary<string, string>() { { "Result", "Lose" } });
    }

    protected override void WinDetails(bool playMusic)
    {
        // Reports the highest flag still set; since health drops clear three, then two, then one,
        // a ship ending on 1 health reports 1.
        int stars = progressDetail.threeStars ? 3 : progressDetail.twoStars ? 2 : progressDetail.oneStar ? 1 : 0;

        FlurryWrapper.EndTimedEvent(
            PauseMenu.analyticsFullPlayEventName,
            new Dictionary<string, string>() { 
                { "Result", "Win" },
                {"Stars", stars.ToString()}
            }
        );
        Everyplay.SetMetadata("stars", stars);
    }

    protected override void CheckForPurchases()
    { }

    protected void Start()
    {
        // The tip shows only while the win purchase has not been stored.
        _hud.infiniteTip = !GameProgress.instance.IsPurchaseStored(infiniteSpacePurchase);
        _spaceship.Death += Lose;
        _spaceship.OnBoostStarted += () => { MotionBlur = true; };
        _spaceship.OnBoostEnded += () => { MotionBlur = false; };
        _spaceship.VelocityChanged += ApplyVelocityChange;
        // Nested checks clear flags cumulatively: health 2 clears three stars, health 0 clears all
        // three. Nothing sets them back if health later rises.
        _spaceship.HealthChanged += delegate(int delta)
        {
            if (_spaceship.Health < 3)
            {
                progressDetail.threeStars = false;
                if (_spaceship.Health < 2)
                {
                    progressDetail.twoStars = false;
                    if (_spaceship.Health < 1)
                        progressDetail.oneStar = false;
                }
            }
        };

        UpdateStarsSpeed();
        _controls.enabled = false;
        powerupSpawner.enabled = false;
        StartCoroutine(DelayStart());
        // Keeps Update from counting distance until LevelState enables it after the countdown.
        enabled = false;
    }

    protected void Update()
    {
        DistanceTraveled += _spaceship.Velocity.y * Time.deltaTime;
        // Remaining distance scaled by 0.01: length 250 and 50 traveled show 2.
        _hud.CountdownDistance = Mathf.RoundToInt((length - DistanceTraveled) * 0.01f);
        // Equals 1 when the darkness is level with the ship and falls to 0 at raceBottomDistance
        // behind: 1500 of 3000 shows 0.5.
        _hud.RaceDarknessProgress = -darkness.DistanceBehind / raceBottomDistance + 1;
    }

    public void BeginLevel()
    {
        // Recording starts unless the Everyplay preference is exactly "Off".
        if (UserPrefs.String["Everyplay"] != "Off")
        {
            Everyplay.StartRecording();
        }
        StartCoroutine(LevelState());
    }

    void UpdateStarsSpeed()
    {
        // Both layers scroll in proportion to ship velocity, the haze slower for depth: velocity
        // (0,10) with levelScale 0.01 gives stars 0.04 and haze 0.016.
        stars.scrollSpeed = _spaceship.Velocity * starsMultiplier * levelScale;
        haze.scrollSpeed = _spaceship.Velocity * hazeMultiplier * levelScale;
    }

    public void ApplyVelocityChange(Vector2 delta)
    {
        UpdateStarsSpeed();
    }

    IEnumerator DelayStart()
    {
        yield return null;
        _hud.Pausable = false;
        OpenLevel();
    }

    void OpenLevel()
    {
        // WaitForSeconds uses scaled time, so the countdown would stall with a zero time scale.
        Time.timeScale = 1;
        StartCoroutine(LevelOpening());
    }

    IEnumerator LevelOpening()
    {
        _hud.LetterBox();
        int count = 3;
        // Counts 3, 2, 1, 0, so the countdown lasts about four seconds, with a popup and sound per
        // step.
        while (count >= 0)
        {
            _hud.PopupText(count.ToString());
            sfx.PlayGenericSound(count.ToString());
            yield return new WaitForSeconds(1);
            count--;
        }
        _controls.enabled = true;
        _hud.UnLetterBox();
        // A subscriber takes over starting the level; without one BeginLevel runs directly.
        if (CountdownFinished != null)
            CountdownFinished();
        else
            BeginLevel();
        _hud.Pausable = true;
    }

    IEnumerator LevelState()
    {
        enabled = true;
        _hud.CountdownVisible = true;
        GameObject darknessGO = GameObject.FindWithTag("TheDarkness");
        darknessGO.GetComponent<SpaceDarkness>().enabled = true;
        // Spawners wait until 1000 units in; with length 10000 spawning runs from 1000 until
        // meteors and nebulae stop at 8000.
        while (DistanceTraveled < 1000)
        {
            yield return null;
        }
        meteorsSpawner.enabled = true;
        powerupSpawner.enabled = true;
        nebulaSpawner.gameObject.SetActive(true);
        double stopSpawningDistance = length - 2000;
        while (DistanceTraveled < stopSpawningDistance)
        {
            yield return null;
        }
        meteorsSpawner.gameObject.SetActive(false);
        nebulaSpawner.gameObject.SetActive(false);
        while (DistanceTraveled < length)
        {
            yield return null;
        }
        enabled = false;

        _controls.enabled = false;
        _spaceship.TargetHorizontalVelocity = 0;
        _spaceship.StopBoost();
        // The darkness can no longer touch the ship during the ending, and its speed is halved.
        darknessGO.collider.enabled = false;
        darkness.GetComponent<ConstantMovement>().targetVelocity.y /= 2;

        _hud.CountdownVisible = false;
        _hud.UIVisible = false;
        _hud.Pausable = false;

        sfx.PlayGenericSound("Destination");
        _hud.ShowTip("Approaching\nDestination", 3);
        yield return new WaitForSeconds(1);

        OTSprite endCapSprite = Instantiate(endCapPrefab).GetComponent<OTSprite>();
        // The end cap starts one sprite height above the top of the view and slides down to the
        // top edge over 4 seconds, the same time the ship takes to move to the end.
        endCapSprite.position = new Vector2(0, OT.view.worldRect.yMax + endCapSprite.size.y);
        OTActionController ac = new OTActionController(endCapSprite, endCapSprite.name + "-move");
        ac.Add("move-down", new OTActionMove(endCapSprite.position, new Vector2(0, OT.view.worldRect.yMax), 4f, OTEasing.Linear));
        endCapSprite.AddController(ac);
        ac.Run("move-down");

        _spaceship.MoveToEnd(4);
        // With the earlier one-second wait the fade begins 4 seconds into the ending, as the slide
        // finishes.
        yield return new WaitForSeconds(3);
        yield return _hud.FadeScreen(1);

        sfx.PlayGenericSound("End");
        Destroy(darknessGO);
        Destroy(endCapSprite.gameObject);
        Win(true, 0);
    }
}
