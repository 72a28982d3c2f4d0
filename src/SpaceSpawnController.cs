using UnityEngine;

/// <summary>
/// The meteor lane spawner of story space levels: the infinite-space spawner, measured by the
/// SpaceLevel's distance and progress.
/// </summary>
public class SpaceSpawnController : InfiniteSpaceSpawnController
{
    private SpaceLevel spaceLevel;

    protected override float Progress {
        get {
            return spaceLevel.Progress;
        }
    }

    protected override float DistanceTraveled {
        get {
            return spaceLevel.DistanceTraveled;
        }
    }

    protected override void Awake() {
        base.Awake();
        spaceLevel = GameObject.FindWithTag("Level").GetComponent<SpaceLevel>();
    }
}
