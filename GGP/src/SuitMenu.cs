/// <summary>
/// Presents the suits from the savegame's suit config as a scrolling list, shows the coin balance,
/// and offers one action button that buys or equips the selected suit. init builds the sprite batch
/// node first, then the list and its frame sprites, then the coin counter that creates the balance
/// label, and finally the menu, which ends by selecting the equipped suit. The menu and list ignore
/// touches until transitionEnded enables them, and backPressed disables them again. "receivedPack"
/// and "coinsRefunded" notifications show a floating amount and animate the balance label toward
/// the savegame's CoinCount. A separate animated figure cycles through appear, idle and equip
/// states driven by animation-end callbacks.
/// </summary>
public class SuitMenu : MenuScene
{
    /// <summary>
    /// Font size of the floating +/- amounts, recomputed on every read as 22 × IPTL(); it matches
    /// the size literal used for the balance label.
    /// </summary>
    private static float MONEY_FONT_SIZE { get { return 22f * @global.IPTL(); } }
    /// <summary>
    /// Shared vertical position of the counter frame and the coin; the balance label sits
    /// MISSION_FONT_OFFSET_Y below it.
    /// </summary>
    private static float COUNTER_HEIGHT { get { return 58f * @global.IPTL(); } }
    protected CCMenu _menu;
    /// <summary>
    /// Uses the ConsumablesMenu texture; frame, side, scroll bar and scroller sprites are children
    /// of it, so it must exist before setupListVisuals runs.
    /// </summary>
    protected CCSpriteBatchNode _batchNode; // assign
    protected CCLabelTTF _buttonText;

    /// <summary>
    /// Replaced as a whole by setupListWithItemArray and released in dealloc.
    /// </summary>
    protected ScrollListMenu _scrollList; // retain

    /// <summary>
    /// Tells buttonPressed whether to buy or equip; only updateButtonText sets it, together with
    /// the label text.
    /// </summary>
    protected SuitMenuButtonState _buttonState;
    /// <summary>
    /// Created by the first updateCurrentMoneyWithSound(bool) call; popupMoneyWithValue and onEnter
    /// read its position and text, so setupCoinCounter must have run first.
    /// </summary>
    protected CCLabelTTF _moneyLabel; //assign
    protected CCSprite _coin; //assign

    protected CCSprite _cellBottom; //assign
    protected CCSprite _cellSideR; //assign
    protected CCSprite _cellSideL; //assign
    protected CCSprite _cellTop; //assign
    protected CCSprite _topCell; //assign
    protected CCSprite _scrollBar; //assign
    protected CCSprite _scroller; //assign

    /// <summary>
    /// Currently highlighted button; forceSelectionOfEquippedSuit sets it, and suitButtonPressed
    /// expects it to be set already.
    /// </summary>
    protected SuitListButton _selectedSuit;

    //SOUND
    protected int _loopSoundId;

    // Getter and Setter methods
    public CCSpriteBatchNode BatchNode
    {
        get
        {
            return batchNode();
        }
        set
        {
            setBatchNode(value);
        }
    }


    public CCSpriteBatchNode batchNode()
    {
        return _batchNode;
    }
    public void setBatchNode(CCSpriteBatchNode batchNode)
    {
        _batchNode = batchNode;
    }

    public override object init()
    {
        // Continues only if the base initialisation succeeds, but returns this either way.
        if ((object)(base.init()) != null)
        {
            // Every sprite frame named in this class comes from this resource, whose texture backs
            // the batch node.
            FrameResource theResource = (FrameResource)ResourceManager.sharedResourceManager().getResource("ConsumablesMenu");

            BatchNode = CCSpriteBatchNode.batchNodeWithTexture(theResource.Texture);
            base.addChild(_batchNode, 7);

            // The list must exist before setupMenu, whose last step looks up buttons in
            // _scrollList; the coin counter must exist before any money notification arrives.
            setupSuitList();
            setupCoinCounter();

            setupMenu();

            // Each notification calls the method of the same name with the NSNotification; both
            // observers are removed in dealloc.
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("receivedPack"), "receivedPack", null);
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("coinsRefunded"), "coinsRefunded", null);
        }

        return this;
    }

    public override void dealloc()
    {
        // Unregistering before releasing keeps the notification center from calling into a freed
        // menu.
        NSNotificationCenter.defaultCenter().removeObserver(this);
        @global.SAFE_RELEASE_VAR(ref _scrollList);

        base.dealloc();
    }

    public void updateButtonText()
    {
        // Purchased suits offer Equip and others offer Buy; the label and _buttonState change
        // together so the press action matches the text.
        if (_selectedSuit.Purchased)
        {
            _buttonText.setString(@global.GET_TEXT("suitMenu_equip"));
            _buttonState = SuitMenuButtonState.kSuitButtonEquip;
        }
        else
        {
            _buttonText.setString(@global.GET_TEXT("suitMenu_buy"));
            _buttonState = SuitMenuButtonState.kSuitButtonBuy;
        }
    }


    public void setupListWithItemArray(NSMutableArray items)
    {
        // Any existing list is removed from the scene and released before a new one is built from
        // items.
        CGSize winSize = Utils.winSize();

        if (_scrollList != null)
        {
            this.removeChild(_scrollList, true);
            @global.SAFE_RELEASE_VAR(ref _scrollList);
        }

        // Size is 530 × 426 scaled by IPTL(); the x below is the list's center: width − 590 + 265
        // = width − 325 in scaled units, and its top edge (anchor 0,1) is 211 above mid-screen,
        // the same height as the top frame.
        CGSize listSize = new CGSize(530 * @global.IPTL(), 426 * @global.IPTL());

        CGPoint listPos = new CGPoint(winSize.width - 590 * @global.IPTL() + listSize.width * 0.5f, winSize.height * 0.5f + 211 * @global.IPTL());

        _scrollList = (ScrollListMenu)(new ScrollListMenu()).initWithPosition(listPos, new CGPoint(0f, 1f), listSize, items, this);
        // Touch stays off until transitionEnded turns it on.
        _scrollList.setIsTouchEnabled(false);

        // Drag scrolling calls listScrolledWithDrag, which moves the scroller sprite.
        _scrollList.ViewChangedCallback.Selector = new SEL("listScrolledWithDrag");
        _scrollList.ViewChangedCallback.Target = this;

        // z 6 keeps the list below the batch node at z 7, so frame sprites draw over it.
        base.addChild(_scrollList, 6);

        // Each call adds a new set of frame sprites to the batch node and the scene.
        setupListVisuals();
    }

    public void setupSuitList()
    {
        NSMutableArray items = NSMutableArray.array();

        // Ids count from 0 in config order, so a button's id equals its position in the suit
        // config.
        int id = 0;
        foreach (NSDictionary suitData in Savegame.sharedSavegame().suitsConfig())
        {
            // Each button is 530 × 284 scaled units and reports presses through suitButtonPressed
            // on this menu.
            SuitListButton suitButton = (SuitListButton)(new SuitListButton()).initWithId(id, new CGSize(530 * @global.IPTL(), 284 * @global.IPTL()), suitData);
            suitButton.Delegate = this;

            items.addObject(suitButton);
            id++;
        }

        setupListWithItemArray(items);
    }

    public void setupListVisuals()
    {
        CGSize winSize = Utils.winSize();

        // cellPos is the lower-left corner of the left side piece; the right side piece sits 569
        // scaled units further right.
        CGPoint cellPos = new CGPoint(winSize.width - 622f * @global.IPTL(), winSize.height * 0.5f - 250 * @global.IPTL());
        CGPoint secondPos = new CGPoint(cellPos.x + 569 * @global.IPTL(), cellPos.y);

        _cellSideR = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
        _cellSideR.Position = secondPos;
        _cellSideR.AnchorPoint = CGPoint.Zero;
        // The right side reuses the left side's frame, mirrored.
        _cellSideR.FlipX = true;
        _batchNode.addChild(_cellSideR, 6);

        _cellSideL = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
        _cellSideL.Position = cellPos;
        _cellSideL.AnchorPoint = CGPoint.Zero;
        _batchNode.addChild(_cellSideL, 6);

        _cellBottom = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameBottom.png");

        // Bottom width is its own width plus 1.8 side widths, truncated to int; e.g. a 500 wide
        // bottom with 20 wide sides gives 536 and ScaleX 536 / 500 = 1.072.
        int width = (int)(_cellBottom.ContentSize.width + _cellSideL.ContentSize.width * 1.8f);
        _cellBottom.ScaleX = width / _cellBottom.ContentSize.width;
        // Top-left anchor puts the bottom piece's top edge 215 scaled units below mid-screen.
        _cellBottom.AnchorPoint = new CGPoint(0f, 1f);
        _cellBottom.Position = new CGPoint(_cellSideL.Position.x, winSize.height * 0.5f - 215 * @global.IPTL());

        _batchNode.addChild(_cellBottom, 6);

        _cellTop = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameTop.png");
        _cellTop.AnchorPoint = CGPoint.Zero;
        _cellTop.Position = new CGPoint(_cellSideL.Position.x, winSize.height * 0.5f + 211 * @global.IPTL());

        // Top piece is stretched to its width plus one side width, divided by 95% of its width;
        // e.g. 500 and 20 give 520 / 475 ≈ 1.095.
        width = (int)(_cellTop.ContentSize.width + _cellSideL.ContentSize.width);
        _cellTop.ScaleX = width / (_cellTop.ContentSize.width * 0.95f);
        _cellTop.AnchorPoint = new CGPoint(0f, 0f);
        // z 7 draws the top piece over the side pieces at z 6.
        _batchNode.addChild(_cellTop, 7);

        _topCell = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuTopFrame.png");
        // Title frame and title label share x and sit 262 scaled units above mid-screen, the label
        // 4 units higher.
        _topCell.Position = new CGPoint(winSize.width - 317f * @global.IPTL(), winSize.height * 0.5f + 262 * @global.IPTL());
        base.addChild(_topCell, 8);

        CCLabelTTF cheatTitle = CCLabelTTF.labelWithString(@global.GET_TEXT("suitMenu_title"), "prometheanbe.ttf", @global.TITLE_SIZE);
        cheatTitle.Position = new CGPoint(winSize.width - 317f * @global.IPTL(), winSize.height * 0.5f + 262 * @global.IPTL() + 4 * @global.IPTL());

        base.addChild(cheatTitle, 8);

        _scrollBar = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameScroll.png");
        _scrollBar.AnchorPoint = new CGPoint(1.0f, 0.5f);
        // Right-edge anchor puts the scroll bar just left of the right side piece, vertically
        // centered on it.
        _scrollBar.Position = new CGPoint(_cellSideR.Position.x, _cellSideR.Position.y + _cellSideR.ContentSize.height * 0.5f);
        _batchNode.addChild(_scrollBar, 6);

        _scroller = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameScrollPointer.png");
        // Starts the scroller at the bar's top edge, shifted by SCROLLER_OFFSET.x; its top-right
        // anchor lets listScrolledWithDrag slide it downward from there.
        _scroller.Position = NSObject.ccpAdd(_scrollBar.Position, new CGPoint(@global.SCROLLER_OFFSET.x, _scrollBar.ContentSize.height * 0.5f));
        _scroller.AnchorPoint = new CGPoint(1f, 1f);
        _batchNode.addChild(_scroller, 6);
    }

    public int getCurrentMoney()
    {
        return Savegame.sharedSavegame().CoinCount;
    }

    // Server callback when coins refunded
    public void coinsRefunded(NSNotification notification)
    {
        // The refunded amount from the "coins" key appears as "+N"; the balance itself is reread
        // from the savegame, not adjusted here.
        updateCurrentMoneyWithSound(true, true, ((NSDictionary)notification.userInfo()).objectForKey<object>("coins").intValue());
    }

    public void receivedPack(NSNotification notification)
    {
        // The pack amount from the "cost" key appears as "+N"; the label then animates to the
        // savegame's CoinCount.
        updateCurrentMoneyWithSound(true, true, ((NSDictionary)notification.userInfo()).objectForKey<object>("cost").intValue());
    }

    public void updateCurrentMoneyWithSound(bool playSound, bool received, int cost)
    {
        // cost only drives the popup text; the label's target value always comes from CoinCount.
        popupMoneyWithValue(cost, received);
        updateCurrentMoneyWithSound(playSound);
    }

    public void popupMoneyWithValue(int value, bool received)
    {
        // Worked case: received with value 1500 gives "+" plus the formatted number rising 40
        // scaled units; not received gives "−" and a downward move.
        string stringValue;
        int movementMul;

        if (received)
        {
            stringValue = NSString.stringWithFormat("+%@", Utils.sharedUtils().formattedNumberStringFromInt(value));
            movementMul = 1;
        }
        else
        {
            stringValue = NSString.stringWithFormat("-%@", Utils.sharedUtils().formattedNumberStringFromInt(value));
            movementMul = -1;
        }

        CCLabelTTF tempLabel = CCLabelTTF.labelWithString(stringValue, "prometheanbe.ttf", MONEY_FONT_SIZE);
        tempLabel.setPosition(_moneyLabel.Position);
        tempLabel.setAnchorPoint(_moneyLabel.AnchorPoint);
        // z 12 draws the popup above the counter and frame.
        base.addChild(tempLabel, 12);

        // Spawn runs the eased 0.4 s move and the 0.9 s fade at the same time, so the text keeps
        // fading after it stops moving.
        tempLabel.runAction(CCSpawn.actions(CCEaseOut.actionWithAction(CCMoveBy.actionWithDuration(0.4f, new CGPoint(0f, 40 * @global.IPTL() * movementMul)), 3.0f),
                                            CCFadeOut.actionWithDuration(0.9f), null));
    }

    public void updateCurrentMoneyWithSound(bool playSound)
    {
        // Raw decimal balance; it is formatted for display and parsed back as the interpolation's
        // start value.
        string finalNumber = NSString.stringWithFormat("%d", Savegame.sharedSavegame().CoinCount);

        // First call creates the label; later calls re-animate the existing one.
        if (_moneyLabel == null)
        {
            _moneyLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromString(finalNumber), new CGSize(162 * @global.IPTL(), 26 * @global.IPTL()), UITextAlignment.Right, UILineBreakMode.WordWrap, "BlairITC-Bold.ttf", 22f * @global.IPTL());
            // Right-edge anchor makes the right-aligned number end at the coin's left edge.
            _moneyLabel.Position = new CGPoint(_coin.Position.x, COUNTER_HEIGHT - @global.MISSION_FONT_OFFSET_Y);
            _moneyLabel.AnchorPoint = new CGPoint(1f, 0.5f);

            // Start and end are both the current balance here, so the first display shows the
            // balance without counting.
            InterpolateNumberLabelAction tempAction = (InterpolateNumberLabelAction)InterpolateNumberLabelAction.actionWithDuration(1f,
                                                                                                                        Utils.sharedUtils().intFromFormattedString(finalNumber),
                                                                                                                        Savegame.sharedSavegame().CoinCount,
                                                                                                                        playSound);
            _moneyLabel.runAction(tempAction);
            base.addChild(_moneyLabel, 8);
        }
        else
        {
            // Cancels any running count so two actions don't write the label; the new one starts
            // from the number currently shown, e.g. 1,200 on screen and 1,700 saved counts up over
            // one second.
            _moneyLabel.stopAllActions();
            InterpolateNumberLabelAction tempAction = (InterpolateNumberLabelAction)InterpolateNumberLabelAction.actionWithDuration(1f,
                                                                                                                        Utils.sharedUtils().intFromFormattedString(_moneyLabel.@string()),
                                                                                                                        Savegame.sharedSavegame().CoinCount,
                                                                                                                        playSound);
            _moneyLabel.runAction(tempAction);
        }
    }

    public void setupCoinCounter()
    {
        // Counter frame is left-anchored 635 scaled units from the right screen edge.
        CGSize winSize = Utils.winSize();

        CCSprite tempLabel = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCointCounter.png");
        tempLabel.AnchorPoint = new CGPoint(0f, 0.5f);
        tempLabel.Position = new CGPoint(winSize.width - 635 * @global.IPTL(), COUNTER_HEIGHT);
        base.addChild(tempLabel, 8);

        _coin = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCoin.png");
        _coin.AnchorPoint = new CGPoint(0f, 0.5f);
        // Coin sits 75% across the counter frame.
        _coin.Position = new CGPoint(tempLabel.Position.x + tempLabel.ContentSize.width * 0.75f, COUNTER_HEIGHT);
        base.addChild(_coin, 8);

        // Creates the balance label silently; it needs _coin to be positioned first.
        updateCurrentMoneyWithSound(false);
    }

    public void forceSelectionOfEquippedSuit()
    {
        // Clears the old highlight, then looks up the saved SuitId; an id with no button falls
        // back to index 0, the first list button.
        if (_selectedSuit != null)
            _selectedSuit.unselect();

        int equippedSuit = Savegame.sharedSavegame().SuitId;
        var index = findButtonIndexForSuitId(equippedSuit);

        _selectedSuit = (SuitListButton)(_scrollList.getButtonAtIndex(index));
        _scrollList.snapToCellItem(_selectedSuit);
        _selectedSuit.select();
        updateButtonText();
    }

    public int findButtonIndexForSuitId(int suitId)
    {

        // Linear search by SuitId over the list's children; returns 0 both when nothing matches
        // and for a match at index 0.
        if (_scrollList.children() != null)
        {
            for (int i = 0; (uint)(i) < _scrollList.children().count(); i++)
            {
                SuitListButton currentButton = (SuitListButton)(_scrollList.getButtonAtIndex(i));

                if ((int)currentButton.SuitId == suitId)
                {
                    return i;   //Found it!
                }
            }
        }
        return 0;
    }

    public void setupMenu()
    {
        CGSize winSize = Utils.winSize();

        // Must run before the menu items are built below.
        setupMenuWithPod(true, true, true);

        _menu = CCMenu.menuWithItems(null);
        _menu.Position = CGPoint.Zero;
        _menu.AnchorPoint = CGPoint.Zero;

        CGSize buttonSize = new CGSize(402 * @global.IPTL(), 66 * @global.IPTL());
        // Menu input stays off until transitionEnded.
        _menu.setIsTouchEnabled(false);

        // Placeholder text; the forceSelectionOfEquippedSuit call at the end of this method
        // replaces it through updateButtonText.
        _buttonText = CCLabelTTF.labelWithString("BUY", "prometheanbe.ttf", 39 * @global.IPTL());
        // default buy
        _buttonText.Color = new ccColor3B(243, 109, 0);

        CGPoint genericButtonPos = new CGPoint(winSize.width - 309 * @global.IPTL(), winSize.height * 0.5f - 316 * @global.IPTL());
        CGPoint genericButtonOffset = CGPoint.Zero;

        MonstersGenericButton startButton = (MonstersGenericButton)MonstersGenericButton.genericButtonWithTopContent(_buttonText);
        startButton.setupPosition(new CGPoint(genericButtonPos.x, genericButtonPos.y), genericButtonOffset, this, _menu, buttonSize, 10);
        // Shrinks the label to fit the button width minus 160 scaled units, then shifts it 20
        // units left.
        Utils.FitTextToWidth(startButton.TopContent, buttonSize.width - 160 * @global.IPTL());

        startButton.TopContent.Position = new CGPoint(startButton.TopContent.Position.x - 20 * @global.IPTL(), startButton.TopContent.Position.y);

        startButton.MenuItem.DrawArea = @global.DRAW_AREAS;
        // Pressing the action button calls buttonPressed on this menu.
        startButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("buttonPressed"), this);
        
        buttonSize = new CGSize(280 * @global.IPTL(), 88 * @global.IPTL());
        // Back button is placed near the bottom-left corner, at 8, 17 scaled units.
        genericButtonPos = new CGPoint(8 * @global.IPTL(), 17 * @global.IPTL());
        
        MonstersGenericButton crossBtn = (MonstersGenericButton)MonstersGenericButton.genericButtonWithIconFrameName("GenericBack.png");
        crossBtn.setupPosition(new CGPoint(genericButtonPos.x, genericButtonPos.y), genericButtonOffset, this, _menu, buttonSize, 10);

        crossBtn.MenuItem.DrawArea = @global.DRAW_AREAS;
        crossBtn.ClickInvocation = Utils.createInvocationforSelector(new SEL("backPressed:"), this);

        base.addChild(_menu);

        // Needs _scrollList and _buttonText, so it has to come after both are built.
        forceSelectionOfEquippedSuit();
    }

    public override void addTopCover(CCSprite coverTop)
    {
        base.addChild(coverTop, 7);
    }

    public override void addBottomCover(CCSprite coverBottom)
    {
        base.addChild(coverBottom, 7);
    }

    public void listScrolledWithDrag()
    {
        // A negative progress means the list had too few items to scroll, and the scroller stays
        // put.
        float scrollProgress = _scrollList.CurrentScrollProgress;

        if (scrollProgress < 0f)
        {
            // Means there were not enought objects to be shown
            return;
        }

        scrollProgress = StdC.clampf(scrollProgress, 0f, 1f);

        // Travel range is scaled bar height minus scroller height; e.g. bar 300, scale 1, scroller
        // 40 gives 260, so progress 0.5 puts the scroller top 130 below the bar top.
        float totalLimit = _scrollBar.ContentSize.height * _scrollBar.ScaleY - _scroller.ContentSize.height;
        float finalMovement = totalLimit * scrollProgress;

        _scroller.Position = new CGPoint(_scroller.Position.x, _scrollBar.Position.y + _scrollBar.ContentSize.height * _scrollBar.ScaleY * 0.5f - finalMovement);
    }

    public override void onEnter()
    {
        // Hides the figure, shows the balance at once without counting, and registers the hardware
        // back handler only while menu touch is enabled.
        base.onEnter();

        if (_menuGuy != null)
            _menuGuy.setVisible(false);

        _moneyLabel.setString(Utils.sharedUtils().formattedNumberStringFromInt(Savegame.sharedSavegame().CoinCount));

        BackCallbackManager.sharedManager().addCallback(this, new SEL("backButtonPressed"), () => _menu.IsTouchEnabled);
    }

    public override void transitionEnded()
    {
        // Reselects the equipped suit, starts the looping sound, re-animates the balance, then
        // opens input on the menu and list.
        forceSelectionOfEquippedSuit();

        playLoop();

        updateCurrentMoneyWithSound(false);

        _menu.setIsTouchEnabled(true);
        _scrollList.setIsTouchEnabled(true);
    }

    public override void onExit()
    {
        // Fades the loop out, then notifies the saved suit so a suit only previewed via
        // changeMenuGuyTexture is replaced by the equipped one.
        stopLoop();
		
		Utils.notifySuitSelection((SuitId)Savegame.sharedSavegame().SuitId); // Resets the selected suit.
        base.onExit();
    }

    public void changeMenuStateTo(MenuGuyState state)
    {
        // Appearing plays the birth animation and morph sound; Idle restores the base position and
        // plays the idle loop; EquipingSuit raises the figure 20 scaled units and plays the
        // warp-out sound with the disintegrate animation.
        _state = state;

        switch (_state)
        {
            case MenuGuyState.kMainMenuGuyAppearing:
                _menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("birth.renretix")));
                SoundUtils.sharedSoundUtils().playEffect("morph");
                break;

            case MenuGuyState.kMainMenuGuyIdle:
                _menuGuy.Position = _menuGuyPosition;

                _menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("idleMainMenu.renretix")));

                break;
            case MenuGuyState.kMainMenuGuyEquipingSuit:

                _menuGuy.Position = new CGPoint(_menuGuyPosition.x, _menuGuyPosition.y + 20 * @global.IPTL());

				SoundUtils.sharedSoundUtils().playEffect("warpOut");
				
                _menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("desintegrate.renretix")));
                break;
        }
    }

    public override void playAnimations()
    {
        // Creates the figure on first use and starts it in the appearing state.
        if (_menuGuy == null)
        {
            createPlayer();
        }

        _menuGuy.setVisible(true);
        changeMenuStateTo(MenuGuyState.kMainMenuGuyAppearing);
    }

    public override void renretixAnimationEnded(RENRETIXAnimationNode node)
    {
        // Reacts only to the figure's own animation; appearing moves on to idle, and equipping
        // restores the position and appears again, while idle has no follow-up.
        if (node == _menuGuy)
        {
            switch (_state)
            {
                case MenuGuyState.kMainMenuGuyAppearing:
                    changeMenuStateTo(MenuGuyState.kMainMenuGuyIdle);
                    break;

                case MenuGuyState.kMainMenuGuyEquipingSuit:
                    _menuGuy.Position = _menuGuyPosition;
                    changeMenuStateTo(MenuGuyState.kMainMenuGuyAppearing);
                    break;
            }
        }
    }

    public void suitButtonPressed(SuitListButton button)
    {
        // Moves the highlight to the pressed button and refreshes the action button's label and
        // state.
        _selectedSuit.unselect();
        _selectedSuit = button;
        _selectedSuit.select();

        updateButtonText();
    }

    public void changeMenuGuyTexture()
    {
        // Shows the selected suit on the figure without saving it.
        Utils.notifySuitSelection(_selectedSuit.SuitId);
    }

    public override void backPressed(object sender)
    {
        // Input is disabled first so no presses land during the transition, and the back-callback
        // condition turns false at the same time.
        _menu.setIsTouchEnabled(false);
        _scrollList.setIsTouchEnabled(false);

        SoundUtils.sharedSoundUtils().playEffect("clickOut");
        Manager.sharedManager().MenuMaster.switchToShopMenuWithOrientation(MenuMovementOrientation.kMenuMovementTopToBottom);
    }

    public void buttonPressed(object sender)
    {
        
        // Trial mode shows a promotional screen at z 9999 and returns before any buy or equip.
        if(Utils.IsTrialMode)
        {
            SoundUtils.sharedSoundUtils().playEffect("clickIn");
            string promo = "Shop";
            LitePromotinalScreen promoScreen = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown(promo, false);
            this.addChild(promoScreen, 9999);
            return;
        }

        SoundUtils.sharedSoundUtils().playEffect("clickIn");
        if (_buttonState == SuitMenuButtonState.kSuitButtonBuy)
        {
            // Buy passes the selected suit's cost and button to the purchase helper.
            PurchaseHelper.sharedPurchaseHelper().purchaseProduct("", _selectedSuit.Cost, _selectedSuit, true);
        }
        else
        {
            // The equipped button is looked up before SuitId changes, so it is the previously
            // equipped one; if it is the same suit, both lookups return the same button.
            var equippedSuitIndex = findButtonIndexForSuitId(Savegame.sharedSavegame().SuitId);

            SuitListButton equippedSuit = (SuitListButton)(_scrollList.getButtonAtIndex(equippedSuitIndex));
            Savegame.sharedSavegame().SuitId = (int)_selectedSuit.SuitId;
            Utils.notifySuitSelection(_selectedSuit.SuitId);

            var selectedSuitIndex = findButtonIndexForSuitId(Savegame.sharedSavegame().SuitId);
            SuitListButton newSuit = (SuitListButton)(_scrollList.getButtonAtIndex(selectedSuitIndex));
            // Both buttons refresh their display, then the savegame is written.
            newSuit.updateState();
            equippedSuit.updateState();

            Savegame.sharedSavegame().writeSavegameInfo();
        }
    }

    //SOUND
    public void stopLoop()
    {
        // Zero means no loop was started; otherwise the loop fades to silence over 0.3 s and the
        // stored id is kept.
        if (_loopSoundId != 0)
        {
            SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0f, _loopSoundId, 0.3f);
        }
    }

    public void playLoop()
    {
        // Plays "cloneLoop" at full volume with looping on and keeps its id for stopLoop.
        _loopSoundId = SoundUtils.sharedSoundUtils().playEffect("cloneLoop", 1f, true);
    }

    public static SuitMenu node()
    {
        // Allocates and runs init.
        return (SuitMenu)((new SuitMenu()).init());
    }
}
