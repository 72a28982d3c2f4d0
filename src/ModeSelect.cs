using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The hub MainMenu.StartGame opens: a button per level-select world, then infinite space,
/// souvenirs, transmissions, the baby book and the tome, with the Crow Mart at the bottom right.
/// Each of those menus comes back here. The menu opened last stays in requestedMode, so the main
/// menu scene reopens it after a level; going back to the main menu clears it.
/// </summary>
public class ModeSelect : MenuBase {
	private const string buttonName = "button_backing.png";
	private const string backButtonName = "back.png";
	private const string crowmartName = "crowmart.png";
	private const string infiniteSpacePurchase = "InfiniteSpaceMode";
	private static readonly float[] rows = new float[]{-0.2f, 0.15f};

	public static System.Type requestedMode;

	public string configName;

	private LevelSelectMenu levelSelect;
	private InfiniteSpaceMenu infiniteSpace;
	private CollectionsMenu collections;
	private TransmissionMenu transmissions;
	private BabyBookMenu babyBook;
	private TomeMenu tome;

	private UIText _font;
	private LinkedList<UISprite> destructables;
	private LinkedList<UITextInstance> destructibleTexts;

	protected override void Awake() {
		base.Awake();
		destructables = new LinkedList<UISprite>();
		destructibleTexts = new LinkedList<UITextInstance>();
		levelSelect = (LevelSelectMenu)FindObjectOfType(typeof(LevelSelectMenu));
		infiniteSpace = (InfiniteSpaceMenu)FindObjectOfType(typeof(InfiniteSpaceMenu));
		collections = (CollectionsMenu)FindObjectOfType(typeof(CollectionsMenu));
		transmissions = (TransmissionMenu)FindObjectOfType(typeof(TransmissionMenu));
		babyBook = (BabyBookMenu)FindObjectOfType(typeof(BabyBookMenu));
		tome = (TomeMenu)FindObjectOfType(typeof(TomeMenu));
	}

	/// <summary>
	/// Opens the menu of type requestedMode in place of the main menu, with this hub as the menu
	/// to go back to; with no such menu the hub itself opens.
	/// </summary>
	public static void LoadLastMode() {
		MenuBase menu = requestedMode == null ? null : (MenuBase)FindObjectOfType(requestedMode);
		_mainMenu.enabled = false;
		if(menu == null || menu == _modeSelect) {
			_modeSelect.Load();
			_modeSelect.enabled = true;
		}
		else {
			_modeSelect.GoToMenu(menu);
		}
	}

	protected override void GoBack() {
		switch(state) {
			case ShowState.Primary:
				requestedMode = null;
				CleanUp();
				GoToMenu(_mainMenu);
				break;
		}
	}

	public override void Load() {
		// The Crow Mart goes back by calling Load alone, so the hub enables itself.
		enabled = true;
		if(cameraTarget != null) {
			Camera.main.GetComponent<CameraOrthelloSmoothMoveToPosition>().target = cameraTarget.position;
		}

		_manager.texturePackerConfigName = configName;
		_manager.loadTextureAndPrepareForUse();
		_font = new UIText(_commonManager, font1Name, font1Tex);
		_darkGui.AddBackground(8, 0.6f);

		UITextInstance title = _font.addTextInstance("Select Mode", 0, 0, 1.5f * ScaleFactorToFit);
		title.positionFromTop(0.05f);
		destructibleTexts.AddLast(title);

		// Slots fill the four columns of the top row, then the bottom row.
		int slot = 0;
		if(levelSelect != null) {
			for(int i = 0; i < levelSelect.worlds.Length; i++) {
				BuildModeButton(slot++, levelSelect.worlds[i].name, levelSelect, true, false, i + 1);
			}
		}
		BuildModeButton(slot++, "Infinite Space", infiniteSpace, GameProgress.instance.IsPurchaseStored(infiniteSpacePurchase), false);
		BuildModeButton(slot++, "Souvenirs", collections, true, GameProgress.instance.noticeCollection);
		BuildModeButton(slot++, "Transmissions", transmissions, true, GameProgress.instance.noticeCutscenes);
		BuildModeButton(slot++, "Baby Book", babyBook, true, GameProgress.instance.noticeBabyBook);
		BuildModeButton(slot++, "Tome", tome, true, GameProgress.instance.noticeTome);

		UIButton crowmartButton = AttatchAnimations(BuildButton(_manager, crowmartName), () => { Open(_crowmartMenu, 0); });
		crowmartButton.positionFromBottomRight(-0.1f, -0.07f, UIyAnchor.Center, UIxAnchor.Center);
		destructables.AddLast(crowmartButton);

		destructables.AddLast(CreateBackButton(_commonManager, backButtonName));
		state = ShowState.Primary;
	}

	/// <summary>
	/// A closed mode, or one missing from the scene, gets a grey label and the locked shake.
	/// </summary>
	void BuildModeButton(int slot, string label, MenuBase menu, bool open, bool notice, int world = 0) {
		open = open && menu != null;
		UIButton button = BuildButton(_commonManager, buttonName, UIxAnchor.Center, UIyAnchor.Center, quadColumns[slot % 4], rows[slot / 4 % 2]);
		AttatchAnimations(button, open ? (System.Action)(() => { Open(menu, world); }) : null);
		destructables.AddLast(button);

		UITextInstance text = _font.addTextInstance(label, 0, 0, 0.8f * ScaleFactorToFit, -2, open ? Color.white : Color.gray, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		text.parentUIObject = button;
		text.positionFromCenter(0f, 0f);
		destructibleTexts.AddLast(text);

		if(notice) {
			destructables.AddLast(BuildNoticeSprite(button, _font, destructibleTexts, _manager, 0f, 0f, -3));
		}
	}

	/// <summary>
	/// world is the 1-based level-select world to show, or 0 for other menus.
	/// </summary>
	void Open(MenuBase menu, int world) {
		if(world > 0) {
			LevelSelectMenu.activeWorld = world;
		}
		requestedMode = menu.GetType();
		CleanUp();
		GoToMenu(menu);
	}

	void CleanUp() {
		_darkGui.ClearSprites();
		foreach(UISprite sprite in destructables) {
			sprite.destroy();
		}
		destructables.Clear();
		foreach(UITextInstance text in destructibleTexts) {
			text.destroy();
		}
		destructibleTexts.Clear();
	}
}
