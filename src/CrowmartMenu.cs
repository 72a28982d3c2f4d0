/*
 * Runs an in-game shop screen where players spend orbs on items and skins, buy real-money orb
 * packs and items through PurchaseUtil, and earn free orbs from a rewarded video. Load subscribes
 * to PurchaseUtil's events and builds the backing, orb counter, tab column, restore and back
 * buttons, then shows one set's rows. CleanUp reverses all of it when GoBack leaves. BuildRow or
 * BuildOrbGainRow builds each row, then ReflowItemList decides which rows show and lays them out,
 * either stacked at fixed steps or inside a scrollable. Purchase results come back through
 * callbacks that rebuild toggle sprites, reflow the list and animate the orb counter through the
 * UpdateOrbCount coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Advertisements;

public class CrowmartMenu : MenuBase
{
    /// <summary>
    /// Key for the timed analytics event that Load starts and CleanUp ends.
    /// </summary>
    private const string ENTER_EVENT_NAME = "Enter Crowmart";
    private const string backButtonName = "back.png";
    private const string tabButtonName = "button_backing.png";
    protected const float _bottomBackOffset = -0.09f;
    protected const float _sideBackOffset = 0.1f; 
    private const string barName = "crowmart_fadebar.png";
    private const string onButtonName = "crowMart_purchaseON.png";
    private const string offButtonName = "crowMart_purchaseOFF.png";
    private const string restoreButtonName = "restore_purchase.png";

    /// <summary>
    /// Tab name that other code can set before Load to open a chosen set. Load falls back to the
    /// set named "Orbs", then to the first set, and clears this afterwards so the next visit opens
    /// the default.
    /// </summary>
    public static string requestedTab;

    public string configName;

    /// <summary>
    /// Shop tabs in display order. There must be at least one set, since SearchForSet falls back to
    /// index 0. Real-money ids must be unique across all sets, because Start adds them to a
    /// dictionary with Add, which throws on a duplicate key.
    /// </summary>
    public PurchasableSet[] purchasableSets;
    public OrbGainSet orbGainSet;

    #region unscaled constants
    /// <summary>
    /// Row layout used by ReflowItemList when five or fewer items are placed by hand. The first
    /// shown row sits 0.15 from the top and each next shown row is yIncrement lower, so rows land
    /// at 0.15, 0.279, 0.408 and so on.
    /// </summary>
    const float columnPositionX = 0.141f;
    const float yIncrement = 0.129f;
    const float fontScale = 1.05f;
    /// <summary>
    /// Screen-relative position of the restore button. restoreY also serves as the scale factor for
    /// orb icons in BuildRow.
    /// </summary>
    const float restoreX = 0.44f;
    const float restoreY = 0.4f;
    const float barButtonAnimateScale = 1.05f;
    #endregion

    #region runtime variables
    float headerWidth;
    UICustomVerticalScrollable tabScrollable;
    /// <summary>
    /// True while the tab column is being dragged, so a tap that ends a drag is not taken as a tab
    /// press. The scrollable's touch threshold sets it and scroll end clears it.
    /// </summary>
    bool tabScrolling;
    UICustomVerticalScrollable collectionScrollable;
    /// <summary>
    /// Same drag guard for the item list, read by AttachRowAnimation.
    /// </summary>
    bool collectionScrolling;
    UIText _font;
    UIButton restoreButton;
    UIAnimation restoreRotate;
    UITextInstance orbCount;
    /// <summary>
    /// Objects of the shown set, destroyed in one pass by CleanupCurrentSet. Anything destroyed
    /// earlier has to be removed from these lists first.
    /// </summary>
    LinkedList<UISprite> currentCollectionSprites;
    LinkedList<UITextInstance> currentCollectionTexts;
    /// <summary>
    /// Menu-wide objects that live until CleanUp destroys them.
    /// </summary>
    LinkedList<UITextInstance> destructibleTexts;
    LinkedList<UISprite> destructibles;
    /// <summary>
    /// Items whose PurchasableData cost is negative, which marks a real-money product, keyed by id.
    /// Start fills it, and ItemListUpdated and PurchaseItem use it to find rows.
    /// </summary>
    private Dictionary<string, Item> realMoneyPurchases;
    /// <summary>
    /// Holds either an Item[] or an OrbGainItem[]. DisableType acts only on the Item[] case.
    /// </summary>
    private ItemBase[] currentCollection = null;
    /// <summary>
    /// Set whose tab is highlighted and disabled. It is null while the free-orb list is shown.
    /// </summary>
    private PurchasableSet currentSet = null;
    /// <summary>
    /// Orb total the counter last showed, and the starting point of the next count animation.
    /// </summary>
    int lastKnownOrbCount;
    /// <summary>
    /// Ids that are hidden from the list when their configured cost is zero.
    /// </summary>
    private static readonly string[] removeWhenFree = new string[] { "RevealHearts", "RevealCollection", "RevealTransmissions" };

    /// <summary>
    /// Generation counter for UpdateOrbCount. Each run takes a new value, and an older run stops
    /// stepping once it sees the value change, so only the latest animation writes the counter.
    /// </summary>
    private int updateOrbCountVal = 0;
    #endregion
    #region enums
    /// <summary>
    /// Default items never affect each other. Switching on an item of any other type first switches
    /// off active items of that type in the shown collection. MenuSkin items also refresh the main
    /// menu background, and HelpBaby or AltBabySkin items unlock baby book entries when bought.
    /// </summary>
    public enum ItemType
    {
        Default,
        HelpBaby,
        BabySkin,
        MenuSkin,
    }
    #endregion
    #region System Classes
    /// <summary>
    /// Row state shared by shop items and free-orb items. The row builders fill the UI properties
    /// anew each time a list loads.
    /// </summary>
    public abstract class ItemBase
    {
        public string id;

        public UIButton button
        {
            get;
            set;
        }
        public UITextInstance title
        {
            get;
            set;
        }
        public UISprite toggleSprite
        {
            get;
            set;
        }        
        public UITextInstance orbText
        {
            get;
            set;
        }
        public UISprite orbSprite
        {
            get;
            set;
        }

        /// <summary>
        /// Setter only. It writes enabled or disabled colours to the button, cost text and title,
        /// and disables the button, so all three must exist when it is used.
        /// </summary>
        public bool Enabled
        {
            set
            {
                button.color = value ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
                button.disabled = !value;
                orbText.color = value ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
                title.color = value ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
            }
        }
    }

    /// <summary>
    /// One shop tab. SearchForSet matches its name, spriteName is the tab icon, and BuildTabButton
    /// attaches the tab button and icon when the menu loads.
    /// </summary>
    [Serializable]
    public class PurchasableSet
    {
        public string name;
        public string spriteName;
        public Item[] collection;

        public UIButton purchaseButton
        {
            get;
            set;
        }
        public UISprite purchaseSprite
        {
            get;
            set;
        }
    }

    [Serializable]
    public class OrbGainSet
    {
        public OrbGainItem[] collection;
        public UIButton gainButton
        {
            get;
            set;
        }
        public UISprite gainSprite
        {
            get;
            set;
        }
    }

    /// <summary>
    /// dialogText is both the row label and the title of the dialogs this row shows. Within this
    /// class, orbsGained is only displayed as "+ N"; the orbs granted for a video come from
    /// GrantItem.
    /// </summary>
    [Serializable]
    public class OrbGainItem : ItemBase
    {
        public string dialogText;
        public int orbsGained;        
    }

    /// <summary>
    /// keepCost keeps the cost label, greyed, after the item is owned instead of removing it.
    /// </summary>
    [Serializable]
    public class Item : ItemBase
    {
        public ItemType type;
        public bool keepCost;
    }


    #endregion
    #region callbacks

    /// <summary>
    /// Creates the tracking lists and both scrollables before any Load. The scroll flags follow
    /// scrollable events so drags can be told apart from taps.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        currentCollectionSprites = new LinkedList<UISprite>();
        currentCollectionTexts = new LinkedList<UITextInstance>();
        destructibles = new LinkedList<UISprite>();
        destructibleTexts = new LinkedList<UITextInstance>();
        realMoneyPurchases = new Dictionary<string, Item>();

        tabScrollable = new UICustomVerticalScrollable(_manager, 0);
        collectionScrollable = new UICustomVerticalScrollable(_manager, 0);

        tabScrollable.onTouchMinReach += delegate { tabScrolling = true; };
        tabScrollable.onScrollEnd += delegate { tabScrolling = false; };
        tabScrolling = false;

        collectionScrollable.onTouchMinReach += delegate { collectionScrolling = true; };
        collectionScrollable.onScrollEnd += delegate { collectionScrolling = false; };
        collectionScrolling = false;
    }

    /// <summary>
    /// Collects the real-money items once, so later store callbacks can find their rows by id. This
    /// relies on PurchasableData already holding every listed id.
    /// </summary>
    protected void Start()
    {
        foreach(PurchasableSet set in purchasableSets )
        {
            foreach (Item item in set.collection)
            {
                if (PurchasableData.instance[item.id].cost < 0)
                {
                    // adding real money items.
                    realMoneyPurchases.Add(item.id, item);
                }
            }
        }
    }

    /// <summary>
    /// Leaving is allowed only from the Primary state and not while a purchase is in progress, so
    /// the menu is not torn down while a store purchase is pending.
    /// </summary>
    protected override void  GoBack()
    {
        switch (state)
        {
            case ShowState.Primary:
                if (!PurchaseUtil.InProgress)
                {
                    CleanUp();
                    previousMenu.Load();
                    previousMenu.enabled = true;
                    state = ShowState.None;
                    // The state moves to None first, so another back press during ConsumeBack
                    // matches no case here.
                    StartCoroutine(ConsumeBack());
                }
                break;
        }
    }
    #endregion

    /// <summary>
    /// Order matters here. BuildMenuBacking must run before any rows, because BuildRow sizes rows
    /// to headerWidth. The tab buttons must exist before LoadItems(set), because it colours the
    /// set's purchaseButton. CleanUp undoes the three event subscriptions.
    /// </summary>
    public override void Load()
    {
        PurchaseUtil.showErrors = true;
        PurchaseUtil.RealMoneyItemPurchased += PurchaseItem;
        PurchaseUtil.RealMoneyItemsRestored += RestoreFinished;
        PurchaseUtil.RealMoneyItemsUpdated += ItemListUpdated;

        // Pans the camera toward this menu's target point.
        Camera.main.GetComponent<CameraOrthelloSmoothMoveToPosition>().target = cameraTarget.position;                

        lastKnownOrbCount = GameProgress.instance.orbsCollected;        
        PurchaseUtil.UpdateDynamicPrices();
        _manager.texturePackerConfigName = configName;
        _manager.loadTextureAndPrepareForUse();
        _font = new UIText(_commonManager, font2Name, font2Tex);
        BuildMenuBacking();
        tabScrollable.beginUpdates();
        // Each tab records its own scroll target, 60 units further down per tab, scaled by
        // ScaleFactorToFit. The third tab scrolls the column to -120 times the factor when chosen.
        int offset = 0;
        foreach (PurchasableSet set in purchasableSets)
        {
            tabScrollable.addChild(BuildTabButton(set, offset));
            offset -= 60;
        }
        tabScrollable.endUpdates();


        // The restore button spins 30 full turns over a duration of 30 while the store restores
        // purchases. RestoreFinished stops the spin and resets the angle.
        restoreButton = AttatchAnimations(BuildButton(_manager, restoreButtonName, UIxAnchor.Right, UIyAnchor.Top, restoreX, restoreY, -5, 5), () => {
            restoreRotate = restoreButton.eulerAnglesFromTo(30, Vector3.zero, new Vector3(0, 0, -360 * 30), Easing.Linear.easeInOut);
            PurchaseUtil.RestoreRealMoneyItems();
        }, 0.05f);
        destructibles.AddLast(restoreButton);
        destructibles.AddLast(CreateBackButton(_commonManager, backButtonName, -5));
        // Opens requestedTab if a set has that name, else the "Orbs" set, else the first set.
        LoadItems(SearchForSet(requestedTab, "Orbs"));
        requestedTab = string.Empty;
        state = ShowState.Primary;
        FlurryWrapper.LogEvent(ENTER_EVENT_NAME, true);
    }

    #region Menu Setup
    /// <summary>
    /// Builds the fixed menu frame: a translucent header across the right 70 percent of the screen,
    /// a backing below it, a thin strip on its left edge, a black bar along the bottom, the title,
    /// the orb counter with its icon and the free orbs button. It then shows or first configures
    /// both scrollables. Each object goes into destructibles or destructibleTexts for CleanUp.
    /// </summary>
    void BuildMenuBacking()
    {
        int depth = -3;
        UISprite menuHeader = _darkGui.AddCustomSprite(depth, new Color(0.5f, 0.5f, 0.5f, 0.8f), "black.png", false);
        menuHeader.setSize(Screen.width * 0.7f, Screen.height * 0.15f);
        menuHeader.positionFromTopRight(0f, 0f);
        // BuildRow and BuildOrbGainRow stretch row buttons to this width.
        headerWidth = menuHeader.width;
        destructibles.AddLast(menuHeader);

        UISprite modalBacking = _darkGui.AddCustomSprite(depth + 5, new Color(0.5f, 0.5f, 0.5f, 0.5f), "black.png", false);
        modalBacking.setSize(Screen.width * 0.7f, Screen.height);
        // The parent is set only so that positionFromBottom places the backing relative to the
        // header, and it is cleared right after.
        modalBacking.parentUIObject = menuHeader;
        modalBacking.positionFromBottom(-0.001f);
        modalBacking.parentUIObject = null;
        destructibles.AddLast(modalBacking);

        UISprite settingsBacking = _darkGui.AddCustomSprite(depth, new Color(0.5f, 0.5f, 0.5f, 0.8f), "black.png", false);
        settingsBacking.setSize(Screen.width * 0.01f, Screen.height * 1.5f);
        settingsBacking.parentUIObject = menuHeader;
        settingsBacking.positionFromLeft(0f);
        // Keeps the x taken from the header's left edge but moves the strip's y to 0.
        settingsBacking.position = new Vector3(settingsBacking.position.x, 0, settingsBacking.position.z);
        settingsBacking.parentUIObject = null;
        destructibles.AddLast(settingsBacking);
        UISprite bottomBacking = _darkGui.AddCustomSprite(depth, Color.black, "black.png", false);
        bottomBacking.setSize(Screen.width * 1.1f, Screen.height * 0.19f);
        bottomBacking.positionFromBottom(0f);
        destructibles.AddLast(bottomBacking);
        BuildText("Crow Mart", 1.575f, Color.white, UITextAlignMode.Center, menuHeader, destructibleTexts, -0.15f, 0.1f, depth - 2);
        // UpdateOrbCount later parses this text as its animation start, so it must hold a plain
        // integer.
        orbCount = _font.addTextInstance(GameProgress.instance.orbsCollected.ToString(), 0, 0, 1.2f * ScaleFactorToFit, depth - 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Center);
        orbCount.positionFromBottom(-0.1f, 0f, UIyAnchor.Top, UIxAnchor.Right);
        UISprite orbImage = BuildSprite(_manager, "orb_crowmart.png", UIxAnchor.Right, UIyAnchor.Top, 0f, 0f, depth - 2);
        orbImage.setSize(orbImage.width * 0.5f, orbImage.height * 0.5f);
        orbImage.parentUIObject = orbCount;
        orbImage.pixelsFromLeft(Mathf.RoundToInt(-5f * ScaleFactorToFit), Mathf.RoundToInt(10f * ScaleFactorToFit), UIyAnchor.Top, UIxAnchor.Center);
        destructibles.AddLast(orbImage);

        // Opens the free-orb list in place of the current tab. LoadItems greys the highlighted tab
        // first.
        UIButton freeOrbsButton = AttatchAnimations(BuildButton(_manager, "freeorbs3.png", UIxAnchor.Right, UIyAnchor.Top, restoreY, 0.9f, depth - 2, 0), () =>
        {
            LoadItems(orbGainSet.collection);
        }, 0.05f);
        destructibles.AddLast(BuildNoticeSprite(freeOrbsButton, _font, destructibleTexts, _manager, 0f, 0f, depth - 3));
        destructibles.AddLast(freeOrbsButton);

        // On a later Load the scrollables were hidden by CleanUp, so they are just shown again.
        // The first Load configures size, spacing, paging and position.
        if (tabScrollable.hidden)
        {
            tabScrollable.ToggleHiddenScrollable(false);
        }
        else
        {
            tabScrollable.beginUpdates();
            tabScrollable.spacing = Mathf.RoundToInt(25 * ScaleFactorToFit);
            tabScrollable.hidden = false;
            tabScrollable.clipping = false;
            tabScrollable.pagingEnabled = true;
            tabScrollable.setSize(Screen.width * 0.13f, Screen.height * 0.78f);
            tabScrollable.position = new Vector3(Screen.width * 0.15f, -Screen.height * 0.01f, tabScrollable.position.z);
            tabScrollable.endUpdates();
        }
        
        if (tabScrollable.hidden)
        {
            collectionScrollable.ToggleHiddenScrollable(false);
        }
        else
        {
            collectionScrollable.beginUpdates();
            collectionScrollable.spacing = Mathf.RoundToInt(-7 * ScaleFactorToFit);
            collectionScrollable.hidden = false;
            collectionScrollable.clipping = false;
            collectionScrollable.pagingEnabled = false;
            collectionScrollable.setSize(Screen.width * 0.68f, Screen.height * 0.67f);
            // The item list starts at the strip's x, below the header, one step behind the tab
            // column in z.
            collectionScrollable.position = new Vector3(settingsBacking.position.x, -menuHeader.height, tabScrollable.position.z + 1);
            collectionScrollable.endUpdates();
        }
    }
    #endregion

    #region loaders
    /// <summary>
    /// LoadItems(Item[]) clears currentSet, so it is assigned afterwards. The chosen tab turns
    /// white while the others stay grey.
    /// </summary>
    void LoadItems(PurchasableSet set)
    {
        LoadItems(set.collection);
        currentSet = set;
        set.purchaseButton.color = Color.white;
        set.purchaseSprite.color = Color.white;
    }
    /// <summary>
    /// Both overloads follow the same order: release the old rows, remember the new collection for
    /// DisableType and PurchaseItem, build every row, then reflow.
    /// </summary>
    void LoadItems(OrbGainItem[] collection)
    {
        CleanupCurrentSet();
        currentCollection = collection;
        foreach (OrbGainItem item in collection)
        {
            BuildOrbGainRow(item);
        }
        ReflowItemList(collection);
    }
    void LoadItems(Item[] collection)
    {
        CleanupCurrentSet();
        currentCollection = collection;
        foreach (Item item in collection)
        {
            BuildRow(item);
        }
        ReflowItemList(collection);
    }
    #endregion

    #region builders
    /// <summary>
    /// The tab stays disabled after its tap, so the shown tab cannot be reopened; CleanupCurrentSet
    /// re-enables and greys it when another list loads. After the press animation, the callback
    /// restores input, loads the set and scrolls the tab column to this tab's offset.
    /// </summary>
    UIButton BuildTabButton(PurchasableSet set, int scroll)
    {
        UIButton button = BuildButton(_manager, tabButtonName, UIxAnchor.Left, UIyAnchor.Top, 0, 0, 0, 1);
        UISprite sprite = BuildSprite(_manager, set.spriteName, UIxAnchor.Right, UIyAnchor.Top, 0, 0, -2);
        sprite.parentUIObject = button;
        sprite.positionFromCenter(0,0);
        destructibles.AddLast(sprite);
        destructibles.AddLast(button);
        button.color = Color.gray;
        sprite.color = Color.gray;
        button.onTouchUpInside += (b) =>
        {
            // Ignores taps that end a drag or arrive while another press animation is running.
            if(!tabScrolling && inputAllowed)
            {
                button.disabled = true;
                inputAllowed = false;
                _menuSound.PlayGenericSound("ButtonPress");
                GenericAnimateButton(button, 1.1f).onComplete = () =>
                {
                    inputAllowed = true;
                    LoadItems(set);
                    tabScrollable.scrollTo(Mathf.RoundToInt(scroll * ScaleFactorToFit));
                };
            }
        };
        set.purchaseButton = button;
        set.purchaseSprite = sprite;
        return set.purchaseButton;
    }
    void BuildRow(Item item)
    {
        // Assumes PurchasableData has an entry for every id in the sets. Its cost decides the row
        // kind: negative for a real-money product, zero or more for an orb price.
        PurchasableItem purchaseItem = PurchasableData.instance[item.id];
        bool alreadyPurchased = GameProgress.instance.IsPurchaseStored(item.id);
        UIButton button = BuildButton(_manager, barName, UIxAnchor.Right, UIyAnchor.Bottom, 0, 0, 0, 0);
        button.setSize(headerWidth, button.height);
        if (purchaseItem.cost < 0)
        {
            // Real-money rows stay disabled until SetRowColor finds the product in the store list.
            button.disabled = true;
        }
        button.normalTouchOffsets = new UIEdgeOffsets(Mathf.RoundToInt(-16 * ScaleFactorToFit), 0, Mathf.RoundToInt(-16*ScaleFactorToFit), 0);
        item.title = BuildText(purchaseItem.dialogName, fontScale, Color.white, UITextAlignMode.Center, button, currentCollectionTexts, -0.1f, 0);
        // The last list's toggle sprite was destroyed by CleanupCurrentSet.
        item.toggleSprite = null;
        UpdateToggleSprite(item, button);
        // A cost label is shown unless the item is owned and does not keep its cost. An owned
        // keepCost item shows its cost in grey.
        if(!alreadyPurchased || item.keepCost)
        {
            if (purchaseItem.cost < 0)
            {
                // "-" is a placeholder until SetRowColor writes the store's formatted price.
                item.orbText = BuildText("-", fontScale, Color.white, UITextAlignMode.Right, button, currentCollectionTexts, 0.15f, 0);
            }
            else
            {
                item.orbText = BuildText(purchaseItem.cost.ToString(), fontScale, Color.white, UITextAlignMode.Right, button, currentCollectionTexts, 0.15f, 0);
                UISprite orbIcon = BuildSprite(_manager, "orb_crowmart.png", UIxAnchor.Right, UIyAnchor.Top, 0, 0, -1);
                orbIcon.setSize(orbIcon.width * restoreY, orbIcon.height * restoreY);
                orbIcon.parentUIObject = item.orbText;
                orbIcon.pixelsFromLeft(Mathf.RoundToInt(-5f * ScaleFactorToFit), Mathf.RoundToInt(10f * ScaleFactorToFit), UIyAnchor.Top, UIxAnchor.Center);
                currentCollectionSprites.AddLast(orbIcon);
                item.orbSprite = orbIcon;
            }
            if(alreadyPurchased && item.keepCost)
            {
                item.orbText.color = Color.gray;
            }
        }
        // LevelSkip gets its own handler, and every other id uses the default one.
        switch (item.id)
        {
            case "LevelSkip":
                AttachRowAnimation(button, () =>
                {
                    // Walks the levels in order to the first one not completed. If it is skippable
                    // and the access check passes, the skip is bought and, on success, that level
                    // is marked completed. Otherwise the row is greyed and a dialog explains why.
                    // If every level is completed, the check at the last index shows the
                    // all-completed dialog.
                    for (int i = 0; i < LevelMetadatas.Instance.levels.Length; ++i)
                    {
                        if (!GameProgress.instance[LevelMetadatas.Instance.levels[i].name].completed)
                        {
                            if (LevelMetadatas.Instance.levels[i].skippable)
                            {
                                if (PurchaseUtil.CheckLevelAccessPurchase(LevelMetadatas.Instance.levels[i].name))
                                {
                                    PurchaseUtil.MakePurchase(item.id, () =>
                                    {
                                        // i still names the level that was found, because break
                                        // ends the loop right after the purchase starts.
                                        GameProgress.instance[LevelMetadatas.Instance.levels[i].name].completed = true;                                        
                                    }, false, ()=>
                                    {
                                        StartCoroutine(UpdateOrbCount());
                                    });
                                }
                                else
                                {
                                    item.Enabled = false;
                                    UserDialog.ShowDialog("Purchase Required", "A purchase is required to skip current level.", "Cancel", new DialogAction("Go To Unockables", () =>
                                    {
                                        LoadItems(SearchForSet("Unlocks"));
                                    }));
                                }
                            }
                            else
                            {
                                item.Enabled = false;
                                UserDialog.ShowDialog("Level Skip", "Your current level is unskippable!", "Cancel", null);
                            }
                            break;
                        }
                        else if (i == LevelMetadatas.Instance.levels.Length - 1)
                        {
                            item.Enabled = false;
                            UserDialog.ShowDialog("Level Skip", "You have all levels completed!", "Cancel", null);
                        }
                    }
                });
                break;
            default:
                AttachRowAnimation(button, () =>
                {
                    // Three cases. An owned item that canSwitch is toggled. An unowned real-money
                    // item starts a store purchase unless one is already in progress. An unowned
                    // orb item is bought with orbs.
                    if (GameProgress.instance.IsPurchaseStored(item.id))
                    {
                        if (PurchasableData.instance[item.id].canSwitch)
                        {
                            // Switching on a typed item first switches off active items of its
                            // type. For example, if menu skin A is active and B is tapped,
                            // DisableType turns A off, then TogglePurchase turns B on and the
                            // background updates.
                            if (item.type != ItemType.Default && !GameProgress.instance.IsPurchaseActive(item.id))
                            {
                                DisableType(item.type);
                            }

                            PurchaseUtil.TogglePurchase(item.id);
                            UpdateToggleSprite(item, item.button);
                            GenericActivateChecks(item);
                        }
                    }
                    else if (purchaseItem.cost < 0)
                    {
                        if (!PurchaseUtil.InProgress)
                        {
                            PurchaseUtil.PurchaseRealMoneyItem(purchaseItem.id);
                        }
                    }
                    else
                    {
                        // On success, this clears other active items of the same type, stores the
                        // purchase, rebuilds the toggle, then runs the activation and purchase
                        // checks. The last callback animates the orb counter.
                        PurchaseUtil.MakePurchase(item.id, () =>
                        {
                            if (item.type != ItemType.Default)
                            {
                                DisableType(item.type);
                            }
                            GameProgress.instance.AddPurchase(item.id, true);
                            UpdateToggleSprite(item, item.button);
                            GenericActivateChecks(item);
                            GenericPurchaseChecks(item);

                            if (!item.keepCost)
                            {
                                // The cost label and icon leave the tracking lists before they are
                                // destroyed, so CleanupCurrentSet does not destroy them again.
                                currentCollectionTexts.Remove(item.orbText);
                                currentCollectionSprites.Remove(item.orbSprite);
                                item.orbText.parentUIObject = null;
                                item.orbSprite.parentUIObject = null;
                                item.orbText.destroy();
                                item.orbSprite.destroy();
                                item.orbText = null;
                                item.orbSprite = null;
                            }
                            else
                            {
                                item.orbText.color = Color.gray;
                            }

                            if(item.type == ItemType.MenuSkin)
                            {
                                _mainMenu.UpdateBackground();
                            }

                        }, false, () =>
                        {
                            StartCoroutine(UpdateOrbCount());
                        });
                    }
                });
                break;
        }

        // The row joins currentCollectionSprites so that a set change destroys it.
        currentCollectionSprites.AddLast(button);
        item.button = button;

        // Real-money rows take their price, title and enabled state from the store's product for
        // this id.
        if(realMoneyPurchases.ContainsKey(item.id))
        {
            SetRowColor(item);
        }
    }
    /// <summary>
    /// Free-orb rows have no toggle, and the label shows the orbs as "+ N". Only the ids matched
    /// below get a tap action.
    /// </summary>
    void BuildOrbGainRow(OrbGainItem item)
    {
        UIButton button = BuildButton(_manager, barName, UIxAnchor.Right, UIyAnchor.Bottom, 0, 0, 0, 5);
        button.setSize(headerWidth, button.height);

        item.title = BuildText(item.dialogText, fontScale, Color.white, UITextAlignMode.Center, button, currentCollectionTexts, -0.1f, 0);

        item.toggleSprite = null;

        item.orbText = BuildText("+ " + item.orbsGained.ToString(), fontScale, Color.white, UITextAlignMode.Right, button, currentCollectionTexts, 0.15f, 0);


        switch (item.id)
        {
            case "WatchVid":
                AttachRowAnimation(button, () =>
                {
                    // A rewarded video is shown only when advertising is supported and the zone is
                    // ready. The result goes to GrantItem.
                    if (Advertisement.isSupported)
                    {
                        if (Advertisement.isReady("YOUR_AD_ZONE_ID"))
                        {
                            Advertisement.Show("YOUR_AD_ZONE_ID", new ShowOptions
                            {
                                pause = false,
                                resultCallback = GrantItem
                            });
                        }
                        else
                        {
                            UserDialog.ShowDialog(item.dialogText, "Not available. Please try again later.", "Try Later");
                        }
                    }
                    else
                    {
                        UserDialog.ShowDialog(item.dialogText, "Not supported by your device.", "Dismiss");
                    }
                });
                break;
            case "ShareFacebook":
                AttachRowAnimation(button, () =>
                {
                    UserDialog.ShowDialog("Facebook", "Facebook not available on this platform.", "Dismiss");
                });
                break;
            case "ShareTwitter":
                AttachRowAnimation(button, () =>
                {
                    UserDialog.ShowDialog("Twitter", "Twitter not available on this platform.", "Dismiss");
                });
                break;
        }
        

        currentCollectionSprites.AddLast(button);
        item.button = button;
    }
    /// <summary>
    /// Creates a text scaled by ScaleFactorToFit, anchored to parent on the side named by
    /// alignMode, and adds it to destructList so the owning cleanup destroys it. The position calls
    /// take yIndent before xIndent.
    /// </summary>
    UITextInstance BuildText(string text, float scale, Color color, UITextAlignMode alignMode, UIObject parent, LinkedList<UITextInstance> destructList, float xIndent = 0, float yIndent = 0, int depth = -1)
    {
        UITextInstance textInstance = _font.addTextInstance(text, 0, 0, scale * ScaleFactorToFit, depth, color);
        textInstance.parentUIObject = parent;
        textInstance.alignMode = alignMode;
        textInstance.verticalAlignMode = UITextVerticalAlignMode.Center;
        switch (alignMode)
        {
            case UITextAlignMode.Center:
                textInstance.positionFromCenter(yIndent, xIndent);
                break;
            case UITextAlignMode.Left:
                textInstance.positionFromLeft(yIndent, xIndent);
                break;
            case UITextAlignMode.Right:
                textInstance.positionFromRight(yIndent, xIndent);
                break;
        }
        destructList.AddLast(textInstance);
        return textInstance;
    }
    #endregion

    #region Step functions
    /// <summary>
    /// Effects that follow an item being switched on or bought; only MenuSkin has one here.
    /// </summary>
    void GenericActivateChecks(Item item)
    {
        switch (item.type)
        {
            case ItemType.MenuSkin:
                _mainMenu.UpdateBackground();
                break;
        }
    }
    /// <summary>
    /// Runs after an orb purchase. HelpBaby items always unlock their baby book entry, and BabySkin
    /// items only when the id starts with "AltBabySkin".
    /// </summary>
    void GenericPurchaseChecks(Item item)
    {
        switch (item.type)
        {
            case ItemType.BabySkin:
                if (item.id.StartsWith("AltBabySkin"))
                {
                    GameProgress.instance.AddBabyBookUnlock(item.id, true);
                }
                break;
            case ItemType.HelpBaby:
                GameProgress.instance.AddBabyBookUnlock(item.id, true);
                break;
        }
    }
    /// <summary>
    /// Acts only on an Item[] collection, so it does nothing while the free-orb list is shown.
    /// Items of the same type in sets that are not shown are left as they are.
    /// </summary>
    void DisableType(ItemType type)
    {
        if (currentCollection is Item[])
        {
            foreach(Item item in (Item[])currentCollection)
            {
                if(item.type == type && GameProgress.instance.IsPurchaseActive(item.id))
                {
                    PurchaseUtil.TogglePurchase(item.id);
                    UpdateToggleSprite(item, item.button);
                }
            }
        }
    }
    /// <summary>
    /// Replaces the item's toggle sprite with an on or off sprite, chosen by whether the purchase
    /// is active, at the row's left edge. ReflowItemList calls this for every row that has a
    /// sprite, so toggles follow changes made elsewhere.
    /// </summary>
    void UpdateToggleSprite(ItemBase item, UIButton parent)
    {
        if(item.toggleSprite != null)
        {
            // The old sprite leaves currentCollectionSprites as it is destroyed, so
            // CleanupCurrentSet does not destroy it a second time.
            currentCollectionSprites.Remove(item.toggleSprite);
            item.toggleSprite.parentUIObject = null;
            item.toggleSprite.destroy();
        }
        UISprite toggleSprite = BuildSprite(_manager, GameProgress.instance.IsPurchaseActive(item.id) ? onButtonName : offButtonName, UIxAnchor.Right, UIyAnchor.Top, 0, 0, -1);
        toggleSprite.parentUIObject = parent;
        toggleSprite.positionFromLeft(0.04f);
        currentCollectionSprites.AddLast(toggleSprite);
        item.toggleSprite = toggleSprite;
    }
    #endregion
    #region Animation functions
    /// <summary>
    /// The action runs only after the press sound and animation, and only after the button and
    /// input are enabled again. That lets the action show dialogs or reload the list.
    /// </summary>
    UIButton AttachRowAnimation(UIButton button, Action callback)
    {
        button.onTouchUpInside += delegate
        {
            if(!collectionScrolling && inputAllowed)
            {
                button.disabled = true;
                inputAllowed = false;
                _menuSound.PlayGenericSound("ButtonPress");
                GenericAnimateButton(button, 1.05f).onComplete = () =>
                {
                    inputAllowed = true;
                    button.disabled = false;
                    callback();
                };
            }
        };
        return button;
    }
    #endregion

    /// <summary>
    /// Plays the purchase sound unless a sound is already playing. It then counts the shown total
    /// toward the saved total and floats a delta label away.
    /// </summary>
    IEnumerator UpdateOrbCount()
    {
        if(orbCount != null)
        {
            if (!_menuSound.audio.isPlaying)
            {
                _menuSound.PlayGenericSound("Purchase");
            }
            if (GameProgress.instance.orbsCollected != lastKnownOrbCount)
            {
                int animStart = int.Parse(orbCount.text);
                // A lastKnownOrbCount of zero is read as unknown, so the count starts from the
                // text on screen.
                int valueStart = lastKnownOrbCount != 0 ? lastKnownOrbCount : animStart;
                int valueEnd = GameProgress.instance.orbsCollected;
                int valueDelta = valueEnd - valueStart;
                float valueSign = Mathf.Sign(valueDelta);
                // The sign is -1 or 1, so a gain of 25 reads "+25" and a loss reads "-25" through
                // the number's own minus sign.
                string deltaText = string.Format(valueSign >= 0 ? "+{0}" : "{0}", valueDelta);
                // The label is placed against the counter's right side, then moved to the
                // counter's parent so it can drift and fade on its own. Over 2 seconds it moves
                // one counter height up for a gain or down for a loss, and it is destroyed once
                // faded.
                UITextInstance deltaLabel = _font.addTextInstance(deltaText, 0, 0, orbCount.textScale, orbCount.depth - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Center);
                deltaLabel.parentUIObject = orbCount;
                deltaLabel.positionFromRight(0);
                deltaLabel.parentUIObject = orbCount.parentUIObject;
                deltaLabel.positionTo(2, deltaLabel.localPosition + new Vector3(0, valueSign * orbCount.height * ScaleFactorToFit, 0));
                deltaLabel.alphaTo(2, 0).onComplete = () =>
                {
                    deltaLabel.destroy();
                };
                // Saved before stepping, so a new run started during the animation begins from the
                // final value.
                lastKnownOrbCount = valueEnd;
                int anim = valueStart;
                // The step direction leads from valueStart, where the count starts, to valueEnd.
                int animSign = Mathf.RoundToInt(valueSign);
                int count = ++updateOrbCountVal;
                // Steps by 10 while more than 10 away, then by 1. For example, from 120 to 95 the
                // text shows 110, 100, 99, 98, 97, 96, 95. A newer run, or CleanUp setting
                // orbCount to null, ends the loop.
                while (count == updateOrbCountVal && anim != valueEnd && orbCount != null)
                {
                    if(Mathf.Abs(valueEnd - anim) > 10)
                    {
                        anim += animSign * 10;
                    }
                    else
                    {
                        anim += animSign ;
                    }                    
                    orbCount.text = anim.ToString();
                    yield return new WaitForSeconds(0.01f);
                }
            }
            else
            {
                // The total already matches the last animation, so the text is just refreshed.
                orbCount.text = GameProgress.instance.orbsCollected.ToString();
            }
        }
    }

    #region Utility
    /// <summary>
    /// Undoes Load. It ends the analytics event, turns off purchase errors, unsubscribes the three
    /// store events and clears the shown set. It then destroys the counter and the menu-wide
    /// objects and hides both scrollables. Setting orbCount to null also stops any running count
    /// animation.
    /// </summary>
    void CleanUp()
    {
        FlurryWrapper.EndTimedEvent(ENTER_EVENT_NAME);
        PurchaseUtil.showErrors = false;
        PurchaseUtil.RealMoneyItemPurchased -=  PurchaseItem;
        PurchaseUtil.RealMoneyItemsRestored -= RestoreFinished;
        PurchaseUtil.RealMoneyItemsUpdated -= ItemListUpdated;
        // Resets the tab column so the next Load starts with the first tab in view.
        tabScrollable.scrollTo(0, false);
        CleanupCurrentSet();
        orbCount.parentUIObject = null;
        orbCount.destroy();
        orbCount = null;        
        foreach (UISprite sprite in destructibles)
        {
            sprite.destroy();
        }
        foreach (UITextInstance text in destructibleTexts)
        {
            text.destroy();
        }

        destructibles.Clear();
        destructibleTexts.Clear();

        tabScrollable.Clear();
        _darkGui.ClearSprites();
        tabScrollable.ToggleHiddenScrollable(true);
        collectionScrollable.ToggleHiddenScrollable(true);
    }
    /// <summary>
    /// Greys and re-enables the previous tab, destroys the rows and their texts, and empties the
    /// list scrollable. ReflowItemList builds a new scrollbar for long lists, so the old one is
    /// removed here.
    /// </summary>
    void CleanupCurrentSet()
    {
        if(currentSet != null)
        {
            currentSet.purchaseButton.disabled = false;
            currentSet.purchaseButton.color = Color.gray;
            currentSet.purchaseSprite.color = Color.gray;
        }
        collectionScrollable.beginUpdates();
        foreach (UISprite sprite in currentCollectionSprites)
        {
            sprite.destroy();
        }
        foreach (UITextInstance text in currentCollectionTexts)
        {
            text.destroy();
        }
        collectionScrollable.scrollTo(0, false);
        collectionScrollable.Clear();
        collectionScrollable.endUpdates();
        collectionScrollable.DestroyScrollbar();
        currentSet = null;
    }
    /// <summary>
    /// Static so ItemListUpdated can run it on any stored real-money row. Each part is
    /// null-checked. Owned items are simply enabled. Otherwise the store product supplies the price
    /// text and title. If the store has no product for the id, the lookup throws
    /// KeyNotFoundException and the row is greyed and disabled.
    /// </summary>
    private static void SetRowColor(Item rmp)
    {
        if (GameProgress.instance.IsPurchaseStored(rmp.id))
        {
            if (rmp.button != null)
            {
                rmp.button.disabled = false;
            }
            if (rmp.title != null)
            {
                rmp.title.setColorForAllLetters(Color.white);
            }
        }
        else
        {
            try
            {
                PurchasableRealMoneyItem product = PurchaseUtil.GetRealMoneyProduct(rmp.id);
                if (rmp.orbText != null)
                {
                    rmp.orbText.text = product.FormattedPrice;
                    rmp.orbText.setColorForAllLetters(Color.white);
                }
                if (rmp.button != null)
                {
                    rmp.button.disabled = false;
                }
                if (rmp.title != null)
                {
                    rmp.title.text = product.Title;
                    rmp.title.setColorForAllLetters(Color.white);
                }
            }
            catch (KeyNotFoundException)
            {
                Debug.Log("Product listed in crowmart does not exist: " + rmp.id);
                if (rmp.orbText != null)
                {
                    rmp.orbText.setColorForAllLetters(Color.grey);
                }
                if (rmp.button != null)
                {
                    rmp.button.disabled = true;
                }
                if (rmp.title != null)
                {
                    rmp.title.setColorForAllLetters(Color.grey);
                }
            }
        }
    }
    /// <summary>
    /// Decides for each row whether it shows, then lays out the shown ones. Hidden rows keep their
    /// objects but are hidden, so a later reflow can show them again.
    /// </summary>
    void ReflowItemList(ItemBase[] items)
    {
        float yOffset = 0.15f;
        bool alternatesStart = true;
        
        collectionScrollable.beginUpdates();
        foreach (ItemBase item in items)
        {
            bool not_remove;
            PurchasableItem purchaseItem = PurchasableData.instance[item.id];
            // if the item is an actual purchasable item, it's remove filter needs to be checked.
            if (purchaseItem != null)
            {
                // check if purchased, obsolete or not platform allowed
                bool purchased = GameProgress.instance.IsPurchaseStored(purchaseItem.id);
                // also if item should be removed when free is toggled
                bool removeFree =
                    System.Linq.Enumerable.Contains(removeWhenFree, item.id)
                    && PurchasableData.instance[item.id].cost == 0;
                // or if we meet the prereqs
                bool isPrereqMet =
                    String.IsNullOrEmpty(purchaseItem.prerequisite)
                    || GameProgress.instance.IsPurchaseStored(purchaseItem.prerequisite);
                // An item replaced by an owned later item, or one that is obsolete, is hidden
                // unless it is owned itself.
                bool isSupersededByOther =
                    !String.IsNullOrEmpty(purchaseItem.supersededBy)
                    && GameProgress.instance.IsPurchaseStored(purchaseItem.supersededBy);
                bool isObsolete = GameProgress.instance.IsPurchaseObsolete(purchaseItem.id);
                // For example, an unowned item whose prerequisite is not owned stays hidden. Once
                // the prerequisite is bought, the next reflow shows it, as long as no other rule
                // hides it.
                bool isPlatformAllowed = purchaseItem.IsPlatformAllowed(Application.platform);
                // any of these conditions will show the item
                not_remove = purchased
                    || (isPlatformAllowed && isPrereqMet && !isSupersededByOther && !isObsolete && !removeFree);
            }
            // the orb gain items are always shown.
            else
            {
                not_remove = true;
            }
            
            // Shown rows alternate between a solid and a transparent bar, starting solid. When the
            // array holds more than five items, counting hidden ones, shown rows go into the
            // scrollable; otherwise each is placed at the next fixed step.
            if (not_remove && item.button != null)
            {
                item.button.SetAlpha(alternatesStart ? 1 : 0);
                if (items.Length > 5)
                {
                    collectionScrollable.addChild(item.button);
                }
                else
                {
                    item.button.positionFromTop(yOffset, columnPositionX);
                    yOffset += yIncrement;
                }
                alternatesStart = !alternatesStart;
            }

            if(item.button != null)
            {
                item.button.hidden = !not_remove;
            }
            
            if (item.title != null)
            {
                item.title.hidden = !not_remove;
            }
            
            if (item.orbText != null)
            {
                item.orbText.hidden = !not_remove;
            }
            
            if (item.orbSprite != null)
            {
                item.orbSprite.hidden = !not_remove;
            }
            
            // The toggle is rebuilt on every reflow so it matches the current active state.
            if (item.toggleSprite != null)
            {
                UpdateToggleSprite(item, item.button);
                item.toggleSprite.hidden = !not_remove;
            }

        }
        collectionScrollable.endUpdates();
        // Lists of more than five items get a scrollbar and start at the top.
        if(items.Length > 5)
        {
            collectionScrollable.BuildSidebar(_darkGui.darkGuiManager, "white.png", 20f * ScaleFactorToFit);
            collectionScrollable.scrollTo(0, false);
        }
    }

    /// <summary>
    /// Returns the first set named setName. If none matches, it returns the last set named
    /// defaultName, and if neither exists, the first set. For example, an empty setName with a set
    /// named "Orbs" returns that set.
    /// </summary>
    PurchasableSet SearchForSet(string setName, string defaultName = "")
    {
        PurchasableSet defaultSet = null;
        foreach(PurchasableSet pSet in purchasableSets)
        {
            if(pSet.name == setName)
            {
                return pSet;
            }
            else if(pSet.name == defaultName)
            {
                defaultSet = pSet;
            }
        }
        if(defaultSet != null)
        {
            return defaultSet;
        }
        return purchasableSets[0];
    }
    /// <summary>
    /// Picks one of seven share lines at random.
    /// </summary>
    private string GetRandomPost()
    {
        // Range with integers excludes the upper bound, so roll runs from 1 to 9, and 7 to 9 give
        // the default line.
        int roll = UnityEngine.Random.Range(1, 10);

        switch (roll)
        {
            default:
                return "Enjoying @Crowman_Wolfboy!";
            case 1:
                return string.Format("Saving up orbs for something epic in @{0}!", "Crowman_Wolfboy");
            case 2:
                return string.Format("Getting lots of light orbs in @{0}!", "Crowman_Wolfboy");
            case 3:
                return string.Format("Beating back The Darkness in @{0}!", "Crowman_Wolfboy");
            case 4:
                return string.Format("Saving babies in @{0}!", "Crowman_Wolfboy");
            case 5:
                return string.Format("Finding true happiness with @{0}!", "Crowman_Wolfboy");
            case 6:
                return string.Format("Searching for 'humans' in @{0}!", "Crowman_Wolfboy");
        }
    }
    #endregion
    #region Callbacks from other objects
    /// <summary>
    /// Refreshes every stored real-money row when the store's product list changes.
    /// </summary>
    void ItemListUpdated()
    {
        foreach (Item rmp in realMoneyPurchases.Values)
        {

            SetRowColor(rmp);
        }
    }

    /// <summary>
    /// Handles a completed real-money purchase. The four pack ids add fixed orb amounts. Any other
    /// id is stored as owned and, if it has a row, gets a new toggle and loses its price label and
    /// icon. The counter then animates and the current list is reflowed, so newly met prerequisites
    /// show.
    /// </summary>
    void PurchaseItem(string id)
    {
        switch (id)
        {
            case "100Orbs":
                GameProgress.instance.orbsCollected += 500;
                break;
            case "500Orbs":
                GameProgress.instance.orbsCollected += 1250;
                break;
            case "1000Orbs":
                GameProgress.instance.orbsCollected += 2500;
                break;
            case "5000Orbs":
                GameProgress.instance.orbsCollected += 10000;
                break;
            default:
                GameProgress.instance.AddPurchase(id, true);
                if (realMoneyPurchases.ContainsKey(id))
                {
                    UpdateToggleSprite(realMoneyPurchases[id], realMoneyPurchases[id].button);

                    if(realMoneyPurchases[id].orbText != null)
                    {
                        destructibleTexts.Remove(realMoneyPurchases[id].orbText);
                        realMoneyPurchases[id].orbText.parentUIObject = null;
                        realMoneyPurchases[id].orbText.setColorForAllLetters(Color.clear);
                        realMoneyPurchases[id].orbText = null;
                    }

                    if (realMoneyPurchases[id].orbSprite != null)
                    {
                        realMoneyPurchases[id].orbSprite.parentUIObject = null;
                        realMoneyPurchases[id].orbSprite.destroy();
                        realMoneyPurchases[id].orbSprite = null;
                    }

                }
                break;
        }
        StartCoroutine(UpdateOrbCount());
        ReflowItemList(currentCollection);
    }

    /// <summary>
    /// Called when the store finishes restoring. It stops the spin started in Load and returns the
    /// button to zero rotation.
    /// </summary>
    void RestoreFinished()
    {
        restoreRotate.stop();
        restoreButton.eulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Only a fully watched video grants orbs: 100 are added and saved, then the counter animates.
    /// Skipped or failed views give nothing.
    /// </summary>
    void GrantItem(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                GameProgress.instance.orbsCollected += 100;
                GameProgress.instance.Save();
                StartCoroutine(UpdateOrbCount());
                break;
        }
    }
    #endregion
}
