/*
 * Spawns whenever the level's traveled distance passes a threshold, then sets the next threshold a
 * random distance ahead.
 */
using UnityEngine;

public class SpaceSpawnerController : SpawnerController
{
    public float minWait = 1;
    public float maxWait = 5;

    private double distanceOfNextSpawn;
    private SpaceLevel _level;

    protected override void Awake()
    {
        base.Awake();
        _level = GameObject.FindWithTag("Level").GetComponent<SpaceLevel>();
        distanceOfNextSpawn = 0;
    }

    public void Update()
    {
        if(_level.DistanceTraveled > distanceOfNextSpawn)
        {
            spawner.Spawn();
            // minWait and maxWait are distances here: at 1200 traveled, a roll of 3.2 means the
            // next spawn comes after 1203.2.
            distanceOfNextSpawn = _level.DistanceTraveled + Random.Range(minWait, maxWait);
        }
    }
}
