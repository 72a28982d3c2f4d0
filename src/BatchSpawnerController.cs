/*
 * Spawns count objects through the spawner once at Start; a count of zero or below spawns nothing.
 */
using UnityEngine;

public class BatchSpawnerController : SpawnerController {

    [Tooltip("Number of objects to spawn")]
    public int count = 1;

    protected void Start() {
        for (int c = count; c > 0; c--) spawner.Spawn();
    }

}
