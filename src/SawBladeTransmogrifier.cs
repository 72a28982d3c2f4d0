/*
 * Holds a single prefab reference set in the inspector; also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SawBladeTransmogrifier : MonoBehaviour {
	public GameObject properPrefab;
}
