/// <summary>
/// Turns sprites that live elsewhere in the scene into a button. The item's own click and select
/// callbacks set which of the normal, highlighted and disabled sprites is visible, then forward to
/// an external target and its selectors. All three sprite slots start as the same sprite, retained
/// once per slot. The highlighted and disabled setters release the old sprite, retain the new one
/// and refresh visibility. Helpers place the sprites at the item's centre or size the item from the
/// normal sprite, and colour and opacity go to the sprites rather than the item.
/// </summary>
public class ExternalSpriteButtonMenuItem : CallbackButtonMenuItem, CCRGBAProtocol
{
	protected CCSprite _normalSprite;
	protected CCSprite _hlSprite;
	protected CCSprite _disabledSprite;
	protected CCSprite _alwaysVisibleSprite;

	protected object _extTarget;
	protected SEL _extClickSelector;
	protected SEL _extSelectSelector;

	public CCSprite NormalSprite
	{
		get { return normalSprite(); }
	}

	public CCSprite normalSprite() { return _normalSprite; }

	public CCSprite HlSprite
	{
		get { return hlSprite(); }
		set { setHlSprite(value); }
	}

	public CCSprite hlSprite() { return _hlSprite; }

	public CCSprite DisabledSprite
	{
		get { return disabledSprite(); }
		set { setDisabledSprite(value); }
	}

	public CCSprite disabledSprite() { return _disabledSprite; }

	public CCSprite AlwaysVisibleSprite
	{
		get { return alwaysVisibleSprite(); }
		set { setAlwaysVisibleSprite(value); }
	}

	public CCSprite alwaysVisibleSprite() { return _alwaysVisibleSprite; }

	public void setAlwaysVisibleSprite(CCSprite alwaysVisibleSprite) { _alwaysVisibleSprite = alwaysVisibleSprite; }

	public void updateSpriteVisibility()
	{
		// The disabled state takes priority over selection. When all slots hold one sprite, the
		// last assignment decides its visibility, which is why each branch sets its shown sprite
		// last.
		if(!customEnable())
		{
			if(_normalSprite != null) _normalSprite.Visible = false;
			if(_hlSprite != null) _hlSprite.Visible = false;
			if(_disabledSprite != null) _disabledSprite.Visible = true;
			return;
		}
		
		if(IsSelected)
		{
			if(_disabledSprite != null) _disabledSprite.Visible = false;
			if(_normalSprite != null) _normalSprite.Visible = false;
			if(_hlSprite != null) _hlSprite.Visible = true;
		}
		else
		{
			if(_disabledSprite != null) _disabledSprite.Visible = false;
			if(_hlSprite != null) _hlSprite.Visible = false;
			if(_normalSprite != null) _normalSprite.Visible = true;
		}
	}

	public void setHlSprite(CCSprite sprite)
	{
		((_hlSprite)).release();
		 _hlSprite = ((sprite)).retain();
		updateSpriteVisibility();
	}

	public void setDisabledSprite(CCSprite sprite)
	{
		((_disabledSprite)).release();
		 _disabledSprite = ((sprite)).retain();
		updateSpriteVisibility();
	}

	public static object externalSpriteButtonMI(CCSprite sprite, object target, SEL clickSelector)
	{
		return ObjectExtensions.autorelease(new ExternalSpriteButtonMenuItem().initWithSprite(sprite, target, clickSelector));
	}

	public static object externalSpriteButtonMI(CCSprite sprite, object target, SEL clickSelector, SEL selectSelector)
	{
		return ObjectExtensions.autorelease(new ExternalSpriteButtonMenuItem().initWithSprite(sprite, target, clickSelector, selectSelector));
	}

	public virtual object initWithSprite(CCSprite sprite, object target, SEL clickSelector)
	{
		return initWithSprite(sprite, target, clickSelector, null);
	}

	public virtual object initWithSprite(CCSprite sprite, object target, SEL clickSelector, SEL selectSelector)
	{
		// The base is wired to this object's click and select methods; the caller's target and
		// selectors are kept separately and are called from those methods.
		if(base.initWithTarget(this, new SEL("click"), new SEL("select")) != null)
		{
			_extTarget = target;
			_extClickSelector = clickSelector;
			_extSelectSelector = selectSelector;
			_normalSprite = ((sprite)).retain();
			// The same sprite also fills the highlighted and disabled slots, so one sprite serves
			// every state until other sprites are set.
			HlSprite = sprite;
			DisabledSprite = sprite;
		}

		return this;
	}

	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR(ref _normalSprite, false);
		// HlSprite and DisabledSprite go through setters that release the held sprite;
		// AlwaysVisibleSprite is only cleared.
		HlSprite = null;
		DisabledSprite = null;
		AlwaysVisibleSprite = null;
		
		base.dealloc();
	}

	public void click(CallbackButtonMenuItem mi)
	{
		if(!isEnabled())
			return;

		// Visibility is refreshed before the external target runs, so the callback sees the
		// updated sprites.
		updateSpriteVisibility();
		(_extTarget).performSelector(_extClickSelector, this);
	}
	
	/// <summary>
	/// The base calls this on both selection and unselection; updateSpriteVisibility reads
	/// IsSelected to choose between the highlighted and normal sprites.
	/// </summary>
	public void select(CallbackButtonMenuItem mi)
	{
		if(!isEnabled())
			return;

		updateSpriteVisibility();
		if(_extSelectSelector != null)
		{
			(_extTarget).performSelector(_extSelectSelector, this);
		}
	}
	
	public void positionMiddleOfSprite(CCSprite sprite, CGPoint middle)
	{
		// Places the sprite so that its centre lands on middle, whatever its anchor. Example:
		// anchor (0, 0), size 40x20 and middle (100, 100) give an offset of (-20, -10) and a
		// position of (80, 90).
		CGPoint offsetFromCenter = ccpSub(sprite.AnchorPoint, new CGPoint(0.5f, 0.5f));
		CGPoint offsetFromSelf = new CGPoint(sprite.ContentSize.width * offsetFromCenter.x, sprite.ContentSize.height * offsetFromCenter.y);
		sprite.Position = ccpAdd(middle, offsetFromSelf);
	}

	public void positionSpritesAtMiddle()
	{
		// The item's own centre: its position moved by the distance from its anchor point to its
		// middle.
		CGPoint middle = new CGPoint(Position.x + (0.5f - AnchorPoint.x) * ContentSize.width,
		                             Position.y + (0.5f - AnchorPoint.y) * ContentSize.height);
		
		positionMiddleOfSprite(_normalSprite, middle);
		// A sprite shared with an earlier slot is skipped, because it was already placed.
		if(_hlSprite != _normalSprite && _hlSprite != null)
			positionMiddleOfSprite(_hlSprite, middle);
		if(_disabledSprite != _normalSprite && _disabledSprite != _hlSprite && _disabledSprite != null)
			positionMiddleOfSprite(_disabledSprite, middle);
	}

	public void setPositionFromSprite()
	{
		setPositionFromSprite(_normalSprite);
	}

	// Useful if you want to create a normal kind of button and don't want to create a new sprite frame for its highlighted state
	public CCSprite createHLSpriteWithSpriteFrameName(string frameName)
	{
		CCSprite retr = CCSprite.spriteWithSpriteFrameName(frameName);
		retr.AnchorPoint = _normalSprite.AnchorPoint;
		retr.Position = _normalSprite.Position;
		// Added one z-level above the normal sprite in the same parent, so it draws on top in the
		// same coordinate space; it then becomes the highlighted sprite.
		_normalSprite.Parent.addChild(retr, _normalSprite.ZOrder + 1);
		HlSprite = retr;
		return retr;
	}

	public override void setColor(ccColor3B color)
	{
		// Colour skips the always-visible sprite, while opacity below also covers it; both getters
		// read from the normal sprite.
		_normalSprite.Color = color;
		if(_hlSprite != null) _hlSprite.Color = color;
		if(_disabledSprite != null) _disabledSprite.Color = color;
	}
	
	public override ccColor3B color() { return _normalSprite.Color; }

	public override byte opacity() { return _normalSprite.Opacity; }
	
	public override void setOpacity(byte opacity)
	{
		_normalSprite.Opacity = opacity;
		if(_hlSprite != null) _hlSprite.Opacity = opacity;
		if(_disabledSprite != null) _disabledSprite.Opacity = opacity;
		if(_alwaysVisibleSprite != null) _alwaysVisibleSprite.Opacity = opacity;
	}
};
