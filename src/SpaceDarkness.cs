using UnityEngine;

/// <summary>
/// Controls the darkness which destroys the spaceship if it gets too close.
/// Also controls the distortion of the screen by talking with the noise filter on the camera.
/// </summary>
[RequireComponent(typeof(ConstantMovement))]
[RequireComponent(typeof(BoxCollider))]
public class SpaceDarkness : MonoBehaviour
{
    Spaceship spaceship;
    ConstantMovement constantMovement;

    Vector2 movement;
    float speed;

    public float closeDistance = 100f, farDistance = 2000f;
    public float closeGrainIntensity = 1f;
    public float closeScratchIntensity = 1f;
    NoiseEffect noise;

    public float DistanceBehind
    {
        get { return spaceship.transform.position.y - transform.position.y; }
    }

    protected void Awake()
    {
        constantMovement = GetComponent<ConstantMovement>();
        spaceship = GameObject.FindWithTag("Player").GetComponent<Spaceship>();

        movement = new Vector2(0, 0);
        noise = Camera.main.GetComponent<NoiseEffect>();
    }

    protected void Start()
    {
        spaceship.Death += () => { enabled = false; constantMovement.targetVelocity = Vector2.zero; };
    }

    protected void Update()
    {
        // The target speed is the midpoint between normal and boosted speed, following the ship's
        // base speed. For example, 300 and a multiplier of 3 give (300 + 900) / 2 = 600.
        speed = (spaceship.ScaledBaseSpeed + (spaceship.ScaledBaseSpeed*spaceship.boostMultiplier))/2;
        // The darkness closes in while the ship is slower than the target speed and falls back
        // while the ship is boosted. 0.025 scales the speed difference into darkness velocity.
        movement.y = (speed - spaceship.Velocity.y) * 0.025f;
        
        constantMovement.targetVelocity = movement;
        // Both velocities are set so the darkness follows the new value at once, without easing
        // towards it.
        constantMovement.velocity = movement;

        float distanceDifference =
            spaceship.transform.position.y - transform.position.y - closeDistance;
        // The effect is full at closeDistance or nearer and gone at farDistance. For example, with
        // the defaults a gap of 1050 gives a strength of 0.5.
        float strength = Easing.Linear.easeInOut(Mathf.Clamp01(distanceDifference / (farDistance - closeDistance)));
        float inverseStrength = 1 - strength;

        float grainIntensity = inverseStrength * closeGrainIntensity;
        noise.grainIntensityMin = grainIntensity;
        noise.grainIntensityMax = grainIntensity;

        float scratchIntensity = inverseStrength * closeScratchIntensity;
        noise.scratchIntensityMin = scratchIntensity;
        noise.scratchIntensityMax = scratchIntensity;
    }

    // When the darkness touches anything, the spaceship dies.
    protected void OnTriggerEnter(Collider other) {
        // Any collider entering the trigger calls Die, not only the ship.
        spaceship.Die();
    }
}
