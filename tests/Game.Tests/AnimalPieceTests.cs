/*
 * Plays platform levels through the start with a Runner, sending it keys and reading its screen
 * listing, the save and live objects. Each test enters with LevelJobTests' Enter and waits on the
 * player's x through Until. The heart test runs 1-4 twice, replaying from the win screen, to
 * compare a hop with a held jump that touches the hidden heart.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelJobTests;

// The hidden items, the intro and the babies' pieces placed in the platform levels, played through the start.
public class AnimalPieceTests
{
	Runner r;

	string Screen { get { return r.Do("screen"); } }

	// Runs to the end, from x 16 over the ledge by a hop or under the hidden item by a held jump.
	void RunToTheEnd(bool jump)
	{
		r.Do("key d");
		Until(() => X >= 16);
		r.Do(jump ? "hold w" : "key w");
		Until(() => X >= 23);
		r.Do("release w");
		Until(() => X >= 55);
		Until(() => Screen.Contains("screen Win Screen"), 120);
	}

	[Fact]
	public void HiddenHeartTouchedIsSavedWithTheWinAndAddsAHeartAndItsMarker()
	{
		r = Enter("1-4");
		RunToTheEnd(false);
		Assert.NotNull(GameObject.Find("Hidden Heart1-4"));
		// The first run only hops the ledge, so the heart stays and nothing is saved for it.
		Assert.DoesNotContain("<Heart ", Saved);
		r.Do("key left");
		r.Do("key enter");  // replay
		RunToTheEnd(true);
		Assert.Null(GameObject.Find("Hidden Heart1-4"));
		Assert.Contains("<Heart name=\"Heart1-4\"", Saved);
		r.Do("key enter");  // continue
		Assert.Equal("1-5", Application.loadedLevelName);
		Assert.Equal(3, Count(Screen, "cw_life.png"));
		r.Do("key esc");
		r.Do("tap level_select.png");
		r.Do("frames 30");
		r.Do("tap start");
		r.Do("tap story");
		Assert.Contains("sprite \"level_heart.png\" 210 176 64 64 depth -4", Screen);  // 1-4's marker, a "?" before
	}

	[Fact]
	public void IntroRunsThePlayerInLetterBoxedWithoutMusicUntilItsTrigger()
	{
		r = Enter("1-1");
		EngineHost.Step(30);
		string intro = Screen;
		Assert.Contains("status=Running", intro);
		Assert.Contains("music: stopped", intro);
		// Two filler bars 1440 by 50 at x -240 form the letter box; the same size is checked
		// absent once the intro ends.
		Assert.Equal(2, intro.Split('\n').Count(l => l.Contains("\"filler.png\" -240") && l.Contains(" 1440 50 ")));  // the letter box
		Assert.DoesNotContain("cw_life.png", intro);
		Assert.False(Player.GetComponent<PlayerControls>().enabled);
		Until(() => GameObject.Find("Intro") == null);
		Assert.True(X > 9);
		EngineHost.Step(40);
		string played = Screen;
		Assert.Contains("music: playing", played);
		Assert.DoesNotContain(" 1440 50 ", played);
		Assert.Contains("\"cw_life.png\"", played);
		Assert.True(Player.GetComponent<PlayerControls>().enabled);
	}

	[Fact]
	public void LizardFlyTongueCollectsTheBigOrbAheadOfThePlayer()
	{
		r = Enter("1-1");
		Until(() => X >= 16);
		r.Do("key w");
		Transform tongue = GameObject.Find("Baby").GetComponentInChildren<LizardFlyTongue>().transform;
		float longest = 0;
		// Keeps the tongue's longest reach seen in any frame while waiting for the orb to go.
		Until(() => { longest = Math.Max(longest, tongue.localScale.x); return GameObject.Find("Big Orb 9") == null; });
		// The orb lies at x 52, so its going while the player is short of 47 shows the tongue took
		// it.
		Assert.True(X < 47, "the orb at 52 went while the player was at " + X);
		Assert.True(longest > 5, "tongue " + longest);
	}
}
