/*
 * Spawners sit on a ring. Each attempt collects the spawners whose becomeAvailableAt the level
 * distance has reached, and spawns the pending entry at one of them. It then picks the next entry
 * and pushes the chosen spawner and its neighbours further ahead, so that spawns keep a minimum
 * spacing in both distance and ring position. OrganizeSpawners spaces the child spawners evenly
 * around the circle.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallingSpawnController : BreakawayGameplaySpawnController
{
	private FallingLevel level;

	protected override float Progress { get { return this.level.Progress; } }

	private List<int> allowedSpawnerIndicies;

	protected override void Awake()
	{
		base.Awake();

		this.level = GameObject.FindWithTag( "Level" ).GetComponent<FallingLevel>();

		this.allowedSpawnerIndicies = new List<int>();
	}

	protected override void AttemptSpawn()
	{
		for ( int i = 0; i < this.spawners.Count; i++ )
		{
			if ( this.spawners[i].becomeAvailableAt <= this.level.distance )
			{
				this.allowedSpawnerIndicies.Add( i );
				this.spawners[i].spawningAllowed = true;
			}
		}

		// A spawn happens only when next.size is 1, or when exactly one spawner is allowed and
		// next.size is at most 1. Otherwise next is kept for a later attempt.
		if ( this.allowedSpawnerIndicies.Count >= this.next.size )
		{
			int chosenIndex = -1;
			if ( this.allowedSpawnerIndicies.Count == 1 )
				chosenIndex = this.allowedSpawnerIndicies[0];
			else if ( this.next.size == 1 )
				chosenIndex = this.allowedSpawnerIndicies[Random.Range( 0, this.allowedSpawnerIndicies.Count )];

			if ( -1 != chosenIndex )
			{
				// Spawn current
				this.spawners[chosenIndex].Spawn( this.next.prefab, 0, 0);

				// Find the next one
				this.next = this.PickSpawnData();

				float distance = ( this.distanceBetweenCollisionAreas
				                   * Mathf.Lerp( this.beginingSpacing, this.endingSpacing, this.Progress ) );

				for ( int i = 0; i < this.spawners.Count; i++ )
				{
					int larger  = Mathf.Max( i, chosenIndex ),
					    smaller = Mathf.Min( i, chosenIndex );

					int difference = larger - smaller;

					// This is the ring distance: with 8 spawners, i 7 and chosen 0, the difference
					// 7 exceeds 4, so it counts as 8 − 7 + 0 = 1 step.
					float angularDifference = ( difference <= this.spawners.Count / 2
					                            ? difference
						                        : ( this.spawners.Count - larger + smaller ) )
						                      * this.distanceBetweenCollisionAreas;

					if ( angularDifference < distance )
					{
						// This is Pythagoras over distance and ring offset. With distance 300 and
						// offset 100, the spawner waits until level distance + √80000 ≈ 283; the
						// chosen spawner itself waits the full 300.
						float spawnDistance = this.level.distance + Mathf.Sqrt( distance * distance
						                                                        - angularDifference * angularDifference );

						// Availability is only ever pushed later, never pulled earlier.
						if ( spawnDistance > this.spawners[i].becomeAvailableAt )
						{
							this.spawners[i].becomeAvailableAt = spawnDistance;
							this.spawners[i].spawningAllowed = false;
						}
					}
				}
			}
		}

		this.allowedSpawnerIndicies.Clear();
	}

	[ContextMenu("Organize Spawners")]
	public void OrganizeSpawners()
	{
		BreakawayGameplaySpawner[] spawners = GetComponentsInChildren<BreakawayGameplaySpawner>();
		// For example, 8 spawners are placed 45° apart, running clockwise because of the negative
		// z angle.
		float offset = 360f / spawners.Length;
		for ( int i = 0; i < spawners.Length; i++ )
			spawners[i].transform.localEulerAngles = new Vector3( 0, 0, -i * offset );
	}
}
