/*
 * Builds and runs modal message boxes from a property-list file: MessageBoxDescriptionCache loads
 * the file, and for each box name it builds a MessageBoxDescription from that entry's title, text
 * and button sub-descriptions. MessageBox turns a description into nodes: a full-screen dimming
 * layer, a resizable framed background, laid-out text, one or two rows of MessageBoxButton objects
 * and an optional close button. The target object is notified through selectors at three points:
 * the start selector while the box is built, the end selector after the closing animation, and
 * then either the chosen button's selector or the close-button selector. Clicks and the back key
 * are ignored while the opening or closing animation runs. After closing, the box removes itself
 * from its parent on a scheduled tick.
 */
using System;
using System.Linq;

/// <summary>
/// Title section made of a back content drawn at full section size and a front content inset by
/// four borders. The section is sized so both fit.
/// </summary>
public class MessageBoxTitleDescription : MessageBoxSectionDescription 
{
	protected ContentDescription _front;
	protected ContentDescription _back;
	protected CGPoint _topLeftBorder;
	protected CGPoint _bottomRightBorder;
	
	public override object initFromData(NSDictionary data)
	{
	    if (base.initFromData(data) != null)
	    {
	        // Both sub-dictionaries are read from this section's data under "front" and "back".
	        // The code assumes both are present, because their MinSize values are read straight
	        // after.
	        _front = (ContentDescription)ContentDescription.factoryAllocWithData((NSDictionary)data.objectForKey<object>("front"));
	        _back = (ContentDescription)ContentDescription.factoryAllocWithData((NSDictionary)data.objectForKey<object>("back"));
	        
	        // Border values in the data are in file units and are scaled by CONVERSION_FACTOR
	        // before any layout uses them.
	        _topLeftBorder.x = ((object)data.objectForKey<object>("borderLeft")).floatValue() * @global.CONVERSION_FACTOR;
	        _topLeftBorder.y = ((object)data.objectForKey<object>("borderTop")).floatValue() * @global.CONVERSION_FACTOR;
	        _bottomRightBorder.x = ((object)data.objectForKey<object>("borderRight")).floatValue() * @global.CONVERSION_FACTOR;
	        _bottomRightBorder.y = ((object)data.objectForKey<object>("borderBottom")).floatValue() * @global.CONVERSION_FACTOR;
	        
	        // Height is the largest of the base height, the bordered front, and the back alone.
	        // Example: top 4, front 20, bottom 6 and back 25 give at least max(30, 25) = 30.
	        _height = StdC.fmaxf(_height, _topLeftBorder.y + _front.MinSize.height + _bottomRightBorder.y);
	        _height = StdC.fmaxf(_height, _back.MinSize.height);
	
	        _size.height = _height;
	        // Width works the other way round from height: the borders are added to the back, not
	        // the front.
	        _size.width = StdC.fmaxf(_front.MinSize.width, _topLeftBorder.x + _back.MinSize.width + _bottomRightBorder.x);
	    }
	    
	    return this;
	}
	
	public override void dealloc()
	{
	    ((object)_front).release();
	    ((object)_back).release();
	    base.dealloc();
	}
	
	/// <summary>
	/// Grows the back's size on each axis until the bordered front fits inside it. The back is
	/// rendered first and the front second, and only the front's node is returned to the caller.
	/// </summary>
	public override CCNode renderTo(CGRect rect, CCNode node)
	{
        CGSize backSize = _back.MinSize;
        CGSize realSize = new CGSize(
                                        _topLeftBorder.x + _front.MinSize.width + _bottomRightBorder.x,
                                        _topLeftBorder.y + _front.MinSize.height + _bottomRightBorder.y
                                        );
        
        // Example: back 100x30 against a bordered front of 120x28 becomes 120x30; each axis is
        // checked separately.
        if (backSize.width < realSize.width)
        {
            backSize.width = realSize.width;
        }
        
        if (backSize.height < realSize.height)
        {
            backSize.height = realSize.height;
        }
        
        // Add back to node
        renderContent(_back, rect, node, backSize);

        // Add front to node
        CCNode front = renderContent(_front, rect, node);
        
        return front;
	}
}

/// <summary>
/// Body-text section, built from the same dictionary it is given rather than from a sub-key.
/// </summary>
public class MessageBoxTextDescription : MessageBoxSectionDescription
{
    protected ContentDescription _content;
	
	public override object initFromData(NSDictionary data)
	{
	    if (base.initFromData(data) != null)
	    {
	        _content = (ContentDescription)ContentDescription.factoryAllocWithData(data);
	        // Text colour is forced to white after the factory runs, whatever colour the data
	        // sets.
	        _content.NormalColor = new ccColor3B(255, 255, 255);
	        
	        _height = StdC.fmaxf(_height, _content.MinSize.height);
	
	        // The section size is the content's minimum size. Height additionally keeps any larger
	        // base value.
	        _size = _content.MinSize;
	    }
	    
	    return this;
	}
	
	public override void dealloc()
	{
	    ((object)_content).release();
	    base.dealloc();
	}
	
	public override CCNode renderTo(CGRect rect, CCNode node)
	{
        return renderContent(_content, rect, node);
	}
}

/// <summary>
/// Base for button sections: holds the selector sent to the box's target and a retained name.
/// Concrete subclasses are chosen at runtime by class name.
/// </summary>
public class MessageBoxButtonDescription : MessageBoxSectionDescription
{
    protected SEL _selector;
    protected ContentDescription _highlightContent;
    
    protected string _name;

    public SEL Selector { get { return selector(); } }
	public SEL selector() { return _selector; }

	public string Name { get { return name(); } }
	public string name() { return _name; }
    
    /// <summary>
    /// Looks up a class by its full name and initialises a new instance of it from the data.
    /// Returns null when no such class exists.
    /// </summary>
    public static object factoryAllocFullName(string fullName, NSDictionary data)
    {
        Type useClass = NSObject.NSClassFromString(fullName);
        if (useClass == null)
        {
            return null;
        }

        return ((MessageBoxButtonDescription)ObjectRTTID.alloc(useClass)).initFromData(data);
    }

    /// <summary>
    /// The "content" string picks the subclass; for example "Generic" resolves to
    /// MessageBoxGenericButtonDescription. With no "content" key the result is null.
    /// </summary>
    public static object factoryAllocWithData(NSDictionary data)
    {
        string content = (string)data.objectForKey<object>("content");
        if (content != null)
        {
            return factoryAllocFullName(NSString.stringWithFormat("MessageBox%@ButtonDescription", content), data);
        }

        return null;
    }
    
    public override void dealloc()
	{
	    // Releases the name retained in initFromData before the base class tears down.
	    @global.SAFE_RELEASE_VAR(ref _name, false);
	    
	    base.dealloc();
	}

	public override object initFromData(NSDictionary data)
	{
	    if (base.initFromData(data) != null)
	    {
            // Converts the "selector" string once here. MessageBox later sends it to the target
            // through safePerformSelector when this button closes the box.
            _selector = NSObject.NSSelectorFromString((string)data.objectForKey<object>("selector"));
            _name = (string)data.objectForKey<object>("name").retain<object>();
	    }

        return this;
	}

    public void setSelected(CCNode toChange, bool isSelected)
    {
        _highlightContent.setSelected(toChange, isSelected);
    }
}

/// <summary>
/// Button section whose face is a single front content. Its size is that content plus the extra
/// space MonstersGenericButton needs for its border.
/// </summary>
public class MessageBoxGenericButtonDescription : MessageBoxButtonDescription
{
    protected ContentDescription _frontText;

    public ContentDescription Front { get { return front(); } }
    public ContentDescription front() { return _frontText; }

    public override object initFromData(NSDictionary data)
    {
        if (base.initFromData(data) != null)
        {
            _frontText = (ContentDescription)ContentDescription.factoryAllocWithData((NSDictionary)data.objectForKey<object>("front"));

            // "minWidth" is multiplied by IPTL() so it is on the same scale as the content's
            // minimum size. Only a larger value widens the front.
            float minWidth = ((object)data.objectForKey<object>("minWidth")).floatValue() * @global.IPTL();
            if (minWidth > _frontText.MinSize.width)
            {
                // Example: front min width 80 with scaled minWidth 100 becomes 100 wide, and its
                // height is unchanged.
                _frontText.MinSize = new CGSize(minWidth, _frontText.MinSize.height);
            }

            _size = new CGSize(
                    _frontText.MinSize.width + MonstersGenericButton.extraSizeForBorder().width,
                    _frontText.MinSize.height + MonstersGenericButton.extraSizeForBorder().height
                );
            // Height follows the bordered size but never drops below the inherited _minHeight.
            _height = _size.height;
            if (_height < _minHeight) _height = _minHeight;
        }

        return this;
    }

	public override void dealloc()
	{
	    @global.SAFE_RELEASE_VAR(ref _frontText, false);

	    base.dealloc();
	}

    /// <summary>
    /// Renders the front into a new child node of the given node, so the caller gets one node
    /// holding the whole button face.
    /// </summary>
    public override CCNode renderTo(CGRect rect, CCNode node)
    {
        CCNode frontNode = (CCNode)CCNode.node();
        node.addChild(frontNode);
        renderContent(_frontText, rect, frontNode);

        return frontNode;
    }

    /// <summary>
    /// The front must be a ContentTextDescription; otherwise this cast throws an
    /// InvalidCastException.
    /// </summary>
    public string text()
    {
        return ((ContentTextDescription)_frontText).text(); 
    }
    public string Text { get { return text(); } }
}

/// <summary>
/// Parsed settings for one named message box: sections, up to two button rows, target selectors,
/// background sprite name, borders and input behaviour.
/// </summary>
public class MessageBoxDescription : NSObject
{
    protected string _messageBoxName;
    protected MessageBoxTitleDescription _title;
    protected MessageBoxTextDescription _text;
    protected NSArray _buttonDescriptions;
    protected NSArray _buttonDescriptions2;
    protected SEL _startSelector;
    protected SEL _endSelector;
    protected string _framedSprite;
    protected CGPoint _topLeftBorder;
    protected CGPoint _bottomRightBorder;
    protected bool _absorbAllInput;
    protected bool _useCloseButton;
    
    protected SEL _closeButtonSelector;
    public string Name { get { return name(); } set { setName(value); } }
    public string name() { return _messageBoxName; }
    public void setName(string name) { _messageBoxName = name; }

    public MessageBoxTitleDescription Title { get { return title(); } set { setTitle(value); } }
    public MessageBoxTitleDescription title() { return _title; }
    public void setTitle(MessageBoxTitleDescription title) { _title = title; }

    public MessageBoxTextDescription Text { get { return text(); } set { setText(value); } }
    public MessageBoxTextDescription text() { return _text; }
    public void setText(MessageBoxTextDescription text) { _text = text; }

    public NSArray ButtonDescriptions { get { return buttonDescriptions(); } set { setButtonDescriptions(value); } }
    public NSArray buttonDescriptions() { return _buttonDescriptions; }
    public void setButtonDescriptions(NSArray buttonDescriptions) { _buttonDescriptions = buttonDescriptions; }

    public NSArray ButtonDescriptions2 { get { return buttonDescriptions2(); } set { setButtonDescriptions2(value); } }
    public NSArray buttonDescriptions2() { return _buttonDescriptions2; }
    public void setButtonDescriptions2(NSArray buttonDescriptions2) { _buttonDescriptions2 = buttonDescriptions2; }

    public SEL StartSelector { get { return startSelector(); } set { setStartSelector(value); } }
    public SEL startSelector() { return _startSelector; }
    public void setStartSelector(SEL startSelector) { _startSelector = startSelector; }

    public SEL EndSelector { get { return endSelector(); } set { setEndSelector(value); } }
    public SEL endSelector() { return _endSelector; }
    public void setEndSelector(SEL endSelector) { _endSelector = endSelector; }

    public string FramedSprite { get { return framedSprite(); } set { setFramedSprite(value); } }
    public string framedSprite() { return _framedSprite; }
    public void setFramedSprite(string framedSprite) { _framedSprite = framedSprite; }

    public CGPoint TopLeftBorder { get { return topLeftBorder(); } set { setTopLeftBorder(value); } }
    public CGPoint topLeftBorder() { return _topLeftBorder; }
    public void setTopLeftBorder(CGPoint topLeftBorder) { _topLeftBorder = topLeftBorder; }

    public CGPoint BottomRightBorder { get { return bottomRightBorder(); } set { setBottomRightBorder(value); } }
    public CGPoint bottomRightBorder() { return _bottomRightBorder; }
    public void setBottomRightBorder(CGPoint bottomRightBorder) { _bottomRightBorder = bottomRightBorder; }

    public bool AbsorbAllInput { get { return absorbAllInput(); } set { setAbsorbAllInput(value); } }
    public bool absorbAllInput() { return _absorbAllInput; }
    public void setAbsorbAllInput(bool absorbAllInput) { _absorbAllInput = absorbAllInput; }

    public bool UseCloseButton { get { return useCloseButton(); } set { setUseCloseButton(value); } }
    public bool useCloseButton() { return _useCloseButton; }
    public void setUseCloseButton(bool useCloseButton) { _useCloseButton = useCloseButton; }

    public SEL CloseButtonSelector { get { return closeButtonSelector(); } set { setCloseButtonSelector(value); } }
    public SEL closeButtonSelector() { return _closeButtonSelector; }
    public void setCloseButtonSelector(SEL closeButtonSelector) { _closeButtonSelector = closeButtonSelector; }

    /// <summary>
    /// Reads one box entry. The name comes from the caller because the dictionary holds only the
    /// entry's contents.
    /// </summary>
    public virtual object initFromData(NSDictionary data, string name)
    {
        if (this.init() != null)
        {
            // Input absorption is on by default and is not read from the data here.
            _absorbAllInput = true;
            Name = name;
            // init from data

            Text = (MessageBoxTextDescription)new MessageBoxTextDescription().initFromData((NSDictionary)data.objectForKey<object>("Text")).autorelease<object>();

            NSArray buttons1 = (NSArray)data.objectForKey<object>("Buttons");
            // Without a "Buttons" entry the first row is empty; the remaining settings are still
            // read below.
            if (buttons1 == null)
            {
                // An empty array keeps the loop below and the later width and height sums working.
                // The first row then has no buttons.
                buttons1 = NSArray.arrayWithArray(NSMutableArray.arrayWithCapacity(0));
            }

            NSMutableArray buttonDescriptionArray = NSMutableArray.arrayWithCapacity(buttons1.count());

            if (buttons1 != null)
            foreach (NSDictionary curButtonDescr in buttons1)
            {
                // Each entry goes through the class-name factory, so an entry's "content" decides
                // its button type.
                buttonDescriptionArray.addObject(((MessageBoxButtonDescription)MessageBoxButtonDescription.factoryAllocWithData(curButtonDescr)).autorelease<object>());
            }

            ButtonDescriptions = NSArray.arrayWithArray(buttonDescriptionArray);

            StartSelector = NSObject.NSSelectorFromString((string)data.objectForKey<object>("startSelector"));
            EndSelector = NSObject.NSSelectorFromString((string)data.objectForKey<object>("endSelector"));

            FramedSprite = (string)data.objectForKey<object>("framedSprite");

            // Box-level borders are scaled by the same CONVERSION_FACTOR as the title's borders.
            _topLeftBorder.x = ((object)data.objectForKey<object>("borderLeft")).floatValue() * @global.CONVERSION_FACTOR;
            _topLeftBorder.y = ((object)data.objectForKey<object>("borderTop")).floatValue() * @global.CONVERSION_FACTOR;
            _bottomRightBorder.x = ((object)data.objectForKey<object>("borderRight")).floatValue() * @global.CONVERSION_FACTOR;
            _bottomRightBorder.y = ((object)data.objectForKey<object>("borderBottom")).floatValue() * @global.CONVERSION_FACTOR;

            UseCloseButton = ((object)data.objectForKey<object>("useCloseButton")).boolValue();
            CloseButtonSelector = NSObject.NSSelectorFromString((string)data.objectForKey<object>("closeButtonSelector"));

            // Buttons2 -> allows you to create 2 lines
            var buttons2 = (NSArray)data.objectForKey<object>("Buttons2");
            {
                {
                    // ButtonDescriptions2 stays null when the key is absent. MessageBox checks for
                    // null to decide between one and two button rows.
                    if (buttons2 != null)
                    {
                        NSMutableArray buttonDescriptionArray2 = NSMutableArray.arrayWithCapacity(buttons2.count());

                        if (buttons2 != null)
                        foreach (NSDictionary curButtonDescr in buttons2)
                        {
                            buttonDescriptionArray2.addObject(((MessageBoxButtonDescription)MessageBoxButtonDescription.factoryAllocWithData(curButtonDescr)).autorelease<object>());
                        }

                        ButtonDescriptions2 = NSArray.arrayWithArray(buttonDescriptionArray2);
                    }
                }
            }
        }

        return this;
    }

    public override void dealloc()
    {
        // Clears every object property through its setter before the base teardown.
        Name = null;
        Title = null;
        Text = null;
        FramedSprite = null;
        ButtonDescriptions = null;
        ButtonDescriptions2 = null;

        base.dealloc();
    }
}

/// <summary>
/// On-screen message box node. It owns its description, the button arrays it builds, the menu and
/// the background, and it tells the target about open and close events.
/// </summary>
public class MessageBox : CCNode
{
    /// <summary>
    /// The background sits below the menu (z 10) and just above the dimming layer (z -11).
    /// </summary>
    private const int BG_Z = -10;
	protected MessageBoxDescription _description;
    protected object _target;
    protected NSArray _buttons;
    protected NSArray _buttons2;
    protected CCNode _bg;
    protected CCMenu _menu;
    /// <summary>
    /// True while an in or out animation runs. It blocks button clicks and is checked by the
    /// back-key callback.
    /// </summary>
    protected bool _ignoreClicks;
    protected MessageBoxButton _clickedButton;
    protected CCColorLayer _blackLayer;

    public NSArray Buttons { get { return buttons(); } }
    public NSArray buttons() { return _buttons; }

    public NSArray Buttons2 { get { return buttons2(); } }
    public NSArray buttons2() { return _buttons2; }

    public CCNode Bg { get { return bg(); } }
    public CCNode bg() { return _bg; }

    public CCMenu Menu { get { return menu(); } }
    public CCMenu menu() { return _menu; }

    /// <summary>
    /// Sums the declared widths and takes the largest Height across one row. A null or empty array
    /// gives 0x0. Example: buttons 100 and 60 wide with heights 40 and 50 give 160x50.
    /// </summary>
    public CGSize getMaxSizeForButtonDescriptions(NSArray buttonArray)
    {
        float maxHeight = 0;
        float width = 0;

        if (buttonArray != null)
        foreach (MessageBoxButtonDescription buttonDesc in buttonArray)
        {
            maxHeight = StdC.fmaxf(buttonDesc.Height, maxHeight);
            width += buttonDesc.Size.width;
        }

        return new CGSize(width, maxHeight);
    }

    /// <summary>
    /// Sends the selector only if the target responds to it. A selector containing ":" takes one
    /// argument and receives a one-element array holding null.
    /// </summary>
    public void safePerformSelector(SEL selector, object target)
    {
        if (ObjectRTTID.respondsToSelector(target, selector))
        {
            if (selector.FullName.Contains(":"))
            {
                ObjectRTTID.performSelector(target, selector, new object[1]);
            }
            else
            {
                ObjectRTTID.performSelector(target, selector);
            }
        }
    }

    public static object messageBoxWithDescription(MessageBoxDescription desc, object target)
    {
        return new MessageBox().initWithDescription(desc, target).autorelease<object>();
    }

    /// <summary>
    /// Lays out one row left to right from the inner left edge. Each button is scaled so that the
    /// row's declared widths fill realSize.width.
    /// </summary>
    public NSArray createButtons(NSArray buttonsArray, float yOffset, float height, float totalButtonWidth, CGPoint nodeOffset, CGSize realSize)
    {
        int buttonCount = buttonsArray.count();
        NSMutableArray buttons = NSMutableArray.arrayWithCapacity(buttonCount);
        // The two factors multiply to realSize.width / totalDeclaredButtonWidth, so
        // totalButtonWidth cancels. Example: inner width 300 and declared widths 100 and 50 give
        // widths 200 and 100.
        float finalButtonWidth = realSize.width/totalButtonWidth;
        float left = -nodeOffset.x;
        float totalDeclaredButtonWidth=0;

        for (int i = 0; i < buttonCount; ++i)
        {
            // Every entry must be a MessageBoxGenericButtonDescription, or the cast throws.
            var desc = (MessageBoxGenericButtonDescription)buttonsArray.objectAtIndex(i);
            totalDeclaredButtonWidth += desc.Size.width;
        }

        finalButtonWidth *= totalButtonWidth/totalDeclaredButtonWidth;
        for (int i = 0; i < buttonCount; ++i)
        {
            var desc = (MessageBoxGenericButtonDescription)buttonsArray.objectAtIndex(i);

            float curButtonWidth = desc.Size.width * finalButtonWidth;

            // The rect's origin y is the row's top edge, measured up from the inner bottom edge by
            // yOffset; MessageBoxButton centres itself below that point.
            var button = (MessageBoxButton)MessageBoxButton.messageBoxButtonWithDesc(desc, this, new CGRect(left, -nodeOffset.y + yOffset, curButtonWidth, height));
            left += curButtonWidth;
            buttons.addObject(button);
        }

        // The returned array is created with init rather than autoreleased, and dealloc releases
        // it.
        return new NSArray().initWithArray(buttons);
    }

	/// <summary>
	/// Builds the whole box in one pass: input handling, dimming layer, background sized to the
	/// content, text, button rows, and finally the opening animation.
	/// </summary>
	public virtual object initWithDescription(MessageBoxDescription desc, object target)
	{
	    if (this.init() != null)
	    {
	        _target = target;
	        // The description is retained here and released in dealloc, because later callbacks
	        // read its selectors after the caller's reference may be gone.
	        _description = ((object)desc).retain<MessageBoxDescription>();
	        // The start selector fires before any node is created.
	        safePerformSelector(_description.StartSelector, _target);
	        
	        // Created with no items; the absorber, the close button and the MessageBoxButtons add
	        // their items to it.
	        _menu = CCMenu.menuWithItems(null);
	        _menu.Position = CGPoint.Zero;
            _menu.AnchorPoint = CGPoint.Zero;

            this.addChild(_menu, 10);
	        
	        if (_description.AbsorbAllInput)
	        {
	            // A full-area item at z 1000 inside the menu takes touches that no button handles,
	            // so nothing behind the box reacts to them.
	            AbsorbMenuItem darkAbsorber = (AbsorbMenuItem)new AbsorbMenuItem().init();
	            _menu.addChild(darkAbsorber, 1000);
	            darkAbsorber.DrawArea = false;
	        }
	        
	        var winSize = Utils.winSize();
	        // Covers the whole window and starts fully transparent; the fade at the end of this
	        // method darkens it.
	        _blackLayer = CCColorLayer.layerWithColor(new ccColor4B(0, 0, 0, 0), winSize.width, winSize.height);
            _blackLayer.IsRelativeAnchorPoint = true;
	        this.addChild(_blackLayer, -11);
	        
	        // Background
	        FramedSprite backGround = null;
	        
            // The background is the named framed sprite, centred on this node's origin, so every
            // later position is relative to the box centre.
            backGround = FramedSpriteCache.sFramedSpriteWithName(_description.FramedSprite);
	        this._bg = backGround;
            this.addChild(_bg, BG_Z);
            backGround.AnchorPoint = new CGPoint(0.5f, 0.5f);
            backGround.Position = CGPoint.Zero;

            var borderTopLeft = _description.TopLeftBorder;
            var borderBottomRight = _description.BottomRightBorder;
            
            // Title
            float titleSize = (_description.Title == null) ? 0 : _description.Title.Height;
            // Top of the content area: the top border (truncated to an integer) minus half the
            // title height.
            float yPos = (int)borderTopLeft.y - titleSize * 0.5f;
            
            // Calculate the total size of the content (text + buttons + title)
            float minHeight = (_description.Title == null) ? 0 : _description.Title.Height;
            // Content height adds the title, the body text, a fixed 30-unit gap scaled by IPTL(),
            // and the button rows added below.
            minHeight += _description.Text.Height + 30 * @global.IPTL();

            var buttonSize = getMaxSizeForButtonDescriptions(_description.ButtonDescriptions);
            
            float buttonHeight = buttonSize.height;
            float buttonWidth = buttonSize.width;

            if (_description.ButtonDescriptions2 != null)
            {
                // With a second row, heights add up and the width is the wider of the two rows.
                var buttonSize2 = getMaxSizeForButtonDescriptions(_description.ButtonDescriptions2);
                buttonHeight += buttonSize2.height;
                buttonWidth = StdC.fmaxf(buttonWidth, buttonSize2.width);
            }
            
            minHeight += buttonHeight;
            // Reescale the hole message box
            float contentWidth = StdC.fmaxf(buttonWidth, _description.Text.Size.width);
            // Asks the framed sprite for a size big enough for the bordered content and uses the
            // size it returns, which may be larger.
            CGSize totalMessageBoxSize = backGround.requestSize(new CGSize(
                borderTopLeft.x + contentWidth + borderBottomRight.x,
                yPos + minHeight + borderBottomRight.y), 2);

            // Half the box size, each truncated to an integer before halving, minus the left or
            // bottom border. So -nodeOffset.x is the inner left edge and -nodeOffset.y is the
            // inner bottom edge. Example: width 301.6 gives 301 * 0.5 = 150.5.
            CGPoint nodeOffset = new CGPoint((int)totalMessageBoxSize.width * 0.5f, (int)totalMessageBoxSize.height * 0.5f);
            nodeOffset.x -= borderTopLeft.x;
            nodeOffset.y -= borderBottomRight.y;

            if (_description.UseCloseButton)
            {
                var closeButton = CCSprite.spriteWithSpriteFrameName("GenericFrameSpriteCancel.png");
                var closeButtonHL = CCSprite.spriteWithSpriteFrameName("GenericFrameSpriteCancelHL.png");
                // The close item calls closeButtonPressed on this box. Its plain and highlighted
                // sprites are added to the background so they scale with it.
                var closeButtonMenuItem = (ExternalSpriteButtonMenuItem)ExternalSpriteButtonMenuItem.externalSpriteButtonMI(closeButton, this, new SEL("closeButtonPressed"));
                closeButtonMenuItem.ClickSound = @"menu_back";
                closeButtonMenuItem.HlSprite = closeButtonHL;
                closeButtonMenuItem.setDrawArea(false);

                // Puts the close button on the top-right corner, pushed outwards by 22% of its
                // sprite size on each axis.
                closeButtonMenuItem.setPosition(new CGPoint(
                                                                totalMessageBoxSize.width * 0.5f + closeButton.ContentSize.width * 0.22f,
                                                                totalMessageBoxSize.height * 0.5f + closeButton.ContentSize.height * 0.22f
                                                            ), closeButton.ContentSize, new CGPoint(1, 1));
                _menu.addChild(closeButtonMenuItem);
                backGround.addChild(closeButton);
                backGround.addChild(closeButtonHL);

                closeButtonMenuItem.positionSpritesAtMiddle();
            }
            
            // Render all
            CGPoint scaleFactor = new CGPoint(totalMessageBoxSize.width / contentWidth, totalMessageBoxSize.height / minHeight);

            // From here on totalMessageBoxSize holds the inner area: the width without side
            // borders and the height without the top offset and bottom border.
            totalMessageBoxSize.width = totalMessageBoxSize.width - borderTopLeft.x - borderBottomRight.x;
            totalMessageBoxSize.height = totalMessageBoxSize.height - yPos - borderBottomRight.y;
            
	        float titleHeight = (_description.Title == null) ? 0 : _description.Title.Height * scaleFactor.y;
            float buttonsHeight = buttonHeight;
            // The text gets whatever height is left after the title and buttons, so a larger
            // background gives the text more room.
            float textHeight = totalMessageBoxSize.height - titleHeight - buttonsHeight;
            // The rect's y is the text area's top edge. It sits buttonsHeight + textHeight above
            // the inner bottom, so the text ends just above the buttons.
            _description.Text.renderTo(new CGRect(-nodeOffset.x, -nodeOffset.y + buttonsHeight + textHeight, totalMessageBoxSize.width, textHeight), backGround);
            
            // Buttons
            float buttonHeightToUse = buttonsHeight;
            if (_description.ButtonDescriptions2 != null)
            {
                // With two rows each row gets half the total button height, whatever each row
                // declared.
                buttonHeightToUse *= 0.5f;
            }

            // Row one starts at the top of the button area. Example: buttonsHeight 80 puts row
            // one's top at 80 and row two's top at 40 above the inner bottom, each 40 high.
            _buttons = createButtons(_description.ButtonDescriptions, buttonsHeight, buttonHeightToUse, buttonWidth, nodeOffset, totalMessageBoxSize);
            if (_description.ButtonDescriptions2 != null)
            {
                _buttons2 = createButtons(_description.ButtonDescriptions2, buttonsHeight*0.5f, buttonsHeight*0.5f, buttonWidth, nodeOffset, totalMessageBoxSize);
            }

            // Animate
            _ignoreClicks = true;
            _bg.Scale = 0;
            Utils.addMessageBoxInAnimation(_bg, CCCallFunc.actionWithTarget(this, new SEL("scaleUpFinished")));

            // Black layer
            _blackLayer.setOpacity(0);
            // Fades the dimming layer up to opacity 220 out of 255.
            _blackLayer.runAction(CCFadeTo.actionWithDuration(0.24f, 220));

	        // The predicate lets back-key presses through only when clicks are allowed, so the
	        // back key does nothing during either animation.
	        BackCallbackManager.sharedManager().addCallback(this, new SEL("backButtonPressed"), delegate(){return !_ignoreClicks;});
	    }
	    
	    return this;
	}

	public override void dealloc()
	{
	    // Releases the arrays made by createButtons and the description retained in
	    // initWithDescription.
	    ObjectExtensions.release(_buttons);
	    ObjectExtensions.release(_buttons2);

        ObjectExtensions.release(_description);

        base.dealloc();
	}

    /// <summary>
    /// Called by the in animation; from here buttons, the close button and the back key are
    /// accepted.
    /// </summary>
    public void scaleUpFinished()
    {
        _ignoreClicks = false;
        SoundUtils.sharedSoundUtils().playEffect("popUp");
    }
	
    /// <summary>
    /// Called when the out animation ends. It notifies the target, then schedules removal rather
    /// than removing the node inside the action's callback.
    /// </summary>
    public void scaleDownFinished()
    {
        this.schedule(new SEL("clean"));
        // The end selector always fires first. Then either the clicked button's selector runs, or,
        // when no button was clicked and a close button exists, the close-button selector.
        safePerformSelector(_description.EndSelector, _target);

        if (_clickedButton != null)
        {
            safePerformSelector(_clickedButton.Description.Selector, _target);
        }
        else if (_description.UseCloseButton)
        {
            safePerformSelector(_description.CloseButtonSelector, _target);
        }
    }
	
    /// <summary>
    /// Runs once on the next scheduled tick: drops the back-key callback, removes this box with
    /// cleanup, then stops its own schedule.
    /// </summary>
    public void clean()
    {
        BackCallbackManager.sharedManager().removeCallback(this, null);

        this.Parent.removeChild(this, true);
        this.unschedule(new SEL("clean"));
    }
	
	/// <summary>
	/// Single entry point for closing. A null item means closing without a button. The guard
	/// ignores a second request, so only the first choice is reported.
	/// </summary>
	public void callbackOptionMade(MessageBoxButton item)
	{
	    if (!_ignoreClicks)
	    {
            _ignoreClicks = true;
            _clickedButton = item;
            // Starts the out animation on the background and fades the dimming layer to 0 over 0.3
            // seconds.
            Utils.addMessageBoxOutAnimation(_bg, CCCallFunc.actionWithTarget(this, new SEL("scaleDownFinished")));
            _blackLayer.runAction(CCFadeTo.actionWithDuration(0.3f, 0));
	    }
	}

    public void closeButtonPressed(CallbackButtonMenuItem item)
    {
        SoundUtils.sharedSoundUtils().playEffect("clickOut");
        callbackOptionMade(null);
    }
	
	/// <summary>
	/// Returns the first-row array itself when there is no second row; otherwise returns a new
	/// array with row one followed by row two.
	/// </summary>
	public NSArray allButtons()
	{
        if (_buttons2 == null)
            return _buttons;

        NSMutableArray __returnValue = NSMutableArray.arrayWithArray(_buttons);
        __returnValue.addObjectsFromArray(_buttons2);
        return __returnValue;
	}

    /// <summary>
    /// The back key dismisses without a button when a close button exists or there are no buttons;
    /// otherwise it counts as pressing the first button of the first row.
    /// </summary>
    public void backButtonPressed()
    {
        SoundUtils.sharedSoundUtils().playEffect("clickOut");
        if (_description.UseCloseButton || Buttons == null || Buttons.count() == 0)
        {
            callbackOptionMade(null);
        }
        else
        {
            callbackOptionMade((MessageBoxButton)Buttons.objectAtIndex(0));
        }
    }
}

/// <summary>
/// Links one button description to an on-screen MonstersGenericButton and forwards its click to the
/// owning MessageBox.
/// </summary>
public class MessageBoxButton : NSObject
{
    protected MessageBox _messageBox;
    protected MessageBoxButtonDescription _desc;
    protected CGRect _rect;
    protected CCNode _highlightNode;
    protected MonstersGenericButton _button;
    
    public MessageBoxButtonDescription Description { get { return description(); } }
    public MessageBoxButtonDescription description() { return _desc; }
    
    public MonstersGenericButton Button { get { return button(); } }
    public MonstersGenericButton button() { return _button; }

    public static object messageBoxButtonWithDesc(MessageBoxGenericButtonDescription desc, MessageBox MessageBox, CGRect rect)
    {
        return new MessageBoxButton().initButtonWithDesc(desc, MessageBox, rect).autorelease<object>();
    }

    /// <summary>
    /// The MessageBox is stored without being retained, while the description and the created
    /// button are retained and released in dealloc.
    /// </summary>
    public virtual object initButtonWithDesc(MessageBoxGenericButtonDescription desc, MessageBox messageBox, CGRect rect)
    {
        if (this.init() != null)
        {
            _messageBox = messageBox;
            _desc = ((object)desc).retain<MessageBoxGenericButtonDescription>();
            _rect = rect;
            _highlightNode = _desc.renderTo(rect, CCNode.node());
            
            // The button size comes from the front's minimum size plus the button frame, and its
            // height is raised to the description's Height if that is larger.
            CGSize contentSize = MonstersGenericButton.calculateSizeForContentSize(desc.Front.MinSize);
            if (contentSize.height < desc.Height)
            {
                contentSize.height = desc.Height;
            }
            
            // Only a ContentTTTextDescription front (text button) or a
            // ContentSpriteFrameDescription front (icon button) creates _button; the code below
            // expects one of them.
            if (ObjectRTTID.isKindOfClass(desc.Front, typeof(ContentTTTextDescription)))
            {
                _button = (MonstersGenericButton)((object)HexagonGenericButton.genericButtonWithText(desc.Text)).retain<object>();
            }

            if (ObjectRTTID.isKindOfClass(desc.Front, typeof(ContentSpriteFrameDescription)))
            {
                CCNode spritesNode = (CCNode)CCNode.node();
                desc.Front.renderTo(rect, spritesNode);
                // Renders the sprite front into a temporary node, takes its first child and
                // retains it, then detaches it without cleanup so it can be handed to the icon
                // button.
                var sprite = (CCSprite)spritesNode.Children.objectAtIndex(0).retain<CCNode>();
                sprite.removeFromParentAndCleanup(false);
                _button = (MonstersGenericButton)((object)HexagonGenericButton.genericButtonWithIconSprite(sprite)).retain<object>();
            }


            _button.MenuItem.DrawArea = false;
            // rect.origin.y is the top edge, so the centre is half the height below it. The button
            // is drawn on the box background and its menu item is added to the box menu.
            _button.setupPosition(
                new CGPoint(rect.origin.x + rect.size.width * 0.5f, rect.origin.y - rect.size.height * 0.5f),
                new CGPoint(0.5f, 0.5f),
                    messageBox.Bg,
                    messageBox.Menu, 
                    contentSize, 
                    0);

            // Builds an invocation of buttonClicked on this object and gives it to the generic
            // button as its click action.
            var buttonClickedSEL = new SEL("buttonClicked");
            NSMethodSignature signature = ObjectRTTID.instanceMethodSignatureForSelector(ObjectRTTID.@class(this), buttonClickedSEL);
            NSInvocation clickInvocation = NSInvocation.invocationWithMethodSignature(signature);
            clickInvocation.setTarget(this);
            clickInvocation.setSelector(buttonClickedSEL);
            _button.ClickInvocation = clickInvocation;
            _highlightNode = null;
        }

        return this;
    }
    
    public override void dealloc()
    {
        ((object)_button).release();
        ((object)_desc).release();
        
        base.dealloc();
    }

    /// <summary>
    /// Passes this button to the box, which ignores it while animating and otherwise starts closing
    /// with it as the choice.
    /// </summary>
    public void buttonClicked(CCNode buttonClicked)
    {
        _messageBox.callbackOptionMade(this);
    }
    
    public void buttonSelected(CCNode buttonClicked)
    {
        
    }
    
}

/// <summary>
/// Lazily loaded shared store of message-box definitions from MessageBoxes.plist, and the factory
/// that turns a definition name into a centred MessageBox.
/// </summary>
public class MessageBoxDescriptionCache : NSObject
{
    protected NSDictionary _messageBoxFile;
    protected ContentProviderProtocol _defaultContentProvider;
    protected ContentProviderProtocol _customContentProvider;

	public ContentProviderProtocol DefaultContentProvider { get { return defaultContentProvider(); } set { setDefaultContentProvider(value); } }
    public ContentProviderProtocol defaultContentProvider() { return _defaultContentProvider; }
    public void setDefaultContentProvider(ContentProviderProtocol defaultContentProvider) { _defaultContentProvider = defaultContentProvider; }

	public override object init()
	{
	    if (base.init() != null)
	    {
            // Default provider is a NullContentProvider, so contentProvider() returns a non-null
            // value whenever no custom provider is set.
            DefaultContentProvider = (NullContentProvider)new NullContentProvider().init().autorelease<object>();
	    }
	    return this;
	}
	
	public void read()
	{
	    // The whole file is loaded once and retained; single boxes are parsed from it each time
	    // one is requested.
	    _messageBoxFile = (NSDictionary.dictionaryWithContentsOfFile(CCFileUtils.fullPathFromRelativePath("MessageBoxes.plist"))).retain<NSDictionary>();
	}
	
	private static MessageBoxDescriptionCache _cache;
	/// <summary>
	/// Creates the cache and reads the file on first use only. Later calls reuse the same
	/// dictionary.
	/// </summary>
	public static MessageBoxDescriptionCache sharedMessageBoxDescriptionCache()
	{
	    if (_cache == null)
	    {
	        _cache = (MessageBoxDescriptionCache)NSObject.allocWithZone<MessageBoxDescriptionCache>(null).init();
	        _cache.read();
	    }
	    
	    return _cache;
	}
	
	/// <summary>
	/// Releases the shared cache; the next sharedMessageBoxDescriptionCache call builds a new one
	/// and reads the file again.
	/// </summary>
	public static void clearCache()
	{
	    if (_cache != null)
	    {
            ((object)_cache).release();
	        _cache = null;
	    }
	}

	public override void dealloc()
	{
	    ((object)_messageBoxFile).release();
        DefaultContentProvider = null;
        @global.SAFE_RELEASE_VAR(ref _customContentProvider, false);

	    base.dealloc();
	}

    /// <summary>
    /// Returns the provider set for the box currently being built, or the default when none is set.
    /// </summary>
    public ContentProviderProtocol contentProvider()
    {
        if (_customContentProvider != null)
        {
            return _customContentProvider;
        }

        return _defaultContentProvider;
    }
	
	public static MessageBox messageBoxWithDescriptionName(string name, object target)
	{
	    // Passes the default provider explicitly, so during this build contentProvider() returns
	    // the default.
	    return sharedMessageBoxDescriptionCache().mMessageBoxWithDescriptionName(name, target, sharedMessageBoxDescriptionCache()._defaultContentProvider);
	}

    public static MessageBox messageBoxWithDescriptionName(string name, object target, ContentProviderProtocol contentProvider)
    {
        return sharedMessageBoxDescriptionCache().mMessageBoxWithDescriptionName(name, target, contentProvider);
    }
	
    /// <summary>
    /// The given provider is set only while the description and box are built, so contentProvider()
    /// returns it during that time; it is cleared again before returning.
    /// </summary>
    public MessageBox mMessageBoxWithDescriptionName(string name, object target, ContentProviderProtocol contentProvider)
    {
        _customContentProvider = contentProvider;

        // The name must be a top-level key of the loaded file; its value is the dictionary parsed
        // by MessageBoxDescription.initFromData.
        var data = (NSDictionary)_messageBoxFile.objectForKey<object>(name);
        var desc = (MessageBoxDescription)new MessageBoxDescription().initFromData(data, name).autorelease<object>();
        
        var box = (MessageBox)MessageBox.messageBoxWithDescription(desc, target);
        // The box is anchored at its centre and placed at the middle of the window, matching the
        // centred background inside it.
        box.AnchorPoint = new CGPoint(0.5f, 0.5f);
        var winSize = Utils.winSize();
        
        winSize.width = winSize.width * 0.5f;
        winSize.height = winSize.height * 0.5f;
        box.Position = new CGPoint(winSize.width, winSize.height);

        _customContentProvider = null;
        return box;
    }
}
