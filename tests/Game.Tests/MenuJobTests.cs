/*
 * Drives the game's touch menus through a Runner started on a throwaway data folder, sending tap,
 * key, dialog and frames commands and asserting on the text listing returned by the "screen"
 * command and on the static state of UserPrefs, UserDialog, GameProgress and Application. Seed
 * writes a progress.xml before the run starts, so a test can begin with chosen levels, purchases
 * or orbs. Start must come before Do or Screen, because they use the runner it sets. Several tests
 * read the written save back through Saved, and the last one starts a second run on the same
 * folder.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The jobs of the touch menus, played through the start: taps, keys and dialog buttons.
public class MenuJobTests
{
	/// <summary>
	/// Runner of the latest Start; each Start replaces it, so Do and Screen always talk to the
	/// newest run.
	/// </summary>
	Runner r;
	/// <summary>
	/// Data folder of the latest Start; the music test reads PlayerPrefs.json from it.
	/// </summary>
	string data;

	// A data folder holding a progress.xml as GameProgress.Save writes it, made of these elements
	// (<LevelProgress .../>, <Purchase .../>, <Item .../>, <Pedestal .../>, <Baby .../>).
	internal static string Seed(string attributes, params string[] parts)
	{
		string dir = LaunchTests.NewData();
		// The attributes text goes verbatim into the root element, for example
		// orbsCollected="700".
		StringBuilder b = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><GameProgress " + attributes + ">");
		// Each entry pairs a container element with the name of its children, so "Levels
		// LevelProgress" gives a Levels element holding LevelProgress elements; all nine
		// containers are written in this order whether or not any part belongs to them.
		foreach (string s in new[] { "Levels LevelProgress", "Hearts Heart", "OrbBoxes OrbBox", "Pedestals Pedestal", "Purchases Purchase", "Collection Item", "Tome Page", "Abilities Ability", "BabyBook Baby" })
		{
			string[] n = s.Split(' ');
			string inner = "";
			foreach (string p in parts)
				if (p.StartsWith("<" + n[1] + " ")) inner += p;
			// An empty container is written self-closing; for example Seed("", Cut1Done) gives the
			// Levels element holding that one LevelProgress, followed by an empty Hearts element
			// and so on.
			b.Append(inner == "" ? "<" + n[0] + " />" : "<" + n[0] + ">" + inner + "</" + n[0] + ">");
		}
		// The root is closed here, after all containers, and the file name comes from
		// GameProgress.progressFileName.
		File.WriteAllText(Path.Combine(dir, GameProgress.progressFileName), b + "</GameProgress>");
		return dir;
	}

	/// <summary>
	/// A finished first cutscene: with it, level 1-1 opens while 1-2 stays locked, and a progress
	/// reset marks it not completed.
	/// </summary>
	internal const string Cut1Done = "<LevelProgress name=\"cutScene1\" completed=\"True\"><UnknownProgress /></LevelProgress>";

	internal void Start(string dir = null)
	{
		// Without a folder the run starts from an empty one, so with no saved progress.
		data = dir ?? LaunchTests.NewData();
		// The run starts in the constructor; tests read GameProgress.instance straight after
		// Start.
		r = new Runner("--data", data);
	}

	internal string Do(params string[] commands)
	{
		string o = "";
		// Only the last command's output is kept, so a test that checks a message, such as an
		// OpenURL line, must send that command last.
		foreach (string c in commands) o = r.Do(c);
		return o;
	}

	internal string Screen(params string[] commands)
	{
		Do(commands);
		// The listing is taken after all the commands have run.
		return r.Do("screen");
	}

	/// <summary>
	/// Read from GameProgress.LocalPath, so it shows what the game itself wrote for the current
	/// run.
	/// </summary>
	string Saved { get { return File.ReadAllText(GameProgress.LocalPath); } }

	// The listing line of the first element shown with this name or text.
	internal static string Line(string screen, string name)
	{
		// Returns the first line holding the name in quotes, or null when no line does.
		foreach (string l in screen.Split('\n'))
			if (l.Contains("\"" + name + "\"")) return l;
		return null;
	}

	internal static void Shows(string screen, params string[] texts)
	{
		// Quoting the text means "1-1" doesn't match inside "1-12" and "start" only matches an
		// element shown with exactly that text.
		foreach (string t in texts) Assert.Contains("\"" + t + "\"", screen);
	}

	// ---- main menu and its options ----

	[Fact]
	public void StartOpensTheModeHubAndBackReturnsToTheMainMenu()
	{
		Start();
		string hub = Screen("tap start");
		Shows(hub, "Select Mode", "Story", "Souvenirs", "Transmissions", "Baby Book", "Tome");
		// The quoted "start" being gone means the main menu's start button is no longer listed,
		// not merely covered.
		Assert.DoesNotContain("\"start\"", hub);
		string main = Screen("tap back.png");
		Shows(main, "start", "buttonGear1.png");
		Assert.DoesNotContain("Select Mode", main);
	}

	[Fact]
	public void MusicButtonStopsAndRestartsTheMusicAndKeepsThePref()
	{
		Start();
		// The options panel reports the music state; on fresh data it is playing.
		Assert.Contains("music: playing", Screen("tap buttonGear1.png"));
		Assert.Contains("music: stopped", Screen("tap audio.png"));
		Assert.False(UserPrefs.Boolean["Music"]);
		// The pref is stored in the data folder's PlayerPrefs.json as the int 0.
		Assert.Contains("\"Music\": \"i:0\"", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
		Assert.Contains("music: playing", Screen("tap audio.png"));
		Assert.True(UserPrefs.Boolean["Music"]);
	}

	[Fact]
	public void FrameRateDialogSetsTheChosenRate()
	{
		Start();
		Do("tap buttonGear1.png", "tap fps");
		Assert.True(UserDialog.IsOpen);
		Assert.Equal("FPS", UserDialog.Title);
		Assert.Equal(new[] { "Keep (Recommended)", "High", "Low" }, UserDialog.Buttons);
		Do("dialog Low");
		Assert.False(UserDialog.IsOpen);
		// Low sets 30 and High sets 40; Keep leaves the rate as it was, so it is still 40 after
		// High.
		Assert.Equal(30, Application.targetFrameRate);
		Do("tap fps", "dialog High");
		Assert.Equal(40, Application.targetFrameRate);
		Do("tap fps", "dialog Keep (Recommended)");
		Assert.Equal(40, Application.targetFrameRate);
	}

	[Fact]
	public void RecordingModeButtonCyclesThePrefAndItsIcon()
	{
		Start();
		// The pref cycles Game, Audio, Facecam, Off and back to Game; each tap uses the icon shown
		// at that moment, and Off and Game share the logo icon.
		Assert.Equal("Game", UserPrefs.String["Everyplay"]);
		Shows(Screen("tap buttonGear1.png"), "everyplay-logo.png");
		Shows(Screen("tap everyplay-logo.png"), "icon-audio.png");
		Assert.Equal("Audio", UserPrefs.String["Everyplay"]);
		Shows(Screen("tap icon-audio.png"), "icon-facecam.png");
		Assert.Equal("Facecam", UserPrefs.String["Everyplay"]);
		Shows(Screen("tap icon-facecam.png"), "everyplay-logo.png");
		Assert.Equal("Off", UserPrefs.String["Everyplay"]);
		Do("tap everyplay-logo.png");
		Assert.Equal("Game", UserPrefs.String["Everyplay"]);
	}

	[Fact]
	public void CloudSaveButtonTogglesThePrefAndTheProgressCloudCopy()
	{
		Start();
		// Off on fresh data; the pref and GameProgress.cloudSave are switched together.
		Assert.False(UserPrefs.Boolean["CloudSave"]);
		Do("tap buttonGear1.png", "tap cloud.png");
		Assert.True(UserPrefs.Boolean["CloudSave"]);
		Assert.True(GameProgress.cloudSave);
		Do("tap cloud.png");
		Assert.False(UserPrefs.Boolean["CloudSave"]);
		Assert.False(GameProgress.cloudSave);
	}

	[Fact]
	public void CreditsRollAndBackEndsThem()
	{
		Start();
		string credits = Screen("tap buttonGear1.png", "tap i");
		Shows(credits, "Credits", "Programming", "The programming team");
		Assert.DoesNotContain("\"start\"", credits);
		// Esc leaves the credits and lands on the main menu with its start button.
		string back = Screen("key esc");
		Assert.DoesNotContain("\"Credits\"", back);
		Shows(back, "start");
	}

	[Fact]
	public void ShareLinksAskThenOpenTheirUrl()
	{
		Start();
		Do("tap buttonGear1.png", "tap fb_Button.png");
		Assert.Equal("Facebook", UserDialog.Title);
		// The Go button's output carries the OpenURL line, which is why it is the last command in
		// this Do.
		Assert.Contains("OpenURL: https://www.facebook.com/100000000000001", Do("dialog Go"));
		Do("tap twitter_Button.png");
		Assert.Equal("Twitter", UserDialog.Title);
		// Cancel closes the dialog without opening anything.
		Assert.DoesNotContain("OpenURL", Do("dialog Cancel"));
		Do("tap twitter_Button.png");
		Assert.Contains("OpenURL: https://twitter.com/ExampleGameNews", Do("dialog Go"));
	}

	[Fact]
	public void ResetProgressAsksTwiceThenClearsTheLevelsButKeepsPurchases()
	{
		// Seeded with 700 orbs, the first cutscene done and an active ExtraHeart purchase, so the
		// reset can be checked against all three.
		Start(Seed("orbsCollected=\"700\"", Cut1Done, "<Purchase name=\"ExtraHeart\" active=\"True\" />"));
		Assert.True(GameProgress.instance["cutScene1"].completed);
		// Keep on the first question leaves the progress as it was.
		Do("tap buttonGear1.png", "tap reset_progress.png", "dialog Keep");
		Assert.True(GameProgress.instance["cutScene1"].completed);
		Do("tap reset_progress.png");
		Assert.Equal("Reset?", UserDialog.Title);
		// The first Reset only brings up the second question; progress is still intact until that
		// one is answered.
		Do("dialog Reset");
		Assert.Equal("Really Reset?", UserDialog.Title);
		Assert.True(GameProgress.instance["cutScene1"].completed);
		Do("dialog Reset");
		Assert.False(UserDialog.IsOpen);
		Assert.False(GameProgress.instance["cutScene1"].completed);
		// The saved level entry stays in the file with completed False rather than being removed.
		Assert.Contains("name=\"cutScene1\" completed=\"False\"", Saved);
		// Reset leaves orbs and purchases untouched: still 700 orbs and ExtraHeart active.
		Assert.Equal(700, GameProgress.instance.orbsCollected);
		Assert.True(GameProgress.instance.IsPurchaseActive("ExtraHeart"));
	}

	// ---- level select ----

	[Fact]
	public void LockedLevelStaysShutAndAnOpenOneLoadsItsScene()
	{
		// Only the first cutscene is done, which opens 1-1 but not 1-2.
		Start(Seed("", Cut1Done));
		Shows(Screen("tap start", "tap story"), "Dark Forest", "1-1", "1-2");
		// After 60 frames a tap on the locked 1-2 still shows the level select and the main menu
		// scene stays loaded.
		Shows(Screen("tap 1-2", "frames 60"), "Dark Forest");
		Assert.Equal("MainMenu_PC", Application.loadedLevelName);
		Do("tap 1-1", "frames 60");
		Assert.Equal("1-1", Application.loadedLevelName);
	}

	[Fact]
	public void ArrowAndTabsTurnWholePages()
	{
		Start();
		// The arrow turns to the next whole page; the 30 frames let the turn finish before the
		// listing is read.
		string next = Screen("tap start", "tap story", "tap level_select_arrow.png", "frames 30");
		Shows(next, "???? ????", "2-1", "2-8");
		Assert.DoesNotContain("\"1-1\"", next);
		// The desert tab jumps straight to its own page, which lists 4-1 to 4-5 and none of the
		// page before it.
		string desert = Screen("tap worldSelect_Desert.png", "frames 60");
		Shows(desert, "Desert", "4-1", "4-5");
		Assert.DoesNotContain("\"3-6\"", desert);
	}

	[Fact]
	public void SandWorldWarnsBeforeEntering()
	{
		// Owning SandWorld makes the desert page's movie button open a warning first.
		Start(Seed("", "<Purchase name=\"SandWorld\" active=\"True\" />"));
		Shows(Screen("tap start", "tap story", "tap worldSelect_Desert.png", "frames 60"), "Desert");
		Do("tap levelSelect_Movie03.png");
		Assert.Equal("Sand World", UserDialog.Title);
		Assert.Equal(new[] { "Cancel", "Enter" }, UserDialog.Buttons);
		Do("dialog Cancel");
		// Cancel closes the warning and keeps the menu scene loaded.
		Assert.Equal("MainMenu_PC", Application.loadedLevelName);
		Do("tap levelSelect_Movie03.png", "dialog Enter", "frames 60");
		// Enter loads the third cutscene.
		Assert.Equal("cutScene3", Application.loadedLevelName);
	}

	// ---- the Crow Mart ----

	[Fact]
	public void ShopSellsAnItemForOrbs()
	{
		// ExtraHeart costs 2000 orbs, as the refusal test's message shows, so 2500 leaves 500.
		Start(Seed("orbsCollected=\"2500\""));
		string shop = Screen("tap crowmart.png", "tap crowmart_tabAssist.png", "tap Extra Heart", "frames 60");
		Assert.Equal(500, GameProgress.instance.orbsCollected);
		Assert.True(GameProgress.instance.IsPurchaseActive("ExtraHeart"));
		Assert.Contains("name=\"ExtraHeart\" active=\"True\"", Saved);
		// The shop marks the item as bought and shows the new orb count.
		Shows(shop, "crowMart_purchaseON.png", "500");
	}

	[Fact]
	public void ShopRefusesAnItemWhenOrbsAreTooFew()
	{
		// One orb short of the 2000 the item costs.
		Start(Seed("orbsCollected=\"1999\""));
		Do("tap crowmart.png", "tap crowmart_tabAssist.png", "tap Extra Heart");
		Assert.Equal("Not Enough Orbs", UserDialog.Title);
		Assert.Equal("Extra Heart costs 2000 orbs. You have 1999.", UserDialog.Message);
		Assert.Equal(1999, GameProgress.instance.orbsCollected);
		// No purchase record is kept at all, not even an inactive one.
		Assert.False(GameProgress.instance.IsPurchaseStored("ExtraHeart"));
	}

	[Fact]
	public void ShopSwitchesBetweenOwnedItemsForFree()
	{
		// Both skins are owned but only the first is active; 10 orbs is far below any price, so
		// switching must cost nothing.
		Start(Seed("orbsCollected=\"10\"", "<Purchase name=\"MenuSkin1\" active=\"True\" />", "<Purchase name=\"MenuSkin2\" active=\"False\" />"));
		Do("tap crowmart.png", "tap crowmart_tabUnlocks.png", "tap Menu: The Moon");
		Assert.True(GameProgress.instance.IsPurchaseActive("MenuSkin2"));
		Assert.False(GameProgress.instance.IsPurchaseActive("MenuSkin1"));
		Assert.Equal(10, GameProgress.instance.orbsCollected);
		Assert.Contains("name=\"MenuSkin2\" active=\"True\"", Saved);
	}

	[Fact]
	public void RealMoneyItemsStayUnpaid()
	{
		Start();
		string shop = Screen("tap crowmart.png");
		// Real-money items are listed but their bar is disabled.
		Assert.Contains("disabled", Line(shop, "crowmart_fadebar.png"));
		// Tapping one changes neither orbs nor purchases.
		Do("tap Pouch of Orbs");
		Assert.Equal(0, GameProgress.instance.orbsCollected);
		Assert.False(GameProgress.instance.IsPurchaseStored("100Orbs"));
		// Restore ends in a failure dialog and stores nothing.
		Do("tap restore_purchase.png");
		Assert.Equal("Restore Failed", UserDialog.Title);
		Assert.False(GameProgress.instance.IsPurchaseStored("Tome"));
	}

	[Fact]
	public void WatchingAnAdGivesFreeOrbs()
	{
		Start();
		Shows(Screen("tap crowmart.png", "tap freeorbs3.png"), "Watch a Video", "+ 100");
		// The tap's output carries the ad notice; orbs go from 0 to 100 and are saved at once.
		Assert.Contains("Advertisement shown", Do("tap Watch a Video"));
		Assert.Equal(100, GameProgress.instance.orbsCollected);
		Assert.Contains("orbsCollected=\"100\"", Saved);
	}

	// ---- books, galleries and modes ----

	[Fact]
	public void BabyBookOpensTheFoundBabysPageOnly()
	{
		// Only the helper baby is found, so the book shows its name and icon at full strength.
		Start(Seed("", "<Baby name=\"HelperBaby\" />"));
		string index = Screen("tap start", "tap baby book");
		Shows(index, "Index", "Helper Baby");
		// An unfound baby's name is not shown, and its icon is drawn at alpha 0.5.
		Assert.DoesNotContain("Shadow Dragon", index);
		Assert.DoesNotContain("alpha", Line(index, "baby_HelperBaby.png"));
		Assert.Contains("alpha 0.5", Line(index, "baby_DragonBaby.png"));
		// Tapping the found baby opens its page.
		Shows(Screen("tap Helper Baby"), "Infans adiutor", "Follows the brave");
	}

	[Fact]
	public void CollectionsShowACollectedSouvenir()
	{
		Start(Seed("", "<Item name=\"CrowFeather\" />"));
		Shows(Screen("tap start", "tap souvenirs"), "Souvenirs", "CrowFeather_small.png");
		// Tapping the small icon opens the souvenir's large picture and where it was found.
		Shows(Screen("tap CrowFeather_small.png"), "CrowFeather.png", "Found in The Darkness Comes.");
	}

	[Fact]
	public void TomePageIsBoughtForOrbs()
	{
		// 3000 orbs and the Dark Forest pedestal found, which offers its tome page for 100 orbs.
		Start(Seed("orbsCollected=\"3000\"", "<Pedestal slides=\"DarkForest\" />"));
		Shows(Screen("tap start", "tap tome"), "Chapter 1", "???????? ?? ???? ??????", "100");
		Do("tap ???????? ?? ???? ??????");
		Assert.Equal("Unlock for 100 orbs?", UserDialog.Message);
		// Unlocking takes the 100 orbs, 3000 down to 2900, and shows the page.
		string page = Screen("dialog Unlock");
		Assert.Equal(2900, GameProgress.instance.orbsCollected);
		Assert.True(GameProgress.instance.IsTomePagePurchased("Pedestal of Dark Forest"));
		// The page name is saved in lower case, while IsTomePagePurchased is asked with the title
		// as shown.
		Assert.Contains("<Page name=\"pedestal of dark forest\" />", Saved);
		Shows(page, "Pedestal of Dark Forest");
	}

	[Fact]
	public void TransmissionsPlayAFoundPedestalsSlides()
	{
		Start(Seed("", "<Pedestal slides=\"DarkForest\" />"));
		string menu = Screen("tap start", "tap transmissions");
		// The found pedestal gets its own slide button; the others stay locked.
		Shows(menu, "Cut Scenes", "Transmissions", "slideButton_DarkForest.png", "slideButton_Locked.png");
		// Tapping it plays that pedestal's slides.
		Shows(Screen("tap slideButton_DarkForest.png"), "darkWorld_intro.png");
	}

	[Fact]
	public void InfiniteSpaceOpensOnlyWhenBoughtAndStartsTheMode()
	{
		Start();
		// Without the purchase the infinite space screen does not open.
		Assert.DoesNotContain("INFINITE", Screen("tap start", "tap infinite space"));
		// A second Start begins a new run, seeded with the mode bought.
		Start(Seed("", "<Purchase name=\"InfiniteSpaceMode\" active=\"True\" />"));
		Shows(Screen("tap start", "tap infinite space"), "INFINITE\\nSPACE", "BRONZE", "50", "300");
		Do("tap levelButton_S1.png", "frames 60");
		// The dialog title is the failure message, so an unexpected dialog names itself.
		Assert.False(UserDialog.IsOpen, UserDialog.Title);
		Assert.Equal("InfiniteSpace", Application.loadedLevelName);
	}

	[Fact]
	public void NoticeMarkShowsUntilItsMenuIsSeen()
	{
		Start(Seed("noticeCollection=\"True\""));
		// Exactly one "!" mark is shown on the hub while the flag is set.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(Screen("tap start"), "text \"!\""));
		// Visiting the souvenirs and coming back clears the mark and saves the flag as False.
		string hub = Screen("tap souvenirs", "tap back.png");
		Shows(hub, "Select Mode");
		Assert.DoesNotContain("\"!\"", hub);
		Assert.Contains("noticeCollection=\"False\"", Saved);
	}

	// ---- two runs on one data folder ----

	[Fact]
	public void ProgressAndPrefsMadeInTheMenusAreKeptForTheNextRun()
	{
		// Both runs use this one folder, so the second reads what the first wrote.
		string dir = Seed("orbsCollected=\"2500\"");
		Start(dir);
		// Turns the music off, then buys ExtraHeart, taking 2500 orbs down to 500.
		Do("tap buttonGear1.png", "tap audio.png", "tap buttonGear1.png", "tap crowmart.png", "tap crowmart_tabAssist.png", "tap Extra Heart");
		Start(dir);
		// The second run's first screen already has the music stopped from the saved pref.
		Assert.Contains("music: stopped", r.Do("screen"));
		Assert.Equal(500, GameProgress.instance.orbsCollected);
		Shows(Screen("tap crowmart.png", "tap crowmart_tabAssist.png"), "500", "crowMart_purchaseON.png");
	}
}
