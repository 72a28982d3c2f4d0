/*
 * Once the level distance passes the threshold, spawner.Spawn is called and the next threshold is
 * set a random minWait–maxWait distance units ahead. Because the threshold starts at 0, the first
 * spawn happens as soon as any distance has been covered.
 */
using UnityEngine;

public class FallingSpawnerController : SpawnerController
{
	public float minWait = 1;
	public float maxWait = 5;

	private double distanceOfNextSpawn;
    private FallingLevel _level;

	protected override void Awake()
	{
			base.Awake();

	        _level = GameObject.FindWithTag("Level").GetComponent<FallingLevel>();
			distanceOfNextSpawn = 0;
	}

	public void Update()
    {
        if (_level.distance > distanceOfNextSpawn)
        {
            spawner.Spawn();
            distanceOfNextSpawn = _level.distance + Random.Range(minWait, maxWait);
        }
    }
}
