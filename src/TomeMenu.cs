/*
 * Shows a book of lore pages grouped into chapters, where each page is either open or locked
 * behind a purchase. Awake counts every page and, unless the whole-book purchase is stored,
 * unlocks for free each page whose required level is completed and whose required pedestals are
 * all found. Load sets up the book and, while anything is still unowned, listens for real-money
 * purchases; LoadIndex then lists chapter rows, readable page rows and masked locked rows in a
 * vertical scroller. Opening a page shows its text and image, with arrows to the nearest open page
 * either way, crossing chapter bounds. ExitBook removes the purchase listener that Load added.
 */
using UnityEngine;
using System.Threading;

public class TomeMenu : BookBase {
	[System.Serializable]
	public class Page {
    public string name;
    public string image;
    public UIToolkit manager;
		public string text;
    public int cost;
    public PedestalSlideshow.SetSlides[] requiredPedestals;
    public string requiredLevel;
    /// <summary>
    /// Set by BuildLockedRow to the cost label of this page's locked row.
    /// </summary>
    public UITextInstance orbText;
  }

  [System.Serializable]
  public class Chapter {
    /// <summary>
    /// Set by BuildChapterRow only when the chapter still has a nonzero cost.
    /// </summary>
    public Page[] pages;
    public UITextInstance orbText;
  }

  private const string ANALYTICS_EVENT_TOME = "Enter Tome";

  protected override string AnalyticsEventName {
    get {
      return ANALYTICS_EVENT_TOME;
    }
  }

  // Local Resource Strings
private const string titlePageName = "tome_logo.png";
private const string barName = "indexSeparatorBAR.png";
private const float pageFontScale = 0.7f;  

  //Purchasable Page Names
public const string allPagesPurchase = "Tome";

public Chapter[] chapters;
private float pageWrapWidth;

//menu variables
private float pageWordXPos;
/// <summary>
/// Counts every page, owned or not, and Load compares it with TomePageCount.
/// </summary>
public int TotalPages {
  get; private set;
}

protected override void Awake () {
	base.Awake ();

  foreach(Chapter chap in chapters) {
    foreach(Page page in chap.pages) {
      // Counted before the purchase check so the total covers all pages.
      TotalPages++;

      if (!GameProgress.instance.IsPurchaseStored(allPagesPurchase)) {
        // An empty requiredLevel means no level condition; otherwise the named level's progress
        // entry must be completed.
        if(string.IsNullOrEmpty(page.requiredLevel) || GameProgress.instance[page.requiredLevel].completed) {
          // found starts true, so a page with no required pedestals unlocks once the level
          // condition passes; the loop stops at the first pedestal not yet found.
          bool found = true;
          foreach (PedestalSlideshow.SetSlides set in page.requiredPedestals) {
            found = found && GameProgress.instance.IsPedestalFound(set);
            if(!found) {
              break;
            }
          }
          if(found) {
            GameProgress.instance.PurchaseTomePage(page.name, true);
          }
        }
      }
    }
  }
}

public override void Load() {
    SetupBook(backgroundName);

    // Text wraps at 0.745 of half the background width, e.g. a 1024-wide background gives 512 *
    // 0.745 = 381.44.
    pageWrapWidth = background.width / 2.0f * .745f;
    pageWordXPos = vertScrollable.position.x;
    // The handler is added only while something is unowned; ExitBook's unconditional removal is
    // harmless otherwise, since removing an absent delegate does nothing.
    if ( GameProgress.instance.TomePageCount < TotalPages || !GameProgress.instance.IsPurchaseStored( allPagesPurchase ) ) {
      PurchaseUtil.RealMoneyItemPurchased += PurchaseTome;
      PurchaseUtil.showErrors = true;
    }
    
    if( GameProgress.instance.noticeTome ) {
      // The flag is cleared before Save is handed to the background worker, so the saved progress
      // holds it as false.
      GameProgress.instance.noticeTome = false;
      new GameObject().AddComponent<BackgroundWorker>().task = new ThreadStart(GameProgress.instance.Save);
    }
    
    LoadIndex();
}

protected override void LoadIndex() {
  vertScrollable.hidden = false;
  
  destructables.AddLast(BuildPageImage(MenuBase._manager, titlePageName , -0.23f , -0.35f , 1f));    //Logo
  destructables.AddLast(BuildPageImage(MenuBase._manager, "tome_crowWolf.png" , -0.23f , 0.08f , 0.6f));    //Art
  
  float firstColumn = 1.0f;
  // Rows start at -0.41 and move down by chapterIndent after each chapter row and each page row.
  float rowYPos = -.41f;
  
  // The row builders call addChild, so all rows are added between beginUpdates and endUpdates.
  vertScrollable.beginUpdates();

  for(int c = 0; c < chapters.Length; c++) {
    BuildChapterRow(c, firstColumn, rowYPos, vertScrollable);
    rowYPos += chapterIndent;
    
    int pageNum = 0;
    foreach (Page page in chapters[c].pages) {
      // Every page is readable once the whole-book purchase is stored; otherwise only pages bought
      // one by one are.
      if(GameProgress.instance.IsPurchaseStored(allPagesPurchase) || GameProgress.instance.IsTomePagePurchased(page.name)) {
        BuildButtonRow(c, pageNum, firstColumn, rowYPos, vertScrollable);
      }
      else {
        BuildLockedRow(c, pageNum, firstColumn, rowYPos, vertScrollable);
      }
      pageNum++;
      rowYPos += chapterIndent;
    }
  }
  vertScrollable.endUpdates();
  
  vertScrollable.BuildSidebar(MenuBase._darkGui.darkGuiManager, "white.png", 20f * MenuBase.ScaleFactorToFit, -2);
  vertScrollable.scrollTo(0, false);
  
  // The label is built once and kept for later returns to the index.
  if(indexLabel == null) {
    indexLabel = BuildTopLabel("Index", indexLabelFontScale, 0.02f, 0.24f);
  }

  state = MenuBase.ShowState.Primary;
}  

/// <summary>
/// Builds one page view and ends in the Secondary state; the index or the arrows built here lead
/// elsewhere.
/// </summary>
protected override void LoadPage( int chapterIndex, int pageIndex ) {
	PageCleanUp ();
	
	Chapter chapter = chapters[chapterIndex];
	Page page = chapter.pages[pageIndex];
  UIButton indexButton = MenuBase.AttatchAnimations(BuildBookButton(bookCommonManager, indexName, UIxAnchor.Center, UIyAnchor.Top, -.08f, .09f), GoToIndex );

	destructables.AddLast(indexButton);
	destructibleTexts.AddLast(BuildTopLabel(page.name, 0.9f, 0.04f, 0.24f));

	// Build text box.
  if(!string.IsNullOrEmpty(page.text)) {
    // Each underscore in the page text becomes a line break, e.g. "A_B" becomes "A \n B".
    string profileText = page.text.Replace("_", " \n ");
    _font.lineSpacing = 1.38f;
    _font.wrapMode = UITextLineWrapMode.WordWrapOnly;
    _font.lineWrapWidth = pageWrapWidth;
    UITextInstance body = _font.addTextInstance(profileText + " \n ", 0f, 0f, pageFontScale * MenuBase.ScaleFactorToFit, -2, Color.black);
    body.parentUIObject = background;
    body.positionFromTop(_bottomOffset);
    // x and y are overwritten here, so only z is kept from the positioning made against the
    // background.
    body.position = new Vector3(pageWordXPos, vertScrollable.position.y, body.position.z);
    
    body.alignMode = UITextAlignMode.Left;
    body.verticalAlignMode = UITextVerticalAlignMode.Top;
    body.parentUIObject = null;
    body.autoRefreshPositionOnScaling = false;
    destructibleTexts.AddLast(body);
    
    // Text taller than the scroller is parented to a fully transparent sprite of the text's size,
    // and that sprite is added to the scroller so the text scrolls with it.
    if(body.height > vertScrollable.height ) {
      UISprite textBackground = MenuBase._darkGui.AddCustomSprite(0, new Color(0, 0, 0, 0), "white.png", true);
      textBackground.setSize(body.width, body.height);
      textBackground.SetPosition(new Vector2(body.position.x, body.position.y));
      destructables.AddLast(textBackground);
      body.parentUIObject = textBackground;
      vertScrollable.hidden = false;
      vertScrollable.beginUpdates();
      vertScrollable.addChild(new UISprite[]{textBackground});
      vertScrollable.endUpdates();
      vertScrollable.BuildSidebar(MenuBase._darkGui.darkGuiManager, "white.png", 20f * MenuBase.ScaleFactorToFit, -1);
    }
  }
  
  // Build image for page.
  if (!string.IsNullOrEmpty(page.image)) {
		destructables.AddLast( BuildPageImage(page.manager, page.image, -0.25f, 0f, rowFontScale) );
	}
  
  // Arrow to advance to the next page.
  if( pageIndex + 1 < chapter.pages.Length || chapterIndex + 1 < chapters.Length ) {
    bool pageFound = false;
    int availableChapter = chapterIndex;
    // These start at the current page but are used only when pageFound is set.
    int availablePage = pageIndex;
  
    for(int i = pageIndex + 1; i < chapter.pages.Length; i++) {
      if(GameProgress.instance.IsPurchaseStored(allPagesPurchase) || GameProgress.instance.IsTomePagePurchased(chapter.pages[i].name)) {
        availablePage = i;
        pageFound = true;
        break;
      }
    }
    
    if(!pageFound && availableChapter + 1 < chapters.Length) {
      for(int c = availableChapter + 1; c < chapters.Length; c++) {
        Chapter testChapter = chapters[c];
        for(int i = 0; i < testChapter.pages.Length; i++) {
          if(GameProgress.instance.IsPurchaseStored(allPagesPurchase) || GameProgress.instance.IsTomePagePurchased(testChapter.pages[i].name)) {
            availablePage = i;
            availableChapter = c;
            pageFound = true;
            break;
          }
        }
        if(pageFound) {
          break;
        }
      }
    }

    if(pageFound) {
      // The lambda captures locals that are new on every call, so each arrow keeps its own target.
      BuildPageTransitionButton(arrowName, () => LoadPage(availableChapter, availablePage), .47f, 0f );
    }
  }

  // Arrow to go back to the last page.
  if(pageIndex > 0 || chapterIndex > 0) {
    bool pageFound = false;
    int availableChapter = chapterIndex;
    int availablePage = pageIndex;
  
    for(int i = pageIndex - 1; i >= 0; i--) {
      if(GameProgress.instance.IsPurchaseStored(allPagesPurchase) || GameProgress.instance.IsTomePagePurchased(chapter.pages[i].name)) {
        availablePage = i;
        pageFound = true;
        break;
      }
    }
    
    if(!pageFound && availableChapter > 0) {
      for(int c = availableChapter - 1; c >= 0; c--) {
        Chapter testChapter = chapters[c];
        for(int i = testChapter.pages.Length - 1; i >= 0; i--) {
          if(GameProgress.instance.IsPurchaseStored(allPagesPurchase) || GameProgress.instance.IsTomePagePurchased(testChapter.pages[i].name)) {
            availablePage = i;
            availableChapter = c;
            pageFound = true;
            break;
          }
        }
        if(pageFound) {
          break;
        }
      }
    }

    if(pageFound) {
      // The same arrow sprite, turned 180 degrees and placed on the other side.
      BuildPageTransitionButton(arrowName, () => LoadPage(availableChapter, availablePage), -.47f, 180f );
    }
  }
  
	//End Stuff
	state = MenuBase.ShowState.Secondary; 
}


protected void BuildButtonRow(int chapterIndex, int pageIndex, float xPos, float yPos, UIScrollableVerticalLayout vertScrollable) {
     // Taps are ignored while a purchase is running.
     UIButton rowButton = BuildBarButton(xPos, yPos, rowButtonWidth, rowButtonHeight, 0f,() => { if(!PurchaseUtil.InProgress) {LoadPage(chapterIndex, pageIndex);} });
     buttonRows.AddLast (rowButton);
     rowButton.setSize(rowButton.width * rowFontScale, rowButton.height);
     BuildText (chapters[chapterIndex].pages[pageIndex].name, rowFontScale, Color.black, UITextAlignMode.Left, UITextVerticalAlignMode.Middle, rowButton, chapterIndent);
 		
     vertScrollable.addChild(new UISprite[]{rowButton});
}

protected void BuildLockedRow(int chapterIndex, int pageIndex, float xPos, float yPos, UIScrollableVerticalLayout vertScrollablee) {
  Page testPage = chapters[chapterIndex].pages[pageIndex];
  // A tap starts a purchase of this page at its cost; on success the page is marked bought, the
  // orb total refreshed and the page opened.
  UIButton rowButton = BuildBarButton(xPos, yPos, rowButtonWidth, rowButtonHeight, 0f, () => { if(!PurchaseUtil.InProgress) {PurchaseUtil.MakeTomePurchase(testPage.name, testPage.cost, () => {GameProgress.instance.PurchaseTomePage(testPage.name, true); UpdateOrbTotal(); LoadPage(chapterIndex, pageIndex); }, allPagesPurchase, null);} });
  buttonRows.AddLast (rowButton);
  rowButton.setSize(rowButton.width * rowFontScale, rowButton.height);
  
  // The bar is fully transparent, so only the masked name and the cost show.
  rowButton.SetAlpha(0f);

  // Capacity and max capacity both equal the name length, and the loop copies the name's shape
  // with letters masked, e.g. "Old Crow" becomes "??? ????".
  System.Text.StringBuilder builder = new System.Text.StringBuilder(testPage.name.Length, testPage.name.Length);
  
  for(int i = 0; i < builder.MaxCapacity; i++) {
    if(testPage.name[i] == ' ') {
      builder.Append(' ');
    }
    else {
      builder.Append('?');
    }
  }
  BuildText(builder.ToString(), rowFontScale, Color.black, UITextAlignMode.Left, UITextVerticalAlignMode.Middle, rowButton, chapterIndent);
  
  testPage.orbText = BuildText( testPage.cost.ToString(), rowFontScale, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle, rowButton, 0f );
  
  vertScrollable.addChild(new UISprite[]{rowButton});
}

/// <summary>
/// The chapter cost is read once when the row is built and is captured by the tap handler.
/// </summary>
protected void BuildChapterRow(int chapterIndex, float xPos, float yPos, UIScrollableVerticalLayout vertScrollable) {
  Chapter chapter = chapters[chapterIndex];
  int cost = GetChapterCost(chapter);
  UIButton rowButton = BuildBarButton(xPos, yPos, rowButtonWidth, rowButtonHeight, 0f, () => {
    if(!PurchaseUtil.InProgress) {
      if(cost != 0) {
        // Read before buying, since afterwards every page counts as bought; stays 0 if every page
        // was already bought.
        int firstLocked = 0;
        for(int i = 0; i < chapter.pages.Length; i++) {
          if(!GameProgress.instance.IsTomePagePurchased(chapter.pages[i].name)) {
            firstLocked = i;
            break;
          }
        }
        // The chapter number shown and bought is 1-based, e.g. index 0 is "Chapter 1".
        PurchaseUtil.MakeTomePurchase("Chapter " + (chapterIndex+1).ToString(), cost, () => {
          foreach(Page page in chapter.pages) {
            if(!GameProgress.instance.IsTomePagePurchased(page.name)) {
              GameProgress.instance.PurchaseTomePage(page.name, true);
            }
          }
          UpdateOrbTotal();
          LoadPage(chapterIndex, firstLocked);
        }, allPagesPurchase, null);
      }
      else {
        // With nothing left to buy, the tap just opens the chapter's first page.
        LoadPage(chapterIndex, 0);
      }
    }
  } );
  buttonRows.AddLast (rowButton);
  rowButton.setSize(rowButton.width * rowFontScale, rowButton.height);
  rowButton.SetAlpha(0f);
  
  BuildText( "Chapter " + (chapterIndex+1).ToString(), rowFontScale, Color.black, UITextAlignMode.Left, UITextVerticalAlignMode.Middle, rowButton, 0f );
  if(cost != 0) {
    chapter.orbText = BuildText(cost.ToString(), rowFontScale, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle, rowButton, chapterIndent);
  }
  
  vertScrollable.addChild(new UISprite[]{rowButton});
}

/// <summary>
/// Sums the costs of unbought pages, e.g. costs 10, 20 and 30 with the second bought give 40;
/// returns 0 once the whole-book purchase is stored.
/// </summary>
private int GetChapterCost(Chapter chapter) {
  int cost = 0;
  if(!GameProgress.instance.IsPurchaseStored(allPagesPurchase)) {
    foreach(Page page in chapter.pages) {
      if(!GameProgress.instance.IsTomePagePurchased(page.name)) {
        cost += page.cost;
      }
    }
  }
  
  return cost;
}

/// <summary>
/// Undoes Load's listener and error flag before the base class leaves the book.
/// </summary>
protected override void ExitBook(MenuBase menuToLoad) {
  PurchaseUtil.RealMoneyItemPurchased -= PurchaseTome;
  PurchaseUtil.showErrors = false;
  base.ExitBook(menuToLoad);
}

/// <summary>
/// Only the whole-book id is handled: it is stored as a purchase and the first page opens; other
/// ids are ignored.
/// </summary>
private void PurchaseTome(string id) {
  switch(id) {
    case allPagesPurchase :
      GameProgress.instance.AddPurchase( id, true );
      LoadPage( 0, 0 );
      break;
  }
}



}
