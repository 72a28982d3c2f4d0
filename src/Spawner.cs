/*
 * Spawns one prefab picked by weighted chance, placed at a random point in a rectangle centred on
 * this object and keeping its z. Spawn does the pick and SpawnObject does the placing, so
 * SpawnObject can also be called directly with a known index.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{

    public bool randomRotation;
    public PrefabInfo[] objects;
    /// <summary>
    /// Full width and height of the spawn rectangle, which is drawn as a blue gizmo; zero always
    /// spawns at this object's position.
    /// </summary>
    public Vector2 area = Vector2.zero;

    [Tooltip("Set spawned object parent to parent of this object")]
    public bool reparent;

    [System.Serializable]
    public class PrefabInfo
    {
        public GameObject prefab;
        public float chance;
        public string name = string.Empty;
    }

    private Transform _transform;

    void Awake()
    {
        _transform = GetComponent<Transform>();
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(transform.position, area);
    }
    public void Spawn()
    {
        if (objects.Length == 1)
        {
            SpawnObject(0);
        }
        else if (objects.Length > 0)
        {
            var sum = 0f;
            foreach (var o in objects)
            {
                sum += o.chance;
            }

            float diceRoll = Random.value * sum;

            var index = 0;
                // Walks the cumulative weights: with chances 1 and 3, sum 4, a roll of 2.5 passes
                // the first entry (2.5 > 1, leaving 1.5) and stops at index 1.
                while (index < objects.Length && diceRoll > objects[index].chance)
                {
                    diceRoll -= objects[index].chance;
                    index++;
                }

            SpawnObject(index);
        }
    }

    public void SpawnObject(int index)
    {
        var spawned = (GameObject)Instantiate(
            objects[index].prefab, 
            new Vector3(
                transform.position.x + (Random.value * area.x - area.x/2), 
                transform.position.y + (Random.value * area.y - area.y/2), 
                transform.position.z), 
            randomRotation ? Quaternion.Euler(0,0,Random.value * 360) : transform.rotation);

        if (reparent)
        {
            // Uses this object's parent, so spawned objects become its siblings.
            spawned.GetComponent<Transform>().parent = _transform.parent;
        }
    }
}
