// Stand-in for the camera image-effect components (BlurEffect, DesaturateEffect, NoiseEffect, Vignetting): fields and enabled state only, nothing is drawn.
using UnityEngine;

public class BlurEffect : MonoBehaviour { }

public class DesaturateEffect : MonoBehaviour
{
	public float saturation = 1;
}

public class NoiseEffect : MonoBehaviour
{
	public float grainIntensityMin, grainIntensityMax, scratchIntensityMin, scratchIntensityMax;
}

public class Vignetting : MonoBehaviour
{
	public float intensity;
}
