using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Falling and space level faults seen in use: the space level's HUD and pause menu, the tilt guide
// before an endless run, the falling player's turning speed and the endless run's new best label,
// played through the start.
public class FallAndSpaceFaultTests
{
	Runner r;

	static GameObject Player { get { return GameObject.FindWithTag("Player"); } }

	// As the infinite-space menu starts it, the device held with this gravity.
	void PlayInfiniteSpace(string tilt)
	{
		r = new Runner("--data", LaunchTests.NewData());
		r.Do("tilt " + tilt);
		ScreenRotationManager.Lock();
		UnityEngine.Screen.orientation = ScreenRotationManager.preferredPortrait;
		LoadingScene.Load("InfiniteSpace");
		EngineHost.Step(30);
	}

	// The heights of the shown texts reading exactly this.
	static int[] TextHeights(string screen, string text)
	{
		return Regex.Matches(screen, "text \"" + Regex.Escape(text) + "\" -?\\d+ -?\\d+ \\d+ (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
	}

	[Fact]
	public void SpaceLevelShowsItsHudPauseMenuAndDistance()
	{
		r = LevelJobTests.Enter("S-1");
		r.Do("hold w");
		EngineHost.Step(60 * 6);
		Assert.Contains("\"spaceHUD_Container.png\"", r.Do("screen"));
		r.Do("tap spaceButton_Pause.png");
		string paused = r.Do("screen");
		Assert.Contains("\"spaceButton_Replay.png\"", paused);
		Assert.Contains("\"spaceButton_Menu.png\"", paused);
		r.Do("tap spaceButton_Play.png");
		Assert.DoesNotContain("\"spaceButton_Replay.png\"", r.Do("screen"));
		SpaceLevel level = (SpaceLevel)Object.FindObjectOfType(typeof(SpaceLevel));
		LevelJobTests.Until(() => level.DistanceTraveled > 1000, 60 * 30, 30);
		string playing = r.Do("screen");
		Assert.Contains("\"spaceButton_Pause.png\"", playing);
		Assert.Contains("text \"" + Mathf.RoundToInt((level.length - level.DistanceTraveled) * 0.01f) + "\"", playing);
	}

	// The guide holds the run until the device is held upright for a second.
	[Fact]
	public void TiltedDeviceHoldsTheEndlessRunUntilHeldUprightASecond()
	{
		PlayInfiniteSpace("1 0 0");
		EngineHost.Step(120);
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("\"attitude_stationary.png\"", r.Do("screen"));
		r.Do("tilt 0 -1 0");
		EngineHost.Step(30);
		Assert.Equal(0, Time.timeScale);
		EngineHost.Step(60);
		Assert.Equal(1, Time.timeScale);
		Assert.DoesNotContain("\"attitude_stationary.png\"", r.Do("screen"));
	}

	[Fact]
	public void FallingPlayerTurnsAtTheSpeedItIsSteeredAt()
	{
		r = LevelJobTests.Enter("F-1");
		FallPlayerControls controls = Player.GetComponent<FallPlayerControls>();
		r.Do("hold right");
		EngineHost.Step(60 * 4);
		Vector2 p = Player.transform.position;
		EngineHost.Step(60);
		Vector2 q = Player.transform.position;
		float turned = Vector2.Angle(p, q);
		Assert.InRange(turned, controls.maximumRotationSpeed * controls.normalMaximumTilt * 0.9f, controls.maximumRotationSpeed * controls.normalMaximumTilt * 1.05f);
	}

	// The new best takes the best label's place at the best label's size, the size of the run's counter.
	[Fact]
	public void EndlessRunsNewBestIsDrawnAtTheBestLabelsSize()
	{
		PlayInfiniteSpace("0 -1 0");
		r.Do("hold w");
		EngineHost.Step(60 * 8);
		InfiniteSpace run = (InfiniteSpace)Object.FindObjectOfType(typeof(InfiniteSpace));
		int counter = TextHeights(r.Do("screen"), Mathf.FloorToInt(run.DistanceTraveled * 0.01f).ToString()).Single();
		for (int i = 0; i < 20000 && Player != null; i += 10) EngineHost.Step(10);
		r.Do("release w");
		Stopwatch clock = Stopwatch.StartNew();
		while (!r.Do("screen").Contains("\"spaceButton_Replay.png\"") && clock.ElapsedMilliseconds < 10000)
			EngineHost.Step(10);
		EngineHost.Step(60 * 4);   // the end screen's pieces slide in, the new best takes its place
		Assert.Contains(counter, TextHeights(r.Do("screen"), GameProgress.instance.longestSpace.ToString()));
	}
}
