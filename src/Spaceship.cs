using System.Collections;
using UnityEngine;

/// <summary>
/// Controls the player's spaceship, which won't really move,
/// but will apply movement horizontally on the map.
/// </summary>
public class Spaceship : MonoBehaviour
{
    public float baseSpeed = 3f;
    public float boostMultiplier = 3f;
    public float boostDuration = 6f;
    public float maxHorizontalSpeed = 2f;
    public float turningSpeed = 0.1f;
    public float range = 200f, maxRotation = 30f;
    public int boosterTranslate = 50;
    public Transform explodePrefab;
    public float forcefieldDuration = 6f;
    public string[] damageSpriteNames;
    public AudioClip startBoosting, explode;
    /// <summary>
    /// This is the y value that MoveToEnd drives the ship towards.
    /// </summary>
    const float endY = 0f;
    
    private int _health;
    private GameObject _smoke, _flame, _booster;
    private Forcefield _forcefield;
    private float _limitLeft, _limitRight;
    private Vector3 _initialPosition;
    private OTSprite _shipSprite;
    
    // Prevent booster from reseting other's boosters.
    private int boostCount;
    
    // The current velocity of the spaceship.
    // Increases and decreases with turning
    // and stop/start.
    private Vector2 _velocity;
    
    // The target horizontal velocity.
    // Normalized range of [-1, 1], where -1 is max left and
    // 1 is max right.
    private float _targetHorizontalVelocity;
    
    /// <summary>
    /// Indicates the target horizontal velocity, a normalized range of [-1, 1]
    /// where the absolute values are proportional to the maximum horizontal speed
    /// and the sign is the horizontal direction.
    /// </summary>
    public float TargetHorizontalVelocity {
        get {
            return _targetHorizontalVelocity;
        }
        set {
            // Input outside [-1, 1] is clamped, so nothing can exceed maxHorizontalSpeed.
            _targetHorizontalVelocity = Mathf.Clamp(value, -1, 1);
        }
    }
    
    /// <summary>
    /// Indicates the overall velocity of the spaceship.
    /// </summary>
    public Vector2 Velocity {
        get {
            return _velocity;
        }
        private set {
            Vector2 delta = value - _velocity;
            _velocity = value;
            // Listeners are only notified of a real change, and they receive the delta rather than
            // the new value.
            if (delta != Vector2.zero && VelocityChanged != null) {
                VelocityChanged(delta);
            }
        }
    }
    
    // The health of the player.
    // Setting this allows you to keep track of
    // death status and update sprites accordingly.
    // This should only be set from within
    // the Spaceship class.
    public int Health {
        get {
            return _health;
        }
        private set {
            // Calculate the delta of the health before changing,
            // so we aren't inefficient.
            int oldHealth = _health;
            // Health never goes below zero, so overkill damage still reports only the health that
            // was actually lost.
            _health = Mathf.Max(value, 0);
            int delta = _health - oldHealth;
            
            // Fire a message indicating the health change before doing
            // anything else. If result changes to dead, you can create an
            // event node while dead can be used for loss screens/etc.
            // in other code with a delayed event.
            if (delta != 0 && HealthChanged != null) {
                HealthChanged(delta);
            }
            
            // If the ship is in a dead state, it must die.
            // This saves us from having to recheck the health
            // threshold each time we damage the ship.
            // Just one additional compare.
            if (_health == 0) {
                // A hit at zero health changes nothing, so the ship does not die a second time.
                if (delta != 0)
                    Die();
            }
            // otherwise, update the sprite so we show the character
            // the damage they've taken.
            else 
            {
                // With N sprite names, full health N uses index 0, and each point lost moves one
                // name further on. Health above N would give a negative index.
                _shipSprite.frameName = damageSpriteNames[damageSpriteNames.Length - _health];
            }
        }
    }
    
    public delegate void SpaceshipEvent();
    
    /// <summary>
    /// Event generated when the spaceship dies.
    /// </summary>
    public event SpaceshipEvent Death;
    
    /// <summary>
    /// Event generated when health is changed.
    /// </summary>
    public delegate void HealthChangedHandler(int delta);
    public event HealthChangedHandler HealthChanged;
    
    /// <summary>
    /// Event generated when velocity is changed.
    /// </summary>
    public delegate void VelocityChange(Vector2 delta);
    public event VelocityChange VelocityChanged;
    
    public event SpaceshipEvent OnBoostStarted, OnBoostEnded;
    
    public float ScaledBaseSpeed
    {
        // The 100 factor puts the speed into world units. For example, a base of 3 gives 300.
        get { return baseSpeed * 100;}
    }

    public void Awake()
    {
        _shipSprite = GameObject.Find("Ship").GetComponent<OTSprite>();

        // Use this entity's transform position as the defaults
        // for base x limiting.
        _limitLeft = transform.position.x - range;
        _limitRight = transform.position.x + range;

        _initialPosition = transform.position;

        _booster = GameObject.Find("Booster");
        _forcefield = GetComponentInChildren<Forcefield>();
        _smoke = GameObject.Find("Particle_smoke");
        _flame = GameObject.Find("Particle_fire");

        boostCount = 0;
        
        // Initialize variables.
        Health = damageSpriteNames.Length;
        _velocity = new Vector2(0, ScaledBaseSpeed);
    }

    void Start()
    {
        DeactivateBooster();
        // Start disables the booster and the shield. DeactivateBooster shifts the effects up by
        // boosterTranslate, so the offsets must be set up in the scene to pair with the downward
        // shift in Boost.
        _forcefield.StopProtect();
    }

    public void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        // Before Awake has run, a zero initial position falls back to the current position when
        // drawing the clamp range.
        if (_initialPosition != Vector3.zero) {
            Gizmos.DrawWireCube(_initialPosition, new Vector3(range * 2, 1, 1));

        } else {
            Gizmos.DrawWireCube(transform.position, new Vector3(range * 2, 1, 1));
        }
    }

    // Update is called once per frame
    public void Update() {
        // Horizontal movement
        float horizontal = TargetHorizontalVelocity * maxHorizontalSpeed;

        // Rotate based on velocity
        transform.rotation = Quaternion.Slerp(transform.rotation,
                                              Quaternion.Euler(0, 0, -horizontal / maxHorizontalSpeed * maxRotation),
                                              Time.deltaTime * turningSpeed);

        // Test if the booster is active and apply the multiplier if it is.
        // This gets combined with the scaling factor.
        float targetHorizontalVelocity = horizontal * (_booster.activeSelf ? boostMultiplier : 1) * 10;
        
        // Extrapolate the target position, do clipping, retrieve the delta.
        float travel = targetHorizontalVelocity * Time.deltaTime;
        Vector3 position = transform.position;
        Vector3 clampedPosition = new Vector3(Mathf.Clamp(position.x + travel, _limitLeft, _limitRight), position.y, position.z);
        float delta = clampedPosition.x - position.x;
        // The forward speed follows the base speed (raised over time in the endless mode); a dead ship stays stopped.
        float forward = Health > 0 ? ScaledBaseSpeed * (_booster.activeSelf ? boostMultiplier : 1) : 0;

        // Move without regard for the forcefield.
        transform.position = clampedPosition;

        // Apply the velocity
        if (Mathf.Approximately(delta, travel)) {
            Velocity = new Vector2(0, forward);
        } else {
            Velocity = new Vector2(targetHorizontalVelocity * ((travel - delta) / travel), forward);
        }
    }

    public void ApplyHealth(int delta)
    {
        // An active forcefield absorbs all health changes, healing included.
        if (!_forcefield.gameObject.activeSelf)
        {
            Health += delta;
        }
    }

    public void Die()
    {
        // One - if we know we've already died somehow,
        // just take this as another nil damage.
        if (Health == 0) {
            // When dying, stop all movement horizontally.
            Velocity = Vector2.zero;
            
            // Fire the death event if we've died for the first time,
            // where Health already == 0.
            if (Death != null) {
                Death();
            }
            
            // Do the stuff from here.
            Instantiate(explodePrefab, _shipSprite.transform.position, _shipSprite.transform.rotation);
            AudioSource.PlayClipAtPoint(explode, transform.position);
            // Destroy is deferred, so a further Die() call in the same frame would replay the
            // explosion and the Death event.
            Destroy(gameObject);
        }
        
        // Otherwise, kill the ship.
        else {
            Health = 0;
        }
    }

    public void StartBoost()
    {
        StartCoroutine(Boost());
    }

    IEnumerator Boost()
    {
        // The effects only move when the boost actually starts. A repeat pickup only extends the
        // boost.
        if (!_booster.activeSelf)
        {
            AudioSource.PlayClipAtPoint(startBoosting, 
                                        transform.position);
            _booster.SetActive(true);

            _smoke.transform.Translate(0, -boosterTranslate, 0);
            _flame.transform.Translate(0, -boosterTranslate, 0);
            // Integer division means that an odd boosterTranslate moves the forcefield by a
            // rounded-down amount. DeactivateBooster rounds the same way, so the two shifts still
            // cancel.
            _forcefield.transform.Translate(0, -boosterTranslate / 2, 0);

            // Boosting causes us to increase our velocity.
            Velocity = Vector2.Scale(Velocity, new Vector2(1, boostMultiplier));

            if (OnBoostStarted != null) {
                OnBoostStarted();
            }
        }

        // Extend boost if method called again - dont reset time
        int count = ++boostCount;

        yield return new WaitForSeconds(boostDuration);

        if (count == boostCount)
        {
            StopBoost();
        }
    }

    public void StopBoost()
    {
        if (_booster.activeSelf)
        {
            DeactivateBooster();

            // Return to normal speed by dividing instead of multiplying.
            Velocity = Vector2.Scale(Velocity, new Vector2(1, 1f / boostMultiplier));

            if (OnBoostEnded != null) {
                OnBoostEnded();
            }
        }
    }

    public void RechargeForcefield()
    {
        _forcefield.Recharge();
    }
    
    /// <summary>
    /// Moves the player to the end of the level.
    /// This means toward the 0, which is the edge of the level.
    /// Used in scrolling levels when the character passes the level,
    /// i.e. when the player actually makes it through the level.
    /// </summary>
    /// <param name="duration">
    /// The time to move in seconds.
    /// </param>
    public void MoveToEnd(float duration) {
        StartCoroutine(ToEnd(duration));
    }
    
    private IEnumerator ToEnd(float duration) {
        float start = Time.time;
        double end = start + duration;
        float startY = transform.position.y;
        
        // The lerp will be lost in floating-point error, 
        // it's better to map the ratio of end : elapsed.
        while (Time.time < end) {
            Vector3 position = transform.position;
            position.y = Mathf.Lerp(startY, Spaceship.endY, 
                // Transform the linear ratio.
                Easing.Linear.easeInOut(Mathf.Clamp01((Time.time - start) / duration))
            );
            transform.position = position;
            yield return null;
        }
        
        // Just in case, test and assure that the end position is 0.
        Vector3 finalPosition = transform.position;
        finalPosition.y = Spaceship.endY;
        transform.position = finalPosition;
    }
    
    private void DeactivateBooster()
    {
        _booster.SetActive(false);

        _smoke.transform.Translate(0, boosterTranslate, 0);
        _flame.transform.Translate(0, boosterTranslate, 0);
        _forcefield.transform.Translate(0, boosterTranslate / 2, 0);
    }
}
