/*
 * Drives the --pc uGUI screens with key commands through a Runner and checks its screen listing,
 * where "> " marks the selected control and a Toggle line ends in on or off. Each test sets r
 * before calling Screen, which sends the commands and returns the listing taken after them.
 */
using UnityEngine;
using Xunit;

// The uGUI screens of --pc, worked with the keyboard.
public class PcMenuTests
{
	Runner r;

	string Screen(params string[] commands)
	{
		foreach (string c in commands) r.Do(c);
		return r.Do("screen");
	}

	[Fact]
	public void OptionsToggleTurnsFullscreenOffForThisAndTheNextRun()
	{
		string data = LaunchTests.NewData();
		r = new Runner("--data", data, "--pc");
		// A fresh data folder starts fullscreen.
		Assert.True(UnityEngine.Screen.fullScreen);
		Assert.Contains("> Toggle \"Fullscreen\" on", Screen("key down", "key enter"));
		// A second enter flips the selected toggle off and stores the pref.
		Assert.Contains("> Toggle \"Fullscreen\" off", Screen("key enter"));
		Assert.False(UserPrefs.Boolean["Fullscreen"]);
		Assert.Contains("screen MainScreen", Screen("key esc"));

		// A second run on the same folder reads the pref and starts windowed.
		r = new Runner("--data", data, "--pc");
		Assert.False(UnityEngine.Screen.fullScreen);
		Assert.Contains("Toggle \"Fullscreen\" off", Screen("key down", "key enter"));
	}

	[Fact]
	public void EnvironmentTogglesShowTheirLevelsAndSkipLockedOnes()
	{
		r = new Runner("--data", LaunchTests.NewData(), "--pc");
		// Enter on the main screen opens the level select on its first environment.
		string forest = Screen("key enter");
		Assert.Contains("screen LevelSelect", forest);
		Assert.Contains("Toggle \"Dark City\" off locked", forest);
		Assert.Contains("Button \"1-1\" locked", forest);
		// Right moves the selection onto the desert toggle; enter then switches to its page.
		Assert.Contains("> Toggle \"Desert | 0 %\" off", Screen("key right"));
		string desert = Screen("key enter");
		Assert.Contains("Toggle \"Desert | 0 %\" on", desert);
		Assert.Contains("Button \"cutScene3\"", desert);
		Assert.Contains("Button \"4-1\" locked", desert);
		Assert.DoesNotContain("\"1-1\"", desert);
	}

	[Fact]
	public void LevelButtonStartsItsLevel()
	{
		r = new Runner("--data", LaunchTests.NewData(), "--pc");
		Assert.Contains("> Button \"cutScene1\"", Screen("key enter", "key down"));
		r.Do("key enter");
		r.Do("frames 60");
		Assert.Equal("cutScene1", Application.loadedLevelName);
	}
}
