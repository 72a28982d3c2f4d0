/*
 * Shows a mirrored swipe animation and ends it when the player's FacingChanged event fires.
 */
using UnityEngine;


public class SwipeLeftTutorial : TutorialAnimationController
{
    private PlatformPlayer player;

    protected override void Init()
    {
        base.Init();

        player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
    }

    public override void BeginTutorial()
    {
        // Subscribing EndTutorial here ties the end of the tutorial to the player's next facing
        // change.
        player.FacingChanged += EndTutorial;
        Play("left", true, "SwipeSide1.png", "SwipeSide2.png", "SwipeSide3.png", "SwipeSide4.png");
    }

    public override void EndTutorial()
    {
        base.EndTutorial();

        player.FacingChanged -= EndTutorial;
    }
}
