using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

// Level faults seen in use: the endless run's speed ramp, a lost falling level, the space HUD's
// counter, the space pause panel, a won level's tutorials and the replay share, played through the start.
public class LevelFaultTests
{
	Runner r;

	static GameObject Player { get { return GameObject.FindWithTag("Player"); } }
	static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	void Play(string level)
	{
		r = new Runner("--data", LaunchTests.NewData());
		LevelManager.LoadLevel(LevelManager.IndexOf(level));
		EngineHost.Step(30);
		Assert.Equal(level, Application.loadedLevelName);
	}

	// As the infinite-space menu starts it, the device held upright; the ship steered to the side.
	void PlayInfiniteSpace()
	{
		r = new Runner("--data", LaunchTests.NewData());
		r.Do("tilt 0 -1 0");
		ScreenRotationManager.Lock();
		UnityEngine.Screen.orientation = ScreenRotationManager.preferredPortrait;
		LoadingScene.Load("InfiniteSpace");
		EngineHost.Step(30);
		r.Do("hold w");
	}

	// The run's distance and the darkness's gap to the ship, each changed over one second.
	static Vector2 OneSecond(InfiniteSpace run, SpaceDarkness dark)
	{
		float d = run.DistanceTraveled, gap = dark.DistanceBehind;
		EngineHost.Step(60);
		return new Vector2(run.DistanceTraveled - d, gap - dark.DistanceBehind);
	}

	[Fact]
	public void EndlessRunGetsFasterAndTheDarknessClosesInFaster()
	{
		PlayInfiniteSpace();
		InfiniteSpace run = Find<InfiniteSpace>();
		SpaceDarkness dark = Find<SpaceDarkness>();
		EngineHost.Step(60 * 6);
		Vector2 early = OneSecond(run, dark);
		EngineHost.Step(60 * 10);
		Vector2 late = OneSecond(run, dark);
		Assert.True(late.x > early.x * 1.4f, "distance a second: " + early.x + " then " + late.x);
		Assert.True(late.y > early.y * 1.4f, "darkness closing a second: " + early.y + " then " + late.y);
	}

	[Fact]
	public void LostFallingLevelSpawnsNoMoreAndLogsNoException()
	{
		Play("F-1");
		// steer toward the nearest junk on its way out until the player is hit three times
		for (int i = 0; i < 8000 && Player != null; i++)
		{
			float me = Mathf.Atan2(Player.transform.position.y, Player.transform.position.x), turn = 0;
			foreach (FallingObstacle o in UnityEngine.Object.FindObjectsOfType(typeof(FallingObstacle)))
			{
				Vector2 p = o.transform.position;
				float d = (float)Math.IEEERemainder(Mathf.Atan2(p.y, p.x) - me, 2 * Math.PI);
				if (p.magnitude > 30 && p.magnitude < 200 && (turn == 0 || Math.Abs(d) < Math.Abs(turn))) turn = d;
			}
			EngineHost.SetKey(KeyCode.RightArrow, turn > 0.03f);
			EngineHost.SetKey(KeyCode.LeftArrow, turn < -0.03f);
			EngineHost.Step(1);
		}
		EngineHost.SetKey(KeyCode.RightArrow, false);
		EngineHost.SetKey(KeyCode.LeftArrow, false);
		Assert.Null(Player);
		HashSet<UnityEngine.Object> junk = new HashSet<UnityEngine.Object>(UnityEngine.Object.FindObjectsOfType(typeof(FallingObject)));
		int exceptions = EngineHost.ExceptionCount;
		EngineHost.Step(600);
		Assert.Contains("screen Death Screen", r.Do("screen"));
		Assert.Equal(exceptions, EngineHost.ExceptionCount);
		Assert.All(UnityEngine.Object.FindObjectsOfType(typeof(FallingObject)), o => Assert.Contains(o, junk));
	}

	[Fact]
	public void SpaceHudDistanceCounterIsOnScreen()
	{
		PlayInfiniteSpace();
		EngineHost.Step(60 * 8);
		int shown = Mathf.FloorToInt(Find<InfiniteSpace>().DistanceTraveled * 0.01f);
		Assert.True(shown > 0);
		Assert.Contains("text \"" + shown + "\"", r.Do("screen"));
	}

	[Fact]
	public void EnteringAWonFirstLevelLogsNoException()
	{
		r = new Runner("--data", LaunchTests.NewData());
		GameProgress.instance.EnsureLevel(LevelManager.LookupLevel("1-1"));
		GameProgress.instance["1-1"].completed = true;
		LevelManager.LoadLevel(LevelManager.IndexOf("1-1"));
		EngineHost.Step(60);
		Assert.Equal("1-1", Application.loadedLevelName);
		Assert.Equal(0, EngineHost.ExceptionCount);
		Assert.Null(GameObject.Find("Hop Tutorial"));
	}

	// The top of a shown element, from the screen listing ("name" x y w h).
	static int Top(string screen, string name)
	{
		return int.Parse(System.Text.RegularExpressions.Regex.Match(screen, "\"" + name + "\" -?\\d+ (-?\\d+)").Groups[1].Value);
	}

	[Fact]
	public void SpacePausePanelSlidesOnScreenAndBackOnPlay()
	{
		PlayInfiniteSpace();
		EngineHost.Step(400);
		int pauseTop = Top(r.Do("screen"), "spaceButton_Pause.png");
		r.Do("tap spaceButton_Pause.png");
		EngineHost.Step(60);
		string paused = r.Do("screen");
		Assert.InRange(Top(paused, "spaceButton_Replay.png"), 0, UnityEngine.Screen.height);
		Assert.InRange(Top(paused, "spaceButton_Menu.png"), 0, UnityEngine.Screen.height);
		r.Do("tap spaceButton_Play.png");
		EngineHost.Step(60);
		Assert.Equal(pauseTop, Top(r.Do("screen"), "spaceButton_Pause.png"));
	}

	// The end screen shares the recording of the run that just ended and pays for it once.
	[Fact]
	public void EndScreenShareUploadsTheRunJustPlayedAndPaysOnce()
	{
		PlayInfiniteSpace();
		for (int i = 0; i < 20000 && Player != null; i += 10) EngineHost.Step(10);
		r.Do("release w");
		Stopwatch clock = Stopwatch.StartNew();
		while (!r.Do("screen").Contains("\"everyplay.png\"") && clock.ElapsedMilliseconds < 10000)
			EngineHost.Step(10);
		EngineHost.Step(60);   // the end screen's pieces slide in
		int orbs = GameProgress.instance.orbsCollected;
		string shared = r.Do("tap everyplay.png");
		Assert.Contains("Everyplay: sharing video 1 (level=InfiniteSpace, level_name=Infinite Space, distance=" + GameProgress.instance.longestSpace + ")", shared);
		r.Do("tap everyplay.png");
		EngineHost.Step(120);
		Assert.Equal(orbs + 50, GameProgress.instance.orbsCollected);
	}
}
