/*
 * Gives every run its own empty data folder under the temp path, named by a new GUID, and turns
 * off xUnit's parallel runs because tests share the engine's static scene and progress.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
	public static string NewData()
	{
		string dir = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	[Fact]
	public void TitleLeadsThroughLoadingToTheMainMenu()
	{
		Runner r = new Runner("--data", NewData());
		Assert.Equal("MainMenu_PC", Application.loadedLevelName);
		Assert.Contains("text \"start\"", r.Do("screen"));
	}
}
