/*
 * Lets the player grab a peg. While the player overlaps the peg's trigger from below and the
 * WallHop ability is learned, the player is set to Hanging, turned to match the peg sprite's flip,
 * and moved so its top edge meets the peg's top. After a catch, snap stays off until something
 * leaves the trigger, so one overlap catches only once.
 */
using UnityEngine;
using CnControls;

[RequireComponent(typeof(BoxCollider))]
public class Peg : MonoBehaviour
{
    private PlatformPlayer player;
    private OTSprite sprite;
    private BoxCollider boxCollider;

    private bool snap;
    
    public void Awake()
    {
        // This needs a GameObject tagged Player that carries PlatformPlayer.
        player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
        sprite = GetComponent<OTSprite>();
        boxCollider = GetComponent<BoxCollider>();

        snap = true;
    }

	protected void Start ()
    {
        // The sprite is hidden at Start, so the peg acts only through its collider.
        sprite.enabled = false;
	}

    protected void OnTriggerStay(Collider other)
    {
        if (snap && other.CompareTag("Player"))
        {
            CatchPeg();
        }
    }

    public void OnTriggerExit(Collider other)
    {
        // Any collider leaving, not only the player, re-arms the catch.
        snap = true;
    }

    private void CatchPeg()
    {
        if (player.Status != PlayerStatus.Hanging)
        {
            // The player's center must be lower than the peg's center. A player above the peg
            // passes through without catching.
            if (player.BoundingBox.Center.y < boxCollider.bounds.center.y && GameProgress.instance.IsLearned(CollectibleAbility.WallHop))
            {
                if (sprite.flipHorizontal)
                    player.Facing = PlayerDirection.Left;
                else
                    player.Facing = PlayerDirection.Right;
                player.Status = PlayerStatus.Hanging;

                Vector2 anchorPoint = new Vector2(boxCollider.bounds.center.x, boxCollider.bounds.max.y);

                // This passes the offset from the player's top center to the peg's top center. For
                // example, a peg top at (5, 3) and a player top at (4.8, 2.6) give (0.2, 0.4).
                player.Handler.ApplyMovement(anchorPoint - player.BoundingBox.TopCenter);
                snap = false;
            }
        }
    }
}
