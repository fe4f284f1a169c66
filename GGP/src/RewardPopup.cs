/*
 * Provides the base reward popup layer. It shows a gradient strip and an opaque black panel at the
 * right of the screen, a framed box, a continue button and eight rotating light rays, all hidden
 * until the entry flash. Factories funnel into initWithColor, which builds these pieces in a fixed
 * order and retains the finish invocation; subclasses then add content and call updateFrameSize.
 * onEnter starts the flash, plays the popup sounds, lowers the music and registers a back-key
 * callback. acceptPressed runs the finish invocation, and onExit undoes the audio changes, stops
 * animations and unregisters the callback.
 */
using System.Runtime.CompilerServices;
using Cocos2D;

public class RewardPopup : CCLayer
{
	protected FramedSprite _frame;
	/// <summary>
	/// Accumulated content width and height. Subclasses add to them in createContent, and
	/// updateFrameSize then adds margins before resizing the frame and the black panel.
	/// </summary>
	protected int _contentMaxWidth;
	protected int _contentMaxHeight;
	protected CCMenu _menu;
	protected HexagonGenericButton _acceptButton;
	protected NSInvocation _finishInvocation;
	protected CCColorLayer _flash;
	protected CCLayerGradient _gradient;
	protected CCColorLayer _blackLayer;
	protected NSMutableArray _backgroundRays;
	/// <summary>
	/// Sound id of the looping popup effect. A value of 0 means none is playing, and acceptPressed
	/// and onExit fade the loop only when the id is non-zero.
	/// </summary>
	protected int _loopId;
	/// <summary>
	/// Music volume saved in onEnter and restored in onExit.
	/// </summary>
	protected float _prevBackgroundMusicVolume;
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color)
	{
		CGSize winSize = Utils.winSize();
		// Uses the default gradient vector (0, -1) with the same color at both ends, and centres
		// the frame on screen.
		return new RewardPopup().initWithColor(color, color, new CGPoint(0f, -1f), new CGPoint(winSize.width * 0.5f, winSize.height * 0.5f), null).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color, NSInvocation invocation)
	{
		CGSize winSize = Utils.winSize();
		return new RewardPopup().initWithColor(color, color, new CGPoint(0f, -1f), new CGPoint(winSize.width * 0.5f, winSize.height * 0.5f), invocation).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color, CGPoint pos, NSInvocation invocation)
	{
		return new RewardPopup().initWithColor(color, color, new CGPoint(0f, -1f), pos, invocation).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color, ccColor4B end, CGPoint v, NSInvocation invocation)
	{
		CGSize winSize = Utils.winSize();
		return new RewardPopup().initWithColor(color, end, v, new CGPoint(winSize.width * 0.5f, winSize.height * 0.5f), invocation).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object layerWithColor(ccColor4B color, ccColor4B end, CGPoint v, CGPoint pos, NSInvocation invocation)
	{
		return new RewardPopup().initWithColor(color, end, v, pos, invocation).autorelease();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual object initWithColor(ccColor4B color, ccColor4B end, CGPoint v, CGPoint pos, NSInvocation invocation)
	{
		CGSize winSize = Utils.winSize();
		base.init();
		if (this != null)
		{
			AbsorbMenuItem item = (AbsorbMenuItem)new AbsorbMenuItem().init();
			CCMenu absorbMenu = CCMenu.menuWithItems(item, null);
			base.addChild(absorbMenu);
			this.createBackgroundWithColor(color, end, v);
			// The totals are zero here, so createFrame sizes the frame from margins alone.
			// Subclasses resize it later through updateFrameSize.
			this._contentMaxWidth = 0;
			this._contentMaxHeight = 0;
			// createFrame must run before createRays, which places each ray at the frame's
			// position.
			this.createFrame(winSize, pos);
			this._finishInvocation = invocation.retain<NSInvocation>();
			this.createMenuAtPosition(pos);
			this.createRays();
			// No loop effect is playing yet; onEnter stores the real id.
			this._loopId = 0;
		}
		return this;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void dealloc()
	{
		// Balances the retain taken in initWithColor, and releases the ray array that createRays
		// allocated.
		this._finishInvocation.release<NSInvocation>();
		this._backgroundRays.release<NSMutableArray>();
		base.dealloc();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void createBackgroundWithColor(ccColor4B color, ccColor4B end, CGPoint v)
	{
		// Both background layers sit at z 0, under the frame and menu at z 1. Their size and
		// position are set only in updateFrameSize.
		this._gradient = (CCLayerGradient)CCLayerGradient.layerWithColor(color, end, v);
		base.addChild(this._gradient, 0);
		this._blackLayer = CCColorLayer.layerWithColor(new ccColor4B(0, 0, 0, 255));
		base.addChild(this._blackLayer, 0);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void createFrame(CGSize winSize, CGPoint pos)
	{
		// The margin is doubled horizontally for left and right, and top and bottom margins are
		// summed vertically.
		this._contentMaxWidth += (int)(global::@global.MARGIN_X * 2f);
		this._contentMaxHeight += (int)(global::@global.MARGIN_TOP_Y + global::@global.MARGIN_BOTTOM_Y);
		this._frame = FramedSpriteCache.sFramedSpriteWithName("FramedSpriteReward");
		this._frame.AnchorPoint = new CGPoint(0.5f, 0.5f);
		this._frame.requestSize(new CGSize((float)this._contentMaxWidth, (float)this._contentMaxHeight), 2);
		this._frame.Position = pos;
		base.addChild(this._frame, 1);
		this._frame.setVisible(false);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void createContent(CGSize winSize)
	{
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void updateFrameSize()
	{
		// Adds margins on top of the measured content, so it must be called once after content is
		// measured; a second call would pad again.
		this._contentMaxWidth += (int)(global::@global.MARGIN_X * 2f);
		this._contentMaxHeight += (int)(global::@global.MARGIN_TOP_Y + global::@global.MARGIN_BOTTOM_Y);
		this._frame.requestSize(new CGSize((float)this._contentMaxWidth, (float)this._contentMaxHeight), 2);
		// The black panel spans the full height, is as wide as the padded content and is pinned to
		// the right edge. The gradient, 200 × IPTL() wide, sits directly to its left. With screen
		// width 800 and padded width 300, the panel starts at x = 500 and the gradient at 500 −
		// 200 × IPTL().
		this._blackLayer.setContentSize(new CGSize((float)this._contentMaxWidth, Utils.winSize().height));
		this._blackLayer.setAnchorPoint(new CGPoint(0f, 0f));
		this._blackLayer.setPosition(new CGPoint(Utils.winSize().width - this._blackLayer.ContentSize.width, 0f));
		this._gradient.setContentSize(new CGSize(200f * global::@global.IPTL(), Utils.winSize().height));
		this._gradient.setAnchorPoint(new CGPoint(0f, 0f));
		this._gradient.setPosition(new CGPoint(this._blackLayer.Position.x - this._gradient.ContentSize.width, 0f));
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void createRays()
	{
		for (int i = 0; i < 8; i++)
		{
			// Rays are anchored at their bottom centre, so they fan out from the frame centre,
			// each turned a further ANGLE_ROTATION. The array is created when the first ray is
			// added.
			CCSprite ray = CCSprite.spriteWithSpriteFrameName("godRay.png");
			ray.AnchorPoint = new CGPoint(0.5f, 0f);
			ray.Position = this._frame.Position;
			ray.Scale = 1.8f;
			ray.Rotation = global::@global.ANGLE_ROTATION * (float)i;
			base.addChild(ray, 0);
			if (this._backgroundRays != null)
			{
				this._backgroundRays.addObject(ray);
			}
			else
			{
				this._backgroundRays = new NSMutableArray().init();
				this._backgroundRays.addObject(ray);
			}
			// Each ray stays hidden until animateRays shows it and starts its rotation.
			ray.setVisible(false);
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void createMenuAtPosition(CGPoint pos)
	{
		NSMethodSignature signature = null;
		// The button's invocation targets acceptPressed by selector, the same selector the
		// back-key callback in onEnter uses.
		signature = this.methodSignatureForSelector(new SEL("acceptPressed"));
		NSInvocation invocation = null;
		invocation = NSInvocation.invocationWithMethodSignature(signature);
		invocation.setTarget(this);
		invocation.setSelector(new SEL("acceptPressed"));
		CGSize winSize = Utils.winSize();
		this._menu = CCMenu.menuWithItems(null, new object[0]);
		this._menu.Position = CGPoint.Zero;
		// The button is 35% of the screen width wide and 90 × IPTL() tall, shares pos's x and sits
		// at 17% of the screen height.
		CGSize btnSize = new CGSize(winSize.width * 0.35f, 90f * global::@global.IPTL());
		this._acceptButton = (HexagonGenericButton)HexagonGenericButton.genericButtonWithText(global::@global.GET_TEXT("levelUpMenu_continue"));
		this._acceptButton.setupPosition(new CGPoint(pos.x, winSize.height * 0.17f), new CGPoint(0.5f, 0.5f), this, this._menu, btnSize, 1);
		this._acceptButton.MenuItem.DrawArea = global::@global.DRAW_AREAS;
		this._acceptButton.ClickInvocation = invocation;
		this._acceptButton.Visible = false;
		base.addChild(this._menu, 1);
		this._menu.setVisible(false);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void acceptPressed()
	{
		// Disabling touch also makes the back-key predicate from onEnter return false, so neither
		// path can accept twice.
		this._menu.setIsTouchEnabled(false);
		SoundUtils.sharedSoundUtils().playEffect("clickIn");
		if (this._finishInvocation != null)
		{
			this._finishInvocation.invoke();
		}
		if (this._loopId != 0)
		{
			// Fades the looping effect to silence over 0.4 s.
			SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0f, this._loopId, 0.4f);
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void onEnter()
	{
		CGSize winSize = Utils.winSize();
		// The flash at z 2 covers the frame and menu at z 1. It becomes opaque in 0.1 s, and as
		// its 1 s fade-out starts, animatePopup and animateRays reveal everything.
		this._flash = CCColorLayer.layerWithColor(new ccColor4B(255, 255, 255, 0));
		this._flash.setContentSize(winSize);
		this._flash.setAnchorPoint(new CGPoint(0f, 0f));
		this._flash.setPosition(new CGPoint(0f, 0f));
		base.addChild(this._flash, 2);
		this._flash.runAction((CCAction)CCSequence.actions((CCFiniteTimeAction)CCFadeTo.actionWithDuration(0.1f, 255), new object[]
		{
			CCSpawn.actions((CCFiniteTimeAction)CCFadeTo.actionWithDuration(1f, 0), new object[]
			{
				CCCallFunc.actionWithTarget(this, new SEL("animatePopup")),
				CCCallFunc.actionWithTarget(this, new SEL("animateRays")),
				null
			}),
			null
		}));
		SoundUtils.sharedSoundUtils().playEffect("popupBoom");
		// Volume is read before ducking to 0.05 over 0.4 s, so onExit can restore the level from
		// before the popup. The duck runs only when music is enabled.
		this._prevBackgroundMusicVolume = SoundUtils.sharedSoundUtils().backgroundMusicVolume();
		if (SoundUtils.sharedSoundUtils().MusicEnabled)
		{
			CCAction volumeAction = (CCAction)MusicVolumeTo.actionWithDuration(0.4f, 0.05f);
			CCActionManager.sharedManager().addAction(volumeAction, (CCNode)SimpleAudioEngine.sharedEngine(), false);
		}
		// The returned id is what acceptPressed and onExit later fade out.
		this._loopId = SoundUtils.sharedSoundUtils().playEffect("popupLoop", 1f, true);
		// The back key triggers acceptPressed only while the menu still accepts touches.
		BackCallbackManager.sharedManager().addCallback(this, new SEL("acceptPressed"), delegate
		{
			return this._menu.IsTouchEnabled;
		});
		base.onEnter();
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void animatePopup()
	{
		if (base.children() != null)
		{
			foreach (CCNode current in (NSArray<CCNode>)base.children())
			{
				current.setVisible(true);
			}
		}
		Utils.addMessageBoxInAnimation(this._frame, null);
		Utils.addMessageBoxInAnimation(this._acceptButton, null);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void animateRays()
	{
		if (this._backgroundRays != null)
		{
			// Each ray rotates 45 degrees every 0.5 s forever, which is 90 degrees per second,
			// until onExit stops it.
			foreach (CCSprite ray in this._backgroundRays)
			{
				ray.setVisible(true);
				ray.runAction((CCAction)CCRepeatForever.actionWithAction((CCActionInterval)CCRotateBy.actionWithDuration(0.5f, 45f)));
			}
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void exitAnimation()
	{
		Utils.addMessageBoxOutAnimation(this._frame, null);
		// Only the button's out-animation carries the removeSelf callback, so removal follows the
		// end of that animation.
		Utils.addMessageBoxOutAnimation(this._acceptButton, (CCFiniteTimeAction)CCCallFunc.actionWithTarget(this, new SEL("removeSelf")));
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void removeSelf()
	{
		this.removeFromParentAndCleanup(true);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void removeSelfAfterDelay(float delay)
	{
		CCDelayTime delayAction = CCDelayTime.actionWithDuration(delay);
		// Waits delay seconds, then detaches the layer with cleanup.
		this.runAction((CCAction)CCSequence.actions(delayAction, new object[]
		{
			CCCallFunc.actionWithTarget(this, new SEL("removeSelf")),
			null
		}));
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void onExit()
	{
		// Removes the back-key callback registered for this popup.
		BackCallbackManager.sharedManager().removeCallback(this, null);
		if (this._loopId != 0)
		{
			// Fades the loop even when acceptPressed has already started the same fade.
			SoundUtils.sharedSoundUtils().fadeEffectVolumeTo(0f, this._loopId, 0.4f);
		}
		if (SoundUtils.sharedSoundUtils().MusicEnabled)
		{
			// Restores the saved music volume over 0.4 s, but only when music is enabled.
			CCAction volumeAction = (CCAction)MusicVolumeTo.actionWithDuration(0.4f, this._prevBackgroundMusicVolume);
			CCActionManager.sharedManager().addAction(volumeAction, (CCNode)SimpleAudioEngine.sharedEngine(), false);
		}
		// Stops this layer's actions and each ray's endless rotation, then empties the ray array.
		this.stopAllActions();
		if (this._backgroundRays != null)
		{
			foreach (CCNode ray in this._backgroundRays)
			{
				ray.stopAllActions();
			}
		}
		this._backgroundRays.removeAllObjects();
		base.onExit();
	}
}
