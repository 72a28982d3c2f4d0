/*
 * Displays a sprite animation as an in-level tutorial hint. Awake removes it in levels already
 * completed and otherwise runs Init, and Start hides the EndTutorial children and disables Update.
 * BeginTutorial may first build a toolkit from the prefab, then calls Play, which fades the sprite
 * in, starts the frame animation, reactivates the enders and lets Update size the sprite once.
 * EndTutorial fades the sprite out and then destroys it and this object.
 */
using UnityEngine;

public class TutorialAnimationController : MonoBehaviour
{
    private const float scaleFactor = 1f;
    private const float fadeDuration = 1f;
    private const float lastFramePause = 1f;
    private const float frameDuration = 1f / 16f;
    /// <summary>
    /// With a 1-second pause and 1/16-second frames, ceil(16) - 1 gives 15 extra copies of the last
    /// frame, so it shows for 16 frames, one second in total.
    /// </summary>
    private static readonly int copyLast = Mathf.Max(0, Mathf.CeilToInt(lastFramePause / frameDuration) - 1);

    public Vector2 position = new Vector2(0f, -0.25f);
    public UIToolkit toolkit;
    // if there is no toolkit in the scene, use a prefab instead (the prefab for the usual scene is PlatformSpriteToolkit)
    public GameObject toolkitPrefab;
    public string atlasName;
    // these are the frames used for the tutorial animation
    public string[] frames;
    public bool flipHorizontal;

    private UISprite sprite;
    private UISpriteAnimation anim;
    private Vector2 originalSize;
    private bool ending;
    private EndTutorial[] enders;

    public bool Visible
    {
        get
        {
            return sprite != null && !sprite.hidden;
        }
        set
        {
            if (sprite != null)
            {
                sprite.hidden = !value;
            }
        }
    }

    /// <summary>
    /// Activates or deactivates every EndTutorial child collected in Init, so their triggers only
    /// respond while a tutorial is playing.
    /// </summary>
    private bool Enders
    {
        set
        {
            foreach (EndTutorial ender in enders)
            {
                ender.gameObject.SetActive(value);
            }
        }
    }


    protected virtual void Awake()
    {
        if (GameProgress.instance.ContainsLevel(Application.loadedLevelName) && GameProgress.instance[Application.loadedLevelName].completed)
        {
            // remove from scene when not in tutorial (don't want to see mid-level tutorial again)
            Destroy(gameObject);
            if (toolkit != null)
            {
                Destroy(toolkit.gameObject);
            }
        }
        else
        {
            Init();
        }
    }

    protected virtual void Start()
    {
        Enders = false;
        // Disabling the component here keeps Update from running before Play has created a sprite.
        enabled = false;
    }

    /// <summary>
    /// Updates the positioning of the sprite based on screen size. Once the sprite is positioned, unchecks Enabled property
    /// to prevent updating.
    /// </summary>
    protected virtual void Update()
    {
        // Scales the size captured in Play rather than the current size, so repeated sizing does
        // not compound.
        sprite.setSize(originalSize.x * PauseMenu.ScaleFactor * scaleFactor, originalSize.y * PauseMenu.ScaleFactor * scaleFactor);
        enabled = false;
    }

    protected virtual void Init()
    {
        ending = false;
        // By default GetComponentsInChildren skips inactive children, and at this point the enders
        // are still active because Start has not yet deactivated them.
        enders = GetComponentsInChildren<EndTutorial>();
    }

    public virtual void BeginTutorial()
    {
        // A toolkit built from the prefab is named after this object, uses atlasName as its
        // texture config and is parented under the UI instance.
        if (toolkit == null && toolkitPrefab != null && !string.IsNullOrEmpty(atlasName))
        {
            toolkit = Instantiate(toolkitPrefab).GetComponent<UIToolkit>();
            toolkit.name = name;
            toolkit.texturePackerConfigName = atlasName;
            toolkit.transform.parent = UI.instance.transform;
            toolkit.loadTextureAndPrepareForUse();
        }
        Play(name, flipHorizontal, frames);
    }

    public virtual void EndTutorial()
    {
        // The ending flag makes repeated calls, such as from several EndTutorial triggers, start
        // only one fade-out.
        if (!ending)
        {
            Enders = false;
            ending = true;

            sprite.alphaTo(1f, 0f, Easing.Linear.easeInOut).onComplete = () =>
            {
                anim.stop();
                sprite.destroy();
                Destroy(gameObject);
            };
        }
    }

    protected void Play(string animationName, bool flipHorizontal, params string[] spriteNames)
    {
        if (spriteNames != null && spriteNames.Length > 0)
        {
            sprite = toolkit.addSprite(spriteNames[0]);
            sprite.positionFromCenter(position.y, position.x);
            originalSize = new Vector2(sprite.width, sprite.height);
            if (flipHorizontal)
            {
                sprite.eulerAngles = new Vector3(sprite.eulerAngles.x, 180f, sprite.eulerAngles.z);
            }
            // Example: four frames plus copyLast 15 gives 19 entries, with indices 4 to 18
            // repeating the last frame, which is about 1.19 seconds of animation.
            string[] sprites = new string[spriteNames.Length + copyLast];
            System.Array.Copy(spriteNames, sprites, spriteNames.Length);
            string lastFrame = spriteNames[spriteNames.Length - 1];
            for (int i = spriteNames.Length; i < sprites.Length; i++)
            {
                sprites[i] = lastFrame;
            }

            anim = sprite.addSpriteAnimation(animationName, frameDuration, sprites);
            // The frame animation only starts once this one-second fade from alpha 0 to 1
            // completes.
            UIAnimation fadeInAnim = new UIAnimation(sprite, fadeDuration, UIAnimationProperty.Alpha, 0f, 1f, Easing.Linear.easeInOut);
            fadeInAnim.onComplete = () =>
            {
                sprite.playSpriteAnimation(anim);
            };
            sprite.manager.StartCoroutine(fadeInAnim.animate());

            Enders = true;
            enabled = true;
        }
    }
}
