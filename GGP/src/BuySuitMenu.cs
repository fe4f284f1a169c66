/// <summary>
/// Builds a cocos2d suit picker. It has previous and next arrows, a buy button with a coin price,
/// and a lock sprite that slides in from the left while the selected suit is not purchased. All
/// state lives in the Savegame singleton: the arrows cycle its SuitId through 0–7 and call
/// selectSuitWithId. The refresh methods read the saved purchase flag to show or hide the buy
/// controls and to move the lock. buyCurrentSuit hands the price to PurchaseHelper with this menu
/// as delegate. getContent marks the suit as purchased, saves, and refreshes. The node hides the
/// lock on onEnter and onExit, and shows it again only in notifyEnterTransitionEnded.
/// </summary>
public class BuySuitMenu : CCNode, PurchaseDelegate
{

	// MARK:members

	protected CCSprite _disabled = null;
	/// <summary>
	/// Off-screen start of the lock. Its x is minus its own width and its anchor is the right edge,
	/// so the sprite is fully left of the screen. Its y is 60% of the window height.
	/// </summary>
	protected CGPoint _disabledInitPos;
	/// <summary>
	/// On-screen end of the lock. Its x is the lock's right edge, clamped in createMenu to at most
	/// the sprite width.
	/// </summary>
	protected CGPoint _disabledEndPos;

	protected CCMenuItem _buyButton = null;
	protected CCLabelTTF _buyLabel = null;
	protected CCSprite _priceImage = null;
	protected CCLabelTTF _priceLabel = null;
	protected CCSprite _priceCoin = null;

	// MARK:methods

	public override object init()
	{
		base.init();
		if (this != null)
		{
			this.createMenu();
		}

		return this;
	}

	/// <summary>
	/// Changes only the y of both stored points, not the sprite's current position. The new height
	/// takes effect on the next slide or in notifyEnterTransitionEnded. init calls createMenu,
	/// which assigns both points, so call this after init or the value is overwritten.
	/// </summary>
	public void setDisabledHeight(float height)
	{
		_disabledEndPos.y = height;
		_disabledInitPos.y = height;
	}

	public void createMenu()
	{
		CGSize cloneMenuButtonSize = new CGSize(150 * @global.IPTL(), 41 * @global.IPTL());

		// On windows whose dimension ratio exceeds 1.5, the whole picker moves right by 5% of the
		// window width. Otherwise there is no shift.
		float marginDiff = (Utils.winDimensionRatio() > 1.5f) ? Utils.winSize().width * 0.05f : 0;

		// Buy
		var frame = CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectFrame.png");
		frame.AnchorPoint = CGPoint.Zero;
		frame.Position = new CGPoint(90 * @global.IPTL() + marginDiff, 90 * @global.IPTL());
		addChild(frame, 0);

		var upperFrame = CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectButtonFrame.png");
		// Anchored at its right-middle on the frame's left edge, so this arrow frame sits just
		// outside the frame at half its height.
		upperFrame.AnchorPoint = new CGPoint(1, 0.5f);
		upperFrame.Position = new CGPoint(frame.Position.x, frame.Position.y + frame.ContentSize.height * 0.5f);
		addChild(upperFrame, 0);

		var upperFrame2 = CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectButtonFrame.png");
		// Mirrored copy anchored at its left-middle on the frame's right edge.
		upperFrame2.AnchorPoint = new CGPoint(0, 0.5f);
		upperFrame2.FlipX = true;
		upperFrame2.Position = new CGPoint(frame.Position.x + frame.ContentSize.width, frame.Position.y + frame.ContentSize.height * 0.5f);
		addChild(upperFrame2, 0);

		var menuTitle = CCLabelTTF.labelWithString(@global.GET_TEXT("mainMenu_changeClone"), cloneMenuButtonSize, UITextAlignment.Center, UILineBreakMode.WordWrap, "BlairITC-Bold.ttf", 16 * @global.IPTL());
		menuTitle.AnchorPoint = new CGPoint(0.5f, 0.5f);
		// Centred on the frame, then lowered by MISSION_FONT_OFFSET_Y. The buy label later reuses
		// this position.
		menuTitle.Position = new CGPoint(frame.Position.x + frame.ContentSize.width * 0.5f, frame.Position.y + frame.ContentSize.height * 0.5f - @global.MISSION_FONT_OFFSET_Y);
		addChild(menuTitle, 0);

		CCMenu menu = CCMenu.menuWithItems(null);
		// At the origin, so menu items share the node coordinates of the sprites added directly.
		menu.Position = CGPoint.Zero;
		menu.AnchorPoint = CGPoint.Zero;

		// Previous button
		var previousItem = CCMenuItemSprite.itemFromNormalSprite(CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectButton.png"), CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectButtonHL.png"), null, this, new SEL("selectPreviousSuit"));
		previousItem.setAnchorPoint(new CGPoint(1, 0.5f));
		previousItem.setPosition(upperFrame.Position);
		menu.addChild(previousItem, 0);

		// Buy button
		_buyButton = CCMenuItemSprite.itemFromNormalSprite(CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectFrame_Buy.png"), CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectFrame_BuyHL.png"), this, new SEL("buyCurrentSuit"));
		// Same position and zero anchor as the frame, so the buy button covers the frame. Its
		// z-order of 1 keeps it above the arrows.
		_buyButton.setPosition(frame.Position);
		_buyButton.setAnchorPoint(CGPoint.Zero);
		menu.addChild(_buyButton, 1);

		// Initial visibility comes from the saved suit. refreshSuitMenu applies the same rule
		// whenever the selection or purchase state changes.
		int suitId = Savegame.sharedSavegame().SuitId;
		bool isPurchased = Savegame.sharedSavegame().isSuitIdPurchased(suitId);

		_buyButton.setIsEnabled(!isPurchased);
		_buyButton.setVisible(!isPurchased);

		_buyLabel = CCLabelTTF.labelWithString(@global.GET_TEXT("consumablesMenu_buy"), "BlairITC-Bold.ttf", 24 * @global.IPTL());
		_buyLabel.Position = menuTitle.Position;
		_buyLabel.Color = new ccColor3B(243, 109, 0);
		addChild(_buyLabel, 1);
		_buyLabel.setVisible(!isPurchased);

		_priceImage = CCSprite.spriteWithSpriteFrameName("MainMenuCharacterPriceFrame.png");
		// The y is the button's bottom plus 0.32 of the price frame's height, and the anchor is
		// the top-centre. About two thirds of the frame therefore hangs below the button.
		_priceImage.Position = new CGPoint(_buyButton.Position.x + _buyButton.ContentSize.width * 0.5f, _buyButton.Position.y + _priceImage.ContentSize.height * 0.32f);
		_priceImage.AnchorPoint = new CGPoint(0.5f, 1f);
		addChild(_priceImage, 1);
		_priceImage.setVisible(!isPurchased);

		_priceCoin = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCoin.png");
		// Right-anchored near the price frame's right edge, inset by the coin width plus 3 units.
		// It sits 4 units above the frame's vertical middle, which is its top y minus half its
		// height.
		_priceCoin.Position = new CGPoint(_priceImage.Position.x + _priceImage.ContentSize.width * 0.5f - _priceCoin.ContentSize.width - 3 * @global.IPTL(), 
		                                  _priceImage.Position.y - _priceImage.ContentSize.height * 0.5f + 4 * @global.IPTL());
		_priceCoin.AnchorPoint = new CGPoint(1f, 0.5f);
		addChild(_priceCoin, 1);
		_priceCoin.setVisible(!isPurchased);

		var suitConfig = Savegame.sharedSavegame().getSuitConfigForId(Savegame.sharedSavegame().suitId());

		_priceLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromInt(suitConfig.objectForKey("cost").intValue()), "BlairITC-Bold.ttf", 20 * @global.IPTL());
		// Right-anchored one coin width left of the coin, so longer numbers grow leftward.
		_priceLabel.Position = new CGPoint(_priceCoin.Position.x - _priceCoin.ContentSize.width, _priceCoin.Position.y - 2 * @global.IPTL());
		_priceLabel.AnchorPoint = new CGPoint(1, 0.5f);
		_priceLabel.Color = new ccColor3B(255, 255, 255);
		addChild(_priceLabel, 1);
		_priceLabel.setVisible(!isPurchased);

		// Next button
		var nBtOn = CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectButton.png");
		nBtOn.FlipX = true;
		// The normal and highlighted sprites get different offsets inside the item, so the arrow
		// shifts when pressed.
		nBtOn.Position = new CGPoint((0 + 5) * @global.IPTL(), 0 * @global.IPTL());
		var nBtOff = CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelectButtonHL.png");
		nBtOff.FlipX = true;
		nBtOff.Position = new CGPoint((0 - 0) * @global.IPTL(), (0 - 9) * @global.IPTL());
		var nextItem = CCMenuItemSprite.itemFromNormalSprite(nBtOn, nBtOff, null, this, new SEL("selectNextSuit"));
		nextItem.setAnchorPoint(new CGPoint(0, 0.5f));
		nextItem.setPosition(upperFrame2.Position);
		menu.addChild(nextItem, 0);

		addChild(menu, 0);

		// disabled symbols

		_disabled = CCSprite.spriteWithSpriteFrameName("MainMenuCharacterSelect_Lock.png");

		_disabledInitPos = new CGPoint(-_disabled.ContentSize.width, Utils.winSize().height * 0.6f);
		// The slide distance is the menu width plus the wide-screen margin, but never more than
		// the lock width. With an 800-wide lock, IPTL of 1 and a margin of 40, that gives 220.
		float disabledWidth = 180 * @global.IPTL() /* menu item select width */ + marginDiff;
		if (disabledWidth > _disabled.ContentSize.width)
			disabledWidth = _disabled.ContentSize.width;
		_disabledEndPos = new CGPoint(disabledWidth, Utils.winSize().height * 0.6f);
		_disabled.AnchorPoint = new CGPoint(1, 0.5f);
		_disabled.Position = _disabledInitPos;

		addChild(_disabled, 1);
	}

	/// <summary>
	/// Ids wrap from 7 to 0. The lock is sent back out first; if the new suit is locked,
	/// refreshSuitMenu then queues its return.
	/// </summary>
	public void selectNextSuit()
	{
		SoundUtils.sharedSoundUtils().playEffect("click");

		var suitId = Savegame.sharedSavegame().SuitId;
		var nextSuitId = suitId + 1;
		if (nextSuitId >= 8) // Don't break the game
			nextSuitId = 0;

		deactivateSymbol();
		selectSuitWithId(nextSuitId);
	}

	/// <summary>
	/// Ids wrap from 0 to 7, mirroring selectNextSuit.
	/// </summary>
	public void selectPreviousSuit()
	{
		SoundUtils.sharedSoundUtils().playEffect("click");

		var suitId = Savegame.sharedSavegame().SuitId;
		var previousSuitId = suitId - 1;
		if (previousSuitId < 0) // Don't break the game
			previousSuitId = 7;

		deactivateSymbol();
		selectSuitWithId(previousSuitId);
	}

	public void updateCost()
	{
		var suitConfig = Savegame.sharedSavegame().getSuitConfigForId(Savegame.sharedSavegame().suitId());

		_priceLabel.setString(Utils.sharedUtils().formattedNumberStringFromInt(suitConfig.objectForKey("cost").intValue()));
	}

	/// <summary>
	/// In trial mode a promotional screen is added to the parent at z-order 9999 and nothing is
	/// bought. If the suit has no config, the tap does nothing.
	/// </summary>
	public void buyCurrentSuit()
	{
		if (Utils.IsTrialMode)
		{
			SoundUtils.sharedSoundUtils().playEffect("clickIn");
			var ps = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
			Parent.addChild(ps, 9999);
			return;
		}

        var suitId = Savegame.sharedSavegame().suitId();
		var suitConfig = Savegame.sharedSavegame().getSuitConfigForId(suitId);

		if (suitConfig != null)
		{
			var price = suitConfig.objectForKey("cost").intValue();
			PurchaseHelper.sharedPurchaseHelper().purchaseProduct(
				"", price, this, true);
		}
	}

	/// <summary>
	/// Posts the suit's own notification and a BUY_CLONE notification carrying the cost. It then
	/// sets and saves the purchased flag. The refresh hides the buy controls and slides the lock
	/// out.
	/// </summary>
	public void getContent()
	{
		// Collect thru Purchase!
        var suitId = Savegame.sharedSavegame().suitId();
		NSNotificationCenter.defaultCenter().postNotificationName(Utils.suitNotificationFromSuitId((SuitId)suitId), null);
		NSNotificationCenter.defaultCenter().postNotificationName("BUY_CLONE", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt(Savegame.sharedSavegame().getSuitConfigForId(suitId).objectForKey("cost").intValue()), "cost"));

		Savegame.sharedSavegame().getInfoForSuitWithId(suitId).Purchased = true;
		Savegame.sharedSavegame().writeSavegameInfo();

		refreshSuitMenu();
		refreshSymbol();
	}

	/// <summary>
	/// Does not range-check the id; both arrow handlers wrap it into 0–7 before calling.
	/// </summary>
	public void selectSuitWithId(int suitId)
	{
		Savegame.sharedSavegame().SuitId = suitId;

		Utils.notifySuitSelection((SuitId)suitId);

		refreshSuitMenu();
	}

	public void refreshMenu()
	{
		refreshSuitMenu();
		refreshSymbol();
	}

	/// <summary>
	/// Shows the five buy controls only for a locked suit. In that case it also refreshes the price
	/// and brings the lock in. For a purchased suit the lock is left where it is; refreshSymbol
	/// handles that.
	/// </summary>
	public void refreshSuitMenu()
	{
		var isPurchased = Savegame.sharedSavegame().isSuitIdPurchased(Savegame.sharedSavegame().SuitId);

		_buyButton.setIsEnabled(!isPurchased);
		_buyButton.setVisible(!isPurchased);
		_buyLabel.setVisible(!isPurchased);
		_priceImage.setVisible(!isPurchased);
		_priceCoin.setVisible(!isPurchased);
		_priceLabel.setVisible(!isPurchased);

		if (!isPurchased)
		{
			updateCost();
			activateSymbol();
		}
	}

	public void refreshSymbol()
	{
		var isPurchased = Savegame.sharedSavegame().isSuitIdPurchased(Savegame.sharedSavegame().SuitId);

		if (!isPurchased)
		{
			activateSymbol();
		}
		else
		{
			deactivateSymbol();
		}
	}

	/// <summary>
	/// Waits 0.2 s, then slides the lock in over 0.3 s. It does not stop running actions.
	/// </summary>
	public void activateSymbol()
	{
		_disabled.runAction(CCSequence.actions(CCDelayTime.actionWithDuration(0.2f), CCMoveTo.actionWithDuration(0.3f, _disabledEndPos), null));
	}

	public void deactivateSymbol()
	{
		// Cancels any pending delayed slide-in, so the lock does not return after it has been sent
		// out.
		_disabled.stopAllActions();
		_disabled.runAction(CCSequence.actions(CCMoveTo.actionWithDuration(0.3f, _disabledInitPos), null));
	}

	public override void onEnter()
	{
		// The refresh below may move the lock while it is hidden. It stays invisible until
		// notifyEnterTransitionEnded.
		base.onEnter();
		// symbols must start invisible
		_disabled.setVisible(false);

		refreshSuitMenu();
		refreshSymbol();
	}

	public void notifyEnterTransitionEnded()
	{
		var isPurchased = Savegame.sharedSavegame().isSuitIdPurchased(Savegame.sharedSavegame().SuitId);

		if (!isPurchased)
		{
			// Restarts from off-screen so that each entry shows the full slide-in.
			_disabled.Position = _disabledInitPos;
			_disabled.setVisible(true);
			activateSymbol();
		}
		else
		{
			// A purchased suit's lock was moved off-screen by deactivateSymbol, so making it
			// visible shows nothing on screen.
			_disabled.setVisible(true);
		}
	}

	public void notifyExitTransition()
	{
		_disabled.setVisible(false);
	}

	public override void onExit()
	{
		_disabled.setVisible(false);
		base.onExit();
	}
}
