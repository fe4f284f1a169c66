/// <summary>
/// Builds a menu item that routes its own activation through clickCalbackMenuItem, which plays an
/// optional sound effect and then performs the stored click selector on the stored target.
/// Selection changes perform a separate, optional selector on the same target. A _customEnable flag
/// gates activation and both selection transitions. The hit rectangle returned by rect is
/// recomputed in the position, anchor point and content size setters. Colour and opacity are stubs
/// for subclasses, and AbsorbMenuItem points both selectors at an empty method and covers a huge
/// area.
/// </summary>
public class CallbackButtonMenuItem : CCMenuItem, CCRGBAProtocol
{
	protected CGRect _rect;
	protected SEL _selectSelector;
	protected NSObject _userData;
	/// <summary>
	/// When false, activate, selected and unselected skip both the base behaviour and the
	/// callbacks.
	/// </summary>
	protected bool _customEnable;
	protected bool _drawArea;

	// Callback stuff
	protected object _cbTarget;
	protected SEL _cbSelector;

	// Click sound
	protected string _clickSound;

	public NSObject UserData
	{
		get { return userData(); }
		set { setUserData(value); }
	}

	public NSObject userData() { return _userData; }

	public void setUserData(NSObject userData) { _userData = userData; }

	public bool DrawArea
	{
		get { return drawArea(); }
		set { setDrawArea(value); }
	}

	public bool drawArea() { return _drawArea; }

	public void setDrawArea(bool drawArea) { _drawArea = drawArea; }

	public string ClickSound
	{
		get {return clickSound(); }
		set {setClickSound(value); }
	}

	public string clickSound() { return _clickSound; }

	public void setClickSound(string clickSound) { _clickSound = clickSound; }

	public bool customEnable() { return _customEnable; }

	public void setCustomEnable(bool val) { _customEnable = val; }

	public static object callbackButtonMenuItemWithTarget(object target, SEL clickSelector, SEL selectSelector)
	{
		return ObjectExtensions.autorelease(new CallbackButtonMenuItem().initWithTarget(target, clickSelector, selectSelector));
	}

	public virtual object initWithTarget(object target, SEL clickSelector, SEL selectSelector)
	{
		// The base item is wired to this object itself, so menu activation lands in
		// clickCalbackMenuItem before the caller's target is reached.
		if(base.initWithTarget(this, new SEL("clickCalbackMenuItem")) != null)
		{
			_cbTarget = target;
			_cbSelector = clickSelector;
			_selectSelector = selectSelector;
			_userData = null;
			_customEnable = true;
			_drawArea = false;
		}

		return this;
	}

	public override void dealloc()
	{
		UserData = null;
		ClickSound = null;
		
		base.dealloc();
	}

	public override CGRect rect() { return _rect; }

	public override void activate()
	{
		if(_customEnable)
		{
			base.activate();
		}
	}

	public override void selected()
	{
		if(_customEnable)
		{
			base.selected();
			
			// The same selector is performed on both selection and unselection, with this item as
			// the argument.
			if(_selectSelector != null)
			{
				((_cbTarget)).performSelector(_selectSelector, this);
			}
		}
	}

	public override void unselected()
	{
		if(_customEnable)
		{
			base.unselected();

			if(_selectSelector != null)
			{
				((_cbTarget)).performSelector(_selectSelector, this);
			}
		}
	}
		
	public void clickCalbackMenuItem(CallbackButtonMenuItem item)
	{
		if (ClickSound != null)
		{
			SoundUtils.sharedSoundUtils().playEffect(ClickSound);
		}
		
		((_cbTarget)).performSelector(_cbSelector, this);
	}

	public void setBottomLeft(CGPoint bl, CGSize size)
	{
		Position = bl;
		AnchorPoint = CGPoint.Zero;
		ContentSize = size;
		// With the anchor at zero, the bottom-left corner plus the size gives the rectangle
		// directly.
		_rect = new CGRect(bl.x, bl.y, size.width, size.height);
	}
	
	public void setTopLeft(CGPoint tl, CGSize size)
	{
		// Example: a top-left corner at (10, 100) with height 30 gives a bottom-left corner at
		// (10, 70).
		setBottomLeft(new CGPoint(tl.x, tl.y - size.height), size);
	}

	public void setPosition(CGPoint pos, CGSize size, CGPoint anchor)
	{
		Position = pos;
		AnchorPoint = anchor;
		ContentSize = size;
		// Example: position (100, 50), size (40, 20) and anchor (0.5, 0.5) give a 40x20 rectangle
		// starting at (80, 40).
		_rect = new CGRect(pos.x - size.width * anchor.x, pos.y - size.height * anchor.y, size.width, size.height);
	}

	public override void setContentSize(CGSize contentSize)
	{
		base.setContentSize(contentSize);
		// Recomputed after the base call so that the rect uses the new size; the position and
		// anchor setters below use the same formula.
		_rect = new CGRect(position_.x - anchorPointInPixels_.x, position_.y - anchorPointInPixels_.y, contentSize_.width, contentSize_.height);
	}

	public override void setPosition(CGPoint position) {
		base.setPosition(position);
		_rect = new CGRect(position_.x - anchorPointInPixels_.x, position_.y - anchorPointInPixels_.y, contentSize_.width, contentSize_.height);
	}

	public override void setAnchorPoint(CGPoint anchorPoint)
	{
		base.setAnchorPoint(anchorPoint);
		_rect = new CGRect(position_.x - anchorPointInPixels_.x, position_.y - anchorPointInPixels_.y, contentSize_.width, contentSize_.height);
	}

	public void setPositionFromSprite(CCSprite sprite)
	{
		setPosition(sprite.Position, sprite.ContentSize, sprite.AnchorPoint);
	}

	public byte Opacity
	{
		get { return opacity(); }
		set { setOpacity(value); }
	}

	/// <summary>
	/// Defaults are full opacity and black, and the setters ignore their input; subclasses override
	/// them.
	/// </summary>
	public virtual byte opacity() { return 255; }

	public virtual void setOpacity(byte opacity) { }

	public ccColor3B Color
	{
		get { return color(); }
		set { setColor(value); }
	}

	public virtual ccColor3B color() { return new ccColor3B(0, 0, 0); }

	public virtual void setColor(ccColor3B color) { }
}

public class AbsorbMenuItem : CallbackButtonMenuItem
{
	public override object init()
	{
		// Click and select both resolve to absorb, an empty method, so activating or selecting
		// this item triggers nothing.
		if(base.initWithTarget(this, new SEL("absorb"), new SEL("absorb")) != null)
		{
			// The rectangle spans -5000 to 94999 on each axis, so any touch point in that range
			// falls inside it.
			setBottomLeft(new CGPoint(-5000, -5000), new CGSize(99999, 99999));
			ClickSound = null;
		}
		
		return this;
	}

	public void absorb(CallbackButtonMenuItem item)
	{
	}
	
	public void click(CallbackButtonMenuItem item)
	{
	}
};
