/*
 * Builds a book of collectible babies from chapters of pages set in the inspector. It shows an
 * index, made of a thumbnail grid and a scrolling list, and one detail page at a time. Pages whose
 * purchase is not allowed on the current platform are left out of the count, the grid and the
 * list. Load refreshes each page's unlocked flag from GameProgress and then builds the index, and
 * LoadPage and the chapter rows read those flags. Rows and page arrows call back into LoadPage
 * through lambdas that capture chapter and page indices.
 */
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;

public class BabyBookMenu : BookBase {

	private const string ANALYTICS_EVENT_BABYBOOK = "Enter Babybook";
	
	[System.Serializable]
	public class Page{
		public string name;
		public string lookupName;
		public string species;
		
		public string bigImage;
		
		public string smidgens;
		public string habitat;
		public string behavior;
		public string details;
		
		public bool unlocked;
		public bool purchaseRequired;
	}
	
	[System.Serializable]
	public class Chapter{
		public string name;
		public Page[] pages;
		
	}
	
	/// <summary>
	/// Filled in the inspector; the order of chapters and pages sets the order of the index rows
	/// and the target of the next and previous arrows.
	/// </summary>
	public Chapter[] chapters;    
	
	/// <summary>
	/// Three row and three column offsets for the index thumbnail grid, so at most nine thumbnails
	/// are placed.
	/// </summary>
	private static readonly float[] indexRow = new float[]{-.14f, 0.08f, .3f};
	private static readonly float[] indexColumn = new float[] {-.37f, -.23f, -.09f};
    /// <summary>
    /// Counted once in Awake; a page needing a purchase counts only when that purchase is allowed
    /// on this platform.
    /// </summary>
    public int TotalBabies
    {
        get;
        private set;
    }

    protected override string AnalyticsEventName { get { return ANALYTICS_EVENT_BABYBOOK; } }
	
	private const string titlePageName = "Book_Title.png";
	private const string babyTextBoxName = "Book_Boxes.png";
	private const string barName = "indexSeparatorBAR.png";

	private const float speciesFontSize = 0.7f;
	private const float textBoxFontSize = 0.9f;
	private const float textBoxFontSize2 = 0.7f;
	
	private const int baseDepth = 5;
	
	protected override void Awake()
	{
		base.Awake();

        // The || short-circuits, so PurchasableData is only queried for pages that need a
        // purchase.
        foreach(var c in chapters)
            foreach (var p in c.pages)
                if (!p.purchaseRequired
                  || PurchasableData.instance[p.lookupName].IsPlatformAllowed(Application.platform))
                    ++TotalBabies;

        // When the save has a zero baby count, UpdateOldSave rebuilds unlocks from level progress
        // and stored purchases.
        if (GameProgress.instance.BabyBookCount == 0)
			UpdateOldSave();
	}
	
	public override void Load()
	{
		SetupBook(backgroundName);
		
		// The notice flag is cleared and saved only when it is set, so opening the book does not
		// save every time.
		if (GameProgress.instance.noticeBabyBook)
		{
			GameProgress.instance.noticeBabyBook = false;
			
			GameProgress.instance.Save();
		}
		
		// Checks all the pages to see if they are unlocked.
		foreach (Chapter c in chapters)
		{
			foreach (Page p in c.pages)
			{
				// The flag is written both ways, so after Load it always matches the save.
				if (GameProgress.instance.IsBabyFound(p.lookupName))
					p.unlocked = true;
				else
					p.unlocked = false;
			}
		}
		
		LoadIndex();
	}
	
	protected override void LoadIndex()
	{
		vertScrollable.hidden = false;
        
        // Tracked in destructables like every other built object, so it is removed together with
        // them.
        destructables.AddLast(BuildPageImage(_manager,
                                             titlePageName,
                                             -.23f, -.35f, 1));
        
        // The enumerators walk the grid: the column advances after each thumbnail and the row
        // advances when the columns run out; Reset then MoveNext puts each on its first value.
        var rowOffsets = ((IEnumerable<float>)indexRow).GetEnumerator();
        var columnOffsets = ((IEnumerable<float>)indexColumn).GetEnumerator();
        rowOffsets.Reset();
        rowOffsets.MoveNext();
        columnOffsets.Reset();
        columnOffsets.MoveNext();
        
        bool breakOut = false;
        
        // Builds the cover image.
        foreach (Chapter c in chapters)
        {
            foreach (Page p in c.pages)
            {
                if (p.purchaseRequired
                  && !PurchasableData.instance[p.lookupName].IsPlatformAllowed(Application.platform))
                    continue;

                var sprite = BuildSprite(_manager,
                                         p.bigImage,
                                         UIxAnchor.center,
                                         UIyAnchor.middle,
                                         0f, 0f, -4);

                // Locked babies still appear in the grid, tinted half-transparent black.
                if (!p.unlocked)
                {
                    sprite.color = new Color(0, 0, 0, 0.5f);
                }

                sprite.parentUIObject = background;

                // Scaled to 22% of the source size, e.g. a 400x300 image becomes 88x66.
                sprite.setSize(sprite.width * .22f, sprite.height * .22f);

                sprite.positionFromCenter(rowOffsets.Current, columnOffsets.Current);

                destructables.AddLast(sprite);

                // After the third column the column enumerator restarts and the row advances;
                // after the third row breakOut ends both loops, so a tenth visible page gets no
                // thumbnail.
                if (!columnOffsets.MoveNext())
                {
                    columnOffsets.Reset();
                    columnOffsets.MoveNext();
                    
                    if (!rowOffsets.MoveNext())
                        breakOut = true;
                }
                if (breakOut) break;
            }
            if (breakOut) break;
        }

        float xPos = 1f;
        float yPos = -.41f;
        // Rows are added between beginUpdates and endUpdates, and each chapter or page row adds
        // chapterIndent to yPos.
        vertScrollable.beginUpdates();
        
        for (int i = 0; i < chapters.Length; i++)
        {
            BuildChapterRow(i, xPos, yPos, vertScrollable);
            
            yPos += chapterIndent;
            
            // j counts skipped pages too, so it stays equal to the array index that BuildButtonRow
            // and BuildLockedRow use to look the page up.
            int j = 0;
            foreach(Page p in chapters[i].pages)
            {
                if (p.purchaseRequired
                  && !PurchasableData.instance[p.lookupName].IsPlatformAllowed(Application.platform))
                {
                    j++;
                    continue;
                }

                // Reads the save directly instead of p.unlocked; the two agree once Load has run.
                if (GameProgress.instance.IsBabyFound(p.lookupName))
                    BuildButtonRow(i, j, xPos, yPos, vertScrollable);
                else
                    BuildLockedRow(i, j, xPos, yPos, vertScrollable);
                
                yPos += chapterIndent;
                j++;
            }
        }
        
        vertScrollable.endUpdates();
        
        vertScrollable.BuildSidebar(_darkGui.darkGuiManager, "white.png", 20f * ScaleFactorToFit, -2);
        
        vertScrollable.scrollTo(0, false);
        
        // The label is built once and kept across later rebuilds of the index.
        if (indexLabel == null)
            indexLabel = BuildTopLabel("Index", indexLabelFontScale, .02f, .24f);
        
        state = ShowState.Primary;
	}
	
	protected override void LoadPage(int  chapterIndex, int pageIndex)
	{
        PageCleanUp();

        var chapter = chapters[chapterIndex];
        var page = chapter.pages[pageIndex];

        var index = MenuBase.AttatchAnimations(BuildBookButton(bookCommonManager,
                                               indexName,
                                               UIxAnchor.center,
                                               UIyAnchor.top,
                                               -.08f, .09f, -2),
                                                GoToIndex,
                                                0.05f);
        destructables.AddLast(index);
		
        destructibleTexts.AddLast(BuildTopLabel(page.name, textBoxFontSize, .02f, .24f));
        destructibleTexts.AddLast(BuildTopLabel(page.species, speciesFontSize, _bottomOffset, .24f));
		
        if (!string.IsNullOrEmpty(page.bigImage))
			destructables.AddLast(BuildPageImage(MenuBase._manager, page.bigImage, -.25f, 0f, 0.7f));

		if (!string.IsNullOrEmpty(page.details))
		{
			// Each underscore becomes a line break padded with spaces, e.g. "Eats_Sleeps" becomes
			// "Eats \n Sleeps".
			string detailString = page.details.Replace("_", " \n ");
			
			var font = this._font;
			font.lineSpacing  = 1.38f;
			font.wrapMode     = UITextLineWrapMode.wrapText;
			// Wraps at half the background width scaled by rowFontScale.
			font.lineWrapWidth  = background.width/2.0f*rowFontScale;
			UITextInstance text = font.addTextInstance(detailString,
			                                           0,
			                                           0,
			                                           textBoxFontSize2 * ScaleFactorToFit,
			                                           -2);
			text.parentUIObject       = background;
			text.positionFromTop(_centerSideOffset);
			text.position = new Vector3(Screen.width/1.87f, text.position.y, text.position.z);
			text.alignMode            = UITextAlignMode.left;
			text.verticalAlignMode    = UITextVerticalAlignMode.top;
			
			destructibleTexts.AddLast(text);
		}

		// Six bars alternate a heading at alpha 1 with its value at alpha 0, each placed rowStep
		// further than the one before.
		float yOffset = -0.02f;
		float rowStep = _bottomSideOffset;
		
		BuildSeperatorSprite("Size", 0.9f, .24f, yOffset, 1);
		yOffset += rowStep;
		
		BuildSeperatorSprite(page.smidgens + " Smidgens", 0.7f, .24f, yOffset, 0);
		yOffset += rowStep;
		
		BuildSeperatorSprite("Habitat", 0.9f, .24f, yOffset, 1);
		yOffset += rowStep;
		
		BuildSeperatorSprite(page.habitat, 0.7f, .24f, yOffset, 0);
		yOffset += rowStep;

		BuildSeperatorSprite("Behavior", 0.9f, .24f, yOffset, 1);
		yOffset += rowStep;
		
		BuildSeperatorSprite(page.behavior, 0.7f,.24f, yOffset, 0);
		yOffset += rowStep;
		
		// Skipped only on the last page of the last chapter; when the search below finds no
		// unlocked page, no arrow is drawn.
		if (pageIndex + 1 < chapter.pages.Length || chapterIndex + 1 < chapters.Length)
		{
			bool nextPage = false;
			
			int nextChapterIndex = chapterIndex;
			int nextPageIndex = pageIndex;
			
			// Checks later pages of this chapter first, then each following chapter from its first
			// page; e.g. on chapter 0, page 1 of 3, with page 2 locked, the arrow goes to the
			// first unlocked page of chapter 1.
			for (int i = pageIndex + 1; i < chapter.pages.Length; ++i)
			{
				if (chapter.pages[i].unlocked)
				{
					nextPageIndex = i;
					nextPage = true;
					break;
				}
			}
			
			if (!nextPage)
			{
				if(nextChapterIndex + 1 < chapters.Length)
				{
					for (int i = nextChapterIndex + 1; i < chapters.Length; ++i)
					{
						for (int j = 0; j < chapters[i].pages.Length; ++j)
						{
							if (chapters[i].pages[j].unlocked)
							{
								nextPageIndex = j;
								nextChapterIndex = i;
								nextPage = true;
								break;
							}
						}
						
						if (nextPage)
							break;
					}
				}
			}
			
			if(nextPage)
				BuildPageTransitionButton(arrowName, () => {LoadPage(nextChapterIndex, nextPageIndex);}, .47f, 0f);
		}
		
		// Mirrors the forward search: earlier pages of this chapter, then each earlier chapter
		// scanned from its last page backward.
		if (pageIndex > 0 || chapterIndex > 0)
		{
			bool prevPage = false;
			
			int prevChapterIndex = chapterIndex;
			int prevPageIndex = pageIndex;
			
			for (int i = pageIndex - 1; i >= 0; --i)
			{
				if (chapter.pages[i].unlocked)
				{
					prevPageIndex = i;
					prevPage = true;
					break;
				}
			}
			
			if (!prevPage)
			{
				if (prevChapterIndex > 0)
				{
					for (int i = prevChapterIndex - 1; i >= 0; --i)
					{
						for (int j = chapters[i].pages.Length - 1; j >= 0; --j)
						{
							if (chapters[i].pages[j].unlocked)
							{
								prevPageIndex = j;
								prevChapterIndex = i;
								prevPage = true;
								break;
							}
						}
						
						if (prevPage)
							break;
					}
				}
			}
			
			if (prevPage)
				BuildPageTransitionButton(arrowName, () => {LoadPage(prevChapterIndex, prevPageIndex);}, -.47f, 180);
		}
		
		state = ShowState.Secondary;
	}
	
	protected void BuildButtonRow(int chapterIndex,
	                              int pageIndex,
	                              float xPos,
	                              float yPos,
	                              UIScrollableVerticalLayout vertScrollable)
	{
		// Tapping the row opens its page; the button's width is scaled by rowFontScale and its
		// alpha set to 0, so only its text shows.
		UIButton button = BuildBarButton(xPos, yPos, rowButtonWidth,
		                                 rowButtonHeight, 0f, 
		                                 () => {LoadPage(chapterIndex, pageIndex);},
		                                 0);
		buttonRows.AddLast(button);
		
		button.setSize(button.width * rowFontScale, button.height);
		button.SetAlpha(0f);
		
		BuildText(chapters[chapterIndex].pages[pageIndex].name, rowFontScale,
		          Color.black,
		          UITextAlignMode.left,
		          UITextVerticalAlignMode.middle,
		          button,
		          chapterIndent);
		
		vertScrollable.addChild(button);
	}
	
	protected void BuildLockedRow(int chapterIndex,
	                              int pageIndex,
	                              float xPos,
	                              float yPos,
	                              UIScrollableVerticalLayout vertScrollable)
	{
		Page page = chapters[chapterIndex].pages[pageIndex];
		
		// No callback, so locked rows do not respond to taps.
		UIButton button = BuildBarButton(xPos, yPos, rowButtonWidth,
		                                 rowButtonHeight, 0f, 
		                                 null,
		                                 0);
		buttonRows.AddLast(button);
		
		button.setSize(button.width * rowFontScale, button.height);
		button.SetAlpha(0f);

        // Capacity and max capacity both equal the name length and the loop runs to that length,
        // masking each non-space character, e.g. "Bat Goat" becomes "??? ????".
        var buffer = new StringBuilder(page.name.Length, page.name.Length);
        for (int i = 0; i < buffer.MaxCapacity; ++i)
        {
            if (page.name[i] == ' ')
                buffer.Append(' ');
            else
                buffer.Append('?');
        }
        
        BuildText(buffer.ToString(), rowFontScale,
                  Color.black,
                  UITextAlignMode.left,
                  UITextVerticalAlignMode.middle,
                  button,
                  chapterIndent);
		
		vertScrollable.addChild(button);
	}
	
	protected void BuildChapterRow(int chapterIndex,
	                               float xPos,
	                               float yPos,
	                               UIScrollableVerticalLayout vertScrollable)
	{
		Chapter chapter = chapters[chapterIndex];
		
		// When no page of the chapter is unlocked, tapping the chapter row does nothing.
		UIButton button = BuildBarButton(xPos, yPos, rowButtonWidth,
		                                 rowButtonHeight, 0f, 
		                                 () =>
		{
			// The chapter opens at its first unlocked page.
			for (int i = 0; i < chapter.pages.Length; ++i)
			{
                if (chapter.pages[i].unlocked)
                {
                    LoadPage(chapterIndex, i);
                    break;
                }
			}
		},
		                                 0);
		buttonRows.AddLast(button);
		
		button.setSize(button.width * rowFontScale, button.height);
		button.SetAlpha(0f);
		
		// Passes an indent of 0, where page rows pass chapterIndent.
		BuildText(chapter.name, rowFontScale,
		          Color.black,
		          UITextAlignMode.left,
		          UITextVerticalAlignMode.middle,
		          button,
		          0);
		
		vertScrollable.addChild(button);
	}
	
	private UISprite BuildSeperatorSprite(string text, float textScale, float xOffSet, float yOffset, float alpha)
	{	
		// Width is background.width / 2.6 and height 35 times ScaleFactorToFit; with no callback,
		// the bar only displays text.
		UISprite sprite = BuildBarButton(xOffSet, yOffset, background.width/2.6f, 35f * ScaleFactorToFit, alpha, null, 0);
		
		BuildText(text, textScale,
		          Color.black,
		          UITextAlignMode.left,
		          UITextVerticalAlignMode.middle,
		          sprite,
		          0);
		
		// Tracked in destructables with the other page objects.
		destructables.AddLast(sprite);
		
		return sprite;
	}

    private void UpdateOldSave()
    {
        // Walks the first 34 level entries in order and stops at the first level that is not
        // completed, so only an unbroken run of finished levels is scanned.
        for (int i = 0; i < 34; i++)
        {
            LevelDetails level = LevelMetadatas.Instance.levels[i];

            if (level.type == LevelType.Platform && GameProgress.instance[level.name].completed)
            {
                // A platform level's progress detail is read as PlatformProgress.
                var detail = (PlatformProgress)GameProgress.instance[level.name].detail;
                
                // Maps level names to the baby each one unlocks; any other completed platform
                // level with its animal collected unlocks "DarkBaby".
                switch (level.name)	// Check to see if the babies were collected in one of the levels
                {
                    case "1-6":
                    case "1-11":
                        if (detail.animalCollected)
                            GameProgress.instance.AddBabyBookUnlock("BatGoat", true);
                        break;
                    case "2-10":
                    case "2-12":
                    case "2-16":
                        if (detail.animalCollected)
                            GameProgress.instance.AddBabyBookUnlock("FatCat", true);
                        break;
                    case "3-3":
                    case "3-5":
                        if (detail.animalCollected)
                            GameProgress.instance.AddBabyBookUnlock("RoboRex", true);
                        break;
                    default:
                        if(detail.animalCollected)
                            GameProgress.instance.AddBabyBookUnlock("DarkBaby", true);
                        break;
                }
            }
            else if (!GameProgress.instance[level.name].completed)
                break;
        }
		
		// Purchased babies are unlocked from stored purchases, whatever the level scan found.
		if (GameProgress.instance.IsPurchaseStored("HelperBaby"))	// Look to see if this purchase is unlocked
			GameProgress.instance.AddBabyBookUnlock("HelperBaby", true);
		
		if (GameProgress.instance.IsPurchaseStored("DragonBaby"))
			GameProgress.instance.AddBabyBookUnlock("DragonBaby", true);
		
		if (GameProgress.instance.IsPurchaseStored("AltBabySkin1"))
			GameProgress.instance.AddBabyBookUnlock("AltBabySkin1", true);
    }
}
