/*
 * Ends the Flurry session through FlurryWrapper when the app pauses or quits, and starts one again
 * on resume, surviving scene loads.
 */
using UnityEngine;


public class FlurryAndroidHelper : MonoBehaviour {
    void Awake () {
    	DontDestroyOnLoad(this);
    }

	void OnApplicationPause(bool pause) {
        if (pause) {
            FlurryWrapper.EndSession();
        }
        else {
            FlurryWrapper.StartSession(string.Empty);
        }
    }

    void OnApplicationQuit()
    {
        FlurryWrapper.EndSession();
    }
}
