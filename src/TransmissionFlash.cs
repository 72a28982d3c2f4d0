using UnityEngine;
using System.Collections;

/// <summary>
/// Full-screen message overlay: a few dim flashes, then glitch frames alternating between a tinted
/// base image and the blur image while the alpha drops each step.
/// </summary>
public class TransmissionFlash : MonoBehaviour {

    public Texture2D baseTexture;
    public Texture2D blurTexture;

    public AudioClip transmissionSound;

    private GUITexture[] guiImage;

    private MusicHandler _musicHandler;
    private PlatformMenu _gui;
    private PlayerControls _playerControls;

    public bool disablePlayerControls = true;
    public float alphaToEnableControls = 0.2f;

    public float volume=0.6f;

    public float initialFlashDelay = 0.2f;
    public float initialFlashTime = 0.2f;
    public float initialFlashCount = 2;

    public float glitchCount = 10f;
    public float glitchTimeMin=0.08f;
    public float glitchTimeMax=0.22f;
    public float blurTimeMin= 0.08f;
    public float blurTimeMax= 0.2f;

    public float imageAlpha = 0.7f;
    public float alphaDecrement = 0.075f;

    public float colorIntensity = 0.8f;
    public float colorDull = 0.4f;

    void Awake() {
        // Stays null when no object named MusicHandler exists; the sound is then not played.
        GameObject musicHandler = GameObject.Find("MusicHandler");
        if (musicHandler != null)
            _musicHandler = musicHandler.GetComponent<MusicHandler>();
        if ((baseTexture == null || blurTexture == null)) {
            Debug.LogWarning("TrasmissionImages not set, destroying object");
            Destroy();
            return;
        }
        guiImage = new GUITexture[2];
        GameObject clone = new GameObject("TransmissionBase");
        clone.transform.parent = transform;
        guiImage[0] = clone.AddComponent<GUITexture>();						// get a reference to the guitex component of the duplicated object
        guiImage[0].transform.position = Vector3.zero;				// set the inherited transform of the object to (0,0,0)
        guiImage[0].transform.localScale = Vector3.zero;				// set the scaling factor to be zero (prevents dummy object twitching...)

        // Scales to cover the screen keeping the aspect ratio; e.g. a 1024x768 texture on
        // 1920x1080 gives max(1.875, 1.406) = 1.875, i.e. 1920x1440, centred with 180 pixels cut
        // off top and bottom.
        float scaleFactor = Mathf.Max((float)Screen.width / baseTexture.width, (float)Screen.height / baseTexture.height);
        Vector2 size = new Vector2(baseTexture.width * scaleFactor, baseTexture.height * scaleFactor);

        guiImage[0].pixelInset = new Rect((Screen.width - size.x) / 2, (Screen.height - size.y) / 2, size.x + 1f, size.y + 1f);        // scale the image to the screen size
        guiImage[0].texture = baseTexture;
        ApplyColor(0, new Color(0, 0, 0, 0));

        GameObject blurClone = new GameObject("TransmissionBlur");
        blurClone.transform.parent = transform;
        guiImage[1] = blurClone.AddComponent<GUITexture>();						// get a reference to the guitex component of the duplicated object
        guiImage[1].transform.position = Vector3.zero;				// set the inherited transform of the object to (0,0,0)
        guiImage[1].transform.localScale = Vector3.zero;				// set the scaling factor to be zero (prevents dummy object twitching...)

        scaleFactor = Mathf.Max((float)Screen.width / blurTexture.width, (float)Screen.height / blurTexture.height);
        size = new Vector2(blurTexture.width * scaleFactor, blurTexture.height * scaleFactor);

        guiImage[1].pixelInset = new Rect((Screen.width - size.x) / 2, (Screen.height - size.y) / 2, size.x + 1f, size.y + 1f);        // scale the image to the screen size

        guiImage[1].texture = blurTexture;
        ApplyColor(1, new Color(0, 0, 0, 0));
    }
	// Use this for initialization
	void Start () {
        if (disablePlayerControls) {
            // Controls are turned off here and turned back on in HandleTrans once the fading alpha
            // falls below alphaToEnableControls.
            _playerControls = GameObject.FindWithTag("Player").GetComponent<PlayerControls>();
            _playerControls.enabled = false;
        }
        StartCoroutine(DelayStart());
        
	    
	}

    public void Destroy() {
        Destroy(gameObject);
    }

    void ApplyColor(int element, Color color) {
        guiImage[element].color = color;
    }
    void ResetAlpha(int element) {
        guiImage[element].color = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so roll is 0 to 3; 0 falls to the grey default
    /// and case 4 is never reached.
    /// </summary>
    Color GetRandomColor() {
        int roll = Random.Range(0, 4);
        switch (roll) {
            case 1:
                return new Color(colorIntensity, colorDull, colorDull, imageAlpha);
            case 2:
                return new Color(colorDull, colorIntensity, colorDull, imageAlpha);
            case 3:
                return new Color(colorDull, colorDull, colorIntensity, imageAlpha);
            case 4:
            default:
                return new Color(0.5f, 0.5f, 0.5f, imageAlpha);
        }
    }

    IEnumerator DelayStart(){
        // Waits one frame before looking up the Level object and letterboxing.
        yield return null;
        if (disablePlayerControls) {
            _gui = GameObject.FindWithTag("Level").GetComponent<PlatformMenu>();
            _gui.LetterBox();
        }
        StartCoroutine(HandleTrans());
    }

    IEnumerator HandleTrans() {
        yield return new WaitForSeconds(initialFlashDelay);

        int startClock = 0;
        while (startClock < initialFlashCount) {
            // Warm-up flashes use a tenth of imageAlpha on a neutral grey.
            ApplyColor(0, new Color(0.5f, 0.5f, 0.5f, imageAlpha*0.1f));

            yield return new WaitForSeconds(initialFlashTime);
            ResetAlpha(0);
            yield return new WaitForSeconds(initialFlashDelay);
            startClock++;
        }
        if (_musicHandler != null) {
            AudioSource.PlayClipAtPoint(transmissionSound, _musicHandler.transform.position, volume);
        }
        
        int count=0;
        while (count < glitchCount) {
            count++;
            // Relies on _gui having been set in DelayStart, which happens only when
            // disablePlayerControls was true at that point.
            if (disablePlayerControls && imageAlpha < alphaToEnableControls) {
                disablePlayerControls = false;

                _playerControls.enabled = true;
                _gui.UnLetterBox();
            }
            ApplyColor(0, GetRandomColor());
            ResetAlpha(1);
            yield return new WaitForSeconds(Random.Range(glitchTimeMin,glitchTimeMax));

            // The blur layer copies the base colour just shown, then the base is hidden, so the
            // two images alternate.
            ApplyColor(1, guiImage[0].color);
            ResetAlpha(0);
            imageAlpha -= alphaDecrement;
            yield return new WaitForSeconds(Random.Range(blurTimeMin, blurTimeMax));
        }
        Destroy();       

    
    }
	
}
