/*
 * Pushes an animated intensity value into the main camera's VignettingMediator as its minimum on
 * every frame. Awake samples the animation so that intensity reflects its current pose before
 * Start applies it. On destroy, it either turns vignetting off or leaves the last intensity as the
 * minimum.
 */
using UnityEngine;

public class VignetteAnimator : MonoBehaviour 
{
    public float intensity;

    public bool disableVigOnDestroy;

    private VignettingMediator vignettingMediator;

    protected void Awake()
    {
        this.vignettingMediator = Camera.main.GetComponent<VignettingMediator>();
        this.animation.Sample();
    }

    protected void Start() 
    { 
        this.vignettingMediator.MinimumIntensity = this.intensity;
    }

    
    protected void Update() 
    { 
        this.vignettingMediator.MinimumIntensity = this.intensity;
    }

    protected void OnDestroy() 
    {
        // Unity's null check skips this when the mediator has already been destroyed.
        if( this.vignettingMediator != null )
        {
            if( this.disableVigOnDestroy )
            {
                this.vignettingMediator.DisableVignetting();
            }
            else
            {
                this.vignettingMediator.MinimumIntensity = this.intensity;
            }
        }
    }
}
