/*
 * A manhole variant of the land-mine enemy that changes its animation callbacks. An attack ends in
 * a cool-down, a shake repeats while maintainShake is set, and death removes the flies object.
 */
using UnityEngine;

public class Manhole : LandMineAIBase 
{
	public GameObject flies;
	
	public override void OnAnimationFinish(OTObject owner)
	{
		switch(_sprite.animationFrameset)
		{
		case "Attacking":
			status = Status.CoolDown;
			_sprite.Play("Sitting");
			StartCoroutine(CoolDown());
			attackAble = false;
			break;
		case "Shaking":
			if(maintainShake)
			{
				_sprite.PlayOnce("Shaking");
			}
			else
			{
				_sprite.Play("Sitting");
				status = Status.Sitting;
			}
			break;
		case "Death":
			if(flies != null)
			{
				Destroy(flies);
			}
			_sprite.Play("Sitting");
			break;
		}
	}
	
	public override void OnAnimationFrame(OTObject owner)
	{
		switch(_sprite.frameIndex)
		{
		// Frames 43 and 50 open and close the vulnerable window that ManholeSprite also checks.
		case 43:
			Vulnerable = true;
			break;
		case 50:
			Vulnerable = false;
			break;
		case 56:
			_sound.PlayGenericSound("Tilt");
			break;
		}
	}
}
