/*
 * Plays one named animation on the sibling sprite over and over, with a random pause between
 * plays. Start turns off the sprite's own autoplay and looping, then either begins the cycle or
 * leaves it for ToggleAnimation, which starts or stops the coroutine.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(OTAnimatingSprite))]
public class RandomAnimator : MonoBehaviour {
    private OTAnimatingSprite sprite;
	public string animName = string.Empty;
	public float minTime = 1.0f;
	public float maxTime = 2.5f;
	public bool playOnStart;

	private bool activated;
    
    void Awake() {
		sprite = GetComponent<OTAnimatingSprite>();
    }
    
    void Start () {
        if (this.sprite.playOnStart) {
            this.sprite.playOnStart = false;
            this.sprite.Stop();
        }
		sprite.looping = false;
		if (playOnStart) {
			ToggleAnimation(true);
		}
		else {
			activated = false;
		}
    }

	public void ToggleAnimation(bool enable) {
		if (enable) {
			activated = true;
			StartCoroutine(RandomAnimation());
		}
		else {
			activated = false;
			// This also halts any other coroutine running on this component.
			StopAllCoroutines();
		}
	}
    
    IEnumerator RandomAnimation () {
        float animationDuration = 0;
        OTAnimation anim = sprite.animation;
        if (anim != null) {
            animationDuration = anim.GetFrameset(animName).singleDuration;
        }
        else {
            Debug.LogError("Missing animation for RandomAnimator object: " + transform.name);
            // With no animation the loop below is skipped, so the coroutine ends at once.
            activated = false;
        }
        while (activated) {
            sprite.Play(animName);
			float rand = Random.Range(minTime, maxTime);
            // The wait adds one play's length to the random gap, so the gap runs from the end of a
            // play: with a duration of 0.5 and rand of 1.8, the next play starts 2.3 seconds after
            // this one.
            yield return new WaitForSeconds(rand + animationDuration);
        }
    }
}
