/*
 * Builds menu scenes in code. Register maps scene names to builder methods, and each builder makes
 * a camera, UI toolkit objects, and sound and music objects. It then fills the menus' fields from
 * level metadata, the purchasable catalogue and enum values. The touch menu spreads its menus
 * along x with one camera target each. The PC menu builds uGUI screens that hand control to each
 * other by flipping Interactable flags from button listeners. ListControls walks whatever scene is
 * live and prints its visible uGUI controls grouped by screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Builders of the title, "loading" and "MainMenu_PC" scenes: the objects their scripts look up, with
// plain inspector data drawn from the data files. Art is blank.
public static class MenuScenes
{
	public static bool Pc;   // "MainMenu_PC" holds the uGUI PC screens instead of the touch menus

	/// <summary>
	/// Shared by the touch and PC menus, so both get the same sound names, each loaded as a clip
	/// from Resources under that name.
	/// </summary>
	static readonly string[] menuSounds = { "ButtonPress", "ButtonLock", "Swipe", "Purchase", "ButtonClick" };

	public static void Register()
	{
		EngineHost.RegisterScene("Title", Title);
		EngineHost.RegisterScene("loading", Loading);
		// Pc is read when the scene is built, not when it is registered, so setting it any time
		// before loading "MainMenu_PC" picks the variant.
		EngineHost.RegisterScene("MainMenu_PC", () => { if (Pc) PcMenu(); else TouchMenu(); });
	}

	/// <summary>
	/// Read through on every use rather than cached, so every query below sees the metadata as it
	/// is when the scene is built.
	/// </summary>
	static LevelDetails[] Levels { get { return LevelMetadatas.Instance.levels; } }

	// ---- shared pieces ----

	public static Camera MainCamera(Vector3 pos)
	{
		return SceneKit.Make("Main Camera", null, pos, "MainCamera", 0, typeof(Camera), typeof(AudioListener)).GetComponent<Camera>();
	}

	// The UIToolkit root: the UI object with one toolkit per texture atlas under it.
	public static GameObject UiRoot()
	{
		return SceneKit.Make("UI", typeof(UI));
	}

	public static UIToolkit Toolkit(GameObject ui, string name, string config, params Type[] more)
	{
		// The toolkit shares the UI root's layer and sits at its origin; each extra type in more
		// is added to the same object, so a menu script lives beside its toolkit.
		GameObject go = SceneKit.Make(name, ui.transform, Vector3.zero, null, ui.layer, typeof(UIToolkit));
		foreach (Type t in more) SceneKit.Add(go, t);
		UIToolkit kit = go.GetComponent<UIToolkit>();
		kit.texturePackerConfigName = config;
		return kit;
	}

	public static GenericSoundScript Sounds(GameObject go, params string[] names)
	{
		SceneKit.Get<AudioSource>(go);
		GenericSoundScript s = SceneKit.Get<GenericSoundScript>(go);
		// Builds one Sound per name, pairing the name with the Resources clip of the same name in
		// the order given.
		s.sounds = names.Select(n => SceneKit.New<GenericSoundScript.Sound>("audioName", n, "clip", Resources.Load<AudioClip>(n))).ToArray();
		return s;
	}

	// The music object every scene finds by name; it survives loads until the next loading scene.
	public static MusicHandler Music(string clip)
	{
		MusicHandler m = SceneKit.Make("MusicHandler", typeof(AudioSource), typeof(MusicHandler)).GetComponent<MusicHandler>();
		m.levelMusic = Resources.Load<AudioClip>(clip);
		// Looping is forced here so the menu track repeats regardless of how MusicHandler starts
		// playback.
		m.audio.loop = true;
		return m;
	}

	// ---- title and loading ----

	static void Title()
	{
		MainCamera(new Vector3(0, 0, -10));
		SceneKit.Make("TitleTasks", typeof(TitleTasks));
	}

	static void Loading()
	{
		MainCamera(new Vector3(0, 0, -10));
		// Unlike the touch menu, the loading scene puts UI and UIToolkit on one object with no
		// texture atlas config set.
		SceneKit.Make("UI", typeof(UI), typeof(UIToolkit));
		SceneKit.Make("LoadingScene", typeof(LoadingScene));
	}

	// ---- touch menus ----

	static void TouchMenu()
	{
		// Set before any toolkit is made, so anything sized from the "Book.png" frame during setup
		// already reads 880 by 540.
		UIToolkit.FrameSizes["Book.png"] = new Vector2(880, 540);   // the books' and tome's lists are sized from it
		MainCamera(new Vector3(0, 0, -10));
		GameObject targets = SceneKit.Make("CameraTargets");
		// Each camera target is a child of CameraTargets at height 0 and z -10, which matches the
		// main camera, so moving to a menu only changes x.
		Func<string, float, Transform> target = (n, x) => SceneKit.Make(n, targets.transform, new Vector3(x, 0, -10), null, 0).transform;

		// MainMenu wakes first (its Awake sets the managers the other menus use), so it is the first
		// object under UI.
		GameObject ui = UiRoot();
		UIToolkit menuKit = Toolkit(ui, "MainMenu", "MainMenu", typeof(MainMenu));
		Toolkit(ui, "Common", "Common");
		Toolkit(ui, "DarkenedGUI", "DarkenedGUI", typeof(DarkenedGUI));
		Toolkit(ui, "PedestalSlideshow", "Pedestal_Misc", typeof(PedestalSlideshow));
		UIToolkit tomeArt = Toolkit(ui, "TomeArt", "TomeArt");

		Sounds(SceneKit.Make("MenuSound"), menuSounds);
		Music("MenuMusic");

		// Backgrounds: one group per environment and one per menu-skin purchase.
		GameObject backgrounds = SceneKit.Make("Backgrounds");
		MainMenu main = menuKit.GetComponent<MainMenu>();
		main.configName = "MainMenu";
		// One group per LevelEnvironment value, in enum order, each backed by its own
		// "Background_" child under Backgrounds.
		main.environmentGroups = ((LevelEnvironment[])Enum.GetValues(typeof(LevelEnvironment))).Select(e =>
			SceneKit.New<MainMenu.MenuEnvironment>("environment", e, "objectGroup", Background(backgrounds, e.ToString()))).ToArray();
		main.purchaseGroups = MenuSkins().Select(id =>
			SceneKit.New<MainMenu.PurchaseEnvironment>("id", id, "objectGroup", Background(backgrounds, id))).ToArray();
		main.cameraTarget = target("MainMenuTarget", 0);

		GameObject menus = SceneKit.Make("Menus");
		// Creates the menu as a child of Menus with type t, sets its config name, and gives it a
		// camera target named after it at x. The menus below sit 2000 apart, from 0 up to 14000.
		Func<string, Type, string, float, MenuBase> menu = (n, t, config, x) =>
		{
			MenuBase m = (MenuBase)SceneKit.Child(menus, n, t).transform.GetComponent(t);
			SceneKit.Set(m, "configName", config);
			m.cameraTarget = target(n + "Target", x);
			return m;
		};
		menu("ModeSelect", typeof(ModeSelect), "ModeSelect", 0);

		LevelSelectMenu levels = (LevelSelectMenu)menu("LevelSelectMenu", typeof(LevelSelectMenu), "LevelSelect", 2000);
		int movie = 1;
		// The counter advances once per cutscene as ToArray runs, giving two-digit names: the
		// first cutscene gets "levelSelect_Movie01.png" and the twelfth "levelSelect_Movie12.png".
		levels.cutscenes = Levels.Where(l => l.type == LevelType.Cutscene).Select(l =>
			SceneKit.New<LevelSelectMenu.LevelIcon>("name", l.name, "iconName", "levelSelect_Movie" + (movie / 10) + (movie++ % 10) + ".png")).ToArray();
		// Environments that have levels sort by the index of their first level. Those with none
		// sort after them by 1000 plus their enum value and show the coming-soon image instead of
		// an empty list.
		levels.worlds = new[] { SceneKit.New<LevelSelectMenu.World>("name", "Story", "environments",
			((LevelEnvironment[])Enum.GetValues(typeof(LevelEnvironment))).OrderBy(e => Levels.Any(l => l.environment == e) ? Array.FindIndex(Levels, l => l.environment == e) : 1000 + (int)e)
			.Select(e => SceneKit.New<LevelSelectMenu.WorldEnvironment>("Name", FriendlyEnvironmentNames.Instance[e], "environment", e,
				"emptyEnvImage", Levels.Any(l => l.environment == e) ? "" : "levelSelect_comingSoon.png", "buttonColorMuiltiplier", Color.white)).ToArray()) };

		// The order gains are fixed here rather than read from the catalogue: 100 orbs for the
		// video item and 50 for each share item.
		CrowmartMenu mart = (CrowmartMenu)menu("CrowmartMenu", typeof(CrowmartMenu), "Crowmart", 4000);
		mart.purchasableSets = ShopSets();
		mart.orbGainSet = SceneKit.New<CrowmartMenu.OrbGainSet>("collection", new[] {
			SceneKit.New<CrowmartMenu.OrbGainItem>("id", "WatchVid", "dialogText", "Watch a Video", "orbsGained", 100),
			SceneKit.New<CrowmartMenu.OrbGainItem>("id", "ShareFacebook", "dialogText", "Share on Facebook", "orbsGained", 50),
			SceneKit.New<CrowmartMenu.OrbGainItem>("id", "ShareTwitter", "dialogText", "Share on Twitter", "orbsGained", 50) });

		BabyBookMenu book = (BabyBookMenu)menu("BabyBookMenu", typeof(BabyBookMenu), "BabyBook", 6000);
		// Each Baby call marked true needs a purchase, so Chapter drops it unless the catalogue
		// holds its lookup name; the last chapter can end up with no pages.
		book.chapters = new[] {
			Chapter("Dark Forest", Baby("Dark Baby", "DarkBaby", "Tenebris infans"), Baby("Bat Goat", "BatGoat", "Capra vespertilio")),
			Chapter("Dark City", Baby("Fat Cat", "FatCat", "Felis obesus")),
			Chapter("Moon", Baby("Robo Rex", "RoboRex", "Tyrannus machina")),
			Chapter("Crow Mart", Baby("Helper Baby", "HelperBaby", "Infans adiutor", true), Baby("Shadow Dragon", "DragonBaby", "Draco umbrae", true),
				Baby("Night Flyer", "AltBabySkin1", "Tenebris volans", true), Baby("Fairy Grub", "AltBabySkin2", "Larva nympha", true),
				Baby("Mac", "AltBabySkin3", "Tenebris machina", true)) };

		CollectionsMenu souvenirs = (CollectionsMenu)menu("CollectionsMenu", typeof(CollectionsMenu), "Collection", 8000);
		// One collection per environment that has collection levels, in order of first appearance,
		// since GroupBy keeps that order. Each item takes its image names from the level's hidden
		// item name plus "_small.png" or ".png".
		souvenirs.collections = Levels.Where(l => l.hidden == LevelHidden.Collection).GroupBy(l => l.environment).Select(g =>
			SceneKit.New<CollectionsMenu.Collection>("name", FriendlyEnvironmentNames.Instance[g.Key], "items", g.Select(l =>
				SceneKit.New<CollectionsMenu.Item>("name", l.hiddenItemName, "smallImage", l.hiddenItemName + "_small.png", "largeImage", l.hiddenItemName + ".png",
					"text", "Found in " + l.FriendlyNameOrName + ".", "useLevel", false, "levelUnlock", l.name)).ToArray())).ToArray();

		TomeMenu tome = (TomeMenu)menu("TomeMenu", typeof(TomeMenu), "Tome", 10000);
		// The tome pages carry the TomeArt toolkit as their manager, so their images are looked up
		// in that atlas.
		tome.chapters = TomeChapters(tomeArt);

		TransmissionMenu transmissions = (TransmissionMenu)menu("TransmissionMenu", typeof(TransmissionMenu), "Transmissions", 12000);
		transmissions.pages = TransmissionPages();

		menu("InfiniteSpaceMenu", typeof(InfiniteSpaceMenu), "InfiniteSpaceMenu", 14000);
	}

	static GameObject Background(GameObject parent, string name)
	{
		// Each background is an animated "Backdrop" sprite under the shared Backgrounds parent,
		// named "Background_" plus the environment or skin id.
		GameObject g = SceneKit.Child(parent, "Background_" + name);
		SceneKit.AnimSprite(g, "Backdrop");
		return g;
	}

	// Menu skins are the catalogue's ids of group "MenuSkin".
	static IEnumerable<string> MenuSkins()
	{
		// Lazy: it is queried again on each enumeration, once for the background groups and once
		// for the shop's Unlocks set.
		return PurchasableData.instance.items.Where(p => p.group == "MenuSkin").Select(p => p.id);
	}

	static CrowmartMenu.PurchasableSet[] ShopSets()
	{
		Func<string, string, CrowmartMenu.Item[], CrowmartMenu.PurchasableSet> set = (name, sprite, items) =>
			SceneKit.New<CrowmartMenu.PurchasableSet>("name", name, "spriteName", sprite, "collection", items.Where(i => PurchasableData.instance.Contains(i.id)).ToArray());
		Func<string, CrowmartMenu.ItemType, CrowmartMenu.Item> item = (id, type) =>
			SceneKit.New<CrowmartMenu.Item>("id", id, "type", type, "keepCost", id == "TempHeart" || id == "HeadStart" || id == "LevelSkip");
		const CrowmartMenu.ItemType D = CrowmartMenu.ItemType.Default;
		return new[] {
			set("Orbs", "crowmart_tabOrbs.png", new[] { item("100Orbs", D), item("500Orbs", D), item("1000Orbs", D), item("5000Orbs", D) }),
			set("Baby", "crowmart_tabBaby.png", new[] { item("HelperBaby", CrowmartMenu.ItemType.HelpBaby), item("DragonBaby", CrowmartMenu.ItemType.HelpBaby),
				item("AltBabySkin1", CrowmartMenu.ItemType.BabySkin), item("AltBabySkin2", CrowmartMenu.ItemType.BabySkin), item("AltBabySkin3", CrowmartMenu.ItemType.BabySkin) }),
			set("Assist", "crowmart_tabAssist.png", new[] { item("OrbDoubler", D), item("ExtraHeart", D), item("TempHeart", D), item("HeadStart", D), item("LevelSkip", D) }),
			set("Unlocks", "crowmart_tabUnlocks.png", new[] { item("SandWorld", D), item("InfiniteSpaceMode", D),
				item("RevealHearts", D), item("RevealCollection", D), item("RevealTransmissions", D) }
				.Concat(MenuSkins().Select(id => item(id, CrowmartMenu.ItemType.MenuSkin))).ToArray()) };
	}

	static BabyBookMenu.Chapter Chapter(string name, params BabyBookMenu.Page[] pages)
	{
		return SceneKit.New<BabyBookMenu.Chapter>("name", name, "pages", pages.Where(p => !p.purchaseRequired || PurchasableData.instance.Contains(p.lookupName)).ToArray());
	}

	static BabyBookMenu.Page Baby(string name, string lookup, string species, bool purchase = false)
	{
		// Apart from the names, every page gets the same placeholder text; the habitat only tells
		// purchased babies from the others.
		return SceneKit.New<BabyBookMenu.Page>("name", name, "lookupName", lookup, "species", species, "bigImage", "baby_" + lookup + ".png",
			"smidgens", "3", "habitat", purchase ? "Crow Mart" : "The dark lands", "behavior", "Follows the brave",
			"details", "A little creature rescued from the darkness.", "purchaseRequired", purchase);
	}

	// One chapter per transmission set: a page free with its level and pedestal, and one for orbs
	// (free only once the last level is done too).
	static TomeMenu.Chapter[] TomeChapters(UIToolkit art)
	{
		return Levels.Where(l => l.hidden == LevelHidden.Transmission).Select(l =>
		{
			// Enum.Parse throws unless the level's hidden item name is exactly a SetSlides member
			// name, so each transmission level must be named after a slide set.
			PedestalSlideshow.SetSlides set = (PedestalSlideshow.SetSlides)Enum.Parse(typeof(PedestalSlideshow.SetSlides), l.hiddenItemName);
			return SceneKit.New<TomeMenu.Chapter>("pages", new[] {
				SceneKit.New<TomeMenu.Page>("name", "Pedestal of " + FriendlyEnvironmentNames.Instance[l.environment], "image", "tome_" + l.hiddenItemName + ".png", "manager", art,
					"text", "What the pedestal of " + FriendlyEnvironmentNames.Instance[l.environment] + " told.", "cost", 100,
					"requiredPedestals", new[] { set }, "requiredLevel", l.name),
				SceneKit.New<TomeMenu.Page>("name", "Secrets of " + FriendlyEnvironmentNames.Instance[l.environment], "image", "", "manager", art,
					"text", "Old writing about " + FriendlyEnvironmentNames.Instance[l.environment] + ".", "cost", 250,
					"requiredPedestals", new[] { set }, "requiredLevel", Levels[Levels.Length - 1].name) });
		}).ToArray();
	}

	// Pages of up to three cutscenes over up to three transmission sets.
	static TransmissionMenu.Page[] TransmissionPages()
	{
		// Numbered from 1 the same way as the level select's cutscene icons, so both menus use the
		// same movie image for the same cutscene.
		int movie = 1;
		TransmissionMenu.Cutscene[] cuts = Levels.Where(l => l.type == LevelType.Cutscene).Select(l =>
			SceneKit.New<TransmissionMenu.Cutscene>("sceneName", l.name, "imageName", "levelSelect_Movie" + (movie / 10) + (movie++ % 10) + ".png")).ToArray();
		TransmissionMenu.Transmission[] slides = ((PedestalSlideshow.SetSlides[])Enum.GetValues(typeof(PedestalSlideshow.SetSlides))).Select(s =>
			SceneKit.New<TransmissionMenu.Transmission>("transmissionSlides", s, "imageName", "slideButton_" + s + ".png")).ToArray();
		// Rounds the longer list up to pages of three, with at least one page. With 7 cutscenes
		// and 4 slide sets, (7+2)/3 gives 3 pages, and the third holds one cutscene and no slides.
		// With none of either it makes one empty page.
		int pages = Math.Max(1, (Math.Max(cuts.Length, slides.Length) + 2) / 3);
		return Enumerable.Range(0, pages).Select(p => SceneKit.New<TransmissionMenu.Page>(
			"cutscenes", cuts.Skip(p * 3).Take(3).ToArray(), "slides", slides.Skip(p * 3).Take(3).ToArray())).ToArray();
	}

	// ---- PC screens (uGUI) ----

	static void PcMenu()
	{
		MainCamera(new Vector3(0, 0, -10));
		// Registers the InControl prefab before the EventSystem below is created, so its input
		// module can find the helper when it loads.
		InControlPrefab();
		Sounds(SceneKit.Make("MenuSound"), menuSounds);
		Music("MenuMusic");

		SceneKit.Make("EventSystem", typeof(EventSystem), typeof(InControlInputModule), typeof(InControlInputModuleManager));
		GameObject canvas = SceneKit.Make("Canvas", typeof(RectTransform));

		MainScreen main = Ui(canvas, "MainScreen", Vector3.zero).AddComponent<MainScreen>();
		Button play = UiButton(main.gameObject, "Play", new Vector3(0, 60, 0));
		Button optionsButton = UiButton(main.gameObject, "Options", Vector3.zero);
		Button quit = UiButton(main.gameObject, "Quit", new Vector3(0, -60, 0));
		main.DefaultSelection = play;

		GameObject optionsGo = Ui(canvas, "OptionsScreen", Vector3.zero);
		// The options and level-select screens start inactive; only MainScreen is live at first,
		// with Play selected.
		optionsGo.SetActive(false);
		OptionsScreen options = optionsGo.AddComponent<OptionsScreen>();
		options.Parent = main;
		options.FullscreenToggle = UiPart(optionsGo, "Fullscreen", new Vector3(0, 30, 0), "Fullscreen", typeof(Toggle)).GetComponent<Toggle>();
		// The toggle writes straight through to options.Fullscreen on every change, both on and
		// off.
		options.FullscreenToggle.onValueChanged.AddListener(on => options.Fullscreen = on);
		UiButton(optionsGo, "Back", new Vector3(0, -30, 0)).onClick.AddListener(options.GoUp);
		options.DefaultSelection = options.FullscreenToggle;

		GameObject selectGo = Ui(canvas, "LevelSelect", Vector3.zero);
		selectGo.SetActive(false);
		LevelSelect select = selectGo.AddComponent<LevelSelect>();
		select.Parent = main;
		select.environmentButtonContainer = Ui(selectGo, "Environments", new Vector3(-300, 200, 0), typeof(ToggleGroup), typeof(RowLayout)).GetComponent<RectTransform>();
		GameObject scroll = Ui(selectGo, "LevelScroll", Vector3.zero, typeof(ScrollRect), typeof(AutoScrollToSelected));
		select.levelButtonContainer = Ui(scroll, "Levels", new Vector3(-400, 0, 0), typeof(RowLayout)).GetComponent<RectTransform>();
		// The level container is made a child of the scroll object before it becomes the
		// ScrollRect's content, so the scroll view moves the row that RowLayout lays out.
		scroll.GetComponent<ScrollRect>().content = select.levelButtonContainer;
		select.scrollLevels = scroll.GetComponent<ScrollRect>();
		select.levelPrefab = LevelPrefab();
		select.environmentPrefab = EnvironmentPrefab();
		select.defaultLevelBackground = Resources.Load<Sprite>("levelBack_default");
		select.defaultEnvironmentPicure = Resources.Load<Sprite>("environment_default");
		select.UnknownEnvironmentPicture = Resources.Load<Sprite>("environment_unknown");
		LevelEnvironment[] envs = (LevelEnvironment[])Enum.GetValues(typeof(LevelEnvironment));
		select.levelBackgrounds = envs.Select(e => new EnvironmentSpriteAssociation(e, Resources.Load<Sprite>("levelBack_" + e))).ToArray();
		select.EnvironmentBackgrounds = envs.Select(e => new EnvironmentSpriteAssociation(e, Resources.Load<Sprite>("environment_" + e))).ToArray();
		// Overrides cover only non-platform levels, each keyed by level name with sprite
		// "levelBack_" plus that name.
		select.LevelBackOverrides = Levels.Where(l => l.type != LevelType.Platform).Select(l => new StringSpriteAssociation(l.name, Resources.Load<Sprite>("levelBack_" + l.name))).ToArray();

		// Play and Options make MainScreen non-interactive and the chosen screen interactive.
		play.onClick.AddListener(() => { main.Interactable = false; select.Interactable = true; });
		optionsButton.onClick.AddListener(() => { main.Interactable = false; options.Interactable = true; });
		quit.onClick.AddListener(main.Quit);
	}

	// The Resources prefab InControlHelper loads: the helper with its InControlManager.
	public static void InControlPrefab()
	{
		EngineHost.RegisterPrefab("InControl", SceneKit.Make("InControl", typeof(InControlHelper)));
	}

	static GameObject Ui(GameObject parent, string name, Vector3 pos, params Type[] components)
	{
		// Layer 5 is Unity's built-in UI layer. A null parent makes a root object, which is how
		// the prefab builders get free-standing templates.
		GameObject go = SceneKit.Make(name, parent == null ? null : parent.transform, pos, null, 5, typeof(RectTransform));
		foreach (Type t in components) SceneKit.Add(go, t);
		return go;
	}

	// A control with a Text label child.
	static GameObject UiPart(GameObject parent, string name, Vector3 pos, string label, params Type[] components)
	{
		GameObject go = Ui(parent, name, pos, components);
		// The label is a separate child with its own Text, so ListControls finds it through
		// GetComponentsInChildren.
		Ui(go, "Label", Vector3.zero, typeof(Text)).GetComponent<Text>().text = label;
		return go;
	}

	static Button UiButton(GameObject parent, string label, Vector3 pos)
	{
		// Gives the button an Image as well, named and labelled with the same string.
		return UiPart(parent, label, pos, label, typeof(Button), typeof(Image)).GetComponent<Button>();
	}

	static GameObject LevelPrefab()
	{
		GameObject go = Ui(null, "LevelButton", Vector3.zero, typeof(Button), typeof(LevelSelectLevel));
		LevelSelectLevel l = go.GetComponent<LevelSelectLevel>();
		l.background = Ui(go, "Background", Vector3.zero, typeof(Image)).GetComponent<Image>();
		l.label = Ui(go, "Label", Vector3.zero, typeof(Text)).GetComponent<Text>();
		l.firstExtra = Ui(go, "Extra1", new Vector3(-30, -30, 0), typeof(Image)).GetComponent<Image>();
		l.secondExtra = Ui(go, "Extra2", new Vector3(0, -30, 0), typeof(Image)).GetComponent<Image>();
		l.thirdExtra = Ui(go, "Extra3", new Vector3(30, -30, 0), typeof(Image)).GetComponent<Image>();
		// Clicking the button reaches LevelSelectLevel.LoadLevel through Wire's reflection lookup
		// in Awake, because no persistent listener is set up here.
		SceneKit.Set(go.AddComponent<Wire>(), "target", l, "method", "LoadLevel");
		EngineHost.RegisterPrefab("play/LevelButton", go);
		return go;
	}

	static GameObject EnvironmentPrefab()
	{
		GameObject go = Ui(null, "EnvironmentToggle", Vector3.zero, typeof(Toggle), typeof(LevelSelectEnvironment));
		LevelSelectEnvironment e = go.GetComponent<LevelSelectEnvironment>();
		// Set by field name, which also reaches members such as m_toggle and m_ProgressLabel that
		// LevelSelectEnvironment does not expose as public fields.
		SceneKit.Set(e, "picture", Ui(go, "Picture", Vector3.zero, typeof(Image)).GetComponent<Image>(),
			"label", Ui(go, "Label", new Vector3(0, 40, 0), typeof(Text)).GetComponent<Text>(),
			"m_toggle", go.GetComponent<Toggle>(),
			"m_ProgressLabel", Ui(go, "Progress", new Vector3(0, -40, 0), typeof(Text)).GetComponent<Text>());
		// Because it is a Toggle, Wire calls OnChosen only when the toggle turns on, never when it
		// turns off.
		SceneKit.Set(go.AddComponent<Wire>(), "target", e, "method", "OnChosen");
		EngineHost.RegisterPrefab("play/EnvironmentToggle", go);
		return go;
	}

	// The shown uGUI controls and texts (PC screens, pause and end screens), grouped by the nearest
	// object with a CanvasGroup; ">" marks the EventSystem's selection.
	public static void ListControls()
	{
		// Kept so the selected control can be marked with "> " below; it is null when there is no
		// EventSystem.
		GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
		Dictionary<string, List<string>> groups = new Dictionary<string, List<string>>();
		foreach (Object o in Object.FindObjectsOfType(typeof(Behaviour)))
		{
			Selectable s = o as Selectable;
			Text label = o as Text;
			// Keeps Selectables, plus non-empty Texts that are not inside a Selectable, since a
			// control's own labels are shown on its line.
			if (s == null && (label == null || label.text == "" || label.GetComponentInParent<Selectable>() != null)) continue;
			Transform screen = null, root = null;
			bool shown = true;
			// Walks from the object up to the root. Any CanvasGroup with alpha 0 on the way hides
			// it, the nearest CanvasGroup names its screen, and root ends as the topmost
			// transform.
			for (Transform t = ((Component)o).transform; t != null; t = t.parent)
			{
				root = t;
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g == null) continue;
				shown &= g.alpha > 0;
				if (screen == null) screen = t;
			}
			if (!shown) continue;
			string line;
			if (s != null)
			{
				LevelSelectLevel level = s.GetComponent<LevelSelectLevel>();
				// Level buttons are shown by LevelName. Other controls join their non-empty child
				// texts with " | " and fall back to the object's name when none are left.
				string text = level != null ? level.LevelName : string.Join(" | ", s.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != ""));
				Toggle toggle = s as Toggle;
				// An example line: a selected, turned-on, non-interactable toggle labelled
				// Fullscreen prints as > Toggle "Fullscreen" on locked.
				line = (s.gameObject == selected ? "> " : "  ") + s.GetType().Name + " \"" + (text == "" ? s.name : text) + "\""
					+ (toggle != null ? (toggle.isOn ? " on" : " off") : "") + (s.interactable ? "" : " locked");
			}
			else line = "  text \"" + label.text + "\"";
			// Objects with no CanvasGroup above them fall under their root object's name, and
			// lines from same-named screens merge into one group.
			string key = (screen ?? root).name;
			if (!groups.ContainsKey(key)) groups[key] = new List<string>();
			groups[key].Add(line);
		}
		foreach (KeyValuePair<string, List<string>> g in groups)
		{
			Console.WriteLine("  screen " + g.Key);
			foreach (string line in g.Value) Console.WriteLine("    " + line);
		}
	}
}

// What a button's or toggle's persistent listener is in Unity: calls the named method of a target
// in the same prefab (Instantiate points the target at the clone). A toggle calls it when turned on.
public class Wire : MonoBehaviour
{
	public MonoBehaviour target;
	public string method;

	void Awake()
	{
		// The method is found once, here, and must take no parameters; target must already be set
		// when Awake runs.
		MethodInfo m = target.GetType().GetMethod(method, Type.EmptyTypes);
		Button b = GetComponent<Button>();
		Toggle t = GetComponent<Toggle>();
		if (b) b.onClick.AddListener(() => m.Invoke(target, null));
		if (t) t.onValueChanged.AddListener(on => { if (on) m.Invoke(target, null); });
	}
}

// Stands in for a uGUI horizontal layout group: lays the children out in a row.
public class RowLayout : MonoBehaviour
{
	public float spacing = 120;

	void LateUpdate()
	{
		// Runs every LateUpdate, so child i sits at x = spacing * i, its y and z zeroed: with the
		// default 120 the third child is at x 240.
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).localPosition = new Vector3(spacing * i, 0, 0);
	}
}
