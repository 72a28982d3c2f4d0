/*
 * Shield that breaks any Obstacle-tagged meteor entering its trigger. Recharge activates it and
 * starts Protect, which waits, turns on blinking for the last warning seconds and then calls
 * StopProtect. Each Protect bumps protectCount, so an earlier run that finds the count changed
 * stops acting, and a recharge extends the shield instead of cutting it short. StopProtect
 * deactivates the object only at the end of the frame, and OnDisable then hides Pulse.
 */
using System.Collections;
using UnityEngine;

public class Forcefield : MonoBehaviour {
    public float duration = 10f;
    public float warning = 4f;
    public AudioClip hit;

    public const double blinkOffDuration = 0.02;
    public const double blinkOnDuration = 0.03;

    private GameObject _pulse;
    private int protectCount;
    private bool warn;
    private OTSprite sprite;
    private double blinkToggleTime;

    void Awake() {
        protectCount = 0;
        warn = false;
        sprite = this.GetComponent<OTSprite>();
        _pulse = GameObject.Find("Pulse");
        blinkToggleTime = 0;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Obstacle"))
        {
            other.GetComponent<Meteor>().Break();
            AudioSource.PlayClipAtPoint(hit, transform.position);
        }
    }

    public void Update()
    {
        if (warn)
        {
            if (Time.realtimeSinceStartup > blinkToggleTime)
            {
                // Real time drives the blink, so it is unaffected by Time.timeScale; a visible
                // sprite hides for 0.02 s, a hidden one shows for 0.03 s.
                blinkToggleTime = Time.realtimeSinceStartup + (sprite.visible ? blinkOffDuration : blinkOnDuration);
                sprite.visible = !sprite.visible;
            }
        } 
        else
        {
            sprite.visible = true;
        }
    }

    void OnDisable() {
        if (_pulse) {
            _pulse.SetActive(false);
        }
    }

    public void Recharge() {
        gameObject.SetActive(true);
        StartCoroutine(Protect());
    }

    IEnumerator Protect()
    {
        sprite.visible = true;
        _pulse.SetActive(true);
        _pulse.renderer.enabled = true;
        warn = false;

        // protect method was recalled - don't reset
        int count = ++protectCount;

        // With the defaults 10 and 4, the shield stays steady for 6 s and then blinks for 4 s.
        yield return new WaitForSeconds(duration - warning);

        if (count == protectCount)
        {
            warn = true;
            yield return new WaitForSeconds(warning);

            if (count == protectCount)
            {
                StopProtect();
            }
        }
    }

    public void StopProtect()
    {
        StartCoroutine(DelayStop());
    }

    IEnumerator DelayStop()
    {
        yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
    }
}
