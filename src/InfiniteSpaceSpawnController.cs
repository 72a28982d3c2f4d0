using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks which lane spawner fires next so that obstacles keep a minimum spacing, both along the
/// track and across lanes, which leaves a free path.
/// </summary>
public class InfiniteSpaceSpawnController : BreakawayGameplaySpawnController
{    
    private InfiniteSpace level;
    
    // This is a list used as a temporary array when
    // computing which spawner to spawn.
    // To avoid constantly creating new lists, 
    // this is stowed away in here.
    private List<int> allowedSpawnerIndicies;

    protected override float Progress {
        get {
            return level.Progress;
        }
    }

    protected virtual float DistanceTraveled {
        get {
            return level.DistanceTraveled;
        }
    }
    
    /// <summary>
    /// The level lookup relies on a GameObject tagged "Level" that carries an InfiniteSpace
    /// component, and it throws during Awake if there is none.
    /// </summary>
    protected override void Awake() {
        // Call the base awake method to
        // initialize cached variables.
        base.Awake();
        
        // Cache the instance of the level for easy access.
        level = GameObject.FindWithTag("Level").GetComponent<InfiniteSpace>();
        allowedSpawnerIndicies = new List<int>();
    }
    
    protected override void AttemptSpawn() {
        // First, compute which spawners are allowed to spawn.
        for (int i = 0; i < spawners.Count; i++) {
            // A spawner can spawn once the distance threshold has been passed.
            if (spawners[i].becomeAvailableAt <= DistanceTraveled) {
                // Setting spawning allowed is only done
                // when adding a spawner index.
                allowedSpawnerIndicies.Add(i);
                spawners[i].spawningAllowed = true;
            }
        }
        
        // If we have enough spawners to be allowed to spawn...
        if (allowedSpawnerIndicies.Count >= next.size) {
            // -1 means no spawner fits this frame. The pending spawn stays in next and is tried
            // again on the next attempt.
            int index = -1;
            float xOffset = 0.0f;
            
            // if there is only one allowed spawner, simply spawn on that spawner
            if (allowedSpawnerIndicies.Count == 1) {
                index = allowedSpawnerIndicies[0];
                
            } 
            // if you're spawning one object and there's multiple available, 
            // pick one randomly.
            else if (next.size == 1) {
                // Random.Range with int arguments excludes the upper bound, so i is always a valid
                // index into the list.
                int i = Random.Range(0, allowedSpawnerIndicies.Count);
                index = allowedSpawnerIndicies[i];
            }
            // If we're spawning an even-numbered object and more than one spawn is available, 
            // we have to find a column to place them in
            else if (next.size % 2 == 0) {
                // Offset the x-position by half the distance between 
                // collision areas.
                xOffset = 0.5f;
                
                // Remove all spawners that can't spawn. 
                // In this case, all spawners left to the right and left must be allowed.
                int[] weed = allowedSpawnerIndicies.ToArray();
                allowedSpawnerIndicies.Clear();
                foreach (int n in weed) {
                    bool able = true;
                    // For size 4, a runs 0 and 1, which checks lanes n-1, n, n+1 and n+2. Lanes
                    // past either edge count as allowed, so wide objects may hang off the side.
                    for (int a = 0; able && a < (next.size / 2); a++) {
                        // spawningAllowed is only set true by the first loop of this call, so it
                        // reflects the current distance threshold. It is never reset to false here
                        // for lanes whose threshold has not been reached yet.
                        able = ((n - a < 0) ? true : spawners[n - a].spawningAllowed) &&
                               ((n + a + 1 >= spawners.Count) ? true : spawners[n + a + 1].spawningAllowed);
                    }
                    
                    if (able) {
                        allowedSpawnerIndicies.Add(n);
                    }
                }
                
                // if there's at least one, select it.
                if (allowedSpawnerIndicies.Count > 0) {
                    int i = Random.Range(0, allowedSpawnerIndicies.Count);
                    index = allowedSpawnerIndicies[i];
                }
                
            } else {
                // Remove all spawners that can't spawn. 
                // In this case, all spawners left to the right and left must be allowed.
                int[] weed = allowedSpawnerIndicies.ToArray();
                allowedSpawnerIndicies.Clear();
                foreach (int n in weed) {
                    bool able = true;
                    
                    // If the obstacle is 1 wide, we have to 
                    // SKIP checking if (n - 0) could spawn,
                    // because this causes us to range from 
                    // (n) -> (n), where all slots already
                    // should have spawning allowed.
                    for (int a = 1; able && a <= (next.size / 2); a++) {
                        
                        // For each left and right, ensure they're allowed to spawn.
                        able = ((n - a < 0) ? true : spawners[n - a].spawningAllowed) &&
                               ((n + a >= spawners.Count) ? true : spawners[n + a].spawningAllowed);
                    }
                    
                    if (able) {
                        allowedSpawnerIndicies.Add(n);
                    }
                }
                
                // if there's at least one, select it.
                if (allowedSpawnerIndicies.Count > 0) {
                    int i = Random.Range(0, allowedSpawnerIndicies.Count);
                    index = allowedSpawnerIndicies[i];
                }
            }
            
            // The spacing pass only runs after a real spawn, so a failed attempt leaves every
            // lane's threshold unchanged.
            if (index != -1) {
                // do the spawn
                spawners[index].Spawn(next.prefab, xOffset * distanceBetweenCollisionAreas, 0);
                
                // prepare the next spawn.
                next = PickSpawnData();
                
                // Get the distance needed for an object to be able to pass.
                // Everything's computed in terms of half distances
                // so the halving concerns are taken care of automatically.
                float neededDistance = distanceBetweenCollisionAreas * 
                    Mathf.Lerp(beginingSpacing, endingSpacing, Progress);
                
                // Negate all spawners that can no longer meet the needed spawning distance.
                for (int i = 0; i < spawners.Count; i++) {
                    
                    // the unique aspect: if (n != m), and the types of objects 
                    // are the same, we must take the x distance into account.
                    // This allows us to do more things,
                    // such as double the spacing for adjacent columns with obstacles.
                    float xDistance = (index - i + xOffset) * distanceBetweenCollisionAreas;
                    // xDistance is signed and is not absolute. Lanes left of the spawn get a
                    // positive value, and every lane to the right ends up below neededDistance.
                    if (xDistance < neededDistance) {
                        // This treats the spacing as a circle of radius neededDistance around the
                        // spawn. For example, with needed 3 and x 1.8, a lane is blocked for
                        // another sqrt(9 - 3.24) = 2.4 of distance.
                        float recomputedStopDistance = 
                            DistanceTraveled + Mathf.Sqrt(neededDistance * neededDistance - xDistance * xDistance);
                        
                        // If this value is HIGHER than the current one,
                        // apply it.
                        if (recomputedStopDistance > spawners[i].becomeAvailableAt) {
                            // Thresholds only ever move forward, so a later, nearer spawn can
                            // never shorten an earlier block.
                            spawners[i].becomeAvailableAt = recomputedStopDistance;
                            
                            // Map setting spawning variable to spawnability automatically.
                            spawners[i].spawningAllowed = false;
                        }
                    }
                }
            }
        }
        
        // Now that we're done, clear the lists to avoid any side-effects.
        allowedSpawnerIndicies.Clear();
    }
    
    /// <summary>
    /// This is an editor helper that spaces the child spawners one lane apart, centred on zero. The
    /// integer halving sends an even count one lane further left. For example, with 4 spawners the
    /// lanes sit at -2, -1, 0 and 1.
    /// </summary>
    [ContextMenu("Organize Spawners")]
    public void OrganizeSpawners() {
        BreakawayGameplaySpawner[] theSpawners = GetComponentsInChildren<BreakawayGameplaySpawner>();
        for (int i = 0; i < theSpawners.Length; i++) {
            Vector3 position = theSpawners[i].transform.position;
            position.x = distanceBetweenCollisionAreas * (i - theSpawners.Length / 2);
            theSpawners[i].transform.position = position;
        }
    }
}
