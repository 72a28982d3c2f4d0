/*
 * Spawns once at Start, then every interval seconds while enabled.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Spawner))]
public class TimedSpawnerController : SpawnerController {
	private WaitForSeconds waiter = null;
	public float interval = 2f;
	
	protected override void Awake() {
		base.Awake();
		// Built once in Awake, so later changes to interval are not picked up.
		waiter = new WaitForSeconds(interval);
	}
	
	protected void Start() {
		StartCoroutine(Intervalometer());
	}
	
	private IEnumerator Intervalometer() {
		while (enabled) {
			spawner.Spawn();
			yield return waiter;
		}
	}
}
