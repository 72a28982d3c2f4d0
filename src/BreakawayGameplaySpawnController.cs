/*
 * Base for spawn controllers that pick weighted random spawn data and leave placing it to
 * subclasses through AttemptSpawn. It gathers its child spawners and starts disabled. Update,
 * which tries to spawn every frame, therefore runs only after something enables the controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public abstract class BreakawayGameplaySpawnController : MonoBehaviour
{
	[System.Serializable]
	public class SpawnData
	{
		public string name;
		public GameObject prefab;
		public float chance = 1;
		public int size = 1;
	}
	
	public SpawnData[] spawnDatas;
	protected IList<BreakawayGameplaySpawner> spawners;
	
	public float beginingSpacing = 5;
	public float endingSpacing = 4;
	public float distanceBetweenCollisionAreas = 150;

	protected SpawnData next;

	protected abstract float Progress {get;}
	
	protected virtual void Awake()
	{
		spawners = GetComponentsInChildren<BreakawayGameplaySpawner>();
		enabled = false;
	}

  // Use this for initialization
	protected void Start()
	{
		if(next == null)
		{
			next = PickSpawnData();
		}
	}

	protected void Update()
	{
		AttemptSpawn();
	}

	public void ResetSpawners()
	{
		foreach(BreakawayGameplaySpawner spawner in spawners)
		{
			spawner.Reset();
		}
	}

	protected SpawnData PickSpawnData()
	{
		if(spawnDatas.Length > 0)
		{
			float totalChance = 0;
			foreach(SpawnData spawnData in spawnDatas)
			{
				totalChance += spawnData.chance;
			}
			
			// Weighted pick: with chances 1, 2, 1 and a roll of 2.5, the loop passes index 0
			// leaving 1.5, then stops at index 1. The last entry is the fallback, and an empty
			// array gives null.
			float remaining = UnityEngine.Random.Range(0, totalChance);
			
			int i = 0;
			for(; i < spawnDatas.Length - 1 && remaining > spawnDatas[i].chance; remaining -= spawnDatas[i].chance, i++)
			{
			}
			
			return spawnDatas[i];
		}
		else
		{
			return null;
		}
	}
	
	public void Spawn()
	{
		if(next == null)
		{
			next = PickSpawnData();
		}
		
		AttemptSpawn();
	}
	
	protected abstract void AttemptSpawn();
}
