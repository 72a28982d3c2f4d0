/*
 * Shows cutscene and transmission buttons on pages of a three-column, two-row layout, unlocked by
 * progress. Load builds the fixed parts (orb count, shop and back buttons, page arrows, labels)
 * into destructables, then GoToPage rebuilds the page's buttons into pageDestructibles. An open
 * transmission button hides the buttons and runs WaitForSlideshow, which holds the Secondary state
 * while the slideshow plays; GoBack in that state ends the slideshow and otherwise leaves the
 * menu. Pages are numbered from 1, so page n reads pages[n - 1].
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TransmissionMenu : MenuBase {
  
  [System.Serializable]
  public class Cutscene {
    public string sceneName;
    public string imageName;
  }

  [System.Serializable]
  public class Transmission {
    public PedestalSlideshow.SetSlides transmissionSlides;
    public string imageName;
  }
  
  [System.Serializable]
  public class Page {
    public Cutscene[] cutscenes;
    public Transmission[] slides;
  }

  // Button Positions in Row Order.
  private static readonly float[] rows = new float[]{-0.25f, 0.18f};
  private static readonly float[] columns = new float[]{-0.23671874f, 0f, 0.23671874f};

  // Local Strings
  private const string backButtonName = "back.png";
  private const string transLockedName = "slideButton_Locked.png";
  private const string cutsceneLockedName = "levelSelect_MovieLocked.png";
  private const string pageArrowSpriteName = "level_select_arrow.png";
  private const string crowmartName = "crowmart.png";
  private const string orbImageName = "orb_crowmart.png";

  // Passed Data
  public string configName;
  public Page[] pages;

  // Local Data
  private int currentPage;
  private PedestalSlideshow slideshow;
  private LinkedList<UISprite> destructables;
  private LinkedList<UISprite> pageDestructibles;
  private LinkedList<UITextInstance> destructibleTexts;
  private UIButton goRightButton, goLeftButton;
  
  /// <summary>
  /// Write-only; false hides every button, and true shows them again except an arrow at the end of
  /// its direction.
  /// </summary>
  private bool ButtonsVisible {
    set {
      bool invisible = !value;
      // An arrow stays hidden where there is no page its way.
      foreach(UISprite button in destructables) {
        // && binds tighter than ||, so each arrow check pairs one button with its page bound.
        button.hidden = invisible || button == goLeftButton && currentPage == 1 || button == goRightButton && currentPage == pages.Length;
      }
      foreach(UISprite button in pageDestructibles) {
        button.hidden = invisible;
      }
    }
  }

  protected override void Awake() {
    base.Awake();
    
    destructables = new LinkedList<UISprite>();
    pageDestructibles = new LinkedList<UISprite>();
    destructibleTexts = new LinkedList<UITextInstance>();
    // The scene's slideshow is looked up once here and used by GoBack and the transmission
    // buttons.
    slideshow = (PedestalSlideshow)FindObjectOfType(typeof(PedestalSlideshow));
  }

  protected override void GoBack() {
    switch(state) {
      case ShowState.Primary :
        CleanUp();
        GoToMenu(_modeSelect);
        break;
      case ShowState.Secondary :
        slideshow.End();
        break;
    }
  }

  public override void Load() {
    currentPage = 1;  // Start on page one.
    
    if(GameProgress.instance.noticeCutscenes) {
      // The flag is cleared before saving, so the saved progress holds it as false.
      GameProgress.instance.noticeCutscenes = false;
      GameProgress.instance.Save();
    }
    
    // The texture config is set before the texture is loaded.
    _manager.texturePackerConfigName = configName;
    _manager.loadTextureAndPrepareForUse();
    
    UIText titleFont = new UIText(_commonManager, font1Name, font1Tex);
    UIText orbFont = new UIText(_commonManager, font2Name, font2Tex);
    _darkGui.AddBackground(3, 0.6f, "black.png", 1f);

    UITextInstance orbText = orbFont.addTextInstance( GameProgress.instance.orbsCollected.ToString() , 0f , 0f , 1.2f * ScaleFactorToFit, 0, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
    orbText.positionFromBottom(-0.1f, 0f, UIyAnchor.Middle, UIxAnchor.Center);
    destructibleTexts.AddLast(orbText);
    
    UISprite orbImage = BuildSprite(_manager, orbImageName, UIxAnchor.Center, UIyAnchor.Middle);
    orbImage.setSize(orbImage.width/2f, orbImage.height/2f);
    orbImage.parentUIObject = orbText;
    orbImage.pixelsFromLeft(Mathf.RoundToInt(-5f * ScaleFactorToFit), Mathf.RoundToInt(10f * ScaleFactorToFit), UIyAnchor.Middle, UIxAnchor.Right);
    destructables.AddLast(orbImage);
    
    UIButton crowmartButton = AttatchAnimations(BuildButton(_manager, crowmartName, UIxAnchor.Center, UIyAnchor.Middle, 0f , 0f) , () => { CleanUp(); GoToMenu(_crowmartMenu); } );
    crowmartButton.positionFromBottomRight(-0.1f, -0.07f, UIyAnchor.Middle, UIxAnchor.Center);
    destructables.AddLast(crowmartButton);
    
    destructables.AddLast(CreateBackButton( _commonManager, backButtonName ));
    
    // Page Toggle Buttons
    if(pages.Length > 1) {
      goRightButton = UIButton.create(_manager, pageArrowSpriteName, pageArrowSpriteName, 0, 0);
      ScaleToFit(goRightButton);
      goRightButton.positionFromRight(0, .01f);
      goRightButton.onTouchUpInside += (UIButton button) => {
        currentPage++;
        GoToPage(currentPage);
        _menuSound.PlayGenericSound("Swipe");
        // The right arrow hides on the last page, and the left arrow comes back once the view is
        // off page 1.
        if(currentPage == pages.Length) {
          goRightButton.hidden = true;
        }
        if(goLeftButton.hidden && currentPage != 1) {
          goLeftButton.hidden = false;
        }
      };
      destructables.AddLast(goRightButton);
      if(currentPage == pages.Length) {
        goRightButton.hidden = true;
      }
    
      goLeftButton = UIButton.create(_manager, pageArrowSpriteName, pageArrowSpriteName, 0, 0);
      goLeftButton.centerize();
      // Same sprite, turned around the y axis to point left.
      goLeftButton.eulerAngles = new Vector3(0, 180, 0);
      ScaleToFit(goLeftButton);
      goLeftButton.positionFromLeft(0, .01f);
      goLeftButton.onTouchUpInside += (UIButton button) => {
        currentPage--;
        GoToPage(currentPage);
        _menuSound.PlayGenericSound("Swipe");
        // The left arrow hides on page 1, and the right arrow comes back once the view is off the
        // last page.
        if(currentPage == 1) {
          goLeftButton.hidden = true;
        }
        if(goRightButton.hidden && currentPage != pages.Length) {
          goRightButton.hidden = false;
        }
      };
      destructables.AddLast(goLeftButton);
      if(currentPage == 1) {
        goLeftButton.hidden = true;
      }
    }

    UITextInstance cutscenesLabel = titleFont.addTextInstance( "Cut Scenes" , 0f, 0f , 1.5f * ScaleFactorToFit);
    cutscenesLabel.positionFromCenter(-0.43f, 0f);
    destructibleTexts.AddLast(cutscenesLabel);
    
    UITextInstance transmissionsLabel = titleFont.addTextInstance( "Transmissions" , 0f, 0f , 1.5f * ScaleFactorToFit);
    transmissionsLabel.positionCenter();
    destructibleTexts.AddLast(transmissionsLabel);

    GoToPage(1);
    state = ShowState.Primary;
  }

  /// <summary>
  /// Destroys the previous page's buttons and lays out the cutscenes and then the transmissions of
  /// page pageNum.
  /// </summary>
  void GoToPage(int pageNum) {
    foreach(UISprite sprite in pageDestructibles) {
      sprite.destroy();
    }
    pageDestructibles.Clear();
    
    // Reset then MoveNext puts each enumerator on its first value, column 0 and row 0.
    IEnumerator<float> columnEnumerator = ((IEnumerable<float>)columns).GetEnumerator();
    IEnumerator<float> rowEnumerator = ((IEnumerable<float>)rows).GetEnumerator();
    
    columnEnumerator.Reset();
    columnEnumerator.MoveNext();
    rowEnumerator.Reset();
    rowEnumerator.MoveNext();
    
    // Moves to the next column; past the third column it goes back to column 0 on the next row,
    // and past the last row back to row 0. E.g. (2,0) becomes (0,1).
    System.Action incrementButtonPos = ()=>{
      if(!columnEnumerator.MoveNext()) {
        columnEnumerator.Reset();
        columnEnumerator.MoveNext();
        if(!rowEnumerator.MoveNext()) {
          rowEnumerator.Reset();
          rowEnumerator.MoveNext();
        }
      }
    };
    
    int transmissionIndex = 1;
    
    // A single cutscene skips column 0 so it sits in the middle; the step after the loop skips
    // column 2, so transmissions start at the next row.
    if(pages[pageNum - 1].cutscenes.Length == 1) {
      incrementButtonPos();
    }

    foreach(Cutscene cutscene in pages[pageNum - 1].cutscenes ) {
      // verify that it's a real cutscene
      bool found = false;
      // A cutscene counts only if a level of type Cutscene has its name; otherwise it is skipped
      // and takes no slot.
      foreach(string name in LevelMetadatas.Instance.levels.Where(levelDetails => levelDetails.type==LevelType.Cutscene).Select(levelDetails => levelDetails.name)) {
        if(name == cutscene.sceneName) {
          found = true;
          break;
        }
      }
      
      if( !found ) {
        continue;
      }
    
      // With two cutscenes, the second skips the middle column: the first goes in column 0, then
      // steps take it to column 2.
      if(transmissionIndex == 2 && pages[pageNum - 1].cutscenes.Length == 2) {
        incrementButtonPos();
      }
      
      // A cutscene is open once its scene's progress entry is completed.
      if(GameProgress.instance[cutscene.sceneName].completed) {
        // Unlocked cutscene buttons load their scene; locked ones get no action.
        pageDestructibles.AddLast( AttatchAnimations(BuildButton(_manager, cutscene.imageName, UIxAnchor.Center, UIyAnchor.Middle, columnEnumerator.Current, rowEnumerator.Current), () => { PurchaseUtil.LoadGateOrLevel(cutscene.sceneName); }) );
      }
      else {
        pageDestructibles.AddLast( AttatchAnimations(BuildButton(_manager, cutsceneLockedName, UIxAnchor.Center, UIyAnchor.Middle, columnEnumerator.Current, rowEnumerator.Current),null) );
      }
      
      incrementButtonPos();
      transmissionIndex++;
	  }
    if(pages[pageNum - 1].cutscenes.Length == 1) {
      incrementButtonPos();
    }

    transmissionIndex = 1;
    
    if(pages[pageNum - 1].slides.Length == 1) {
      incrementButtonPos();
    }
    
    // Transmissions use the same spacing rules, starting from the slot where the cutscenes left
    // off.
    foreach (Transmission slides in pages[pageNum - 1].slides) {
      // verify that it's a real set
		  bool found = false;
      // A slide set counts only if its value is one of the declared SetSlides members.
      foreach(PedestalSlideshow.SetSlides transmission in System.Enum.GetValues(typeof(PedestalSlideshow.SetSlides))) {
        if(transmission == slides.transmissionSlides) {
          found = true;
          break;
        }
      }
      
      if( !found ) {
        continue;
      }
      
      if(transmissionIndex == 2 && pages[pageNum - 1].slides.Length == 2) {
        incrementButtonPos();
      }
      
		  UIButton button;
      // A transmission is open once its pedestal has been found.
      if( GameProgress.instance.IsPedestalFound( slides.transmissionSlides ) ) {
        // Copied to a local so the button's lambda keeps this set.
        PedestalSlideshow.SetSlides chosenSlides = slides.transmissionSlides;
		    button = BuildButton( _manager, slides.imageName
                            , UIxAnchor.Center, UIyAnchor.Middle, columnEnumerator.Current, rowEnumerator.Current );
        AttatchAnimations(button, () => { ButtonsVisible = false; slideshow.currentSlides = chosenSlides; StartCoroutine(WaitForSlideshow()); });
      }
      else {
        button = BuildButton( _manager, transLockedName
                            , UIxAnchor.Center, UIyAnchor.Middle, columnEnumerator.Current, rowEnumerator.Current );
        AttatchAnimations(button, null);
      }
      pageDestructibles.AddLast(button);
      incrementButtonPos();
      transmissionIndex++;
    }
  }

  /// <summary>
  /// Clears the dark overlay and destroys every sprite and text this menu built, which Load then
  /// rebuilds.
  /// </summary>
  void CleanUp() {
    _darkGui.ClearSprites();
    foreach(UISprite sprite in destructables) {
      sprite.destroy();
    }
    destructables.Clear();
    foreach(UISprite sprite in pageDestructibles) {
      sprite.destroy();
    }
    pageDestructibles.Clear();
    foreach(UITextInstance text in destructibleTexts) {
      text.destroy();
    }
    destructibleTexts.Clear();
  }

  /// <summary>
  /// Runs the slideshow over a dimmed background with a temporary back button at layer -3, holding
  /// Secondary until slideshow.Begin ends; it then restores Primary and the Load background,
  /// removes that button and shows the menu buttons again.
  /// </summary>
  IEnumerator WaitForSlideshow() {
    _darkGui.AddBackground(-1, 0.5f, "black.png", 1f);
    ButtonsVisible = false;
    state = ShowState.Secondary;
    UIButton endSlidesButton = CreateBackButton( _commonManager, backButtonName, -3 );

    yield return slideshow.Begin();

    state = ShowState.Primary;

    _darkGui.ClearSprites();
    _darkGui.AddBackground(3, 0.6f, "black.png", 1f);
    endSlidesButton.destroy();
    ButtonsVisible = true;
  }

}
