/*
 * Moves a boulder at a constant world-space velocity while spinning its child sprite, until a
 * trigger contact with a platform or the player breaks it. Awake caches the player, sprite and
 * sound and picks a random spin rate. Setup copies movement and break settings from another
 * boulder and rerolls the spin, so a reused object starts over as a falling boulder. DestroySelf
 * plays the break sound, disables the collider, optionally spawns the break effect, then removes
 * the object through OT.DestroyObject when pooling or Destroy otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(PlatformSound))]
public class Boulder_Fall : MonoBehaviour, IAIActivator
{
    public enum Status { Falling, Break };
    public Status status;
    public GameObject destroyPrefab;

    public float yVelocity = -1.0f;
    public float xVelocity;
    public float minRotate = -360, maxRotate = 360;

    public bool UsePooling { get { return _usePooling; } set { _usePooling = value; } }
    public bool _usePooling;

    private PlatformPlayer _player;
    private OTSprite _sprite;
    private PlatformSound _sound;
    /// <summary>
    /// Spin rate drawn once between minRotate and maxRotate; for example -120 changes the sprite
    /// rotation by -60 over half a second.
    /// </summary>
    private float rotation;
    
    void Awake()
    {
        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        if (playerObject != null)
        {
            _player = playerObject.GetComponent<PlatformPlayer>();
        }

        _sprite = GetComponentInChildren<OTSprite>();
        _sound = GetComponent<PlatformSound>();

        rotation = Random.Range(minRotate, maxRotate);
    }

    void Update()
    {
        if (status == Status.Falling)
        {
            // Scaled by deltaTime, so with the default yVelocity of -1 the boulder drops one unit
            // per second whatever the frame rate.
            Vector3 velocity = new Vector3(xVelocity, yVelocity, 0.0f) * Time.deltaTime;
            transform.Translate(velocity, Space.World);
            _sprite.rotation += rotation * Time.deltaTime;
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Platform") || other.CompareTag("ClimbablePlatform"))
        {
            DestroySelf(false);
        }
        else if (other.CompareTag("Player"))
        {
            // An attacking player takes no damage, but the boulder breaks either way and passes
            // true so the break effect knows the player hit it.
            if (!_player.CheckAttacking())
            {
                _player.Injure(DamageElement.Normal);
            }

            DestroySelf(true);
        }
    }

    public void Setup(GameObject obj)
    {
        status = Status.Falling;
        // Turns the collider back on after DestroySelf switched it off, so a pooled instance can
        // be hit again.
        collider.enabled = true;

        Boulder_Fall other = obj.GetComponent<Boulder_Fall>();

        transform.localScale = other.transform.localScale;
        transform.position = other.transform.position;
        destroyPrefab = other.destroyPrefab;
        xVelocity = other.xVelocity;
        yVelocity = other.yVelocity;
        minRotate = other.minRotate;
        maxRotate = other.maxRotate;
        _usePooling = other.UsePooling;

        // Rerolled here because the roll in Awake used this object's previous range.
        rotation = Random.Range(minRotate, maxRotate);
    }
    
    public void DestroySelf(bool playerHit = false)
    {
        _sound.PlaySoundAtPoint("Break", transform.position);

        // Break stops Update from moving the boulder, and with the collider off no further trigger
        // contacts reach OnTriggerEnter.
        status = Status.Break;
        collider.enabled = false;
    
        if (destroyPrefab != null)
        {
            GameObject inst = (GameObject)Instantiate(destroyPrefab, transform.position, Quaternion.Euler(0.0f, 0.0f, 0.0f));
            inst.GetComponent<ParticleSpriteDestroy>().StartParticle(_player, _sprite, playerHit, false);
        }
    
        if (_usePooling)
        {
            OT.DestroyObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
