/*
 * Positions and plays short-lived effects around the player. PlayerParticle finds the player,
 * waits one frame, then starts the effect, and starts it again each time the object is re-enabled.
 * Sprite-based effects reset rotation, place themselves through CorrectTransform and destroy their
 * object when the animation finishes. ParticleSystem-based effects play for the system's duration,
 * then stop and destroy the object. The leaf classes only choose where each effect sits relative
 * to the player's bounds.
 */
using UnityEngine;
using System.Collections;

public class AttackBurstParticle : PlayerParticleObject
{
    protected override void CorrectTransform(Rectangle playerBounds)
    {
        // The burst is placed on the player's leading edge at half height.
        if (player.Facing == PlayerDirection.Left)
            transform.position = new Vector3(playerBounds.Left, playerBounds.Center.y, 0);
        else
            transform.position = new Vector3(playerBounds.Right, playerBounds.Center.y, 0);
    }
}

public class BigPoofParticle : PlayerShurikenParticle
{
    protected override void CorrectTransform(Rectangle playerBounds)
    {
        transform.position = player.BoundingBox.BottomCenter;
    }
}

public abstract class PlayerParticle : MonoBehaviour
{
    protected PlatformPlayer player;

    private bool started;

    protected abstract void StartParticle();

    protected abstract void CorrectTransform(Rectangle playerBounds);

    protected virtual void Awake()
    {
        started = false;
        player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
    }

    /// <summary>
    /// Waiting one frame before the first start runs the effect a frame after the object starts.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;

        StartParticle();

        started = true;
    }

    private void OnEnable()
    {
        // The first OnEnable comes before Start, when started is still false. This path only
        // restarts an effect that has already run.
        if (started)
            StartParticle();
    }
}

public abstract class PlayerParticleObject : PlayerParticle
{
    private OTAnimatingSprite sprite;

    /// <summary>
    /// A 180° turn about Y mirrors the effect when the player faces Left.
    /// </summary>
    protected static readonly Quaternion flippedHorizontally = Quaternion.Euler(0, 180, 0);

    protected override void Awake()
    {
        base.Awake();

        sprite = GetComponentInChildren<OTAnimatingSprite>();
        // The sprite is never flipped. Mirroring is done through the transform rotation instead.
        sprite.flipHorizontal = false;
        sprite.onAnimationFinish = OnAnimationFinish;
    }

    protected override void StartParticle()
    {
        // Rotations are reset first, because CorrectTransform may rotate relative to the current
        // rotation, as TrailParticle's Rotate does.
        transform.rotation = Quaternion.identity;
        CorrectTransform(player.BoundingBox);
        sprite.transform.localRotation = Quaternion.identity;

        sprite.Play();
    }

    private void OnAnimationFinish(OTObject owner)
    {
        OT.DestroyObject(gameObject);
    }
}

public abstract class PlayerShurikenParticle : PlayerParticle
{
    protected ParticleSystem ps;

    protected override void Awake()
    {
        base.Awake();

        ps = GetComponent<ParticleSystem>();
    }

    protected override void StartParticle()
    {
        CorrectTransform(player.BoundingBox);
        ps.Play();
        StartCoroutine(CleanUp());
    }

    private IEnumerator CleanUp()
    {
        // The wait uses the system's configured duration, so the object is stopped and destroyed
        // after one cycle.
        yield return new WaitForSeconds(ps.duration);
        ps.Stop();
        OT.DestroyObject(gameObject);
    }
}

public class PoofParticle : PlayerParticleObject
{
    protected override void CorrectTransform(Rectangle playerBounds)
    {
        transform.position = new Vector3(playerBounds.Center.x, playerBounds.Bottom, 0);
    }
}

public class TrailParticle : PlayerParticleObject
{
    protected override void CorrectTransform(Rectangle playerBounds)
    {
        // Only x and y follow the player; the effect keeps its existing z.
        transform.position = new Vector3(playerBounds.Center.x, playerBounds.Bottom, transform.position.z);
        if (player.Facing == PlayerDirection.Left)
            transform.rotation = flippedHorizontally;
        if (player.Status == PlayerStatus.Sliding)
            transform.Rotate(0, 0, -45);
    }
}
