/*
 * A clipped, endlessly scrolling credits layer. Lines come from consecutive localized keys cred_0,
 * cred_1 and so on; they become centred labels stacked downward inside a scissor node, followed by
 * three logo sprites. Every node that scrolls is kept in _nodesToMove, and all movement goes
 * through offsetNodes. While the layer is not being dragged, update moves the nodes up at a speed
 * eased toward 90 scaled units per second. A drag moves the nodes directly, and on release the
 * swipe speed carries on. When the whole block leaves the clip rectangle it is shifted by the clip
 * height plus the content height, so it wraps around.
 */
using System;

public class CreditsScreen : TouchInputLayer, CCRGBAProtocol
{
    protected NSArray _nodesToMove;
        
    protected ScissorTestNode _scissorNode;
    
    protected bool _isDragging;
    protected float _currentSpeed;
    
    protected CCNode _topElement;
    protected CCNode _bottomElement;
    protected float _contentHeight;

    protected SwipeHelper _swipe;
    
    /// <summary>
    /// Stops at the first index whose key has no text, detected by GET_TEXT returning the key
    /// itself. Surrounding "- " and " -" marks are removed before lookup in the Credits table and
    /// restored afterward. For example, "- Art -" is looked up as "Art" and returned as "- Art -".
    /// "Powered by" is looked up with a colon, and a trailing colon is then dropped.
    /// </summary>
    public NSArray fetchLineList()
    {
        NSMutableArray array = NSMutableArray.array();
        int i = 0;
        while (true)
        {
            string key = NSString.stringWithFormat("cred_%d", i);
            string localized = @global.GET_TEXT(key);
            if (localized == key) break;
            bool withMarks = localized.StartsWith("- ") && localized.EndsWith(" -");
            if (withMarks)
            {
                localized = localized.Substring(2, localized.Length - 4);
            }
            if (localized == "Powered by")
            {
                localized = "Powered by:";
            }
            localized = NSObject.NSLocalizedString(localized, "Credits");
            if (localized.EndsWith(":"))
            {
                localized = localized.Substring(0, localized.Length - 1);
            }
            if (localized.EndsWith(" :"))
            {
                localized = localized.Substring(0, localized.Length - 2);
            }
            if (withMarks)
            {
                localized = "- " + localized + " -";
            }
            array.addObject(localized);
            ++i;
        }
        return NSArray.arrayWithArray(array);
    }
    
    public virtual object initWithSize(CGSize creditsSize)
    {
        init();

        if (null != this)
        {
            AnchorPoint = new CGPoint(0,0);
            ContentSize = creditsSize;
            
            _scissorNode = (ScissorTestNode)ScissorTestNode.scissorNodeWithRect(new CGRect(0,0,creditsSize.width,creditsSize.height));
            addChild(_scissorNode,10);
                        
            NSArray lineList = fetchLineList();
            NSMutableArray items = new NSMutableArray().initWithCapacity(lineList.count());
            // Holds the height of the last non-empty label. Empty lines still step down by it, so
            // a blank line leaves a gap as tall as the line before it.
            float currY = 0;
            
            // The first line starts at the vertical centre, and each later line is placed one
            // label height lower.
            float posY = creditsSize.height*0.5f;
            float posX = creditsSize.width*0.5f;
            
            if(null != lineList)
            {
                foreach(string obj in lineList)
                {
                    if(null != obj && !NSString.isEqualToString(obj,""))
                    {
                        CCLabelTTF newItem = CCLabelTTF.labelWithString(obj,"BlairITC-Bold.ttf", 22 * @global.IPTL());
                        newItem.AnchorPoint = new CGPoint(0.5f,1);
                        newItem.Position = new CGPoint(posX,posY);
                        
                        items.addObject(newItem);
                        _scissorNode.addChild(newItem,10);
                        currY = newItem.ContentSize.height;

                        _bottomElement = newItem;
                    }
                    posY-=currY;
                }
            }
            
            CCSprite scaledLogo;
            // Top is the first label and bottom is the last non-empty one. The content height
            // covers only these labels: three 30-high lines at y 300, 270 and 240 give 300 - 240 +
            // 30 = 90.
            _topElement = (CCNode)items.objectAtIndex(0);
            _contentHeight = _topElement.Position.y - _bottomElement.Position.y + _bottomElement.ContentSize.height;            
            
            // Needs at least three labels. The two library logos sit side by side, centred 0.6 of
            // their width left and right of the centre, just below the third-from-last line.
            CCLabelTTF previousItem = (CCLabelTTF)items.objectAtIndex(items.count()-3);
            float posYBegin = previousItem.Position.y - previousItem.ContentSize.height;
            
            scaledLogo = CCSprite.spriteWithSpriteFrameName("Box2D_Logo.png");
            items.addObject(scaledLogo);
            scaledLogo.Position = new CGPoint(posX + scaledLogo.ContentSize.width*0.6f,posYBegin - scaledLogo.ContentSize.height*0.5f);
            _scissorNode.addChild(scaledLogo);
            
            scaledLogo = CCSprite.spriteWithSpriteFrameName("Cocos2D_Logo.png");
            items.addObject(scaledLogo);
            scaledLogo.Position = new CGPoint(posX - scaledLogo.ContentSize.width*0.6f,posYBegin - scaledLogo.ContentSize.height*0.5f);
            _scissorNode.addChild(scaledLogo);

            previousItem = (CCLabelTTF)items.objectAtIndex(0);
            
            // The third logo is centred below the first credits line.
            scaledLogo = CCSprite.spriteWithSpriteFrameName("MainMenu_Norronor.png");
            items.addObject(scaledLogo);
            scaledLogo.Position = new CGPoint(posX,previousItem.Position.y - previousItem.ContentSize.height - scaledLogo.ContentSize.height*0.5f);
            _scissorNode.addChild(scaledLogo);

            // The copy owns the nodes to move, including the logos, so the temporary array is
            // released; the copy and _swipe are released in dealloc.
            _nodesToMove = new NSArray().initWithArray(items);
            items.release();
            _swipe = (SwipeHelper)new SwipeHelper().init();
                        
            scheduleUpdate();

            // Starts hidden; showing it later through setVisible puts the first line at the
            // centre.
            Visible = false;
        }
        return this;
    }
    
    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref _nodesToMove);
        @global.SAFE_RELEASE_VAR(ref _swipe);
        
        base.dealloc();
    }
    
    public void offsetNodes(float offset)
    {
        if(null != _nodesToMove)
        {
            foreach(CCNode node in _nodesToMove)
            {
                node.Position = new CGPoint(node.Position.x,node.Position.y + offset);
            }
        }
    }

    public override void setVisible(bool visible)
    {
        base.setVisible(visible);
        
        // Touch input follows visibility, so a hidden credits layer ignores touches.
        EnableTouch = visible;
        
        if(visible)
        {
            CGSize finalSize = ContentSize;
            float startY = finalSize.height*0.5f;
            
            // Shifts everything so the top line returns to half the height. For example, with a
            // 400-high layer and the top at -150, the offset is 350 and the top lands at 200.
            offsetNodes( startY - _topElement.Position.y );
            _isDragging = false;
            _currentSpeed = 0.0f;
        }
        else { _swipe.clear(); }
    }
    
    /// <summary>
    /// Both touch points are converted to GL coordinates, where y grows upward, so the returned
    /// difference moves the content with the finger. For example, a current y of 210 against a
    /// previous y of 200 gives +10. Only the current point is fed to the swipe helper.
    /// </summary>
    public CGPoint getOffsetOfTouch(UITouch touch)
    {
        CGPoint touchBegan = touch.locationInView(touch.view());
        touchBegan = CCDirector.sharedDirector().convertToGL(touchBegan);
        _swipe.setTouchPos(touchBegan);
        
        CGPoint touchMove = touch.previousLocationInView(touch.view());
        touchMove = CCDirector.sharedDirector().convertToGL(touchMove);
        CGPoint offset = NSObject.ccpSub(touchBegan,touchMove);
        
        return offset;
    }

    public override void ccTouchesBegan(NSSet touches, UIEvent _event)
    { 
        // Only stops the automatic scrolling; no movement happens until a touch moves.
        _isDragging = true;
    }
        
    public override void ccTouchesMoved(NSSet touches, UIEvent _event)
    {
        //Moving (drag)
        UITouch touch = (UITouch)touches.anyObject();
        CGPoint offset = getOffsetOfTouch(touch);
        offsetNodes(offset.y);
    }
    
    public override void ccTouchesEnded(NSSet touches, UIEvent _event)
    { 
        //Stop moving and keep the swipe speed
        UITouch touch = (UITouch)touches.anyObject();

        CGPoint offset = getOffsetOfTouch(touch);
        offsetNodes(offset.y);
        
        CGPoint swipe = _swipe.SwipeDirection;
        // The release speed comes from the swipe helper's direction, and update eases it back
        // toward the default speed.
        _currentSpeed = swipe.y;
        _swipe.clear();
        _isDragging = false;
    }

    public override void ccTouchesCancelled(NSSet touches, UIEvent _event)
    { 
        _swipe.clear();
        _isDragging = false;
    }

    public void update(float dt)
    {
        if(!Visible) return;
        
        _swipe.tick(dt);
        
        if(!_isDragging)
        {
            // The easing factor 0.03 is applied per frame, not scaled by dt; only the resulting
            // speed is multiplied by dt.
            _currentSpeed = Utils.lerp(_currentSpeed,90 * @global.IPTL(),0.03f);
            float delta = _currentSpeed*dt;
            offsetNodes(delta);
        }
        
        // The wrap check also runs while dragging. A block fully below the clip origin jumps up,
        // and a block whose bottom is above the clip top jumps down, each by the clip height plus
        // the content height.
        if(_topElement.Position.y < _scissorNode.ClipRect.origin.y)
        {
            float offset = _scissorNode.ClipRect.size.height + _contentHeight;
            offsetNodes(offset);
        }
        else if(_bottomElement.Position.y - _bottomElement.ContentSize.height > _scissorNode.ClipRect.origin.y + _scissorNode.ClipRect.size.height)
        {
            float offset = _scissorNode.ClipRect.size.height + _contentHeight;
            offsetNodes(-offset);
        }
    }

    public void setColor(ccColor3B color) 
    { 
        if(null != _nodesToMove)
        {
            // Every node in _nodesToMove, labels and sprites alike, must implement CCRGBAProtocol,
            // or the foreach cast throws.
            foreach(CCRGBAProtocol node in _nodesToMove)
            {
                node.setColor(color);
            }
        }
    }

    public ccColor3B color() 
    { return ((CCRGBAProtocol)_topElement).color(); }

    public byte opacity()
    { return ((CCRGBAProtocol)_topElement).opacity(); }

    public void setOpacity(byte opacity)
    { 
        if(null != _nodesToMove)
        {
            foreach(CCRGBAProtocol node in _nodesToMove)
            {
                node.setOpacity(opacity);
            }
        }
    }

    public ccColor3B Color
    { get { return color(); } set { setColor(value); } }

    public byte Opacity
    { get { return opacity(); } set { setOpacity(value); } }

}
