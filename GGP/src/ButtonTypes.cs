/*
 * Builds stretchable three-part button graphics and the buttons that use them, plus a clipping
 * node and two small helper types. HorizontalStrechFrame cuts one cached sprite frame into left,
 * center and right frames. It shows them as three child sprites and scales them so the end caps
 * keep their proportions while the center fills the rest of the width. MonstersGenericButton owns
 * three such frames (normal, highlighted, disabled), named from the prefix that buttonPrefix
 * returns, and a top content node drawn above them. Its separate menu item reports selection and
 * clicks back through selectMe and clickMe, which switch the visible frame and fire the stored
 * invocation. A button must be created through an init method and then placed with setupPosition
 * before its frames have sprites to lay out, tint or flip.
 */
using System;

/// <summary>
/// Draws one stretchable image from three child sprites tagged 0 (left), 2 (center) and 4 (right).
/// As a sprite batch node, it needs all three frames to come from one texture.
/// </summary>
public class HorizontalStrechFrame : CCSpriteBatchNode, CCRGBAProtocol
{
	/// <summary>
	/// Name prefix that the suffixes "Left.png", "Center.png" and "Right.png" are appended to. It
	/// is retained in initWithPrefix, released in dealloc, and read by createSprites.
	/// </summary>
	protected string _imgPrefix;

	#region HorizontalStrechFrame

	/// <summary>
	/// Cuts the cached frame frameName at leftX and rightX, measured from the frame's left edge,
	/// and adds the three pieces to the shared cache under the prefix plus each suffix. It returns
	/// that prefix, ready for initWithPrefix. Example: origin x 100, width 60, leftX 20, rightX 40
	/// gives slice edges 100, 120, 140, 160, so each piece is 20 wide. Keeping leftX &lt;= rightX
	/// &lt;= width keeps every piece width non-negative.
	/// </summary>
	public static string splitFrame(string frameName, float leftX, float rightX)
	{
		CCSpriteFrame f = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(frameName);

		float[] slice = new float[4];
		float[] vertical = new float[2];
		slice[0] = f.Rect.origin.x;
		slice[1] = slice[0] + leftX;
		slice[2] = slice[0] + rightX;
		slice[3] = slice[0] + f.Rect.size.width;
		vertical[0] = f.Rect.origin.y;
		vertical[1] = vertical[0] + f.Rect.size.height;
		// The order must match the slice index: piece i spans slice[i] to slice[i + 1].
		string[] suffix = new string[] { "Left.png", "Center.png", "Right.png" };
		// For "Button.png" this gives "Button", which becomes both the frame-name prefix and the
		// return value.
		string nonSuffixPrefix = NSString.stringByDeletingPathExtension(frameName);
		for (int i = 0; i < 3; i++)
		{
			string name = NSString.stringByAppendingString(nonSuffixPrefix, suffix[i]);
			CGPoint origin = CGPoint.CGPointMake(slice[i], vertical[0]);
			// The piece width comes from the slice edges. The height comes from the source's
			// original pixel size, while the texture rect below uses the frame rect's height. Only
			// the source's y offset is kept.
			CGSize size = CGSize.CGSizeMake(slice[i + 1] - slice[i], f.OriginalSizeInPixels.height);
			CCSpriteFrame frame = (CCSpriteFrame)CCSpriteFrame.frameWithTexture(
				f.Texture,
				CGRect.CGRectMake(origin.x, origin.y, size.width, vertical[1] - vertical[0]),
				false,
				CGPoint.CGPointMake(0, f.OffsetInPixels.y),
				size);
			CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFrame(frame, name);
		}
		return nonSuffixPrefix;
	}

	public string prefix()
	{
		return _imgPrefix;
	}

	/// <summary>
	/// Fits the three children into ContentSize. The caps scale uniformly to full height, and the
	/// center stretches to fill the gap. Example: content 200x50, caps 20x25, center 10x25: every
	/// ScaleY is 2, each cap draws 40 wide, the center starts at x 40, and its ScaleX is (200 - 80)
	/// / 10 = 12. With content 60 wide, the caps (80) overflow, so the center is hidden and each
	/// cap gets ScaleX 30 / 20 = 1.5, meeting in the middle. All three tags must exist, so
	/// createSprites has to have run.
	/// </summary>
	public void positionSprites()
	{
		// The y is half the height because every child below is anchored at 0.5 vertically.
		CGPoint pos = CGPoint.CGPointMake(0, ContentSize.height * 0.5f);
		CCSprite left, center, right;
		left = (CCSprite)getChildByTag(0);
		center = (CCSprite)getChildByTag(2);
		right = (CCSprite)getChildByTag(4);
		left.AnchorPoint = center.AnchorPoint = CGPoint.CGPointMake(0, 0.5f);
		left.Position = pos;
		// The right cap is anchored at its own right edge, so placing it at the content width pins
		// it to the frame's right side.
		right.AnchorPoint = CGPoint.CGPointMake(1, 0.5f);
		right.Position = CGPoint.CGPointMake(pos.x + ContentSize.width, pos.y);
		left.ScaleY = ContentSize.height / left.ContentSize.height;
		center.ScaleY = ContentSize.height / center.ContentSize.height;
		right.ScaleY = ContentSize.height / right.ContentSize.height;
		left.ScaleX = left.ScaleY;
		right.ScaleX = right.ScaleY;
		float leftDrawSize = left.ContentSize.width * left.ScaleX;
		float rightDrawSize = right.ContentSize.width * right.ScaleX;
		// Uniform caps wider than the frame leave no room for the center, so the caps alone share
		// the width.
		if (leftDrawSize + rightDrawSize > ContentSize.width)
		{
			center.Visible = false;
			left.ScaleX = ContentSize.width * 0.5f / left.ContentSize.width;
			right.ScaleX = ContentSize.width * 0.5f / right.ContentSize.width;
			return;
		}
		else
		{
			center.Visible = true;
			center.Position = CGPoint.CGPointMake(pos.x + left.ContentSize.width * left.ScaleX, pos.y);
			center.ScaleX = (ContentSize.width - left.ContentSize.width * left.ScaleX - right.ContentSize.width * right.ScaleX) / center.ContentSize.width;
			// An exact fit gives a center scale of 0. The center is then hidden instead of drawn
			// with zero or negative width.
			center.Visible = (center.ScaleX > 0);
		}
	}

	/// <summary>
	/// Looks up the three frames by _imgPrefix, which splitFrame or an earlier cache load must have
	/// provided. It adds them with the tags that positionSprites and the sprite accessors rely on,
	/// then lays them out. Each call adds three more children.
	/// </summary>
	public void createSprites()
	{
		CCSpriteFrame leftFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(NSString.stringByAppendingString(_imgPrefix, "Left.png"));
		CCSpriteFrame centerFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(NSString.stringByAppendingString(_imgPrefix, "Center.png"));
		CCSpriteFrame rightFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(NSString.stringByAppendingString(_imgPrefix, "Right.png"));
		CCSprite left = CCSprite.spriteWithSpriteFrame(leftFrame);
		CCSprite center = CCSprite.spriteWithSpriteFrame(centerFrame);
		CCSprite right = CCSprite.spriteWithSpriteFrame(rightFrame);
		addChild(left, 0, 0);
		addChild(center, 0, 2);
		addChild(right, 0, 4);

		positionSprites();
	}

	public static object horizontalStrechFrameWithPrefix(string text)
	{
		// The result is autoreleased, so the caller must add it to a node or retain it.
		return new HorizontalStrechFrame().initWithPrefix(text).autorelease<object>();
	}

	/// <summary>
	/// Uses the texture of the "Left.png" frame as the batch texture with room for three children.
	/// The center and right frames must therefore share that texture. The prefix is stored only if
	/// the base init succeeds.
	/// </summary>
	public virtual object initWithPrefix(string text)
	{
		string str = NSString.stringByAppendingString(text, "Left.png");
		CCSpriteFrame frame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(str);
		if (this.initWithTexture(frame.Texture, 3) != null)
		{
			_imgPrefix = ((string)text).retain<string>();
		}
		return this;
	}

	public override void dealloc()
	{
		// Balances the retain taken in initWithPrefix.
		global.SAFE_RELEASE_VAR(ref _imgPrefix, false);
		base.dealloc();
	}

	public void setupPosition(CGPoint position, CGPoint anchorPoint, CCNode node, CGSize size)
	{
		setupPosition(position, anchorPoint, node, size, 0);
	}

	/// <summary>
	/// ContentSize is assigned before createSprites because positionSprites sizes every child from
	/// it. A null node leaves the frame unattached.
	/// </summary>
	public void setupPosition(CGPoint position, CGPoint anchorPoint, CCNode node, CGSize size, int z)
	{
		this.Position = position;
		this.AnchorPoint = anchorPoint;
		if (node != null)
		{
			node.addChild(this, z);
		}
		this.ContentSize = size;
		createSprites();
	}

	public void setupFromHorizontalStrechFrame(HorizontalStrechFrame frame)
	{
		// Copies another frame's position, anchor, size, parent and z order. This frame is then
		// stacked exactly over it in the same parent.
		setupPosition(frame.Position, frame.AnchorPoint, frame.Parent, frame.ContentSize, frame.ZOrder);
	}

	#endregion

	#region CCRGBAProtocol

	public void setColor(ccColor3B color)
	{
		// Without children there is nothing to tint. Otherwise, every child that accepts color
		// gets it.
		if (children() != null)
		{
			foreach (CCNode r in children() as NSArray<CCNode>)
			{
				if (r is CCRGBAProtocol)
				{
					(r as CCRGBAProtocol).setColor(color);
				}
			}
		}
	}

	public ccColor3B color()
	{
		// Reads the first child, which is the left sprite after createSprites. At least one child
		// must exist.
		return (((NSArray<CCNode>)Children).objectAtIndex(0) as CCRGBAProtocol).color();
	}

	public void setOpacity(byte opacity)
	{
		if (children() != null)
		{
			foreach (CCNode r in children() as NSArray<CCNode>)
			{
				if (r is CCRGBAProtocol)
				{
					(r as CCRGBAProtocol).setOpacity(opacity);
				}
			}
		}
	}

	public byte opacity()
	{
		return (((NSArray<CCNode>)Children).objectAtIndex(0) as CCRGBAProtocol).opacity();
	}

	public CCSprite leftSprite()
	{
		return (CCSprite)getChildByTag(0);
	}

	public CCSprite rightSprite()
	{
		return (CCSprite)getChildByTag(4);
	}

	public CCSprite centerSprite()
	{
		return (CCSprite)getChildByTag(2);
	}

	public void setLeftSprite(CCSprite spr)
	{
		// The new sprite is not laid out. Call positionSprites or set its geometry yourself.
		removeChildByTag(0, true);
		addChild(spr, 0, 0);
	}

	public void setRightSprite(CCSprite spr)
	{
		removeChildByTag(4, true);
		addChild(spr, 0, 4);
	}

	public void setCenterSprite(CCSprite spr)
	{
		removeChildByTag(2, true);
		addChild(spr, 0, 2);
	}

	#endregion

	#region polymorphic

	/// <summary>
	/// Swaps the left and right sprites' layout (position, anchor, scale, visibility) and their
	/// tags, so each cap image ends up at the opposite end. It then flips all three. The swap runs
	/// on every call, whatever flip is, so two calls restore the original sides.
	/// </summary>
	public void setFlipX(bool flip)
	{
		CCSprite temp = LeftSprite;
		CCSprite temp2 = RightSprite;
		CGPoint tempPos = LeftSprite.Position;
		CGPoint tempAnch = LeftSprite.AnchorPoint;
		float tempScaleX = LeftSprite.ScaleX;
		float tempScaleY = LeftSprite.ScaleY;
		bool tempVisible = LeftSprite.Visible;

		// RightSprite still finds the original right sprite here, because tags are not reassigned
		// until after the removals below.
		temp.Position = RightSprite.Position;
		temp.AnchorPoint = RightSprite.AnchorPoint;
		temp.ScaleX = RightSprite.ScaleX;
		temp.ScaleY = RightSprite.ScaleY;
		temp.Visible = RightSprite.Visible;

		temp2.Position = tempPos;
		temp2.AnchorPoint = tempAnch;
		temp2.ScaleX = tempScaleX;
		temp2.ScaleY = tempScaleY;
		temp2.Visible = tempVisible;

		// Both sprites are removed first so that re-adding them under the exchanged tags finds no
		// old child to replace. The local references keep them for the re-add.
		temp.removeFromParentAndCleanup(true);
		temp2.removeFromParentAndCleanup(true);

		setLeftSprite(temp2);
		setRightSprite(temp);

		LeftSprite.setFlipX(flip);
		RightSprite.setFlipX(flip);
		CenterSprite.setFlipX(flip);
	}

	public void setFlipY(bool flip)
	{
		// No swap is needed vertically, because every child is centered on the same vertical
		// midline.
		LeftSprite.setFlipY(flip);
		RightSprite.setFlipY(flip);
		CenterSprite.setFlipY(flip);
	}

	#endregion

	#region props

	public ccColor3B Color
	{
		get { return color(); }
		set { setColor(value); }
	}

	public byte Opacity
	{
		get { return opacity(); }
		set { setOpacity(value); }
	}

	public CCSprite LeftSprite
	{
		get { return leftSprite(); }
	}

	public CCSprite RightSprite
	{
		get { return rightSprite(); }
	}

	public CCSprite CenterSprite
	{
		get { return centerSprite(); }
	}

	#endregion
}

/*
    Generic MonsterS button
*/
public class MonstersGenericButton : CCNode, CCLabelProtocol, CCRGBAProtocol
{
	/// <summary>
	/// Touch target for the button. It is retained in commonInit, added to a menu rather than to
	/// this node by setupPosition, and removed and released in dealloc.
	/// </summary>
	protected CallbackButtonMenuItem _menuItem;
	/// <summary>
	/// Label or sprite drawn centered above the frames at z 2. Color, opacity and string calls go
	/// through it.
	/// </summary>
	protected CCRGBAProtocol _topContent;
	/// <summary>
	/// State images. selectMe, setIsEnabled, setForceHL and forceStateRefresh each leave exactly
	/// one of them visible.
	/// </summary>
	protected HorizontalStrechFrame _normalFrame, _hlFrame, _disableFrame;
	protected NSInvocation _invocation;
	protected bool _forceHL, _allowSmallHeight, _allowSmallWidth;
	/// <summary>
	/// Optional overlays. They stay null when the matching image file is not found in
	/// setupPosition.
	/// </summary>
	protected CCSprite _leftShine, _rightShine;

	#region props

	public CallbackButtonMenuItem MenuItem
	{
		get { return menuItem(); }
	}

	/*
     rw menu item
    */
	public CallbackButtonMenuItem menuItem()
	{
		return _menuItem;
	}

	public NSInvocation ClickInvocation
	{
		get { return clickInvocation(); }
		set { setClickInvocation(value); }
	}

	/*
     rw click invocation
    */
	public NSInvocation clickInvocation()
	{
		return _invocation;
	}

	public void setClickInvocation(NSInvocation clickInvocation)
	{
		_invocation = clickInvocation;
		if (_invocation != null)
		{
			// Argument index 2 is the first argument after self and the selector, so the target
			// receives this button.
			_invocation.setArgument(this, 2);
		}
	}

	public bool ForceHL
	{
		get { return forceHL(); }
		set { setForceHL(value); }
	}

	public bool forceHL()
	{
		return _forceHL;
	}

	public HorizontalStrechFrame NormalFrame
	{
		get { return normalFrame(); }
	}

	/*
     ro normal frame
    */
	public HorizontalStrechFrame normalFrame()
	{
		return _normalFrame;
	}

	public CCNode TopContent
	{
		get { return topContent(); }
	}

	/*
     ro content
    */
	public CCNode topContent()
	{
		return (CCNode)_topContent;
	}

	#endregion

	// virtual prototype for subclassing
	public virtual string buttonPrefix()
	{
		// Subclasses override this prefix. Frame names are built from it: the prefix itself,
		// prefix + "HL", prefix + "Disabled", and the "Shine_Left" and "Shine_Right" variants.
		return "GenericButton";
	}

	/*
     if you want to force the button into an HL state setForceHL(true)
     */
	public void setForceHL(bool force)
	{
		// While forced, selectMe stops switching frames. This method also re-enables the menu
		// item, so calling it either way clears a disabled look.
		_forceHL = force;
		_normalFrame.Visible = !force;
		_hlFrame.Visible = force;
		_disableFrame.Visible = false;
		_menuItem.IsEnabled = true;
	}

	/*
     returns the basic extra size to add if you need to know the size required for a given innerSize
    */
	public static CGSize extraSizeForBorder()
	{
		// Adds 30 per side horizontally and 10 per side vertically, both times global.IPTL(). With
		// a factor of 1, this is 60x20.
		return CGSize.CGSizeMake((30 * global.IPTL()) * 2, (10 * global.IPTL()) * 2);
	}

	/*
     returns the size you would have to pass to a button to receive a proper button of the given size
    */
	public static CGSize calculateSizeForContentSize(CGSize innerContentSize)
	{
		// Example with a factor of 1: an inner size of 100x40 needs a button size of 160x60.
		CGSize extra = extraSizeForBorder();
		return CGSize.CGSizeMake(extra.width + innerContentSize.width, extra.height + innerContentSize.height);
	}

	// internal
	public void clickMe(CallbackButtonMenuItem me)
	{
		// The menu item calls this on activation, through the "clickMe" selector registered in
		// commonInit. Without an invocation the click does nothing.
		if (_invocation != null)
		{
			_invocation.invoke();
		}
	}

	/// <summary>
	/// The menu item calls this on select and unselect, and setupPosition calls it once to sync the
	/// initial look. It shows the highlighted frame while the item is selected.
	/// </summary>
	public void selectMe(CallbackButtonMenuItem me)
	{
		if (!_forceHL)
		{
			_normalFrame.Visible = !me.IsSelected;
			_hlFrame.Visible = me.IsSelected;
			_disableFrame.Visible = false;
		}
	}

	#region CCLabelProtocol

	/*
     initWith any CCNode as CCLabelProtocol
    */
	public object commonInit()
	{
		// Shared setup for every init path. It creates the menu item with this as target and
		// builds the three frames from the virtual buttonPrefix, so a subclass's images are picked
		// up. The frames are not sized or added as children until setupPosition.
		if (base.init() != null)
		{
			_menuItem = (CallbackButtonMenuItem)CallbackButtonMenuItem.callbackButtonMenuItemWithTarget(this, new SEL("clickMe"), new SEL("selectMe")).retain<object>();
			_menuItem.DrawArea = global.DRAW_AREAS;
			this.AnchorPoint = CGPoint.CGPointMake(0.5f, 0.5f);
			string prefix = buttonPrefix();
			_normalFrame = (HorizontalStrechFrame)HorizontalStrechFrame.horizontalStrechFrameWithPrefix(prefix);
			_hlFrame = (HorizontalStrechFrame)HorizontalStrechFrame.horizontalStrechFrameWithPrefix(NSString.stringByAppendingString(prefix, "HL"));
			_disableFrame = (HorizontalStrechFrame)HorizontalStrechFrame.horizontalStrechFrameWithPrefix(NSString.stringByAppendingString(prefix, "Disabled"));
			_disableFrame.Visible = false;
		}
		return this;
	}

	public static object genericButtonWithText(string text)
	{
		return new MonstersGenericButton().initWithIconText(text).autorelease<object>();
	}

	public static object genericButtonWithText(string text, ccColor3B color)
	{
		// The text overloads fill in the omitted font, size (42 times global.IPTL()) or color with
		// the same defaults initWithIconText uses.
		return new MonstersGenericButton().initWithIconText(text, "prometheanbe.ttf", (int)(42 * global.IPTL()), color).autorelease<object>();
	}

	public static object genericButtonWithText(string text, int fontSize)
	{
		return new MonstersGenericButton().initWithIconText(text, "prometheanbe.ttf", fontSize, new ccColor3B(243, 109, 0)).autorelease<object>();
	}

	public static object genericButtonWithText(string text, string fontName)
	{
		return new MonstersGenericButton().initWithIconText(text, fontName, (int)(42 * global.IPTL()), new ccColor3B(243, 109, 0)).autorelease<object>();
	}

	public static object genericButtonWithText(string text, string fontName, int fontSize)
	{
		return new MonstersGenericButton().initWithIconText(text, fontName, fontSize, new ccColor3B(243, 109, 0)).autorelease<object>();
	}

	public static object genericButtonWithText(string text, string fontName, int fontSize, ccColor3B color)
	{
		return new MonstersGenericButton().initWithIconText(text, fontName, fontSize, color).autorelease<object>();
	}

	public virtual object initWithIconText(string text)
	{
		return initWithIconText(text, "prometheanbe.ttf", (int)(42 * global.IPTL()), new ccColor3B(243, 109, 0));
	}

	public virtual object initWithIconText(string text, string fontName, int fontSize, ccColor3B color)
	{
		if ((MonstersGenericButton)commonInit() != null)
		{
			// The label goes in at z 2. setupPosition later adds the frames at z 0, so the text
			// draws over them.
			CCLabelTTF label = (CCLabelTTF)CCLabelTTF.labelWithString(text, fontName, fontSize);
			label.Color = color;
			_topContent = label;
			addChild((CCNode)_topContent, 2);
			_forceHL = false;
		}
		return this;
	}

	#endregion

	#region with content

	public static object genericButtonWithTopContent(CCNode topContent)
	{
		return new MonstersGenericButton().initWithTopContent(topContent).autorelease<object>();
	}

	public virtual object initWithTopContent(CCNode topContent)
	{
		if ((MonstersGenericButton)commonInit() != null)
		{
			// A direct cast, so a node that does not implement CCRGBAProtocol throws here.
			_topContent = (CCRGBAProtocol)topContent;
			addChild((CCNode)_topContent, 2);
			_forceHL = false;
		}
		return this;
	}

	public static object genericButtonWithIconFrameName(string frameName)
	{
		return new MonstersGenericButton().initWithIconFrameName(frameName).autorelease<object>();
	}

	public static object genericButtonWithIconSprite(CCSprite frame)
	{
		return new MonstersGenericButton().initWithIconSprite(frame).autorelease<object>();
	}

	public virtual object initWithIconFrameName(string frameName)
	{
		if ((MonstersGenericButton)commonInit() != null)
		{
			CCSprite temp = CCSprite.spriteWithSpriteFrameName(frameName);
			// An as-cast, so content without CCRGBAProtocol would leave _topContent null.
			_topContent = temp as CCRGBAProtocol;
			addChild((CCNode)_topContent, 2);
		}
		return this;
	}

	public virtual object initWithIconSprite(CCSprite frame)
	{
		if ((MonstersGenericButton)commonInit() != null)
		{
			_topContent = frame as CCRGBAProtocol;
			addChild((CCNode)_topContent, 2);
		}
		return this;
	}

	#endregion

	public void setupPosition(CGPoint position, CGPoint anchorPoint, CCNode node, CCMenu menu)
	{
		setupPosition(position, anchorPoint, node, menu, 0);
	}

	/*
     Correct way to add a button
    */
	public void setupPosition(CGPoint position, CGPoint anchorPoint, CCNode node, CCMenu menu, int z)
	{
		// Sizes the button to the top content plus the border. Example: a 100x40 label with a
		// factor of 1 gives 160x60.
		CGSize extra = extraSizeForBorder();
		CGSize size = CGSize.CGSizeMake(((CCNode)_topContent).ContentSize.width + extra.width, ((CCNode)_topContent).ContentSize.height + extra.height);
		setupPosition(position, anchorPoint, node, menu, size, z);
	}

	public void setupPosition(CGPoint position, CGPoint anchorPoint, CCNode node, CCMenu menu, CGSize size)
	{
		setupPosition(position, anchorPoint, node, menu, size, 0);
	}

	/// <summary>
	/// Main placement path. Both node and menu must be non-null. ContentSize is set before the
	/// frames because each frame is given the same size. The menu item is positioned in the
	/// parent's coordinates with the button's position, size and anchor, since it lives in the
	/// menu, not under this node.
	/// </summary>
	public void setupPosition(CGPoint position, CGPoint anchorPoint, CCNode node, CCMenu menu, CGSize size, int z)
	{
		// set position, anchor point and add to node
		this.Position = position;
		this.AnchorPoint = anchorPoint;
		node.addChild(this, z);

		this.ContentSize = size;
		((CCNode)_topContent).Position = CGPoint.CGPointMake(size.width / 2, size.height / 2);
		_menuItem.setPosition(this.Position, size, this.AnchorPoint);
		// Placing each frame at size times anchor with the same anchor puts its lower-left corner
		// at this node's origin, so the frame covers the button exactly.
		_normalFrame.setupPosition(CGPoint.CGPointMake(size.width * anchorPoint.x, size.height * anchorPoint.y), anchorPoint, this, size);
		_hlFrame.setupPosition(_normalFrame.Position, anchorPoint, this, size);

		menu.addChild(MenuItem);

		string prefix = buttonPrefix();
		string wantedImageFile = NSString.stringByAppendingString(prefix, "Shine_Left");
		// Whether a shine is added depends on the image file existing on disk. The sprite itself
		// is then taken from the frame cache by the ".png" name.
		string imageFileName = ResourceManager.sharedResourceManager().CustomBundle.processResourceName(wantedImageFile);
		string absoluteImageFileName = Utils.sharedResourcePath(NSString.stringByAppendingString(imageFileName, ".png"));

		bool wantTop = NSFileManager.defaultManager().fileExistsAtPath(absoluteImageFileName);
		if (wantTop)
		{
			_leftShine = CCSprite.spriteWithSpriteFrameName(NSString.stringByAppendingString(prefix, "Shine_Left.png"));
			// A z of HL frame + 1000 draws the shine above the frames and the content at z 2.
			// Copying the left cap's scale matches its size to the cap.
			addChild(_leftShine, _hlFrame.ZOrder + 1000);
			_leftShine.AnchorPoint = CGPoint.Zero;
			_leftShine.ScaleX = _normalFrame.leftSprite().ScaleX;
			_leftShine.ScaleY = _normalFrame.leftSprite().ScaleY;
		}

		wantedImageFile = NSString.stringByAppendingString(prefix, "Shine_Right");
		imageFileName = ResourceManager.sharedResourceManager().CustomBundle.processResourceName(wantedImageFile);
		absoluteImageFileName = Utils.sharedResourcePath(NSString.stringByAppendingString(imageFileName, ".png"));

		wantTop = NSFileManager.defaultManager().fileExistsAtPath(absoluteImageFileName);
		// A right shine is added only alongside a left shine, and only when the left shine's drawn
		// width leaves more than 100 * IPTL * ScaleX of the width. Example: width 300, shine 40
		// wide at scale 2, factor 1: 80 < 300 - 200, so it is added.
		if (wantTop && _leftShine.ContentSize.width * _leftShine.ScaleX < (base.ContentSize.width - 100 * global.IPTL() * _leftShine.ScaleX))
		{
			_rightShine = CCSprite.spriteWithSpriteFrameName(NSString.stringByAppendingString(prefix, "Shine_Right.png"));
			addChild(_rightShine, _hlFrame.ZOrder + 1000);
			_rightShine.AnchorPoint = CGPoint.CGPointMake(1, 0.0f);
			_rightShine.Position = CGPoint.CGPointMake(base.ContentSize.width, 0);
			_rightShine.ScaleX = _normalFrame.leftSprite().ScaleX;
			_rightShine.ScaleY = _normalFrame.leftSprite().ScaleY;
		}

		// The disabled frame copies the normal frame's placement, which also adds it to this node.
		_disableFrame.setupFromHorizontalStrechFrame(_normalFrame);
		_disableFrame.ScaleX = _normalFrame.ScaleX;
		_disableFrame.ScaleY = _normalFrame.ScaleY;
		// Enabling shows the normal frame. selectMe then re-applies any current selection.
		IsEnabled = true;

		selectMe(_menuItem);
	}

	#region basic props

	public override void dealloc()
	{
		// The menu item lives in a menu, not under this node, so it must be detached explicitly.
		_menuItem.removeFromParentAndCleanup(true);
		global.SAFE_RELEASE_VAR(ref _menuItem, true);
		ClickInvocation = null;
		base.dealloc();
	}

	public void sizeAutomatically()
	{
	}

	public bool requestSize(CGSize size)
	{
		return true;
	}

	public void setString(string @string)
	{
		// Icon content has no string, so this does nothing and the getter below returns null.
		if (_topContent is CCLabelProtocol)
		{
			CCLabelProtocol proto = (CCLabelProtocol)_topContent;
			proto.setString(@string);
		}
	}

	public string @string()
	{
		if (_topContent is CCLabelProtocol)
		{
			CCLabelProtocol proto = (CCLabelProtocol)_topContent;
			return proto.@string();
		}
		return null;
	}

	/// <summary>
	/// Tints the frames, content and shines. setFrameColor tints only the frames.
	/// </summary>
	public void setColor(ccColor3B color)
	{
		_normalFrame.setColor(color);
		_hlFrame.setColor(color);
		_disableFrame.setColor(color);
		_topContent.setColor(color);
		if (_leftShine != null)
		{
			_leftShine.setColor(color);
		}
		if (_rightShine != null)
		{
			_rightShine.setColor(color);
		}
	}

	public ccColor3B color()
	{
		// Reports the normal frame's color, which is its left sprite's.
		return _normalFrame.color();
	}

	public byte opacity()
	{
		return _normalFrame.opacity();
	}

	public void setOpacity(byte opacity)
	{
		_normalFrame.setOpacity(opacity);
		_hlFrame.setOpacity(opacity);
		_disableFrame.setOpacity(opacity);
		_topContent.setOpacity(opacity);
		if (_leftShine != null)
		{
			_leftShine.setOpacity(opacity);
		}
		if (_rightShine != null)
		{
			_rightShine.setOpacity(opacity);
		}
	}

	public void setFrameColor(ccColor3B color)
	{
		_normalFrame.setColor(color);
		_hlFrame.setColor(color);
		_disableFrame.setColor(color);
	}

	/// <summary>
	/// Restores the visibility for the enabled state, ignoring both selection and the forced
	/// highlight.
	/// </summary>
	public void forceStateRefresh()
	{
		if (_menuItem.IsEnabled)
		{
			_normalFrame.Visible = true;
			_hlFrame.Visible = false;
			_disableFrame.Visible = false;
		}
		else
		{
			_normalFrame.Visible = false;
			_hlFrame.Visible = false;
			_disableFrame.Visible = true;
		}
	}

	public void setIsEnabled(bool isEnabled)
	{
		// The frame choice reads IsEnabled back from the menu item instead of using the argument.
		_menuItem.IsEnabled = isEnabled;
		if (!_menuItem.IsEnabled)
		{
			_normalFrame.Visible = false;
			_hlFrame.Visible = false;
			_disableFrame.Visible = true;
		}
		else
		{
			_normalFrame.Visible = true;
			_hlFrame.Visible = false;
			_disableFrame.Visible = false;
		}
	}

	public bool isEnabled()
	{
		return _menuItem.IsEnabled;
	}

	public override void setRotation(float rotation)
	{
		base.setRotation(rotation);
		// The menu item is not a child, so it does not inherit this node's rotation and is rotated
		// separately.
		MenuItem.Rotation = rotation;
	}

	public void enable()
	{
		setIsEnabled(true);
	}

	public void disable()
	{
		setIsEnabled(false);
	}

	public void setFlipX(bool flip)
	{
		// Each frame swaps its caps as well as flipping them. The shines only flip in place.
		_normalFrame.setFlipX(flip);
		_hlFrame.setFlipX(flip);
		_disableFrame.setFlipX(flip);
		if (_leftShine != null)
		{
			_leftShine.setFlipX(flip);
		}
		if (_rightShine != null)
		{
			_rightShine.setFlipX(flip);
		}
	}

	public void setFlipY(bool flip)
	{
		_normalFrame.setFlipY(flip);
		_hlFrame.setFlipY(flip);
		_disableFrame.setFlipY(flip);
		if (_leftShine != null)
		{
			_leftShine.setFlipY(flip);
		}
		if (_rightShine != null)
		{
			_rightShine.setFlipY(flip);
		}
	}

	public ccColor3B Color
	{
		get { return color(); }
		set { setColor(value); }
	}

	public byte Opacity
	{
		get { return opacity(); }
		set { setOpacity(value); }
	}

	public string String
	{
		get { return @string(); }
		set { setString(value); }
	}

	public bool IsEnabled
	{
		get { return isEnabled(); }
		set { setIsEnabled(value); }
	}
	#endregion
}

/// <summary>
/// Uses the hexagon image prefix. Its hiding factories build this subclass. Base overloads not
/// redeclared here still build a plain MonstersGenericButton.
/// </summary>
public class HexagonGenericButton : MonstersGenericButton
{
	public override string buttonPrefix()
	{
		return "GenericHexagonButton";
	}

	public static new object genericButtonWithText(string text)
	{
		return new HexagonGenericButton().initWithIconText(text).autorelease<object>();
	}

	public static new object genericButtonWithText(string text, int fontSize)
	{
		return new HexagonGenericButton().initWithIconText(text, "prometheanbe.ttf", fontSize, new ccColor3B(243, 109, 0)).autorelease<object>();
	}

	public static new object genericButtonWithIconFrameName(string frameName)
	{
		return new HexagonGenericButton().initWithIconFrameName(frameName).autorelease<object>();
	}

	public static new object genericButtonWithIconSprite(CCSprite frame)
	{
		return new HexagonGenericButton().initWithIconSprite(frame).autorelease<object>();
	}
}

public class BlueGenericButton : MonstersGenericButton
{
	/// <summary>
	/// No factories of its own, so instances come from new plus an init method.
	/// </summary>
	public override string buttonPrefix()
	{
		return "GenericBlueButton";
	}
}

public class NewsFeedGenericButton : MonstersGenericButton
{
	protected CCSprite _numPlaceHolder;
	protected CCLabelTTF _numUnreadMessages;
}

/// <summary>
/// Can encapsulate an arbitrary object in a mutable array with a name
/// </summary>
public class NamedMutableArray : NSObject
{
	protected string _name;
	protected NSMutableArray _array;

	public string Name
	{
		get { return name(); }
		set { setName(value); }
	}

	public string name()
	{
		return _name;
	}

	public void setName(string name)
	{
		// Assigned without a retain.
		_name = name;
	}

	public NSMutableArray Array
	{
		get { return array(); }
	}

	public NSMutableArray array()
	{
		return _array;
	}

	public override object init()
	{
		if (base.init() != null)
		{
			// The array exists only after init. Before init, array() returns null.
			_array = (NSMutableArray)new NSMutableArray().init();
		}
		return this;
	}

	public override void dealloc()
	{
		global.SAFE_RELEASE_VAR(ref _array, false);
		Name = null;
		base.dealloc();
	}

	public override string description()
	{
		// Formats as "ClassName - 'name' - base description".
		return NSString.stringWithFormat("%@ - '%@' - %@", new object[] { ObjectRTTID.@class(this).description(), _name, base.description() });
	}
}

/*
    a node that clips its children
*/
public class ScissorTestNode : CCNode
{
	private const int GL_SCISSOR_TEST = 13;

	/// <summary>
	/// Clip area in this node's local coordinates. Its origin is relative to the anchor point, as
	/// convertToWorldSpaceAR uses it.
	/// </summary>
	protected CGRect _clipRect;

	#region props

	public CGRect ClipRect
	{
		get { return clipRect(); }
		set { setClipRect(value); }
	}

	public CGRect clipRect()
	{
		return _clipRect;
	}

	public void setClipRect(CGRect clipRect)
	{
		_clipRect = clipRect;
	}

	#endregion

	#region common

	public static object scissorNodeWithRect(CGRect clipRect)
	{
		return new ScissorTestNode().initWithRect(clipRect).autorelease<object>();
	}

	public virtual object initWithRect(CGRect clipRect)
	{
		if (base.init() != null)
		{
			_clipRect = clipRect;
		}
		return this;
	}

	/// <summary>
	/// Clips everything this node and its children draw to _clipRect, and draws nothing when the
	/// node is invisible. Example: origin (0,0), size 100x50, node mapping local (0,0) to world
	/// (200,100) at scale 2: the corners become (200,100) and (400,200), giving scissor 200, 100,
	/// 200, 100.
	/// </summary>
	public override void visit()
	{
		if (!Visible)
		{
			return;
		}

		glEnable(GL_SCISSOR_TEST);

		// We need to convert the local space pos to the world space screen pos, because we want the scissor test to match up with where the size should be on screen.
		// This is because our 'global_scale' factor may either grow or shrink the game on screen. The calculation considers our parent's scale as well.
		CGPoint spritePosInWorldSpace = convertToWorldSpaceAR(_clipRect.origin);
		CGPoint opposingPoint = convertToWorldSpaceAR(ccpAdd(_clipRect.origin, CGPoint.CGPointMake(_clipRect.size.width, _clipRect.size.height)));
		// we need to calculate the "width" and "height" because if the scale was set to a negative value, then the end result is that the sprite backwards and upsidedown, so the actual visual quad is really flipped.
		CGRect realWorldRect = CGRect.CGRectMake(spritePosInWorldSpace.x, spritePosInWorldSpace.y, opposingPoint.x - spritePosInWorldSpace.x, opposingPoint.y - spritePosInWorldSpace.y);

		// The cast truncates each value toward zero.
		glScissor((int)(realWorldRect.origin.x), (int)(realWorldRect.origin.y), (int)(realWorldRect.size.width), (int)(realWorldRect.size.height));

		base.visit();

		// The test is switched off after the children draw, so later siblings are not clipped.
		glDisable(GL_SCISSOR_TEST);
	}
	#endregion
}

/// <summary>
/// Forwards color and opacity to every child that supports them. The getters report the first such
/// child, or white and 255 when there is none.
/// </summary>
public class BatchDelegateToChildrenNode : CCSpriteBatchNode, CCRGBAProtocol
{
	#region CCRGBAProtocol

	public void setColor(ccColor3B color)
	{
		if (children_ != null)
		{
			foreach (CCNode r in children_ as NSArray<CCNode>)
			{
				if (r is CCRGBAProtocol)
				{
					(r as CCRGBAProtocol).setColor(color);
				}
			}
		}
	}

	public ccColor3B color()
	{
		if (children_ != null)
		{
			foreach (CCNode r in children_ as NSArray<CCNode>)
			{
				if (r is CCRGBAProtocol)
				{
					return (r as CCRGBAProtocol).color();
				}
			}
		}
		return ccColor3B.ccWHITE;
	}

	public byte opacity()
	{
		if (children_ != null)
		{
			foreach (CCNode r in children_ as NSArray<CCNode>)
			{
				if (r is CCRGBAProtocol)
				{
					return (r as CCRGBAProtocol).opacity();
				}
			}
		}
		return 255;
	}

	public void setOpacity(byte opacity)
	{
		if (children_ != null)
		{
			foreach (CCNode r in children_ as NSArray<CCNode>)
			{
				if (r is CCRGBAProtocol)
				{
					(r as CCRGBAProtocol).setOpacity(opacity);
				}
			}
		}
	}

	public ccColor3B Color
	{
		get { return color(); }
		set { setColor(value); }
	}

	public byte Opacity
	{
		get { return opacity(); }
		set { setOpacity(value); }
	}


	#endregion
}
