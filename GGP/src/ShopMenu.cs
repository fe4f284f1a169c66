/*
 * Builds and animates the shop's category screen: three hologram frames held between sliding
 * pillars, each with an icon and a button that opens the coins, suits or powers screen. init
 * builds the top menu and then the list-selection sprites, all hidden or transparent and with
 * touch off. When the scene transition ends, the pillars slide in, and the last pillar's move
 * starts the holograms' flicker-in. The last flicker then fades in the icons and enables the
 * buttons, and after a fixed delay both menus accept touches. Hiding runs the same steps in
 * reverse, and each press handler turns touch off before asking the shared manager's menu master
 * to switch screens.
 */
using cocos2d;

public class ShopMenu : MenuScene
{
	// MENU PROPERTIES
	protected ShopMenuState _shopState;
	
	protected ScrollListMenu _scrollList;
	protected CCMenu _menuShop;
	protected CCMenu _menu;
	
	/// <summary>
	/// Base time in seconds for pillar slides and for the pause before they slide out; press
	/// handlers add 0.2 to it for the screen switch, giving 0.5 with the value set in init.
	/// </summary>
	protected float _movementDuration;
	
	// LIST SELECTION VARIABLES
	protected CCSprite _tlPillar;
	/// <summary>
	/// Six pillar sprites, a top and a bottom one for each of the left, middle and right columns.
	/// They start off-screen and hidden, and animateMenu and hideListSelection slide them in and
	/// out.
	/// </summary>
	protected CCSprite _blPillar;
	
	protected CCSprite _tmPillar;
	protected CCSprite _bmPillar;
	
	protected CCSprite _trPillar;
	protected CCSprite _brPillar;
	
	protected CCSprite _lHologram;
	protected CCSprite _lHologramSide1;
	protected CCSprite _lHologramSide2;
	
	protected CCSprite _mHologram;
	protected CCSprite _mHologramSide1;
	protected CCSprite _mHologramSide2;
	
	protected CCSprite _rHologram;
	protected CCSprite _rHologramSide1;
	protected CCSprite _rHologramSide2;
	
	protected CCSprite _leftContent;
	protected CCSprite _middleContent;
	protected CCSprite _rightContent;
	
	/// <summary>
	/// Button order is fixed: index 0 is coins, 1 is suits (shown as clones) and 2 is powers. The
	/// show and hide loops walk all three slots and assume setupShopListSelection has filled them.
	/// </summary>
	private HexagonGenericButton[] _listButtons = new HexagonGenericButton[3];
	
	protected CCSprite _scrollBar;
	protected CCSprite _scroller;

	protected DelegateToChildrenNode _listSection;
	
	// CONSTRUCTOR / INITIALIZER / DESTRUCTOR
	public override object init ()
	{
		// If the base initializer fails, no setup runs, but the object is still returned, not
		// null.
		if (base.init () != null)
		{
			// Must be set before setupShopListSelection and the animations, which all read it for
			// their timing.
			this._movementDuration = 0.3f;
			
			// setup menu buttons
			this.setupMenu ();

			// setup list
			this.setupShopWithShopState (ShopMenuState.kShopMenuListSelection);
		}
		
		return this;
	}

	public override void addTopCover (CCSprite coverTop)
	{
		// Covers go to z-order 7, the same layer as the title and top menu, above the pillars (5)
		// and holograms (1).
		base.addChild (coverTop, 7);
	}
	
	public override void addBottomCover (CCSprite coverBottom)
	{
		base.addChild (coverBottom, 7);
	}

	// SETUP FUNCTIONS
	// Setup Menu - Sets up the menus tha are on top of the view
	public void setupMenu ()
	{
		// Builds the title frame, the title label and the back button. The back button's menu
		// starts with touch off, and activateMenus turns it on once the entry animation has had
		// time to play.
		CGSize winSize = Utils.winSize ();

		setupMenuWithPod (false, false, false, true);

		// Top Area
		CCSprite titleFrame = CCSprite.spriteWithSpriteFrameName ("ConsumablesMenuTopFrame.png");
		titleFrame.Position = new CGPoint (winSize.width * 0.5f, winSize.height - @global.IPTL() * 25);
		titleFrame.AnchorPoint = new CGPoint (0.5f, 1);
		base.addChild (titleFrame, 7);

		CCLabelTTF title = CCLabelTTF.labelWithString (@global.GET_TEXT ("shopMenu_title"), "prometheanbe.ttf", @global.TITLE_SIZE);
		title.Position = new CGPoint (winSize.width * 0.5f, winSize.height - @global.IPTL() * 81);
		title.AnchorPoint = new CGPoint (0.5f, 0.5f);
		// Shrinks the title to fit within 340 scaled units, so longer translated titles stay
		// inside the frame.
		Utils.FitTextToWidth (title, 340 * @global.IPTL ());
		base.addChild (title, 7);
	
		// Menu	
		this._menu = CCMenu.menuWithItems (null, new object[0]);
		_menu.Position = CGPoint.Zero;
		_menu.AnchorPoint = CGPoint.Zero;
		// Touch stays off until activateMenus runs, so the back button can't fire during the entry
		// animation.
		_menu.setIsTouchEnabled (false);
		
		CGSize smallFrameSize = new CGSize (280 * @global.IPTL(), 88 * @global.IPTL ());
		CGPoint smallFramePos = new CGPoint (8 * @global.IPTL(), 17 * @global.IPTL());
		
		MonstersGenericButton menuBack = (MonstersGenericButton) MonstersGenericButton.genericButtonWithIconFrameName ("GenericBack.png");
		// The back button is anchored at its bottom-left corner, near the screen's lower-left
		// edge, inside a frame 280 by 88 scaled units.
		menuBack.setupPosition (new CGPoint (smallFramePos.x, smallFramePos.y), CGPoint.Zero, this, _menu, smallFrameSize, 10);
		menuBack.MenuItem.DrawArea = @global.DRAW_AREAS;
		// Tapping the back button runs backPressed on this menu.
		menuBack.ClickInvocation = Utils.createInvocationforSelector (new SEL("backPressed:"), this);

		base.addChild (_menu, 7);
	}

	/// <summary>
	/// Stores the state that backPressed reads later. Only the list-selection state builds anything
	/// here; any other state is stored and nothing is built.
	/// </summary>
	public void setupShopWithShopState (ShopMenuState state)
	{
		// set the state variable
		this._shopState = state;
		
		// set up shop based on shop state
		switch (this._shopState)
		{
		case ShopMenuState.kShopMenuListSelection:
			this.setupShopListSelection ();
			break; 	
		default:
			break;
		}
	}
	
	public void setupShopListSelection ()
	{
		CGSize winSize = Utils.winSize ();
		
		// Setup Variable
		float centerx = winSize.width * 0.5f;
		// All positions below are offsets from the window centre or edges, multiplied by IPTL().
		// With IPTL() of 1 and a 480-high window, centery is 240, the hologram top is 441, the
		// bottom 59 and the side top 434.
		float centery = winSize.height * 0.5f;
		
		// Setup Positions
		// left holagram
		float lHologramXPos = 43 * @global.IPTL();
		
		// mid hologram
		float mHologramXPos = centerx - 148 * @global.IPTL();
		
		// right holagram
		float rHologramXPos = winSize.width - 39 * @global.IPTL();
		
		// width for all holograms
		float hologramWidth = 298 * @global.IPTL();
		
		float hologramTopYPos = centery + 201 * @global.IPTL();
		float hologramBottomYPos = centery - 181 * @global.IPTL();
		// Side strips start 7 units below the top frame's top edge, so they tuck under it.
		float hologramSideYPos = hologramTopYPos - 7 * @global.IPTL();
		
		// Only set inside the hologram block below, where all six side strips use it.
		float sidesScaleY = 0;
		
		// Each block is guarded by a null check, so calling this method again keeps the sprites
		// already built. The order matters: the content and buttons read the pillar and hologram
		// sprites made before them.
		if (this._tlPillar == null)
		{
			// Hologram holders
			_tlPillar = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesDevice.png");
			// Top pillars are flipped and anchored at their bottom edge at the window top, and
			// bottom pillars are anchored at their top edge at y 0. Both sets therefore start just
			// outside the screen, ready to slide in.
			_tlPillar.FlipY = true;
			_tlPillar.AnchorPoint = CGPoint.Zero;
			_tlPillar.Visible = false;
			base.addChild (_tlPillar, 5);
			
			_blPillar = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesDevice.png");
			_blPillar.AnchorPoint = new CGPoint (0, 1);
			_blPillar.Visible = false;
			base.addChild (_blPillar, 5);
			
			_tmPillar = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesDevice.png");
			_tmPillar.FlipY = true;
			_tmPillar.AnchorPoint = CGPoint.Zero;
			_tmPillar.Visible = false;
			base.addChild (_tmPillar, 5);
			
			_bmPillar = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesDevice.png");
			_bmPillar.AnchorPoint = new CGPoint (0, 1);
			_bmPillar.Visible = false;
			base.addChild (_bmPillar, 5);

			_trPillar = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesDevice.png");
			_trPillar.FlipY = true;
			_trPillar.AnchorPoint = new CGPoint (1, 0);
			_trPillar.Visible = false;
			base.addChild (_trPillar, 5);
			
			_brPillar = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesDevice.png");
			_brPillar.AnchorPoint = new CGPoint (1, 1);
			_brPillar.Visible = false;
			base.addChild (_brPillar, 5);

			// The starting x values here differ from the targets in animateMenu (43 against 27 on
			// the left), so the pillars move sideways as well as vertically when they first slide
			// in.
			_tlPillar.Position = new CGPoint (lHologramXPos, winSize.height);
			_blPillar.Position = new CGPoint (lHologramXPos, 0);
			
			_tmPillar.Position = new CGPoint (mHologramXPos, winSize.height);
			_bmPillar.Position = new CGPoint (mHologramXPos, 0);
			
			_trPillar.Position = new CGPoint (rHologramXPos, winSize.height);
			_brPillar.Position = new CGPoint (rHologramXPos, 0);
		}

		if (this._lHologram == null)
		{
			// LEFT HOLOGRAM TOP
			_lHologram = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrame.png");
			// Stretches the frame horizontally to exactly hologramWidth (298 scaled units)
			// whatever the texture's width.
			_lHologram.ScaleX = hologramWidth / _lHologram.ContentSize.width;
			_lHologram.Position = new CGPoint (lHologramXPos, hologramTopYPos);
			_lHologram.AnchorPoint = new CGPoint (0, 1);
			base.addChild (_lHologram, 1);

			_lHologramSide1 = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrameSide.png");
			// Stretches each side strip to span from the top to the bottom y. With IPTL() of 1 the
			// span is 201 + 181 = 382, so a strip 100 units tall gets a scale of 3.82.
			sidesScaleY = (hologramTopYPos - hologramBottomYPos) / _lHologramSide1.ContentSize.height;
			_lHologramSide1.ScaleY = sidesScaleY;
			_lHologramSide1.Position = new CGPoint (lHologramXPos, hologramSideYPos);
			_lHologramSide1.AnchorPoint = new CGPoint (0, 1);
			base.addChild (_lHologramSide1, 1);
			
			// LEFT HOLOGRAM SIDE 2
			_lHologramSide2 = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrameSide.png");
			_lHologramSide2.ScaleY = sidesScaleY;
			// The second side is anchored at its right edge at x + width, so both strips line the
			// inner edges of the frame.
			_lHologramSide2.Position = new CGPoint (lHologramXPos + hologramWidth, hologramSideYPos);
			_lHologramSide2.AnchorPoint = new CGPoint (1, 1);
			base.addChild (_lHologramSide2, 1);
		
			// MIDDLE HOLOGRAM TOP
			_mHologram = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrame.png");
			// Reads the left frame's size. The middle frame uses the same sprite frame, so the
			// scale comes out the same.
			_mHologram.ScaleX = hologramWidth / _lHologram.ContentSize.width;
			_mHologram.Position = new CGPoint (mHologramXPos, hologramTopYPos);
			_mHologram.AnchorPoint = new CGPoint (0, 1);
			base.addChild (_mHologram, 1);

			// MIDDLE HOLOGRAM SIDE 1
			_mHologramSide1 = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrameSide.png");
			_mHologramSide1.ScaleY = sidesScaleY;
			_mHologramSide1.Position = new CGPoint (mHologramXPos, hologramSideYPos);
			_mHologramSide1.AnchorPoint = new CGPoint (0, 1);
			base.addChild (_mHologramSide1, 1);

			// MIDDLE HOLOGRAM SIDE 2
			_mHologramSide2 = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrameSide.png");
			_mHologramSide2.ScaleY = sidesScaleY;
			_mHologramSide2.Position = new CGPoint (mHologramXPos + hologramWidth, hologramSideYPos);
			_mHologramSide2.AnchorPoint = new CGPoint (1, 1);
			base.addChild (_mHologramSide2, 1);

			// RIGHT HOLOGRAM
			_rHologram = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrame.png");
			_rHologram.ScaleX = hologramWidth / _lHologram.ContentSize.width;
			_rHologram.Position = new CGPoint (rHologramXPos, hologramTopYPos);
			// The right frame is anchored at its right edge, so it extends leftward from
			// rHologramXPos, and its second side sits at x minus the width.
			_rHologram.AnchorPoint = new CGPoint (1, 1);
			base.addChild (_rHologram, 1);

			// RIGHT HOLOGRAM SIDE 1
			_rHologramSide1 = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrameSide.png");
			_rHologramSide1.ScaleY = sidesScaleY;
			_rHologramSide1.Position = new CGPoint (rHologramXPos, hologramSideYPos);
			_rHologramSide1.AnchorPoint = new CGPoint (0, 1);
			base.addChild (_rHologramSide1, 1);

			// RIGHT HOLOGRAM SIDE 2
			_rHologramSide2 = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrameSide.png");
			_rHologramSide2.ScaleY = sidesScaleY;
			_rHologramSide2.Position = new CGPoint (rHologramXPos - hologramWidth, hologramSideYPos);
			_rHologramSide2.AnchorPoint = new CGPoint (1, 1);
			base.addChild (_rHologramSide2, 1);

			
			// Holograms start fully transparent; makeNodeFlicker's fades in turnHologramsOn bring
			// them to full opacity.
			_lHologram.Opacity = 0;
			_lHologramSide1.Opacity = 0;
			_lHologramSide2.Opacity = 0;
			
			_mHologram.Opacity = 0;
			_mHologramSide1.Opacity = 0;
			_mHologramSide2.Opacity = 0;
			
			_rHologram.Opacity = 0;
			_rHologramSide1.Opacity = 0;
			_rHologramSide2.Opacity = 0;
		}

		if (this._leftContent == null)
		{
			// CONTENT
			// Coins
			_leftContent = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesCoinsIcon.png");
			// Icons are centred on half a pillar width in from each column's x, taken from the
			// pillar positions set above. All three use the left pillar's size, which comes from
			// the same sprite frame.
			_leftContent.Position = new CGPoint (this._tlPillar.Position.x + this._tlPillar.ContentSize.width * 0.5f, centery + 80 * @global.IPTL ());
			_leftContent.AnchorPoint = new CGPoint (0.5f, 1);
			
			// Clones
			_middleContent = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesSuitsIcon.png");
			_middleContent.Position = new CGPoint (this._tmPillar.Position.x + this._tlPillar.ContentSize.width * 0.5f, centery + 137 * @global.IPTL ());
			_middleContent.AnchorPoint = new CGPoint (0.5f, 1);
			
			// Powers
			
			_rightContent = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesPowersIcon.png");
			// The right icon is measured leftward from the right pillar's x, because that pillar
			// is anchored at its right edge. It is anchored at its bottom, where the others hang
			// from their top.
			_rightContent.Position = new CGPoint (this._trPillar.Position.x - this._tlPillar.ContentSize.width * 0.5f, centery - 44 * @global.IPTL ());
			_rightContent.AnchorPoint = new CGPoint (0.5f, 0);

			// set initial opacity to zero
			_leftContent.Opacity = 0;
			_middleContent.Opacity = 0;
			_rightContent.Opacity = 0;
			
			base.addChild (_leftContent, 1);
			base.addChild (_middleContent, 1);
			base.addChild (_rightContent, 1);
		}

		if (this._listButtons [0] == null)
		{
			// Buttons sit 92 scaled units below centre, each centred under its column's icon.
			float buttonYPos = centery - 92 * @global.IPTL ();
			int index = 0;
			CGPoint anchorPoint = new CGPoint (0.5f, 1);
			CGSize btnSize = new CGSize (213 * @global.IPTL (), 61 * @global.IPTL ());
			
			// The size the left hologram frame actually shows after its ScaleX. It is used below
			// as each button's touch area, so tapping anywhere on a frame presses that button.
			CGSize layerSizeAfterScale = new CGSize (_lHologram.ContentSize.width * _lHologram.ScaleX, _lHologram.ContentSize.height * _lHologram.ScaleY);
			// Menu
			_menuShop = CCMenu.menuWithItems (null, new object[0]);
			_menuShop.Position = CGPoint.Zero;
			_menuShop.AnchorPoint = CGPoint.Zero;
			// Like _menu, this menu starts with touch off and is turned on by activateMenus.
			_menuShop.setIsTouchEnabled (false);

			// List holders
			CGPoint buttonCGPos = new CGPoint (this._leftContent.Position.x, buttonYPos);
			this._listButtons [index] = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText (@global.GET_TEXT ("shopMenu_coins"));
			this._listButtons [index].setupPosition (new CGPoint (buttonCGPos.x, buttonCGPos.y), anchorPoint, this, _menuShop, btnSize, 10);
			_listButtons[index].MenuItem.DrawArea = @global.DRAW_AREAS;
			this._listButtons [index].ClickInvocation = Utils.createInvocationforSelector (new SEL("coinsPressed"), this);
			this._listButtons[index].MenuItem.setContentSize (layerSizeAfterScale);
			this._listButtons[index].MenuItem.setAnchorPoint (_lHologram.AnchorPoint);
			// After setupPosition has placed the button, its menu item is moved and resized onto
			// the left hologram frame, so the item covers the frame and not just the button
			// graphic.
			this._listButtons[index].MenuItem.setPosition (_lHologram.Position);
			this._listButtons [index].IsEnabled = false;
			this._listButtons [index].setOpacity (0);
			
			// Presumably keeps the label within 55 units; each button gets the same limit.
			Utils.FitTextWidth (_listButtons [index], 55f);
			
			index++;
			
			buttonCGPos = new CGPoint (this._middleContent.Position.x, buttonYPos);
			this._listButtons [index] = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText (@global.GET_TEXT ("shopMenu_clones"));
			this._listButtons [index].setupPosition (new CGPoint (buttonCGPos.x, buttonCGPos.y), anchorPoint, this, _menuShop, btnSize, 10);
			_listButtons[index].MenuItem.DrawArea = @global.DRAW_AREAS;
			this._listButtons [index].ClickInvocation = Utils.createInvocationforSelector (new SEL("suitsPressed"), this);
			this._listButtons[index].MenuItem.setContentSize (layerSizeAfterScale);
			this._listButtons[index].MenuItem.setAnchorPoint (new CGPoint (0.5f, 1));
			// The middle item hangs from its top centre at the middle icon's x, at the height of
			// the side strips' top.
			this._listButtons[index].MenuItem.setPosition (new CGPoint (this._middleContent.Position.x, _lHologramSide1.Position.y));
			this._listButtons [index].IsEnabled = false;
			this._listButtons [index].setOpacity (0);
			
			Utils.FitTextWidth (_listButtons [index], 55f);
			
			index++;
			
			buttonCGPos = new CGPoint (this._rightContent.Position.x, buttonYPos);
			this._listButtons [index] = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText (@global.GET_TEXT ("shopMenu_powers"));
			this._listButtons [index].setupPosition (new CGPoint (buttonCGPos.x, buttonCGPos.y), anchorPoint, this, _menuShop, btnSize, 10);
			_listButtons[index].MenuItem.DrawArea = @global.DRAW_AREAS;
			this._listButtons [index].ClickInvocation = Utils.createInvocationforSelector (new SEL("powersPressed"), this);
			this._listButtons[index].MenuItem.setContentSize (layerSizeAfterScale);
			this._listButtons[index].MenuItem.setAnchorPoint (new CGPoint (0.5f, 1));
			// The right item uses the height of the left hologram's second side, the same height
			// all side strips share.
			this._listButtons[index].MenuItem.setPosition (new CGPoint (this._rightContent.Position.x, _lHologramSide2.Position.y));
			this._listButtons [index].IsEnabled = false;
			this._listButtons [index].setOpacity (0);

			Utils.FitTextWidth (_listButtons [index], 55f);
			
			// Added without a z-order, unlike _menu, which is added at 7.
			base.addChild (_menuShop);
		}
	}
	
	//	 MENU TRANSITION FUNCTIONS
	public override void onEnter ()
	{
		// Registers a back-button callback with a check that lets it act only while _menu has
		// touch on, which is off during transitions and after any press.
		base.onEnter ();
		
		// Setup back button callback
		BackCallbackManager.sharedManager ().addCallback (this, new SEL("backButtonPressed"), delegate () { return _menu.IsTouchEnabled; });
	}

	public override void transitionEnded ()
	{
		// animate the menus
		this.animateMenu ();

		// Pillars slide for 0.3 s and the holograms then flicker for 0.25 s, so the 0.8 s delay
		// lets the entry animation mostly finish before touch is turned on.
		CCDelayTime timeDelay = CCDelayTime.actionWithDuration (0.8f);
		base.runAction (CCSequence.actions (timeDelay, 
				CCCallFunc.actionWithTarget (this, new SEL("activateMenus"))
				));
	}
	
	public void activateMenus ()
	{
		// Both menus are turned on together; every press handler turns both off again.
		this._menuShop.setIsTouchEnabled (true);
		this._menu.setIsTouchEnabled (true);
	}
	
	public void animateMenu ()
	{
		CGSize winSize = Utils.winSize ();

		float centerx = winSize.width * 0.5f;
		float centery = winSize.height * 0.5f;

		// Final pillar columns, the same ones hideListSelection slides out from, so on the way out
		// the pillars move only vertically.
		float lHologramXPos = 27 * @global.IPTL();
		float mHologramXPos = centerx - 163 * @global.IPTL();
		float rHologramXPos = winSize.width - 27 * @global.IPTL();

		float hologramTopYPos = centery + 180 * @global.IPTL();
		
		CCSprite temp = CCSprite.spriteWithSpriteFrameName ("ShopMenuCategoriesFrame.png");
		// Builds a throwaway sprite only to read the frame's height; it is never added to the
		// scene. The bottom pillars stop the frame's height minus 40 units below the top pillars.
		float hologramBottomYPos = hologramTopYPos - temp.ContentSize.height + 40 * @global.IPTL();
		
		// Pillars are made visible only now; hideDone hides them again when they leave.
		_tlPillar.Visible = true;
		_tmPillar.Visible = true;
		_trPillar.Visible = true;
		
		_blPillar.Visible = true;
		_bmPillar.Visible = true;
		_brPillar.Visible = true;
		
		_tlPillar.runAction (CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (lHologramXPos, hologramTopYPos)));
		_tmPillar.runAction (CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (mHologramXPos, hologramTopYPos)));
		_trPillar.runAction (CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (rHologramXPos, hologramTopYPos)));
		
		_blPillar.runAction (CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (lHologramXPos, hologramBottomYPos)));
		_bmPillar.runAction (CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (mHologramXPos, hologramBottomYPos)));
		// All six moves share one duration, so this single sequence acts as the completion signal.
		// When the bottom-right pillar arrives, turnHologramsOn starts.
		_brPillar.runAction (CCSequence.actions (
			CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (rHologramXPos, hologramBottomYPos)),
			CCCallFuncO.actionWithTarget (this, new SEL("turnHologramsOn:"), null),
			null
			));
	}

	public void turnHologramsOn (object sender)
	{
		// Plays the sound once, and then all nine hologram parts flicker at the same time.
		SoundUtils.sharedSoundUtils().playEffect ("flickerIn");
		
		makeNodeFlicker (_lHologram, true);
		makeNodeFlicker (_lHologramSide1, true);
		makeNodeFlicker (_lHologramSide2, true);

		makeNodeFlicker (_mHologram, true);
		makeNodeFlicker (_mHologramSide1, true);
		makeNodeFlicker (_mHologramSide2, true);
		
		makeNodeFlicker (_rHologram, true);
		makeNodeFlicker (_rHologramSide1, true);
		// Only the last part gets a follow-up action, so the icons and buttons appear after the
		// flicker. The parts flicker in step, so this one finishes with the rest.
		makeNodeFlicker (_rHologramSide2, true, CCCallFuncO.actionWithTarget (this, new SEL("animateHologramContent"), null));
	}
	
	/// <summary>
	/// Overload with no follow-up action.
	/// </summary>
	public void makeNodeFlicker (CCNode node, bool init)
	{
		makeNodeFlicker (node, init, null);
	}
	
	/// <summary>
	/// Five fades of 0.05 s each, 0.25 s in all. With init true the sequence starts and ends on a
	/// fade-in, leaving the node visible; with false it ends on a fade-out, leaving it transparent.
	/// Any action given runs after the last fade.
	/// </summary>
	public void makeNodeFlicker (CCNode node, bool init, CCAction action)
	{
		if (init)
		{
			if (action != null)
			{
				node.runAction (CCSequence.actions (
							CCFadeIn.actionWithDuration(0.05f),
							CCFadeOut.actionWithDuration(0.05f),
							CCFadeIn.actionWithDuration(0.05f),
							CCFadeOut.actionWithDuration(0.05f),
							CCFadeIn.actionWithDuration(0.05f),
							action,
							null
							));
			}
			else
			{
				node.runAction (CCSequence.actions (
							CCFadeIn.actionWithDuration(0.05f),
							CCFadeOut.actionWithDuration(0.05f),
							CCFadeIn.actionWithDuration(0.05f),
							CCFadeOut.actionWithDuration(0.05f),
							CCFadeIn.actionWithDuration(0.05f),
							null
							));
			}
		}
		else
		{
			if (action != null)
			{
				node.runAction (CCSequence.actions (
							CCFadeOut.actionWithDuration(0.05f),
							CCFadeIn.actionWithDuration(0.05f),
							CCFadeOut.actionWithDuration(0.05f),
							CCFadeIn.actionWithDuration(0.05f),
							CCFadeOut.actionWithDuration(0.05f),
							action,
							null
							));
			}
			else
			{
				node.runAction (CCSequence.actions (
							CCFadeOut.actionWithDuration(0.05f),
							CCFadeIn.actionWithDuration(0.05f),
							CCFadeOut.actionWithDuration(0.05f),
							CCFadeIn.actionWithDuration(0.05f),
							CCFadeOut.actionWithDuration(0.05f),
							null
							));
			
			}
		}
	}
	public void animateHologramContent (object sender)
	{
		float contentTransitionDuration = 0.3f;
		
		// Icons fade in over 0.3 s, but the buttons below appear and are enabled at once.
		this._leftContent.runAction (CCFadeIn.actionWithDuration (contentTransitionDuration));
		this._middleContent.runAction (CCFadeIn.actionWithDuration (contentTransitionDuration));
		this._rightContent.runAction (CCFadeIn.actionWithDuration (contentTransitionDuration));
		// The bound of 3 matches the size of _listButtons.
		for (int i = 0; i < 3; i++)
		{
			this._listButtons [i].Opacity = 255;
			this._listButtons [i].IsEnabled = true;
		}
	}
	
	public override void hideWithOrientation (MenuMovementOrientation orientation, float delay)
	{
		// Runs the base hide first, then takes down the hologram props.
		base.hideWithOrientation (orientation,delay);

		// hologram props
		this.hideListSelection ();
	}

	public void hideListSelection ()
	{
		for (int i = 0; i < 3; i++)
		{
			// Buttons vanish and are disabled first, so no category can be pressed while the
			// holograms flicker out.
			this._listButtons [i].Opacity = 0;
			this._listButtons [i].IsEnabled = false;
		}

		// Hologram content
		float contentTransitionDuration = 0.1f;
		
		// Icons fade out in 0.1 s, faster than their 0.3 s fade-in.
		this._leftContent.runAction (CCFadeOut.actionWithDuration (contentTransitionDuration));
		this._middleContent.runAction (CCFadeOut.actionWithDuration (contentTransitionDuration));
		this._rightContent.runAction (CCFadeOut.actionWithDuration (contentTransitionDuration));
		
		SoundUtils.sharedSoundUtils ().playEffect ("flickerOut");
		
		// Holograms
		this.makeNodeFlicker (_lHologram, false);
		this.makeNodeFlicker (_lHologramSide1, false);
		this.makeNodeFlicker (_lHologramSide2, false);
		
		this.makeNodeFlicker (_mHologram, false);
		this.makeNodeFlicker (_mHologramSide1, false);
		this.makeNodeFlicker (_mHologramSide2, false);
		
		this.makeNodeFlicker (_rHologram, false);
		this.makeNodeFlicker (_rHologramSide1, false);
		this.makeNodeFlicker (_rHologramSide2, false);
		
		// Holograms position
		CGSize winSize = Utils.winSize ();
		
		float centerx = winSize.width * 0.5f;
		
		float lHologramXPos = 27 * @global.IPTL();
		float mHologramXPos = centerx - 163 * @global.IPTL();
		float rHologramXPos = winSize.width - 27 * @global.IPTL();
		
		// Back to the window edges the pillars started from, so a later animateMenu can slide them
		// in again.
		float hologramTopYPos = winSize.height;
		float hologramBottomYPos = 0;
		
		// Waits _movementDuration (0.3 s), long enough for the 0.25 s flicker-out to finish,
		// before the pillars slide away.
		CCFiniteTimeAction delay = CCDelayTime.actionWithDuration (this._movementDuration); 
		
		this._tlPillar.runAction (CCSequence.actions (delay,
				CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (lHologramXPos, hologramTopYPos)),
				null)); 
		this._tmPillar.runAction (CCSequence.actions (delay,
				CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (mHologramXPos, hologramTopYPos)),
				null));
		this._trPillar.runAction (CCSequence.actions (delay,
				CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (rHologramXPos, hologramTopYPos)),
				null));
		
		this._blPillar.runAction (CCSequence.actions (delay,
				CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (lHologramXPos, hologramBottomYPos)),
				null)); 
		this._bmPillar.runAction (CCSequence.actions (delay,
				CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (mHologramXPos, hologramBottomYPos)),
				null)); 
		// As in animateMenu, the bottom-right pillar's sequence signals that all six have
		// finished, and then hideDone runs.
		this._brPillar.runAction (CCSequence.actions (delay,
				CCMoveTo.actionWithDuration (_movementDuration, new CGPoint (rHologramXPos, hologramBottomYPos)),
				CCCallFuncO.actionWithTarget (this, new SEL("hideDone"), null),
				null
				));
	}

	public void hideDone (object sender)
	{
		// Hides the off-screen pillars, the same state setupShopListSelection leaves them in.
		this._tlPillar.Visible = false;
		this._tmPillar.Visible = false;
		this._trPillar.Visible = false;
		
		this._blPillar.Visible = false;
		this._bmPillar.Visible = false;
		this._brPillar.Visible = false;
	}
	
	// PRESSED FUNCTIONS
	public override void backPressed (object sender)
	{
		// disable all touches
		this._menuShop.setIsTouchEnabled (false);
		// Both menus are turned off first, so a second tap can't start another switch while this
		// one runs.
		this._menu.setIsTouchEnabled (false);

		SoundUtils.sharedSoundUtils().playEffect ("clickOut");
		// Only the list-selection state returns to the main menu; any other state does nothing
		// here beyond the sound and turning off touch.
		switch (this._shopState)
		{
		case ShopMenuState.kShopMenuListSelection:
			// The switch takes _movementDuration + 0.2, 0.5 s with the value set in init.
			global::Manager.sharedManager().MenuMaster.switchToMainMenuWithOrientation (MenuMovementOrientation.kMenuMovementRightToLeft, _movementDuration + 0.2f);
			break;

		default:	
			break;
		}
	}
	
	public void coinsPressed (object sender)
	{
		// disable all touches
		this._menuShop.setIsTouchEnabled (false);
		this._menu.setIsTouchEnabled (false);

		SoundUtils.sharedSoundUtils().playEffect ("clickIn");
		// Opens the shop list in its coin state. powersPressed uses the same call with the power
		// state.
		global::Manager.sharedManager().MenuMaster.switchToShopListMenuWithOrientation (MenuMovementOrientation.kMenuMovementBottomToTop, ShopMenuState.kShopMenuCoinList, _movementDuration + 0.2f);
	}

	public void suitsPressed (object sender)
	{
		// disable all touches
		this._menuShop.setIsTouchEnabled (false);
		this._menu.setIsTouchEnabled (false);

		SoundUtils.sharedSoundUtils().playEffect ("clickIn");
		// Suits open their own menu, not the shop list that coins and powers share.
		global::Manager.sharedManager().MenuMaster.switchToSuitMenuWithOrientation (MenuMovementOrientation.kMenuMovementBottomToTop, _movementDuration + 0.2f);
	}

	public void powersPressed (object sender)
	{
		// disable all touches
		this._menuShop.setIsTouchEnabled (false);
		this._menu.setIsTouchEnabled (false);

		SoundUtils.sharedSoundUtils().playEffect ("clickIn");
		// Same switch as coinsPressed, with the power-list state.
		global::Manager.sharedManager().MenuMaster.switchToShopListMenuWithOrientation (MenuMovementOrientation.kMenuMovementBottomToTop, ShopMenuState.kShopMenuPowerList, _movementDuration + 0.2f);
	}
	
	/// <summary>
	/// Static factory that hides the base one and returns the result of init cast to ShopMenu.
	/// </summary>
	public static new ShopMenu node ()
	{
		return (ShopMenu)new ShopMenu().init();
	}
}
