using System;
using cocos2d;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using SolteLix;

/// <summary>
/// Pause overlay shown over a running game. It builds its frames, stats, mission rows and three
/// buttons off screen or fully transparent, animates them in on enter and out again on resume,
/// restart or leave. As the PurchaseDelegate it receives getContent when a paid mission skip goes
/// through.
/// </summary>
public class PauseLayer : CCColorLayer, PurchaseDelegate
{
    protected CCSpriteBatchNode	_batchNode;
    protected CCMenu			_pauseMenu;
	
	protected CCSprite _topFrame;
    protected CCLabelTTF _titleLabel;
	
	protected CCSprite _statsFrame;
	protected CCSprite _contentFrame;
	
	protected CCSprite _rightFrame;
	protected CCSprite _leftFrame;
	
	protected CCSprite _rightArm;
	protected CCSprite _leftArm;
	
	protected CCSprite _distanceIcon;
	protected CCLabelTTF _distanceValue;
	
	protected CCSprite _coinsIcon;
	protected CCLabelTTF _coinsValue;
	
	protected NSMutableSet	_missionElements;
	protected CCMenu _missionMenu;
	
	protected HexagonGenericButton _touchedSkipButton;


	private static float BUTTON_CORNER_OFFSET
	{
		get
		{
			return 90.0f * global.IPTL();
		}
	}

	/// <summary>
	/// Slot order is not screen order: [0] is the right (replay) button, [1] the left (leave)
	/// button and [2] the centre (play) button. onEnter and runExitAnimation loop over all three
	/// slots, so every slot must be filled before onEnter runs.
	/// </summary>
	private MonstersGenericButton[] _buttons = new MonstersGenericButton[3];

	public new static object layerWithColor(ccColor4B color)
    {
        return new PauseLayer().initWithColor4(color).autorelease<object>();
    }

    /// <summary>
    /// The build order sets the draw order. Children with equal z draw in insertion order, so
    /// background sprites go in before the stats, the mission rows and the menu.
    /// </summary>
    public new virtual object initWithColor4(ccColor4B color)
    {
        CGSize winSize = Utils.winSize();

        this.initWithColor(color, winSize.width, winSize.height);

		if (this != null)
        {
			CCSpriteFrame pauseFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName("PauseMenuTopFrame.png");
            // The batch node is created from the top frame's texture and retained here. dealloc
            // releases it.
            _batchNode = CCSpriteBatchNode.batchNodeWithTexture(pauseFrame.Texture).retain<CCSpriteBatchNode>();
			createBackground(winSize);
			createStatsInfo(winSize);
			createContent(winSize);
			createMenu(winSize);
        }

        return this;
    }

    public override void dealloc()
    {
        NSNotificationCenter.defaultCenter().removeObserver(this);

        _pauseMenu.release<CCMenu>();

        _batchNode.release<CCSpriteBatchNode>();

		_missionElements.release<NSMutableSet>();

        base.dealloc();
    }
	
	public void createBackground(CGSize winSize)
	{
		_topFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuTopFrame.png");
	    // The top frame starts one frame height above the screen. onEnter drops it to the centre
	    // plus 270 * IPTL, and runExitAnimation lifts it half a screen above that spot.
	    _topFrame.Position = new CGPoint(winSize.width * 0.5f, winSize.height + _topFrame.contentSize().height);
	    this.addChild(_topFrame, 0);
		
		_titleLabel = CCLabelTTF.labelWithString(global.GET_TEXT("pauseMenu_title"), "prometheanbe.ttf", 49f * global.IPTL());
		// The title sits at the top frame's resting height plus 4 * IPTL. It stays transparent
		// until it fades in after the frame has landed.
		_titleLabel.Position = new CGPoint(winSize.width * 0.5f, winSize.height * 0.5f + global.IPTL() * 270.0f + global.IPTL() * 4.0f);
		_titleLabel.Opacity = 0;
	    this.addChild(_titleLabel, 0);
		
		uint statsWidth = (uint)(winSize.width - 350.0f * global.IPTL());
		_statsFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuStatsFrame.png");
	    _statsFrame.Position = new CGPoint(winSize.width * 0.5f, winSize.height * 0.5f + global.IPTL() * 208.0f);
		// The stats frame is stretched to the screen width minus 350 * IPTL. With IPTL 1 and an
		// 800 px screen that is 450 px, so a 50 px wide sprite gets a scale of 9.
		float statsScaleX = (float)statsWidth / _statsFrame.ContentSize.width;
	    _statsFrame.setScaleX(statsScaleX);
		_statsFrame.Opacity = 0;
	    this.addChild(_statsFrame, 0);
	
		uint contentWidth = (uint)(winSize.width - 360.0f * global.IPTL());		
		_contentFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuFrame.png");
	    _contentFrame.Position = new CGPoint(winSize.width * 0.5f, winSize.height * 0.5f - global.IPTL() * 4.0f);
		// The scale divides by 50 * IPTL rather than by the sprite's content width, so it assumes
		// the frame sprite is that wide. With IPTL 1 and an 800 px screen the result is 440 / 50 =
		// 8.8.
		float contentScaleX = (float)contentWidth / (50.0f * global.IPTL());
	    _contentFrame.setScaleX(contentScaleX);
		_contentFrame.Opacity = 0;
	    this.addChild(_contentFrame, 0);
		
		uint sideXOffset = (uint)(global.IPTL() * 120.0f);
		uint sideYOffset = (uint)(global.IPTL() * 26.0f);
		uint armYOffset = (uint)(global.IPTL() * 24.0f);
		
		_rightFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuFrameSides.png");
	    _rightFrame.AnchorPoint = new CGPoint(1.0f, 0.5f);
	    // The right frame starts half a screen to the right of its resting x (width -
	    // sideXOffset), and onEnter slides it in. The offsets must stay equal to the ones
	    // recomputed in onEnter and runExitAnimation.
	    _rightFrame.Position = new CGPoint(winSize.width - sideXOffset + winSize.width * 0.5f, winSize.height * 0.5f + sideYOffset);
	    _rightFrame.setFlipX(true);
	    this.addChild(_rightFrame, 0);
		
		_rightArm = CCSprite.spriteWithSpriteFrameName("PauseMenuFrameSideArm.png");
	    _rightArm.AnchorPoint = new CGPoint(1.0f, 0.5f);
		_rightArm.Position = new CGPoint(winSize.width + _rightArm.ContentSize.width * 0.4f + winSize.width * 0.5f, winSize.height * 0.5f + armYOffset); 
	    _rightArm.setFlipX(true);
		this.addChild(_rightArm, 0);
		
		_leftFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuFrameSides.png");
	    _leftFrame.AnchorPoint = new CGPoint(0.0f, 0.5f);
	    // Mirror of the right frame: it starts half a screen to the left of its resting x
	    // (sideXOffset).
	    _leftFrame.Position = new CGPoint(sideXOffset - winSize.width * 0.5f, winSize.height * 0.5f + sideYOffset); 
	    this.addChild(_leftFrame, 0);
		
		_leftArm = CCSprite.spriteWithSpriteFrameName("PauseMenuFrameSideArm.png");
	    _leftArm.AnchorPoint = new CGPoint(0.0f, 0.5f);
		_leftArm.Position = new CGPoint(-_leftArm.ContentSize.width * 0.4f - winSize.width * 0.5f, winSize.height * 0.5f + armYOffset); 
		this.addChild(_leftArm, 0);
	}
	
	public void createStatsInfo(CGSize winSize)
	{
		uint iconHeight = (uint)(winSize.height * 0.5f + global.IPTL() * 211.0f);
		
		_distanceIcon = CCSprite.spriteWithSpriteFrameName("GenericDistanceIcon.png");
		_distanceIcon.AnchorPoint = new CGPoint(0.0f, 0.5f);
		_distanceIcon.Position = new CGPoint(global.IPTL() * 194.0f, (float)iconHeight + 3.0f * global.IPTL());	
		_distanceIcon.Opacity = 0;
		this.addChild(_distanceIcon, 1);
		
		int offsetDistance = (int)(80.0f * global.IPTL());
		// The label shows the absolute distance, so it never has a minus sign. replayConfirmed and
		// leaveConfirmed post the same absolute value.
		string distanceText = string.Format("{0} m", Utils.sharedUtils().formattedNumberStringFromInt((int)Math.Abs(Manager.sharedManager().GameLayer.Distance)));
		_distanceValue = CCLabelTTF.labelWithString(distanceText, "BlairITC-Bold.ttf", 23f * global.IPTL());
		_distanceValue.AnchorPoint = new CGPoint(0.0f, 0.5f);	
		_distanceValue.Position = new CGPoint(_distanceIcon.Position.x + offsetDistance, _distanceIcon.Position.y - global.MISSION_FONT_OFFSET_Y  - 2.0f * global.IPTL());
		_distanceValue.Opacity = 0;
		this.addChild(_distanceValue, 1);
		
		_coinsIcon = CCSprite.spriteWithSpriteFrameName("GenericCoinIcon.png");
		_coinsIcon.AnchorPoint = new CGPoint(0.0f, 0.5f);
		_coinsIcon.Position = new CGPoint(winSize.width * 0.53f, (float)iconHeight);	
		_coinsIcon.Opacity = 0;
		this.addChild(_coinsIcon, 1);
		
		string coinsText = string.Format("{0}", Utils.sharedUtils().formattedNumberStringFromInt(Manager.sharedManager().GameLayer.Player.numCoins()));
		_coinsValue = CCLabelTTF.labelWithString(coinsText, "BlairITC-Bold.ttf", 23f * global.IPTL());
		_coinsValue.AnchorPoint = new CGPoint(0.0f, 0.5f);	
		_coinsValue.Position = new CGPoint(_coinsIcon.Position.x + offsetDistance, _coinsIcon.Position.y - 2.0f * global.IPTL());
		_coinsValue.Opacity = 0;
		this.addChild(_coinsValue, 1);	
	}
	
    public void createMenu(CGSize winSize)
    {
		uint buttonWidth = (uint)(global.IPTL() * 86.0f);
		
        uint positionLeft = (uint)(winSize.width * 0.5f - 333.0f * global.IPTL());
        uint positionRight = (uint)(winSize.width * 0.5f + 333.0f * global.IPTL());
		uint positionCenter = (uint)(winSize.width * 0.5f);
		
        // The menu is retained because dealloc releases it. It sits buttonWidth above the bottom
        // edge, and onEnter moves each button to this y.
        _pauseMenu = CCMenu.menuWithItems(null).retain<CCMenu>();
        _pauseMenu.AnchorPoint = new CGPoint(0f, 0f);
	    _pauseMenu.Position = new CGPoint(0, buttonWidth);
			
		CGSize buttonContentSize = new CGSize(250f * global.IPTL(), 100f * global.IPTL());
		
		MonstersGenericButton restartButton = (MonstersGenericButton)MonstersGenericButton.genericButtonWithTopContent(CCSprite.spriteWithSpriteFrameName("GenericMenu.png"));
		restartButton.setupPosition(new CGPoint(positionLeft, 0), new CGPoint(0.5f, 0.5f), this, _pauseMenu, buttonContentSize, 1);
		restartButton.MenuItem.DrawArea = global.DRAW_AREAS;
		restartButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("leave"), this);
		this._buttons[1] = restartButton;
		
		MonstersGenericButton playButton = (MonstersGenericButton)MonstersGenericButton.genericButtonWithTopContent(CCSprite.spriteWithSpriteFrameName("GenericPlay.png"));
		playButton.setupPosition(new CGPoint(positionCenter, 0), new CGPoint(0.5f, 0.5f), this, _pauseMenu, buttonContentSize, 1);
		playButton.MenuItem.DrawArea = global.DRAW_AREAS;
		playButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("resume"), this);
		this._buttons[2] = playButton;
		
		MonstersGenericButton replayButton = (MonstersGenericButton)MonstersGenericButton.genericButtonWithTopContent(CCSprite.spriteWithSpriteFrameName("GenericRestart.png"));
		replayButton.setupPosition(new CGPoint(positionRight, 0), new CGPoint(0.5f, 0.5f), this, _pauseMenu, buttonContentSize, 1);
		replayButton.MenuItem.DrawArea = global.DRAW_AREAS;
		replayButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("replay"), this);
		this._buttons[0] = replayButton;

        // Added after the three buttons, so it is the last child of the pause menu.
        AbsorbMenuItem absorbItem = new AbsorbMenuItem();
        absorbItem.init();
        this._pauseMenu.addChild(absorbItem);
				
        this.addChild(_pauseMenu, 1);

		// Touch stays off until initMenu runs 0.9 s after onEnter, when the 0.6 s delay plus 0.3 s
		// fade of the content has finished. This keeps the buttons from being pressed
		// mid-animation.
		this._pauseMenu.setIsTouchEnabled(false);
    }

    public void createContent(CGSize winSize)
    {
		float fontOffsetMod = 20f * global.IPTL();
		
		// The set collects every mission row node, plus the mission menu itself, so they can be
		// faded together on enter and exit. A new check sprite is added here when a mission is
		// skipped.
		_missionElements = NSMutableSet.set();
		
		NSArray missions = MissionManager.sharedMissionManager().getActiveMissions();

        CGPoint textPosition = new CGPoint(global.IPTL() * 215.0f, winSize.height * 0.5f + global.IPTL() * 160.0f);
		uint offset = (uint)(110.0f * global.IPTL());
		
		_missionMenu = CCMenu.menuWithItems(null);
      	_missionMenu.Position = CGPoint.Zero;
        _missionMenu.AnchorPoint = CGPoint.Zero;
			
        // Rows are spaced 110 * IPTL apart going down. With IPTL 1, row 2 sits 220 px below row 0.
        for (int i = 0; i < missions.count(); i++)
        {
            MYMission mission = (MYMission)missions.objectAtIndex(i);

			string desc = mission.description();
            if (mission.isCompleted())
            {
				desc = mission.completedDescription();
            }
			
			CGSize missionLabelSize = new CGSize(475.0f * global.IPTL(), 100.0f * global.IPTL());
			
			if(global.IS_WIDESCREEN)
			{
				missionLabelSize.width = missionLabelSize.width * 1.25f;
			}
			
            CCLabelTTF missionActiveDescription = CCLabelTTF.labelWithString(string.Format("{0}", desc), missionLabelSize, UITextAlignment.Left, "BlairITC-Bold.ttf", 24.0f * global.IPTL() );
            missionActiveDescription.AnchorPoint = new CGPoint(0f, 1f);
            missionActiveDescription.Position = new CGPoint(textPosition.x, textPosition.y - offset * i + fontOffsetMod);
			// The tag holds the mission index, and the skip button in the same row gets the same
			// tag. doSkipMission uses it to find the label to rewrite.
			missionActiveDescription.Tag = i;
			missionActiveDescription.Opacity = 0;
            this.addChild(missionActiveDescription, 1);
			
			_missionElements.addObject(missionActiveDescription);
			
			
			uint skipButtonOffsetX = (uint)(winSize.width - global.IPTL() * 332.0f);
			
            // Done missions get a check mark instead of a skip button, so only unfinished rows can
            // be skipped.
            if (mission.isDone())
            {
                CCSprite checkSprite = CCSprite.spriteWithSpriteFrameName("PauseMenuCheck.png");
                checkSprite.AnchorPoint = new CGPoint(0.0f, 1.0f);
                checkSprite.Position = new CGPoint(skipButtonOffsetX + 15f * global.IPTL(), textPosition.y - (offset * i));
				checkSprite.Opacity = 0;
                this.addChild(checkSprite, 1);
				_missionElements.addObject(checkSprite);
            }
            else
            {
				// Non-English skip text gets a wider button, 220 rather than 120 * IPTL.
				CGSize hexaMissionButtonSize = new CGSize((NSObject.CurrentLanguage == "en" ? 120f : 220f) * global.IPTL(), 70f * global.IPTL());
				
				HexagonGenericButton hexMissionSkipCost = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText(global.GET_TEXT("gameOverMenu_skip"), (int)(30.0f * global.IPTL()));
				hexMissionSkipCost.setupPosition(new CGPoint(skipButtonOffsetX + 110f * global.IPTL(), textPosition.y - (uint)(offset * i) - 20f * global.IPTL()), new CGPoint(1f,1f), this, _missionMenu, hexaMissionButtonSize, 0);
				hexMissionSkipCost.ClickInvocation = Utils.createInvocationforSelector(new SEL("skipMissionPressed"), this);
				// Index 2 is the first real argument, because 0 and 1 are the target and the
				// selector. retainArguments keeps the button alive for as long as the invocation
				// exists.
				hexMissionSkipCost.ClickInvocation.retainArguments();
				hexMissionSkipCost.ClickInvocation.setArgument<HexagonGenericButton>(ref hexMissionSkipCost, 2);
				hexMissionSkipCost.MenuItem.DrawArea = global.DRAW_AREAS;
				hexMissionSkipCost.Opacity = 0;
				hexMissionSkipCost.Tag = i;
				
				Utils.FitTextWidth(hexMissionSkipCost, 15f * global.IPTL());
				
				_missionElements.addObject(hexMissionSkipCost);
            }
        }
		
		_missionMenu.setPosition(new CGPoint(0,0));
		_missionMenu.setIsTouchEnabled(false);
		this.addChild(_missionMenu, 2);
		
		_missionMenu.Opacity = 0;
		
		// The menu is added to the set so its opacity follows the row fades.
		_missionElements.addObject(_missionMenu);
    }
	
    public override void onEnter()
    {
        base.onEnter();
		
		// Sound effects stay paused while this layer is on screen. onExit resumes them.
		NextStepExtensions.pauseAllEffects(SimpleAudioEngine.sharedEngine());

		CGSize winSize = Utils.winSize();
		
		this._topFrame.runAction
		(
			CCEaseElastic.actionWithAction
			(
				CCMoveTo.actionWithDuration(0.5f, new CGPoint((float)(winSize.width * 0.5f), (float)(winSize.height * 0.5f + global.IPTL() * 270.0f))),
				1f
			)
		);
		_titleLabel.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.6f),
				CCFadeIn.actionWithDuration(0.3f)
			)
		);
		
		uint sideXOffset = (uint)(global.IPTL() * 120.0f);
		uint sideYOffset = (uint)(global.IPTL() * 26.0f);
		uint armYOffset = (uint)(global.IPTL() * 24.0f);
		
		this._rightFrame.runAction
		(
			CCEaseElastic.actionWithAction
			(
				CCMoveTo.actionWithDuration(0.5f, new CGPoint((float)(winSize.width - sideXOffset), (float)(winSize.height * 0.5f + sideYOffset))),
				1f
			)
		);
		
		this._rightArm.runAction
		(
			CCEaseElastic.actionWithAction
			(
				CCMoveTo.actionWithDuration(0.5f, new CGPoint((float)(winSize.width + _rightArm.ContentSize.width * 0.4f), (float)(winSize.height * 0.5f + armYOffset))),
				1f
			)
		);
		
		this._leftFrame.runAction
		(
			CCEaseElastic.actionWithAction
			(
				CCMoveTo.actionWithDuration(0.5f, new CGPoint((float)sideXOffset, (float)(winSize.height * 0.5f + sideYOffset))),
				1f
			)
		);
		
		this._leftArm.runAction
		(
			CCEaseElastic.actionWithAction
			(
				CCMoveTo.actionWithDuration(0.5f, new CGPoint((float)(-_leftArm.ContentSize.width * 0.4f), (float)(winSize.height * 0.5f + armYOffset))),
				1f
			)
		);
		
			// The flicker sound starts at 0.5 s, together with the stats and content frame
			// flicker.
			this.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.5f),
				CCCallFunc.actionWithTarget(this, new SEL("playFlickerIn"))
			)
		);
		
		
		this._statsFrame.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.5f),
				CCFadeIn.actionWithDuration(0.05f),
				CCFadeOut.actionWithDuration(0.05f),
				CCFadeIn.actionWithDuration(0.05f),
				CCFadeOut.actionWithDuration(0.05f),
				CCFadeIn.actionWithDuration(0.05f)
			)
		);
		
		this._contentFrame.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.5f),
				CCFadeIn.actionWithDuration(0.05f),
				CCFadeOut.actionWithDuration(0.05f),
				CCFadeIn.actionWithDuration(0.05f),
				CCFadeOut.actionWithDuration(0.05f),
				CCFadeIn.actionWithDuration(0.05f)
			)
		);
		
		this._distanceIcon.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.6f),
				CCFadeIn.actionWithDuration(0.3f)
			)
		);
		
		this._distanceValue.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.6f),
				CCFadeIn.actionWithDuration(0.3f)
			)
		);
		
		this._coinsIcon.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.6f),
				CCFadeIn.actionWithDuration(0.3f)
			)
		);
		
		this._coinsValue.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.6f),
				CCFadeIn.actionWithDuration(0.3f)
			)
		);
		
		for(int button = 0; button < 3; button++)
		{
			this._buttons[button].runAction
			(
				CCEaseElastic.actionWithAction
				(
					CCMoveTo.actionWithDuration(0.5f, new CGPoint(this._buttons[button].Position.x, this._pauseMenu.position().y)),
					1f
				)
			);
		}
		
		CCAction skipAction = null;
		if(_missionElements != null)
		{
			foreach(object element in _missionElements)
			{
				// Each node gets its own sequence, because one action instance cannot run on
				// several nodes at once.
				skipAction = CCSequence.actions
				(
					CCDelayTime.actionWithDuration(0.6f),
					CCFadeIn.actionWithDuration(0.3f)
				);
				
				(element as CCNode).runAction(skipAction);
			}
		}
		
		this.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.9f),
				CCCallFunc.actionWithTarget(this, new SEL("initMenu"))
			)
		);
		
		// The back key resumes the game only while the pause menu accepts touch. That means not
		// during the entry animation, and not after resume, replay or leave has switched touch
		// off.
		BackCallbackManager.sharedManager().addCallback(this, new SEL("resume"), () => { return this._pauseMenu.IsTouchEnabled; });
    }
	
	public virtual void initMenu()
	{
		this._pauseMenu.setIsTouchEnabled(true);
		this._missionMenu.setIsTouchEnabled(true);
	}
	
	public void runExitAnimation()
	{
		CGSize winSize = Utils.winSize();
		
		this._topFrame.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.3f),
				CCEaseElastic.actionWithAction
				(
					CCMoveTo.actionWithDuration(0.5f, new CGPoint((float)(winSize.width * 0.5f), (float)(winSize.height * 0.5f + global.IPTL() * 270.0f + winSize.height * 0.5f))),
					1f
				)
			)
		);
		
		// Fades right away, while the frames wait 0.3 s before sliding out.
		this._titleLabel.runAction
		(
			CCSequence.actions
			(
				CCFadeOut.actionWithDuration(0.3f)
			)
		);
		
		uint sideXOffset = (uint)(global.IPTL() * 120.0f);
		uint sideYOffset = (uint)(global.IPTL() * 26.0f);
		uint armYOffset = (uint)(global.IPTL() * 24.0f);
		
		CGPoint rfPos = new CGPoint((float)(winSize.width - sideXOffset + winSize.width), (float)(winSize.height * 0.5f + sideYOffset));
		this._rightFrame.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.3f),
				CCEaseElastic.actionWithAction
				(
					CCMoveTo.actionWithDuration(0.5f, rfPos),
					1f
				)
			)
		);
		
		CGPoint raPos = new CGPoint((float)(winSize.width + _rightArm.ContentSize.width * 0.4f + winSize.width), (float)(winSize.height * 0.5f + armYOffset));
		this._rightArm.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.3f),
				CCEaseElastic.actionWithAction
				(
					CCMoveTo.actionWithDuration(0.5f, raPos),
					1f
				)
			)
		);
		
		CGPoint lfPos = new CGPoint((float)(sideXOffset - winSize.width), (float)(winSize.height * 0.5f + sideYOffset));
		this._leftFrame.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.3f),
				CCEaseElastic.actionWithAction
				(
					CCMoveTo.actionWithDuration(0.5f, lfPos),
					1f
				)
			)
		);
		
		CGPoint laPos = new CGPoint((float)(-_leftArm.ContentSize.width * 0.4f - winSize.width), winSize.height * 0.5f + armYOffset);
		this._leftArm.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.3f),
				CCEaseElastic.actionWithAction
				(
					CCMoveTo.actionWithDuration(0.5f, laPos),
					1f
				)
			)
		);
		
		this.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.1f),
				CCCallFunc.actionWithTarget(this, new SEL("playFlickerOut"))
			)
		);
		
		
		this._statsFrame.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.1f),
				CCFadeOut.actionWithDuration(0.05f),
				CCFadeIn.actionWithDuration(0.05f),
				CCFadeOut.actionWithDuration(0.05f),
				CCFadeIn.actionWithDuration(0.05f),
				CCFadeOut.actionWithDuration(0.05f)
			)
		);
		
		this._contentFrame.runAction
		(
			CCSequence.actions
			(
				CCDelayTime.actionWithDuration(0.1f),
				CCFadeOut.actionWithDuration(0.05f),
				CCFadeIn.actionWithDuration(0.05f),
				CCFadeOut.actionWithDuration(0.05f),
				CCFadeIn.actionWithDuration(0.05f),
				CCFadeOut.actionWithDuration(0.05f)
			)
		);
		
		this._distanceIcon.runAction
		(
			CCSequence.actions
			(
				CCFadeOut.actionWithDuration(0.3f)
			)
		);
		
		this._distanceValue.runAction
		(
			CCSequence.actions
			(
				CCFadeOut.actionWithDuration(0.3f)
			)
		);
		
		this._coinsIcon.runAction
		(
			 CCSequence.actions
			 (
				CCFadeOut.actionWithDuration(0.3f)
			 )
		);
		
		this._coinsValue.runAction
		(
			 CCSequence.actions
			 (
				CCFadeOut.actionWithDuration(0.3f)
			 )
		);
		
		// Buttons drop to 20% of the screen height below the bottom edge.
		for(int button = 0; button < 3; button++)
		{
			this._buttons[button].runAction
			(
				CCSequence.actions
				(
					CCDelayTime.actionWithDuration(0.3f),
					CCEaseElastic.actionWithAction
					(	
						CCMoveTo.actionWithDuration(0.5f, new CGPoint(this._buttons[button].Position.x, (float)(-Utils.winSize().height * 0.2f))),
						1f
					)
				)
			);
		}
		
		CCAction skipAction = null;
		if(_missionElements != null)
		{
			foreach(object element in _missionElements)
			{
				skipAction = CCSequence.actions
				(
					CCFadeOut.actionWithDuration(0.3f)
				);
				
				(element as CCNode).runAction(skipAction);
			}
		}
	}

    /// <summary>
    /// Removal comes at 0.9 s, after the longest exit motion (0.3 s delay plus 0.5 s move) has
    /// finished.
    /// </summary>
    public void exitWithAnimation()
    {
        this.runAction
        (
            CCSequence.actions
            (
                CCDelayTime.actionWithDuration(0.9f),
                CCCallFunc.actionWithTarget(this, new SEL("removeSelf"))
            )
        );
    }

    public void removeSelf()
    {
        this.removeFromParentAndCleanup(true);
    }

    public override void onExit()
    {
		// Passing null removes every back callback this layer registered.
		BackCallbackManager.sharedManager().removeCallback(this, null);
		
        // The game is unpaused with this class's name as the key. onExit runs on every removal
        // path, whether by countdown, replay or leave.
        Manager.sharedManager().GameLayer.PauseSystem.unpause(NextStepExtensions.description(ObjectRTTID.@class(this)));
		
		NextStepExtensions.resumeAllEffects(SimpleAudioEngine.sharedEngine());

        base.onExit();
    }


    public void playFlickerIn()
    {
        SoundUtils.sharedSoundUtils().playEffect("flickerIn");
    }


    public void playFlickerOut()
    {
        SoundUtils.sharedSoundUtils().playEffect("flickerOut");
    }

	public void doSkipMission()
	{
		// The tag is the mission row index given in createContent.
		int touchedButtonType = this._touchedSkipButton.Tag;
	
		MissionManager.sharedMissionManager().skipActiveMissionWithIndex(touchedButtonType);
		
		// The level-up flag is checked right after the skip, before the row is updated.
		updateMissionsState();
		
		MYMission mission = MissionManager.sharedMissionManager().getActiveMission(touchedButtonType);
		
		
		if(this._missionElements != null)
		{
			foreach(object element in _missionElements)
			{
				if(element is CCLabelTTF)
				{
					CCLabelTTF label = (element as CCLabelTTF);
					if(label.Tag == this._touchedSkipButton.tag())
					{
						label.setString(string.Format("{0}", mission.completedDescription()));
						
						CGPoint buttonPosition = this._touchedSkipButton.position();

						CCSprite checkSprite = CCSprite.spriteWithSpriteFrameName("PauseMenuCheck.png");
						checkSprite.AnchorPoint = new CGPoint(0.0f, 1.0f);
						// Undoes the button's row offsets (+110 across, -20 down), so the new
						// check lands where createContent would have put one for a done mission.
						checkSprite.Position = new CGPoint(buttonPosition.x + 15f * global.IPTL() - 110f * global.IPTL(), buttonPosition.y + 20f * global.IPTL());
						this.addChild(checkSprite, 1);
						
						this._missionElements.addObject(checkSprite);
						
						// The button is hidden and disabled rather than removed, so the mission
						// menu's children keep their count.
						this._touchedSkipButton.IsEnabled = false;
						this._touchedSkipButton.Visible = false;
					
						break;
					}
				}
			}
		}
	}

	public void updateMissionsState()
	{
		if(MissionManager.sharedMissionManager().allActiveMissionsCompleted())
		{
			Savegame.sharedSavegame().ShouldLevelUp = true;
		}
	}

	/// <summary>
	/// Purchase callback: once a paid skip succeeds, the skip is applied to the button remembered
	/// in skipMissionPressed.
	/// </summary>
	public void getContent()
	{
		doSkipMission();
	}
	
	public void skipMission()
	{
		int price = GlobalVariables.sharedGlobalVariables().SkipCost;
		
		// Used when the bank cannot cover SkipCost in coins, so the skip is bought instead.
		PurchaseHelper.sharedPurchaseHelper().purchaseProduct(string.Empty, price, this);
	}
	
	public void skipMissionPressed(HexagonGenericButton sender)
	{
		// In trial mode the promo screen is shown and nothing is skipped. _touchedSkipButton is
		// left unchanged.
		if(Utils.IsTrialMode)
		{
			SoundUtils.sharedSoundUtils().playEffect("clickIn");
			
			LitePromotinalScreen promoScreen = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
			this.addChild(promoScreen, 9999);
			
			return;
		}
		
		SoundUtils.sharedSoundUtils().playEffect("click");
		
		// Stored before the confirmation or purchase starts, because doSkipMission reads it later.
		this._touchedSkipButton = sender;
		
	    if (Manager.sharedManager().Bank.canMakePaymentWithCoinValue(GlobalVariables.sharedGlobalVariables().SkipCost))
        {
			object formattedCost = Utils.sharedUtils().formattedNumberStringFromInt(GlobalVariables.sharedGlobalVariables().SkipCost);
		    NSDictionary<NSNumber, object> localizationDictionary = NSDictionary<NSNumber, object>.dictionaryWithObject(formattedCost, NSNumber.numberWithInt(2));
	        MessageBoxLocalizationContentProvider contentProvider = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(localizationDictionary);
		    MessageBox confirmationBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("skipConfirmation", this, contentProvider);
		    Manager.sharedManager().MenuManager.CurrentMenu.addChild(confirmationBox, 99999);
        }
        else
        {
			skipMission();
		}
	}
	
	/// <summary>
	/// Disables all input before the countdown, so no second action can start. The countdown calls
	/// removeSelf, and onExit then unpauses the game.
	/// </summary>
	public void resume()
    {
        this._pauseMenu.setIsTouchEnabled(false);
		
		if(_missionMenu.children() != null)
		{
			foreach(CCMenuItem item in _missionMenu.children())
			{
				item.setIsEnabled(false);
			}
		}

        SoundUtils.sharedSoundUtils().playEffect("clickIn");
		
        this.runExitAnimation();
		
		Countdown321Object restartObject = (Countdown321Object)Countdown321Object.countdownWithTarget(this, new SEL("removeSelf"));
		this.addChild(restartObject);
	}
	
	public void replay()
    {
		MessageBoxLocalizationContentProvider contentProvider = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(NSDictionary<NSNumber, object>.dictionary());
        MessageBox confirmationBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("replayConfirmation", this, contentProvider);
        Manager.sharedManager().MenuManager.CurrentMenu.addChild(confirmationBox, 99999);
    }
	
	/// <summary>
	/// Runs after the restart confirmation. It disables input first, then reports the distance,
	/// resets the run and removes the layer after the exit animation.
	/// </summary>
	public void replayConfirmed()
	{
		this._pauseMenu.setIsTouchEnabled(false);
		
		if(_missionMenu.children() != null)
		{
			foreach(CCMenuItem item in _missionMenu.children())
			{
				item.setIsEnabled(false);
			}
		}

        SoundUtils.sharedSoundUtils().playEffect("clickIn");

        Manager.sharedManager().GameLayer.logGameplayEvent("Level_Restarted");
        NSNotificationCenter.defaultCenter().postNotificationName("TRAVEL_TOTAL", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt((int)Math.Abs(Manager.sharedManager().GameLayer.Distance)), "value"));
        NSNotificationCenter.defaultCenter().postNotificationName("RESTART", null);	
		
		if(!Savegame.sharedSavegame().ShowedTutorial)
		{
			TutorialManager.sharedTutorialManager().reset();
		}
		
		// The flag is passed by reference as the invocation's first real argument, at index 2.
		bool flag = false;
        NSInvocation invocation = Utils.createInvocationforSelector(new SEL("userResetGameWithFade"), Manager.sharedManager().GameLayer.GameHud);
        invocation.setArgument(ref flag, 2);
        invocation.invoke();
        this.runExitAnimation();
        this.exitWithAnimation();
        CDAudioManager.sharedManager().SoundEngine.stopAllSounds();
	}

    public void leave()
    {
		MessageBoxLocalizationContentProvider contentProvider = (MessageBoxLocalizationContentProvider)MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(NSDictionary<NSNumber, object>.dictionary());
        MessageBox confirmationBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("leaveConfirmation", this, contentProvider);
        Manager.sharedManager().MenuManager.CurrentMenu.addChild(confirmationBox, 99999);
    }	
	
	/// <summary>
	/// Runs after the leave confirmation. It ends the game and switches to the main menu, then
	/// animates out and removes itself.
	/// </summary>
	public void leaveConfirmed()
	{
		this._pauseMenu.setIsTouchEnabled(false);
		
		if(_missionMenu.children() != null)
		{
			foreach(CCMenuItem item in _missionMenu.children())
			{
				item.setIsEnabled(false);
			}
		}

        SoundUtils.sharedSoundUtils().playEffect("clickOut");
        NSNotificationCenter.defaultCenter().postNotificationName("TRAVEL_TOTAL", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt((int)Math.Abs(Manager.sharedManager().GameLayer.Distance)), "value"));
        Manager.sharedManager().GameLayer.endGame();
        Manager.sharedManager().MenuManager.switchToMainMenu();
		
		if(!Savegame.sharedSavegame().ShowedTutorial)
		{
			TutorialManager.sharedTutorialManager().reset();
		}
		
        this.runExitAnimation();
        this.exitWithAnimation();
        CDAudioManager.sharedManager().SoundEngine.stopAllSounds();
		
		// Restores the tutorial-shown flag if it had been set before, after the reset above.
		if (Savegame.sharedSavegame().PreviouslyShowedTutorial)
        {
            Savegame.sharedSavegame().ShowedTutorial = true;	
        }
	}
}
