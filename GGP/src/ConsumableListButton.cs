/*
 * A list row for one consumable that lays out its name, icon, price, stock, level and an
 * equip/unequip button, and tracks in _added whether the consumable is currently equipped.
 * initWithConsumable stores the consumable, builds the row and subscribes to two notifications:
 * consumableAnimEnded drops a stored animation icon, and consumableReturned for this consumable
 * clears _added. buttonPressed is the main path: in trial mode it shows a promotion; when already
 * added it posts a removal; otherwise it either selects the consumable from stock or starts a
 * purchase. Every path that changes data ends in updateState, which rebuilds the stock label and
 * refreshes the level text and button text from the shared _consumable and _added.
 */
using System;


public class ConsumableListButton : ListButton, PurchaseDelegate
{
    protected Consumable _consumable;
    /// <summary>
    /// True after a selection was posted; switches the button text to the unequip string and is
    /// cleared only by consumableRemoved.
    /// </summary>
    protected bool _added;
    protected object _delegate;

    protected CCLabelTTF _title;
    protected CCLabelTTF _stockLabel;
    protected CCLabelTTF _levelLabel;
    /// <summary>
    /// Icon handed over by storeAnimatedIcon and retained; it is non-null only until animationEnded
    /// removes and releases it.
    /// </summary>
    protected CCSprite _movableConsumableIcon;
    protected HexagonGenericButton _button;

    public Consumable Consumable
    { get { return consumable(); } set { setConsumable(value); } }

    public Consumable consumable()
    { return _consumable; }
    public void setConsumable(Consumable consumable)
    { _consumable = consumable; }

    public object Delegate
    { get { return _delegate; } set { setDelegate(value); } }

    public object @delegate() 
    { return _delegate; }
    public void setDelegate(object @delegate) 
    { _delegate = @delegate; }

    /// <summary>
    /// _consumable is assigned before initWithSize is called, so setupButton, which reads it, finds
    /// it set if that call runs it. The method returns this even when initWithSize returns null.
    /// </summary>
    public virtual object initWithConsumable(Consumable c, CGSize size)
    {
        _consumable = c;

        if (null != initWithSize(size))
        {
            _added = false;

            // A null object means the notification arrives from any sender, so every row receives
            // it and animationEnded must ignore it when no icon is stored.
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("animationEnded"), "consumableAnimEnded", null);
            // Passing _consumable as the object filters the notification, so only a return of this
            // row's own consumable clears _added.
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("consumableRemoved"), "consumableReturned", _consumable);

            // Moves the right side bar 10 scaled units further right than its current position.
            updateSideBarR(NSObject.ccpAdd(this._sideBarR.Position, new CGPoint(10 * @global.IPTL(), 0)));
        }

        return this;
    }

    public override void dealloc()
    {
        // Unregisters both observers added in initWithConsumable before the base teardown, so no
        // notification is delivered to a freed row.
        NSNotificationCenter.defaultCenter().removeObserver(this);
        base.dealloc();
    }

    /// <summary>
    /// Reached from the consumableReturned notification and directly from buttonPressed with null;
    /// the argument is never read.
    /// </summary>
    public void consumableRemoved(NSNotification notification)
    {
        _added = false;
        updateState();
    }

    public override void setupButton()
    { setupButtonForConsumable(_consumable); }

    /// <summary>
    /// Converts the row position to world space, subtracts half the content size to reach the
    /// lower-left corner, then adds a fixed scaled offset. For example, with scale 1, a 600x200 row
    /// at world (300,100) gives (300-300+20, 100-100+112) = (20,112).
    /// </summary>
    public override CGPoint iconWorldPosition()
    {
        CGPoint pos = this.Parent.convertToWorldSpace(Position);
        pos = ccpSub(pos, new CGPoint(ContentSize.width * 0.5f, ContentSize.height * 0.5f));
        pos = ccpAdd(pos, new CGPoint(20 * global.IPTL(), 112 * global.IPTL()));
        return pos;
    }

    /// <summary>
    /// Unlike consumableRemoved, this only refreshes the labels and leaves _added unchanged.
    /// </summary>
    public void removedConsumable()
    { updateState(); }

    /// <summary>
    /// Horizontal gap, 5 scaled units, between a caption label and the value label placed after it.
    /// </summary>
    private static float SPACE_BETWEEN_LABELS { get { return 5 * @global.IPTL(); } }

    /// <summary>
    /// The label is removed and created anew on every call rather than having its text changed. It
    /// is placed after _title, its x is the title's x plus the title's width plus the gap, and it
    /// sits 2 units higher, so _title must exist first.
    /// </summary>
    public virtual void setupStockValueLabel()
    {
        if(null != _stockLabel)
        {
            removeChild(_stockLabel,true);
            _stockLabel = null;
        }

        _stockLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromInt(_consumable.Stock),
                                                 "BlairITC-Bold.ttf", 
                                                 20 * @global.IPTL());
        _stockLabel.Position = new CGPoint(_title.Position.x + _title.ContentSize.width + SPACE_BETWEEN_LABELS, 
                                           _title.Position.y + 2 * @global.IPTL());
        _stockLabel.AnchorPoint = new CGPoint(0,1);
        addChild(_stockLabel);
    }
    
    public void updateLevelValueLabel()
    {
        if(null != _levelLabel)
        { 
            // Does nothing until setupButtonForConsumable has created _levelLabel.
            _levelLabel.setString( NSString.stringWithFormat("%@", Consumable.textForConsumableLevel(_consumable)) );
        }
    }
    
    public void updateButtonText()
    {
        // The text depends only on _added: the unequip string while added, the equip string
        // otherwise, refitted with the same width argument in both cases.
        if (_added)
        {
            _button.setString(@global.GET_TEXT("consumables_unequip"));
            Utils.FitTextWidth(_button, 20 * @global.IPTL());
        }
        else
        {
            _button.setString(@global.GET_TEXT("suitMenu_equip"));
            Utils.FitTextWidth(_button, 20 * @global.IPTL());
        }
    }

    /// <summary>
    /// Scaled inset of 20 units, used for the name's top margin, the button's right and bottom
    /// margins, and the description offset.
    /// </summary>
    private static float TOP_PADDING { get { return 20 * @global.IPTL(); } }


    /// <summary>
    /// Creation order matters: _button must exist before _title and levelTitle, which are
    /// positioned from it; _title must exist before setupStockValueLabel; levelTitle must exist
    /// before _levelLabel; and tip must exist before the description and the icon, which align to
    /// its position.
    /// </summary>
    public virtual void setupButtonForConsumable(Consumable c)
    {
        float verticalAnchor = 0.5f;
        float textOffsetY = 30 * @global.IPTL();

        CCLabelTTF tip = CCLabelTTF.labelWithString(@global.GET_TEXT(c.nameText()),
                                                    new CGSize(450 * @global.IPTL(),26 * @global.IPTL()), 
                                                    UITextAlignment.UITextAlignmentLeft, UILineBreakMode.UILineBreakModeWordWrap, 
                                                    "BlairITC-Bold.ttf", 24 * @global.IPTL());
        tip.AnchorPoint = CGPoint.Zero;
        tip.Color = @global.TEXT_YELLOW_COLOR;
        // The name sits half its height plus the padding below the top. For example, with scale 1,
        // a 200-high row and a 26-high label give y = 200 - (13 + 20) = 167.
        tip.Position = new CGPoint(122 * @global.IPTL(), ContentSize.height - (tip.ContentSize.height * verticalAnchor + TOP_PADDING));
        addChild(tip);
        
        CGSize buttonSize = new CGSize(175 * @global.IPTL(), 70 * @global.IPTL());
        
        CCMenu menu = CCMenu.menuWithItems(null);
        menu.Position = CGPoint.Zero;
        menu.AnchorPoint = CGPoint.Zero;
        addChild(menu);
        
        _button = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText(@global.GET_TEXT("suitMenu_equip"),(int)(30*@global.IPTL()));
        // With anchor (1,1) the point is the button's top-right corner. At scale 1 on a 600-wide
        // row that is (580, 90), so a 70-high button spans y 20 to 90, one padding unit above the
        // bottom.
        _button.setupPosition(new CGPoint(ContentSize.width - TOP_PADDING,buttonSize.height + TOP_PADDING),
                              new CGPoint(1,1), this, menu, buttonSize,
                              6);
        _button.MenuItem.DrawArea = @global.DRAW_AREAS;
        
        _title = CCLabelTTF.labelWithString(@global.GET_TEXT("consumablesMenu_stock"),
                                                "BlairITC-Bold.ttf", 
                                                18 * @global.IPTL());
        // The stock caption hangs from a point 10% of the button height below the button's
        // position y.
        _title.Position = new CGPoint(37 * @global.IPTL(), _button.Position.y - _button.ContentSize.height * 0.1f );
        _title.Color = @global.TEXT_YELLOW_COLOR;
        _title.AnchorPoint = new CGPoint(0,1);
        addChild(_title);
        
        setupStockValueLabel();
        
        CCLabelTTF description = CCLabelTTF.labelWithString(_consumable.genericDescriptionText(),
                                                            new CGSize(ContentSize.width * 0.64f, 120 * @global.IPTL()),
                                                            UITextAlignment.UITextAlignmentLeft, UILineBreakMode.UILineBreakModeWordWrap, 
                                                            "BlairITC-Bold.ttf", (NSObject.CurrentLanguage=="en"?21:18) * @global.IPTL());
        // Starts 10 scaled units above the name's y, because the 20-unit padding is subtracted and
        // the 30-unit offset is added.
        description.Position = new CGPoint(tip.Position.x, tip.Position.y - TOP_PADDING + textOffsetY);
        description.AnchorPoint = new CGPoint(0,1);
        addChild(description); 
        
        CCSprite bg = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuUpgradesBackground.png");
        addChild(bg);

        CCSprite icon = CCSprite.spriteWithSpriteFrameName(c.IconName);
        addChild(icon);
        icon.AnchorPoint = new CGPoint(0.5f,1);
        // A centre x of 15 plus half the icon width puts the icon's left edge at 15; its top
        // aligns with the name's y. The background takes the same anchor and position so it lines
        // up behind the icon.
        icon.Position = new CGPoint(15 * @global.IPTL() + icon.ContentSize.width * 0.5f, tip.Position.y);
        bg.AnchorPoint = new CGPoint(0.5f,1);
        bg.Position = icon.Position;
        
        CCSprite coinSymbol = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCoin.png");
        coinSymbol.AnchorPoint = new CGPoint(0,1);
        coinSymbol.Position = new CGPoint(ContentSize.width - 76 * @global.IPTL(), ContentSize.height - 40 * @global.IPTL());
        addChild(coinSymbol);
        
        CCLabelTTF coinLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromInt(c.price()),
                                                          "BlairITC-Bold.ttf", 
                                                          24 * @global.IPTL());
        // Right-aligned 3 units left of the coin symbol and vertically centred on it, then shifted
        // down by MISSION_FONT_OFFSET_Y.
        coinLabel.Position = new CGPoint(coinSymbol.Position.x - 3 * @global.IPTL(), coinSymbol.Position.y - coinSymbol.ContentSize.height * 0.5f - global.MISSION_FONT_OFFSET_Y);
        coinLabel.AnchorPoint = new CGPoint(1, 0.5f);
        addChild(coinLabel);
        

        CCLabelTTF levelTitle = CCLabelTTF.labelWithString(@global.GET_TEXT("consumablesMenu_level"),
                                            "BlairITC-Bold.ttf", 
                                            18 * @global.IPTL());
        // Bottom-anchored at 95% of the button height below the button's position, which puts it
        // near the button's lower edge.
        levelTitle.Position = new CGPoint(_title.Position.x, _button.Position.y - _button.ContentSize.height * 0.95f );
        levelTitle.Color = @global.TEXT_YELLOW_COLOR;
        levelTitle.AnchorPoint = new CGPoint(0,0);
        addChild(levelTitle);
        
        _levelLabel = CCLabelTTF.labelWithString( NSString.stringWithFormat("%@", Consumable.textForConsumableLevel(_consumable)),
                                        "BlairITC-Bold.ttf", 
                                        18 * @global.IPTL());
        _levelLabel.Position = new CGPoint(levelTitle.Position.x + levelTitle.ContentSize.width + SPACE_BETWEEN_LABELS, levelTitle.Position.y );
        _levelLabel.AnchorPoint = new CGPoint(0,0);
        addChild(_levelLabel);
    }

    /// <summary>
    /// Runs after every state change: it rebuilds the stock label from the current stock, then
    /// refreshes the level text and the equip/unequip text.
    /// </summary>
    public override void updateState()
    {
        setupStockValueLabel();
        updateLevelValueLabel();
        updateButtonText();
    }

    public void notifyConsumableSelection()
    {
        // _added is set before posting, so listeners that inspect this row already see it as
        // equipped.
        _added = true;
        
        // The userInfo entry "consumable" holds this row, not the Consumable object.
        NSDictionary userInfo = NSDictionary.dictionaryWithObject(this, "consumable");
        NSNotificationCenter.defaultCenter().postNotificationName("consumableSelected", null, userInfo);
    }
    
    public void buyConsumable(Object sender)
    {
        // Passes an empty product identifier and the consumable's Cost, with this row as the
        // PurchaseDelegate.
        PurchaseHelper.sharedPurchaseHelper().purchaseProduct(@"",_consumable.Cost,this);
    }

    public bool hasStock()
    { return _consumable.hasStock(); }

    public override void buttonPressed(Object sender)
    {
        // Trial mode only plays a sound and adds the promotion screen to the grandparent at z
        // 9999; selection state is not touched.
        if(Utils.IsTrialMode)
        {
            SoundUtils.sharedSoundUtils().playEffect("clickIn");

            LitePromotinalScreen promo = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
            Parent.Parent.addChild(promo, 9999);

            return;
        }

        if (_added)
        {
            SoundUtils.sharedSoundUtils().playEffect("click");

            // With a pending animation icon the removal is completed here: _added is cleared, the
            // icon is dropped and the row is unselected. Without one, _added stays true until a
            // consumableReturned notification arrives.
            if (null != _movableConsumableIcon)
            {
                consumableRemoved(null);
                animationEnded(null);
                unselected();
            }

            NSDictionary userInfo = NSDictionary.dictionaryWithObject(this, "consumableListButton");
            NSNotificationCenter.defaultCenter().postNotificationName("consumableRemoveFromList", null, userInfo);

            updateState();
            return;
        }

        // Assumes the active menu is a ConsumablesMenu; the as cast would yield null otherwise and
        // the call would throw.
        if (!(Manager.sharedManager().MenuMaster.ActiveMenu as ConsumablesMenu).canSelectConsumables())
        {
            if ((Manager.sharedManager().MenuMaster.ActiveMenu as ConsumablesMenu).existsSlotToUnlock())
            {
                (Manager.sharedManager().MenuMaster.ActiveMenu as ConsumablesMenu).askForUnlock();
            }
            else
            {
                updateState();   
            }

            return;
        }

        SoundUtils.sharedSoundUtils().playEffect("click");

        // With stock, the stock decrease is delayed and the selection is posted at once. Without
        // stock, a purchase is started and _added stays false for now.
        if(hasStock())
        {
            _consumable.delayedDecreaseStock();
            notifyConsumableSelection();
        }
        else
        {
            buyConsumable(null);
        }
        
        updateState();   
    }

    public void getContent()
    {
        // As a PurchaseDelegate member it marks and posts the selection just as a stocked press
        // does, but without decreasing stock.
        notifyConsumableSelection();
	}
    
    public bool canMakePayment()
    {
        int money = (Manager.sharedManager().MenuMaster.ActiveMenu as ConsumablesMenu).getCurrentMoney();
        // True only when money remains above zero after paying Cost; for example, 100 money
        // against a Cost of 100 gives 0, so the result is false.
        return (money - _consumable.Cost) > 0;
    }
    
    public override void setIsEnabled(bool enabled)
    {
        base.setIsEnabled(enabled);
        // After the base call, an added row is put back into its selected look.
        if(_added) 
        { selected(); }
    }
    
		
	public void storeAnimatedIcon(CCSprite icon)
	{
        // Retained so the icon survives until animationEnded removes and releases it.
        _movableConsumableIcon = icon.retain<CCSprite>();
	}
	
	public void animationEnded(NSNotification notification)
	{
        // Every list button receives this notification; those without a stored icon have nothing to do.
        if (null == _movableConsumableIcon)
        { return; }
        _movableConsumableIcon.removeFromParentAndCleanup(true);
        // Releasing also nulls the field, so later consumableAnimEnded notifications return early.
        @global.SAFE_RELEASE_VAR(ref _movableConsumableIcon);
	}
}
