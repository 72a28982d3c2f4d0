/*
 * Shows frames per second in a label near the bottom-left corner, kept as a single instance across
 * scene loads. Update counts frames within each whole second of real time and publishes the count
 * when the second changes, and OnGUI draws the last published count.
 */
using UnityEngine;

public class FrameCounter : MonoBehaviour {
    static FrameCounter instance;
    /// <summary>
    /// The static initializer reads Screen.height only once, which is why OnLevelWasLoaded rebuilds
    /// this rectangle.
    /// </summary>
    private static Rect LabelPosition = new Rect(10, Screen.height - 20, 100, 20);

    private int frameCount;
    private int lastSecond;
    private int thisSecond;

    public int LastFrameCount {
        get;
        private set;
    }

    protected void OnLevelWasLoaded() {
        // Need to do this in case the current resolution has changed.
        LabelPosition = new Rect(10, Screen.height - 20, 100, 20);
    }

    protected void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else {
            Destroy(gameObject);
        }
    }

    protected void Start() {
        lastSecond = (int)Time.realtimeSinceStartup;
    }

    protected void Update() {
        thisSecond = (int)Time.realtimeSinceStartup;
        // For example, frames counted while the truncated time reads 5 are published once it reads
        // 6, and the frame that crosses over counts toward the new second.
        if (thisSecond != lastSecond) {
            LastFrameCount = frameCount;
            frameCount = 0;
            lastSecond = thisSecond;
        }
        ++frameCount;
    }

    protected void OnGUI() {
        GUI.Label(LabelPosition, string.Format("FPS: {0}", LastFrameCount));
    }

    protected void OnDestroy() {
        if (instance == this) {
            instance = null;
        }
    }
}
