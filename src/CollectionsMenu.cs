/*
 * Shows collectible items one collection per page, in a grid of four columns and two rows. Load
 * builds the title, the page arrows, the crowmart button and the back button, then calls LoadPage.
 * LoadPage gives each unlocked item a thumbnail button and each locked one an empty box. Tapping
 * an item calls ViewLargeImage, which hides the grid and enters Secondary state. Tapping the
 * background or going back calls RevealBase, which restores the grid. Three lists share ownership
 * of the shown objects: persistent buttons, texts, and the current page. CleanUp destroys all
 * three before the menu is left.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CollectionsMenu : MenuBase
{
    private const string buttonName = "button_backing.png";
    private const string backButtonName = "back.png";
    private const string crowmartName = "crowmart.png";
    private const string pageArrowSpriteName = "level_select_arrow.png";
    private const int baseDepth = 5;
    public string configName;

    /// <summary>
    /// Serializable, so collections and their items can be filled in on the component in the Unity
    /// editor.
    /// </summary>
    [Serializable]
    public class Collection
    {
        public string name;
        public Item[] items;
    }

    [Serializable]
    public class Item
    {
        public string name;
        public string smallImage;
        public string largeImage;
        public string text;
        /// <summary>
        /// An item counts as unlocked when useLevel is set and the level named by levelUnlock is
        /// completed, or when the item itself has been collected.
        /// </summary>
        public bool useLevel;
        public string levelUnlock;
    }

    /// <summary>
    /// X offsets for the four grid columns, and Y offsets for the two rows, taken in order for each
    /// item.
    /// </summary>
    private static readonly float[] columns = {-.32328f, -.10109f, .10109f, .32328f};
    private static readonly float[] rows = {-.15f,.15f};
    private const float _rowVertOffset = .34f;

    public Collection[] collections;

    /// <summary>
    /// The sum of all item counts, added up in Awake. For example, collections of 8 and 5 items
    /// give 13.
    /// </summary>
    public int TotalItems { get; private set; }

    private UIToolkit collectionAtlas;
    private UIText _font;
    private LinkedList<UISprite> destructables;
    private LinkedList<UITextInstance> destructibleTexts;
    private LinkedList<UISprite> pageDestructables;
    private UIButton backButton;
    private UIButton goRightButton, goLeftButton;
    private UISprite largeSprite;
    private UITextInstance text;
    /// <summary>
    /// A 1-based page number. Page n shows collections[n - 1].
    /// </summary>
    private int currentPage;

    protected override void Awake()
    {
        base.Awake();
        destructables = new LinkedList<UISprite>();
        pageDestructables = new LinkedList<UISprite>();
        destructibleTexts = new LinkedList<UITextInstance>();

        // Adds onto TotalItems rather than setting it.
        foreach(Collection collection in collections)
            TotalItems+=collection.items.Length;
    }

    protected override void GoBack()
    {
        switch(state)
        {
        case ShowState.Primary:
            CleanUp();
            GoToMenu(_modeSelect);
            break;
        case ShowState.Secondary:
            RevealBase();
            break;
        }
    }

    public override void Load()
    {
        // Clears the notice flag, and saves only when it was set.
        if(GameProgress.instance.noticeCollection)
        {
            GameProgress.instance.noticeCollection = false;
            GameProgress.instance.Save();
        }

        _manager.texturePackerConfigName = configName;
        _manager.loadTextureAndPrepareForUse();

        _font = new UIText(_commonManager, font1Name, font1Tex);

        if(collectionAtlas == null)
        {
            collectionAtlas = CreateUIToolkit("CollectionAtlas", "Collection", false);
        }

        collectionAtlas.loadTextureAndPrepareForUse();
        // One step above the menu's render queue, so Unity draws the collection sprites after the
        // menu's own sprites.
        collectionAtlas.material.renderQueue = _manager.material.renderQueue + 1;
        currentPage = 1;

        _darkGui.AddBackground(8, 0.6f, "black.png", 1f);

        UITextInstance collectionsTitle = _font.addTextInstance("Souvenirs", 0, 0, 1.5f*ScaleFactorToFit);
        collectionsTitle.positionFromTop(0.05f);
        destructibleTexts.AddLast(collectionsTitle);

        // With a single collection no arrows are made, and both arrow fields stay null.
        if(collections.Length > 1)
        {
            //load the right and left arrows
            //Right button
            goRightButton = UIButton.create(_manager, pageArrowSpriteName, pageArrowSpriteName, 0, 0, -6);
            ScaleToFit(goRightButton);
            goRightButton.positionFromRight(0, 0.01f);
            // Moves one page right and shows the left arrow again once the page is past 1. For
            // example, with 3 collections, going from page 2 to page 3 hides the right arrow.
            // goLeftButton is read when the tap happens, by which point it has been assigned
            // below.
            goRightButton.onTouchUpInside += delegate(UIButton button) {
                currentPage++;
                LoadPage(currentPage);
                _menuSound.PlayGenericSound("Swipe");
                if(currentPage == collections.Length)
                    goRightButton.hidden = true;
                if(goLeftButton.hidden && currentPage!=1)
                    goLeftButton.hidden = false;
            };
            destructables.AddLast(goRightButton);

            if(currentPage == collections.Length)
                goRightButton.hidden = true;

            //Left button
            goLeftButton = UIButton.create(_manager, pageArrowSpriteName, pageArrowSpriteName, 0, 0, -6);
            goLeftButton.centerize();
            // Reuses the right-arrow image, mirrored about Y, for the left arrow.
            goLeftButton.eulerAngles = new Vector3(0, 180, 0);
            ScaleToFit(goLeftButton);
            goLeftButton.positionFromLeft(0, 0.01f);
            goLeftButton.onTouchUpInside += delegate(UIButton button) {
                // Mirrors the right arrow: the left arrow hides on page 1, and the right arrow
                // comes back whenever there is a later page.
                currentPage--;
                LoadPage(currentPage);
                _menuSound.PlayGenericSound("Swipe");
                if(currentPage == 1)
                    goLeftButton.hidden = true;
                if(goRightButton.hidden && currentPage != collections.Length)
                    goRightButton.hidden = false;
            };

            destructables.AddLast(goLeftButton);

            if(currentPage == 1)
                goLeftButton.hidden = true;
        }

        UIButton crowmartButton = AttatchAnimations(
                BuildButton(
                    _manager, 
                    crowmartName, 
                    UIxAnchor.Center, UIyAnchor.Center,
                    0 , 0,
                    0, 
                    baseDepth
                ),
                delegate
                {
                    // Ignored while a large image is open.
                    if(state == ShowState.Primary)
                    {
                        CleanUp();
                        GoToMenu(_crowmartMenu);
                    }
                },
                0.05f
            );
        crowmartButton.positionFromBottomRight(-0.1f, -0.07f, UIyAnchor.Center, UIxAnchor.Center);
        destructables.AddLast(crowmartButton);

        backButton = CreateBackButton(_commonManager, backButtonName, 0);
        destructables.AddLast(backButton);

        // Set before the first page loads, so the item buttons accept taps straight away.
        state = ShowState.Primary;
        LoadPage(currentPage);
    }

    /// <summary>
    /// Destroys only the previous page's objects, then lays out this collection's items. Each
    /// enumerator needs one MoveNext to reach its first value. After each item the column advances,
    /// and when the columns run out they reset and the row advances. For example, items 1 to 4 fill
    /// row -0.15 from left to right, and item 5 starts row 0.15 at column -0.32328. A ninth item
    /// would wrap back to the first slot.
    /// </summary>
    private void LoadPage(int pageNum)
    {
        //clean up the past page
        foreach(UISprite destructable in pageDestructables)
            destructable.destroy();

        pageDestructables.Clear();

        //iterate though all the souvenirs laying them out in 2 rows 4 columns a page
        //or give them a locked box
        IEnumerator<float> columnPositions = ((IEnumerable<float>)columns).GetEnumerator();
        columnPositions.MoveNext();
        IEnumerator<float> rowPositions = ((IEnumerable<float>)rows).GetEnumerator();
        rowPositions.MoveNext();

        foreach(Item item in collections[pageNum-1].items)
        {
            // The && inside the parentheses binds first. An item without a small image always
            // shows as locked.
            if(!string.IsNullOrEmpty(item.smallImage) 
                && (item.useLevel && GameProgress.instance[item.levelUnlock].completed || GameProgress.instance.IsItemCollected(item.name)))
            {
                // A local for each iteration, so each tap handler opens its own item.
                Item itemCopy = item;
                UIButton button = AnimateCollectButton(
                    BuildButton(
                        _manager, 
                        buttonName, 
                        UIxAnchor.Center, UIyAnchor.Center, 
                        columnPositions.Current ,
                        rowPositions.Current,
                        baseDepth,
                        baseDepth
                    ),
                    delegate
                    {
                        if(state == ShowState.Primary)
                            ViewLargeImage(itemCopy);
                    }
                );

                // Enlarged by 1.2. The locked box applies the same 1.2 and ScaleFactorToFit
                // itself.
                button.setSize(button.width*1.2f, button.height*1.2f);
                pageDestructables.AddLast(button);

                // Parented to the button, so the thumbnail sits at the button's centre, above the
                // backing sprite at depth 2.
                UISprite thumbnail = collectionAtlas.addSprite(item.smallImage, 0, 0, 2);
                ScaleToFit(thumbnail);
                thumbnail.parentUIObject = button;
                thumbnail.positionCenter();
                pageDestructables.AddLast(thumbnail);
            }
            else
            {
                // A plain backing sprite with no thumbnail and no touch handler.
                UISprite locked = _manager.addSprite(buttonName, 0, 0, baseDepth);
                locked.setSize(locked.width*ScaleFactorToFit*1.2f, locked.height*ScaleFactorToFit*1.2f);
                // Takes the row as the vertical offset first and the column as the horizontal one
                // second.
                locked.positionFromCenter(rowPositions.Current, columnPositions.Current);
                pageDestructables.AddLast(locked);
            }

            if(!columnPositions.MoveNext())
            {
                columnPositions.Reset();
                columnPositions.MoveNext();
                if(!rowPositions.MoveNext())
                {
                    rowPositions.Reset();
                    rowPositions.MoveNext();
                }
            }
        }
    }

    private void RevealBase()
    {
        // An arrow stays hidden where there is no page its way.
        foreach(UISprite destructable in destructables)
            destructable.hidden = destructable == goLeftButton && currentPage == 1 || destructable == goRightButton && currentPage == collections.Length;
        
        foreach(UITextInstance destructableText in destructibleTexts)
            destructableText.hidden = false;
        
        foreach(UISprite pageDestructable in pageDestructables)
            pageDestructable.hidden = false;
        
        // Removes the full-screen button that ViewLargeImage added.
        _darkGui.ClearSprites();

        // Both fields are cleared once destroyed, so closing a view that lacks them does not
        // destroy the previous view's objects again.
        if(largeSprite != null)
            largeSprite.destroy();
        largeSprite = null;

        if(text != null)
            text.destroy();
        text = null;

        // Restores the same dim background that Load adds.
        _darkGui.AddBackground(8, 0.6f, "black.png", 1f);
        state = ShowState.Primary;
    }

    /// <summary>
    /// Hides every grid object rather than destroying it, so RevealBase can bring the grid back
    /// without rebuilding the page. The dim background is replaced with a full-screen button that
    /// calls RevealBase, so a tap anywhere closes the view. The large image and the text are each
    /// made only when the item has them.
    /// </summary>
    private void ViewLargeImage(Item item)
    {
        foreach(UISprite destructable in destructables)
            destructable.hidden = true;
        
        foreach(UITextInstance destructableText in destructibleTexts)
            destructableText.hidden = true;
        
        foreach(UISprite pageDestructable in pageDestructables)
            pageDestructable.hidden = true;

        state = ShowState.Secondary;
        
        _darkGui.ClearSprites();
        _darkGui.AddBackgroundButton(0, 1f, RevealBase, "black.png", true);

        if(!string.IsNullOrEmpty(item.largeImage))
        {
            largeSprite = collectionAtlas.addSprite(item.largeImage, 0, 0, -5);
            ScaleToFit(largeSprite);
            largeSprite.centerize();
            largeSprite.positionFromCenter(-.1f, 0);
        }

        if(!string.IsNullOrEmpty(item.text))
        {
            UIText font = _font;
            
            // font is the same object as _font, so these wrap settings stay on it for later text
            // until Load creates a new UIText. For example, a screen 1000 pixels wide wraps lines
            // at 850.
            font.wrapMode = UITextLineWrapMode.MinimumLength;
            font.lineWrapWidth = Screen.width*0.85f;
            
            text = font.addTextInstance(item.text, 0, 0, 1f*ScaleFactorToFit, -5, Color.white);
            text.pixelsFromBottom(5);
            text.alignMode = UITextAlignMode.Center;
            text.verticalAlignMode = UITextVerticalAlignMode.Middle;
        }
    }

    /// <summary>
    /// A callback adds the press scaling and runs ButtonAction on release, but only in Primary
    /// state. Without a callback, the locked-button action runs instead.
    /// </summary>
    private UIButton AnimateCollectButton(UIButton button, Action callback=null)
    {
        //no action all items on collections has actions
        if(callback != null)
        {
            CollectionsUpDownAnimateButton(button);
            button.onTouchUpInside += delegate(UIButton b)
            {
                if(state == ShowState.Primary)
                    ButtonAction(b, callback);
            };
        }
        else
            button.onTouchUpInside += LockedButtonAction;

        return button;
    }

    /// <summary>
    /// Shrinks the button to buttonTapScale on press and restores it on release, both only in
    /// Primary state.
    /// </summary>
    private void CollectionsUpDownAnimateButton(UIButton sender)
    {
        sender.onTouchDown += delegate(UIButton button)
        {
            if(state == ShowState.Primary)
                button.scaleTo(.05f, new UnityEngine.Vector3(buttonTapScale,buttonTapScale,buttonTapScale), Easing.Linear.easeInOut);
        };
        
        //calculate the offsets
        int verticalTouchOffset = Mathf.RoundToInt((sender.height - sender.height*buttonTapScale)/2);
        int horizontalTouchOffset = Mathf.RoundToInt((sender.width - sender.width*buttonTapScale)/2);
        sender.highlightedTouchOffsets =
            new UIEdgeOffsets(
                sender.normalTouchOffsets.top+verticalTouchOffset,
                sender.normalTouchOffsets.left+horizontalTouchOffset,
                sender.normalTouchOffsets.bottom+verticalTouchOffset,
                sender.normalTouchOffsets.right+horizontalTouchOffset
            );

        sender.onTouchUp += delegate(UIButton button)
        {
            if(state == ShowState.Primary)
                button.scaleTo(.05f, UnityEngine.Vector3.one, Easing.Linear.easeInOut);
        };
    }

    /// <summary>
    /// Destroys every object in all three lists, then empties them. It is only called from Primary
    /// state, where RevealBase has already destroyed any large image and text.
    /// </summary>
    private void CleanUp()
    {
        _darkGui.ClearSprites();
        
        foreach(UISprite destructable in destructables)
            destructable.destroy();
        
        foreach(UITextInstance destructibleText in destructibleTexts)
            destructibleText.destroy();

        foreach(UISprite pageDestructable in pageDestructables)
            pageDestructable.destroy();
        
        destructables.Clear();
        destructibleTexts.Clear();
        pageDestructables.Clear();
    }
}
