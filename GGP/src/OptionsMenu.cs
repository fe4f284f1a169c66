/*
 * Builds and runs the options screen: a back button, a tutorial button, sound-effect and music
 * toggles, and a framed area holding a credits view. init builds the menu first, then the frames,
 * then the credits view, because each step reads what the previous one placed: setupMenu and
 * createBackground read the covers stored by addTopCover and addBottomCover, and
 * createScrollableContent sizes itself from _contentFrame. Touches stay off until transitionEnded
 * starts the flicker-in animation, and are switched off again when the player leaves. onExit
 * discards the credits view and onEnter rebuilds it, so it is recreated each time the scene is
 * entered.
 */
using System;
using cocos2d;

public class OptionsMenu : MenuScene
{
	/// <summary>
	/// Holds the buttons of this screen; its touch flag gates taps and is also what the back
	/// callback registered in onEnter reports.
	/// </summary>
	protected CCMenu _menu;
	/// <summary>
	/// Created by createScrollableContent and destroyed in onExit; onEnter rebuilds it whenever it
	/// is null.
	/// </summary>
	protected CreditsScreen _creditsScreen;
	/// <summary>
	/// Stored by addTopCover and addBottomCover; the layout code measures the content area between
	/// them.
	/// </summary>
	protected CCSprite _topCover, _bottomCover;
	protected CCLabelTTF _titleLabel;
	protected CCSprite _contentFrame, _contentGlowRight, _contentGlowLeft;
	/// <summary>
	/// Overlay sprites whose visibility is the inverse of the matching sound setting: shown means
	/// off.
	/// </summary>
	protected CCSprite _musicDisable, _fxDisable;

	public override object init()
	{
		base.init();
		if (this != null)
		{
			CGSize winSize = Utils.winSize();

			setupMenu();
			createBackground(winSize);
			createScrollableContent();
		}
		return this;
	}

	#region Utility methods

	/// <summary>
	/// Offset used for the tutorial button's position, scaled by IPTL like the other sizes here;
	/// e.g. 60 when IPTL returns 1.
	/// </summary>
	private static float BUTTON_CORNER_OFFSET
	{
		get { return 60 * @global.IPTL(); }
	}


	#endregion

	#region MenuScene

	public void setupMenu()
	{
		this.setupMenuWithPod(/*pods*/false, /*facebook*/false, /*twitter*/false, /*tutorial*/true);

		CGSize winSize = Utils.winSize();

		// Sets the shared default font size for menu font items created after this call.
		CCMenuItemFont.setFontSize((int)(70 * @global.IPTL()));
		_menu = CCMenu.menuWithItems(null);
		_menu.Position = CGPoint.Zero;
		_menu.AnchorPoint = CGPoint.Zero;
		// Taps are ignored until transitionEnded enables the menu, so nothing can be pressed while
		// the screen is still coming in.
		_menu.setIsTouchEnabled(false);

		CGSize buttonSize = new CGSize(250 * @global.IPTL(), 100 * @global.IPTL());
		// With IPTL at 1 the back button is placed at (144, 57), near the bottom-left corner.
		CGPoint buttonPos = new CGPoint(144 * @global.IPTL(), 57 * @global.IPTL());
		CGPoint align = new CGPoint(0.5f, 0.5f);

		CCSprite backSprite = CCSprite.spriteWithSpriteFrameName("GenericBack.png");
		MonstersGenericButton backButton = (MonstersGenericButton)MonstersGenericButton.
		genericButtonWithIconSprite(backSprite);

		backButton.setupPosition(
			buttonPos.AsCGP(),
			align,
			this,
			_menu,
			buttonSize,
			12);

		backButton.MenuItem.DrawArea = @global.DRAW_AREAS;

		// The selector is looked up by name on this object, so renaming backPressed (or
		// playTutorial, fxOnOff, musicOnOff below) disconnects its button.
		backButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("backPressed"), this);

		// Tutorial button

		buttonPos = new CGPoint(winSize.width + BUTTON_CORNER_OFFSET, winSize.height * 0.5f - 200 * @global.IPTL());
		// Width follows the window while height scales with IPTL; e.g. an 800-wide window gives a
		// 288-wide button.
		CGSize buttonSize2 = new CGSize(winSize.width * 0.36f, 78 * @global.IPTL());

		MonstersGenericButton button = (MonstersGenericButton)MonstersGenericButton.genericButtonWithText(
			@global.GET_TEXT("optionsMenu_tutorial"), /*fontsize*/(int)(40 * @global.IPTL()));

		button.setupPosition(
			buttonPos.AsCGP(),
			new CGPoint(1f/*RIGHT*/, 0f/*BOTTOM*/),
			this,
			_menu,
			buttonSize2,
			12);

		button.MenuItem.DrawArea = @global.DRAW_AREAS;

		button.ClickInvocation = Utils.createInvocationforSelector(new SEL("playTutorial"), this);

		// FX and Music buttons

		CGSize buttonSize1 = new CGSize(200 * @global.IPTL(), 85 * @global.IPTL());
		// The toggles share the x column of the rotated side frame from createBackground (both use
		// winSize.width - 167*IPTL); y is measured down from the top cover, so _topCover must
		// already be assigned through addTopCover when this runs.
		buttonPos = new CGPoint(winSize.width - 167 * @global.IPTL(),
			_topCover.Position.y - _topCover.ContentSize.height - winSize.height * 0.17f);

		// FX 
		_fxDisable = CCSprite.spriteWithSpriteFrameName("OptionsMenuDisable.png");
		_fxDisable.AnchorPoint = new CGPoint(0.5f, 0.5f);
		_fxDisable.Position = new CGPoint(buttonPos.X, buttonPos.Y);
		// The overlay starts visible when effects are disabled, matching the stored setting.
		_fxDisable.setVisible(!SoundUtils.sharedSoundUtils().SoundEnabled);
		this.addChild(_fxDisable, 13);


		CCSprite fxSprite = CCSprite.spriteWithSpriteFrameName("OptionsMenuSounds.png");
		HexagonGenericButton fxButton = (HexagonGenericButton)HexagonGenericButton.
		genericButtonWithIconSprite(fxSprite);

		fxButton.setupPosition(
			buttonPos.AsCGP(),
			new CGPoint(0.5f, 0.5f),
			this,
			_menu,
			buttonSize1,
			12);

		fxButton.MenuItem.DrawArea = @global.DRAW_AREAS;
		fxButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("fxOnOff"), this);

		// MUSIC
		_musicDisable = CCSprite.spriteWithSpriteFrameName("OptionsMenuDisable.png");
		// Music sits 110*IPTL below the effects toggle; its button below uses the same offset so
		// overlay and button line up.
		_musicDisable.Position = new CGPoint(buttonPos.X, buttonPos.Y - 110 * @global.IPTL());
		
		_musicDisable.setVisible(!SoundUtils.sharedSoundUtils().MusicEnabled);
		this.addChild(_musicDisable, 13);

		CCSprite musicSprite = CCSprite.spriteWithSpriteFrameName("OptionsMenuMusic.png");
		HexagonGenericButton musicButton = (HexagonGenericButton)HexagonGenericButton.
		genericButtonWithIconSprite(musicSprite);

		musicButton.setupPosition(
			new CGPoint(buttonPos.X, buttonPos.Y - 110 * @global.IPTL()).AsCGP(),
			new CGPoint(0.5f, 0.5f),
			this,
			_menu,
			buttonSize1,
			12);

		musicButton.MenuItem.DrawArea = @global.DRAW_AREAS;
		musicButton.ClickInvocation = Utils.createInvocationforSelector(new SEL("musicOnOff"), this);

		this.addChild(_menu);
	}

	public override void addTopCover(CCSprite coverTop)
	{
		_topCover = coverTop;
		this.addChild(coverTop, /*order*/(int)@frontPackOrder.frontMenu.TOP_COVER);
	}

	public override void addBottomCover(CCSprite coverBottom)
	{
		_bottomCover = coverBottom;
		// Both covers are added with the TOP_COVER z order.
		this.addChild(coverBottom, /*order*/(int)@frontPackOrder.frontMenu.TOP_COVER);
	}

	#endregion

	#region Background

	public void createBackground(CGSize winSize)
	{
		// Top frame
		CCSprite topFrame = CCSprite.spriteWithSpriteFrameName("PauseMenuTopFrame.png");
		// Centres the top frame horizontally and, with the sprite's default centred anchor, leaves
		// 20*IPTL between its top edge and the window top.
		topFrame.Position = new CGPoint(
			winSize.width * 0.5f,
			winSize.height - topFrame.ContentSize.height * 0.5f - 20 * @global.IPTL());

		this.addChild(topFrame, (int)@frontPackOrder.frontMenu.TOP_FRAME);

		// Title label
		_titleLabel = CCLabelTTF.labelWithString(@global.GET_TEXT("optionsMenu_title"), "prometheanbe.ttf", @global.TITLE_SIZE);

		_titleLabel.Position = new CGPoint(winSize.width * 0.5f, topFrame.Position.y + @global.IPTL() * 4);
		// Starts invisible; transitionEnded fades it in over 0.3 s and onEnter resets it to 0.
		_titleLabel.Opacity = 0;

		this.addChild(_titleLabel, (int)@frontPackOrder.frontMenu.TOP_FRAME);

		// Creating dummy boxes for determining a good place for the content

		CCSprite topCredits = CCSprite.spriteWithSpriteFrameName("OptionsMenuCreditsFrame2.png");
		CCSprite bottomCredits = CCSprite.spriteWithSpriteFrameName("OptionsMenuCreditsFrame2.png");
		CCSprite sideCredits = CCSprite.spriteWithSpriteFrameName("OptionsMenuCreditsFrameSide.png");

		// The top frame's left edge lands on the side frame's centre (x = top width/2 + side
		// width/2); its y is one frame height below the cover's centre minus half the cover's
		// height.
		CGPoint topCreditsPoint = new CGPoint(topCredits.ContentSize.width * 0.5f + sideCredits.ContentSize.width * 0.5f,
			_topCover.Position.y - _topCover.ContentSize.height * 0.5f
			- topCredits.ContentSize.height);

		CGPoint bottomCreditsPoint = new CGPoint(bottomCredits.ContentSize.width * 0.5f + sideCredits.ContentSize.width * 0.5f,
			_bottomCover.Position.y + _bottomCover.ContentSize.height * 0.5f
			+ bottomCredits.ContentSize.height);

		CGPoint sideCreditsPoint = new CGPoint(sideCredits.ContentSize.width * 0.5f, winSize.height * 0.5f);

		// Top
		topCredits.Position = topCreditsPoint;
		// Same image as the bottom frame, flipped vertically so the two mirror each other.
		topCredits.setFlipY(true);
		this.addChild(topCredits, (int)@frontPackOrder.frontMenu.CREDITS_FRAMES);

		// bottom
		bottomCredits.Position = bottomCreditsPoint;
		this.addChild(bottomCredits, (int)@frontPackOrder.frontMenu.CREDITS_FRAMES);

		// side
		sideCredits.Position = sideCreditsPoint;
		this.addChild(sideCredits, (int)@frontPackOrder.frontMenu.TOP_FRAME);

		// Content frame
		float contentFrameBorder = 22 * @global.IPTL();
		float contentFramewidth = topCredits.ContentSize.width - contentFrameBorder * 2;
		// Height spans centre to centre of the top and bottom frames; e.g. top at y 560 and bottom
		// at 120 give 440.
		float contentFrameHeight = topCredits.Position.y - bottomCredits.Position.y;

		_contentFrame = CCSprite.spriteWithSpriteFrameName("OptionsMenuCreditsFrame.png");
		_contentFrame.Position = new CGPoint(topCreditsPoint.X, winSize.height * 0.5f);
		_contentFrame.Opacity = (byte)0;

		// Stretches the frame image to the computed size; e.g. a 100-wide image and a 556 target
		// give scaleX 5.56.
		float scale = contentFramewidth / _contentFrame.ContentSize.width;
		_contentFrame.setScaleX(scale);

		// From here scale holds the Y factor, which both glow sprites reuse so they match the
		// frame's height.
		scale = contentFrameHeight / _contentFrame.ContentSize.height;
		_contentFrame.setScaleY(scale);

		this.addChild(_contentFrame, (int)@frontPackOrder.frontMenu.CONTENT_FRAMES);

		// Content glow frames

		// Left
		_contentGlowLeft = CCSprite.spriteWithSpriteFrameName("OptionsMenuCreditsFrameLightVertical.png");
		// The glow lines sit contentFrameBorder inside the left and right edges of the top frame,
		// i.e. on the content frame's sides.
		_contentGlowLeft.Position = new CGPoint(topCredits.Position.x
			- topCredits.ContentSize.width * 0.5f + contentFrameBorder,
			winSize.height * 0.5f);
		_contentGlowLeft.Opacity = (byte)0;
		_contentGlowLeft.setScaleY(scale);

		this.addChild(_contentGlowLeft, (int)@frontPackOrder.frontMenu.CONTENT_FRAMES);

		// Right
		_contentGlowRight = CCSprite.spriteWithSpriteFrameName("OptionsMenuCreditsFrameLightVertical.png");
		_contentGlowRight.Position = new CGPoint(topCredits.Position.x
			+ topCredits.ContentSize.width * 0.5f - contentFrameBorder,
			winSize.height * 0.5f);
		_contentGlowRight.Opacity = (byte)0;
		_contentGlowRight.setScaleY(scale);

		this.addChild(_contentGlowRight, (int)@frontPackOrder.frontMenu.CONTENT_FRAMES);

		// Right Buttons
		// Side
		float sideBorder = 38 * @global.IPTL();

		CCSprite sideButtons = CCSprite.spriteWithSpriteFrameName("OptionsMenuCreditsFrameSide.png");
		sideButtons.Position = new CGPoint(winSize.width - 167 * @global.IPTL(), topCredits.Position.y + 10 * @global.IPTL());
		// Rotated 90 degrees, so the image height becomes its horizontal extent; the light sprites
		// below use ContentSize.height for x offsets and ContentSize.width for y offsets.
		sideButtons.setRotation(90f);

		this.addChild(sideButtons, (int)@frontPackOrder.frontMenu.TOP_FRAME);

		// light
		float newContentHeight = sideCredits.ContentSize.height - sideBorder * 2;

		CCSprite helperLightFrame = CCSprite.spriteWithSpriteFrameName("OptionsMenuButtonLightFrame.png");
		// Hangs half its own height below the rotated frame's centre.
		helperLightFrame.Position = new CGPoint(sideButtons.Position.x, sideButtons.Position.y - helperLightFrame.ContentSize.height * 0.5f);

		float scaleX = newContentHeight / helperLightFrame.ContentSize.width;
		helperLightFrame.setScaleX(scaleX);

		this.addChild(helperLightFrame, 10);

		// light sideleft
		CCSprite lightSideLeft = CCSprite.spriteWithSpriteFrameName("OptionsMenuButtonLightFrameSide.png");
		lightSideLeft.Position = new CGPoint(sideButtons.Position.x - sideButtons.ContentSize.height * 0.5f + sideBorder,
			helperLightFrame.Position.y);

		this.addChild(lightSideLeft, 10);

		// Light top
		CCSprite lightTop = CCSprite.spriteWithSpriteFrameName("OptionsMenuButtonLightFrameTop.png");
		// Left-centre anchor so the sprite starts exactly at the rotated frame's left end.
		lightTop.AnchorPoint = new CGPoint(0.0f, 0.5f);
		lightTop.Position = new CGPoint(sideButtons.Position.x - sideButtons.ContentSize.height * 0.5f,
		sideButtons.Position.y - sideButtons.ContentSize.width * 0.5f);

		this.addChild(lightTop, (int)@frontPackOrder.frontMenu.TOP_FRAME);
	}

	#endregion

	#region Content

	public void createScrollableContent()
	{
		// Uses the frame's scaled size, i.e. its on-screen size, not the raw image size.
		CGSize contentSize = new CGSize(_contentFrame.ContentSize.width * _contentFrame.ScaleX,
			_contentFrame.ContentSize.height * _contentFrame.ScaleY);

		_creditsScreen = (CreditsScreen)(new CreditsScreen().initWithSize(contentSize)).autorelease();

		_creditsScreen.AnchorPoint = new CGPoint(0, 0);
		// With anchor (0,0), subtracting half the scaled size from the frame centre puts the
		// credits view's bottom-left corner on the frame's bottom-left corner, so the two overlap
		// exactly.
		_creditsScreen.Position = new CGPoint(_contentFrame.Position.x - _contentFrame.ContentSize.width * _contentFrame.ScaleX * 0.5f,
			_contentFrame.Position.y - _contentFrame.ContentSize.height * _contentFrame.ScaleY * 0.5f);

		this.addChild(_creditsScreen, (int)@frontPackOrder.frontMenu.CONTENT_FRAMES);
	}

	public override void transitionEnded()
	{
		SoundUtils.sharedSoundUtils().playEffect("flickerIn");

		// Hidden here; its action sequence below shows it later with CCShow.
		_creditsScreen.setVisible(false);

		// Menu top
		_titleLabel.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(0.3f)
			,null));

		// Frame contents

		// Primary frame
		_contentFrame.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			, CCFadeOut.actionWithDuration(@global.FRAME_FLICKER_DURATION), CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			, CCFadeOut.actionWithDuration(@global.FRAME_FLICKER_DURATION), CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			,null));

		// Left/Right glow
		_contentGlowLeft.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			, CCFadeOut.actionWithDuration(@global.FRAME_FLICKER_DURATION), CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			, CCFadeOut.actionWithDuration(@global.FRAME_FLICKER_DURATION), CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			,null));

		_contentGlowRight.runAction(CCSequence.actions(CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			, CCFadeOut.actionWithDuration(@global.FRAME_FLICKER_DURATION), CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			, CCFadeOut.actionWithDuration(@global.FRAME_FLICKER_DURATION), CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION) 
			,null));

		// Content
		_creditsScreen.runAction(CCSequence.actions(CCDelayTime.actionWithDuration(@global.FRAME_FLICKER_DURATION * 4)
			,CCShow.action()
			, CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION), CCFadeOut.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			, CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION), CCFadeOut.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			, CCFadeIn.actionWithDuration(@global.FRAME_FLICKER_DURATION)
			,null));

		// Enabled as the animations start, not when they end, so taps work while the flicker
		// plays.
		_menu.setIsTouchEnabled(true);
	}

	public override void onEnter()
	{
		base.onEnter();

		// Reset on every entry so transitionEnded always fades these in from transparent.
		_titleLabel.Opacity = 0;
		_contentFrame.Opacity = 0;
		_contentGlowLeft.Opacity = 0;
		_contentGlowRight.Opacity = 0;

		// onExit nulls the credits view, so on re-entry it is rebuilt and kept hidden until
		// transitionEnded reveals it.
		if (_creditsScreen == null)
		{
			createScrollableContent();
			_creditsScreen.setVisible(false);
		}
		

		// WP8 BACK
		// Register for back button presses
		BackCallbackManager.sharedManager().addCallback(this, new SEL("backButtonPressed"),
			() => { return _menu.IsTouchEnabled; });
	}

	public override void onExit()
	{
		// Removes and cleans up the credits view before the base exit; onEnter recreates it.
		_creditsScreen.removeFromParentAndCleanup(true);
		_creditsScreen = null;
		base.onExit();
	}

	#endregion

	#region User Actions

	public override void backPressed()
	{
		// Disabled first so the menu ignores further taps while the switch to the main menu runs.
		_menu.setIsTouchEnabled(false);
		SoundUtils.sharedSoundUtils().playEffect(SoundUtils.kEffectClickOut);
		Manager.sharedManager().MenuMaster.switchToMainMenuWithOrientation(MenuMovementOrientation.kMenuMovementLeftToRight);

		// WP8 BACK
		// Deregister for back button presses
		BackCallbackManager.sharedManager().removeCallback(this, null);
	}

	public void playTutorial()
	{
		// Lite builds whose LevelPlayTime is above 900 get the promotional screen instead of the
		// tutorial; touches stay enabled in this branch.
		if (Utils.isLite() && Savegame.sharedSavegame().LevelPlayTime > 900f)
		{
			SoundUtils.sharedSoundUtils().playEffect(SoundUtils.kEffectClickIn);
			LitePromotinalScreen promotionalScreen = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("OptionsMenuEndOfTrial", true);

			Manager.sharedManager().MenuManager.CurrentMenu.addChild(promotionalScreen, 99999);
		}
		else
		{
			_menu.setIsTouchEnabled(false);
			SoundUtils.sharedSoundUtils().playEffect(SoundUtils.kEffectClickIn);

			// The tutorial only starts when the selected suit is purchased; otherwise a message
			// box is shown with this menu passed to it.
			bool suitGuy = Savegame.sharedSavegame().isSuitIdPurchased(Savegame.sharedSavegame().SuitId);
			String constTutorialNameUrl = "";


			if (suitGuy == true)
			{
				// Keeps the old ShowedTutorial value before clearing it, and marks the run as a
				// replay when the tutorial was already finished.
				Savegame.sharedSavegame().PreviouslyShowedTutorial = Savegame.sharedSavegame().ShowedTutorial;
				Savegame.sharedSavegame().ShowedTutorial = false;
				TutorialManager.sharedTutorialManager().IsReplaying = TutorialManager.sharedTutorialManager().FinishedTutorial;
				constTutorialNameUrl = "tutorial.plist";
				
				Manager.sharedManager().MenuManager.switchToPlayMenuFromURL(constTutorialNameUrl);

				// WP8 BACK
				// Deregister for back button presses
				BackCallbackManager.sharedManager().removeCallback(this, null);
			}
			else
			{
				MessageBoxLocalizationContentProvider contentProvider = (MessageBoxLocalizationContentProvider)
					MessageBoxLocalizationContentProvider.contentProviderWithTagDictonary(null);

				MessageBox msgBox = (MessageBox)MessageBoxDescriptionCache.messageBoxWithDescriptionName(
					/*name*/"canNotPlayWithCharacter", this, contentProvider);

				Manager.sharedManager().MenuManager.CurrentMenu.addChild(msgBox, 99999);
			}
		}
	}

	public void goToMainMenu()
	{
		// Selects the kGuy suit, announces the selection, then returns to the main menu and drops
		// the back callback.
		Savegame.sharedSavegame().SuitId = (int)SuitId.kGuy;
		Utils.notifySuitSelection(SuitId.kGuy);
		Manager.sharedManager().MenuMaster.switchToMainMenuWithOrientation(MenuMovementOrientation.kMenuMovementLeftToRight);

		// WP8 BACK
		// Deregister for back button presses
		BackCallbackManager.sharedManager().removeCallback(this, null);
	}

	public void musicOnOff(Object sender)
	{
		SoundUtils.sharedSoundUtils().playEffect(SoundUtils.kEffectClick);
		// Flips the overlay first, then derives the setting from it: with music on the overlay is
		// hidden, a tap shows it and MusicEnabled becomes false.
		_musicDisable.Visible = !_musicDisable.Visible;
		SoundUtils.sharedSoundUtils().MusicEnabled = !_musicDisable.Visible;
	}

	public void fxOnOff(Object sender)
	{
		SoundUtils.sharedSoundUtils().playEffect(SoundUtils.kEffectClick);
		// Same pattern as musicOnOff, applied to sound effects.
		_fxDisable.Visible = !_fxDisable.Visible;
		SoundUtils.sharedSoundUtils().SoundEnabled = !_fxDisable.Visible;
	}

	#endregion

	public static OptionsMenu node()
	{
		// Constructs and initialises in one step, casting init's object result.
		return (OptionsMenu)new OptionsMenu().init();
	}
}
