/*
 * Helpers used by the level tests and, through static imports, by other test classes. Enter starts
 * a new Runner on a fresh data folder and loads the level by index. Tests then press keys through
 * r.Do or EngineHost.SetKey, advance time with EngineHost.Step or Until, and read the player back
 * from the scene. Player, Hero, X and Y look the player up by tag on every read, so they follow a
 * reloaded level. After the player is destroyed, Player returns null while Hero, X and Y throw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The level jobs played through the start: a level entered as the level select does, keys pressed
// and frames stepped as a player would.
public class LevelJobTests
{
	/// <summary>
	/// Set by Play or by a test itself; Screen sends its command through it, so a test must assign
	/// it before reading Screen.
	/// </summary>
	Runner r;

	internal static GameObject Player { get { return GameObject.FindWithTag("Player"); } }
	/// <summary>
	/// Hero and X dereference Player, so use them only while a player exists; lose tests check
	/// Player for null instead.
	/// </summary>
	internal static PlatformPlayer Hero { get { return Player.GetComponent<PlatformPlayer>(); } }
	internal static float X { get { return Player.transform.position.x; } }
	static float Y { get { return Player.transform.position.y; } }
	/// <summary>
	/// Every read sends a new screen command and returns the listing at that moment; keep it in a
	/// local when several asserts must see the same frame.
	/// </summary>
	string Screen { get { return r.Do("screen"); } }
	/// <summary>
	/// Read straight from the progress file on disk, so it shows only what the game has already
	/// written.
	/// </summary>
	internal static string Saved { get { return File.ReadAllText(GameProgress.LocalPath); } }

	void Play(string level)
	{
		r = Enter(level);
	}

	// A new run with the level entered as the level select does.
	internal static Runner Enter(string level)
	{
		Runner r = new Runner("--data", LaunchTests.NewData());
		// The level is loaded by its index, and thirty frames let the scene come up before its
		// name is checked.
		LevelManager.LoadLevel(LevelManager.IndexOf(level));
		EngineHost.Step(30);
		Assert.Equal(level, Application.loadedLevelName);
		return r;
	}

	// Steps frames (a few at a time) until the condition holds, at most this many.
	internal static void Until(Func<bool> done, int frames = 8000, int every = 1)
	{
		// done is checked before each batch of every frames, and i counts frames, so frames is a
		// frame budget. For example, frames 6000 with every 30 allows at most 200 checks. The
		// final assert checks done again, so running out of budget fails the test.
		for (int i = 0; i < frames && !done(); i += every) EngineHost.Step(every);
		Assert.True(done());
	}

	bool Shows(string what)
	{
		// A plain substring test on the whole listing, so any element or text containing what also
		// matches.
		return Screen.Contains(what);
	}

	// Flies the falling level steering by the arrow keys: away from the nearest junk on its way out
	// (within 25 degrees), or toward it, until the level ends.
	void Fall(bool intoJunk)
	{
		// The arrow key currently down, kept so key state changes only when the chosen direction
		// changes.
		KeyCode held = KeyCode.None;
		// Ends after 8000 frames, when the player is gone, or on the win screen. The listing is
		// fetched only on frames 0, 60, 120 and so on, so a screen command is not sent every
		// frame.
		for (int i = 0; i < 8000 && Player != null && (i % 60 != 0 || !Shows("screen Win Screen")); i++)
		{
			Vector2 me = Player.transform.position;
			// Nine radians is larger than any wrapped difference, which lies between −π and π, so
			// a turn still at 9 means no junk qualified.
			float turn = 9;
			foreach (FallingObstacle o in UnityEngine.Object.FindObjectsOfType(typeof(FallingObstacle)))
			{
				Vector2 p = o.transform.position;
				// IEEERemainder wraps the difference in bearing into the range −π to π. Junk at
				// 3.0 rad with the player at −3.0 rad gives 6.0 − 2π ≈ −0.28, not 6.0.
				float d = (float)Math.IEEERemainder(Mathf.Atan2(p.y, p.x) - Mathf.Atan2(me.y, me.x), 2 * Math.PI);
				// Only junk more than 30 from the centre and nearer the centre than the player
				// counts, and the smallest wrapped angle wins.
				if (p.magnitude > 30 && p.magnitude < me.magnitude && Math.Abs(d) < Math.Abs(turn)) turn = d;
			}
			// A positive difference is steered with the right arrow to close on the junk; the left
			// arrow turns away from it.
			KeyCode toward = turn > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow, away = turn > 0 ? KeyCode.LeftArrow : KeyCode.RightArrow;
			// Steering into junk, no key is held when nothing qualified or the junk is within 0.03
			// rad. Steering away, a key is held only for junk within 0.45 rad, about 25.8 degrees;
			// with no junk the turn stays at 9 and nothing is pressed.
			KeyCode want = intoJunk ? (turn == 9 || Math.Abs(turn) < 0.03f ? KeyCode.None : toward) : (Math.Abs(turn) > 0.45f ? KeyCode.None : away);
			if (want != held)
			{
				// The old key is let go before the new one is pressed, so both arrows are never
				// down together.
				if (held != KeyCode.None) EngineHost.SetKey(held, false);
				if (want != KeyCode.None) EngineHost.SetKey(want, true);
				held = want;
			}
			EngineHost.Step(1);
		}
		// Lets go of the last key, so it does not stay held into the test's later steps and
		// asserts.
		if (held != KeyCode.None) EngineHost.SetKey(held, false);
	}

	// The highest the player gets within these frames.
	static float Peak(int frames)
	{
		// Starts from the current height, so with zero frames the result is the present Y.
		float top = Y;
		for (int i = 0; i < frames; i++) { EngineHost.Step(1); top = Math.Max(top, Y); }
		return top;
	}

	// Runs right from the start, up onto the ledge at 18..22 and on until x.
	internal static void RunTo(Runner r, float x)
	{
		// A one-frame tap starts a run that carries on by itself; at x 16 a tapped w hops onto the
		// ledge.
		r.Do("key d");
		Until(() => X >= 16);
		r.Do("key w");
		Until(() => X >= x);
	}

	internal static int Count(string screen, string name)
	{
		// Counts the listing's lines naming the quoted element; the platform HUD shows one
		// cw_life.png line per heart, so two hearts give 2.
		return screen.Split('\n').Count(l => l.Contains("\"" + name + "\""));
	}

	// ---- platform level: moves ----

	[Fact]
	public void SideKeyStartsTheRun()
	{
		Play("1-2");
		EngineHost.Step(60);
		Assert.Equal(PlayerStatus.Idle, Hero.Status);
		// Before any key the player stands at x 0, checked to two decimals.
		Assert.Equal(0, X, 2);
		r.Do("key d");
		Assert.Equal(PlayerStatus.Running, Hero.Status);
		float x = X;
		EngineHost.Step(60);
		// The key was a one-frame tap, so more than two units covered in the next 60 frames shows
		// the run keeps going without input.
		Assert.True(X > x + 2, "still running on after the key is let go");
	}

	[Fact]
	public void HopTakesTheRunnerOverTheLedge()
	{
		Play("1-1");
		r.Do("key d");
		Until(() => X >= 16);
		r.Do("hold w");
		Assert.Equal(PlayerStatus.Hopping, Hero.Status);
		r.Do("release w");
		Until(() => X >= 24, 300);
		Assert.Equal(PlayerStatus.Running, Hero.Status);
	}

	[Fact]
	public void JumpGoesHigherWhileTheKeyIsHeld()
	{
		Play("1-3");
		r.Do("key d");
		r.Do("hold w");
		Assert.Equal(PlayerStatus.Jumping, Hero.Status);
		// Held for only two frames before release, this gives the short jump whose peak is then
		// measured over 80 frames.
		EngineHost.Step(2);
		r.Do("release w");
		float tapped = Peak(80);
		// The player must be back at ground height 0.5 before the held jump, so both peaks start
		// from the same floor.
		Assert.Equal(0.5f, Y, 2);
		r.Do("hold w");
		float held = Peak(60);
		r.Do("release w");
		Assert.True(tapped > 2, "a jump clears more than a hop: " + tapped);
		Assert.True(held > tapped + 1, "held " + held + ", tapped " + tapped);
	}

	[Fact]
	public void FlutterFlapsUpAgainInTheAir()
	{
		Play("1-5");
		r.Do("key d");
		r.Do("hold w");
		r.Do("release w");
		// Waits until the player is falling with downward speed, so the flap's lift is measured
		// against a descending player.
		Until(() => Hero.Status == PlayerStatus.Falling && Hero.velocity.y < 0, 120);
		float y = Y;
		r.Do("hold w");
		Assert.Equal(PlayerStatus.Flying, Hero.Status);
		r.Do("release w");
		EngineHost.Step(10);
		Assert.True(Y > y + 0.3f, "flap lifts the player from " + y + " to " + Y);
	}

	[Fact]
	public void DuckLowersThePlayerWhileTheKeyIsHeld()
	{
		Play("1-4");
		r.Do("key d");
		// The standing height is read from the collider bounds. A duck must cut it below 75%, for
		// example 2.0 down to under 1.5, and letting go must restore it to three decimals.
		float height = Player.GetComponent<BoxCollider>().bounds.size.y;
		r.Do("hold s");
		EngineHost.Step(30);
		Assert.Equal(PlayerStatus.Ducking, Hero.Status);
		Assert.True(Player.GetComponent<BoxCollider>().bounds.size.y < height * 0.75f);
		r.Do("release s");
		EngineHost.Step(5);
		Assert.Equal(PlayerStatus.Running, Hero.Status);
		Assert.Equal(height, Player.GetComponent<BoxCollider>().bounds.size.y, 3);
	}

	[Fact]
	public void AttackKillsTheGooAndFillsTheMeter()
	{
		Play("1-2");
		RunTo(r, 27.5f);
		Assert.NotNull(GameObject.Find("Goo"));
		// Held beside the goo at x 27.5, the side key gives an attack rather than a run.
		r.Do("hold d");
		Assert.Equal(PlayerStatus.Attacking, Hero.Status);
		r.Do("release d");
		EngineHost.Step(30);
		Assert.Null(GameObject.Find("Goo"));
		Assert.True(X > 31);
		Assert.Equal(2, Hero.Health);
		Assert.Contains("\"attackPill_Empty.png\"", Screen);
	}

	[Fact]
	public void DiveDropsStraightDownAndRollsOnLanding()
	{
		Play("1-6");
		r.Do("key d");
		r.Do("hold w");
		r.Do("release w");
		EngineHost.Step(20);
		// In the air, the first down tap gives a fast fall and a second one turns it into a dive.
		r.Do("hold s");
		r.Do("release s");
		Assert.Equal(PlayerStatus.FastFalling, Hero.Status);
		r.Do("hold s");
		r.Do("release s");
		Assert.Equal(PlayerStatus.Diving, Hero.Status);
		float x = X, y = Y;
		EngineHost.Step(2);
		// During the dive x stays the same to three decimals while y drops more than 0.3 in two
		// frames.
		Assert.Equal(x, X, 3);
		Assert.True(Y < y - 0.3f);
		Until(() => Hero.Status != PlayerStatus.Diving, 60);
		Assert.Equal(PlayerStatus.Rolling, Hero.Status);
		EngineHost.Step(5);
		Assert.Equal(PlayerStatus.Running, Hero.Status);
	}

	[Fact]
	public void RunnerClimbsTheWallAndGoesOverTheTop()
	{
		Play("1-1");
		RunTo(r, 44);
		Until(() => Hero.Status == PlayerStatus.Climb, 120);
		float x = X, y = Y;
		EngineHost.Step(20);
		// While climbing, x stays fixed as y rises more than one unit in 20 frames.
		Assert.Equal(x, X, 3);
		Assert.True(Y > y + 1);
		Until(() => X > 47.5f, 200);
		Assert.True(Y > 2.5f);
	}

	// ---- platform level: orbs, baby, enemy ----

	[Fact]
	public void BigOrbCountsFiveAndShowsOneOfThree()
	{
		Play("1-1");
		r.Do("key d");
		Until(() => X >= 11);
		string before = Screen;
		// The counter reads 3 before the big orb and 8 after it, so the orb adds five; "1 / 3"
		// counts big orbs.
		Assert.Contains("text \"3\"", before);
		Until(() => X >= 13);
		string after = Screen;
		Assert.Null(GameObject.Find("Big Orb 7"));
		Assert.Contains("text \"8\"", after);
		Assert.Contains("text \"1 / 3\"", after);
	}

	[Fact]
	public void BreakingTheCageFreesTheBabyWhoFollowsForTheBabyPoint()
	{
		Play("1-2");
		RunTo(r, 27.5f);
		r.Do("key d");
		Until(() => X >= 36);
		AnimalBase baby = GameObject.FindWithTag("Animal").GetComponent<AnimalBase>();
		Assert.NotNull(GameObject.Find("Cage"));
		Assert.Equal(AnimalStatus.Sad, baby.status);
		// At x 36 the cage is at hand, so this tap breaks it and the baby starts flying.
		r.Do("key d");
		Assert.Null(GameObject.Find("Cage"));
		Assert.Equal(AnimalStatus.Fly, baby.status);
		Until(() => X >= 44);
		Assert.True(baby.transform.position.x > 39, "the baby follows");
		// The found baby is recorded in GameProgress at once, and the pause screen then shows the
		// freed baby icon, not the caged one.
		Assert.True(GameProgress.instance.IsBabyFound("DarkBaby"));
		r.Do("key esc");
		string paused = Screen;
		Assert.Contains("\"level_baby.png\"", paused);
		Assert.DoesNotContain("level_baby_caged.png", paused);
	}

	[Fact]
	public void GooHurtsThePlayerWhoLosesAHeart()
	{
		Play("1-2");
		Assert.Equal(2, Count(Screen, "cw_life.png"));
		// Running to x 32 passes through the goo, which costs one heart, both in Hero.Health and
		// in the HUD.
		RunTo(r, 32);
		Assert.Equal(1, Hero.Health);
		Assert.Equal(1, Count(Screen, "cw_life.png"));
		r.Do("key esc");
		Assert.Contains("\"level_heart_broke.png\"", Screen);
	}

	// ---- pause, restart, quit, next level, tutorial ----

	[Fact]
	public void PauseStopsTheLevelAndResumeGoesOn()
	{
		Play("1-1");
		r.Do("key d");
		r.Do("key esc");
		float x = X;
		string paused = Screen;
		Assert.Contains("\"replay.png\"", paused);
		// Pausing sets timeScale to 0, so 60 stepped frames leave X unchanged until play is
		// tapped.
		Assert.Equal(0, Time.timeScale);
		EngineHost.Step(60);
		Assert.Equal(x, X);
		r.Do("tap pause_play_background.png");
		Assert.True(X > x + 1);
		Assert.DoesNotContain("replay.png", Screen);
	}

	[Fact]
	public void ReplayFromThePauseMenuStartsTheLevelAfresh()
	{
		Play("1-2");
		r.Do("key d");
		Until(() => X >= 13);
		Assert.Null(GameObject.Find("Big Orb 7"));
		r.Do("key esc");
		r.Do("tap replay.png");
		Assert.Equal("1-2", Application.loadedLevelName);
		Assert.Equal(0, X, 2);
		Assert.Equal(PlayerStatus.Idle, Hero.Status);
		// After a replay the picked-up orb is back and both hearts show, so nothing from the
		// earlier attempt remains.
		Assert.NotNull(GameObject.Find("Big Orb 7"));
		Assert.Equal(2, Count(Screen, "cw_life.png"));
		r.Do("key d");
		Assert.Equal(PlayerStatus.Running, Hero.Status);
	}

	[Fact]
	public void LevelSelectButtonInThePauseMenuQuitsToTheMainMenu()
	{
		Play("1-1");
		r.Do("key d");
		Until(() => X >= 13);
		r.Do("key esc");
		r.Do("tap level_select.png");
		r.Do("frames 30");
		Assert.Equal("MainMenu_PC", Application.loadedLevelName);
		Assert.Contains("text \"start\"", Screen);
		// Quitting part way saves nothing: no orbs, and the level is not marked won.
		Assert.Equal(0, GameProgress.instance.orbsCollected);
		Assert.False(GameProgress.instance["1-1"].completed);
	}

	[Fact]
	public void ContinueOnTheWinScreenStartsTheNextLevel()
	{
		Play("1-1");
		RunTo(r, 55);
		Until(() => Shows("screen Win Screen"), 120);
		// In the listing, '>' marks the button that the enter key activates, as this test and the
		// replay test rely on.
		Assert.Contains("> Button \"Continue\"", Screen);
		r.Do("key enter");
		Assert.Equal("1-2", Application.loadedLevelName);
		Assert.Equal(0, X, 2);
		Assert.Contains("\"Level 1-2\"", Screen);
	}

	[Fact]
	public void FirstPlayShowsTheRunTutorialUntilThePlayerStarts()
	{
		Play("1-2");
		Assert.DoesNotContain("SwipeSide", Screen);
		// With no input for 330 frames the run tutorial appears; starting the run hides it again
		// within 60 frames.
		EngineHost.Step(330);
		Assert.Contains("sprite \"SwipeSide", Screen);
		r.Do("key d");
		EngineHost.Step(60);
		Assert.DoesNotContain("SwipeSide", Screen);
	}

	// Replaying a won level: its tutorials go away but the HUD must stay.
	[Fact]
	public void ReplayingAWonLevelKeepsTheHud()
	{
		Play("1-2");
		RunTo(r, 55);
		Until(() => Shows("screen Win Screen"), 120);
		// The left key moves the mark from Continue to Replay.
		r.Do("key left");
		Assert.Contains("> Button \"Replay\"", Screen);
		r.Do("key enter");
		Assert.Equal(0, X, 2);
		Assert.Equal(2, Count(Screen, "cw_life.png"));
	}

	// ---- falling, space, infinite space, cutscene ----

	[Fact]
	public void FallingLevelWonGivesAStarForEachHeartLeft()
	{
		Play("F-1");
		Fall(false);
		Assert.True(Shows("screen Win Screen"));
		int health = Player.GetComponent<FallPlayer>().Health;
		Assert.InRange(health, 1, 3);
		Assert.Contains("text \"The Long Fall\"", Screen);
		LevelProgress saved = GameProgress.instance["F-1"];
		Assert.True(saved.completed);
		Assert.Contains("name=\"F-1\" completed=\"True\"", Saved);
		string[] stars = { "Gold Star", "Green Star", "Blue Star" };
		// The stars follow hearts left; with health 2, Gold and Green are earned and drawn fully
		// opaque, and Blue stays unearned at alpha 0.5.
		bool[] points = { saved.detail.FirstPoint, saved.detail.SecondPoint, saved.detail.ThirdPoint };
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(health > i, points[i]);
			Assert.Equal(health > i ? 1f : 0.5f, GameObject.Find(stars[i]).GetComponent<Image>().color.a);
		}
	}

	[Fact]
	public void FallingLevelLostWhenJunkHitsThreeTimes()
	{
		Play("F-1");
		Fall(true);
		Assert.Null(Player);
		EngineHost.Step(60);
		string screen = Screen;
		Assert.Contains("screen Death Screen", screen);
		Assert.Contains("Button \"Continue\" locked", screen);
		// Checked through ContainsLevel first, because a lost level may have no record at all.
		Assert.False(GameProgress.instance.ContainsLevel("F-1") && GameProgress.instance["F-1"].completed);
	}

	[Fact]
	public void SpaceLevelWonOutOfTheMeteorLanesGrantsInfiniteSpace()
	{
		Play("S-1");
		Assert.False(GameProgress.instance.IsPurchaseStored("InfiniteSpaceMode"));
		r.Do("hold w");
		// Up to 6000 frames, with the listing checked every 30.
		Until(() => Shows("screen Win Screen"), 6000, 30);
		r.Do("release w");
		Assert.Equal(3, Player.GetComponent<Spaceship>().Health);
		Assert.True(GameProgress.instance["S-1"].completed);
		Assert.True(GameProgress.instance.IsPurchaseStored("InfiniteSpaceMode"));
		Assert.Contains("InfiniteSpaceMode", Saved);
		Assert.Equal(1f, GameObject.Find("Third Star").GetComponent<Image>().color.a);
	}

	[Fact]
	public void SpaceLevelLostInTheMeteorLane()
	{
		Play("S-1");
		Until(() => Player == null);
		EngineHost.Step(60);
		Assert.Contains("screen Death Screen", Screen);
		Assert.False(GameProgress.instance["S-1"].completed);
		Assert.False(GameProgress.instance.IsPurchaseStored("InfiniteSpaceMode"));
	}

	[Fact]
	public void InfiniteSpaceRunSavesTheBestDistanceAndPassesBronze()
	{
		r = new Runner("--data", LaunchTests.NewData());
		r.Do("tilt 0 -1 0");  // the device held upright
		// as the infinite-space menu starts it
		ScreenRotationManager.Lock();
		UnityEngine.Screen.orientation = ScreenRotationManager.preferredPortrait;
		LoadingScene.Load("InfiniteSpace");
		EngineHost.Step(30);
		Assert.Equal("InfiniteSpace", Application.loadedLevelName);
		r.Do("hold w");
		// With w held the run goes on until the player is destroyed, within 20000 frames.
		Until(() => Player == null, 20000);
		r.Do("release w");
		// the best is saved on a background thread and the end screen waits for it
		Stopwatch clock = Stopwatch.StartNew();
		// Waits by wall-clock time, at most ten seconds, stepping ten frames between screen
		// checks, because the medal appears only after the best is written.
		while (!Screen.Contains("infiniteSpaceMedal_BRONZE.png") && clock.ElapsedMilliseconds < 10000)
			EngineHost.Step(10);
		string end = Screen;
		int best = GameProgress.instance.longestSpace;
		// The best must reach the bronze threshold from the level metadata, and the same number
		// must show on the end screen and in the saved file.
		Assert.True(best >= LevelMetadatas.Instance.infiniteSpace.bronze, "best " + best);
		Assert.Contains("\"infiniteSpace_EndScreen.png\"", end);
		Assert.Contains("text \"" + best + "\"", end);
		Assert.Contains("\"infiniteSpaceMedal_BRONZE.png\"", end);
		Assert.Contains("longestSpace=\"" + best + "\"", Saved);
	}

	[Fact]
	public void CutsceneSkipsOnlyOnceSeenAndGoesOnToTheNextLevel()
	{
		Play("cutScene1");
		r.Do("key esc");
		// On a first viewing, esc and enter do not leave the cutscene; it moves on to 1-1 by
		// itself within 240 frames and records the feather.
		r.Do("key enter");
		Assert.Equal("cutScene1", Application.loadedLevelName);
		Until(() => Application.loadedLevelName == "1-1", 240);
		Assert.True(GameProgress.instance["cutScene1"].completed);
		Assert.True(GameProgress.instance.IsItemCollected("CrowFeather"));
		Assert.Contains("name=\"cutScene1\" completed=\"True\"", Saved);

		LevelManager.LoadLevel(LevelManager.IndexOf("cutScene1"));
		EngineHost.Step(10);
		Assert.Equal("cutScene1", Application.loadedLevelName);
		// Once the cutscene is recorded as completed, esc alone skips straight to 1-1.
		r.Do("key esc");
		Assert.Equal("1-1", Application.loadedLevelName);
	}
}
