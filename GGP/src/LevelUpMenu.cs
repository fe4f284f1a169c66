/*
 * Shows the level-up screen, where the player picks one consumable from a scrolling list.
 * Depending on that consumable's level, the player then either levels it up or takes a random
 * number of free stock units. Each list row posts "consumableLevelUp" when pressed, and
 * consumableSelected, registered in init, marks that row and shows exactly one of the two action
 * buttons. Touch input and the back button stay off until transitionEnded. leaveMenu turns them
 * off again, advances the player's level and income, saves the game and switches to the
 * consumables menu. The setup methods depend on each other's results, so init calls them in a
 * fixed order.
 */
using System;


using Microsoft.Xna.Framework;

using Cocos2D;

public class LevelUpMenu : MenuScene
{
    /// <summary>
    /// These ids are the only values that enableButtonWithId and disableButtonWithId act on; any
    /// other id is ignored.
    /// </summary>
    private const int UPGRADE_BUTTON_ID = 0;
    private const int FREE_SAMPLE_BUTTON_ID = 1;

    protected CCSprite _bottomCover; // the one that actually overlaps the consumables (preferred vs. the generic bottomCover)
    /// <summary>
    /// These are set by setupScrollList and read by setupConsumablesListFrame to size and place the
    /// frame around the list.
    /// </summary>
    protected float _scrollListTopPosition;
    protected float _scrollListHeight;

    protected CCSpriteBatchNode _batchNode;
    /// <summary>
    /// This property is a wrapper around batchNode() and setBatchNode(), both of which read and
    /// write _batchNode.
    /// </summary>
    public CCSpriteBatchNode BatchNode
    {
        get { return batchNode(); }
        set { setBatchNode(value); }
    }

    protected CCMenu _menu;
    protected CCLabelTTF _moneyLabel;

    protected CCSprite _cellBottom,
                    _cellSideR, _cellSideL,
                    _cellTop, _topCell,

                    _scrollBar,
                    _scroller,

                    _bottomHologram;

    /// <summary>
    /// The list is released in dealloc.
    /// </summary>
    protected ScrollListMenu _consumablesList;

    /// <summary>
    /// After consumableSelected, exactly one of these buttons is enabled and visible.
    /// </summary>
    protected MonstersGenericButton _freeSampleButton, _upgradeButton;

    protected LevelUpMenuMode _mode;

    /// <summary>
    /// This is null until the first selection. upgradePressed returns early while it is null.
    /// </summary>
    protected Consumable _selectedConsumable;
    protected LevelUpListButton _selectedButton;
    
    public CCSpriteBatchNode batchNode()
    {
        return _batchNode;
    }

    public void setBatchNode(CCSpriteBatchNode batchNode)
    {
        _batchNode = batchNode;
    }

    /// <summary>
    /// Order matters. The batch node must exist before setupConsumablesListFrame adds sprites to
    /// it. _topCell from createTopTitle is used by createTopInfoSign and setupScrollList.
    /// setupScrollList must also run before the frame is set up, because it computes the list's top
    /// and height. The observer is added before the post, so posting the first list button
    /// immediately selects it and enables one action button.
    /// </summary>
    public override Object init()
    {
        if (base.init() != null)
        {
            FrameResource resource = (FrameResource)ResourceManager.sharedResourceManager().getResource("ConsumablesMenu");

            BatchNode = CCSpriteBatchNode.batchNodeWithTexture(resource.Texture);

            this.addChild(_batchNode, (int)ZOrdering.kZOrderSuitListButtons);

            Manager.sharedManager().initConsumablesManager();

            this.createTopTitle();
            this.createTopInfoSign();
            this.setupMenu();
            this.setupScrollList();
            this.setupConsumablesListFrame();

            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("consumableSelected"), "consumableLevelUp", null);

            _selectedConsumable = null;

            NSDictionary userInfo = NSDictionary.dictionaryWithObject(_consumablesList.getButtonAtIndex(0), "consumable");
            NSNotificationCenter.defaultCenter().postNotificationName("consumableLevelUp", null, userInfo);

            // This drives update(float) every frame.
            this.scheduleUpdate();
        }

        return this;
    }

    public override void dealloc()
    {
        // The observer is removed so that the notification center stops calling consumableSelected
        // on this menu.
        this.removeFromParentAndCleanup(true);
        NSNotificationCenter.defaultCenter().removeObserver(this);
        SAFE_RELEASE_VAR(ref _consumablesList, true);
        base.dealloc();
    }

    public void createTopTitle()
    {
        // Chinese text uses a smaller downward offset for the title.
        float yOffset = -IPTL() * 50;
        if (NSObject.CurrentCultureName == "zh-cn") { yOffset = -IPTL() * 42; }

        CGSize size = Utils.winSize();

        _topCell = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuTopFrame.png");
        _topCell.Position = new CGPoint(size.width * 0.5f, size.height - IPTL() * 5);
        _topCell.AnchorPoint = new CGPoint(0.5f, 1.0f);
        this.addChild(_topCell, (int)ZOrdering.kZOrderMenuPrimeLabels);

        CCLabelTTF title = CCLabelTTF.labelWithString(GET_TEXT("upgradeMenu_title"), "prometheanbe.ttf", TITLE_SIZE);
        title.Position = new CGPoint(size.width * 0.5f, size.height + yOffset);
        title.AnchorPoint = new CGPoint(0.5f, 1.0f);

        // Whatever scale FitTextWidth leaves on the title is inverted onto the frame's width, and
        // the title goes back to full size. For example, a title scale of 0.8 gives the frame
        // ScaleX 1.25, so the frame grows to fit the text instead of the text shrinking.
        Utils.FitTextWidth(title, _topCell, 160);
        _topCell.ScaleX = 1.0f / title.Scale;
        title.Scale = 1.0f;

        this.addChild(title, (int)ZOrdering.kZOrderMenuPrimeLabels);
    }

    public void createTopInfoSign()
    {
        CGSize size = Utils.winSize();

        CCSprite signTail = CCSprite.spriteWithSpriteFrameName("LevelUpMenuFrameHolder.png");
        signTail.AnchorPoint = new CGPoint(1.0f, 0.5f);
        // The tail is anchored on its right side and flipped, so it ends 10 * IPTL() inside the
        // right edge of the top frame's unscaled width. It is vertically centered on the frame's
        // bottom edge.
        signTail.Position = new CGPoint(size.width - (size.width - _topCell.ContentSize.width) * 0.5f - IPTL() * 10.0f, _topCell.Position.y - _topCell.ContentSize.height);
        signTail.FlipX = true;
        this.addChild(signTail, (int)ZOrdering.kZOrderMenuPrimeLabels);

        CCSprite signHead = CCSprite.spriteWithSpriteFrameName("LevelUpMenuFrameHolder.png");
        signHead.AnchorPoint = new CGPoint(0.0f, 0.5f);
        signHead.Position = new CGPoint((size.width - _topCell.ContentSize.width) * 0.5f + (IPTL() * 25.0f), signTail.Position.y);
        this.addChild(signHead, (int)ZOrdering.kZOrderMenuPrimeLabels);   

        CCSprite signBackground = CCSprite.spriteWithSpriteFrameName("LevelUpMenuFrameBackground.png");
        // The column spans the gap between the two holders, minus 90% of a holder's width. The
        // cast to int drops the fraction, and the background is then stretched horizontally to
        // that width.
        int signColumnWidth = (int)(signTail.Position.x - signHead.Position.x - signTail.ContentSize.width * 0.9f);
        signBackground.ScaleX = signColumnWidth / signBackground.ContentSize.width;
        signBackground.AnchorPoint = new CGPoint(0.5f, 0.5f);
        signBackground.Position = new CGPoint((signTail.Position.x + signHead.Position.x) * 0.5f, signTail.Position.y);
        this.addChild(signBackground, (int)ZOrdering.kZOrderMenuFooterSigns);

        CCLabelTTF labelContent = CCLabelTTF.labelWithString(NSObject.NSLocalizedString("Choose one power to level up",""), new CGSize(signColumnWidth - IPTL() * 150, IPTL() * 20), UITextAlignment.UITextAlignmentCenter, "BlairITC-Bold.ttf", 18 * IPTL());
        // English text is centered vertically on the sign, while other languages are anchored near
        // their bottom.
        labelContent.AnchorPoint = new CGPoint(0.5f, NSObject.CurrentLanguage == "en" ? 0.5f : 0.1f);
        labelContent.Position = signBackground.Position;
        this.addChild(labelContent, (int)ZOrdering.kZOrderMenuFooterLabels);
    }
    
    /// <summary>
    /// Each call sets both IsEnabled and Visible, so a disabled button is also hidden.
    /// </summary>
    public void enableButtonWithId(int buttonId)
    {
        bool enabled = true;
        switch (buttonId)
        {
            case UPGRADE_BUTTON_ID:
                _upgradeButton.IsEnabled = enabled;
                _upgradeButton.Visible = enabled;
                break;
            case FREE_SAMPLE_BUTTON_ID:
                _freeSampleButton.IsEnabled = enabled;
                _freeSampleButton.Visible = enabled;
                break;
        }
    }

    public void disableButtonWithId(int buttonId)
    {
        bool enabled = false;
        switch (buttonId)
        {
            case UPGRADE_BUTTON_ID:
                _upgradeButton.IsEnabled = enabled;
                _upgradeButton.Visible = enabled;
                break;
            case FREE_SAMPLE_BUTTON_ID:
                _freeSampleButton.IsEnabled = enabled;
                _freeSampleButton.Visible = enabled;
                break;
        }
    }

    /// <summary>
    /// The previous row loses its selected look before the new one gains it. At level 4, only the
    /// free-sample button is offered; at any other level, only the upgrade button.
    /// </summary>
    public void consumableSelected(NSNotification notification)
    {
        if (_selectedButton != null)
        {
            _selectedButton.unselect();
        }
        // The sender is the row itself, as posted by LevelUpListButton.buttonPressed or by init.
        LevelUpListButton button = (LevelUpListButton)notification.UserInfo.objectForKey("consumable");
        _selectedButton = button;
        _selectedButton.select();

        _selectedConsumable = button.Consumable;
        if (_selectedConsumable.CurrentLevel == 4)
        {
            this.enableButtonWithId(FREE_SAMPLE_BUTTON_ID);
            this.disableButtonWithId(UPGRADE_BUTTON_ID);
        }
        else
        {
            this.enableButtonWithId(UPGRADE_BUTTON_ID);
            this.disableButtonWithId(FREE_SAMPLE_BUTTON_ID);
        }
    }

    public override void addTopCover(CCSprite coverTop)
    {
        this.addChild(coverTop, (int)ZOrdering.kZOrderMenuShopBottomCover);
    }

    /// <summary>
    /// The cover is remembered because setupScrollList subtracts its height. addBottomCover must
    /// therefore have run before setupScrollList.
    /// </summary>
    public override void addBottomCover(CCSprite coverBottom)
    {
        _bottomCover = coverBottom;
        this.addChild(coverBottom, (int)ZOrdering.kZOrderMenuShopBottomCover);
    }

    /// <summary>
    /// The list's full height is 88% of the side-frame sprite's height.
    /// </summary>
    private static float FRAME_AVAILABLE_HEIGHT_PERCENTAGE { get { return 0.88f; } }
    public void setupScrollList()
    {
        NSMutableArray consumables = Manager.sharedManager().ConsumablesManager.getAllConsumables();
        NSMutableArray buttons = NSMutableArray.array();
        foreach (Consumable c in consumables)
        {
            LevelUpListButton button = (LevelUpListButton)(new LevelUpListButton().initWithConsumable(c, global.UPGRADE_LIST_BUTTON_SIZE));
            button.Delegate = this;
            buttons.addObject(button);

            // Each row's side bar is moved 5 * IPTL() to the left.
            button.updateSideBarR(ccpAdd(button.SideBarR.Position, new CGPoint(-5 * IPTL(), 0.0f)));
        }

        CGSize size = Utils.winSize();

        // The list starts SCROLL_LIST_OFFSET below the bottom edge of the top frame.
        _scrollListTopPosition = _topCell.Position.y - _topCell.ContentSize.height - global.SCROLL_LIST_OFFSET;

        CGPoint menuPosition = new CGPoint((size.width * 0.5f) - (global.UPGRADE_LIST_BUTTON_SIZE.width * 0.5f) - (12 * IPTL()), _scrollListTopPosition);

        // This sprite is only used here to read its height. setupConsumablesListFrame replaces it
        // with the sprite that is actually shown.
        _cellSideR = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
        float heightAvailable = menuPosition.y - _bottomCover.ContentSize.height;

        CGSize menuSize;
        // For example, if the side sprite is 500 tall, the cap is 440. With 600 of space
        // available, the list is 440 tall; with 300 available, it is 300 tall.
        if (heightAvailable >= _cellSideR.ContentSize.height * FRAME_AVAILABLE_HEIGHT_PERCENTAGE)
        {
            // will draw the full frame height
            menuSize = new CGSize(global.UPGRADE_LIST_BUTTON_SIZE.width, _cellSideR.ContentSize.height * 0.88f);
        }
        else
        {
            // will strech frame height
            menuSize = new CGSize(global.UPGRADE_LIST_BUTTON_SIZE.width, heightAvailable);
        }
        _scrollListHeight = menuSize.height;

        // Adding back half the width leaves the x coordinate 12 * IPTL() left of the screen
        // center.
        menuPosition = new CGPoint(menuPosition.x + (menuSize.width * 0.5f), menuPosition.y);

        _consumablesList = (ScrollListMenu)(new ScrollListMenu().initWithPosition(menuPosition, new CGPoint(0.0f, 1.0f), menuSize, buttons, this));

        // Touch stays off until transitionEnded turns it on.
        _consumablesList.setIsTouchEnabled(false);
        this.addChild(_consumablesList, (int)ZOrdering.kZOrderMenuShopFeaturedBottom);

        _consumablesList.ViewChangedCallback.Selector = new SEL("listScrolledWithDrag");
        _consumablesList.ViewChangedCallback.Target = this;
    }

    /// <summary>
    /// The frame is built around the area computed by setupScrollList, so this must run after it.
    /// </summary>
    public void setupConsumablesListFrame()
    {
        CGSize size = Utils.winSize();

        _cellTop = CCSprite.spriteWithSpriteFrameName("ShopMenuShopBottomFrame.png");
        // The flipped top piece sits on top of the list, 2 * IPTL() below its top edge. The bottom
        // piece hangs below the list's bottom edge.
        _cellTop.Position = new CGPoint(size.width * 0.5f, _scrollListTopPosition - 2 * IPTL());
        _cellTop.AnchorPoint = new CGPoint(0.5f, 0.0f);
        _cellTop.FlipY = true;
        this.addChild(_cellTop, (int)ZOrdering.kZOrderMenuShopFeaturedBottom);

        _cellBottom = CCSprite.spriteWithSpriteFrameName("ShopMenuShopBottomFrame.png");
        _cellBottom.Position = new CGPoint(size.width * 0.5f, _scrollListTopPosition - _scrollListHeight);
        _cellBottom.AnchorPoint = new CGPoint(0.5f, 1.0f);
        this.addChild(_cellBottom, (int)ZOrdering.kZOrderMenuShopFeaturedBottom);

        float framePadding = 10 * IPTL();

        // Both sides are centered vertically on the list and inset 10 * IPTL() from the edges of
        // the bottom frame.
        CGPoint cellLeftPosition = new CGPoint(size.width * 0.5f - (_cellBottom.ContentSize.width * 0.5f) + framePadding, _scrollListTopPosition - _scrollListHeight * 0.5f);
        CGPoint cellRightPosition = new CGPoint(size.width * 0.5f + (_cellBottom.ContentSize.width * 0.5f) - framePadding, cellLeftPosition.y);

        _cellSideR = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
        // This scale is 1 when the list has its full height and shrinks otherwise. For example, a
        // list 300 tall against a cap of 440 gives about 0.68.
        float sideBarScale = (float)(_scrollListHeight / (_cellSideR.ContentSize.height * FRAME_AVAILABLE_HEIGHT_PERCENTAGE));

        _cellSideR.Position = cellRightPosition;
        _cellSideR.FlipX = true;
        _cellSideR.ScaleY = sideBarScale;
        _batchNode.addChild(_cellSideR, (int)ZOrdering.kZOrderMenuShopFeaturedBottomRightFrame);

        _cellSideL = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
        _cellSideL.Position = cellLeftPosition;
        _cellSideL.ScaleY = sideBarScale;
        _batchNode.addChild(_cellSideL, (int)ZOrdering.kZOrderMenuShopFeaturedBottomLeftFrame);

        _scrollBar = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameScroll.png");
        float barHeightScale = (float)(_scrollListHeight / _scrollBar.ContentSize.height);

        _scrollBar.ScaleY = barHeightScale;
        _scrollBar.AnchorPoint = new CGPoint(1.0f, 0.5f);
        // The bar's right edge touches the inner edge of the right side piece.
        _scrollBar.Position = new CGPoint(_cellSideR.Position.x - _cellSideR.ContentSize.width * 0.5f,
                                                      _cellSideR.Position.y);
        _batchNode.addChild(_scrollBar, (int)ZOrdering.kZOrderMenuShopBottomCover);

        _scroller = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameScrollPointer.png");
        // With its top-right anchor, the pointer's top starts at the bar's top, which matches a
        // scroll progress of 0 in listScrolledWithDrag.
        _scroller.Position = ccpAdd(_scrollBar.Position, new CGPoint(global.SCROLLER_OFFSET.x, _scrollBar.ContentSize.height * barHeightScale * 0.5f));
        _scroller.AnchorPoint = new CGPoint(1.0f, 1.0f);
        _batchNode.addChild(_scroller, (int)ZOrdering.kZOrderMenuShopBottomCover);
    }

    public void setupMenu()
    {
        CGSize size = Utils.winSize();

        // The menu pod is set up before the coin counter and the action buttons are added.
        this.setupMenuWithPod(false, false, false, true);

        CCSprite coinCounter = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCointCounter.png");
        coinCounter.AnchorPoint = new CGPoint(0.0f, 1.0f);
        coinCounter.Position = new CGPoint(30 * IPTL(), coinCounter.ContentSize.height + 20 * IPTL());
        this.addChild(coinCounter, (int)ZOrdering.kZOrderMenuShopBottomCover);

        // The label shows the saved PlayerLevel plus one.
        CCLabelTTF moneyLevelLabel = CCLabelTTF.labelWithString(NSString.stringWithFormat(GET_TEXT("consumablesMenu_levelFormat"), Utils.sharedUtils().formattedNumberStringFromInt(Savegame.sharedSavegame().PlayerLevel + 1)), "BlairITC-Bold.ttf", (float)(22 * IPTL()));
        moneyLevelLabel.Position = new CGPoint(coinCounter.Position.x + coinCounter.ContentSize.width * 0.5f,
                                               coinCounter.Position.y - coinCounter.ContentSize.height * 0.5f);

        this.addChild(moneyLevelLabel, (int)ZOrdering.resultsLabelTitle);

        _menu = CCMenu.menuWithItems(null);
        _menu.Position = CGPoint.Zero;
        _menu.AnchorPoint = CGPoint.Zero;

        CGSize buttonSize = new CGSize(454 * IPTL(), 90 * IPTL());

        // Touches are enabled in transitionEnded and disabled again in leaveMenu. The back-button
        // callback in onEnter depends on this flag.
        _menu.setIsTouchEnabled(false);

        // Both action buttons share this position. Only one of them is visible at a time, so they
        // never show together.
        CGPoint position = new CGPoint(size.width - buttonSize.width, buttonSize.height + 5 * IPTL());
        CGPoint anchor = new CGPoint(0.0f, 1.0f);

        _upgradeButton = (MonstersGenericButton)(MonstersGenericButton.genericButtonWithText(GET_TEXT("upgradeMenu_upgrade"), (int)(40 * IPTL())));
        _upgradeButton.setupPosition(new CGPoint(position.x, position.y), anchor, (CCNode)this, _menu, buttonSize, (int)ZOrdering.kZOrderMenuHeaderMenuItems);
        Utils.FitTextWidth(_upgradeButton.TopContent, _upgradeButton, 50);

        _upgradeButton.MenuItem.DrawArea = DRAW_AREAS;
        _upgradeButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("upgradePressed"), this);

        // The upgrade button stays hidden until consumableSelected shows one of the two buttons.
        _upgradeButton.IsEnabled = false;
        _upgradeButton.Visible = false;

        string freeSampleButtonText = GET_TEXT("upgradeMenu_freeSample");
        CCLabelTTF freeSampleTopLabel = CCLabelTTF.labelWithString(freeSampleButtonText, new CGSize(162 * IPTL(), 43 * IPTL()), UITextAlignment.UITextAlignmentCenter, UILineBreakMode.UILineBreakModeWordWrap, "prometheanbe.ttf", 30 * IPTL());
        freeSampleTopLabel.Color = new ccColor3B(243, 109, 0);
        _freeSampleButton = (MonstersGenericButton)(MonstersGenericButton.genericButtonWithTopContent(freeSampleTopLabel));
        _freeSampleButton.setupPosition(new CGPoint(position.x, position.y), anchor, (CCNode)this, _menu, buttonSize, (int)ZOrdering.kZOrderMenuHeaderMenuItems);
        Utils.FitTextWidth(_freeSampleButton.TopContent, _freeSampleButton, 50);

        _freeSampleButton.MenuItem.DrawArea = DRAW_AREAS;
        _freeSampleButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("freeSamplePressed"), this);

        this.disableButtonWithId(FREE_SAMPLE_BUTTON_ID);

        this.addChild(_menu);
    }

    /// <summary>
    /// The selected consumable levels up first, then the menu is left.
    /// </summary>
    public void doUpdate()
    {
        _selectedConsumable.levelUp();
        leaveMenu();
    }

    public void upgradePressed(object sender)
    {
        SoundUtils.sharedSoundUtils().playEffect("clickIn");
        // The click sound plays even when nothing is selected.
        if (_selectedConsumable == null) { return; }
        doUpdate();
    }

    /// <summary>
    /// Listeners are notified of the random count under "value". A message box receives the same
    /// count, stored under key 2 of its tag dictionary. The stock then grows by one unit per
    /// counted sample. leaveMenu is not called here; didFreeSamples calls it.
    /// </summary>
    public void doFreeSamples()
    {
        int randomStock = Utils.randomIntBetween(1, 4);
        NSNotificationCenter.defaultCenter().postNotificationName("FREE_SAMPLE", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt(randomStock), "value"));

        NSDictionary<NSNumber, object> dict = NSDictionary<NSNumber, object>.dictionaryWithObject(NSNumber.numberWithInt(randomStock), NSNumber.numberWithInt(2));
        MessageBoxLocalizationContentProvider provider = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(dict);

        MessageBox box = (MessageBox)MessageBoxDescriptionCache.messageBoxWithDescriptionName("freeSampleResult", this, provider);
        Manager.sharedManager().MenuManager.CurrentMenu.addChild(box, 99999);

        for (int i = 0; i < randomStock; i++)
        {
            _selectedConsumable.increaseStock();
        }
    }

    public void freeSamplePressed(object sender)
    {
        SoundUtils.sharedSoundUtils().playEffect("clickIn");
        doFreeSamples();
    }

    public void didFreeSamples()
    {
        leaveMenu();
    }

    /// <summary>
    /// Disabling touch first blocks further presses and back-button calls during the switch. The
    /// savegame is written only after the level and the income have both changed, so the saved file
    /// includes both.
    /// </summary>
    public void leaveMenu()
    {
        _menu.setIsTouchEnabled(false);
        _consumablesList.setIsTouchEnabled(false);
        Savegame.sharedSavegame().ShouldLevelUp = false;
        // advance player in level
        MissionManager.sharedMissionManager().fetchNewMissions();
        Manager.sharedManager().Bank.addIncome(1000);
        Savegame.sharedSavegame().PlayerLevel += 1;
        Savegame.sharedSavegame().writeSavegameInfo();

        Manager.sharedManager().MenuMaster.switchToConsumablesMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop);
    }

    public override void transitionEnded()
    {
        // The list flickers in and out four times at 0.05 s per step. A final fade then restores
        // the opacity it had before, so the effect takes about 0.25 s in total.
        _consumablesList.updateButtonState();
        SoundUtils.sharedSoundUtils().playEffect("flickerIn");
        int initialOpacity = _consumablesList.Opacity;
        _consumablesList.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.05f),
                                                           CCFadeOut.actionWithDuration(0.05f),
                                                           CCFadeIn.actionWithDuration(0.05f),
                                                           CCFadeOut.actionWithDuration(0.05f),
                                                           CCFadeTo.actionWithDuration(0.05f, (byte)initialOpacity))
                                  );
        // Only now do the action buttons, the list and the back callback start reacting.
        _menu.setIsTouchEnabled(true);
        _consumablesList.setIsTouchEnabled(true);
    }

    /// <summary>
    /// The selected look is reapplied to the current row every frame, as scheduled by
    /// scheduleUpdate in init.
    /// </summary>
    public void update(float dt)
    {
        if (_selectedButton != null)
        {
            _selectedButton.select();
        }
    }

    /// <summary>
    /// A negative progress leaves the pointer where it is, and values above 1 are clamped to 1. The
    /// pointer moves within the bar's scaled height minus its own height. For example, a scaled bar
    /// of 200 and a pointer of 20 give 180 of travel, so a progress of 0.5 puts the pointer's top
    /// 90 below the bar's top.
    /// </summary>
    public void listScrolledWithDrag()
    {
        float offset = _consumablesList.CurrentScrollProgress;
        if (offset < 0.0f) { return; }
        offset = StdC.clampf(offset, 0.0f, 1.0f);

        float areaOfMovement = _scrollBar.ContentSize.height * _scrollBar.ScaleY - _scroller.ContentSize.height;
        float offsetInFrame = areaOfMovement * offset;

        _scroller.Position = new CGPoint(_scroller.Position.x, _scrollBar.Position.y + _scrollBar.ContentSize.height*_scrollBar.ScaleY*0.5f - offsetInFrame);
    }

    // BackCallbackHandlerProtocol
    public override void onEnter()
    {
        base.onEnter();
        // The predicate returns _menu.IsTouchEnabled, so the back button does nothing before
        // transitionEnded or after leaveMenu.
        BackCallbackManager.sharedManager().addCallback(this, new SEL("backButtonPressed"), delegate() { return _menu.IsTouchEnabled; });
    }

    /// <summary>
    /// Back performs whichever action button is currently enabled. After consumableSelected, that
    /// is exactly one of them.
    /// </summary>
    public void backButtonPressed()
    {
        if (_freeSampleButton.IsEnabled)
        {
            freeSamplePressed(null);
        }
        if (_upgradeButton.IsEnabled)
        {
            upgradePressed(null);
        }
    }
    /// <summary>
    /// This creates the menu and runs init, which builds the whole screen.
    /// </summary>
    public static new LevelUpMenu node()
    {
        return (LevelUpMenu)(new LevelUpMenu().init());
    }
}
