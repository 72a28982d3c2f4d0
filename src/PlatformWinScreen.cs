using UnityEngine.UI;

/// <summary>
/// Maps the base win screen's three extra results onto the orbs, baby and hearts icons, in the
/// order of PlatformProgress's points.
/// </summary>
public class PlatformWinScreen : WinScreen
{
    public Image orbsIcon;
    public bool OrbsAchieved
    {
        set { orbsIcon.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR; }
    }

    public Image babyIcon;
    public bool BabyAchieved
    {
        set { babyIcon.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR; }
    }

    public Image heartsIcon;
    public bool HeartsAchieved
    {
        set { heartsIcon.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR; }
    }

    public override bool FirstExtraAchieved
    {
        set { OrbsAchieved = value; }
    }

    public override bool SecondExtraAchieved
    {
        set { BabyAchieved = value; }
    }

    public override bool ThirdExtraIcon
    {
        set { HeartsAchieved = value; }
    }
}
