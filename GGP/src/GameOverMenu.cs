/*
 * Builds and runs the game-over screen: run stats, active missions with skip buttons, play and
 * back buttons, and an animated clone character. init builds the frames, buttons and mission rows,
 * all at zero opacity. notifyGameEndingStatsWithInfo must store coins and distance before onEnter,
 * because onEnter builds the stats labels from those fields, posts the totals and fades everything
 * in. Touch stays off until transitionEnded. The character's animation state lives in _state,
 * moved by changeMenuStateTo and advanced by renretixAnimationEnded. Skipping a mission goes
 * through skipMissionPressed, then a confirmation box or a purchase, then doSkipMission, which
 * updates the row and the shared counters.
 */
using System;
using SharpDX;

public class GameOverMenu : MenuScene, PurchaseDelegate, RENRETIXAnimationProtocol 
{
	protected CCMenu _menu;
	
	/// <summary>
	/// Sound id returned by playLoop; stopLoop treats zero as "no loop playing" and never resets
	/// it.
	/// </summary>
	protected int _loopSoundId;
	
	protected CCSprite _topFrame;
	protected CCLabelTTF _titleLabel;
	protected CCSprite _statsFrame;
	protected CCSprite _contentFrame;
	protected CCSprite _rightFrame;
	protected CCSprite _leftFrame;
	
	protected CCSprite _distanceIcon;
	protected CCLabelTTF _distanceValue;
	protected CCSprite _coinsIcon;
	protected CCLabelTTF _coinsValue;
	/// <summary>
	/// Every mission row node (labels, check icons, skip buttons and _missionMenu itself), kept so
	/// onEnter can fade them all in together and doSkipMission can find a row's label by Tag.
	/// </summary>
	protected NSMutableSet _missionElements;
	/// <summary>
	/// Counts missions that report isCompleted at build time plus each later skip; reaching exactly
	/// 3 posts LEVEL_UP.
	/// </summary>
	protected int _missionsCompleted;
	/// <summary>
	/// Counts missions already isDone at build time plus each later skip; reaching exactly 3 posts
	/// SKIP_ALL.
	/// </summary>
	protected int _missionsSkipped;
	
	protected int _numCoinsCollected;
	protected float _distanceTravelled;
	
	protected MonstersGenericButton _back;
	protected MonstersGenericButton _playButton;
	
	protected CCMenu _missionMenu;
	protected CCLabelTTF _playButtonText;
	
	/// <summary>
	/// Button whose tap started the current skip, so the confirmation or purchase callback knows
	/// which mission index (its tag) to skip.
	/// </summary>
	protected HexagonGenericButton _touchedSkipButton;
	/// <summary>
	/// Light-trail effect node, retained in startLevelUpAnimation and released in
	/// stopLevelUpAnimation; renretixAnimationEnded compares against it to tell the effect from the
	/// character.
	/// </summary>
	protected RENRETIXAnimationNode _sfxLevelUpAnim;
	
	protected LevelUpRewardPopup _popup;
	
	protected BuySuitMenu _suitMiniMenu;
	
	protected bool _flagBoardAppeared;
	
	public override Object init()
	{
		// Setup runs only if the base init succeeded; otherwise this is returned unbuilt.
		if(base.init() != null)
		{
			CGSize winSize = Utils.winSize();
			
			this.setupMenu();
			this.createBackground(winSize);
			this.createMissionContent(winSize);
			this.createMiniSuitMenu();
		}
		
		return this;
	}
	
	/// <summary>
	/// Removes every notification registration for this object first, so no notification reaches it
	/// during teardown.
	/// </summary>
	public override void dealloc()
	{
		NSNotificationCenter.defaultCenter().removeObserver(this);
		
		_missionElements.release();
        
        base.dealloc();
	}
	
	/// <summary>
	/// Horizontal offset added to the screen width to place the play button; with an IPTL factor of
	/// 1 it is 75 units.
	/// </summary>
	private static float BUTTON_CORNER_OFFSET
	{
		get
		{
			return 75 * @global.IPTL();
		}
	}
	
	/// <summary>
	/// Builds both corner buttons hidden and disabled on a touch-disabled menu; updateMenuState
	/// later decides which to show and transitionEnded enables touch.
	/// </summary>
	public void setupMenu()
	{
		setupMenuWithPod(true, true, true);
		
		CGSize winSize = Utils.winSize();
		
		CCMenuItemFont.setFontSize((int) (70 * @global.IPTL()));
		
		_menu = CCMenu.menuWithItems(null);
		_menu.Position = CGPoint.Zero;
		_menu.AnchorPoint = CGPoint.Zero;
		_menu.setIsTouchEnabled(false);
		
		CGSize buttonSize = new CGSize(250 * @global.IPTL(), 100 * @global.IPTL());
		CGPoint buttonPos = new CGPoint(144 * @global.IPTL(), 57 * @global.IPTL());
		CGPoint buttonAnchor = new CGPoint(0.5f, 0.5f);
		
		CCSprite icon = CCSprite.spriteWithSpriteFrameName("GenericMenu.png");
		_back = (MonstersGenericButton) MonstersGenericButton.genericButtonWithIconSprite(icon);
		// Back button sits near the lower-left corner at (144, 57) times IPTL, centred on that
		// point.
		_back.setupPosition(new CGPoint(buttonPos.x, buttonPos.y), buttonAnchor, this, _menu, buttonSize, 10);
		_back.MenuItem.DrawArea = @global.DRAW_AREAS;
		_back.ClickInvocation = Utils.createInvocationforSelector(new SEL("backPressed:"), this);
		_back.Visible = false;
		_back.IsEnabled = false;
		
		_playButtonText = CCLabelTTF.labelWithString(@global.GET_TEXT("mainMenu_play"), "prometheanbe.ttf", 59 * @global.IPTL());
		(_playButtonText as CCSprite).Color = new ccColor3B(243, 109, 0);
		
		// The play button's bottom-right anchor point is placed BUTTON_CORNER_OFFSET past the
		// right screen edge and 318 scaled units below the vertical centre.
		buttonPos = new CGPoint(winSize.width + BUTTON_CORNER_OFFSET, (float)(winSize.height * 0.5f - 318 * @global.IPTL()));
		buttonSize = new CGSize(430 * @global.IPTL(), 100 * @global.IPTL());
		
		_playButton = (MonstersGenericButton) MonstersGenericButton.genericButtonWithTopContent(_playButtonText);
		_playButton.setupPosition(new CGPoint(buttonPos.x, buttonPos.y), new CGPoint(1f, 0f), this, _menu, buttonSize, 10);
		
		// The label may shrink to fit the button width minus a 160-unit margin, 270 units at
		// factor 1, leaving room beside the text.
		Utils.FitTextToWidth((CCLabel) _playButton.TopContent, buttonSize.width - 160 * @global.IPTL());
		
		// The text is then nudged 20 scaled units left of where the button placed it.
		_playButton.TopContent.Position = new CGPoint(_playButton.TopContent.Position.x - 20 * @global.IPTL(), _playButton.TopContent.Position.y);
		
		_playButton.MenuItem.DrawArea = @global.DRAW_AREAS;
		_playButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("retryPressed"), this);
		_playButton.Visible = false;
		_playButton.IsEnabled = false;
		
		addChild(_menu);
	}
	
	/// <summary>
	/// Lays out the title bar, the stats strip, the content panel and two side pieces, all
	/// right-aligned to the screen width and centred vertically around the middle.
	/// </summary>
	public void createBackground(CGSize winSize)
	{
		_topFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuTopFrame.png");
		_topFrame.Position = new CGPoint(winSize.width - 317 * @global.IPTL(), winSize.height * 0.5f + @global.IPTL() * 262);
		addChild(_topFrame, 11);
		
		_titleLabel = CCLabelTTF.labelWithString(@global.GET_TEXT("gameOverMenu_cloneDestroyed"), "prometheanbe.ttf", @global.TITLE_SIZE);
		_titleLabel.Position = new CGPoint(winSize.width - 312 * @global.IPTL(), winSize.height * 0.5f + @global.IPTL() * 262 + @global.IPTL() * 4);
		(_titleLabel as CCSprite).Opacity = 0;
		addChild(_titleLabel, 11);
		
		// The two side pieces bound the panel; their x gap sets the width the middle frames
		// stretch to.
		CGPoint candyPos = new CGPoint(winSize.width - 40 * @global.IPTL(), (float)(winSize.height * 0.5f + 15 * @global.IPTL()));
		CGPoint coinsPos = new CGPoint(winSize.width - 608 * @global.IPTL(), (float)(winSize.height * 0.5f + 15 * @global.IPTL()));
		// With IPTL 1 this is (w - 40) - (w - 608) = 568 units whatever the screen width.
		float width = candyPos.x - coinsPos.x;
		
		_statsFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuStatsFrame.png");
		_statsFrame.Position = new CGPoint(winSize.width - 317 * @global.IPTL(), winSize.height * 0.5f + @global.IPTL() * 200);
		
		// Scales the stats strip horizontally so its texture spans exactly that gap.
		float xScaleRatio = width / _statsFrame.ContentSize.width;
		_statsFrame.setScaleX(xScaleRatio);
		
		_statsFrame.Opacity = 0;
		addChild(_statsFrame, 10);
		
		_contentFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuFrame.png");
		_contentFrame.Position = new CGPoint(winSize.width - 317 * @global.IPTL(), winSize.height * 0.5f - @global.IPTL() * 18);
		// Horizontal stretch for the content frame, computed against a fixed 50-unit base width
		// rather than the sprite's size; at factor 1 that is 568 / 50 = 11.36.
		float yScaleRatio = width / (50 * @global.IPTL());
		_contentFrame.setScaleX(yScaleRatio);
		_contentFrame.Opacity = 0;
		addChild(_contentFrame, 10);
		
		_rightFrame = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
		_rightFrame.Position = candyPos;
		// Same sprite as the left piece, mirrored so both face inward.
		_rightFrame.setFlipX(true);
		addChild(_rightFrame, 10);
		
		_leftFrame = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameSide.png");
		_leftFrame.Position = coinsPos;
		addChild(_leftFrame, 10);
	}
	
	/// <summary>
	/// Stores the run's results and credits the collected coins to the bank at once; the stored
	/// values are read later by createStatsInfo. Both keys must be present in info.
	/// </summary>
	public void notifyGameEndingStatsWithInfo(NSDictionary info)
	{
		_numCoinsCollected = ((NSDictionary<object>)info).objectForKey<object>("coins").intValue();
		Manager.sharedManager().Bank.addIncome(_numCoinsCollected);
		
		_distanceTravelled = ((NSDictionary<object>)info).objectForKey<object>("distance").floatValue();
	}
	
	/// <summary>
	/// Called from onEnter, after the stats have been supplied; builds two icon-and-value pairs at
	/// zero opacity and posts the run totals.
	/// </summary>
	public void createStatsInfo(CGSize winSize)
	{
		// Truncated to a whole number so both label rows share an integer baseline.
		uint labelY = (uint) (winSize.height * 0.5f + @global.IPTL() * 203);
		
		int iconTextOffset = (int) (80 * @global.IPTL());
		
		_distanceIcon = CCSprite.spriteWithSpriteFrameName("GenericDistanceIcon.png");
		_distanceIcon.AnchorPoint = new CGPoint(0f, 0.5f);
		_distanceIcon.Position = new CGPoint(winSize.width - 560 * @global.IPTL(), labelY + 3 * @global.IPTL());
		_distanceIcon.Opacity = 0;
		addChild(_distanceIcon, 11);
		
		// Distance is made positive and truncated before formatting, so 1234.7 becomes 1234 and
		// -5.2 becomes 5.
		string distanceString = NSString.stringWithFormat("%@ m", Utils.sharedUtils().formattedNumberStringFromInt((int)Math.Abs(_distanceTravelled)));
		_distanceValue = CCLabelTTF.labelWithString(distanceString, "BlairITC-Bold.ttf", 24 * @global.IPTL());
		_distanceValue.AnchorPoint = new CGPoint(0f, 0.5f);
		_distanceValue.Position = new CGPoint(_distanceIcon.Position.x + iconTextOffset, _distanceIcon.Position.y - @global.IPTL() * 6f);
		_distanceValue.Opacity = 0;
		addChild(_distanceValue, 11);
		
		// Posts the distance total (truncated, sign kept), then coins, then their sum, each
		// wrapped under the key "value".
		NSNotificationCenter.defaultCenter().postNotificationName("TRAVEL_TOTAL", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt((int) _distanceTravelled), "value"));
		NSNotificationCenter.defaultCenter().postNotificationName("COINS_TOTAL", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt(_numCoinsCollected), "value"));
		// The sum is added as float and then truncated: 50 coins + 1234.7 m gives 1284.
		NSNotificationCenter.defaultCenter().postNotificationName("COMBINED_SCORE", null, NSDictionary.dictionaryWithObject(NSNumber.numberWithInt((int) (_numCoinsCollected + _distanceTravelled)), "value"));
		
		_coinsIcon = CCSprite.spriteWithSpriteFrameName("GenericCoinIcon.png");
		_coinsIcon.AnchorPoint = new CGPoint(0f, 0.5f);
		_coinsIcon.Position = new CGPoint(winSize.width - 280 * @global.IPTL(), labelY);
		_coinsIcon.Opacity = 0;
		addChild(_coinsIcon, 11);
		
		string coinString = NSString.stringWithFormat("%@", Utils.sharedUtils().formattedNumberStringFromInt(_numCoinsCollected));
		_coinsValue = CCLabelTTF.labelWithString(coinString, "BlairITC-Bold.ttf", 24 * @global.IPTL());
		_coinsValue.AnchorPoint = new CGPoint(0f, 0.5f);
		_coinsValue.Position = new CGPoint(_coinsIcon.Position.x + iconTextOffset, _coinsIcon.Position.y - 2 * @global.IPTL());
		_coinsValue.Opacity = 0;
		addChild(_coinsValue, 11);
	}
	
	/// <summary>
	/// Builds one row per active mission, spaced 110 scaled units apart downward: a description
	/// label plus either a check icon or a skip button. It also marks each mission as seen and
	/// resets the two counters.
	/// </summary>
	public void createMissionContent(CGSize winSize)
	{
		_missionElements = NSMutableSet.set();
			
		NSArray missions = MissionManager.sharedMissionManager().getActiveMissions();
		
		CGPoint missionOrigin = new CGPoint(winSize.width - @global.IPTL() * 572, (float)(winSize.height * 0.5f + @global.IPTL() * 140));
		
		// Row spacing; at factor 1 rows 0, 1 and 2 sit at origin y, y - 110 and y - 220.
		uint offset = (uint) (110 * @global.IPTL());

		_missionMenu = CCMenu.menuWithItems(null);
		_missionMenu.setIsTouchEnabled(false);
			
		_missionsCompleted = 0;
		_missionsSkipped = 0;
			
		// Every mission node is tagged with its index i, which later serves as the mission index
		// for skipping.
		for(int i = 0; i < missions.count(); i++)
		{
			MYMission mission = (MYMission) missions.objectAtIndex(i);
			
			MissionManager.sharedMissionManager().seenMissionWithIdentifier(mission.identifier());
			
			var desc = mission.description();
			// A mission already done shows its completed text and counts as skipped; whether it
			// gets a check icon depends separately on isCompleted.
			if(mission.isDone())
			{
				_missionsSkipped++;
				
				desc = mission.completedDescription();
			}
			
			float nc = 20 * @global.IPTL();
			
			string missionDescString = NSString.stringWithFormat("%@", desc);
			// Text wraps inside a 365 by 100 box, with a smaller font outside English so longer
			// translations fit.
			CCLabelTTF textLabel = CCLabelTTF.labelWithString(missionDescString, new CGSize(365 * @global.IPTL(), 100 * @global.IPTL()), UITextAlignment.celLeft, "BlairITC-Bold.ttf", (NSObject.CurrentLanguage == "en" ? 21f : 18f) * @global.IPTL());
			
			textLabel.AnchorPoint = new CGPoint(0f, 1f);
			// Hangs from its top-left corner, 20 scaled units above the row's icon line.
			textLabel.Position = new CGPoint(missionOrigin.x, missionOrigin.y - offset * (long) i + nc);
			textLabel.Tag = i;
			textLabel.Opacity = 0;
			
			addChild(textLabel, 11);

			_missionElements.addObject(textLabel);
			
			uint iconX = (uint) (winSize.width - @global.IPTL() * 170);
			
			if(mission.isCompleted())
			{
				_missionsCompleted++;
				
				CCSprite missionIcon = CCSprite.spriteWithSpriteFrameName("PauseMenuCheck.png");
				missionIcon.AnchorPoint = new CGPoint(0f, 1f);
				missionIcon.Position = new CGPoint(iconX, missionOrigin.y - offset * (long) i);
				missionIcon.Opacity = 0;
				
				addChild(missionIcon, 11);
				_missionElements.addObject(missionIcon);
			}
			else
			{
				CGSize missionButtonSize = new CGSize(120 * @global.IPTL(), 70 * @global.IPTL());
				
				string buttonText = @global.GET_TEXT("gameOverMenu_skip");
				
				// This single translation is broken onto two lines so it fits the small hexagon
				// button.
				if(buttonText == "ÜBERSPRINGEN")
					buttonText = "ÜBER-\nSPRINGEN";
				
				HexagonGenericButton missionButton = (HexagonGenericButton) HexagonGenericButton.genericButtonWithText(buttonText, (int) (30 * @global.IPTL()));
				missionButton.setupPosition(new CGPoint((float)iconX - 15 * @global.IPTL(), (float)(missionOrigin.y - (uint) (offset * i) - @global.IPTL() * 20)), new CGPoint(0, 1), this, _missionMenu, missionButtonSize, 11);
				missionButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("skipMissionPressed"), this);
				// Arguments are retained so the button stays alive for the invocation; index 2 is
				// the first argument after target and selector, so skipMissionPressed receives
				// this button as sender.
				missionButton.ClickInvocation.retainArguments();
				missionButton.ClickInvocation.setArgument(ref missionButton, 2);
				missionButton.MenuItem.DrawArea = @global.DRAW_AREAS;
				missionButton.Opacity = 0;
				missionButton.Tag = i;
				
				// Shrinks the label to fit the button, leaving a 12-unit margin.
				global::Utils.FitTextWidth(missionButton, 12 * @global.IPTL());
				
				_missionElements.addObject(missionButton);
			}
		}
		
		_missionMenu.setPosition(new CGPoint(0, 0));
		_missionMenu.Opacity = 0;
		addChild(_missionMenu, 12);
		
		// The menu node itself joins the set so the shared fade-in in onEnter also covers it.
		_missionElements.addObject(_missionMenu);
		
		this.setupTopLabelAsCloneCount();
	}
	
	/// <summary>
	/// The popup's callback invokes levelUp on this menu; the popup is drawn above the other
	/// children.
	/// </summary>
	public void createLevelUpPopup()
	{
		NSMethodSignature sig = methodSignatureForSelector(new SEL("levelUp"));
		NSInvocation callback = NSInvocation.invocationWithMethodSignature(sig);
		callback.setTarget(this);
		callback.setSelector(new SEL("levelUp"));
		
		_popup = (LevelUpRewardPopup) LevelUpRewardPopup.layerWithColor(new ccColor4B(0, 0, 0, 255), new ccColor4B(0, 0, 0, 0), new CGPoint(-1, 0), callback);
		addChild(_popup, 1001);
	}
	
	/// <summary>
	/// Runs each time the screen is entered: posts mission-based notifications, builds the stats
	/// labels, starts the fade-ins, counts one more clone and saves mission state.
	/// </summary>
	public override void onEnter()
	{
		base.onEnter();
		
		if(this._state == MenuGuyState.kMainMenuGuyAppearing)
		{
			this.playBirth();
		}
		
		// Uses the counts gathered in createMissionContent, so they reflect mission state when the
		// menu was built.
		if(_missionsCompleted == 3)
		{
			NSNotificationCenter.defaultCenter().postNotificationName("LEVEL_UP", null);
		}
		
		if(_missionsSkipped == 3)
		{
			NSNotificationCenter.defaultCenter().postNotificationName("SKIP_ALL", null);
		}
		
		CGSize winSize = Utils.winSize();
		
		createStatsInfo(winSize);
		
		_titleLabel.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.3f)));
		
		SoundUtils.sharedSoundUtils().playEffect("flickerIn");
		
		// Five 0.05 s alternating fades give a 0.25 s flicker that ends visible.
		_statsFrame.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.05f), CCFadeOut.actionWithDuration(0.05f), CCFadeIn.actionWithDuration(0.05f), CCFadeOut.actionWithDuration(0.05f), CCFadeIn.actionWithDuration(0.05f)));
		_contentFrame.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.05f), CCFadeOut.actionWithDuration(0.05f), CCFadeIn.actionWithDuration(0.05f), CCFadeOut.actionWithDuration(0.05f), CCFadeIn.actionWithDuration(0.05f)));
		
		_distanceIcon.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.3f)));
		_distanceValue.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.3f)));
		_coinsIcon.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.3f)));
		_coinsValue.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.3f)));
		
		CCAction spawn = null;
		
		
		if(_missionElements != null)
		{
			foreach(CCNode element in _missionElements)
			{
				spawn = CCSequence.actions(CCFadeIn.actionWithDuration(0.3f));
				
				element.runAction(spawn);
			}
		}

		// Incremented on every entry, before the title text is refreshed from it.
		Savegame.sharedSavegame().CloneCount = Savegame.sharedSavegame().CloneCount + 1;

		this.setupTopLabelAsCloneCount();

		// This may set ShouldLevelUp, which renretixAnimationEnded reads once the birth animation
		// finishes.
		updateMenuState();
		
		MissionManager.sharedMissionManager().save();
		
		// The lambda makes the device back action respond only while _menu accepts touches, that
		// is from transitionEnded until backPressed or retryPressed.
		BackCallbackManager.sharedManager().addCallback(this, new SEL("backButtonPressed"), () => _menu.IsTouchEnabled);
	}
	
	/// <summary>
	/// Only here do the menus start accepting touches, after the enter transition finishes.
	/// </summary>
	public override void transitionEnded()
	{
		this.playLoop();
		
		_suitMiniMenu.notifyEnterTransitionEnded();
		
		_menu.setIsTouchEnabled(true);
		_missionMenu.setIsTouchEnabled(true);
	}
	
	public override void onExit()
	{
		// A notification is posted on every exit, before the loop sound fades.
		NSNotificationCenter.defaultCenter().postNotificationName("submitGameCenter", null);
		
		this.stopLoop();
		
		base.onExit();
	}
	
	/// <summary>
	/// With missions left, shows and enables the play button with the play text; once all are
	/// complete the text switches to the level-up string but the button is hidden and disabled.
	/// </summary>
	public void updatePlayButtonText()
	{
		if(!MissionManager.sharedMissionManager().allActiveMissionsCompleted())
		{
			_playButtonText.setString(@global.GET_TEXT("gameOverMenu_play"));
			
			_playButton.Visible = true;
			_playButton.IsEnabled = true;
		}
		else
		{
			_playButtonText.setString(@global.GET_TEXT("gameOverMenu_levelUp"));
			_playButton.Visible = false;
			_playButton.IsEnabled = false;
		}
	}
	
	/// <summary>
	/// The back button follows the same rule: shown only while some active mission is incomplete.
	/// </summary>
	public void updateBackButton()
	{
		if(!MissionManager.sharedMissionManager().allActiveMissionsCompleted())
		{
			if(_back != null)
			{
				_back.Visible = true;
				_back.IsEnabled = true;
			}
		}
		else
		{
			if(_back != null)
			{
				_back.Visible = false;
				_back.IsEnabled = false;
			}
		}
	}
	
	/// <summary>
	/// Only sets ShouldLevelUp, never clears it, so a flag set earlier survives.
	/// </summary>
	public void updateMenuState()
	{
		if(MissionManager.sharedMissionManager().allActiveMissionsCompleted())
		{
			Savegame.sharedSavegame().ShouldLevelUp = true;
		}
		
		this.updatePlayButtonText();
		this.updateBackButton();
	}
	
	public override void playAnimations()
	{
		
		// First call creates the character and returns without starting an animation; a later call
		// plays the appearing state.
		if(_menuGuy == null)
		{
			createPlayer();
			return;
		}
		
		changeMenuStateTo(MenuGuyState.kMainMenuGuyAppearing);
	}
	
	/// <summary>
	/// Records the new state, then loads and plays that state's animation. Some states add a sound
	/// or the light trail; the falling state also fades the loop sound. renretixAnimationEnded
	/// reads _state to pick the next state.
	/// </summary>
	public void changeMenuStateTo(MenuGuyState state)
	{
		_state = state;
		
		switch(_state)
		{
			case MenuGuyState.kMainMenuGuyAppearing:
				_menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("birth.renretix")));
				playBirth();
				break;
			case MenuGuyState.kMainMenuGuyIdle:
				_menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("idleMainMenu.renretix")));
				break;
			case MenuGuyState.kConsumablesMenuGuyDesintegrate:
				_menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("desintegrate.renretix")));
				SoundUtils.sharedSoundUtils().playEffect("warpOut");
				break;
			case MenuGuyState.kMainMenuGuyFalling:
				_menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("menuFall.renretix")));
				SoundUtils.sharedSoundUtils().playEffect("cloneDrop");
				stopLoop();
				break;
			case MenuGuyState.kConsumablesMenuGuyLevelUp:
				// The light trail starts before the character's current animation is stopped and
				// replaced.
				startLevelUpAnimation();
				
				_menuGuy.stop();
				_menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("levelUp.renretix")));
				SoundUtils.sharedSoundUtils().playEffect("levelUp");
				break;
			case MenuGuyState.kMainMenuGuyIdleLevelUp:
				_menuGuy.playNewAnimationData(RENRETIXAnimationCache.sharedRENRETIXAnimationCache().getAnimationDataForName(Utils.sharedResourcePath("idleLevelUp.renretix")));
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Drives the state chain. The trail ending removes it and opens the popup. When the character
	/// finishes appearing it goes to level-up or idle, level-up goes to the level-up idle, and
	/// disintegrating hides it. Other states are looping or leaving the screen, so nothing follows
	/// them.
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
			switch(_state)
			{
				case MenuGuyState.kMainMenuGuyAppearing:
					// Set by updateMenuState in onEnter while the birth animation plays, so the
					// check here sees the current mission result.
					if(Savegame.sharedSavegame().ShouldLevelUp)
					{
						changeMenuStateTo(MenuGuyState.kConsumablesMenuGuyLevelUp);
					}
					else
					{
						changeMenuStateTo(MenuGuyState.kMainMenuGuyIdle);
					}
					break;
				case MenuGuyState.kConsumablesMenuGuyDesintegrate:
					_menuGuy.Visible = false;
					break;
				case MenuGuyState.kConsumablesMenuGuyLevelUp:
					_menuGuy.stop();
					
					changeMenuStateTo(MenuGuyState.kMainMenuGuyIdleLevelUp);
					break;
				default:
					break;
			}
		}
	}
	
	public void startLevelUpAnimation()
	{
		// Retained explicitly so the field keeps the node until stopLevelUpAnimation releases it.
		_sfxLevelUpAnim = (RENRETIXAnimationNode) RENRETIXAnimationNode.renretixAnimationNodeWithAnimationName("lightTrail.renretix").retain();
		addChild(_sfxLevelUpAnim, 10);
		
		_sfxLevelUpAnim.Texture = ((ImageResource) ResourceManager.sharedResourceManager().getResource("lightTrail")).Texture;
		
		// Makes its end callback arrive in renretixAnimationEnded, which tells it apart from the
		// character by reference.
		_sfxLevelUpAnim.Delegate = this;
		
		_sfxLevelUpAnim.Position = _menuGuy.Position;
	}
	
	public void stopLevelUpAnimation()
	{
		_sfxLevelUpAnim.stop();
		_sfxLevelUpAnim.stopAllActions();
		
		CCNode_Extensions.removeFromParentAndCleanup(_sfxLevelUpAnim, true);
		
		// The delegate is cleared before release so the node sends no further callbacks to this
		// menu.
		_sfxLevelUpAnim.Delegate = null;
		@global.SAFE_RELEASE_VAR(ref _sfxLevelUpAnim, false);
	}
	
	/// <summary>
	/// Disables both menus first so no second tap starts another transition, then dissolves the
	/// character and moves to the main menu.
	/// </summary>
	public override void backPressed(object sender)
	{
		_menu.setIsTouchEnabled(false);
		_missionMenu.setIsTouchEnabled(false);
		
		SoundUtils.sharedSoundUtils().playEffect("clickOut");
		
		changeMenuStateTo(MenuGuyState.kConsumablesMenuGuyDesintegrate);
		
		Manager.sharedManager().MenuMaster.switchToMainMenuWithOrientation(MenuMovementOrientation.kMenuMovementTopToBottom, 0.5f);
	}
	
	/// <summary>
	/// Disables touch and fades the loop, then defers the actual move to the next scheduled tick
	/// via checkNewsfeedAndPlay.
	/// </summary>
	public void retryPressed()
	{
		_menu.setIsTouchEnabled(false);
		_missionMenu.setIsTouchEnabled(false);
		
		SoundUtils.sharedSoundUtils().playEffect("clickIn");
		
		this.stopLoop();
		
		this.schedule(new SEL("checkNewsfeedAndPlay"));
	}
	
	public void checkNewsfeedAndPlay()
	{
		// Unscheduled first so it runs only once; the rest matches postmanDismissed.
		this.unschedule(new SEL("checkNewsfeedAndPlay"));
		
		changeMenuStateTo(MenuGuyState.kMainMenuGuyFalling);
		
		// All missions done leads to the level-up menu, otherwise to the consumables menu; both
		// slide bottom to top.
		if(MissionManager.sharedMissionManager().allActiveMissionsCompleted())
		{
			Manager.sharedManager().MenuMaster.switchToLevelUpMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop, 0.4f);
		}
		else
		{
			Manager.sharedManager().MenuMaster.switchToConsumablesMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop, 0.4f);
		}
	}
	
	public void postmanDismissed(NSNotification notification)
	{
		// Unregisters only for the notification that arrived, leaving other registrations in
		// place.
		NSNotificationCenter.defaultCenter().removeObserver(this, notification.name(), null);
		
		changeMenuStateTo(MenuGuyState.kMainMenuGuyFalling);
		
		if(MissionManager.sharedMissionManager().allActiveMissionsCompleted())
		{
			Manager.sharedManager().MenuMaster.switchToLevelUpMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop, 0.4f);
		}
		else
		{
			Manager.sharedManager().MenuMaster.switchToConsumablesMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop, 0.4f);
		}
	}
	
	/// <summary>
	/// Popup callback; it acts only when all active missions are complete, removing the popup after
	/// 0.8 s while the level-up menu slides in.
	/// </summary>
	public void levelUp()
	{
		if(MissionManager.sharedMissionManager().allActiveMissionsCompleted())
		{
			_popup.removeSelfAfterDelay(0.8f);

			Manager.sharedManager().MenuMaster.switchToLevelUpMenuWithOrientation(MenuMovementOrientation.kMenuMovementBottomToTop, 0.4f);
		}
	}
	
	/// <summary>
	/// Skips the mission at the touched button's tag and swaps that row to completed: new text and
	/// a check icon placed where the button sat. It hides the button, bumps both counters and
	/// refreshes the buttons.
	/// </summary>
	public void doSkipMission()
	{
		// The skip happens before the mission is fetched, so completedDescription reflects the new
		// state.
		MissionManager.sharedMissionManager().skipActiveMissionWithIndex(_touchedSkipButton.tag());
		
		MYMission mission = MissionManager.sharedMissionManager().getActiveMission(_touchedSkipButton.tag());
		
		if(_missionElements != null)
		{
			foreach(CCNode element in _missionElements)
			{
				if(element is CCLabelTTF)
				{
					var label = (element as CCLabelTTF);

					if(label.Tag == _touchedSkipButton.tag())
					{
						label.setString(NSString.stringWithFormat("%@", mission.completedDescription()));
						
						CGPoint buttonPos = _touchedSkipButton.position();
						
						CCSprite missionIcon = CCSprite.spriteWithSpriteFrameName("PauseMenuCheck.png");
						missionIcon.AnchorPoint = new CGPoint(0f, 1f);
						// Offsets undo the button's 15-unit left and 20-unit down shift, putting
						// the check where createMissionContent places icons.
						missionIcon.Position = new CGPoint(buttonPos.x + 15 * @global.IPTL(), buttonPos.y + 20 * @global.IPTL());
						addChild(missionIcon, 11);
						
						_missionElements.addObject(missionIcon);
						
						_touchedSkipButton.IsEnabled = false;
						_touchedSkipButton.Visible = false;
						
						break;
					}
				}
			}
		}
		
		// Reaching exactly 3 here also starts the level-up animation right away, unlike the
		// onEnter path.
		_missionsCompleted++;
		
		if(_missionsCompleted == 3)
		{
			NSNotificationCenter.defaultCenter().postNotificationName("LEVEL_UP", null);
			changeMenuStateTo(MenuGuyState.kConsumablesMenuGuyLevelUp);
		}
		
		_missionsSkipped++;
		if(_missionsSkipped == 3)
		{
			NSNotificationCenter.defaultCenter().postNotificationName("SKIP_ALL", null);
		}
		
		updateMenuState();
	}
	
	/// <summary>
	/// Called when a purchase finishes; the purchase counts as paying for the skip.
	/// </summary>
	public void getContent()
	{
		doSkipMission();
	}
	
	/// <summary>
	/// Starts a purchase at the skip cost with this menu as the delegate; its getContent then
	/// performs the skip.
	/// </summary>
	public void skipMission()
	{
		PurchaseHelper.sharedPurchaseHelper().purchaseProduct("", GlobalVariables.sharedGlobalVariables().SkipCost, this);
	}
	
	/// <summary>
	/// In trial mode a promo screen is shown instead. Otherwise, if the bank covers the cost, a
	/// confirmation box shows the formatted cost; if not, the purchase flow starts.
	/// </summary>
	public void skipMissionPressed(HexagonGenericButton sender)
	{
		if(Utils.IsTrialMode)
		{
			SoundUtils.sharedSoundUtils().playEffect("clickIn");
			LitePromotinalScreen promo = (LitePromotinalScreen) LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
			addChild(promo, 9999);
			return;
		}

		SoundUtils.sharedSoundUtils().playEffect("click");
		
		_touchedSkipButton = sender;
		
		if(Manager.sharedManager().Bank.canMakePaymentWithCoinValue(GlobalVariables.sharedGlobalVariables().SkipCost))
		{
			// The formatted cost is keyed by 2, the tag the message box text replaces with it.
			NSDictionary<NSNumber, object> replaceValues = NSDictionary<NSNumber, object>.dictionaryWithObject(Utils.sharedUtils().formattedNumberStringFromInt(GlobalVariables.sharedGlobalVariables().SkipCost), NSNumber.numberWithInt(2));
			MessageBoxLocalizationContentProvider contentProvider = (MessageBoxLocalizationContentProvider) MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(replaceValues);
			
			MessageBox messageBox = MessageBoxDescriptionCache.messageBoxWithDescriptionName("skipConfirmation", this, contentProvider);
			Manager.sharedManager().MenuManager.CurrentMenu.addChild(messageBox, 99999);
		}
		else
		{
			skipMission();
		}
	}
	
	public void createMiniSuitMenu()
	{
		// The mini menu is autoreleased, so addChild below is what keeps it alive.
		_suitMiniMenu = (BuySuitMenu) new BuySuitMenu().init().autorelease();
		_suitMiniMenu.AnchorPoint = CGPoint.Zero;
		_suitMiniMenu.Position = new CGPoint(0, 45 * @global.IPTL());
		
		addChild(_suitMiniMenu, 4);
	}
	
	public void playBirth()
	{
		SoundUtils.sharedSoundUtils().playEffect("morph");
	}

	public void stopLoop()
	{
		// Fades to silence over 0.3 s rather than stopping; skipped when no loop was started.
		if(_loopSoundId != 0)
		{
			SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0, _loopSoundId, 0.3f);
		}

	}
	
	public void playLoop()
	{
		// Loops until faded out; the returned id is what stopLoop targets.
		_loopSoundId = SoundUtils.sharedSoundUtils().playEffect("cloneLoop", 1f, true);
	}
	
	/// <summary>
	/// Factory that calls init, so the whole layout is built before the caller sees the menu.
	/// </summary>
	public static GameOverMenu node()
	{
		return (GameOverMenu) new GameOverMenu().init();
	}
	
}
