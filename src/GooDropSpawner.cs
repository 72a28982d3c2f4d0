/*
 * Spawns a goo drop at this object's x and y as a child of the spawner, first at once and then
 * after each random delay between minTimer and maxTimer seconds, for as long as the spawner lives.
 */
using UnityEngine;
using System.Collections;

public class GooDropSpawner : MonoBehaviour
{
    public GameObject gooDropPrefab; 
    public float minTimer = 1.0f, maxTimer = 2.0f;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(Spawn());   
    }

    IEnumerator Spawn()
    {
        while(true)
        {
            GameObject drop = Instantiate(gooDropPrefab);
            drop.transform.parent = transform;
            // Takes x and y from the spawner but keeps the drop's own z.
            drop.transform.position = new Vector3(transform.position.x, transform.position.y, drop.transform.position.z);

            yield return new WaitForSeconds(Random.Range(minTimer, maxTimer));
        }
    }
}
