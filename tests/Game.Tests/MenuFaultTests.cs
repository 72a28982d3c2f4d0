/*
 * Follows menu paths through MenuJobTests. m.Start opens the menu, optionally on progress built by
 * Seed. m.Do sends commands and returns their output, m.Screen returns the listing after them, and
 * Shows checks that each given text appears. xUnit builds a new instance per test, so each test
 * gets its own MenuJobTests. The cloud test instead starts Runners by hand on separate data
 * folders that share one cloud folder.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Menu faults seen in use (issues 12 and 25), played through the start with MenuJobTests' driving helpers.
public class MenuFaultTests
{
	readonly MenuJobTests m = new MenuJobTests();

	[Fact]
	public void BackAfterClosingTheOptionsQuits()
	{
		m.Start();
		// The first esc only closes the options and must not quit; the second esc must.
		Assert.DoesNotContain("quit", m.Do("tap buttonGear1.png", "key esc"));
		Assert.Contains("quit", m.Do("key esc"));
	}

	[Fact]
	public void AfterTheCreditsTheClosedOptionsStayDeafAndBackQuits()
	{
		m.Start();
		// The audio button's line is kept from the open options so it can be pressed after they
		// close.
		string audio = MenuJobTests.Line(m.Screen("tap buttonGear1.png"), "audio.png");
		Assert.DoesNotContain("audio.png", m.Screen("tap i", "key esc"));
		// The text between "(click " and the closing parenthesis is sent as a command, so "(click
		// x y)" becomes "click x y". Music must stay on, showing that the closed options ignore
		// the press.
		m.Do(audio.Substring(audio.IndexOf("(click ") + 1).TrimEnd(')'));
		Assert.True(UserPrefs.Boolean["Music"]);
		Assert.Contains("quit", m.Do("key esc"));
	}

	[Fact]
	public void LevelSelectAnswersItsKeysAfterACrowMartVisit()
	{
		m.Start();
		MenuJobTests.Shows(m.Screen("tap start", "tap story", "tap crowmart.png", "tap back.png", "key esc"), "Select Mode");
	}

	[Fact]
	public void AWorldOpenedInTheSessionShowsItsRealTitle()
	{
		// Slot 0 holds the completed first cutscene and slots 1 to 10 mark levels 1-1 to 1-10 won,
		// seeded with 500 orbs.
		string[] done = new string[11];
		done[0] = MenuJobTests.Cut1Done;
		for (int i = 1; i <= 10; i++) done[i] = "<LevelProgress name=\"1-" + i + "\" completed=\"True\"><PlatformProgress /></LevelProgress>";
		m.Start(MenuJobTests.Seed("orbsCollected=\"500\"", done));
		// Before the skip, the next world shows the title text it has while not yet open.
		MenuJobTests.Shows(m.Screen("tap start", "tap story", "tap level_select_arrow.png", "frames 30"), "???? ????");
		// Buying a level skip in CrowMart's assist tab opens the next world during the session,
		// and the world page must then show its real name and picture.
		m.Do("tap crowmart.png", "tap crowmart_tabAssist.png", "tap Skip Current Level", "tap back.png");
		MenuJobTests.Shows(m.Screen("tap level_select_arrow.png", "frames 30"), "Dark City", "worldSelect_DarkCity.png");
	}

	[Fact]
	public void FirstPagesLeftArrowStaysHiddenAfterALargeViewOrASlideshow()
	{
		m.Start(MenuJobTests.Seed("", "<Item name=\"CrowFeather\" />", "<Pedestal slides=\"DarkForest\" />"));
		string souvenirs = m.Screen("tap start", "tap souvenirs", "tap CrowFeather_small.png", "key esc");
		// One match means only the right arrow is listed, with the left one still hidden.
		Assert.Single(Regex.Matches(souvenirs, "level_select_arrow.png"));
		string transmissions = m.Screen("tap back.png", "tap transmissions", "tap slideButton_DarkForest.png", "key esc", "frames 60");
		Assert.Single(Regex.Matches(transmissions, "level_select_arrow.png"));
	}

	[Fact]
	public void TomeOrbCounterShowsTheOrbsLeftAfterAPurchase()
	{
		m.Start(MenuJobTests.Seed("orbsCollected=\"400\"", "<Pedestal slides=\"DarkForest\" />"));
		string page = m.Screen("tap start", "tap tome", "tap ???????? ?? ???? ??????", "dialog Unlock");
		MenuJobTests.Shows(page, "Pedestal of Dark Forest", "300");
		// After the 100-orb unlock the counter reads 300, and the old 400 must be gone from the
		// page.
		Assert.DoesNotContain("\"400\"", page);
	}

	[Fact]
	public void AnUnlockedCutSceneInTransmissionsPlaysIt()
	{
		m.Start(MenuJobTests.Seed("", MenuJobTests.Cut1Done, MenuJobTests.Cut1Done.Replace("cutScene1", "cutScene2")));
		m.Do("tap start", "tap transmissions", "tap levelSelect_Movie02.png", "frames 60");
		Assert.Equal("cutScene2", Application.loadedLevelName);
	}

	[Fact]
	public void ProgressWonWithCloudSaveOnShowsInASecondDataFolderSharingTheCloud()
	{
		string cloud = LaunchTests.NewData(), first = LaunchTests.NewData(), second = LaunchTests.NewData();
		// The second folder turns cloud save on first. The first folder then earns orbs with cloud
		// off, so no progress file reaches the cloud. It turns cloud on and earns again, reaching
		// 200. A new runner on the second folder must read 200 and write it into its own file.
		Runner r = new Runner("--data", second, "--cloud", cloud);
		foreach (string c in new[] { "tap buttonGear1.png", "tap cloud.png" }) r.Do(c);
		r = new Runner("--data", first, "--cloud", cloud);
		foreach (string c in new[] { "tap crowmart.png", "tap freeorbs3.png", "tap Watch a Video" }) r.Do(c);
		Assert.False(File.Exists(Path.Combine(cloud, GameProgress.progressFileName)));
		foreach (string c in new[] { "key esc", "tap buttonGear1.png", "tap cloud.png", "tap crowmart.png", "tap freeorbs3.png", "tap Watch a Video" }) r.Do(c);
		Assert.Equal(200, GameProgress.instance.orbsCollected);
		new Runner("--data", second, "--cloud", cloud);
		Assert.Equal(200, GameProgress.instance.orbsCollected);
		Assert.Contains("orbsCollected=\"200\"", File.ReadAllText(Path.Combine(second, GameProgress.progressFileName)));
	}

	[Fact]
	public void OrbCounterEndsOnTheTotalWhenOrbsChangeWhileItCounts()
	{
		m.Start(MenuJobTests.Seed("orbsCollected=\"2500\""));
		m.Do("tap crowmart.png", "tap crowmart_tabAssist.png", "tap Extra Heart", "tap freeorbs3.png", "tap Watch a Video");
		// After 600 frames the counter must rest on the final total, not a value from before the
		// purchase or the reward.
		MenuJobTests.Shows(m.Screen("frames 600"), "600");
	}

	[Fact]
	public void TransmissionPageButtonsHideWhileASlideshowPlays()
	{
		m.Start(MenuJobTests.Seed("", "<Pedestal slides=\"DarkForest\" />"));
		string show = m.Screen("tap start", "tap transmissions", "tap slideButton_DarkForest.png");
		Assert.DoesNotContain("slideButton_DarkForest.png", show);
		Assert.DoesNotContain("slideButton_Locked.png", show);
		// The page buttons are hidden while the slideshow plays and return after esc and 60
		// frames.
		MenuJobTests.Shows(m.Screen("key esc", "frames 60"), "slideButton_DarkForest.png", "slideButton_Locked.png");
	}
}
