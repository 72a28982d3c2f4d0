/*
 * Drives a cactus mine through the Sitting, Shaking and CoolDown statuses it inherits from
 * LandMineAIBase. Everything happens in reaction to animation finishes and EnableShake calls.
 * Shaking repeats while maintainShake holds. A Withdraw requested before the attack ends is
 * deferred through forceWithdraw until the Attacking animation finishes. The Withdraw animation
 * then starts CoolDown, which re-arms the cactus and starts shaking again if it is still asked to.
 */
using UnityEngine;
using System.Collections;

public class CactusGooey : LandMineAIBase 
{
    // attack scene needs this to be ok with continuing to shake
    public bool attackDone = false;
    private bool forceWithdraw = false;

	protected override void Awake()
	{
		base.Awake();
		Vulnerable = false;
	}

    public override void OnAnimationFinish(OTObject owner)
    {
        switch (_sprite.animationFrameset)
        {
		case "Attacking":
			attackDone = true;
			// A Withdraw that came in mid-attack set forceWithdraw, and it is carried out here.
			if(!maintainShake || forceWithdraw)
			{
				Withdraw();
			}
			break;

        case "Shaking":
			if(maintainShake)
			{
				// Shaking repeats one cycle at a time for as long as maintainShake stays true.
				_sprite.PlayOnce("Shaking");
			}
			else
			{
	            _sprite.Play("Sitting");
	            status = Status.Sitting;
			}
            break;

		case "Withdraw":
			_sprite.Play("Sitting");
			// attackAble stays false until CoolDown sets it back after coolDownTimer.
			StartCoroutine(CoolDown());
			attackAble = false;
			break;
        }
    }

    public override void EnableShake(bool enable)
    {
        if (status == Status.Sitting && enable && attackAble)
        {
            status = Status.Shaking;
            _sprite.PlayOnce("Shaking");
        }
        else if (attackDone && !enable)
        {
            Withdraw();
        }
        maintainShake = enable;
    }

    public void Withdraw()
    {
        if ((status != Status.Sitting) && (status != Status.CoolDown))
        {
            // Withdraw takes effect only after the attack has finished. Otherwise it is queued.
            if (attackDone)
            {
                spriteObject.Vulnerable = false;
                attackDone = false;
                forceWithdraw = false;
                status = Status.CoolDown;
                _sound.PlayGenericSound("Withdraw");
                _sprite.PlayOnce("Withdraw");
            }
            else
            {
                forceWithdraw = true;
            }
        }
    }

    protected override IEnumerator CoolDown()
    {
        yield return new WaitForSeconds(coolDownTimer);
        attackAble = true;
		if(maintainShake)
		{
            status = Status.Sitting;
            attackAble = true;
            // Passing the stored maintainShake back into EnableShake restarts shaking if the
            // player is still in range.
            EnableShake(true);
		}
		else
		{
			status = Status.Sitting;
			EnableShake(false);
		}
    }
}
