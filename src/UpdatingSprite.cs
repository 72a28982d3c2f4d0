/*
 * Turns on dirty checks for the sibling OTSprite and, each time the component is enabled, waits
 * until the sprite reports passive and then clears that flag. Disabling the component stops the
 * wait.
 */
using System.Collections;

using UnityEngine;

public class UpdatingSprite : MonoBehaviour {
    private OTSprite sprite;

    protected void Awake() {
        this.sprite = this.GetComponent<OTSprite>();
    }

    protected void Start() {
        this.sprite.dirtyChecks = true;
    }

    protected void OnEnable() {
        this.StartCoroutine(this.Depassify());
    }
    
    protected void OnDisable() {
        this.StopAllCoroutines();
    }

    private IEnumerator Depassify () {
        while (!sprite.passive) {
            yield return null;
        }
        sprite.passive = false;
    }
}
