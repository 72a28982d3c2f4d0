/*
 * A title-screen menu runs start-up work. Start calls Load, which fills in default preferences,
 * sets up analytics, ads, recording, frame rate, screen and Steam stats, and then launches three
 * loading coroutines. Each coroutine raises taskCount when it starts and lowers it when it
 * finishes. When taskCount reaches zero, Update grants purchases and items earned by completed
 * levels, then calls LoadingScene.Load. Going back from this menu quits the application.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using Steamworks;

public class TitleTasks : MenuBase
{
    /// <summary>
    /// This counts load coroutines still running. Any new loader must raise it and lower it in
    /// pairs, or Update will move on too early or never move on.
    /// </summary>
    public int taskCount = 0;

    protected override void Awake()
    {
        base.Awake();
        
        // This keeps the component enabled so that Update keeps polling taskCount.
        enabled = true;
    }
	
	public override void Load()
	{
        FlurryWrapper.SetDebugLogEnabled(Debug.isDebugBuild);

        Advertisement.allowPrecache = true;
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", Debug.isDebugBuild);

        // Each default is written only when its key is missing, so stored choices stay. Fullscreen
        // and Music default to on, and Rumble and both cloud options default to off.
        if( !UserPrefs.HasKey( "Fullscreen" ) )
        {
            UserPrefs.Boolean[ "Fullscreen" ] = true;
        }
        
        if( !UserPrefs.HasKey( "Music" ) )
        {
            UserPrefs.Boolean[ "Music" ] = true;
        }
        
        if( !UserPrefs.HasKey( "Rumble" ) )
        {
            UserPrefs.Boolean[ "Rumble" ] = false;
        }

        if( !UserPrefs.HasKey( "ReviewedVersion" ) )
        {
            UserPrefs.String[ "ReviewedVersion" ] = string.Empty;
        }
        
        if( !UserPrefs.HasKey( "MinutesSinceReviewPrompt" ) )
        {
            UserPrefs.Float[ "MinutesSinceReviewPrompt" ] = 0;
        }

        if( !UserPrefs.HasKey( "CloudSave" ) )
        {
            UserPrefs.Boolean[ "CloudSave" ] = false;
        }

        if( !UserPrefs.HasKey( "PromptForCloudSave" ) )
        {
            UserPrefs.Boolean[ "PromptForCloudSave" ] = false;
        }

        // Where recording is not supported, the mode is set to "Off" on every launch. Where it is
        // supported, the Facecam and Audio modes ask for permission at start-up.
        if (Everyplay.IsSupported())
        {
            if( !UserPrefs.HasKey( "Everyplay" ) )
            {
                UserPrefs.String[ "Everyplay" ] = "Game";
            }

            if (UserPrefs.String[ "Everyplay" ] == "Facecam" || UserPrefs.String[ "Everyplay" ] == "Audio")
            {
                Everyplay.FaceCamRequestRecordingPermission();
            }
        }
        else 
        {
            UserPrefs.String[ "Everyplay" ] = "Off";
        }

        // The object search stops debug builds from creating a second FrameCounter when the title
        // is loaded again.
        if( Debug.isDebugBuild && FindObjectOfType( typeof( FrameCounter ) ) == null )
        {
            new GameObject( "FrameCounter" ).AddComponent< FrameCounter >();
        }

        Application.targetFrameRate = 60;

        Screen.fullScreen = UserPrefs.Boolean[ "Fullscreen" ];
        Screen.showCursor = false;

        // Stats are requested only when the Steamworks helper is initialized and the user is
        // logged on. Otherwise the case is only logged.
        if( SteamworksHelper.Instance.Initialized && SteamUser.BLoggedOn() )
        {
            SteamUserStats.RequestCurrentStats();
        }
        else
        {
            Debug.Log( "Steamworks is not initialized or user is not logged in" );

        }

        // The ratios scale the layout against the base resolution. For example, a screen 1920 wide
        // over a base of 960 gives 2.
        MenuBase.WidthRatio = Screen.width / MenuBase.baseScreenWidth;
        MenuBase.HeightRatio = Screen.height / MenuBase.baseScreenHeight;

        // These GameProgress settings are set before the load coroutines start.
        GameProgress.cloudSave = UserPrefs.Boolean[ "CloudSave" ];
        GameProgress.persistentDataPath = Application.persistentDataPath;

        StartCoroutine( LoadLevelMetadata() );
        StartCoroutine( LoadPurchasableData() );
        StartCoroutine( LoadSurvivalTips() );
    }
    
    protected override void GoBack()
    {
        Application.Quit();
    }
    
    protected override void Update()
    {
        base.Update();

        // Start runs Load before the first Update, and each loader raises taskCount before its
        // first yield. So the count is above zero while any load is still pending.
        if( this.taskCount == 0 )
        {
            // Completing S-1 unlocks InfiniteSpaceMode. Each completed cut scene grants the hidden
            // item named by its level.
            if( GameProgress.instance.ContainsLevel( "S-1" ) && GameProgress.instance[ "S-1" ].completed )
            {
                GameProgress.instance.AddPurchase( "InfiniteSpaceMode", true );
            }

            if( GameProgress.instance.ContainsLevel( "cutScene1" ) && GameProgress.instance[ "cutScene1" ].completed )
            {
                GameProgress.instance.AddCollectedItem( LevelManager.LookupLevel( "cutScene1" ).hiddenItemName, true );
            }

            if( GameProgress.instance.ContainsLevel( "cutScene2" ) && GameProgress.instance[ "cutScene2" ].completed )
            {
                GameProgress.instance.AddCollectedItem( LevelManager.LookupLevel( "cutScene2" ).hiddenItemName, true );
            }

            LoadingScene.Load();
        }
    }

    protected void Start()
    {
        Load();
    }

    protected IEnumerator LoadLevelMetadata()
    {
        this.taskCount++;
        
        // All this work is synchronous, so the raise and lower happen before the yield break and
        // never hold up Update.
        Debug.Log( LevelMetadatas.Instance.levels.Length + " levels in story." );
        
        this.taskCount--;
        yield break;
    }

	protected IEnumerator LoadPurchasableData()
	{
        this.taskCount++;
        // Yielding on the inner coroutine waits for it to finish before taskCount is lowered.
        yield return this.StartCoroutine( PurchasableData.InstanceFromDefaultPath() );
        this.taskCount--;
	}

	protected IEnumerator LoadSurvivalTips()
	{
        this.taskCount++;
        yield return this.StartCoroutine( SurvivalTips.InstanceFromDefaultPath() );
        this.taskCount--;
	}
}
