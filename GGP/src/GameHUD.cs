/*
 * Builds and runs the in-game heads-up display: a frame in the top-right corner, coin and distance
 * counters, a pause button, and on-screen hazard warnings. init creates the menu, a sprite batch
 * node on the HUD frame's texture, the labels and the pause button, but leaves the menu hidden and
 * the collected sprites out of the batch node. bindToLevel attaches the menu to the game layer,
 * moves the sprites into the batch node, enables the button and registers the back-key callback,
 * and unbind reverses that. Pausing, resetting (optionally behind a white fade) and score updates
 * all go through the shared Manager's game layer.
 */
using System;
using Box2D.Collision.Shapes;
using Box2D;
using SolteLix;

/// <summary>
/// Implements DefeatPopupDelegate with empty handlers, so defeat popup callbacks change nothing on
/// the HUD.
/// </summary>
public class GameHUD : CCNode, DefeatPopupDelegate 
{
        

        /// <summary>
        /// Retained in init and released in dealloc; its Layer points at the game layer only
        /// between bindToLevel and unbind.
        /// </summary>
        protected   DelegateToLayerMenu _menu;
		protected   ExternalSpriteButtonMenuItem _pauseButton;
    
        protected   CCLabelBMFont _coinsLabelBM;
        protected   CCLabelBMFont _distanceLabelBM;
    
        /// <summary>
        /// Sprites built in init and added to _batchNode only when bindToLevel runs; unbind empties
        /// the batch node with cleanup.
        /// </summary>
        protected   NSMutableArray _sprites;
		protected   CCLabelTTF 	_textLabel;
    
        
        /// <summary>
        /// Null until bindToLevel creates it, and released again by removeAllWarnings, so
        /// warnAboutHazard must only be called while bound.
        /// </summary>
        protected   NSMutableArray _warnings;
		protected 	CCSpriteBatchNode _batchNode;
	
    public CCMenu Menu
{
    get{return menu();}
}
    
    public   CCMenu menu () 
    {
        return _menu;
    }
	
    public CCSpriteBatchNode BatchNode
{
    get{return batchNode();}
}
    
    public   CCSpriteBatchNode batchNode () 
    {
        return _batchNode;
    }
    
    /// <summary>
    /// Always uses the pause sprite and buttonClicked as the target, starts disabled until
    /// bindToLevel, and stores the button in _pauseButton, so a later call replaces that reference.
    /// The index becomes the tag that buttonClicked switches on.
    /// </summary>
    public   ExternalSpriteButtonMenuItem createButton (int index, CGPoint position, CGSize size) 
    {
		var button = (ExternalSpriteButtonMenuItem)ExternalSpriteButtonMenuItem.externalSpriteButtonMI( CCSprite.spriteWithSpriteFrameName("HudPauseButton.png"), this, new SEL("buttonClicked"));
		button.Position = position;
		button.DrawArea = global.DRAW_AREAS;
		button.setIsEnabled(false);
        button.setTopLeft(position, size);
		
        _menu.addChild(button);
		_pauseButton = button; 
        button.Tag = index;
		return button;
	}
    
    /// <summary>
    /// A highlight frame named sprite + "HL.png" is optional; if it is missing, HlSprite is left as
    /// it was. The normal sprite is always switched to sprite + ".png" and placed with the given
    /// anchor and position.
    /// </summary>
    public   void setSprite (string sprite, CGPoint position, CGPoint anchor, ExternalSpriteButtonMenuItem button) 
    {        
        var spriteFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(sprite+"HL.png");
        if (spriteFrame != null)
        {
            var spriteHL = CCSprite.spriteWithSpriteFrame(spriteFrame);
            spriteHL.AnchorPoint = anchor;
            spriteHL.Position = position;
            
            button.HlSprite = spriteHL;
        }
        
        button.NormalSprite.setDisplayFrame(CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(sprite+".png"));
        button.NormalSprite.AnchorPoint = anchor;
        button.NormalSprite.Position = position;
	}
    
    public  override  object init () 
    {

        if (base.init () != null) 
        {
            // Retained because _menu outlives this call; dealloc releases it.
            _menu = (DelegateToLayerMenu)DelegateToLayerMenu.menuWithItems(null).retain();
            _menu.Position = CGPoint.Zero;
            _menu.AnchorPoint = CGPoint.Zero;
            // Hidden until bindToLevel makes it visible, so the button cannot be seen before a
            // level is bound.
            _menu.Visible = false;
            addChild (_menu, 1000);
			
			var spriteFrame =  CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName("HudFrame.png");
			
			// The batch node draws from the HUD frame's texture, so only sprites from that same
			// texture can be added to it.
			_batchNode = CCSpriteBatchNode.batchNodeWithTexture(spriteFrame.Texture).retain();
			addChild(_batchNode);

            CGSize winSize = Utils.winSize();

            _sprites = new NSMutableArray().init();
            
            var hudFrame = CCSprite.spriteWithSpriteFrameName("HudFrame.png");
            hudFrame.AnchorPoint = new CGPoint(1.0f, 1.0f); //anchor in upper right corner
            hudFrame.Position = new CGPoint(winSize.width, winSize.height);
            _sprites.addObject(hudFrame);
            
            // Vertical gap between the coin row and the distance row, scaled by global.IPTL() like
            // the other pixel offsets.
            var wordDistance = (int)(5*global.IPTL()) ;
            var statsFont = ResourceManager.sharedResourceManager().customBundle().processResourceName( ("BlairITC-Bold"+"_22"));
            statsFont += ".fnt";
            _coinsLabelBM = CCLabelBMFont.labelWithString("100.000", statsFont);
            _coinsLabelBM.setString("0");
			_coinsLabelBM.AnchorPoint = new CGPoint(1.0f, 0);
            // The label's right edge sits 40% of the frame width plus 27 scaled units left of the
            // screen edge, and its baseline half the frame height below the top. For example, a
            // 480x320 screen, a 200x80 frame and IPTL 1 give (480 - 80 - 27, 320 - 40) = (373,
            // 280).
            var coinsPosition = new CGPoint(winSize.width - hudFrame.ContentSize.width * 0.4f - 27*global.IPTL(), (hudFrame.Position.y -hudFrame.ContentSize.height * 0.5f) ) ;
            _coinsLabelBM.Position = coinsPosition;
            addChild(_coinsLabelBM, 1);
            var coinImage = CCSprite.spriteWithSpriteFrameName("HudStatsCoin.png");
            coinImage.AnchorPoint = new CGPoint(1.0f, 0.0f);
            // The coin icon's right edge is at the 40% mark, just right of the label, and it is
            // lowered by 2 scaled units to line up with the digits.
            var coinImagePosition =new CGPoint( winSize.width - hudFrame.ContentSize.width * 0.4f, (hudFrame.Position.y -hudFrame.ContentSize.height * 0.5f - 2*global.IPTL() ));
            coinImage.Position = coinImagePosition;
            _sprites.addObject(coinImage);
            
            _distanceLabelBM = CCLabelBMFont.labelWithString("100.000", statsFont);
            _distanceLabelBM .setString("0");
			_distanceLabelBM.AnchorPoint = new CGPoint(1, 0);
            // One row lower than the coins: the baseline drops by wordDistance plus the label's
            // own height, then rises by 2 scaled units.
            var distanceLabelPosition =new CGPoint( winSize.width - hudFrame.ContentSize.width * 0.4f - 27*global.IPTL(), (hudFrame.Position.y -hudFrame.ContentSize.height * 0.5f -wordDistance-  _distanceLabelBM.ContentSize.height + 2*global.IPTL() ) );
            _distanceLabelBM.Position = distanceLabelPosition;
            
            var mIndicator = CCLabelBMFont.labelWithString("M", statsFont);       
            mIndicator.AnchorPoint = new CGPoint(1, 0);
            // Anchored at 39% rather than 40% of the frame width, so the "M" ends further right
            // than the distance digits and follows them.
            mIndicator.Position = new CGPoint( winSize.width - hudFrame.ContentSize.width * 0.39f, _distanceLabelBM.Position.y + 2*global.IPTL()) ;
            mIndicator.Scale = 0.9f;
            addChild(mIndicator, 1);
            
            // Added after the indicator, so at the same z value it draws over it.
            addChild(_distanceLabelBM, 1);
            
			// The button area takes the whole HUD frame's size. setSprite then pins the visible
			// sprites to the top-right corner with an upper-right anchor, independent of the
			// button position.
			var button = createButton (0, new CGPoint(winSize.width - 200*global.IPTL(), winSize.height), new CGSize(hudFrame.ContentSize.width, hudFrame.ContentSize.height)); 
			setSprite("HudPauseButton", new CGPoint(winSize.width, winSize.height), new CGPoint(1.0f, 1.0f), button);
			
			var pts = CCLabelTTF.labelWithString("unused", "prometheanbe.ttf", 49*global.IPTL());
            var smallerFont = CCLabelTTF.labelWithString("unused", "BlairITC-Bold.ttf", 23*global.IPTL());
            var smallFont = CCLabelTTF.labelWithString("unused", "BlairITC-Bold.ttf", 24*global.IPTL());
        }
        return this;
    }
    
    public  override  void dealloc () 
    {
        // Observers are removed before the retained members are released, so no notification
        // reaches a half-freed HUD.
        NSNotificationCenter.defaultCenter().removeObserver (this);
        global.SAFE_RELEASE_VAR (ref _menu, false);
        global.SAFE_RELEASE_VAR (ref _batchNode, false);
        global.SAFE_RELEASE_VAR (ref _sprites, false);
        base.dealloc ();
    }
    
    /// <summary>
    /// Must run after init and before unbind. It activates what init prepared and creates a fresh
    /// _warnings list for this level.
    /// </summary>
    public   void bindToLevel () 
    {
        _menu.Layer = Manager.sharedManager().GameLayer;
        _menu.Visible = true;
		
		if (_pauseButton.NormalSprite != null)
			_batchNode.addChild(_pauseButton.NormalSprite);
		
		// The highlight sprite is added only when it differs from the normal sprite, so a single
		// shared sprite is not added to the batch node twice.
		if(_pauseButton.NormalSprite != _pauseButton.HlSprite)
			_batchNode.addChild(_pauseButton.HlSprite);
		
        _pauseButton.setIsEnabled(true);
        _pauseButton.DrawArea = global.DRAW_AREAS;
		
        if (_sprites != null)
			foreach (CCSprite item in _sprites)
				_batchNode.addChild(item);
        
        _warnings = new NSMutableArray().init();

        // The back key triggers pauseGame only while the pause button is enabled, so it is ignored
        // while a pause is already in progress.
        BackCallbackManager.sharedManager().addCallback(this, new SEL("pauseGame"), () => { return _pauseButton.IsEnabled; } );
    }
    
    /// <summary>
    /// Removing all warnings also releases _warnings. The batch node is then emptied and this
    /// node's actions and schedules are stopped, which leaves the HUD as init left it apart from
    /// those sprites.
    /// </summary>
    public   void unbind () 
    {
        BackCallbackManager.sharedManager().removeCallback(this, null);
        removeAllWarnings();
        _menu.Layer = null;
        _menu.Visible = false;
        _batchNode.removeAllChildrenWithCleanup (true);
        stopAllActions ();
        unscheduleAllSelectors ();
    }
    
    public   void realUserResetGame () 
    {
        resetGame();
    }
    
    /// <summary>
    /// With fade, a transparent white layer fades in over 0.15 s, the reset runs while the screen
    /// is fully white, and the layer then fades out over 0.15 s and removes itself.
    /// </summary>
    public   void userResetGameWithFade (bool fade) 
    {
        if(!fade)
        {
            realUserResetGame();
            return;
        }
        CGSize winSize = Utils.winSize();
        var fadeLayer = CCColorLayer.layerWithColor(new ccColor4B(255, 255, 255, 0), winSize.width, winSize.height);
        addChild(fadeLayer, 2000);
        fadeLayer.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.15f), CCCallFunc.actionWithTarget(this, new SEL("realUserResetGame")), CCFadeOut.actionWithDuration(0.15f), RemoveFromParentAction.action(), null));       
        
    }
    
    public   void userResetGame () 
    {
        userResetGameWithFade(true);
    }
    
    public   void resetGame () 
    {
        Manager.sharedManager().GameLayer.resetGame();
    }
    
    public   void pauseGame () 
    {
        // Does nothing when the game layer refuses a pause, and in that case the button stays
        // enabled.
        if(!Manager.sharedManager().GameLayer.canPauseGame())
            return;
        // A dark overlay (alpha 220) sits at z 1001, above the menu at 1000.
        var layer = (PauseLayer) PauseLayer.layerWithColor(new ccColor4B(0, 0, 0, 220));
        addChild(layer, 1001);
        // Disabled so that neither a tap nor the back key can pause twice; it stays off until
        // enableButton runs, which is the selector handed to the pause system.
        _pauseButton.setIsEnabled(false);
        Manager.sharedManager().GameLayer.PauseSystem.pause(layer.@class().description(), true, true, false, this, new SEL("enableButton"));
        SoundUtils.sharedSoundUtils().playEffect("clickIn");
        
    }
    
    public   void enableButton () 
    {
        _pauseButton.setIsEnabled(true);
    }
    
    public   void buttonClicked (ExternalSpriteButtonMenuItem button) 
    {
        var tag = button.Tag;
        // Only tag 0, the pause button, has an action; any other tag is ignored.
        switch (tag)
        {
            case 0:
            pauseGame();
            
            break;
        }
    }
    
    public   void setCoins (int coins) 
    {
        _coinsLabelBM.setString(Utils.sharedUtils().formattedNumberStringFromInt (coins));
    }
    
    public   void setDistance (float distance) 
    {
        // Negative distances show as their magnitude and the fraction is dropped: -12.7 is shown
        // as 12.
        _distanceLabelBM.setString(Utils.sharedUtils().formattedNumberStringFromInt ((int)Math.Abs (distance) ));
    }
    
    public   void displayText (string text, CGPoint pos) 
    {
        // Each call creates a new label and points _textLabel at it, while earlier labels keep
        // running their own animations.
        _textLabel = CCLabelTTF.labelWithString(text, new CGSize(500 * global.IPTL(), 100* global.IPTL()), UITextAlignment.Center, UILineBreakMode.WordWrap, "prometheanbe.ttf", 40 * global.IPTL());
        _textLabel.Color = new ccColor3B(5, 232, 39);
        //Set the Position to center
        pos = new CGPoint(Utils.winSize().width*0.5f, Utils.winSize().height*0.5f);
        _textLabel.Position = pos;
        addChild(_textLabel, 1);
        //Animation Stuff
        _textLabel.Opacity = 0;
        CCFadeIn fadeIn = CCFadeIn.actionWithDuration(0.6f);
        // The label fades in while an elastic move raises it 30 scaled units over 0.6 s. It then
        // waits 0.3 s, fades out over 0.6 s and removes itself.
        CCSequence moveInFade = CCSequence.actions((CCFiniteTimeAction)CCSpawn.actions(fadeIn, CCEaseElastic.actionWithAction(CCMoveBy.actionWithDuration(0.6f, new CGPoint(0,30*global.IPTL()))), null),
                                                   CCDelayTime.actionWithDuration(0.3f), 
                                                   CCFadeOut.actionWithDuration(0.6f), 
                                                   RemoveFromParentAction.action(),
                                                   null);
        _textLabel.stopAllActions();
        _textLabel.runAction(moveInFade);
    }
    
    /// <summary>
    /// Each warning is both kept in _warnings and added as a child, so removing it must touch both;
    /// HazardWarning.removeWarning does both.
    /// </summary>
    public   void warnAboutHazard (Coin coin) 
    {
        var warning = (HazardWarning)new HazardWarning().initWithHazard(coin).autorelease();
        _warnings.addObject(warning);
        addChild(warning);
    }
    
    public   void removeWarning (HazardWarning warning) 
    {
        _warnings.removeObject(warning);
    }
    
    public   void removeAllWarnings () 
    {
       // Iterates over a copy because each warning's removeWarning takes itself out of _warnings
       // during the loop.
       var array = NSArray.arrayWithArray(_warnings);
        foreach (HazardWarning warning  in array)
        {
            warning.removeWarning();
        }
        _warnings.removeAllObjects();
        // After this _warnings is released, so bindToLevel must run again before new warnings can
        // be added.
        global.SAFE_RELEASE_VAR (ref _warnings, false);
        
    }
    
    public   void defeatPopupShown () 
    {
    }
    
    public   void defeatPopupHiddenAndViewSolution (bool viewSolution) 
    {        
    }
    
    public static GameHUD node () 
    {
        return (GameHUD)new GameHUD().init();
    }
}
