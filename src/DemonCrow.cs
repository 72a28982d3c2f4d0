/*
 * A flying enemy follows a sine wave from its start point, tilts its sprite along the curve, and
 * either dies or injures the player on contact. A bird placed directly in the scene prepares
 * itself in Start. A pooled bird is prepared by Setup, which first copies its settings from a
 * template object. Prepare captures the start point, makes waveSpeed's sign match direction, and
 * picks the wave phase. After that, Update advances the bird along x each frame. DestroySelf runs
 * when the bird strays more than distanceDestroy from the camera along x, or when its death
 * animation ends.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(OTAnimatingSprite))]
[RequireComponent(typeof(PlatformSound))]
public class DemonCrow : MonoBehaviour, IAIActivator, IKillable 
{
	public HoriDirection direction = HoriDirection.Left;
	public VertDirection startDirection;
	public VertDirection vertDirection;
	public int gizmoLineCount = 50;
	public float gizmoXIncrement = 0.15f;
	public float waveSpeed = 1;
	public float waveHeight = 1;
	public float waveWidth = 1;
	public bool enableRotation = false;
	public float maxRotation = 20;
	public float rotationSmooth = 0.25f;
	public float distanceDestroy = 30;
    public bool _usePooling;
	private Status status;
	private PlatformPlayer _player;
	private CamGeneralSettings _cam;
	private OTAnimatingSprite _sprite;
	private PlatformSound _sound;
	/// <summary>
	/// This is the fraction of waveHeight at which vertDirection switches. With waveHeight 1, the
	/// switch happens once |y| passes 0.98, just before a crest.
	/// </summary>
	private const float WaveHeightMultiplier = 0.98f;
	private Vector2 startPos = new Vector2(0,0);
	private float xTravelled;
	private float xAlter;
	private float refRotate = 0;
	private float rotation = 0;
	private float targetRotate = 0;

    public bool UsePooling
    {
        get
        {
            return _usePooling;
        }
        set
        {
            _usePooling = value;
        }
    }
    public bool Vulnerable { get; private set; }

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		float x = 0;
		float xAlt = 0;
		Vector2 altStartPos;
		// Before Prepare, startPos is still (0,0), so the preview is drawn from the transform. A
		// bird whose start point really is the origin is treated the same way.
		if(startPos.x == 0 && startPos.y == 0)
		{
			altStartPos.x = transform.position.x;
			altStartPos.y = transform.position.y;
		}
		else
		{
			altStartPos = startPos;
		}
		// This matches Prepare's xAlter: adding pi/waveWidth inside the sine negates it, mirroring
		// the wave vertically for Default.
		if(startDirection == VertDirection.Default)
			xAlt = Mathf.PI/waveWidth;
		for(int i=1;i<=gizmoLineCount;i++)
		{
			if(direction == HoriDirection.Left)
			{
				x -= gizmoXIncrement;
			}
			else
			{
				x += gizmoXIncrement;
			}
			float y = waveHeight*Mathf.Sin(waveWidth*(x+xAlt));
			// Each segment is horizontal at height y, so the preview is a stepped outline of the
			// path.
			Gizmos.DrawLine(new Vector3(altStartPos.x+x,altStartPos.y+y,transform.position.z), new Vector3(altStartPos.x+x+gizmoXIncrement,altStartPos.y+y,transform.position.z));
		}
	}

	private void Awake()
	{
		_sprite = GetComponent<OTAnimatingSprite>();
		_sound = GetComponent<PlatformSound>();
		_cam = (CamGeneralSettings)FindObjectOfType(typeof(CamGeneralSettings));
		this.Vulnerable = true;

		GameObject player = GameObject.FindWithTag("Player");
		if(player != null)
			_player = player.GetComponent<PlatformPlayer>();
		_sprite.onAnimationFinish = OnAnimationFinish;
	}

    private void Start()
    {
        if( !this.UsePooling )
        {
            this.Prepare();
        }
    }

    private void Update()
    {
        if (status == Status.Flying)
		{
			// xTravelled is the distance travelled along x since Prepare; its sign sets the direction.
			xTravelled += waveSpeed*Time.deltaTime;
			// Worked example: with waveHeight 1, waveWidth 1 and Default (xAlter = pi), moving
			// Left to xTravelled = -pi/2 gives y = sin(pi/2) = 1.
			float yCalc = waveHeight*Mathf.Sin(waveWidth*(xTravelled+xAlter));
			if(direction == HoriDirection.Left)
			{
				// Moving Left, the top crest sets Flipped and the bottom crest sets Default.
				// Moving Right, the mapping is reversed.
				if(yCalc > waveHeight * WaveHeightMultiplier)
				{
					vertDirection = VertDirection.Flipped;
				}
				else if(yCalc < -(waveHeight * WaveHeightMultiplier))
				{
					vertDirection = VertDirection.Default;
				}
			}
			else
			{
				if(yCalc > waveHeight * WaveHeightMultiplier)
				{
					vertDirection = VertDirection.Default;
				}
				else if(yCalc < -(waveHeight * WaveHeightMultiplier))
				{
					vertDirection = VertDirection.Flipped;
				}
			}
			_sprite.position = new Vector3(startPos.x + xTravelled, startPos.y + yCalc);
			
			if(enableRotation)
			{
				// Tilt is largest at the wave's midline and falls to zero at the crests. For
				// example, with maxRotation 20 and |y| at half of waveHeight, the target is 10.
				targetRotate = Mathf.Lerp(maxRotation,0,Mathf.Abs(yCalc)/waveHeight);
				switch(direction)
				{
					case HoriDirection.Left:
						if(vertDirection == VertDirection.Default)
							rotation = Mathf.SmoothDamp(rotation,-targetRotate,ref refRotate,rotationSmooth);
						else
							rotation = Mathf.SmoothDamp(rotation,targetRotate,ref refRotate,rotationSmooth);
						break;
					case HoriDirection.Right:
						if(vertDirection == VertDirection.Flipped)
							rotation = Mathf.SmoothDamp(rotation,targetRotate,ref refRotate,rotationSmooth);
						else
							rotation = Mathf.SmoothDamp(rotation,-targetRotate,ref refRotate,rotationSmooth);
						break;
				}
				_sprite.rotation = rotation;
			}
			if(Mathf.Abs(_sprite.position.x-_cam.transform.position.x) > distanceDestroy)
			{
				DestroySelf();
			}
		}
	}
	
	private void OnTriggerStay(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			switch(status)
			{
				case Status.Flying:
					// This runs on every physics step while the bodies overlap. After Die sets
					// status to Death, the switch ignores further contact.
					if(_player.CheckAttacking())
					{
						_player.AttackMadeContact();
						Die();
						// The kill count rises only for kills by a player attack, not for other
						// calls to Die.
						AchievementData.KilledEnemyCount++;
					}
					else
					{
						_player.Injure();
					}
					break;
			}
		}
	}
	
	public void Die()
	{
		Vulnerable = false;
		status = Status.Death;
		_sprite.PlayOnce("Death");
		collider.enabled = false;
		_sound.PlaySoundAtPoint("Death",transform.position);
	}
	
	/// <summary>
	/// Setup is the pooled path. obj must carry both OTAnimatingSprite and DemonCrow, whose
	/// position, depth and wave settings are copied. vertDirection is not copied, because Prepare
	/// derives it from startDirection.
	/// </summary>
	public void Setup(GameObject obj)
	{
		status = Status.Flying;
		Vulnerable = true;
		collider.enabled = true;
		transform.position = obj.transform.position;
		OTAnimatingSprite tempSprite = obj.GetComponent<OTAnimatingSprite>();
		_sprite.position = tempSprite.position;
		_sprite.depth = tempSprite.depth;
		DemonCrow tempBird = obj.GetComponent<DemonCrow>();

		startDirection = tempBird.startDirection;
		direction = tempBird.direction;
		waveSpeed = tempBird.waveSpeed;
		waveHeight = tempBird.waveHeight;
		waveWidth = tempBird.waveWidth;
		enableRotation = tempBird.enableRotation;
		maxRotation = tempBird.maxRotation;
		rotationSmooth = tempBird.rotationSmooth;
		distanceDestroy = tempBird.distanceDestroy;
        _usePooling = tempBird.UsePooling;

        Prepare();
	}
	
	private void OnAnimationFinish(OTObject owner)
	{
		// Only the Death frameset removes the bird. Other animations ending are ignored.
		switch(_sprite.animationFrameset)
		{
		case "Death":
			DestroySelf();
			break;
		}
	}

    private void Prepare()
    {
        startPos.x = _sprite.position.x;
        startPos.y = _sprite.position.y;
        xTravelled = 0;

        refRotate = 0;
        rotation = 0;
        targetRotate = 0;

        _sprite.PlayLoop("Flying");

        if(direction == HoriDirection.Left)
        {
            // The inspector sign of waveSpeed does not matter: moving Left, both 2 and -2 become
            // -2.
            if(waveSpeed > 0) waveSpeed = -waveSpeed;
        }
        else if(direction == HoriDirection.Right)
        {
            if(waveSpeed < 0) waveSpeed = -waveSpeed;
        }

        vertDirection = startDirection;

        if(vertDirection == VertDirection.Default)
            xAlter = Mathf.PI/waveWidth;
        else
            xAlter = 0;

        // _sound.sounds must hold at least two entries. One of the first two clips is played.
        _sound.PlayRandomSound(new AudioClip[] { _sound.sounds[0].clip, _sound.sounds[1].clip } );

        // After a one-frame wait, Left leaves the sprite unflipped and Right flips it
        // horizontally.
        StartCoroutine( CheckSpriteFlip() );
    }

    private void DestroySelf()
    {
        if( this.UsePooling )
        {
            // Pooled birds go through OT.DestroyObject, and all others through Destroy.
            OT.DestroyObject( this.gameObject );
        }
        else
        {
            Destroy( this.gameObject );
        }
    }

    IEnumerator CheckSpriteFlip()
    {
        yield return null;
        
        if(direction == HoriDirection.Left)
        {
            _sprite.flipHorizontal = false;
        }
        else if(direction == HoriDirection.Right)
        {
            _sprite.flipHorizontal = true;
        }
    }

    #region Nested type: HoriDirection

    public enum HoriDirection
    {
        Right,
        Left
    }

    #endregion

    #region Nested type: Status

    public enum Status
    {
        Flying,
        Death
    }

    #endregion

    #region Nested type: VertDirection

    public enum VertDirection
    {
        Default,
        Flipped
    }

    #endregion
}
