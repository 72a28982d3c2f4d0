/*
 * Checks that GameProgress survives a restart on one data folder, that a half-written save is
 * replaced on the next save, and covers start-up log lines, the fallback for an unknown level and
 * credits parsing under a comma-decimal culture. Each new Runner starts a fresh run, after which
 * GameProgress.instance is that run's object.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class ProgressTests
{
	[Fact]
	public void SavedProgressIsReadBackOnTheNextStart()
	{
		string data = LaunchTests.NewData();
		new Runner("--data", data);
		GameProgress p = GameProgress.instance;
		// The last level in the metadata list, so the far end of the list is saved and read back
		// too.
		string last = LevelMetadatas.Instance.levels[LevelMetadatas.Instance.levels.Length - 1].name;
		p.orbsCollected = 4321;
		p["1-1"].completed = true;
		// Detail flags are set by point name and read back through the typed detail: SecondPoint
		// comes back as animalCollected, ThirdPoint as threeStars and FirstPoint as oneStar.
		p["1-1"].detail.SecondPoint = true;
		p["F-1"].detail.ThirdPoint = true;
		p["S-1"].detail.FirstPoint = true;
		p[last].completed = true;
		p.AddPurchase("MenuSkin1");
		// Passing false stores the purchase as inactive.
		p.AddPurchase("HelperBaby", false);
		p.Save();

		new Runner("--data", data);
		GameProgress q = GameProgress.instance;
		Assert.NotSame(p, q);
		Assert.Equal(4321, q.orbsCollected);
		Assert.True(q["1-1"].completed);
		Assert.False(q["1-2"].completed);
		Assert.True(q[last].completed);
		PlatformProgress platform = Assert.IsType<PlatformProgress>(q["1-1"].detail);
		Assert.True(platform.animalCollected && !platform.allOrbsCollected);
		Assert.True(Assert.IsType<FallingProgress>(q["F-1"].detail).threeStars);
		Assert.True(Assert.IsType<SpaceProgress>(q["S-1"].detail).oneStar);
		Assert.True(q.IsPurchaseActive("MenuSkin1"));
		Assert.True(q.IsPurchaseStored("HelperBaby") && !q.IsPurchaseActive("HelperBaby"));
		Assert.False(q.IsPurchaseStored("DragonBaby"));
	}

	[Fact]
	public void TruncatedProgressStartsFreshAndTheNextSaveLoadsWhole()
	{
		string data = LaunchTests.NewData();
		new Runner("--data", data);
		GameProgress.instance.orbsCollected = 4321;
		GameProgress.instance.Save();
		string whole = File.ReadAllText(GameProgress.LocalPath);
		// Cuts the save to half its length so it cannot be read whole.
		File.WriteAllText(GameProgress.LocalPath, whole.Substring(0, whole.Length / 2));

		Runner r = new Runner("--data", data);
		Assert.Contains("text \"start\"", r.Do("screen"));
		// The unreadable file gives a fresh start: the main menu is shown and orbs are zero.
		Assert.Equal(0, GameProgress.instance.orbsCollected);
		r.Do("tap crowmart.png");
		r.Do("tap freeorbs3.png");
		r.Do("tap Watch a Video");
		// The next run reads 100 orbs, so the save after the ad rewrote the whole file.
		new Runner("--data", data);
		Assert.Equal(100, GameProgress.instance.orbsCollected);
	}

	[Fact]
	public void TitleLoadsTheShopCatalogueAndTipsBeforeLeaving()
	{
		Runner r = new Runner("--data", LaunchTests.NewData());
		Assert.Contains("22 purchasable items.", r.StartOutput);
		Assert.Contains("4 environments with survival tips.", r.StartOutput);
	}

	[Fact]
	public void LoadingALevelOutsideTheListFallsBackToTheMainMenu()
	{
		new Runner("--data", LaunchTests.NewData());
		// Asks for the index of a name not in the list and loads it; after 30 frames the main menu
		// scene is loaded.
		LevelManager.LoadLevel(LevelManager.IndexOf("no such level"));
		EngineHost.Step(30);
		Assert.Equal("MainMenu_PC", Application.loadedLevelName);
	}

	[Fact]
	public void CreditsKeepTheirSizesUnderACommaLocale()
	{
		CultureInfo was = CultureInfo.CurrentCulture;
		// This culture writes decimals with a comma, which the credits sizes must not depend on.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Runner r = new Runner("--data", LaunchTests.NewData());
			r.Do("tap buttonGear1.png");
			r.Do("tap i");
			MenuJobTests.Shows(r.Do("screen"), "Credits", "Programming", "The programming team");
			Assert.Equal(0.6f, Credits.creditGroups[2].size);
		}
		finally
		{
			// Restored so other tests run under the culture they started with.
			CultureInfo.CurrentCulture = was;
		}
	}
}
