/*
 * The player circles a portal point, and each physics step eases its turning speed toward
 * targetRotationSpeed, then publishes its position and z angle for other scripts to read. All
 * health changes go through the Health setter. A rise is always accepted, but a drop is accepted
 * only when the player is not invincible and the child forcefield object is inactive. An accepted
 * change raises HealthChanged, then either starts the damage blink or, at zero, calls Die. PlayWin
 * ends normal play with a spin-out coroutine that runs while the script itself is disabled.
 */
using UnityEngine;
using System.Collections;

public class FallPlayer : MonoBehaviour
{
	/// <summary>
	/// Both blink durations are in real seconds: each cycle hides the sprite for 0.010 s and shows
	/// it for 0.025 s.
	/// </summary>
	private const double blinkOffDuration = 0.010;
	private const double blinkOnDuration  = 0.025;

	public float damagedTimer = 1;
	public int _health = 3;
	public int Health
	{
		get
		{
			return _health;
		}
		set
		{
			int oldHealth = _health;
			// For example, with health 3 and value 2 while the forcefield is active, the change is
			// rejected and health stays 3.
			if ( ( value > oldHealth )
				 ||
				 ( !invincibility
				   &&
				   value < oldHealth
				   &&
				   !forcefield.gameObject.activeSelf ) )
			{
				// The result is clamped, so health 1 set to -1 becomes 0.
				_health = Mathf.Max( 0, value );
				// Events fire only when the stored value actually changes, so setting the same
				// value, or clamping to an existing 0, does nothing.
				if ( _health != oldHealth )
				{
					if ( HealthChanged != null )
						HealthChanged();
					// Listeners see the new health before Die runs, and Die goes ahead only
					// because Health now reads 0.
					if ( _health == 0 )
						Die();
					else if ( _health < oldHealth )
						StartCoroutine( PlayerDamage() );
				}
			}
		}
	}
	public float fallingSpeed = 50;
	public float winDuration = 6;
	public float endSpinSpeed = 1500;
	public float deathDuration = 2;
    public float rotationSmoothing = 1;
    public float speedForMaxWindVolume = 90;
	public bool invincibility;

	public float targetRotationSpeed;

    public Transform portal;
    public OTAnimatingSprite sprite;

    private float rotationSpeed;
    private float rotationAcceleration;
    private FallingForcefield forcefield;

	public delegate void FallPlayerEvent();

	public event FallPlayerEvent HealthChanged;
	public event FallPlayerEvent Died;
	public event FallPlayerEvent BoostStarted;
	public event FallPlayerEvent BoostStopped;

	public Vector2 Position { get; private set; }
	public float Rotation { get; private set; }

	
	protected void Awake()
	{
		rotationSpeed = 0;
		forcefield = GetComponentInChildren<FallingForcefield>();
	}

    /// <summary>
    /// In FixedUpdate, Time.deltaTime returns the fixed step, so the rotation is applied in degrees
    /// per second.
    /// </summary>
    protected void FixedUpdate()
    {
        // The speed eases toward the target over about rotationSmoothing seconds.
        rotationSpeed = Mathf.SmoothDamp( rotationSpeed, targetRotationSpeed, ref rotationAcceleration, rotationSmoothing );

        transform.RotateAround(portal.position, transform.forward, rotationSpeed * Time.deltaTime);

        // Obstacles and the camera target read these cached values rather than the transform.
        Position = transform.position;
        Rotation = transform.eulerAngles.z;

        // Wind volume tracks turning speed: 45 deg/s with speedForMaxWindVolume 90 gives 0.5, and
        // anything from 90 upward gives 1.
        audio.volume = Mathf.Clamp01( Mathf.Abs( rotationSpeed ) / speedForMaxWindVolume );
    }

    [ContextMenu("Recharge Forcefield")]
    public void RechargeForcefield()
    {
        // The forcefield object is activated before recharging, and while it is active the Health
        // setter rejects damage.
        forcefield.gameObject.SetActive(true);
        forcefield.Recharge();
    }

    [ContextMenu("Die")]
    public void Die()
    {
	    if ( Health == 0 )
	    {
		    if ( Died != null )
			    Died();

	        // A detached copy of the sprite plays the death, because the player object itself is
	        // destroyed at the end of this branch.
	        OTAnimatingSprite newSprite = (OTAnimatingSprite)OT.CreateSprite( OTObjectType.AnimatingSprite );
	        newSprite.spriteContainer = sprite.spriteContainer;
	        newSprite.animation       = sprite.animation;
	        newSprite.transform.position = sprite.transform.position;
	        // TransformPoint turns the sprite's local offset into a world position, so the copy
	        // appears exactly where the player was.
	        newSprite.position = transform.TransformPoint(sprite.position);
	        newSprite.rotation = sprite.rotation;
	        newSprite.PlayLoop( "hurt" );
	        newSprite.gameObject.SetActive( true );

	        OTActionController actionController = new OTActionController( newSprite, "dead-action-controller" );

	        // The copy moves fallingSpeed × deathDuration along the player's local down axis, for
	        // example 50 × 2 = 100 units over 2 s.
	        actionController.Add(
					    "move",
					    new OTActionMoveBy(
											transform.rotation * new Vector2(
																		0f,
			                                                            -fallingSpeed * deathDuration),
					        				deathDuration,
					        				OTEasing.Linear ) );
		    actionController.Add(
					    "show",
					    new OTActionShow() );
		    // "die" runs "show" and "move" together and then destroys the copy.
		    actionController.Add(
					    "die",
					    new OTActionTree().Action( "show" )
					                      .And( "move" )
					                      .Destroy() );
	        newSprite.AddController( actionController );
		    actionController.Run( "die" );

	        Destroy( gameObject );
	    }
	    else
	    {
		    // Setting Health to 0 re-enters Die through the setter; if the drop is rejected
		    // (invincible or shielded), nothing happens.
		    Health = 0;
	    }
    }

    public void PlayWin()
    {
		// Disabling the script stops FixedUpdate's rotation, but coroutines started on this
		// component keep running. Turning off the collider prevents any further hits.
		enabled 				= false;
		collider.enabled		= false;

        // Wind rises to full volume while the sprite fades out, both over winDuration.
        new OTTween(audio, winDuration).Tween("volume", 1);
        new OTTween(sprite, winDuration, new OTEaseSineIn()).Tween("alpha", 0);

        StartCoroutine(WinState());
    }

    public void OnBoostStarted()
    {
	    if ( BoostStarted != null )
		    BoostStarted();
    }

    public void OnBoostStopped()
    {
	    if ( BoostStopped != null )
		    BoostStopped();
    }

    private IEnumerator WinState()
    {
        yield return null;

        float start = Time.timeSinceLevelLoad,
              end   = start + winDuration;

        while ( Time.timeSinceLevelLoad < end )
        {
            // t runs from 0 to 1, so with winDuration 6 and endSpinSpeed 1500, the spin reaches
            // 750 deg/s after 3 s.
            float t = ( Time.timeSinceLevelLoad - start ) / winDuration;
            float spinSpeed = Mathf.Lerp( 0, endSpinSpeed, t );

            transform.RotateAround(portal.position, transform.forward, spinSpeed * Time.deltaTime);

            // Each second the player moves along its local up axis by 30% of its distance from the
            // world origin, so the outward drift speeds up as it goes.
            transform.Translate(0, transform.position.magnitude * 0.3f * Time.deltaTime, 0);

            yield return null;
        }

        audio.volume = 0f;
    }

	private IEnumerator PlayerDamage()
	{
		// Invincibility makes the Health setter reject further drops until the blinking ends.
		invincibility = true;
		sprite.PlayLoop("hurt");

		double toggleTime = 0;
		// The end time uses scaled time, while each toggle uses realtimeSinceStartup, so the blink
		// rate ignores the time scale.
		double stopBlinkingAt = Time.time + damagedTimer;

		while ( Time.time < stopBlinkingAt )
		{
			if ( toggleTime < Time.realtimeSinceStartup )
			{
				toggleTime = Time.realtimeSinceStartup + ( sprite.visible ? blinkOffDuration : blinkOnDuration );
				sprite.visible = !sprite.visible;
			}
			yield return null;
		}

		// The normal loop is restored and the sprite is left visible, whichever blink phase the
		// loop ended in.
		sprite.PlayLoop("falling");
		invincibility = false;
		sprite.visible = true;
	}
}
