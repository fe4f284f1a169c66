/*
 * A shop screen that shows one of three lists (coins, suits or powers), chosen by
 * setupShopWithShopState. Each choice fills an item array, and setupListWithItemArray replaces the
 * ScrollListMenu and rebuilds the frame sprites around it. A coin counter label counts toward the
 * saved coin count whenever a coin notification arrives. A floating "+n" or "-n" label shows each
 * change. The list's scroll callback moves the scroller knob. Touch on the back menu and on the
 * list is enabled only in transitionEnded and is disabled again in backPressed.
 */
using System.Collections.Generic;
using Cocos2D;

using SharpDX;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Graphics;

public class ShopListMenu : MenuScene
{
	/// <summary>
	/// Tag for finding the running count interpolation on _moneyLabel in popupMoney.
	/// </summary>
	private const int MONEY_ACTION_TAG = 1253471;

    #region Vars

	protected CCMenu _menu;

	protected ShopMenuState _shopState;
	
	protected ScrollListMenu _scrollList;
	protected CCSprite _scrollBar;
	protected CCSprite _scroller;
	
	/// <summary>
	/// Holds the frame, spine and scroll bar sprites; it is emptied and refilled on every list
	/// rebuild.
	/// </summary>
	protected DelegateToChildrenNode _listSection;

	protected CCSprite _coinCounter;
	protected CCLabelTTF _moneyLabel;
	protected CCLabelTTF _shopText;
    #endregion Vars

	public override object init()
	{
		if(base.init() != null)
		{
			// setupMenu creates _shopText, which the list setups rename. setupCoinCounter must
			// follow it, because the money label is positioned from _coinCounter.
			setupMenu();
			
			// setup MonstersMenu after shop menu, otherwise position is not correct
			setupCoinCounter();
			
			// setup notifications
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("coinsRefunded"), "coinsRefunded", null);

		}
		return this;
	}
	
	public override void dealloc()
	{
		NSNotificationCenter.defaultCenter().removeObserver(this);
		base.dealloc();
	}
	
	#region Adding Cover layer

	public override void addTopCover(CCSprite coverTop)
	{
		// Z-order 7 keeps the covers level with the top bar and counter, above the list section
		// (6) and the list (1).
		addChild(coverTop, 7);
	}

	public override void addBottomCover(CCSprite coverBottom)
	{
		addChild(coverBottom, 7);
	}
	#endregion
	
	#region ListMenu
	public void setupListVisuals()
	{
		
		CGSize size = Utils.winSize();
		
		float centerX = size.width * 0.5f;
		float centerY = size.height * 0.5f;
	
		// setup List window rectangle
		if(_listSection == null)
		{
			// create list section
			_listSection = DelegateToChildrenNode.node();
			// Z-order 6 draws the frame above the list at z 1, so the frame edges overlap the list
			// content.
			addChild(_listSection, 6);
		} 
		else
		{
			_listSection.removeAllChildrenWithCleanup(true);	
		}
		
		float x = centerX;
		
		// setup list window
		CCSprite listWindowTop = CCSprite.spriteWithSpriteFrameName("ShopMenuShopBottomFrame.png");
		// Widens the frame by 12 %. Example: width 700 gives 784, and 784 / 700 is a scale of
		// 1.12.
		int nWidth = (int)(listWindowTop.ContentSize.width * 1.12f);
		listWindowTop.setScaleX(nWidth / listWindowTop.ContentSize.width);
		listWindowTop.Position = new CGPoint(x, centerY + 212f * global.IPTL());
		listWindowTop.AnchorPoint = new CGPoint(0.5f, 0.0f);
		// The same bottom-frame image is flipped to serve as the top frame. It is anchored at its
		// bottom edge, so it rises from centerY + 212.
		listWindowTop.FlipY = true;
		
		_listSection.addChild(listWindowTop, 1);
		
		// FIX BOTTOM SPRITE FLAW
		CCSprite listWindowBottom = CCSprite.spriteWithSpriteFrameName("ShopMenuShopBottomFrame.png");
		nWidth = (int)(listWindowBottom.ContentSize.width * 1.12f);
		listWindowBottom.setScaleX(nWidth / listWindowBottom.ContentSize.width);
		listWindowBottom.Position = new CGPoint(x, centerY - 218f * global.IPTL());
		listWindowBottom.AnchorPoint = new CGPoint(0.5f, 1.0f);
		_listSection.addChild(listWindowBottom, 1);
		
		float shift = 25f * global.IPTL();
		
		// Both spines sit at the bottom corners of the frame, inset by shift. The left one is
		// anchored at its right edge and the flipped right one at its left edge, so they extend
		// outward.
		CGPoint leftBottom = new CGPoint(centerX - listWindowBottom.ContentSize.width * 0.5f + shift, ((size.height * 0.5f) - 250f * global.IPTL()));
		CGPoint rightBottom = new CGPoint(centerX + listWindowBottom.ContentSize.width * 0.5f - shift, leftBottom.y);
		
		// spine on right side
		CCSprite windowSpineRight = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
		windowSpineRight.Position = rightBottom;
		windowSpineRight.AnchorPoint = CGPoint.Zero;
		windowSpineRight.FlipX = true;
		_listSection.addChild(windowSpineRight,0);
		
		// spine on left side
		CCSprite windowSpineLeft = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
		windowSpineLeft.Position = leftBottom;
		windowSpineLeft.AnchorPoint = new CGPoint(1,0);
		_listSection.addChild(windowSpineLeft,0);
		
		
		
		// spine for scroll bar
		_scrollBar = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameScroll.png");
		_scrollBar.AnchorPoint = new CGPoint(1,0.5f);
		// The bar's right edge meets the right spine's left edge, and the bar is centred
		// vertically on that spine.
		_scrollBar.Position = new CGPoint(windowSpineRight.Position.x,windowSpineRight.Position.y + windowSpineRight.ContentSize.height * 0.5f);
		_listSection.addChild(_scrollBar);
		
		_scroller = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameScrollPointer.png");
		// The knob is anchored at its top-right and placed at the top of the bar, which matches
		// progress 0 in listScrolledWithDrag.
		_scroller.Position = NSObject.ccpAdd(_scrollBar.Position, new CGPoint(global.SCROLLER_OFFSET.x, _scrollBar.ContentSize.height*0.5f));
		_scroller.AnchorPoint = new CGPoint(1,1);
		_listSection.addChild(_scroller);
		
		// Reads _scrollList, so setupListWithItemArray must create the list first. The list is
		// shifted left by half the bar width minus 3 scaled points so it clears the bar.
		_scrollList.setPosition(new CGPoint(_scrollList.Position.x - _scrollBar.ContentSize.width * 0.5f + (3f * global.IPTL()) ,_scrollList.Position.y));
	}	
	
	public void setupListWithItemArray(NSMutableArray items)
	{
		
		CGSize size = Utils.winSize();
		float centerX = size.width * 0.5f;
		float centerY = size.height * 0.5f;
	
		// setup List frame (same size for both lists)
		
		// list frame
		
		if(_scrollList != null)
		{
			// remove it
			this.removeChild(_scrollList, true);
			// The previous list is detached and released before its replacement is built.
			global.SAFE_RELEASE_VAR(ref _scrollList);
		}
		
		// setup list 
		
		CGSize listSize = new CGSize(738 * global.IPTL(), 440 * global.IPTL());
		
		// The list's top matches the y of the top frame (centerY + 212 scaled).
		CGPoint listPosition = new CGPoint(centerX, centerY + 212f * global.IPTL());
		
		// This overload builds the list with opacity 200.
		_scrollList = (ScrollListMenu)(new ScrollListMenu()).initWithPosition(listPosition, new CGPoint(0.5f,1), listSize, items, this);
		// List touch stays off until transitionEnded enables it.
		_scrollList.setIsTouchEnabled(false);
		// Scrolling the list calls listScrolledWithDrag on this menu, which moves the knob.
		_scrollList.ViewChangedCallback.Selector = new SEL("listScrolledWithDrag");
		_scrollList.ViewChangedCallback.Target = this;
		
		addChild(_scrollList, 1);
	
		setupListVisuals();
	}
	
	public void setupShopCoinList()
	{
		NSMutableArray listItems = NSMutableArray.array();
		// create coin list
		NSArray coinButtonDatas = NSArray.arrayWithContentsOfFile(Utils.sharedResourcePath("coinsList.plist"));
		
		// A missing or unreadable plist leaves the list empty, but the title and frame are still
		// built.
		if(coinButtonDatas != null)
		{
			ShopListButton listButton;
			foreach(NSDictionary buttonData in coinButtonDatas)
			{
				// One button per plist dictionary; each button gets the current _shopState.
				listButton = (ShopListButton)((ShopListButton)new ShopListButton()).initWithSize(global.SHOP_LIST_BUTTON_SIZE, _shopState, buttonData);
				listItems.addObject(listButton);
				
			}
		}
		_shopText.setString(global.GET_TEXT("coinMenu_title"));
		// Shrinks the title to fit 340 scaled points.
		Utils.FitTextToWidth(_shopText,340 * global.IPTL());
		
		setupListWithItemArray(listItems);
		
	}
	
	public void setupShopSuitList()
	{		
		NSMutableArray listItems = NSMutableArray.array();
		foreach(NSDictionary buttonData in Savegame.sharedSavegame().suitsConfig())
		{
			
			ShopListButton listButton = (ShopListButton) new ShopListButton().initWithSize(global.SHOP_LIST_BUTTON_SIZE, _shopState, buttonData);
			listItems.addObject(listButton);
		}
		
		_shopText.setString(global.GET_TEXT("cloneMenu_title"));
		Utils.FitTextToWidth(_shopText,340 * global.IPTL());
		
		setupListWithItemArray(listItems);
	}
	
	public void setupShopPowerList()
	{		
		NSMutableArray listItems = NSMutableArray.array();
		// create power list
		NSArray powerDatas = NSArray.arrayWithContentsOfFile(Utils.sharedResourcePath("powersList.plist"));
		// The consumables manager is initialised before any consumable button is built.
		Manager.sharedManager().initConsumablesManager();
		if(powerDatas != null)
		{
			ShopListConsumableButton listButton;
			foreach(NSDictionary powerData in powerDatas)
			{
				listButton = (ShopListConsumableButton) new ShopListConsumableButton().initWithSize(global.SHOP_LIST_BUTTON_SIZE, _shopState, powerData);
				listItems.addObject(listButton);
			}
		}
		_shopText.setString(global.GET_TEXT("powersMenu_title"));
		Utils.FitTextToWidth(_shopText,340 * global.IPTL());
		
		setupListWithItemArray(listItems);
		
	}
	
	#endregion
	
	public void setupShopWithShopState(ShopMenuState state)
	{
		_shopState = state;
		// A state matching none of the cases builds no list, but it is still stored in _shopState.
		switch((int)_shopState)
		{
		case (int)ShopMenuState.kShopMenuCoins:
			setupShopCoinList();
			break;
			
		case (int)ShopMenuState.kShopMenuSuits:
			setupShopSuitList();
			break;
			
		case (int)ShopMenuState.kShopMenuPowerb:
			setupShopPowerList();
			break;
		}
	}
	
	public void coinsRefunded(NSNotification notification)
	{
		updateCurrentMoneyWithSound(true);
	}
	
	/** Combines popup new money and to increment the major counter with sound **/
	public void updateCurrentMoneyWithSound(bool playSound)
	{
		popupMoney();
		updateMoneyWithSound(playSound);
	}
	
	private static float MONEY_FONT_SIZE
	{
		get { return 22 * global.IPTL(); }
	}
	
	public void popupMoney()
	{
		if (_moneyLabel == null)
		{
			return;
		}
		string prefix;
		int prefixDir;
		int lastCount;
		
		// While a count is running, its end value is the baseline, not the partly counted text.
		// Example: the label shows 150 while counting to 200 and the saved count is 250, so the
		// popup shows +50, not +100.
		if(_moneyLabel.numberOfRunningActions() > 0)
		{
						
			InterpolateNumberLabelAction interpolateAction = (InterpolateNumberLabelAction)_moneyLabel.getActionByTag(MONEY_ACTION_TAG);
			
    		lastCount = (int)interpolateAction.getEndNumber();
		}
		else
		{
			lastCount = Utils.sharedUtils().intFromFormattedString(_moneyLabel.@string());
		}
		int currentCount = Savegame.sharedSavegame().CoinCount;
		
		int diff = currentCount - lastCount;
		// A zero difference takes the else branch, so it shows "-0" and moves down.
		if(diff > 0)
		{
			diff = StdC.abs(diff);
			prefix = NSString.stringWithFormat("+%@",Utils.sharedUtils().formattedNumberStringFromInt(diff));
			prefixDir = 1;
		}
		else
		{
			diff = StdC.abs(diff);
			prefix = NSString.stringWithFormat("-%@",Utils.sharedUtils().formattedNumberStringFromInt(diff));
			prefixDir = -1;
		}
		CCLabelTTF moneyShiftLabel = CCLabelTTF.labelWithString(prefix, "prometheanbe.ttf", MONEY_FONT_SIZE);
		moneyShiftLabel.setPosition(_moneyLabel.Position);
		moneyShiftLabel.setAnchorPoint(_moneyLabel.AnchorPoint);
		// Z-order 12 draws the popup above every other child.
		addChild(moneyShiftLabel, 12);
		
		// Moves 40 scaled points up for a gain or down for a loss over 0.4 s, eased, while fading
		// out over 0.9 s.
		moneyShiftLabel.runAction(CCSpawn.actions(CCEaseOut.actionWithAction(CCMoveBy.actionWithDuration(0.4f, new CGPoint(0,40f * global.IPTL() * prefixDir)),3), CCFadeOut.actionWithDuration(0.9f), null));
	}
	
	/** This updates _moneyCounter and increments the minor counter.**/
	public void updateMoneyWithSound(bool playSound)
	{	
		CGSize size = Utils.winSize();
		
		string amount = NSString.stringWithFormat("%d",Savegame.sharedSavegame().CoinCount);
		
		// On the first call the label is created showing the saved count. Its interpolation then
		// runs from that same value to itself.
		if (_moneyLabel == null)
		{
			_moneyLabel = CCLabelTTF.labelWithString(Utils.sharedUtils().formattedNumberStringFromString(amount), new CGSize(162f * global.IPTL(), 26f * global.IPTL()), UITextAlignment.kCCTextAlignmentRight, UILineBreakMode.kCCLineBreakModeWordWrap,"BlairITC-Bold.ttf", 22f * global.IPTL());
				
			_moneyLabel.Position = new CGPoint(size.width * 0.98f - 65f * global.IPTL(),_coinCounter.Position.y - global.MISSION_FONT_OFFSET_Y);
			_moneyLabel.AnchorPoint = new CGPoint(1f, 0.5f);
			
			InterpolateNumberLabelAction action = (InterpolateNumberLabelAction)InterpolateNumberLabelAction.actionWithDuration(1,Utils.sharedUtils().intFromFormattedString(amount),Savegame.sharedSavegame().CoinCount, playSound);
			
			
			action.Tag = MONEY_ACTION_TAG;
			
			_moneyLabel.runAction(action);
			
			addChild(_moneyLabel, 7);
		}
		else
		{
			// Stops any running interpolation, so only one count runs. The new count starts from
			// the number the label currently shows.
			_moneyLabel.stopAllActions();
			
			InterpolateNumberLabelAction action = (InterpolateNumberLabelAction)InterpolateNumberLabelAction.actionWithDuration(1,Utils.sharedUtils().intFromFormattedString(_moneyLabel.@string()), Savegame.sharedSavegame().CoinCount, playSound);
			
			action.NrOfFramesToSkip = 2;
			
			action.Tag = MONEY_ACTION_TAG;
			
			_moneyLabel.runAction(action);
		}
	}
	
	public void setupCoinCounter()
	{
		CGSize size = Utils.winSize();
		
		_coinCounter = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCointCounter.png");
		
		_coinCounter.AnchorPoint = new CGPoint(1,0.5f);
		// The counter's right edge sits at 98 % of the screen width, below centre.
		_coinCounter.Position = new CGPoint(size.width * 0.98f,size.height * 0.5f - 225f * global.IPTL() - _coinCounter.ContentSize.height * 0.5f);
		
		addChild(_coinCounter, 7);
		
		CCSprite goldcoin = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuCoin.png");
		goldcoin.AnchorPoint = new CGPoint(0,0.5f);
		goldcoin.Position = new CGPoint(_coinCounter.Position.x - (65f * global.IPTL()),_coinCounter.Position.y);
		
		addChild(goldcoin, 7);

		
		// The first display of the balance plays no sound.
		updateCurrentMoneyWithSound(false);
	}
	
	
	public void setupMenu()
	{
		CGSize size = Utils.winSize();
		
		setupMenuWithPod(false,false,false,true);
		
		// SETUP BACK BUTTON!
		CCSprite _topBar = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuTopFrame.png");
		_topBar.Position = new CGPoint(size.width * 0.5f ,size.height - global.IPTL() * 25f);
		_topBar.AnchorPoint = new CGPoint(0.5f,1);
		addChild(_topBar, 7);
		
		_shopText = CCLabelTTF.labelWithString("SHOP", "prometheanbe.ttf",global.TITLE_SIZE);
		_shopText.Position = new CGPoint(size.width * 0.5f, size.height - global.IPTL() * 81f);
		_shopText.AnchorPoint = new CGPoint(0.5f,0.5f);
		addChild(_shopText, 7);
		
		
		_menu = CCMenu.menuWithItems(null);
		
		// With the menu at the origin, button positions are screen coordinates. Its touch stays
		// off until transitionEnded enables it.
		_menu.Position = CGPoint.Zero;
		_menu.AnchorPoint = CGPoint.Zero;
		_menu.setIsTouchEnabled(false);
		
		CGSize buttonSize = new CGSize(280 * global.IPTL(),88 * global.IPTL());
		CGPoint buttonPosition = new CGPoint(8f * global.IPTL(),17f * global.IPTL());
		
		MonstersGenericButton backButton = (MonstersGenericButton)MonstersGenericButton.genericButtonWithIconFrameName("GenericBack.png");
		backButton.setupPosition(new CGPoint(buttonPosition.x,buttonPosition.y),CGPoint.Zero, this,_menu, buttonSize,10);
		backButton.MenuItem.DrawArea = global.DRAW_AREAS;
		backButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("backPressed:"),this);
		
		addChild(_menu, 7);
		
	}
	
	
	/** This updates the scroll bar knob position **/
	public void listScrolledWithDrag()
	{
		// A negative progress leaves the knob where it is; other values are clamped to 0..1.
		float progress = _scrollList.CurrentScrollProgress;
		
		if(progress<0.0f) 
		{
			return;
		}
		
		progress = StdC.clampf(progress,0.0f,1.0f);
		
		// Example: bar height 400 at scale 1 with a 40-point knob gives a range of 360. Progress
		// 0.5 places the knob's top 180 below the bar's top.
		float scrollingRange = _scrollBar.ContentSize.height * _scrollBar.ScaleY - _scroller.ContentSize.height;
		
		float offset = scrollingRange * progress;
		
		_scroller.Position = new CGPoint(_scroller.Position.x, _scrollBar.Position.y + _scrollBar.ContentSize.height * _scrollBar.ScaleY * 0.5f - offset);
	}
	#region Overrides
	public override void backPressed(object sender)
	{
		// Both touch targets are disabled first, so no input reaches them during the transition
		// out.
		_menu.setIsTouchEnabled(false);
		_scrollList.setIsTouchEnabled(false);
		
		switch((int)_shopState)
		{
		case (int)ShopMenuState.kShopMenuCoins:
		case (int)ShopMenuState.kShopMenuSuits:
		case (int)ShopMenuState.kShopMenuPowerb:
			SoundUtils.sharedSoundUtils().playEffect("clickOut");
			Manager.sharedManager().MenuMaster.switchToShopMenuWithOrientation(MenuMovementOrientation.kMenuMovementTopToBottom);
			break;
		}
	}
	
	public override void transitionEnded()
	{
		_menu.setIsTouchEnabled(true);
		_scrollList.setIsTouchEnabled(true);
	}
	
	public override void onEnter()
	{
		base.onEnter();
		
		// setup notifications
		NSNotificationCenter.defaultCenter().addObserver(this, new SEL("transactionComplete"), "coinAmountChanged", null);
		
		
		// Depends on _moneyLabel, which setupCoinCounter creates during init.
		_moneyLabel.setString(Utils.sharedUtils().formattedNumberStringFromInt(Savegame.sharedSavegame().CoinCount));
		// The back callback is active only while the back menu accepts touches.
		BackCallbackManager.sharedManager().addCallback(this, new SEL("backButtonPressed"),() => { return _menu.IsTouchEnabled; });
	}
	
	public override void onExit()
	{
		NSNotificationCenter.defaultCenter().removeObserver(this);
		base.onExit();
	}
	#endregion
	
	#region Notifications
	
	public void transactionComplete(NSNotification notification)
	{
		updateCurrentMoneyWithSound(true);
	}
	
	#endregion
	public static ShopListMenu node()
	{
		return (ShopListMenu) (new ShopListMenu().init());
	}
}
