/*
 * Builds and runs a paged level-select screen for one world. LoadWorld walks the global level list
 * in order and opens a new scrollable page whenever the environment changes or the 4 by 3 grid
 * fills. It places one button per level with progress, hidden-collectible and purchase-lock
 * badges, plus a selector button per environment and left/right arrows. Dictionaries map page to
 * environment, environment to first page, and level name to page. The UpdateButtons coroutine then
 * polls the scroll position each frame, and CleanUp must run before another load because it
 * empties those dictionaries and destroys what was built.
 */
using System;
using InControl;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class LevelSelectMenu : MenuBase {
	/// <summary>
	/// Scaled by the screen fit factor and passed as the x argument when a platform level's name is
	/// placed on its button.
	/// </summary>
	const float _textXOffset = 18.0f;
	const float _textYOffset = 8.0f;
	const float _pageButtonOffset = 0.2f;

	[Tooltip("This the world number that is to be loaded and should be set before the menu is loaded (non-zero index)")]
	public static int activeWorld = 1;
	
	public string configName;
	
	/// <summary>
	/// LoadWorld sets this to the page of the last level, in list order, that is playable but not
	/// completed; if there is none, it keeps its previous value.
	/// </summary>
	public int currentLevelPage = 1;
	
	private LevelEnvironment currentEnvironment;
	/// <summary>
	/// One-based page number; LoadWorld uses it as a build counter while laying out pages, then
	/// resets it to 1 and keeps it in step with the scroll position.
	/// </summary>
	private int currentPage;
	
	const string levelButtonName = "level_button.png";
	/// <summary>
	/// Pairs of cutscene level name and thumbnail sprite, filled by Reset and searched by
	/// FindCutsceneSpriteName.
	/// </summary>
	public LevelIcon[] cutscenes;
	public World[] worlds;

	const string cutsceneLockedName 				= "levelSelect_MovieLocked.png";
	const string backButtonIconName			 		= "back.png";
	
	const string nextPageName						= "level_select_arrow.png";
	
	const string orbPointName 						= "level_orb.png";
	const string orbPointLockedName 				= "level_orb_no.png";
	
	const string animalPointName  	 				= "level_baby.png";
	const string animalPointLockedName  			= "level_baby_caged.png"; 
	
	const string heartPointName  	 				= "level_heart.png";
	const string heartPointLockedName  				= "level_heart_broke.png";
	
	const string pageArrowSpriteName 				= "level_select_arrow.png";
	
	const string starPointName 						= "point_Star.png";

	const string crowmartName 						= "crowmart.png";
	
	const string buttonStroke 						= "level_button_stroke.png";
	const string lockName 							= "Book_LockBox.png";
	
	/// <summary>
	/// Badge offsets in unscaled pixels relative to the level button centre; topPoint, middlePoint
	/// and bottomPoint hold the animal, orb and heart badges of a completed platform level.
	/// </summary>
	const int pointColumnOffset 					= -61;
	
	const int topPoint 								= -38;
	const int middlePoint 							= 6;
	const int bottomPoint 							= 46;
		
	const int hiddenPointYOffset 					= -48;
	const int hiddenPointXOffset 					= 70;
	
	private bool primaryScrolling;

	const int levelIconXOffset = 22;

	const float levelSelectScaler = 1.0f;
	
	/// <summary>
	/// Vertical positions passed to BuildButton for each of the three grid rows on a page.
	/// </summary>
	static readonly float[] levelRows = new float[] {
		-0.32f,
		-0.10f,
		 0.12f
	};
	
	static readonly float[] levelColumns = new float[] {
		-0.320687f,
		-0.106229f,
		 0.106229f,
		 0.320687f
	};
	
	/// <summary>
	/// Holds every page, including overflow pages of a large environment, so Count is the total
	/// page count that bounds GoToPage and hides the right arrow.
	/// </summary>
	IDictionary<int, LevelEnvironment> environmentPages;
	/// <summary>
	/// First page of each environment, used by the selector buttons. Add throws on a repeat, so one
	/// environment's levels must be contiguous in the level list.
	/// </summary>
	IDictionary<LevelEnvironment, int> environmentStartPages;
	
	UIText _font;
	UIToolkit _pageManager;
	
	UICustomHorizontalScrollable primaryScrollable;
	UIHorizontalLayout pageButtonContainer;
	
	ICollection<UIButton> levelButtons;
	/// <summary>
	/// Level name to page number; a repeated level name makes Add throw.
	/// </summary>
	IDictionary<string, int> levelPageMap;
	List<PageSprite> pageButtons;
	UITextInstance pageText;
	
	/// <summary>
	/// Sprites that CleanUp destroys and clears; destructableText does the same for text.
	/// </summary>
	LinkedList<UISprite> destructables;
	LinkedList<UITextInstance> destructableText;

	UIButton goLeftButton;
	UIButton goRightButton;
	
	List<UISprite> pointSprites;

	/// <summary>
	/// One invisible backing sprite per page, in page order. The last entry is the page being
	/// filled, and each button, badge and label is reparented to it so it scrolls with that page.
	/// </summary>
	LinkedList<UISprite> pageBlanks;
	
	GameObject pageManagerGO;

	protected override void Awake() {
		base.Awake();

		levelButtons = new List<UIButton>(LevelMetadatas.Instance.levels.Length);
		environmentPages = new Dictionary<int, LevelEnvironment>();
		environmentStartPages = new Dictionary<LevelEnvironment, int>();
		levelPageMap = new Dictionary<string, int>();
		
		destructables = new LinkedList<UISprite>();
		destructableText = new LinkedList<UITextInstance>();
		pageButtons = new List<PageSprite>();
		
		// Created once and reused for every load; CleanUp empties and hides it rather than
		// replacing it.
		primaryScrollable = new UICustomHorizontalScrollable(_manager, 0);
		pageButtonContainer = new UIHorizontalLayout(0);
		
		pointSprites = new List<UISprite>();

		pageBlanks = new LinkedList<UISprite>();
		
		//There needs to be some special logic for see through pages and menu items on the background
		primaryScrollable.onTouchMinReach += () => primaryScrolling = true;
		// The flag rises once a drag passes the scrollable's threshold and falls when scrolling
		// ends. Level taps are ignored while it is true, so a swipe that ends over a button does
		// not open the level.
		primaryScrollable.onScrollEnd += () => primaryScrolling = false;
		primaryScrolling = false;
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor. Cutscene levels are
	/// numbered in list order with two digits, so the first gets levelSelect_Movie01.png and the
	/// twelfth levelSelect_Movie12.png.
	/// </summary>
	protected void Reset() {
		var cutsceneList = new List<LevelIcon>();
		string cutsceneName;
		int count = 1;
		foreach(LevelDetails level in LevelMetadatas.Instance.levels) {
			if(level.type == LevelType.Cutscene) {
				cutsceneName = "levelSelect_Movie" + (count / 10) + (count++ % 10) + ".png";
				cutsceneList.Add(new LevelIcon(){name = level.name, iconName = cutsceneName});	
			}
		}
		cutscenes = cutsceneList.ToArray();
	}
	
	/// <summary>
	/// Undoes LoadWorld and assumes it ran, since pageText and the arrows are used without null
	/// checks. The string StopCoroutine matches the string StartCoroutine in LoadWorld and runs
	/// first, so the coroutine stops touching the arrows before they are destroyed.
	/// </summary>
	void CleanUp() {
		StopCoroutine("UpdateButtons");

		_darkGui.ClearSprites();
		
		pageText.destroy();
		goLeftButton.destroy();
		goRightButton.destroy();
		
		foreach(var destructable in destructables) {
			destructable.destroy();
		}
		
		destructables.Clear();
		
		foreach(var destructable in destructableText) {
			destructable.destroy();
		}
		
		destructableText.Clear();
		
		foreach(var pointSprite in pointSprites) {
			pointSprite.destroy();
		}
		
		pointSprites.Clear();
		
		foreach(var levelButton in levelButtons) {
			levelButton.destroy();
		}
		
		levelButtons.Clear();
		
		pageButtonContainer.beginUpdates();
		foreach(var pageSprite in pageButtons) {
			pageButtonContainer.removeChild(pageSprite.button, true);
		}
		pageButtonContainer.endUpdates();
		
		pageButtons.Clear();
		primaryScrollable.scrollTo(0);
		
		primaryScrollable.beginUpdates();
		foreach(var background in pageBlanks) {
			primaryScrollable.removeChild(background, true);
		}
		
		primaryScrollable.Clear();
		primaryScrollable.endUpdates();
		primaryScrollable.hidden = true;
		
		pageBlanks.Clear();
		
		GameObject.Destroy(pageManagerGO);
		
		// Emptying the maps lets the next LoadWorld Add the same keys without throwing.
		environmentPages.Clear();
		environmentStartPages.Clear();
		levelPageMap.Clear();
	}
	
	/// <summary>
	/// Only the Primary state leaves for the mode-select menu; other states ignore back.
	/// </summary>
	protected override void GoBack() {
		switch(state) {
			case ShowState.Primary:
				CleanUp();
				GoToMenu(_modeSelect);
				break;
		}
	}
	
	protected override void Update() {
		base.Update();
		if(InputManager.ActiveDevice.Action1.WasPressed) {
			PurchaseUtil.LoadGateOrLevel(LevelMetadatas.Instance.levels[0].name);
		}
	}
	
	#region Loading
	//Load is called when the menu is brought to the top of the menu stack
	public override void Load() {
		LoadWorld(activeWorld);
	}
	
	/// <summary>
	/// Clamps the one-based number: 0 becomes world 1, and 5 with three worlds becomes world 3.
	/// </summary>
	public void LoadWorld(int worldNumber) {
		worldNumber--;
		if(worldNumber < 0) {
			worldNumber = 0;
		} else if(worldNumber > worlds.Length - 1) {
			worldNumber = worlds.Length - 1;
		}
		
		activeWorld = worldNumber + 1;
		
		Camera.main.GetComponent<CameraOrthelloSmoothMoveToPosition>().target = cameraTarget.position;
		
		// The menu atlas must be loaded before any sprite below is built from _manager.
		_manager.texturePackerConfigName = configName;
		_manager.loadTextureAndPrepareForUse();
		
		_font = new UIText(_commonManager, font3Name, font3Tex);
		
		var scaler = ScaleFactorToFit;
		
		currentPage = 0;
		
		_darkGui.AddBackground();
		
		// The object stays inactive while the UIToolkit is added, so Unity defers the toolkit's
		// Awake until its material is set.
		pageManagerGO = new GameObject("Screen Sprite Manager");
		pageManagerGO.SetActive(false);
		pageManagerGO.transform.parent = UI.instance.gameObject.transform;
		_pageManager = pageManagerGO.AddComponent<UIToolkit>();
		_pageManager.material = _manager.material;
		pageManagerGO.SetActive(true);
		//set up the primary scrollable
		primaryScrollable.hidden = false;
		primaryScrollable.spacing = Mathf.RoundToInt(60 * scaler);
		primaryScrollable.clipping = false;
		
		//BACKBUTTONS
		_commonManager.material.renderQueue = _manager.material.renderQueue + 1;
		
		var crowmartButton = AttatchAnimations(BuildButton(_manager, crowmartName, 
												UIxAnchor.Center, UIyAnchor.Center),
													()=>{ CleanUp(); GoToMenu(_crowmartMenu); });
		crowmartButton.positionFromBottomRight(-0.1f, -0.07f, UIyAnchor.Center, UIxAnchor.Center);
		destructables.AddLast(crowmartButton);
		
		var backButton = CreateBackButton(_commonManager, backButtonIconName);
		
		destructables.AddLast(backButton);
		
		primaryScrollable.beginUpdates();
		
		primaryScrollable.pagingEnabled = true;
		
		// Each page is one screen wide, while the touch frame is 80% by 75% of the screen.
		// xPosition centres the frame, so a 1000-pixel screen with an 800-pixel frame gives 100.
		primaryScrollable.pageWidth = Screen.width;
		primaryScrollable.setSize(Screen.width * 0.8f, Screen.height * 0.75f);
		
		float screenWidth = Screen.width;
		float xPosition = (screenWidth - primaryScrollable.touchFrame.width) / 2.0f;
		primaryScrollable.position = new Vector3(xPosition, 0, 0);
		primaryScrollable.edgeInsets = new UIEdgeInsets(0, 0, 0, -Mathf.RoundToInt(xPosition * 2.0f));
		
		// rowEnumerator walks levelRows (vertical positions) and columnEnumerator walks the columns.
		// Together they form a 4-column by 3-row grid of 12 buttons per page. Columns are shifted
		// left by the scrollable's normalized inset, because the pages sit inside the inset
		// scrollable.
		IEnumerator<float> rowEnumerator = ((IEnumerable<float>)levelRows).GetEnumerator();
		var localLevelColumns = new List<float>(levelColumns.Length);
		
		// With xPosition 100 on 1000 pixels the shift is 0.1, so the first column -0.320687
		// becomes -0.420687.
		var normalizedXPosition = xPosition / Screen.width;
		foreach(var column in levelColumns) {
			localLevelColumns.Add(column - normalizedXPosition);
		}
		
		IEnumerator<float> columnEnumerator = localLevelColumns.GetEnumerator();
		
		pageButtonContainer.beginUpdates();
		// A zero counter forces the first level examined to open a page even when its environment
		// equals loadingEnvironment.
		var environmentCounter = 0;
		var loadingEnvironment = worlds[worldNumber].environments[0].environment;
		Color colorMultiplier = Color.white;
		foreach(var details in LevelMetadatas.Instance.levels) {
			// Opens a page on the first level and whenever the environment differs from the
			// previous level's. Levels whose environment is not in this world are skipped
			// entirely, with no button or map entry.
			if(environmentCounter == 0 || loadingEnvironment != details.environment) {
				var worldEnvironment = worlds[worldNumber].GetEnvironment(details.environment);
				if(worldEnvironment == null) {
					continue;
				}
				
				environmentCounter++;
				
				// Resetting and advancing once places the next button at the first column of the
				// first row.
				rowEnumerator.Reset();
				rowEnumerator.MoveNext();
				columnEnumerator.Reset();
				columnEnumerator.MoveNext();
				
				currentPage++;
				
				loadingEnvironment = details.environment;
				worldEnvironment.foundLevels = true;
				colorMultiplier = worldEnvironment.buttonColorMuiltiplier;
				//build a new primary page
				if( LevelUtility.CheckLevelPlayable(details.name) ) {
					BuildNewEnvironmentPage(true, loadingEnvironment, worldEnvironment); //this is the world unlocked for play
				} else {
					BuildNewEnvironmentPage(false, loadingEnvironment, worldEnvironment); //this is a locked unknown world
				}
			} else {
				// Columns fill first, then rows. After the third row, a fresh page of the same
				// environment opens without a new selector, so an environment's 13th level starts
				// a second page at the top left.
				if(!columnEnumerator.MoveNext()) {
					columnEnumerator.Reset();
					columnEnumerator.MoveNext();
					if(!rowEnumerator.MoveNext()) {
						rowEnumerator.Reset();
						rowEnumerator.MoveNext();
						
						currentPage++;
						environmentPages.Add(currentPage, details.environment);
						BuildNewPage();
					}
				}
			}
			
			levelPageMap.Add(details.name, currentPage);
			
			bool playable = LevelUtility.CheckLevelPlayable(details.name);
			bool completed =  GameProgress.instance[details.name].completed;
			// A level with no purchase key counts as purchased.
			bool isPurchased = String.IsNullOrEmpty(details.purchase) ? true : GameProgress.instance.IsPurchaseOrSuperStored(details.purchase);
			
			var fileName = levelButtonName;
			
			Color buttonColor;
			
			// Three tiers: locked and unfinished is dark, playable but unfinished is mid grey, and
			// completed is white even if no longer playable.
			if(!completed && !playable) {
				buttonColor = new Color(0.2f, 0.2f, 0.2f, 1.0f);
			} else if(!completed && playable) {
				buttonColor = new Color(0.6f, 0.6f, 0.6f, 1.0f);
			} else
			{
				buttonColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			
			string iconToUse = GetLevelIconName(loadingEnvironment);
			
			if(details.type == LevelType.Cutscene) {
				fileName = playable ? FindCutsceneSpriteName(details.name) : cutsceneLockedName;
			}
			
			// The page being filled; each object made for this level is reparented to it.
			var blank = pageBlanks.Last.Value;
			
			var levelButton = BuildButton(_manager, fileName, UIxAnchor.Center, UIyAnchor.Center, columnEnumerator.Current, rowEnumerator.Current);
			levelButton.setSize(levelButton.width * levelSelectScaler, levelButton.height * levelSelectScaler);
			levelButton.SetBothOffsets(buttonTouchOffsets);
			levelButton.centerize();
			levelButton.autoRefreshPositionOnScaling = false;
			
			if(details.type != LevelType.Cutscene) {
				// Only non-cutscene buttons take the environment tint, so 0.6 grey times a
				// multiplier of (0.5,1,1) gives (0.3,0.6,0.6).
				levelButton.color = buttonColor * colorMultiplier;
			} else {
				levelButton.color = buttonColor;
			}
			
			levelButtons.Add(levelButton);
			
			var buttonLevelDetails = details;
			var buttonObjects = new List<UIObject>();
			// Playable, unfinished levels get a white stroke outline and record their page in
			// currentLevelPage.
			if(!completed && playable) {
				pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, buttonStroke, 0, 0, Color.white));
				currentLevelPage = currentPage;
			}
			
			// Platform levels show the environment icon and, once completed, three filled or empty
			// collectible badges. Space and Fall levels show a per-level icon and one star per
			// earned star.
			switch(details.type) {
				case LevelType.Platform:
					var platformProgress = (PlatformProgress)GameProgress.instance[details.name].detail;
					pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, iconToUse, levelIconXOffset, 0, buttonColor));
					
					if(completed) {
						pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, platformProgress.allOrbsCollected ? orbPointName : orbPointLockedName, pointColumnOffset, middlePoint, buttonColor));
						pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, platformProgress.animalCollected ? animalPointName : animalPointLockedName, pointColumnOffset, topPoint, buttonColor));
						pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, platformProgress.didntLoseHeart ? heartPointName : heartPointLockedName, pointColumnOffset, bottomPoint, buttonColor));
					}
					break;
				case LevelType.Space:
					pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, GetBreakawayButtonIcon(details.name), levelIconXOffset, 0, buttonColor));
					
					if(completed) {
						var progress = (SpaceProgress)GameProgress.instance[details.name].detail;
						if(progress.oneStar) {
							// The first star's y is (-68 + -14) / 2 = -41 after the int cast.
							pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, starPointName, pointColumnOffset, (int)((-68 + -14) / 2.0f), Color.white, buttonTapScale));
						}
						
						if(progress.twoStars) {
							pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, starPointName, pointColumnOffset, 3, Color.white, buttonTapScale));
						}
						
						if(progress.threeStars) {
							pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, starPointName, pointColumnOffset, 43, Color.white, buttonTapScale));
						}
					}
					break;
				case LevelType.Fall:
					pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, GetBreakawayButtonIcon(details.name),  levelIconXOffset, 0, buttonColor));
					
					if(completed) {
						var progress = (FallingProgress)GameProgress.instance[details.name].detail;
						if(progress.oneStar) {
							pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, starPointName, pointColumnOffset, (int)((-68 + -14) / 2.0f), Color.white, buttonTapScale));
						}
						
						if(progress.twoStars) {
							pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, starPointName, pointColumnOffset, 3, Color.white, buttonTapScale));
						}
						
						if(progress.threeStars) {
							pointSprites.Add(BuildPointSprite(levelButton, buttonObjects, blank, starPointName, pointColumnOffset, 43, Color.white, buttonTapScale));
						}
					}
					break;
			}
			
			if(details.hidden != LevelHidden.None) {
				pointSprites.Add(BuildHiddenPoint(details, levelButton, buttonObjects, blank, hiddenPointXOffset, hiddenPointYOffset, buttonColor));
			}
			
			UITextInstance text = null;
			
			// Only platform levels get a name label. It is parented to the button while positioned
			// and then moved to the page, the same pattern BuildPointSprite uses.
			if(details.type == LevelType.Platform) {
				//Add the text
				text = _font.addTextInstance(details.name, 0, 0, scaler * levelSelectScaler * 1.5f, depth: -2);
				text.alignMode = UITextAlignMode.Center;
				text.verticalAlignMode = UITextVerticalAlignMode.Center;
				text.parentUIObject = levelButton;
				text.pixelsFromCenter(Mathf.RoundToInt(8 * scaler), Mathf.RoundToInt(_textXOffset * scaler));
				text.parentUIObject = pageBlanks.Last.Value;
				
				if(!completed && playable) {
					text.color = Color.white;
				} else {
					text.color = buttonColor;
				}
				
				destructableText.AddLast(text);
			}
			
			// Buttons of unplayable levels get no tap handler.
			if( playable ) {
				levelButton.onTouchUpInside += (button) => {
					if(!primaryScrolling) {
						// Badges and label are reattached to the button before ButtonAction runs,
						// so they are transformed together with it.
						if(text != null) {
							text.parentUIObject = levelButton;
						}
						
						for(int i = 0; i < buttonObjects.Count; i++) {
							buttonObjects[i].parentUIObject = levelButton;
						}
						
						// Until both 4-1 and P are completed, cutScene3 or 4-1 first show a
						// confirmation dialog, and only its Enter action loads the level. Every
						// other case loads directly.
						if( !GameProgress.instance["4-1"].completed && !GameProgress.instance["P"].completed ) {
							if( buttonLevelDetails.name == "cutScene3" || buttonLevelDetails.name == "4-1") {
								ButtonAction(levelButton, () => {
									UserDialog.ShowDialog("Sand World", "All abilities will be unlocked for you BUT you will miss out on any tutorials you have not witnessed. Additionally, difficulty here may be much higher than you are used to. Are you STILL sure you want to try?", "Cancel", new DialogAction("Enter", () => {
											PurchaseUtil.LoadGateOrLevel(buttonLevelDetails.name);
									}));
								});
							} else {
								ButtonAction(levelButton, () => {
									PurchaseUtil.LoadGateOrLevel(buttonLevelDetails.name);
								});
							}
						}
						else {
							ButtonAction(levelButton, () => {
								PurchaseUtil.LoadGateOrLevel(buttonLevelDetails.name);
							});
						}
					}
				};
			}
			
			// A lock box is centred over buttons whose purchase is not owned, whether or not the
			// level is playable.
			if(!isPurchased) {
				var platformLockBox = BuildPointSprite(levelButton, buttonObjects, blank, lockName, 0, 0, Color.white);
				platformLockBox.zIndex = -7;
				pointSprites.Add(platformLockBox);
			}
			
			// The button joins the page last, after every badge has been positioned against it.
			levelButton.parentUIObject = blank;
		}
		
		// Environments with no levels in the list still get a locked page and selector, plus their
		// optional placeholder image.
		foreach(var emptyEnvi in worlds[worldNumber].environments) {
			if(!emptyEnvi.foundLevels) {
				currentPage++;
				BuildNewEnvironmentPage(false, emptyEnvi.environment, emptyEnvi);
				if(!String.IsNullOrEmpty(emptyEnvi.emptyEnvImage)) {
					var sprite = BuildSprite(_manager, emptyEnvi.emptyEnvImage, UIxAnchor.Center, UIyAnchor.Center);
					sprite.parentUIObject = pageBlanks.Last.Value;
					sprite.positionFromCenter(0.0f, -0.10f);
					destructables.AddLast(sprite);
				}
			}
		}

		goRightButton = UIButton.create(_manager, nextPageName, 
													nextPageName, 0, 0, -8);
		MenuBase.ScaleToFit(goRightButton);
		goRightButton.positionFromRight(_bottomExtraOffset, 0.01f);
		// The swipe sound plays only when GoToPage reports the page actually changed.
		goRightButton.onTouchUpInside += (button) => { if(GoToPage(currentPage + 1)) { _menuSound.PlayGenericSound("Swipe"); } };

		goLeftButton = UIButton.create(_manager, nextPageName, 
													nextPageName, 0, 0, -8);
		goLeftButton.centerize();
		// The left arrow is the same sprite mirrored by a 180 degree turn about Y.
		goLeftButton.eulerAngles = new Vector3(0, 180, 0);
		MenuBase.ScaleToFit(goLeftButton);
		goLeftButton.positionFromLeft(_bottomExtraOffset, 0.01f);
		goLeftButton.onTouchUpInside += (button) => { if(GoToPage(currentPage - 1)) { _menuSound.PlayGenericSound("Swipe"); } };
		
		primaryScrollable.endUpdates();
		
		pageText = _font.addTextInstance(worlds[worldNumber].environments[0].shownName, 0, 0, 1.0f * ScaleFactorToFit, depth: 0, color: Color.white);
		pageText.positionFromTop(0.04f, 0, UIyAnchor.Center, UIxAnchor.Center);
		
		
		// Back to page 1 after building; currentPage was the last page built.
		currentPage = 1;
		currentEnvironment = FindPageEnvironment(currentPage);
		
		// This call starts selector scale animations; the duration-0 call below stops them and
		// applies the scales at once.
		UpdatePageItems(currentEnvironment, 0.25f);	
		
		pageButtonContainer.spacing = Mathf.RoundToInt(5 * scaler);
		pageButtonContainer.autoRefreshPositionOnScaling = false;

		// Centres the selector row horizontally: 800 pixels wide, five 60-pixel buttons and
		// spacing 5 give (800 - 320) / 2 = 240. At least one selector must exist for
		// pageButtons[0].
		pageButtonContainer.pixelsFromBottomLeft(Mathf.RoundToInt(150 * scaler), Mathf.RoundToInt((Screen.width - 
		                                                                                          (pageButtons[0].button.width * pageButtons.Count + pageButtonContainer.spacing * (pageButtons.Count - 1)))
		                                                                                          / 2.0f));
		pageButtonContainer.endUpdates();
		
		UpdatePageItems(currentEnvironment, 0);
		StartCoroutine("UpdateButtons");
		state = ShowState.Primary;


		//Go to the appropriate page if you just completed the game
		if(!String.IsNullOrEmpty(LevelManager.LastRequestedLevel)) {
			var lastLevel = LevelMetadatas.Instance.levels.Last().name;
			if(LevelManager.LastRequestedLevel == lastLevel && GameProgress.instance[lastLevel].completed) {
				GoToPage(2);
			} else {
				GoToPage(FindLevelPage(LevelManager.LastRequestedLevel));
			}
		}
    }
	#endregion
	
	#region Logic
	
	/// <summary>
	/// Polls each frame because paging can also change by dragging. The zero-based scroll page
	/// becomes one-based, the title and selectors update only when the environment changes, and the
	/// arrows hide on the first and last pages.
	/// </summary>
	private IEnumerator UpdateButtons() {
		while(true) {
			int page = primaryScrollable.getPageNumber() + 1;
			if(currentPage != page) {
				currentPage = page;
				var envir = FindPageEnvironment(currentPage);
				if(currentEnvironment != envir) {
					currentEnvironment = envir;
					UpdatePageItems(currentEnvironment);
				}
			}
			
			if(page == 1) {
				goLeftButton.hidden = true;
			} else {
				goLeftButton.hidden = false;
			}
			
			if(page == environmentPages.Count) {
				goRightButton.hidden = true;
			} else {
				goRightButton.hidden = false;
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Accepts only 1..page count, so -1 or 0 return false. Returns true only when the page differs
	/// from the previous currentPage, and scrollToPage takes a zero-based index.
	/// </summary>
	public bool GoToPage(int pageNumber) {
		if(pageNumber > 0 && pageNumber <= environmentPages.Count) {
			primaryScrollable.scrollToPage(pageNumber - 1);
			
			var result = currentPage != pageNumber;
			currentPage = pageNumber;
			
			var envir = FindPageEnvironment(currentPage);
			
			if(currentEnvironment != envir) {
				currentEnvironment = envir;
				UpdatePageItems(currentEnvironment, 0.25f);	
			}
			return result;
		}
		return false;
	}
	
	public int FindLevelPage(string levelName) {
		if(levelPageMap.ContainsKey(levelName)) {
			return levelPageMap[levelName];
		} else {
			return -1;
		}
	}
	
	/// <summary>
	/// Sizes a badge by the fit factor and optional scale, and places it at (x, y) unscaled pixels
	/// from the button centre. It is then reparented to the page, and the badge is recorded in
	/// buttonList for the tap handler.
	/// </summary>
	public static UISprite BuildPointSprite(UIButton parent, List<UIObject> buttonList, UISprite pageParent, string spriteName, int x, int y, Color color, float scaler = 1) {
		var pointSprite = parent.manager.addSprite(spriteName, depth: -1);
		var scaleToFit = MenuBase.ScaleFactorToFit;
		pointSprite.setSize(pointSprite.width * scaleToFit * levelSelectScaler * scaler, pointSprite.height * scaleToFit * levelSelectScaler * scaler);
		pointSprite.parentUIObject = parent;
		// pixelsFromCenter takes the vertical offset first; for x -61 at fit factor 2, the
		// horizontal argument is -122 divided by UI.scaleFactor.
		pointSprite.pixelsFromCenter(Mathf.RoundToInt(y * scaleToFit * levelSelectScaler) / UI.scaleFactor, 
			                          Mathf.RoundToInt(x * scaleToFit * levelSelectScaler) / UI.scaleFactor);
		pointSprite.parentUIObject = pageParent;
		pointSprite.color = color;
		buttonList.Add(pointSprite);
		return pointSprite;
	}
	
	/// <summary>
	/// Each selector jumps to its environment's first page, ignoring taps while
	/// MenuBase.inputAllowed is false.
	/// </summary>
	UIButton BuildPageButton(string spriteName, LevelEnvironment environment) {
		var pageButton = BuildButton(_manager, spriteName, UIxAnchor.Center, UIyAnchor.Center);
		pageButton.onTouchUpInside += (UIButton obj) => {
			if(MenuBase.inputAllowed && GoToPage(FindEnvironmentStartPage(environment))) {
				_menuSound.PlayGenericSound("Swipe");
			}
		};
		pageButtons.Add(new PageSprite(environment, pageButton));
		return pageButton;
	}

	/// <summary>
	/// Registers currentPage under the environment, so the caller must increment currentPage first.
	/// </summary>
	void BuildNewEnvironmentPage(bool unlocked, LevelEnvironment levelEnvi, WorldEnvironment worldEnvi) {
		environmentStartPages.Add(levelEnvi, currentPage);
		environmentPages.Add(currentPage, levelEnvi);
		BuildNewPage();
		if(unlocked) {
			worldEnvi.unlocked = true;
			worldEnvi.shownName = worldEnvi.Name;
			pageButtonContainer.addChild(BuildPageButton(GetPageButtonName(levelEnvi), levelEnvi));
		} else {
			
			// For a locked environment, every non-space character of its name becomes '?', so
			// "Dark City" becomes "???? ????". The page title shows the masked name; worldEnvi.Name
			// keeps the real one for when the world opens.
			var sb = new StringBuilder(worldEnvi.Name.Length, worldEnvi.Name.Length);
			//Create the hidden level
			for(int i = 0; i < sb.MaxCapacity; i++) {
				if(worldEnvi.Name[i] == ' ') {
				    sb.Append(' ');
				} else {
					sb.Append('?');
				}
			}
			
			worldEnvi.shownName = sb.ToString();
			
			pageButtonContainer.addChild(BuildPageButton("unknown_select.png", levelEnvi));
		}
	}
	
	/// <summary>
	/// The backing is one screen wide and the scrollable's height with an empty UV rect, so pages
	/// are spaced by full screen widths.
	/// </summary>
	void BuildNewPage() {
		//Build the backing image for the level that doesn't scale for different resolutions
		var blank = new UISprite(new Rect(0, 0, Screen.width, primaryScrollable.height), -1, UIUVRect.zero);
		_pageManager.addSprite(blank);
		pageBlanks.AddLast(blank);
		primaryScrollable.addChild(blank);
	}
	
	/// <summary>
	/// Builds a notification badge. Its icon shows when the matching reveal purchase is active or
	/// the point is collected; if revealed but uncollected, badge and icon are grey. Otherwise a
	/// grey "?" is drawn instead.
	/// </summary>
	UISprite BuildHiddenPoint(LevelDetails ld, UIButton parent, List<UIObject> buttonList, UISprite pageParent, int x, int y, Color color, float scaler = 1) {
		var hiddenPoint = BuildPointSprite(parent, buttonList, pageParent, "notification.png", x, y, color, scaler);
		
		string spriteName = String.Empty;
		Color iconColor = Color.white;
		switch(ld.hidden) {
			case LevelHidden.Heart: {
				if(GameProgress.instance.IsPurchaseActive("RevealHearts") || GameProgress.instance.IsHiddenPointCollected(ld)) {
					spriteName = heartPointName;
					if(GameProgress.instance.IsPurchaseActive("RevealHearts") && !GameProgress.instance.IsHiddenPointCollected(ld)) {
						iconColor = Color.gray;
					}
				}
			} break;
			case LevelHidden.Transmission: {
				if(GameProgress.instance.IsPurchaseActive("RevealTransmissions") || GameProgress.instance.IsHiddenPointCollected(ld)) {
					spriteName = "notification_spaceman.png";
					if(GameProgress.instance.IsPurchaseActive("RevealTransmissions") && !GameProgress.instance.IsHiddenPointCollected(ld)) {
						iconColor = Color.gray;
					}
				}
			} break;
			case LevelHidden.Collection: {
				if(GameProgress.instance.IsPurchaseActive("RevealCollection") || GameProgress.instance.IsHiddenPointCollected(ld)) {
					spriteName = "notification_collection.png";
					if(GameProgress.instance.IsPurchaseActive("RevealCollection") && !GameProgress.instance.IsHiddenPointCollected(ld)) {
						iconColor = Color.grey;
					}
				}
			} break;
		}
		
		// An empty name means the point is neither revealed nor collected.
		if(spriteName != String.Empty) {
			var hiddenIcon = BuildSprite(_manager, spriteName, UIxAnchor.Center, UIyAnchor.Center, depth: -4);
			hiddenIcon.parentUIObject = hiddenPoint;
			hiddenIcon.positionCenter();
			hiddenIcon.color = iconColor;
			hiddenIcon.parentUIObject = pageParent;
			hiddenPoint.color = iconColor;
			buttonList.Add(hiddenIcon);
			destructables.AddLast(hiddenIcon);
		} else {
			var questionMark = _font.addTextInstance("?", 0, 0, 1.0f * ScaleFactorToFit, -4, Color.gray, UITextAlignMode.Center, UITextVerticalAlignMode.Center);
			questionMark.parentUIObject = hiddenPoint;
			questionMark.positionFromCenter(_bottomOffset, 0, UIyAnchor.Center, UIxAnchor.Center);
			questionMark.alignMode = UITextAlignMode.Center;
			questionMark.verticalAlignMode = UITextVerticalAlignMode.Center;
			// The mark is centred on the badge, then passed through the button to the page so it
			// scrolls with it.
			questionMark.parentUIObject = parent;
			questionMark.parentUIObject = pageParent;
			buttonList.Add(questionMark);
			destructableText.AddLast(questionMark);
		}
		
		return hiddenPoint;
	}
	
	/// <summary>
	/// ani keeps the selector's running scale animation so the next update can stop it.
	/// </summary>
	class PageSprite {
		public PageSprite(LevelEnvironment enviro, UIButton buttonObj) {
			environment = enviro;
			button = buttonObj;
		}
		
		public LevelEnvironment environment;
		public UIButton button;
		public UIAnimation ani;
	}
	
	/// <summary>
	/// Titles the page with the environment's shown name, which is masked for locked worlds.
	/// </summary>
	void UpdatePageItems(LevelEnvironment currentEnvironment, float duration = 0.25f) {
		
		if(pageText != null)
		{
			pageText.text = worlds[activeWorld - 1].GetEnvironment(currentEnvironment).shownName;
		}
		
		for(int i = 0; i < pageButtons.Count; i++) {
			var currentPageButton = pageButtons[i].button;
			float scale = 1.0f;
			var envirDistance = EnvironmentDistance(pageButtons[i].environment);
			// Only the current environment's selector is white at full scale; every other one is
			// grey at 0.7.
			if(envirDistance != 0) {
				currentPageButton.color = Color.gray;
				scale = 0.7f;
			} else {
				currentPageButton.color = Color.white;
			}
			
			if(pageButtons[i].ani != null && pageButtons[i].ani.running) {
				pageButtons[i].ani.stop();
			}
				
			// Duration only chooses animated or instant; the animation always lasts 0.25 seconds.
			if(duration != 0) {
				pageButtons[i].ani = currentPageButton.scaleTo(0.25f, new Vector3(scale, scale), Easing.Linear.easeInOut);
			} else {
				currentPageButton.scale = new Vector3(scale, scale);
			}
		}
	}
	
	/// <summary>
	/// Absolute difference of enum values; callers only check it against zero.
	/// </summary>
	int EnvironmentDistance(LevelEnvironment testEnvironment) {
		return Mathf.Abs((int)(testEnvironment - currentEnvironment));
	}
	
	/// <summary>
	/// Unknown pages fall back to DarkForest.
	/// </summary>
	public LevelEnvironment FindPageEnvironment(int page) {
		if(environmentPages.ContainsKey(page)) {
			return environmentPages[page];
		} else {
			return LevelEnvironment.DarkForest;
		}
	}
	
	int FindEnvironmentStartPage(LevelEnvironment env) {
		if(environmentStartPages.ContainsKey(env)) {
			return environmentStartPages[env];
		} else {
			return -1;
		}
	}
	
	/// <summary>
	/// Unlisted cutscenes fall back to the locked movie sprite.
	/// </summary>
	string FindCutsceneSpriteName(string cutsceneName) {
		foreach(var cut in cutscenes) {
			if(cut.name == cutsceneName) {
				return cut.iconName;
			}
		}
		return cutsceneLockedName;
	}
	
	string GetLevelIconName(LevelEnvironment env) {
		switch(env) {
			case LevelEnvironment.DarkForest:
				return "level_icon_forest.png";
			case LevelEnvironment.DarkCity:
				return "level_icon_city.png";
			case LevelEnvironment.Moon:
				return "level_icon_moon.png";
			case LevelEnvironment.Desert:
				return "level_icon_cactus.png";
			case LevelEnvironment.SandyCity:
				return "level_icon_desertcity.png";
			default:
				return "level_icon_bone.png";
		}
	}
	
	/// <summary>
	/// DarkCity gives worldSelect_DarkCity.png.
	/// </summary>
	string GetPageButtonName(LevelEnvironment environment) {
		return "worldSelect_" + environment.ToString() + ".png";
	}
	
	string GetBreakawayButtonIcon(string levelName) {
		return "levelButton_" + levelName + ".png";
	}
	#endregion
	
	#region Passive Data Structure
	[Serializable]
	public class LevelIcon {
		public string name;
		public string iconName;
	}
	
	[Serializable]
	public class WorldEnvironment {
		/// <summary>
		/// Runtime flags set by LoadWorld; Unity does not serialize auto-properties, so they are
		/// not kept in the inspector data.
		/// </summary>
		public bool unlocked { get; set; }
		public bool foundLevels { get; set; }
		public string shownName { get; set; }
		
		public string Name;
		public string emptyEnvImage;
		
		public LevelEnvironment environment;
		
		/// <summary>
		/// Tint applied to non-cutscene level buttons of this environment.
		/// </summary>
		public Color buttonColorMuiltiplier = Color.white;
		
		WorldEnvironment() {
			unlocked = false;
			foundLevels = false;
		}
	}
	
	[Serializable]
	public class World {
		public string name;
		
		public WorldEnvironment[] environments;
		
		public bool ContainsEnvironment(LevelEnvironment envir) {
			foreach(var env in environments) {
				if(envir == env.environment) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns null when the world lacks the environment, which makes LoadWorld skip that
		/// level.
		/// </summary>
		public WorldEnvironment GetEnvironment(LevelEnvironment envir) {
			foreach(var env in environments) {
				if(envir == env.environment) {
					return env;
				}
			}
			return null;
		}
	}
	#endregion
}
