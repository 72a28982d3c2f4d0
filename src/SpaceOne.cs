/*
 * Scripts the first space level. An opening cinematic scatters random clouds across the view,
 * fades in haze after seven seconds, and destroys the atmosphere and clouds five seconds later. If
 * the level was not completed, the end of the countdown starts a tutorial. It shows power-ups and
 * a warning, then starts the level with the tutorial meteor set before switching back to the
 * regular set saved in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpaceOne : MonoBehaviour {

	public int cloudCount = 0;
	public GameObject[] cloudPrefabs;
	public Transform atmosphere;
	public Transform haze;

	public GameObject tutorialMeteorPrefab;
	public BreakawayGameplaySpawner tutorialMeteorSpawner;
	public GameObject[] powerupPrefabs;

	public SpaceSpawnController spawner;
	public BreakawayGameplaySpawnController.SpawnData[] tutorialMeteors;
	
	private SpaceLevel level;
	private SpaceHUD hud;

	private BreakawayGameplaySpawnController.SpawnData[] regularMeteors;
	private GenericSoundScript sfx;

	protected void Awake(){

		level = GetComponent<SpaceLevel>();
		hud = GetComponent<SpaceHUD>();

		// Saved before TutorialState overwrites spawner.spawnDatas, so the regular set can be
		// restored later.
		regularMeteors = spawner.spawnDatas;
		
		sfx = GetComponent<GenericSoundScript>();

	}

	protected void Start(){

		if(!GameProgress.instance.ContainsLevel(Application.loadedLevelName) || !GameProgress.instance[Application.loadedLevelName].completed)
			level.CountdownFinished += BeginTutorial;

		StartCoroutine(SpaceOneOpeningCinematic());
	}

	private IEnumerator SpaceOneOpeningCinematic(){

		atmosphere.GetComponent<OTSprite>().enabled = false;

		// Each cloud gets an x within half the pixel-perfect width either side of zero. For
		// example, a width of 960 gives x between -480 and 480. The other coordinates come from
		// the prefab.
		float max = OT.view.pixelPerfectResolution.x / 2f;
		float min = -max;

		ICollection<GameObject> clouds = new LinkedList<GameObject>();

		if(cloudPrefabs.Length > 0){

			int currentCloudCount = 0;
			while(currentCloudCount < cloudCount){

				int cloudIndex = Random.Range(0, cloudPrefabs.Length);
				GameObject cloud = Instantiate(cloudPrefabs[cloudIndex]);
				
				Vector3 cloudPosition = cloud.transform.position;
				cloudPosition.x = Random.Range(min, max);
				cloud.transform.position = cloudPosition;
				
				clouds.Add(cloud);

				++currentCloudCount;
			}

		}

		yield return new WaitForSeconds(7f);

		OTFilledSprite hazeSprite = haze.GetComponent<OTFilledSprite>();
		new OTTween(hazeSprite, 5f).Tween("alpha", 1);

		yield return new WaitForSeconds(5f);
		
		Destroy(atmosphere.gameObject);

		foreach(GameObject go in clouds){
			Destroy(go);
		}

		clouds.Clear();
	}

	private void BeginTutorial()
	{

		// Unsubscribes so a later CountdownFinished does not start the tutorial again.
		level.CountdownFinished -= BeginTutorial;
		StartCoroutine(TutorialState());

	}

	private IEnumerator TutorialState(){

		yield return new WaitForSeconds(2f);

		sfx.PlayGenericSound("Power Ups");
		hud.ShowTip("Collect\nPOWER UPS", 3f);

		foreach(GameObject go in powerupPrefabs){

			tutorialMeteorSpawner.Spawn(go, 0f, 0f);
			yield return new WaitForSeconds(2f);

		}

		yield return new WaitForSeconds(2f);

		sfx.PlayGenericSound("Warning");

		yield return hud.ShowTip("WARNING !", 3f);

		spawner.spawnDatas = tutorialMeteors;
		spawner.enabled = true;

		level.BeginLevel();
		sfx.PlayGenericSound("Asteroids");

		yield return hud.ShowTip("Entering Asteroid Belt", 3f);

		// The regular meteors return only after the three-second tip has finished.
		spawner.spawnDatas = regularMeteors;
	}
}
