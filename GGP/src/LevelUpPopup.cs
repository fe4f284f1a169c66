/*
 * Builds a full-screen tinted layer that announces the next player level and a fixed coin reward,
 * with a continue button. Construction runs through layerWithColor into initWithColor4. That
 * method creates the labels and coin sprite, then sizes the frame from the widest label, then
 * builds the menu, and every piece starts hidden. onEnter runs a white flash whose fade-out calls
 * animatePopup to reveal the children. continuePressed hands control back through the stored
 * finish invocation, and leaving the scene detaches the layer.
 */
using System.Runtime.CompilerServices;
using Cocos2D;

public class LevelUpPopup : CCColorLayer
{
	protected CCLabelTTF _titleLabel;
	protected CCLabelTTF _rewardLabel;
	protected CCLabelTTF _priceLabel;
	protected CCSprite _rewardImage;
	protected FramedSprite _frame;
	/// <summary>
	/// Widest label width measured by createContent. createBackground then adds fixed padding and
	/// uses the result as the frame width, so the two must run in that order.
	/// </summary>
	protected float maxWidth;
	protected CCMenu _menu;
	protected MonstersGenericButton _upgrade;
	/// <summary>
	/// Retained in initWithColor4 and released in dealloc. It is invoked when the continue button
	/// is pressed.
	/// </summary>
	protected NSInvocation _finishInvocation;
	protected CCColorLayer _flash;
	/// <summary>
	/// Horizontal fraction of the screen on which every element is centred. On an 800-point-wide
	/// screen this gives x = 560.
	/// </summary>
	public static float PERCENTAGE_X
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return 0.7f;
		}
	}
	/// <summary>
	/// Vertical fraction used for the title's base height and for the frame height.
	/// </summary>
	public static float PERCENTAGE_Y
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return 0.6f;
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color)
	{
		// Overload without a finish callback, so pressing continue only plays the click sound.
		return new LevelUpPopup().initWithColor4(color, null).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color, NSInvocation invocation)
	{
		return new LevelUpPopup().initWithColor4(color, invocation).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual object initWithColor4(ccColor4B color, NSInvocation invocation)
	{
		CGSize winSize = Utils.winSize();
		base.initWithColor(color, winSize.width, winSize.height);
		if (this != null)
		{
			// Content must be created before the background, because createBackground reads the
			// maxWidth that createContent accumulates.
			this.createContent(winSize);
			this.createBackground(winSize);
			this._finishInvocation = invocation.retain<NSInvocation>();
			this.createMenu();
		}
		return this;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void dealloc()
	{
		this._finishInvocation.release<NSInvocation>();
		base.dealloc();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void onEnter()
	{
		CGSize winSize = Utils.winSize();
		// The flash starts as fully transparent white over the whole screen at z 1. The sequence
		// makes it opaque in 0.1 s, then fades it out over 1 s while animatePopup runs at the
		// start of that fade.
		this._flash = CCColorLayer.layerWithColor(new ccColor4B(255, 255, 255, 0));
		this._flash.setContentSize(winSize);
		this._flash.setAnchorPoint(new CGPoint(0f, 0f));
		this._flash.setPosition(new CGPoint(0f, 0f));
		base.addChild(this._flash, 1);
		this._flash.runAction((CCAction)CCSequence.actions((CCFiniteTimeAction)CCFadeTo.actionWithDuration(0.1f, 255), new object[]
		{
			CCSpawn.actions((CCFiniteTimeAction)CCFadeTo.actionWithDuration(1f, 0), new object[]
			{
				CCCallFunc.actionWithTarget(this, new SEL("animatePopup")),
				null
			}),
			null
		}));
		// The tint itself starts invisible. After a 0.2 s delay it fades to alpha 178 (about 70%
		// of 255) over 0.1 s, so it darkens just after the flash peaks.
		this.setOpacity(0);
		base.runAction((CCAction)CCSequence.actions((CCFiniteTimeAction)CCDelayTime.actionWithDuration(0.2f), new object[]
		{
			CCFadeTo.actionWithDuration(0.1f, 178),
			null
		}));
		base.onEnter();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void animatePopup()
	{
		if (base.children() != null)
		{
			// Every direct child becomes visible here, including the menu and the flash layer,
			// which were all hidden or transparent at creation.
			foreach (CCNode current in (NSArray<CCNode>)base.children())
			{
				current.setVisible(true);
			}
		}
		Utils.addMessageBoxInAnimation(this._frame, null);
		Utils.addMessageBoxInAnimation(this._upgrade, null);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void onExit()
	{
		base.onExit();
		// The layer detaches itself with cleanup whenever it exits, which also stops its actions.
		this.removeFromParentAndCleanup(true);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void createBackground(CGSize winSize)
	{
		// Adds 180 × IPTL() of padding to the widest label. For example, a widest label of 300
		// with IPTL() of 1 gives a frame 480 wide.
		this.maxWidth += 180f * global::@global.IPTL();
		this._frame = FramedSpriteCache.sFramedSpriteWithName("FramedSprite1Desc");
		this._frame.AnchorPoint = new CGPoint(0.5f, 0.5f);
		// The frame is 0.6 of the screen height tall and centred at 0.55 of the height, so it
		// spans roughly 0.25 to 0.85 of the screen vertically.
		this._frame.requestSize(new CGSize(this.maxWidth, winSize.height * LevelUpPopup.PERCENTAGE_Y), 2);
		this._frame.Position = new CGPoint(winSize.width * LevelUpPopup.PERCENTAGE_X, winSize.height * 0.55f);
		base.addChild(this._frame, 0);
		this._frame.setVisible(false);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void createContent(CGSize winSize)
	{
		// Reset so the width comparisons below start from zero on each call.
		this.maxWidth = 0f;
		// The title shows PlayerLevel + 1, the level just being reached, formatted through the
		// shared number formatter.
		string text = NSString.stringWithFormat(global::@global.GET_TEXT("consumablesMenu_levelFormat"), new object[]
		{
			Utils.sharedUtils().formattedNumberStringFromInt(Savegame.sharedSavegame().PlayerLevel + 1)
		});
		this._titleLabel = CCLabelTTF.labelWithString(text, "prometheanbe.ttf", 49f * global::@global.IPTL());
		this._titleLabel.Position = new CGPoint(winSize.width * LevelUpPopup.PERCENTAGE_X, winSize.height * LevelUpPopup.PERCENTAGE_Y + 100f * global::@global.IPTL());
		base.addChild(this._titleLabel, 1);
		this._titleLabel.setVisible(false);
		CGSize contentSize = this._titleLabel.ContentSize;
		// Each label's width is compared against maxWidth so that the frame fits the widest of the
		// title, reward and amount texts.
		this.maxWidth = contentSize.width;
		text = global::@global.GET_TEXT("levelUpMenu_reward");
		this._rewardLabel = CCLabelTTF.labelWithString(text, "prometheanbe.ttf", 42f * global::@global.IPTL());
		// Elements stack downward from the title: the reward line is 80 lower, the amount 50 lower
		// again and the coin image a further 80 lower, each multiplied by IPTL().
		this._rewardLabel.Position = new CGPoint(winSize.width * LevelUpPopup.PERCENTAGE_X, this._titleLabel.Position.y - 80f * global::@global.IPTL());
		base.addChild(this._rewardLabel, 1);
		this._rewardLabel.setVisible(false);
		contentSize = this._rewardLabel.ContentSize;
		if (contentSize.width > this.maxWidth)
		{
			this.maxWidth = contentSize.width;
		}
		// The amount text is the constant 1000 with a plus sign. It is not read from any reward
		// data here.
		text = NSString.stringWithFormat("+ %@", new object[]
		{
			Utils.sharedUtils().formattedNumberStringFromInt(1000)
		});
		this._priceLabel = CCLabelTTF.labelWithString(text, "prometheanbe.ttf", 42f * global::@global.IPTL());
		this._priceLabel.Position = new CGPoint(winSize.width * LevelUpPopup.PERCENTAGE_X, this._rewardLabel.Position.y - 50f * global::@global.IPTL());
		base.addChild(this._priceLabel, 1);
		this._priceLabel.setVisible(false);
		contentSize = this._priceLabel.ContentSize;
		if (contentSize.width > this.maxWidth)
		{
			this.maxWidth = contentSize.width;
		}
		this._rewardImage = CCSprite.spriteWithSpriteFrameName("LevelUpMenuCoins.png");
		this._rewardImage.Position = new CGPoint(winSize.width * LevelUpPopup.PERCENTAGE_X, this._priceLabel.Position.y - 80f * global::@global.IPTL());
		base.addChild(this._rewardImage, 1);
		this._rewardImage.setVisible(false);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void createMenu()
	{
		NSMethodSignature signature = null;
		// The invocation targets this popup's continuePressed, which is how the button reaches the
		// finish callback.
		signature = this.methodSignatureForSelector(new SEL("continuePressed"));
		NSInvocation invocation = null;
		invocation = NSInvocation.invocationWithMethodSignature(signature);
		invocation.setTarget(this);
		invocation.setSelector(new SEL("continuePressed"));
		CGSize winSize = Utils.winSize();
		this._menu = CCMenu.menuWithItems(null, new object[0]);
		this._menu.Position = CGPoint.Zero;
		// The button is 40% of the screen width wide and 120 × IPTL() tall, centred at one sixth
		// of the screen height.
		CGSize btnSize = new CGSize(winSize.width * 0.4f, 120f * global::@global.IPTL());
		this._upgrade = (MonstersGenericButton)MonstersGenericButton.genericButtonWithText(global::@global.GET_TEXT("levelUpMenu_continue"));
		this._upgrade.setupPosition(new CGPoint(winSize.width * LevelUpPopup.PERCENTAGE_X, winSize.height / 6f), new CGPoint(0.5f, 0.5f), this, this._menu, btnSize, 1);
		this._upgrade.MenuItem.DrawArea = global::@global.DRAW_AREAS;
		this._upgrade.ClickInvocation = invocation;
		// Both the button and the menu stay hidden until animatePopup reveals the children and
		// animates the button in.
		this._upgrade.Visible = false;
		base.addChild(this._menu, 1);
		this._menu.setVisible(false);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void continuePressed()
	{
		// Touch is disabled first so that repeated taps cannot run the finish callback a second
		// time.
		this._menu.setIsTouchEnabled(false);
		SoundUtils.sharedSoundUtils().playEffect("clickIn");
		// A null invocation, as from the single-argument factory, is skipped.
		if (this._finishInvocation != null)
		{
			this._finishInvocation.invoke();
		}
	}
}
