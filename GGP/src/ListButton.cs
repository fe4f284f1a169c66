/*
 * Builds a list row as a menu item: a stretched background with a highlighted variant, two
 * vertical side bars and divider strips along the top and bottom edges. Subclasses fill in
 * setupButton, buttonPressed and updateState, which do nothing here; setupButton runs during
 * initWithSize once the content size is set.
 */
using System;

public class ListButton:CCMenuItemSprite
{
    private static ccColor3B TEXT_YELLOW_COLOR
    {
        get
        {
            return new ccColor3B(255, 231, 3);
        }
    }
    private static float RIGHT_LINE_MARGIN
    {
        get
        {
            return 22f * @global.IPTL();
        }
    }
    private static float LEFT_LINE_MARGIN
    {
        get
        {
            return 15f * @global.IPTL();
        }
    }
    protected CCSprite _sideBarR;
    protected CCSprite _sideBarL;
    public CCSprite SideBarR
    {
        get
        {
            return sideBarR();
        }
    }
    public CCSprite sideBarR()
    {
        return _sideBarR;
    }
    /// <summary>
    /// The background's height is the row height minus 80% of the divider height, and the
    /// background is later raised by 40% of the divider height. This centres it between the
    /// dividers: a 300 by 100 size with a 10-high divider gives a 92-high background raised by 4.
    /// </summary>
    public virtual object initWithSize(CGSize size)
    {
        CCSprite rowDivBottom = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameRowDivider_Bottom.png");
        
        CCSprite rowDivTop = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameRowDivider_Top.png");
        
        _sideBarR = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameRowDivider.png");
        _sideBarL = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameRowDivider.png");
        
        CCSprite normalSprite = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameRow.png");
        normalSprite.ScaleX = size.width / normalSprite.ContentSize.width;
        normalSprite.ScaleY = (size.height - rowDivBottom.ContentSize.height * 0.8f) / normalSprite.ContentSize.height;
        
        CCSprite selectedSprite = CCSprite.spriteWithSpriteFrameName("ConsumablesMenuFrameRowHL.png");
        selectedSprite.ScaleX = size.width / selectedSprite.ContentSize.width;
        selectedSprite.ScaleY = (size.height - rowDivBottom.ContentSize.height * 0.8f) / selectedSprite.ContentSize.height;
        
        if (base.initFromNormalSprite(normalSprite, selectedSprite, null, this, new SEL("buttonPressed")) != null)
        {
            
            setContentSize(size);
            
            this.setupButton();
            
            normalSprite.Opacity = 200;
            normalSprite.Position = new CGPoint(normalSprite.Position.x, normalSprite.Position.y + rowDivBottom.ContentSize.height * 0.4f);
            selectedSprite.Position = new CGPoint(selectedSprite.Position.x, selectedSprite.Position.y + rowDivBottom.ContentSize.height * 0.4f);


            // The bar is rotated 90 degrees, so scaling X by the row height makes it span the row;
            // it is anchored at the right edge minus RIGHT_LINE_MARGIN.
            _sideBarR.ScaleX = size.height / _sideBarR.ContentSize.width;
            _sideBarR.Rotation = 90;
            _sideBarR.AnchorPoint = new CGPoint(1f, 0.5f);
            _sideBarR.Position = new CGPoint(ContentSize.width - ListButton.RIGHT_LINE_MARGIN, 0);
            addChild(_sideBarR);
            
            // The left bar is anchored at its other end and starts at the top edge,
            // LEFT_LINE_MARGIN in from the left.
            _sideBarL.ScaleX = size.height / _sideBarL.ContentSize.width;
            _sideBarL.Rotation = 90;
            _sideBarL.AnchorPoint = new CGPoint(0f, 0.5f);
            _sideBarL.Position = new CGPoint(LEFT_LINE_MARGIN, ContentSize.height);
            addChild(_sideBarL);


            // The strip is stretched to the row width and centred from Position.x; the
            // bottom-named strip hangs down from one scaled point above the top edge.
            rowDivBottom.ScaleX = size.width / rowDivBottom.ContentSize.width;
            rowDivBottom.AnchorPoint = new CGPoint(0.5f, 1f);
            rowDivBottom.Position = new CGPoint(Position.x + rowDivBottom.ContentSize.width * rowDivBottom.ScaleX * 0.5f, ContentSize.height + 1f * @global.IPTL());
            addChild(rowDivBottom);

            // The top-named strip stands on the bottom edge and rises from y = 0.
            rowDivTop.ScaleX = size.width / rowDivTop.ContentSize.width;
            rowDivTop.AnchorPoint = new CGPoint(0.5f, 0f);
            rowDivTop.Position = new CGPoint(Position.x + rowDivTop.ContentSize.width * rowDivTop.ScaleX * 0.5f, 0f);
            addChild(rowDivTop);
            
        }
        
        return this;
    }
    /// <summary>
    /// Takes the row's position in world space, moves it back by half the row's size, then adds a
    /// fixed offset of 20 by 112 scaled points.
    /// </summary>
    public virtual CGPoint iconWorldPosition()
    {
        
        CGPoint wPos = base.Parent.convertToWorldSpace(Position);
        wPos = ccpSub(wPos, new CGPoint(ContentSize.width * 0.5f, ContentSize.height * 0.5f));
        return ccpAdd(wPos, new CGPoint(20f * @global.IPTL(), 112f * @global.IPTL()));
    }

    /// <summary>
    /// Lets a caller move the right side bar after layout.
    /// </summary>
    public void updateSideBarR(CGPoint newPosition)
    {
        _sideBarR.Position = newPosition;
    }

    public virtual void setupButton()
    {
    }
    public virtual void buttonPressed(Object sender)
    {
    }
    public virtual void updateState()
    {
    }
}
