/*
 * Base class that caches this object's Spawner component in Awake for subclasses.
 */
using UnityEngine;

[RequireComponent(typeof(Spawner))]
public abstract class SpawnerController : MonoBehaviour {
	protected Spawner spawner;
	
	protected virtual void Awake() {
		spawner = GetComponent<Spawner>();
	}
}
