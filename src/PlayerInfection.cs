/*
 * Shows a full-screen overlay while the player is infected and injures them at a fixed interval
 * until cured. Start builds a GUITexture object that covers the screen with the player's
 * infectTexture. Update raises its alpha from 0.2 toward 0.7 over 10 seconds, then injures the
 * player and restarts the count. RemoveInfect swaps in a flat 1×1 texture and fades it from 0.7 to
 * 0 over 0.5 seconds. The component then destroys itself, and OnDestroy removes the overlay.
 */
using UnityEngine;

public class PlayerInfection : MonoBehaviour
{
    #region Game constants
    private const float alphaSpeed = 1f;
    private const float maxAlpha = 0.7f;
    private const float minAlpha = 0.2f;
    /// <summary>
    /// Seconds between injuries, since alphaSpeed is 1.
    /// </summary>
    private const float damageTimer = 10f;
    private const float flashDelay = 0.5f;
    #endregion

    #region Local Variables
    private Texture2D _infectTexture;
    private GUITexture _guiImage;
    private float _alpha;
    private float _timer;
    private bool _removeInfection;
    private PlatformPlayer _player;
    private GameObject _textureGO;

    #endregion

    #region Initialization

    private void Awake()
    {
        _player = this.GetComponent<PlatformPlayer>();
        // Read in Awake, so a PlatformPlayer with infectTexture set must already be on this
        // object.
        _infectTexture = _player.infectTexture;
    }

    // Use this for initialization
    void Start()
    {
        _alpha = 0f;
        _timer = 0f;
        _removeInfection = false;
        _textureGO = new GameObject("PlayerInfection");
        _guiImage =_textureGO.AddComponent<GUITexture>();

        _guiImage.transform.position = Vector3.zero;
        // Zero scale leaves the GUITexture sized only by pixelInset, in screen pixels.
        _guiImage.transform.localScale = Vector3.zero;

        // The larger ratio covers the screen and crops the other axis. With a 1920×1080 screen and
        // a 1024×512 texture, the ratios are 1.875 and about 2.109. The image is drawn about
        // 2160×1080, with x inset about −120.
        float w_h_ratio= (float)Screen.width / (float)_infectTexture.width;
        if (w_h_ratio < (float)Screen.height / (float)_infectTexture.height)
        {
            w_h_ratio = (float)Screen.height / (float)_infectTexture.height;
        }

        // add +1 to avoid gap between image
        Vector2 drawTextSize = new Vector2(_infectTexture.width * (w_h_ratio), _infectTexture.height * (w_h_ratio));

        _guiImage.pixelInset = new Rect((Screen.width - drawTextSize.x) / 2f, (Screen.height - drawTextSize.y) / 2f,
            drawTextSize.x + 1, drawTextSize.y + 1);
        _guiImage.texture = _infectTexture;

        SetAlpha(0f);
    }

    private void OnDestroy()
    {
        Destroy(_textureGO);
        // Only the flat texture RemoveInfect made is this component's own; the infection art
        // is shared.
        if (_removeInfection)
            Destroy(_infectTexture);
    }

    #endregion

    void Update()
    {
        _timer += alphaSpeed * Time.deltaTime;

        if (_removeInfection == false)
        {
            if (_timer >= damageTimer)
            {
                _alpha = maxAlpha;
                _timer = 0f;
                _player.Injure(DamageElement.Normal);
            }
            else
            {
                // At timer 5 the alpha is 0.45. At 10 it jumps to 0.7, the player is injured, and
                // the next frame starts near 0.2 again.
                _alpha = Mathf.Lerp(minAlpha, maxAlpha, _timer / damageTimer);
            }
        }
        else
        {
            if (_timer >= flashDelay)
            {
                // Only the component is destroyed; OnDestroy then removes the overlay object and
                // the flat texture.
                Destroy(this);
            }
            else
            {
                _alpha = Mathf.Lerp(maxAlpha, 0, _timer / flashDelay);
            }
        }
        SetAlpha(_alpha);
    }

    private void SetAlpha(float alpha)
    {
        _guiImage.color = new Color(1f, 1f, 1f, alpha);
    }

    public void RemoveInfect()
    {
        if (!_removeInfection)
        {
            _alpha = maxAlpha;
            _timer = 0;
            _removeInfection = true;
            // A 1×1 texture stretched over the same pixelInset turns the overlay uniform.
            _infectTexture = new Texture2D(1, 1);
            _infectTexture.SetPixel(0, 0, new Color(1, 1, 1, maxAlpha));
            _infectTexture.Apply();

            _guiImage.texture = _infectTexture;
        }
    }

}
