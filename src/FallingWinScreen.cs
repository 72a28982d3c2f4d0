/*
 * A win screen with three star images, each tinted with the achieved or unachieved color by its
 * setter. The base WinScreen's three extra-achievement setters are forwarded to these stars in
 * order, so either set of properties recolors the same images.
 */
using UnityEngine.UI;

public class FallingWinScreen : WinScreen
{
    // Gold Star
    public Image firstStar;
    public bool FirstStarAchieved
    {
        set { firstStar.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR; }
    }

    // Green Star
    public Image secondStar;
    public bool SecondStarAchieved
    {
        set { secondStar.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR; }
    }

    // Blue Star
    public Image thirdStar;
    public bool ThirdStarAchieved
    {
        set { thirdStar.color = value ? ACHIEVED_COLOR : UNACHIEVED_COLOR; }
    }

    public override bool FirstExtraAchieved
    {
        set { FirstStarAchieved = value; }
    }

    public override bool SecondExtraAchieved
    {
        set { SecondStarAchieved = value; }
    }

    public override bool ThirdExtraIcon
    {
        set { ThirdStarAchieved = value; }
    }
}
