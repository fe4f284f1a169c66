/*
 * Runs the main menu scene. init always builds the pod, then builds either a touch-to-continue
 * logo screen (while the savegame's isInit flag is set) or the button menu. On the logo path,
 * onEnter registers a touch delegate that swallows touches, and the first completed touch clears
 * the flag, builds the menu, slides it in and fades the logo out. On the menu path, onEnter parks
 * the buttons offscreen, and transitionEnded slides them in and may start the character's
 * appearing animation. Character states change only through changeMenuStateTo, and
 * renretixAnimationEnded chains them: appearing leads to idle, level-up leads to idle level-up,
 * and the end of the light-trail effect opens the level-up popup.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using SharpDX.Toolkit;



public class MainMenu : MenuScene, RENRETIXAnimationProtocol
{
    /// <summary>
    /// Only slots 0 (shop), 1 (options) and 2 (play) are ever filled, so the visibility loops
    /// null-check every slot. setMenuStartPosition and setMenuFinalPosition index slots 0 to 2
    /// directly, so createMainMenu must run before them.
    /// </summary>
    MonstersGenericButton[] _buttons = new MonstersGenericButton[5];
    /// <summary>
    /// Vertical position of the options button as a fraction of window height; the shop and play
    /// buttons are placed relative to it.
    /// </summary>
    private const float OPTIONS_HEIGHT_FACTOR = 0.45f;

    
    /// <summary>
    /// Built only by createMainMenu, so on the logo path it stays null until the first touch ends.
    /// </summary>
    protected CCMenu _menu;
    /// <summary>
    /// Stored by showWithOrientation; transitionEnded starts the appearing animation only when this
    /// is TopToBottom.
    /// </summary>
    protected MenuMovementOrientation _lastOrientation;

    /// <summary>
    /// These four logo-screen nodes are created only in createLogo and faded out in destroyLogo.
    /// </summary>
    protected CCSprite _shadow;
    protected CCSprite _logo;

    protected CCSprite _userInfoSprite;
    protected CCLabelTTF _userInfoLabel;

    /// <summary>
    /// Holds the id returned by playEffect for the looping sound; 0 means nothing has played yet,
    /// and stopLoop checks for it.
    /// </summary>
    protected int _loopSoundId;

    /// <summary>
    /// renretixAnimationEnded compares against this by reference to tell the light trail apart from
    /// the character.
    /// </summary>
    protected RENRETIXAnimationNode _sfxLevelUpAnim;

    protected LevelUpRewardPopup _popup;

    protected BuySuitMenu _suitMiniMenu;
    
    /// <summary>
    /// Purges unused textures, builds the pod, then picks the logo screen or the button menu from
    /// the savegame's isInit flag.
    /// </summary>
    public override object init()
    {
        if (base.init() != null)
        {
            _loopSoundId = 0;
            CCTextureCache.sharedTextureCache().removeUnusedTextures();
            createPod();
            if (Savegame.sharedSavegame().isInit())
                createLogo();
            else
                createMainMenu();
        }

        return this;
    }

    /// <summary>
    /// The resting x of the animated buttons is the window width plus this scaled offset, e.g. 1280
    /// + 90 = 1370 when IPTL is 1.
    /// </summary>
    private static float BUTTON_CORNER_OFFSET
    {
        get
        {
            return 90.0f * global.IPTL();
        }
    }

    private static float SPACE_BETWEEN_BUTTONS
    {
        get
        {
            return 14.0f * global.IPTL();
        }
    }

    /// <summary>
    /// Kept as fields because purchaseStateChanged relabels and refits this label against this
    /// button later.
    /// </summary>
    CCLabelTTF achievText;
    CCMenuItemSprite achievButton;
    
    public void createPod()
    {
        setupMenuWithPod(true, true, true);
        setupTopLabelAsCloneCount();
    }

    /// <summary>
    /// Every position is a fraction of the window size. The label sits at the same point as the
    /// touch-screen sprite, and blinks forever: 0.5 s fade in, then 0.5 s fade out.
    /// </summary>
    public void createLogo()
    {
        var ws = Utils.winSize();

        _shadow = CCSprite.spriteWithSpriteFrameName("MainMenuLogoShadow.png");
        float desiredLogoWidth = ws.width * 0.85f;
        // Only width is stretched: for a 1280-wide window the target is 1088, so a 544-wide shadow
        // gets ScaleX 2. Its right-edge anchor at 1.1 × width pushes its end past the right side
        // of the screen.
        _shadow.ScaleX = desiredLogoWidth / _shadow.ContentSize.width;
        _shadow.AnchorPoint = new CGPoint(1.0f, 0.5f);
        _shadow.Position = new CGPoint(ws.width * 1.1f, ws.height * 0.5f);
        base.addChild(_shadow);

        _logo = CCSprite.spriteWithSpriteFrameName("MainMenuLogo.png");
        _logo.Position = new CGPoint(ws.width * 0.68f, ws.height * 0.54f);
        base.addChild(_logo);

        _userInfoSprite = CCSprite.spriteWithSpriteFrameName("MainMenuTouchScreenButton.png");
        _userInfoSprite.Position = new CGPoint(ws.width * 0.7f, ws.height * 0.24f);
        base.addChild(_userInfoSprite);

        _userInfoLabel = CCLabelTTF.labelWithString(global.GET_TEXT("mainMenu_touchToContinue"), @"prometheanbe.ttf", 38.0f * global.IPTL());
        _userInfoLabel.Position = new CGPoint(ws.width * 0.7f, ws.height * 0.24f);
        base.addChild(_userInfoLabel);
        _userInfoLabel.runAction(CCRepeatForever.actionWithAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.5f), CCFadeOut.actionWithDuration(0.5f), null)));
    }
    /// <summary>
    /// Casts to CCNode, so a non-node argument throws InvalidCastException; the removal runs with
    /// cleanup enabled.
    /// </summary>
    public void removeChild(object child)
    {
        removeChild((CCNode)child, true);
    }
    /// <summary>
    /// Each node fades for 0.2 s and then removes itself without cleanup; the fields still point at
    /// the removed nodes. createLogo must have run first, or these calls hit null fields.
    /// </summary>
    public void destroyLogo()
    {
        _shadow.runAction(CCSequence.actions( CCFadeOut.actionWithDuration(0.2f), RemoveFromParentAction.actionWithCleanup(false), null));
        _logo.runAction(CCSequence.actions( CCFadeOut.actionWithDuration(0.2f), RemoveFromParentAction.actionWithCleanup(false), null));
        _userInfoLabel.runAction(CCSequence.actions( CCFadeOut.actionWithDuration(0.2f), RemoveFromParentAction.actionWithCleanup(false), null));
        _userInfoSprite.runAction(CCSequence.actions( CCFadeOut.actionWithDuration(0.2f), RemoveFromParentAction.actionWithCleanup(false), null));
    }

    /// <summary>
    /// Height shared by the options and shop buttons; the play button uses a taller 102 × IPTL.
    /// </summary>
    private static float BUTTONS_HEIGHT
    {
        get
        {
            return 95.0f * global.IPTL();
        }
    }

    /// <summary>
    /// Builds the menu and its three stacked buttons, two sprite items with separate labels, and
    /// the suit mini menu. It leaves the buttons hidden, so they appear only through animateMenu.
    /// </summary>
    public void createMainMenu()
    {
        var ws = Utils.winSize();

        CCMenuItemFont.setFontSize((int)(70 * global.IPTL()));
   
        _menu = CCMenu.menuWithItems(null);
        _menu.Position = CGPoint.Zero;
        _menu.AnchorPoint = CGPoint.Zero;

        CGSize btnSize;

        // Options button
        CGPoint anchorBtn = new CGPoint(1.0f, 0.5f);
        btnSize = new CGSize(533.0f * global.IPTL(), BUTTONS_HEIGHT);
        // Options is anchored by its right edge at the screen edge, at 45% height, e.g. y = 324
        // for a 720-high window.
        CGPoint btnPosition = new CGPoint(ws.width, ws.height * OPTIONS_HEIGHT_FACTOR);
        MonstersGenericButton _optionsButton = (MonstersGenericButton)MonstersGenericButton.genericButtonWithText(global.GET_TEXT("mainMenu_options"), (int)(60 * global.IPTL()));
        _optionsButton.setupPosition(new CGPoint(btnPosition.x, btnPosition.y), anchorBtn, this, _menu, btnSize, 10);

        // The label is fitted to the button width minus 200 × IPTL, which leaves room on both
        // sides of the text.
        Utils.FitTextToWidth(_optionsButton.TopContent, btnSize.width - (200.0f * global.IPTL()));

        //Accounting for larger shadow, adjust
        _optionsButton.TopContent.Position = new CGPoint(_optionsButton.TopContent.Position.x - 10.0f * global.IPTL(), _optionsButton.TopContent.Position.y);

        if (NSObject.CurrentCultureName == "zh-cn")
        {
            _optionsButton.TopContent.Scale = 0.9f;
        }

        _optionsButton.MenuItem.DrawArea = global.DRAW_AREAS;

        _optionsButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("optionsPressed:"), this);

        // Slot order is shop 0, options 1, play 2; setMenuStartPosition and setMenuFinalPosition
        // rely on it.
        _buttons [1] = _optionsButton;

        // Play button
        btnSize = new CGSize(574.0f * global.IPTL(), 102.0f * global.IPTL());
        // Play goes below options by the gap plus its own height: 324 − 14 − 102 = 208 when IPTL
        // is 1.
        btnPosition = new CGPoint(_optionsButton.Position.x, _optionsButton.Position.y - SPACE_BETWEEN_BUTTONS - btnSize.height);
        MonstersGenericButton _playButton = (MonstersGenericButton)MonstersGenericButton.genericButtonWithText(global.GET_TEXT("mainMenu_play"), (int)(80 * global.IPTL()));
        _playButton.setupPosition(new CGPoint(btnPosition.x, btnPosition.y), anchorBtn, this, _menu, btnSize, 10);

        //Accounting for larger shadow, adjust
        _playButton.TopContent.Position = new CGPoint(_playButton.TopContent.Position.x - 10.0f * global.IPTL(), _playButton.TopContent.Position.y);
        Utils.FitTextToWidth(_playButton.TopContent, btnSize.width - (200.0f * global.IPTL()));
        if (NSObject.CurrentCultureName == "zh-cn")
        {
            _playButton.TopContent.Scale = 1.1f;
        }

        _playButton.MenuItem.DrawArea = global.DRAW_AREAS;

        _playButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("playPressed:"), this);

        _buttons [2] = _playButton;

        // Shop button
        btnSize = new CGSize(483.0f * global.IPTL(), BUTTONS_HEIGHT);
        // Shop goes above options by the gap plus its own height: 324 + 14 + 95 = 433 when IPTL is
        // 1.
        btnPosition = new CGPoint(_optionsButton.Position.x, _optionsButton.Position.y + SPACE_BETWEEN_BUTTONS + btnSize.height);
        MonstersGenericButton _shopButton = (MonstersGenericButton)MonstersGenericButton.genericButtonWithText(global.GET_TEXT("mainMenu_shop"), (int)(60 * global.IPTL()));
        _shopButton.setupPosition(new CGPoint(btnPosition.x, btnPosition.y), anchorBtn, this, _menu, btnSize, 10);

        //Accounting for larger shadow, adjust
        _shopButton.TopContent.Position = new CGPoint(_shopButton.TopContent.Position.x - 10.0f * global.IPTL(), _shopButton.TopContent.Position.y);
        Utils.FitTextToWidth(_shopButton.TopContent, btnSize.width - (200.0f * global.IPTL()));
        if (NSObject.CurrentCultureName == "zh-cn")
        {
            _shopButton.TopContent.Scale = 0.9f;
        }

        _shopButton.MenuItem.DrawArea = global.DRAW_AREAS;

        _shopButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("shopPressed:"), this);

        _buttons [0] = _shopButton;
        
        // Xbox Live Leaderboards button
        achievButton = CCMenuItemSprite.itemFromNormalSprite(
                                                             CCSprite.spriteWithSpriteFrameName("MainMenuAchievementsButton.png"),
                                                             CCSprite.spriteWithSpriteFrameName("MainMenuAchievementsButtonHL.png"),
                                                             null, this, new SEL("showLeaderboards"));
        achievButton.AnchorPoint = new CGPoint(0.5f, 0.0f);
        // Bottom-centre anchor at 38% of the width puts the item flush with the bottom of the
        // screen.
        achievButton.Position = new CGPoint(ws.width * 0.38f, 0.0f);

        _menu.addChild(achievButton, 4);
        
        if (global.IS_WIDESCREEN)
        {
            // Stretches by 1.25, but the width is truncated to an int first. For example, content
            // 201 gives 251, so ScaleX is about 1.2488.
            int width = (int)(achievButton.ContentSize.width * 1.25f);
            achievButton.ScaleX = width / achievButton.ContentSize.width;
        }
 
        // Scaled by IPTL normally; the zh-cn value of 5 is not scaled.
        float yOffset = -3.0f * global.IPTL();
        if (NSObject.CurrentCultureName == "zh-cn")
        {
            yOffset = 5.0f;
        }

        // Trial mode shows a purchase prompt instead of the leaderboards text;
        // purchaseStateChanged repeats this choice when the purchase state changes.
        string labelText = Utils.IsTrialMode ? NSObject.NSLocalizedString("Buy Full Game", "") : global.GET_TEXT("mainMenu_XboxLiveLeaderboards");
        achievText = CCLabelTTF.labelWithString(labelText, @"prometheanbe.ttf", 42.0f * global.IPTL());
        // Centred on the item's x, with y at half the item height minus 40% of the label height,
        // plus the offset. The label is added to the scene, not to the menu, so it does not move
        // with the item.
        achievText.setPosition(new CGPoint(achievButton.Position.x, (float)(achievButton.ContentSize.height * 0.5f - achievText.ContentSize.height * 0.4f + yOffset)));
        ((CCSprite)achievText).setColor(new ccColor3B(215, 240, 255));
        Utils.FitTextWidth(achievText, achievButton, 40.0f);
        // z 4 draws the label above _menu, which is added at z 2.
        base.addChild(achievText, 4);


        CCMenuItemSprite showAchievementsButton = CCMenuItemSprite.itemFromNormalSprite(
                                                                                        CCSprite.spriteWithSpriteFrameName("MainMenuScoresButton.png"),
                                                                                        CCSprite.spriteWithSpriteFrameName("MainMenuScoresButtonHL.png"),
                                                                                        null, this, new SEL("showAchievements"));
        showAchievementsButton .AnchorPoint = new CGPoint(0.5f, 1.0f);
        // Top-centre anchor at 74% of the width hangs this item from the top edge of the screen.
        showAchievementsButton .Position = new CGPoint(ws.width * 0.74f, ws.height);
        
        _menu.addChild(showAchievementsButton, 4);
        
        if (global.IS_WIDESCREEN)
        {
            int width = (int)(showAchievementsButton.ContentSize.width * 1.25f);
            showAchievementsButton.ScaleX = width / showAchievementsButton.ContentSize.width;
        }
        
        // Outside zh-cn the offset keeps its earlier −3 × IPTL value.
        if (NSObject.CurrentCultureName == "zh-cn")
        {
            yOffset = 17.0f;
        }

        CCLabelTTF showAchievText = CCLabelTTF.labelWithString(NSObject.NSLocalizedString("achievements", ""), @"prometheanbe.ttf", 42.0f * global.IPTL());
        // Places the label one label-height below the top edge, nudged up by 2 × IPTL plus the
        // offset.
        showAchievText.setPosition(new CGPoint(showAchievementsButton.Position.x, showAchievementsButton.Position.y - showAchievText.ContentSize.height + 2.0f * global.IPTL() + yOffset));
        ((CCSprite)showAchievText).setColor(new ccColor3B(215, 240, 255));
        Utils.FitTextWidth(showAchievText, showAchievementsButton, 40.0f);
        base.addChild(showAchievText, 4);
        
        // Hidden here so the buttons show up only when setMenuFinalPosition slides them in.
        for(int i = 0; i < 5; i++)
        {
            if(_buttons[i] != null)
                _buttons[i].Visible = false;
        }

        createSuitRelatedStuff();
        _suitMiniMenu.notifyEnterTransitionEnded();
        // The menu goes in at z 2, below the labels and the suit menu at z 4.
        base.addChild(_menu, 2);
    }

    public void createSuitRelatedStuff()
    {       
        _suitMiniMenu = (BuySuitMenu)new BuySuitMenu().init().autorelease();
        _suitMiniMenu.AnchorPoint = CGPoint.Zero;
        
        _suitMiniMenu.Position = new CGPoint(0, 45.0f * global.IPTL());
            
        base.addChild(_suitMiniMenu, 4);
    }

    
    /// <summary>
    /// Fades the loop to silence over 0.3 s. It leaves _loopSoundId unchanged.
    /// </summary>
    public void stopLoop()
    {
        if (_loopSoundId != 0)
            SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0.0f, _loopSoundId, 0.3f);
    }
    
    public void playLoop()
    {
        // Looping effect, started again on every transitionEnded, including on the logo path.
        _loopSoundId = SoundUtils.sharedSoundUtils().playEffect("cloneLoop", 1.0f, true);
    }
    
    public void playBirth()
    {
        SoundUtils.sharedSoundUtils().playEffect("morph");
    }
    
    /// <summary>
    /// Shows the character for every orientation except TopToBottom; in that case transitionEnded
    /// plays the appearing animation instead.
    /// </summary>
    public override void showWithOrientation(MenuMovementOrientation orientation, float delay)
    {
        base.showWithOrientation(orientation, delay);
        _lastOrientation = orientation;
        if(_lastOrientation != MenuMovementOrientation.kMenuMovementTopToBottom && _menuGuy != null)
        	_menuGuy.Visible = true;
    }
    
    /// <summary>
    /// Order matters: the buttons first jump offscreen, then the slide-in actions are scheduled
    /// from there.
    /// </summary>
    public void animateMenu()
    {
        setMenuStartPosition();
        setMenuFinalPosition();
    }
    
    /// <summary>
    /// Hides the buttons if shop is visible, then moves each one right of the resting anchor by its
    /// own width. For example, options at 533 wide ends at x = 1370 + 533 = 1903.
    /// </summary>
    public void setMenuStartPosition()
    {
        if(_buttons[0].Visible)
        {
            for(int i = 0; i < 5; i++)
            {
                if(_buttons[i] != null)
                    _buttons[i].Visible = false;
            }
        }
        CGSize winSize = Utils.winSize();
        // The options height is used for the vertical step above and below. createMainMenu instead
        // used each button's own height.
        CGSize btnSize = _buttons[1].ContentSize;
        CGPoint anchorPoint = new CGPoint(winSize.width + BUTTON_CORNER_OFFSET, winSize.height * OPTIONS_HEIGHT_FACTOR);
        CGPoint newPos = new CGPoint(anchorPoint.x + _buttons[1].ContentSize.width, anchorPoint.y);
        
        _buttons [1].Position = newPos;

        newPos = new CGPoint(anchorPoint.x + _buttons[0].ContentSize.width, anchorPoint.y + SPACE_BETWEEN_BUTTONS + btnSize.height);
        _buttons [0].Position = newPos;

        newPos = new CGPoint(anchorPoint.x + _buttons[2].ContentSize.width, anchorPoint.y - SPACE_BETWEEN_BUTTONS - btnSize.height);
        _buttons [2].Position = newPos;
    }
    
    /// <summary>
    /// Shows the buttons and slides each one to the anchor x in 0.3 s, easing with rate 1. The
    /// starts are staggered: shop after 0.1 s, options after 0.2 s, play after 0.3 s.
    /// </summary>
    public void setMenuFinalPosition()
    {
        for(int i = 0; i < 5; i++)
        {
            if(_buttons[i] != null)
                _buttons[i].Visible = true;
        }
        CGSize winSize = Utils.winSize();

        CGSize btnSize = _buttons[1].ContentSize;
        CGPoint anchorPoint = new CGPoint(winSize.width + BUTTON_CORNER_OFFSET , winSize.height * OPTIONS_HEIGHT_FACTOR);
        
       	CGPoint newPos = anchorPoint;
        _buttons [1].runAction(CCSequence.actions(CCDelayTime.actionWithDuration(0.2f), CCEaseOut.actionWithAction(CCMoveTo.actionWithDuration(0.3f, newPos), 1f), null));

        newPos = new CGPoint(anchorPoint.x, anchorPoint.y + SPACE_BETWEEN_BUTTONS + btnSize.height);
        _buttons [0].runAction(CCSequence.actions(CCDelayTime.actionWithDuration(0.1f), CCEaseOut.actionWithAction(CCMoveTo.actionWithDuration(0.3f, newPos), 1f), null));

        newPos = new CGPoint(anchorPoint.x, anchorPoint.y - SPACE_BETWEEN_BUTTONS - btnSize.height);
        _buttons [2].runAction(CCSequence.actions(CCDelayTime.actionWithDuration(0.3f), CCEaseOut.actionWithAction(CCMoveTo.actionWithDuration(0.3f, newPos), 1f), null));
    }
    
    public void playButtons()
    {
        SoundUtils.sharedSoundUtils().playEffect("mainButton");
    }
    
    /// <summary>
    /// Starts the menu music and hides the character, with the birth sound if it is appearing. The
    /// logo path registers a touch delegate at priority −127 that swallows touches. The menu path
    /// parks the buttons, observes purchase changes, registers the back callback and lets the back
    /// key exit.
    /// </summary>
    public override void onEnter()
    {
        base.onEnter();
        SoundUtils.sharedSoundUtils().playMusic("musicMenu", 0.5f, true, false);

        if(_menuGuy != null)
            _menuGuy.Visible = false;

        if(_state == MenuGuyState.kMainMenuGuyAppearing)
            playBirth();
        
        if(Savegame.sharedSavegame().isInit())
        {
            CCTouchDispatcher.sharedDispatcher().addTargetedDelegate(this, -127, true);
        }
        else
        {
			setMenuStartPosition();
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("purchaseStateChanged"), "PURCHASE_STATE_CHANGED", null);			
            BackCallbackManager.sharedManager().addCallback(this,new SEL("backButtonPressed"),()=>true);
            SharpDXApp.MainPage.ExitOnBackKeyPress = true;
		}
    }
    
    public override void transitionEnded()
    {
        if(_suitMiniMenu != null)
            _suitMiniMenu.notifyEnterTransitionEnded();

        playLoop();
        
        // On the logo path, the menu animation waits for the touch handled in ccTouchEnded.
        if(Savegame.sharedSavegame().isInit())
            return;
        
        animateMenu();
        
        if(_lastOrientation == MenuMovementOrientation.kMenuMovementTopToBottom)
            changeMenuStateTo(MenuGuyState.kMainMenuGuyAppearing);

        // Re-enables the menu that playPressed, optionsPressed or shopPressed disabled.
        _menu.IsTouchEnabled = true;
    }
    
    /// <summary>
    /// Undoes the onEnter registrations for both paths; removal runs whichever path registered
    /// them.
    /// </summary>
    public override void onExit()
    {
        NSNotificationCenter.defaultCenter().removeObserver(this, "PURCHASE_STATE_CHANGED", null);
        SharpDXApp.MainPage.ExitOnBackKeyPress = false;
        CCTouchDispatcher.sharedDispatcher().removeDelegate(this);
        
        stopLoop();
        base.onExit();
    }
    
    /// <summary>
    /// Same label choice as createMainMenu, refitted because the new text can differ in width.
    /// </summary>
    public void purchaseStateChanged()
    {
        string labelText = Utils.IsTrialMode ? NSObject.NSLocalizedString("Buy Full Game", "") : global.GET_TEXT("mainMenu_XboxLiveLeaderboards");
        achievText.setString(labelText);
        Utils.FitTextWidth(achievText, achievButton, 40.0f);
    }
    
    /// <summary>
    /// Claims every touch so that ccTouchEnded receives it.
    /// </summary>
    public override bool ccTouchBegan(UITouch touch, UIEvent @event)
    {
        return true;
    }

    /// <summary>
    /// The flag is cleared first, so later scenes take the menu path. createMainMenu must come
    /// before animateMenu, which indexes _buttons. Removing the delegate lets later touches reach
    /// the new menu.
    /// </summary>
    public override void ccTouchEnded(UITouch touch, UIEvent @event)
    {
        if (Savegame.sharedSavegame().isInit())
        {
            Savegame.sharedSavegame().setIsInit(false);
            createMainMenu();
            animateMenu();
            destroyLogo();
            CCTouchDispatcher.sharedDispatcher().removeDelegate(this);
        }
    }
    
    /// <summary>
    /// A needed title update shows its message. Trial mode adds a promotional screen to the parent
    /// at z 9999. Otherwise the achievements UI opens.
    /// </summary>
    public void showAchievements(object sender)
    {
        SoundUtils.sharedSoundUtils().playEffect("clickIn");

        if (XBoxLIVE.IsUpdateNeeded)
        {
            XBoxLIVE.DisplayTitleUpdateMessage();
            return;
        }
        else if(Utils.IsTrialMode)
        {
            var promotScreen = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
            Parent.addChild(promotScreen, 9999);
            return;
        }

        GKGameCenterSubmitter.sharedGKGameCenterSubmitter().showAchievements(this);
   }
    
    /// <summary>
    /// Same checks as showAchievements, but trial mode starts the full-game purchase, matching the
    /// "Buy Full Game" label.
    /// </summary>
    public void showLeaderboards(object sender)
    {
        SoundUtils.sharedSoundUtils().playEffect("clickIn");

        if (XBoxLIVE.IsUpdateNeeded)
        {
            XBoxLIVE.DisplayTitleUpdateMessage();
            return;
        }
        else if(Utils.IsTrialMode)
        {
            Utils.doPurchaseFullGame();
            return;
        }
        
		GKGameCenterSubmitter.sharedGKGameCenterSubmitter().showAllLeaderboards(this);
    }
    
    public void configPressed(object sender)
    {
        // Adds an empty layer at z 30.
        CCNode node = CCLayer.node();
        addChild(node, 30);
    }
    
    /// <summary>
    /// Disables the menu first, so taps are ignored while a transition is pending; the paths that
    /// stay on this scene without leaving it decide whether to re-enable it.
    /// </summary>
    public void playPressed(object sender)
    {
        _menu.IsTouchEnabled = false;
		
        SoundUtils.sharedSoundUtils().playEffect("clickIn");
        if(!Savegame.sharedSavegame().ShowedTutorial)
        {
            // Lite build past 15 × 60 = 900 units of level play time: the menu is re-enabled and
            // the end-of-trial promotion is shown.
            if(Utils.isLite() && Savegame.sharedSavegame().LevelPlayTime > 15 * 60)
            {
                _menu.IsTouchEnabled = true;
                var promotScreen = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("ConsumablesMenuEndOfTrial", true);
                Manager.sharedManager().MenuManager.CurrentMenu.addChild(promotScreen, 99999);
                return;
            }

            // The first play runs the tutorial only with a purchased suit; otherwise a message box
            // says the character cannot be used.
            bool isClone = Savegame.sharedSavegame().isSuitIdPurchased(Savegame.sharedSavegame().SuitId);
            if(isClone)
            {
                var tutorialArgs = "tutorial.plist";
                changeMenuStateTo(MenuGuyState.kMainMenuGuyFalling);
                Manager.sharedManager().MenuManager.switchToPlayMenuFromURL(tutorialArgs);
            }
            else
            {
                MessageBoxLocalizationContentProvider provider = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(null);
                MessageBox msgBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("canNotPlayWithCharacter", this, provider);
                Manager.sharedManager().MenuManager.CurrentMenu.addChild(msgBox, 99999);
            }
            return;
        }
        
        // A pending level-up or all active missions completed leads to the level-up sequence
        // instead of the consumables menu.
        if(Savegame.sharedSavegame().ShouldLevelUp || MissionManager.sharedMissionManager().allActiveMissionsCompleted())
        {
            changeMenuStateTo(MenuGuyState.kConsumablesMenuGuyLevelUp);
            return;
        }

        changeMenuStateTo(MenuGuyState.kMainMenuGuyFalling);

        Manager.sharedManager().MenuMaster.switchToConsumablesMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop, 0.4f);
    }

    /// <summary>
    /// Resets the suit to id 0 / kGuy, refreshes the suit mini menu and re-enables the menu.
    /// </summary>
    public void goToMainMenu()
    {
        _menu.IsTouchEnabled = true;
        Savegame.sharedSavegame().SuitId = 0;
        Utils.notifySuitSelection(SuitId.kGuy);
        _suitMiniMenu.refreshMenu();
    }
    
    /// <summary>
    /// Wraps goToLevelUpScreen in an NSInvocation for the popup to call, then adds the popup at z
    /// 1001 with a gradient from opaque black to transparent along (−1, 0).
    /// </summary>
    public void createLevelUpPopup()
    {
        NSMethodSignature methodSignature = null;
        methodSignature = base.methodSignatureForSelector(new SEL("goToLevelUpScreen"));
        NSInvocation selector = null;
        selector = NSInvocation.invocationWithMethodSignature(methodSignature);
        selector.setTarget(this);
        selector.setSelector(new SEL("goToLevelUpScreen"));
        
        _popup = (LevelUpRewardPopup)LevelUpRewardPopup.layerWithColor(new ccColor4B(0,0,0,255), new ccColor4B(0,0,0,0), new CGPoint(-1.0f,0.0f), selector);
                
        addChild(_popup, 1001);
    }
    
    public void goToLevelUpScreen()
    {
        // The popup removes itself 0.8 s later while the switch to the level-up menu runs.
        _popup.removeSelfAfterDelay(0.8f);

        Manager.sharedManager().MenuMaster.switchToLevelUpMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop, 0.4f);
    }
    
    public void optionsPressed(object sender)
    {
        _menu.IsTouchEnabled = false;
		
        SoundUtils.sharedSoundUtils().playEffect("clickIn");

        Manager.sharedManager().MenuMaster.switchToOptionsMenuWithOrientation(MenuMovementOrientation.kMenuMovementRightToLeft);
    }
    
    public void shopPressed(object sender)
    {
        // The suit mini menu is told first, then the menu is disabled and the scene switches.
        _suitMiniMenu.notifyExitTransition();
        
        _menu.IsTouchEnabled = false;
		
        SoundUtils.sharedSoundUtils().playEffect("clickIn");
        
        Manager.sharedManager().MenuMaster.switchToShopMenuWithOrientation(MenuMovementOrientation.kMenuMovementLeftToRight);
    }

    
    
    /// <summary>
    /// Creates the character only once, then shows it and re-enables the menu if it exists.
    /// </summary>
    public override void playAnimations()
    {
        if(_menuGuy == null)
        {
        	createPlayer();

        }
        
        _menuGuy.Visible = true;
        
        if(_menu != null)
        	_menu.IsTouchEnabled = true;
    }
    
    public void changeMenuStateTo(MenuGuyState state)
    {
        // The state is stored before the switch, so renretixAnimationEnded sees it. A state with
        // no case is still stored but plays nothing.
        _state = state;
        switch(_state)
        {
        case MenuGuyState.kMainMenuGuyAppearing:
        {
            _menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("birth.renretix")));
        	SoundUtils.sharedSoundUtils().playEffect("morph");
            break;
        }
        case MenuGuyState.kMainMenuGuyIdle:
        {
            _menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("idleMainMenu.renretix")));
            break;
        }
        case MenuGuyState.kMainMenuGuyFalling:
		{
            _menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("menuFall.renretix")));
            stopLoop();
            SoundUtils.sharedSoundUtils().playEffect("cloneDrop");
            break;
        }
        // Disables exit on back, starts the light trail at the character, and stops the current
        // clip before the level-up clip plays.
        case MenuGuyState.kConsumablesMenuGuyLevelUp:
        {
            SharpDXApp.MainPage.ExitOnBackKeyPress = false;
            startLevelUpAnimation();
            _menuGuy.stop();
            _menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("levelUp.renretix")));
            SoundUtils.sharedSoundUtils().playEffect("levelUp");
            break;
        }
        case MenuGuyState.kMainMenuGuyIdleLevelUp:
        {
            _menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("idleLevelUp.renretix")));
            break;
        }
        default:
            return;
        }
    }
        
    /// <summary>
    /// The light trail ending removes the effect and opens the level-up popup. The character ending
    /// moves appearing to idle and level-up to idle level-up; other states do nothing.
    /// </summary>
    public override void renretixAnimationEnded(RENRETIXAnimationNode node)
    {
        if(node == _sfxLevelUpAnim)
        {
            stopLevelUpAnimation();
            createLevelUpPopup();
            return;
        }
        
        if(node == _menuGuy)
        {
            if(_state == MenuGuyState.kMainMenuGuyAppearing)
                changeMenuStateTo(MenuGuyState.kMainMenuGuyIdle);
            else if(_state == MenuGuyState.kConsumablesMenuGuyLevelUp)
                changeMenuStateTo(MenuGuyState.kMainMenuGuyIdleLevelUp);
        }
    }
    
    public void startLevelUpAnimation()
    {
		// The node is created fresh on every level-up and placed at the character's position. It
		// reports back through renretixAnimationEnded via Delegate.
		_sfxLevelUpAnim = (RENRETIXAnimationNode)RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName("lightTrail.renretix");
        addChild(_sfxLevelUpAnim, 10);
        _sfxLevelUpAnim.Texture = ((ImageResource)ResourceManager.sharedResourceManager().getResource("lightTrail")).Texture;
        _sfxLevelUpAnim.Delegate = this;
		// The position is copied once, so the trail does not follow the character afterwards.
		_sfxLevelUpAnim.Position = _menuGuy.Position;
    }
    
    /// <summary>
    /// Stops the effect, removes it with cleanup and clears its delegate. The field still
    /// references the removed node.
    /// </summary>
    public void stopLevelUpAnimation()
    {
        _sfxLevelUpAnim.stop();
        _sfxLevelUpAnim.stopAllActions();
        _sfxLevelUpAnim.removeFromParentAndCleanup(true);
        _sfxLevelUpAnim.Delegate = null;
    }
    
    /// <summary>
    /// Factory that builds a scene through init.
    /// </summary>
    public static MainMenu node()
    {
        return (MainMenu)new MainMenu().init();
    }
}
