using UnityEngine;
using Steamworks;

public class SteamworksHelper:MonoBehaviour {
	
	#region INT_KEYS
	/// <summary>
	/// Passed to RestartAppIfNecessary and must be set to the game's Steam app id.
	/// </summary>
	private const int APP_ID = 0;
	#endregion
	
	private static SteamworksHelper instance;
	/// <summary>
	/// Lazily creates a helper GameObject when none exists yet. Its Awake then registers it as the
	/// instance.
	/// </summary>
	public static SteamworksHelper Instance {
		get {
			if (instance == null) {
				GameObject steamGO = new GameObject("Steamworks Helper");
				instance = steamGO.AddComponent<SteamworksHelper>();
			}
			return instance;
		} 
	}

	#region FIELDS
	SteamAPIWarningMessageHook_t warningMessageHook;
	public bool Initialized {get; private set;}
	#endregion
	
	#region UNITY CALLBACKS
	
	protected virtual void Awake () {
		
		if (instance) {
			// There should only be exactly 1 Steamworks Helper. When manually placed into the level, this will ditch the manually placed one.
			Destroy(gameObject); 
		} else {
			instance = this; // more specifically, this will be the Instance.
			DontDestroyOnLoad(gameObject);	// The Steamworks helper should be persistent and not destroyed when levels are changed.
			
            // These functions check that the version of the Steamworks.NET code matches the version of the native Steamworks binaries.
			if (!Packsize.Test()) {
				Debug.LogError("Packsize test failure. Wrong version of Steamworks.NET for this platform", this);
			}

			if (!DllCheck.Test()) {
				Debug.LogError("Dll check failed. At least one Steamworks binaries are wrong version.", this);
			}

            // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
            // local Steam client and also launches this game again. 

			try {
                // When this returns true, Steam is relaunching the game, so this instance quits
                // instead of initializing.
                if (SteamAPI.RestartAppIfNecessary(new AppId_t(APP_ID))) {
					Application.Quit();
				} else {
					Initialized = SteamAPI.Init();
					if (!Initialized) {
						Debug.LogError("Steamworks failed to initialize.");
					}
				}
			} catch (System.DllNotFoundException e) {
                // We catch this exception here as it will be the first time we use our wrapper. This means it can't locate
                // CSteamworks.Dll (Windows), libsteam_api (OS X or Linux).
				Debug.LogError("Steamworks library not found. " + e, this);
				Application.Quit();
			}
        }
    }

    protected virtual void OnEnable () {
        if(null == instance) {
            instance = this;
        }

        // This can happen if you have a Steamworks Helper in your first Scene and you then click
        // File->New Scene. When the Scene closes OnDisable would be called before Awake for the new Helper has been called.
        // This results in the Steam System still being powered on despite the helper having closed.
        if (Initialized && warningMessageHook == null) {
			// The delegate is kept in a field so it is not garbage collected while native code
			// still holds the hook.
			warningMessageHook = (severity, debugText) => { Debug.LogWarning(debugText.ToString()); };
			SteamClient.SetWarningMessageHook(warningMessageHook);
        }
    }

	protected virtual void Update () {
		if (Initialized) {
			// Steam callbacks are only delivered while RunCallbacks is pumped every frame.
			SteamAPI.RunCallbacks();
		}
	}
	
	protected virtual void OnDestroy () {
		if (this == instance) { // If we're deconstructing within some other system than the initializer system, probably best not to Deinitialize Steamworks.
			instance = null;
			if (Initialized) {
				SteamAPI.Shutdown();
			}
		}
	}
	#endregion
}
