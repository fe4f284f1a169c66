/*
 * Two cocos2d interface elements: a 3-2-1-Go countdown node that calls a target selector near its
 * end and then removes itself, and a menu item that keeps an extra sprite centered over its normal
 * sprite and passes its opacity and color on to it.
 */
#region Classes/_Sequences/Countdown321Object.cs
public class Countdown321Object : CCNode
{
	protected object _target;
	protected SEL _selector;

	private CCSprite[] _sprites = new CCSprite[4];

	/// <summary>
	/// Indexes 0 to 3 give the 3, 2, 1 and Go images; any other index gives null.
	/// </summary>
	public string getSpriteName(int index)
	{
		switch (index)
		{
			case 0:
				return "countdown_3.png";
			case 1:
				return "countdown_2.png";
			case 2:
				return "countdown_1.png";
			case 3:
				return "countdown_Go.png";
			default:
				break;
		}
		
		return null;
	}
	
	/// <summary>
	/// Centers the sprite on screen, hidden and at scale 2. After 0.5 × index seconds (0, 0.5, 1.0
	/// and 1.5 for the four images) it is shown, shrinks to zero over 0.5 s while fading in for
	/// 0.15 s and out for 0.35 s, and is then hidden.
	/// </summary>
	public CCSprite createSprite(int index)
	{
		var winSize = Utils.winSize();

		winSize.width = winSize.width * 0.5f;
		winSize.height = winSize.height * 0.5f;
		
		var s = CCSprite.spriteWithSpriteFrameName(getSpriteName(index));
		s.AnchorPoint = new CGPoint(0.5f, 0.5f);
		s.Position = NSObject.ccpFromSize(winSize);
		
		this.addChild(s);

		s.Scale = 2;
		s.Visible = false;

		var delay = CCDelayTime.actionWithDuration(0.5f * index);
		var show = CCCallFuncN.actionWithTarget(this, new SEL("showCallback"));
		var hide = CCCallFuncN.actionWithTarget(this, new SEL("hideCallback"));
		CCActionInterval scale = (CCActionInterval)CCScaleTo.actionWithDuration(0.5f, 0);
		var fade = CCSpawn.actionOne(scale, CCSequence.actions(CCFadeIn.actionWithDuration(0.15f), CCFadeOut.actionWithDuration(0.35f), null));
		
		s.runAction(CCSequence.actions(delay, show, fade, hide, null));

		return s;
	}

	public static object countdownWithTarget(object target, SEL selector)
	{
		return new Countdown321Object().initWithTarget(target, selector).autorelease();
	}

	public virtual object initWithTarget(object target, SEL selector)
	{
		if (base.init() != null)
		{
			this._target = target;
			this._selector = selector;
			
			SoundUtils.sharedSoundUtils().playEffect("countDown");
			
			// Create all sprites
			createSprite(0);
			createSprite(1);
			createSprite(2);
			createSprite(3);

			var delay = CCDelayTime.actionWithDuration(1.75f);
			var delay2 = CCDelayTime.actionWithDuration(0.5f);

			// The target's selector fires at 1.75 s, just after Go appears at 1.5 s. The node
			// removes itself from its parent at 2.25 s, once Go's 0.5 s animation is over.
			this.runAction(CCSequence.actions(delay, CCCallFunc.actionWithTarget(this, new SEL("callCallback")), delay2, CCCallFunc.actionWithTarget(this, new SEL("finished"))));
		}
		return this;
	}

	public void showCallback(CCNode node)
    {
        node.Visible = true;
    }
	
	public void hideCallback(CCNode node)
    {
        node.Visible = false;
    }
	
	public void callCallback()
    {
		ObjectRTTID.performSelector(_target, _selector);
    }
	public void finished()
    {
        // Needs a parent, so the countdown must have been added to a node before this step runs.
        this.Parent.removeChild(this, true);
    }
}
#endregion

#region Assets/_clean/_scripts/_elements/DoubleSpriteMenuItem.cs
/// <summary>
/// Menu item with a third sprite drawn above the normal and selected sprites at z-order 1; it stays
/// centered in the item's content size.
/// </summary>
public class DoubleSpriteMenuItem : CCMenuItemSprite
{
	protected CCSprite _adicionalSprite;
	
	public static object itemFromNormalSprite(CCSprite normalSprite, CCSprite selectedSprite, CCSprite adicionalSprite, object target, SEL selector)
	{
		return (new DoubleSpriteMenuItem().initFromNormalSprite(normalSprite, selectedSprite, adicionalSprite, target, selector)).autorelease();
	}

	public override object initFromNormalSprite(CCSprite normalSprite, CCSprite selectedSprite, CCSprite adicionalSprite, object target, SEL selector)
	{
		// The disabled-sprite slot is passed as null, so the third parameter is used only as the
		// overlay.
		base.initFromNormalSprite(normalSprite, selectedSprite, null, target, selector);
		if (this != null)
		{
			this._adicionalSprite = adicionalSprite;
			this._adicionalSprite.setPosition(new CGPoint(this.ContentSize.width * 0.5f, this.ContentSize.height * 0.5f));
			this.addChild(this._adicionalSprite, 1);
		}

		return this;
	}
	
	public override void setPosition(CGPoint position)
	{
		base.setPosition(position);
		// The overlay is a child, so its position is local; recentering here keeps it in the
		// middle even if the content size has changed.
		this._adicionalSprite.setPosition(new CGPoint(this.ContentSize.width * 0.5f, this.ContentSize.height * 0.5f));
	}
	
	public override void setOpacity(byte opacity)
	{
		base.setOpacity(opacity);
		this._adicionalSprite.setOpacity(opacity);
	}

	public override void setColor(ccColor3B color)
	{
		base.setColor(color);
		this._adicionalSprite.setColor(color);
	}
	
	public override void dealloc()
	{
		this.removeChild(this._adicionalSprite, true);
		base.dealloc();
	}
}
#endregion
