/*
 * This uses the same radial range gate as the breaking obstacle, but the collider is toggled only
 * when its state actually changes. On contact with the player it costs one health. Break turns the
 * collider off, swaps the sprite to hitSpriteName and plays "Hit". It then removes only this
 * component, so the sprite stays in the scene with its hit frame.
 */
using UnityEngine;

[RequireComponent(typeof(GenericSoundScript))]
public class FallingObstacle : MonoBehaviour
{
    public float hitRange = 200;
    public string hitSpriteName;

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
        bool inRange = Mathf.Abs( ( (Vector2)transform.position ).sqrMagnitude - player.Position.sqrMagnitude )
                       < sqrHitRange;
        if ( inRange
             && !collider.enabled)
        {
            collider.enabled = true;
        }
        else if ( !inRange && collider.enabled)
        {
            collider.enabled = false;			
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
			player.Health --;
            Break();
        }
    }
    
	public void Break()
	{
		collider.enabled = false;
		GetComponent<OTSprite>().frameName = this.hitSpriteName;
        GetComponent<GenericSoundScript>().PlayGenericSound( "Hit" );
		// Removing the script stops Update, which would otherwise switch the collider back on
		// while in range.
		Destroy(this);
	}
}
