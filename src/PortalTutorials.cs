/*
 * Runs a tutorial at the start of a falling level that has not been completed. With pausing
 * disabled, it spawns sample obstacles and forcefield pickups between floating captions, then
 * starts the level logic. Every frame, camera saturation blends from initialSaturation toward full
 * colour as level progress rises.
 */
using UnityEngine;
using System.Collections;

public class PortalTutorials : MonoBehaviour {

	public int obstaclesToSpawn = 3;
	public int pickupsToSpawn = 3;
	public BreakawayGameplaySpawnController obstaclesSpawner;
	public Spawner pickupsSpawner;
	public int forcefieldIndex = 0;

	public string mobileControls = "Tilt to move";
	public string standaloneControls = "Left or Right to move";

	public float initialSaturation = 0f;
	
	private FallingGUI gui;
	private FallingLevel level;
	private DesaturateEffect desaturate;

	protected void Awake()
	{

		gui = GetComponent<FallingGUI>();
		level = GetComponent<FallingLevel>();
		
		// Subscribes only when the current scene has no progress record or is not completed.
		// Otherwise the tutorial never runs.
		if(!GameProgress.instance.ContainsLevel(Application.loadedLevelName) || !GameProgress.instance[Application.loadedLevelName].completed)
			level.Started += StartTutorials;
		
		desaturate = Camera.main.GetComponent<DesaturateEffect>();

	}
	
	protected void Update()
	{
		
		// For example, initialSaturation 0 and Progress 0.5 give saturation 0.5. Lerp clamps
		// Progress to the range 0 to 1.
		desaturate.saturation = Mathf.Lerp(initialSaturation, 1f, level.Progress);

	}

	protected void StartTutorials()
	{
		
		StartCoroutine(OpeningTutorials());

	}

	private IEnumerator OpeningTutorials()
	{

		yield return null; // let gui stuff run first

		gui.Pausable = false;

		yield return gui.FloatText("Hey, where are you going?\n" + standaloneControls);
	
		for (int i = 0 ; i < obstaclesToSpawn ; ++i)
		{
			obstaclesSpawner.Spawn();
		}
		
		obstaclesSpawner.ResetSpawners();
		
		yield return gui.FloatText("avoid Random Junk");

		for (int i = 0 ; i < pickupsToSpawn ; ++i)
		{
			pickupsSpawner.SpawnObject(forcefieldIndex);
		}
		
		yield return gui.FloatText("Bubbles are your friend");
		
		gui.Pausable = true;
		level.BeginLevelLogic();
	}
	
}
