/*
 * The object moves outward from near the origin along its local down axis, as it was at Awake. Its
 * progress is its distance from the origin divided by the player's distance. Speed rises with the
 * square of progress, from fallingSpeed/5.76 to the full fallingSpeed at the player's radius. Size
 * grows linearly toward the frame-proportioned sizeAtPlayer, and alpha fades in over a progress
 * window that moves later as the level advances. The object is destroyed beyond radius 2000.
 */
using UnityEngine;

public class FallingObject : MonoBehaviour
{
    private const float maxDistance      = 2000;
    private const float sqrMaxDistance   = maxDistance * maxDistance;
    /// <summary>
    /// With sizeAtPlayer 256, the starting size is 256 / 5.76² ≈ 7.7; with fallingSpeed 50, the
    /// starting speed is ≈ 8.68.
    /// </summary>
    private const float initialModifier  = 1 / 5.76f;
    public Vector2 sizeAtPlayer = new Vector2( 256, 256 );
    public float initialStartFade = 0.05f;
    public float finalStartFade   = 0.4f;
    public float initialBeVisibleAt  = 0.1f;
    public float finalBeVisibleAt    = 0.5f;

    public Vector2 direction;

    private FallPlayer player;
    private float playerDisplacement;
    private float sqrPlayerDisplacement;
    private OTSprite sprite;
    private float progress;
    private float alphaM;
    private float alphaB;
    private FallingLevel level;
    private Vector2 initialSize;
    private float initialSpeed;

    /// <summary>
    /// Progress is 0 at the origin, 1 at the player's radius and above 1 beyond it.
    /// </summary>
    private float Progress { get { return ( transform.position ).magnitude / playerDisplacement; } }

    protected void Awake()
    {
        this.direction          = transform.TransformDirection( 0, -1, 0 );
        this.sprite             = GetComponent<OTSprite>();
        this.player             = GameObject.FindWithTag( "Player" ).GetComponent<FallPlayer>();
        // The player's distance is read once here, so later player movement does not change this
        // object's scale of progress.
        this.sqrPlayerDisplacement 		= player.transform.position.sqrMagnitude;
        this.playerDisplacement = Mathf.Sqrt( this.sqrPlayerDisplacement );
        this.level              = GameObject.FindWithTag( "Level" ).GetComponent<FallingLevel>();
        this.initialSize        = initialModifier * initialModifier * this.sizeAtPlayer;
        this.initialSpeed       = initialModifier * this.player.fallingSpeed;
    }

    protected void Start()
    {
        this.sprite.position = transform.localPosition;

        // This local is the level's progress, not the object's own progress field used in Update.
        float progress = this.level.Progress;

        float initialAlphaX = Mathf.Lerp( initialStartFade, finalStartFade, progress );
        float initialAlphaY = Mathf.Lerp( initialBeVisibleAt, finalBeVisibleAt, progress );

        // Alpha is (progress − X) / (Y − X). At level progress 0, X 0.05 and Y 0.1 give alphaM 20
        // and alphaB −1, so progress 0.075 gives alpha 0.5.
        this.alphaM = 1 / ( initialAlphaY - initialAlphaX );
        this.alphaB = -initialAlphaX / ( initialAlphaY - initialAlphaX );
    }

    protected void Update()
    {
        this.sprite.alpha = Mathf.Clamp01( this.alphaM * this.progress + this.alphaB );

        OTContainer.Frame frame = this.sprite.spriteContainer.GetFrame( this.sprite.frameIndex );

        Vector2 container = frame.imageSize,
                frameSize = frame.size;

        // A frame half as wide as its image gets half of sizeAtPlayer.x.
        Vector2 ratio = new Vector2( frameSize.x / container.x, frameSize.y / container.y );

	      Vector2 size = Vector2.Scale( ratio, this.sizeAtPlayer );

        // Above progress 1 this keeps growing past the target size.
        this.sprite.size = ( size - this.initialSize ) * this.progress + this.initialSize;

        if ( transform.position.sqrMagnitude > sqrMaxDistance )
        {
            Destroy(gameObject);
        }
    }

    protected void FixedUpdate()
    {
        this.progress = this.Progress;

        // At progress 0.5 with fallingSpeed 50: (50 − 8.68) × 0.25 + 8.68 ≈ 19.0 units per second.
        transform.Translate( direction
                             * ( ( this.player.fallingSpeed - this.initialSpeed )
                                * this.progress * this.progress
                                + this.initialSpeed )
                             * Time.deltaTime, Space.World );
    }
}
