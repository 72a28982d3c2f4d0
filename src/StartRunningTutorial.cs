/*
 * Shows a run tutorial if the player is still idle five seconds after Start, and ends it when the
 * player's OnPlayerStarted event fires.
 */
using System.Collections;
using UnityEngine;

public class StartRunningTutorial: TutorialAnimationController
{
    private PlatformPlayer player;

    protected override void Start()
    {
        base.Start();

        StartCoroutine(DelayBegin());
    }

    protected override void Init()
    {
        base.Init();
        // Runs from the base Awake, so player is set before Start or BeginTutorial use it.
        player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
    }

    public override void BeginTutorial()
    {
        player.OnPlayerStarted += EndTutorial;
        Play("run", false, "SwipeSide1.png", "SwipeSide2.png", "SwipeSide3.png", "SwipeSide4.png");
    }

    public override void EndTutorial()
    {
        base.EndTutorial();
        // Unsubscribes on every call, even though the base fade-out only starts once.
        player.OnPlayerStarted -= EndTutorial;
    }

    private IEnumerator DelayBegin()
    {
        yield return new WaitForSeconds(5f);
        if (player.Status == PlayerStatus.Idle)
        {
            BeginTutorial();
        }
    }
}
