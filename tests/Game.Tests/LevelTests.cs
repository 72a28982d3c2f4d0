/*
 * Loads a level with 100 orbs preset, places the player on each named orb, and steps three frames
 * after each move so the pickup registers. It then ends the level directly, either by calling the
 * pedestal's End or by moving the player onto the darkness. Finally it checks GameProgress, the
 * progress file and the screen.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LevelTests
{
	Runner r;

	GameObject Player { get { return GameObject.FindWithTag("Player"); } }

	// The main menu's way into a level, then the player picks up the orbs named.
	void Play(string level, params string[] orbs)
	{
		r = new Runner("--data", LaunchTests.NewData());
		// Presetting 100 orbs lets pickups show as a difference: 116 after the four orbs named in
		// the win test, and still 100 after a loss.
		GameProgress.instance.orbsCollected = 100;
		LevelManager.LoadLevel(LevelManager.IndexOf(level));
		EngineHost.Step(30);
		Assert.Equal(level, Application.loadedLevelName);
		foreach (string orb in orbs)
		{
			Player.transform.position = GameObject.Find(orb).transform.position;
			EngineHost.Step(3);
		}
	}

	[Fact]
	public void WinAtThePedestalSavesTheLevelAndShowsTheWinScreen()
	{
		Play("1-1", "Big Orb 7", "Big Orb 8", "Big Orb 9", "Orb 1");
		GameObject.Find("Pedestal").GetComponent<PedestalSlideshow>().End();
		EngineHost.Step(5);
		LevelProgress saved = GameProgress.instance["1-1"];
		Assert.True(saved.completed);
		Assert.Equal(116, GameProgress.instance.orbsCollected);
		Assert.True(saved.detail.FirstPoint);
		Assert.False(saved.detail.SecondPoint);
		Assert.True(saved.detail.ThirdPoint);
		string file = File.ReadAllText(GameProgress.LocalPath);
		Assert.Contains("name=\"1-1\" completed=\"True\"", file);
		Assert.Contains("orbsCollected=\"116\"", file);
		Assert.Contains("Win Screen", r.Do("screen"));
	}

	[Fact]
	public void CaughtByTheDarknessShowsTheLoseScreenAndSavesNothing()
	{
		Play("1-1", "Big Orb 7");
		Player.transform.position = GameObject.FindWithTag("TheDarkness").transform.position;
		EngineHost.Step(5);
		Assert.Null(Player);
		Assert.False(GameProgress.instance["1-1"].completed);
		Assert.Equal(100, GameProgress.instance.orbsCollected);
		// After a loss the file may not exist; both a missing file and one without the completed
		// entry pass.
		Assert.False(File.Exists(GameProgress.LocalPath) && File.ReadAllText(GameProgress.LocalPath).Contains("name=\"1-1\" completed=\"True\""));
		string screen = r.Do("screen");
		Assert.Contains("Death Screen", screen);
		Assert.DoesNotContain("Win Screen", screen);
	}
}
