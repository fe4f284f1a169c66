using System;

#if WINDOWS_PHONE
using Cocos2D;
#elif NETFX_CORE
using Cocos2D;
#else
#endif

public class MenuScene : CCLayer, RENRETIXAnimationProtocol
{
    #region Properties

    protected CGPoint _initialPos;
    protected CGPoint _finalPos;

    protected string _titleStr;

    protected ccColor4B _backgroundColor;

    protected CCSpriteBatchNode _menuBatchNode;

    protected RENRETIXAnimationNode _menuGuy;
    protected float _podOffsetX;
    protected CCTexture2D _playerTexture;

    protected RENRETIXAnimationNode _menuPod;

    protected MenuGuyState _state;

    protected CCLabelTTF _topLabel;

    protected CGPoint _menuGuyPosition;

    #endregion

    public override object init()
    {
        if (base.init() != null)
        {
            setupTitle();

            FrameResource resource = ( FrameResource )ResourceManager.sharedResourceManager().getResource( "MainMenu" );

            this._menuBatchNode = CCSpriteBatchNode.batchNodeWithTexture( resource.Texture );

            this._menuGuy = null;

            this.addChild( this._menuBatchNode, 1 );

            var winSize = Utils.winSize();

            var ratio = Utils.winDimensionRatio();

            this._podOffsetX = ratio > 3f / 2f ? winSize.width * 0.05f : 0f;

            NSNotificationCenter.defaultCenter().addObserver( this,
                                                              new SEL( "suitChange" ),
                                                              "suitChangeNotification",
                                                              null );
        }

        return this;
    }

    public override void dealloc()
    {
        NSNotificationCenter.defaultCenter().removeObserver( this );

        if ( this._menuGuy != null )
        {
            this._menuGuy.stop();
            this._menuGuy.Delegate = null;
            this._menuGuy.Visible = false;
            this._menuGuy.removeFromParentAndCleanup( true );
        }

        this._topLabel?.removeFromParentAndCleanup( true );
        this._topLabel = null;

        base.dealloc();
    }

    #region Setup

    public void setupTitle()
    {
        var winSize = Utils.winSize();
        var labelPosition = new CGPoint( winSize.width * 0.5f,
                                         winSize.height * 0.8f );

        var title = CCLabelTTF.labelWithString( this._titleStr,
                                               "cooperblackstd.ttf",
                                               44.0f * @global.IPTL() );

        title.setColor( ccColor3B.ccWHITE );
        title.Position = labelPosition;
        this.addChild( title );
    }

    public virtual void playAnimations()
    {
        
    }

    public virtual void transitionEnded()
    {
        
    }

    public void doTransitionEnded()
    {
        this.playAnimations();
        this.transitionEnded();
    }

    #endregion

    public override void onEnter()
    {
        base.onEnter();

        if ( this._menuGuy != null )
        {
            this._menuGuy.play();
        }
    }

    public override void onExit()
    {
        BackCallbackManager.sharedManager().removeCallback( this, null );

        if ( this._menuGuy != null )
        {
            this._menuGuy.stop();
        }

        base.onExit();
    }

    #region Setup menu

    public void createPlayer()
    {
        this._menuGuy = ( RENRETIXAnimationNode )RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName( Utils.sharedResourcePath( "birth.renretix" ) );
        this.addChild( this._menuGuy, 0 );

        if ( this._playerTexture == null )
        {
            this._playerTexture = ( ( ImageResource )ResourceManager.sharedResourceManager().getResource( Utils.menuSuitTextureNameFromSuitId( ( SuitId )Savegame.sharedSavegame().SuitId ) ) ).Texture;
        }

        this._menuGuy.Texture = this._playerTexture;

        this._menuGuy.Delegate = this;
        this._menuGuy.Position = new CGPoint( 215.0f * @global.IPTL() + this._podOffsetX,
                                               238.0f * @global.IPTL() );

        this._menuGuyPosition = this._menuGuy.Position;
    }

    public void createPodScanner()
    {
        this._menuPod = ( RENRETIXAnimationNode )RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName( Utils.sharedResourcePath( "scanMachine.renretix" ) ).retain();
        this.addChild( this._menuPod, 8 );
        this._menuPod.Texture = CCTextureCache.sharedTextureCache().addImage( CCFileUtils.fullPathFromRelativePath( "Pod.png" ) );
        this._menuPod.Delegate = this;
        this._menuPod.Position = new CGPoint( 215.0f * @global.IPTL(),
                                               258.0f * @global.IPTL() );
    }

    public void setupPodWihtHologram( bool hologram, bool arms )
    {
        var podTop = CCSprite.spriteWithSpriteFrameName( "MainMenuPodTop.png" );
        podTop.AnchorPoint = new CGPoint( 0.0f, 1.0f );
        podTop.Position = new CGPoint( 0.0f + this._podOffsetX,
                                       @global.BYTOLA( 706.0f ) );

        this._menuBatchNode.addChild( podTop, 2 );

        var podBottom = CCSprite.spriteWithSpriteFrameName( "MainMenuPodBottom.png" );
        podBottom.AnchorPoint = new CGPoint( 0.0f, 0.0f );
        podBottom.Position = new CGPoint( 35.0f * @global.IPTL() + this._podOffsetX,
                                          116.0f * @global.IPTL() );

        this._menuBatchNode.addChild( podBottom, 2 );

        var podBottomStuff = CCSprite.spriteWithSpriteFrameName( "MainMenuPodBottomBack.png" );
        podBottomStuff.AnchorPoint = new CGPoint( 0.5f, 0.0f );
        podBottomStuff.Position = new CGPoint( podBottom.Position.x + podBottom.ContentSize.width * 0.5f - 4.0f * @global.IPTL(),
                                               podBottom.Position.y + podBottom.ContentSize.height - 5.0f * @global.IPTL() );
        this._menuBatchNode.addChild( podBottomStuff, -1 );

        if ( hologram )
        {
            // Setup hologram

            var holoHeight = ( int )( podTop.Position.y - podBottom.Position.y );

            var podHologram = CCSprite.spriteWithSpriteFrameName( "MainMenuPodHologram.png" );
            podHologram.AnchorPoint = new CGPoint( 0f, 1f );
            podHologram.Position = new CGPoint( 99f * @global.IPTL() + this._podOffsetX, @global.BYTOLA( 688f ) );
            podHologram.setScaleY( holoHeight / podHologram.ContentSize.height );
            podHologram.ScaleX = 230f * @global.IPTL() / podHologram.ContentSize.width;

            this._menuBatchNode.addChild( podHologram, 1 );

            float sidePos = 726f;

            var podLeft = CCSprite.spriteWithSpriteFrameName( "MainMenuPodHologramSide.png" );
            podLeft.AnchorPoint = new CGPoint( 0f, 1f );
            podLeft.Position = new CGPoint( 90f * @global.IPTL() + this._podOffsetX, @global.BYTOLA( sidePos ) );
            podLeft.setScaleY( holoHeight / podLeft.ContentSize.height );

            this._menuBatchNode.addChild( podLeft, 1 );

            var podRight = CCSprite.spriteWithSpriteFrameName( "MainMenuPodHologramSide.png" );
            podRight.AnchorPoint = new CGPoint( 0f, 1f );
            podRight.Position = new CGPoint( 318f * @global.IPTL() + this._podOffsetX, @global.BYTOLA( sidePos ) );
            podRight.setScaleY( holoHeight / podRight.ContentSize.height );

            this._menuBatchNode.addChild( podRight, 1 );
        }

        if ( arms )
        {
            // Setup arms

            var armHeight = 312f * @global.IPTL();

            var leftArm = CCSprite.spriteWithSpriteFrameName( "MainMenuPodArm1.png" );
            leftArm.AnchorPoint = new CGPoint( 0f, 1f );
            leftArm.Position = new CGPoint( 270f * @global.IPTL() + this._podOffsetX, armHeight );

            this._menuBatchNode.addChild( leftArm, 2 );

            var rightArm = CCSprite.spriteWithSpriteFrameName( "MainMenuPodArm1.png" );
            rightArm.AnchorPoint = new CGPoint( 1f, 1f );
            rightArm.Position = new CGPoint( 160f * @global.IPTL() + this._podOffsetX, armHeight );
            rightArm.FlipX = true;

            this._menuBatchNode.addChild( rightArm, 2 );
        }

        if ( hologram )
        {
            // Setup light

            var lightXPos = 213f + this._podOffsetX;
            var lightUpperYPos = 635f;
            var lightLowerYPos = 235f;

            // 1. Upper shadow and light

            var shadowUpper = CCSprite.spriteWithSpriteFrameName( "MainMenuPodHologramLight.png" );
            shadowUpper.AnchorPoint = new CGPoint( 0.5f, 0.5f );
            shadowUpper.Position = new CGPoint( lightXPos * @global.IPTL(), @global.BYTOLA( lightUpperYPos ) );
            this._menuBatchNode.addChild( shadowUpper, 3 );

            var lightUpper = CCSprite.spriteWithSpriteFrameName( "MainMenuLightSprite.png" );
            lightUpper.AnchorPoint = new CGPoint( 0.5f, 0.5f );
            lightUpper.Position = new CGPoint( lightXPos * @global.IPTL(), @global.BYTOLA( lightUpperYPos ) );
            this._menuBatchNode.addChild( lightUpper, 3 );

            // 2. Lower shadow and light

            var shadowLower = CCSprite.spriteWithSpriteFrameName( "MainMenuPodHologramLight.png" );
            shadowLower.AnchorPoint = new CGPoint( 0.5f, 0.5f );
            shadowLower.Position = new CGPoint( lightXPos * @global.IPTL(), lightLowerYPos * @global.IPTL() );
            this._menuBatchNode.addChild( shadowLower, 3 );

            var lightLower = CCSprite.spriteWithSpriteFrameName( "MainMenuLightSprite.png" );
            lightLower.AnchorPoint = new CGPoint( 0.5f, 0.5f );
            lightLower.Position = new CGPoint( lightXPos * @global.IPTL(), lightLowerYPos * @global.IPTL() );
            this._menuBatchNode.addChild( lightLower, 3 );
        }

        // Setup scanner

        var scanner = CCSprite.spriteWithSpriteFrameName( "MainMenuPodTopSprite.png" );
        scanner.AnchorPoint = new CGPoint( 0.5f, 0.5f );
        scanner.Position = new CGPoint( 217f * @global.IPTL() + this._podOffsetX, @global.BYTOLA( 658f ) );

        this._menuBatchNode.addChild( scanner, 4 );
    }
    
    #region Cover

    public virtual void addTopCover( CCSprite coverTop )
    {
        this._menuBatchNode.addChild( coverTop, 9 );
    }

    public virtual void addBottomCover( CCSprite coverBottom )
    {
        this._menuBatchNode.addChild( coverBottom, 9 );
    }

    #endregion

    public void setupMenuWithPod( bool pod, bool podArms, bool hologram, bool flipX )
    {
        var winSize = Utils.winSize();

        // Setup pod
        if ( pod )
        {
            this.setupPodWihtHologram( hologram, podArms );
        }

        var coverBottom = CCSprite.spriteWithSpriteFrameName( "MainMenuCoverBottom.png" );
        coverBottom.AnchorPoint = new CGPoint( 0.0f, 1.0f );
        coverBottom.Position = new CGPoint( 0.0f, winSize.height );
        coverBottom.FlipX = flipX;
        this.addTopCover( coverBottom );

        var coverUp = CCSprite.spriteWithSpriteFrameName( "MainMenuCoverTop.png" );
        coverUp.AnchorPoint = new CGPoint( 0.0f, 0.0f );
        coverUp.Position = CGPoint.Zero;
        coverUp.FlipX = flipX;

        this.addBottomCover( coverUp );

        if ( @global.IS_WIDESCREEN )
        {
            var winSizew = ( int )Utils.winSize().width;

            coverBottom.setScaleX( winSizew / coverBottom.ContentSize.width );
            coverUp.setScaleX( winSizew / coverBottom.ContentSize.width );
        }
    }

    public void setupMenuWithPod( bool pod,
                                  bool podArms,
                                  bool hologram )
    {
        this.setupMenuWithPod( pod,
                               podArms,
                               hologram,
                               false );
    }

    #endregion

    #region Show/Hide

    public virtual void showWithOrientation( MenuMovementOrientation orientation,
                                             float delay )
    {
        var winSize = Utils.winSize();

        switch ( ( int )orientation )
        {
            case ( int )MenuMovementOrientation.Left:
                this._initialPos = new CGPoint( -winSize.width, 0 );
                break;
            case ( int )MenuMovementOrientation.Right:
                this._initialPos = new CGPoint( winSize.width, 0 );
                break;
            case ( int )MenuMovementOrientation.Top:
                this._initialPos = new CGPoint( 0, winSize.height );
                break;
            case ( int )MenuMovementOrientation.Bottom:
                this._initialPos = new CGPoint( 0, -winSize.height );
                break;
        }

       this.Position = this._initialPos;
       this._finalPos = CGPoint.Zero;

        var delayAction = CCDelayTime.actionWithDuration( delay );
        this.runAction( CCSequence.actions( delayAction,
                                            CCMoveTo.actionWithDuration( 0.5f,
                                                                         this._finalPos ),
                                            CCCallFunc.actionWithTarget( this, new SEL( "doTransitionEnded" ) ) ) );
    }

    public virtual void hideWithOrientation( MenuMovementOrientation orientation,
                                             float delay )
    {
        var winSize = Utils.winSize();

        switch ( ( int )orientation )
        {
            case ( int )MenuMovementOrientation.Left:
                this._finalPos = new CGPoint( winSize.width, 0 );
                break;
            case ( int )MenuMovementOrientation.Right:
                this._finalPos = new CGPoint( -winSize.width, 0 );
                break;
            case ( int )MenuMovementOrientation.Top:
                this._finalPos = new CGPoint( 0, -winSize.height );
                break;
            case ( int )MenuMovementOrientation.Bottom:
                this._finalPos = new CGPoint( 0, winSize.height );
                break;
        }

        var delayAction = CCDelayTime.actionWithDuration( delay );
        this.runAction( CCSequence.actions( delayAction,
                                            CCCallFunc.actionWithTarget( this, new SEL( "playTransitionSound" ) ),
                                            CCMoveTo.actionWithDuration( 0.5f,
                                                                         this._finalPos ),
                                            CCCallFunc.actionWithTarget( this, new SEL( "notifyHideCompleteToMenuMaster" ) ) ) );
    }

    public void playTransitionSound()
    {
        SoundUtils.sharedSoundUtils().playEffect( "menuTransition", 0.5f, false );
    }

    public void notifyHideCompleteToMenuMaster()
    {
        Manager.sharedManager().MenuMaster.hideComplete( this );
    }

    #endregion

    #region Labels

    public int getNumberOfClones()
    {
        return Savegame.sharedSavegame().CloneCount;
    }

    public int getPlayerLevel()
    {
        return Savegame.sharedSavegame().PlayerLevel;
    }

    public void setupTopLabelAsCloneCount()
    {
        var winSize = Utils.winSize();
        var labelTopHeightOffset = -64.0f * @global.IPTL();
        if ( NSObject.CurrentCultureName == "zh-cn" )
        {
            labelTopHeightOffset += 9.0f * @global.IPTL();
        }

        if ( this._topLabel != null )
        {
            this._topLabel.removeFromParentAndCleanup( true );
        }

        this._topLabel = CCLabelTTF.labelWithString( NSString.stringWithFormat( @global.GET_TEXT( "mainMenu_clone" ),
                                                                                 Utils.sharedUtils().formattedNumberStringFromInt( this.getNumberOfClones() + 1 ) ),
                                                      "BlairITC-Bold.ttf",
                                                      ( float )( 18f * @global.IPTL() ) );

        this._topLabel.Position = new CGPoint( 215f * @global.IPTL() - this._topLabel.ContentSize.width * 0.5f + this._podOffsetX,
                                                winSize.height + labelTopHeightOffset );
        this._topLabel.AnchorPoint = new CGPoint( 0f, 1f );

        this.addChild( this._topLabel, 9 );
    }

    public void setupTopLabelAsPlayerLevel()
    {
        var winSize = Utils.winSize();
        var labelTopHeightOffset = -64.0f * @global.IPTL();
        if ( NSObject.CurrentCultureName == "zh-cn" )
        {
            labelTopHeightOffset += 9.0f * @global.IPTL();
        }

        if ( this._topLabel != null )
        {
            this._topLabel.removeFromParentAndCleanup( true );
        }

        this._topLabel = CCLabelTTF.labelWithString( NSString.stringWithFormat( @global.GET_TEXT( "consumablesMenu_levelFormat" ),
                                                                                 Utils.sharedUtils().formattedNumberStringFromInt( this.getPlayerLevel() ) ),
                                                      "BlairITC-Bold.ttf",
                                                      ( float )( 18f * @global.IPTL() ) );

        this._topLabel.Position = new CGPoint( 215f * @global.IPTL() - this._topLabel.ContentSize.width * 0.5f + this._podOffsetX,
                                                winSize.height + labelTopHeightOffset );
        this._topLabel.AnchorPoint = new CGPoint( 0f, 1f );
        this.addChild( this._topLabel, 9 );
    }

    public void setupTopLabelAsLevelUpLevel()
    {
        var winSize = Utils.winSize();

        if ( this._topLabel != null )
        {
            this._topLabel.removeFromParentAndCleanup( true );
        }

        this._topLabel = CCLabelTTF.labelWithString( NSString.stringWithFormat( @global.GET_TEXT( "consumablesMenu_levelFormat" ),
                                                                                 Utils.sharedUtils().formattedNumberStringFromInt( this.getPlayerLevel() + 1 ) ),
                                                      "BlairITC-Bold.ttf",
                                                      ( float )( 22f * @global.IPTL() ) );

        this._topLabel.Position = new CGPoint( 230f * @global.IPTL(),
                                                winSize.height - 120f * @global.IPTL() );
        this._topLabel.AnchorPoint = new CGPoint( 0.5f, 1f );
        this.addChild( this._topLabel, 9 );
    }

    #endregion

    #region Notifications

    public void suitChange( NSNotification notification )
    {
        var suitId = ( SuitId )notification.UserInfo.objectForKey( "suitId" ).intValue();

        var texture = Utils.menuSuitTextureNameFromSuitId( suitId );

        _playerTexture = ( ( ImageResource )ResourceManager.sharedResourceManager().getResource( texture ) ).Texture;

        if ( this._menuGuy != null )
        {
            this._menuGuy.Texture = this._playerTexture;
        }
    }

    #endregion

    #region Callbacks

    public virtual void backPressed( object sender )
    {
        
    }

    public virtual void backPressed()
    {
        
    }

    public void backButtonPressed()
    {
        this.backPressed();
        this.backPressed( null );
    }

    public virtual void renretixAnimationEnded( RENRETIXAnimationNode node )
    {
        
    }

    #endregion
}
