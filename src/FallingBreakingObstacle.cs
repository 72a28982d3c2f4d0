/*
 * An obstacle turns its collider on only while its squared distance from the origin is within
 * sqrHitRange of the player's squared distance. Touching the player costs one health and breaks
 * the obstacle. Breaking spawns the optional debris prefab, plays "Hit" at the obstacle's position
 * and destroys the whole object.
 */
using UnityEngine;

public class FallingBreakingObstacle : MonoBehaviour
{
    public float hitRange = 200;
    public GameObject breakPrefab;

    private FallPlayer player;
    private double sqrHitRange;

    protected void Awake()
    {
        player = GameObject.FindWithTag("Player").GetComponent<FallPlayer>();
        sqrHitRange = hitRange * hitRange;
    }

    protected void Start()
    {
        var sprite = GetComponent<OTSprite>();
        sprite.rotation = UnityEngine.Random.Range( 0f, 360f );
    }

    protected void Update()
    {
        // This compares squared radii, not the distance between the two objects. An obstacle at
        // radius 1100 with the player at 1000 gives 210000, which is at least 40000 (200²), so the
        // collider stays off.
        if ( Mathf.Abs( ( (Vector2)transform.position ).sqrMagnitude - player.Position.sqrMagnitude )
			         < sqrHitRange )
        {
	        collider.enabled = true;
        }
        else
        {
	        collider.enabled = false;
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
	        // The break happens even when the Health setter rejects the drop.
	        player.Health --;
			Break();
        }
    }

	public void Break()
	{
        if ( null != breakPrefab )
        {
            Instantiate(breakPrefab, transform.position, transform.rotation);
        }

        GetComponent<GenericSoundScript>().PlaySoundAtPoint("Hit", transform.position);
        
        Destroy(gameObject);
	}
}
