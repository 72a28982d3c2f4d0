/*
 * Combines two intensity sources for a Vignetting effect: the effect always shows the larger of
 * the requested Intesity and MinimumIntensity. Raising the floor therefore never hides a higher
 * requested value. Because of ExecuteInEditMode, this also runs in the editor.
 */
using UnityEngine;

[RequireComponent( typeof( Vignetting ) ) ] 
[ExecuteInEditMode]
public class VignettingMediator : MonoBehaviour 
{
    public float _minimumIntensity;

    public float MinimumIntensity { get { return this._minimumIntensity; } set { this._minimumIntensity = value; this.vignetting.intensity = Mathf.Max( this.Intesity, value ); } }

    private float requestedIntesity;
    public float Intesity { get { return this.requestedIntesity; } set { this.requestedIntesity = value; this.vignetting.intensity = Mathf.Max( this.MinimumIntensity, value ); } }

    private Vignetting vignetting;

    protected void OnEnable() 
    {
        this.vignetting = this.GetComponent< Vignetting >();
        // The effect's current intensity becomes the requested value. Example: with 0.3 requested,
        // a minimum of 0.5 shows 0.5, and setting the minimum back to 0 restores 0.3.
        this.requestedIntesity = this.vignetting.intensity;
    }

    public void DisableVignetting()
    {
        this.enabled = false;
        this.vignetting.enabled = false;
    }
}
