/*
 * Splits one packed sprite frame into left, center and right frames, in the same way the area
 * split does, and adds them to the shared sprite frame cache under the image name plus
 * "_left.png", "_center.png" or "_right.png". Here the center width comes from the image rather
 * than a fixed constant, so the three rects together cover exactly the trimmed width. initWithDic
 * reads the base fields, stores the cap widths and the platform's own terminator descriptor, then
 * runs the split. The widths must be stored before the split reads them.
 */
using Cocos2D;

public class PlatformDescriptor : VisualDescriptor
{
    /// <summary>
    /// Cap widths in the untrimmed image, scaled by the caller before initWithDic stores them.
    /// </summary>
    protected float _leftWidth;
    protected float _rightWidth;

    /// <summary>
    /// The platform's own terminator, kept apart from the tower's terminator.
    /// </summary>
    protected VisualDescriptor _terminatorDesc;

    /* Accessor methods for C++ padlet accessor*/
    public VisualDescriptor TerminatorDesc
    {
        get
        {
            return terminatorDesc();
        }
        set
        {
            setTerminatorDesc(value);
        }
    }
    public VisualDescriptor terminatorDesc()
    {
        return _terminatorDesc;
    }
    public void setTerminatorDesc(VisualDescriptor terminatorDesc)
    {
        _terminatorDesc = terminatorDesc;
    }
    /* End C++ Accessor */

    public void splitAreaImageIntoSpriteFrames()
    {
        // The full image must already be cached under the image name plus ".png".
        CCSpriteFrame spriteFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(
            NSString.stringWithFormat("%@.png", _imgName));
        CCTexture2D artUnit = spriteFrame.Texture;
        CGPoint origin = new CGPoint(spriteFrame.Rect.origin.x, spriteFrame.Rect.origin.y);
        CGSize size = new CGSize(spriteFrame.Rect.size.width, spriteFrame.Rect.size.height);

        // Example: original width 100 and trimmed width 90 give widthDiff 10, and with x offset 0,
        // xPadding is 5.
        float widthDiff = spriteFrame.OriginalSizeInPixels.width - size.width;
        float xPadding = widthDiff / 2.0f + spriteFrame.OffsetInPixels.x;
        
        float pointX = origin.x;
        // The left rect drops xPadding pixels: with a cap of 20 it is 15 wide, but it still
        // reports an original width of 20.
        float w = _leftWidth - xPadding;
        CCSpriteFrame left = (CCSpriteFrame) CCSpriteFrame.frameWithTexture(artUnit, new CGRect(pointX, origin.y, w, 
            size.height), false, new CGPoint(xPadding/2.0f, spriteFrame.OffsetInPixels.y), new CGSize(_leftWidth, spriteFrame.OriginalSizeInPixels.height));
        string leftIdentifier = NSString.stringWithFormat("%@%@", _imgName, "_left.png");

        CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFrame(left, leftIdentifier);

        pointX += w;
        // Example: trimmed width 90, left 20, right 20 and widthDiff 10 give a center of 60. Left
        // and right widths too large for the image make this negative.
        w = size.width - _leftWidth - _rightWidth + widthDiff;
        // The center frame reports its original size as its own width, so it has no padding and no
        // x offset.
        CCSpriteFrame center = (CCSpriteFrame) CCSpriteFrame.frameWithTexture(artUnit, new CGRect(pointX, origin.y, w, 
            size.height), false, new CGPoint(0f, spriteFrame.OffsetInPixels.y), new CGSize(w , spriteFrame.OriginalSizeInPixels.height));
        string centerIdentifier = NSString.stringWithFormat("%@%@", _imgName, "_center.png");

        CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFrame(center, centerIdentifier);

        // Right slice example: 10 - 5 = 5 trimmed pixels on the right, so a cap of 20 gives a
        // 15-wide rect. The rects 15 + 60 + 15 add up to the trimmed width of 90.
        float adjustedRightWidthDiff = widthDiff - xPadding;
        pointX += w;
        w = _rightWidth - adjustedRightWidthDiff;
        CCSpriteFrame right = (CCSpriteFrame) CCSpriteFrame.frameWithTexture(artUnit, new CGRect(pointX, origin.y, w, 
            size.height), false, new CGPoint(-adjustedRightWidthDiff / 2.0f, spriteFrame.OffsetInPixels.y), new CGSize(_rightWidth,  spriteFrame.OriginalSizeInPixels.height));
        string rightIdentifier = NSString.stringWithFormat("%@%@", _imgName, "_right.png");

        CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFrame(right, rightIdentifier);
    }

    public virtual object initWithDic(NSDictionary dic, float leftWidth, float rightWidth, VisualDescriptor tDesc)
    {
        // Widths and terminator are set and the split runs only when base init succeeds; otherwise
        // this is returned without frames.
        if (base.initFromDic(dic) != null)
        {
            _leftWidth = leftWidth;
            _rightWidth = rightWidth;
            this.TerminatorDesc = tDesc;
            splitAreaImageIntoSpriteFrames();
        }
        return this;
    }
}
