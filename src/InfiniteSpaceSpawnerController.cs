using UnityEngine;

/// <summary>
/// Infinite space spawner controller. Spawns again once the level
/// has travelled far enough since the last spawn.
/// </summary>
public class InfiniteSpaceSpawnerController : SpawnerController
{
    /// <summary>
    /// The range of distance to wait when not spawning.
    /// </summary>
    public float minWait = 1f, maxWait = 5f;
    
    // do the next spawn at a certain distance.
    // this is used because the level speed may change.
    // once this distance is passed, it is time to spawn the next group.
    private double distanceOfNextSpawn;
    
    private InfiniteSpace _level;
    
    protected override void Awake() {
        base.Awake();
        _level = GameObject.FindWithTag("Level").GetComponent<InfiniteSpace>();
        // Starting at zero means the first spawn happens as soon as any distance has been
        // travelled.
        distanceOfNextSpawn = 0;
    }
    
    public void Update() {
        // The trigger uses distance rather than time, so faster travel spawns more often per
        // second.
        if (_level.DistanceTraveled > distanceOfNextSpawn) {
            spawner.Spawn();
            
            // set up the distance to spawn again
            distanceOfNextSpawn = _level.DistanceTraveled + Random.Range(minWait, maxWait);
        }
    }
}
