/*
 * Builds and tears down the shared frame for book-style menus, while subclasses fill the pages
 * through LoadIndex and LoadPage. Awake must run first, because it creates the scrollable and the
 * lists that hold every page object. SetupBook then loads the atlases, adds the background, back
 * and crowmart buttons, the orb count with its icon, and the scrollable list, and starts a timed
 * analytics event. The page builders add what they create to the lists, so PageCleanUp can destroy
 * a page before the next one loads. GoBack steps from a page to the index and from the index out
 * of the book, and ExitBook ends the event before it leaves.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
public abstract class BookBase : MenuBase
{
	protected const string backgroundName = "Book.png";
	protected const string backButtonName = "back.png";
	protected const string crowmartName = "crowmart.png";
	protected const string orbImageName = "orb_crowmart.png";
	protected const string indexName = "button_Index.png";
	protected const string arrowName = "button_PageOver.png";

	protected const float indexLabelFontScale = 1.5f;
	protected const float rowFontScale = .8f;
	protected const float chapterIndent = 0.06f;
	protected const float labelFontScale = .9f;
	public string configName;

	/// <summary>
	/// Static, so every book shares one atlas. It is created on the first SetupBook and reused on
	/// later ones.
	/// </summary>
	protected static UIToolkit bookCommonManager;

	protected UIText _font;
	protected UIText _orbFont;
	protected UISprite background;
	protected UIButton backButton;
	protected UIButton crowmartButton;
	protected UITextInstance indexLabel;
	protected UITextInstance orbTotal;
	protected UISprite orbSprite;
	protected UICustomVerticalScrollable vertScrollable;

	protected abstract string AnalyticsEventName{get;}
	
	protected LinkedList<UIButton> buttonRows;
	protected LinkedList<UISprite> destructables;
	protected LinkedList<UITextInstance> destructibleTexts;
	/// <summary>
	/// Set by the scrollable's events in Awake. Bar button taps are ignored while it is true, so a
	/// drag that ends over a row does not fire that row.
	/// </summary>
	protected bool primaryScrolling;
	protected float rowButtonHeight;
	protected float rowButtonWidth;

	protected abstract void LoadIndex();
	protected abstract void LoadPage(int chapterIndex, int pageIndex);

	protected BookBase ()
	{}

	/// <summary>
	/// The parameter hides the constant of the same name, so the background sprite comes from the
	/// caller's image. The scrollable is used further down, so Awake must already have run.
	/// </summary>
	protected void SetupBook(string backgroundName)
	{
		_manager.texturePackerConfigName = configName;
		_manager.loadTextureAndPrepareForUse();

		if(bookCommonManager == null)
		{
			bookCommonManager = CreateUIToolkit("BookCommon", "BookCommon", false);
		}

		bookCommonManager.loadTextureAndPrepareForUse();

		_font = new UIText(_commonManager, font2Name, font2Tex);
		_orbFont = new UIText(_commonManager, font2Name, font2Tex);

		background = bookCommonManager.addSprite(backgroundName, 0,0,10);
		// One factor for both sides keeps the aspect ratio. For example, WidthRatio 1.2 and
		// HeightRatio 0.9 scale both width and height by 0.9.
		float ratio = Mathf.Min(WidthRatio, HeightRatio);
		background.setSize(background.width*ratio, background.height*ratio);
		background.positionFromTop(0.01f);

		_darkGui.AddBackground(11, 0.6f, "black.png", 1f);

		backButton = CreateBackButton(_commonManager, backButtonName, -1);
		
		crowmartButton = 
			AttatchAnimations(
				BuildButton(
					_commonManager, 
					crowmartName, 
					UIxAnchor.Center, UIyAnchor.Center,
					0 , 0,
					0, 
					5
				),
				delegate
				{
					ExitBook(_crowmartMenu);
				},
				0.05f
			);

		crowmartButton.positionFromBottomRight(-0.1f, -0.07f, UIyAnchor.Center, UIxAnchor.Center);

		orbTotal = _orbFont.addTextInstance(GameProgress.instance.orbsCollected.ToString(), 0, 0, 1.2f*ScaleFactorToFit,0,Color.white,UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		orbTotal.positionFromBottom(-0.1f, 0f, UIyAnchor.Center, UIxAnchor.Center);
		
		orbSprite = BuildSprite(bookCommonManager, orbImageName, UIxAnchor.Center, UIyAnchor.Center, 0,0,0);
		orbSprite.setSize(orbSprite.width*0.5f, orbSprite.height*0.5f);
		orbSprite.parentUIObject = orbTotal;
		orbSprite.pixelsFromLeft(Mathf.RoundToInt(-5*ScaleFactorToFit), Mathf.RoundToInt(10*ScaleFactorToFit), UIyAnchor.Center, UIxAnchor.Right);

		// A scrollable that PageCleanUp has hidden is only shown again, so the size and position
		// from the earlier setup stand. Only a scrollable that is not hidden gets configured here.
		if(vertScrollable.hidden)
			vertScrollable.ToggleHiddenScrollable(false);
		else
		{
			vertScrollable.beginUpdates();
			vertScrollable.clipping = true;
			vertScrollable.pagingEnabled = false;
			float vertScrollableRatio = 0.74f;
			vertScrollable.setSize(background.width*0.37f, background.height*vertScrollableRatio);

			// Centres the list a little below the middle of the background. For example, a
			// background 1000 high with a frame 740 high gives -(1050 - 740) / 2 = -155.
			float yOffset = -(background.height * 1.05f - vertScrollable.touchFrame.height)/2; 
			vertScrollable.position = new Vector3(Screen.width*0.53f, yOffset, 0);
			vertScrollable.endUpdates();
		}

		// For example, a background 880 wide gives rows 400 wide.
		rowButtonWidth = background.width / 2.2f;
		rowButtonHeight = 35*ScaleFactorToFit;

		FlurryWrapper.LogEvent(AnalyticsEventName, true);
	}

	/// <summary>
	/// Destroys everything the page builders registered, then returns the scrollable to its top,
	/// removes the row buttons in one batched update and hides it. The lists are cleared only after
	/// their loops, so the next page starts empty and nothing is destroyed twice.
	/// </summary>
	protected void PageCleanUp()
	{
		foreach(UISprite destructable in destructables)
			destructable.destroy();
		
		foreach(UITextInstance destructibleText in destructibleTexts)
			destructibleText.destroy();
		
		vertScrollable.scrollTo(0, false);
		vertScrollable.DestroyScrollbar();
		vertScrollable.beginUpdates();
		foreach(UIButton b in buttonRows)
			vertScrollable.removeChild(b, true);
		vertScrollable.endUpdates();
		vertScrollable.Clear();
		vertScrollable.ToggleHiddenScrollable(true);
		
		destructables.Clear();
		destructibleTexts.Clear();
		buttonRows.Clear();
		
		if(indexLabel != null)
		{
			indexLabel.destroy();
			// Nulled so that a second cleanup skips it.
			indexLabel = null;
		}
	}

	/// <summary>
	/// Clears the page before it destroys the frame objects that SetupBook created. The crowmart,
	/// back, orb and background objects are in no list, so they are destroyed one by one here.
	/// </summary>
	protected virtual void ExitBook(MenuBase menuToLoad)
	{
		FlurryWrapper.EndTimedEvent(AnalyticsEventName);
		PageCleanUp();
		crowmartButton.destroy();
		backButton.destroy();
		orbTotal.destroy();
		orbSprite.destroy();
		background.destroy();
		_darkGui.ClearSprites();

		GoToMenu(menuToLoad);
	}

	protected void GoToIndex()
	{
		PageCleanUp();
		LoadIndex();
		// Marks the index as showing, so that the next GoBack leaves the book.
		state = ShowState.Primary;
	}

	protected override void GoBack()
	{
		switch(state)
		{
		case ShowState.Secondary:
			GoToIndex();
			break;
		case ShowState.Primary:
			// The back action does nothing while a purchase is running.
			if(!PurchaseUtil.InProgress)
				ExitBook(_modeSelect);
			break;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// These are created once for each component. SetupBook, PageCleanUp and every builder
		// depend on them.
		vertScrollable = new UICustomVerticalScrollable(_manager, 0);
		destructables = new LinkedList<UISprite>();
		destructibleTexts = new LinkedList<UITextInstance>();
		buttonRows = new LinkedList<UIButton>();
		
		vertScrollable.onTouchMinReach+=delegate 
		{ 
			primaryScrolling = true;
		};
		
		vertScrollable.onScrollEnd += delegate 
		{ 
			primaryScrolling = false;
		};

		primaryScrolling = false;
	}

	/// <summary>
	/// A null manager falls back to _manager. A disabled or inactive one is turned on and loaded
	/// before the sprite is added. The image is fitted to the screen, multiplied by scale and
	/// placed relative to the background's centre. It is not added to destructables, so the caller
	/// must track it.
	/// </summary>
	protected UISprite BuildPageImage(UIToolkit manager, string image, float xOffset=-0.25f, float yOffset = 0, float scale=1)
	{
		//if manager is null use default manager
		if(manager == null)
			manager = _manager;
		//if the manager is not active activate it and enable it
		else if(!manager.enabled || !manager.gameObject.activeSelf)
		{
			manager.gameObject.SetActive(true);
			manager.enabled =true;
			manager.loadTextureAndPrepareForUse();
		}

		UISprite _bookPageImage =manager.addSprite(image, 0,0,-1);
		_bookPageImage.centerize();
		ScaleToFit(_bookPageImage);
		_bookPageImage.setSize(_bookPageImage.width*scale, _bookPageImage.height*scale);
		_bookPageImage.parentUIObject = background;
		_bookPageImage.positionFromCenter(yOffset,xOffset);

		return _bookPageImage;
	}

	protected void BuildPageTransitionButton(string image, Action callback, float posAdjustment, float rotation)
	{
		UIButton button = BuildButton(bookCommonManager, image, UIxAnchor.Center, UIyAnchor.Center, 0 , 0, 0, 5);
		// Placed at the shared bottom offset, with posAdjustment as the sideways offset from the
		// centre.
		button.positionFromCenter(_bottomExtraOffset, posAdjustment);
		AttatchAnimations(button, callback, 0.05f);
		// A rotation of 180 about Y mirrors the sprite, so one arrow image can point either way.
		button.eulerAngles = new Vector3(button.eulerAngles.x, rotation, button.eulerAngles.z);
		destructables.AddLast(button);
	}

	/// <summary>
	/// Only Center, Left and Right change the position. Left and Right sit 0.12 in from that edge,
	/// moved further by indent. Each text is added to destructibleTexts for PageCleanUp.
	/// </summary>
	protected UITextInstance BuildText(string text, float scale, Color color, UITextAlignMode alignMode, UITextVerticalAlignMode vertAlign, UIObject parent, float indent=0)
	{
		UITextInstance ret = _font.addTextInstance(text, 0,0, scale*ScaleFactorToFit, -1, color);
		
		if(parent != null)
			ret.parentUIObject = parent;
		
		ret.alignMode = alignMode;
		ret.verticalAlignMode = vertAlign;
		switch(alignMode)
		{
		case UITextAlignMode.Center:
			ret.positionCenter();
			break;
		case UITextAlignMode.Left:
			ret.positionFromLeft(0.12f, indent);
			break;
		case UITextAlignMode.Right:
			ret.positionFromRight(0.12f, indent);
			break;
		}
		
		destructibleTexts.AddLast(ret);
		return ret;
	}

	protected UITextInstance BuildTopLabel(string text, float scale, float yOffset=0.02f, float xOffset=0.24f)
	{
		// Drawn in black at depth -2. It is not added to destructibleTexts, so the caller decides
		// when to destroy it.
		UITextInstance ret = _font.addTextInstance(text, 0,0, scale*ScaleFactorToFit, -2, Color.black);
		
		// Positioned relative to the background, then detached from it.
		ret.parentUIObject = background;
		ret.positionFromTop(yOffset, xOffset);
		ret.alignMode = UITextAlignMode.Center;
		ret.verticalAlignMode = UITextVerticalAlignMode.Top;
		ret.parentUIObject = null;
		
		return ret;
	}

	protected UIButton BuildBookButton(UIToolkit manager, string spriteName, UIxAnchor xAlign, UIyAnchor yAlign, float x, float y, int depth=0)
	{
		UIButton ret = UIButton.create(manager, spriteName, spriteName, 0, 0, depth);
		ScaleToFit(ret);
		ret.autoRefreshPositionOnScaling = false;
		ret.parentUIObject = background;
		// The anchor is edited as a whole and written back, then refreshPosition applies it. The
		// offsets are percentages of the parent background.
		UIAnchorInfo anchorInfo = ret.anchorInfo;
		anchorInfo.ParentUIxAnchor = xAlign;
		anchorInfo.ParentUIyAnchor = yAlign;
		anchorInfo.UIxAnchor = UIxAnchor.Center;
		anchorInfo.UIyAnchor = UIyAnchor.Center;
		anchorInfo.OffsetX = x;
		anchorInfo.OffsetY = y;
		anchorInfo.UIPrecision = UIPrecision.Percentage;
		ret.anchorInfo = anchorInfo;
		ret.refreshPosition();
		ret.centerize();
		return ret;
	}

	/// <summary>
	/// Builds a grey, see-through bar for a row. An accepted tap disables the bar and all menu
	/// input, plays the press sound and runs a 1.1 scale animation. Only when that animation
	/// finishes does it restore input and call the callback, so taps made during the animation do
	/// nothing.
	/// </summary>
	protected UIButton BuildBarButton(float xOffSet, float yOffset, float width, float height, float alpha, Action callback = null, int depth=0)
	{
		UIButton button = _darkGui.AddCustomSprite(depth, Color.gray, UIxAnchor.Center, UIyAnchor.Center, "white.png", false);
		button.SetAlpha(alpha);
		button.parentUIObject = background;
		button.setSize(width,height);

		button.positionFromCenter(yOffset, xOffSet, UIyAnchor.Center, UIxAnchor.Center);
		
		if(callback != null)
		{
			button.onTouchUpInside += delegate(UIButton b) {
				if(!primaryScrolling && inputAllowed)
				{
					button.disabled = true;
					inputAllowed = false;
					_menuSound.PlayGenericSound("ButtonPress");
					GenericAnimateButton(button, 1.1f).onComplete = delegate
					{
						inputAllowed = true;
						button.disabled = false;
						callback();
					};
				}
			};
		}
		
		return button;
	}

	protected void UpdateOrbTotal()
	{
		// Shows the current orb count, for use after the count changes.
		orbTotal.text = GameProgress.instance.orbsCollected.ToString();
	}
}
