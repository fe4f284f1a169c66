/*
 * Splits one packed sprite frame into a left, a center and a right frame and adds them to the
 * shared sprite frame cache under the image name with "_left.png", "_center.png" or "_right.png"
 * appended. initWithDic reads the base visual fields first, then stores the cap widths, and only
 * then runs the split, because the split reads those widths. The center slice always has the fixed
 * global MIDDLE_AREA_WIDTH, whatever the image size.
 */
using Cocos2D;

public class AreaDescriptor : VisualDescriptor
{
    /// <summary>
    /// Cap widths in the untrimmed image, already scaled by the caller; set only by initWithDic,
    /// just before the split.
    /// </summary>
    protected float _leftWidth;
    protected float _rightWidth;

    public void splitAreaImageIntoSpriteFrames()
    {
        // The whole image must already be in the shared cache under the image name plus ".png";
        // the split reads its texture, trimmed rect and offsets.
        CCSpriteFrame spriteFrame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(NSString.stringWithFormat("%@.png", _imgName));
        CCTexture2D artUnit = spriteFrame.Texture;
        CGPoint origin = new CGPoint(spriteFrame.Rect.origin.x, spriteFrame.Rect.origin.y);
        CGSize size = new CGSize(spriteFrame.Rect.size.width, spriteFrame.Rect.size.height);

        // widthDiff counts the pixels trimmed from the original width, and xPadding estimates how
        // many of them sat left of the art. Example: original 100, trimmed 90 and x offset 0 give
        // widthDiff 10 and xPadding 5.
        float widthDiff = spriteFrame.OriginalSizeInPixels.width - size.width;
        float xPadding = widthDiff / 2.0f + spriteFrame.OffsetInPixels.x;
        
        float pointX = origin.x;
        // The left rect starts at the frame's x origin and drops the trimmed left pixels, while
        // its reported original size keeps the full cap width. Example: cap 20 and xPadding 5 give
        // a 15-pixel rect.
        float w = _leftWidth - xPadding;
        CCSpriteFrame left = (CCSpriteFrame) CCSpriteFrame.frameWithTexture(artUnit, new CGRect(pointX, origin.y, w, size.height), false, new CGPoint(xPadding/2.0f, spriteFrame.OffsetInPixels.y), new CGSize(_leftWidth, spriteFrame.OriginalSizeInPixels.height));
        string leftIdentifier = NSString.stringWithFormat("%@%@", _imgName, "_left.png");

        CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFrame(left, leftIdentifier);

        // Each slice starts on the texture where the previous rect ended, so the three rects sit
        // side by side in order.
        pointX += w;
        w = @global.MIDDLE_AREA_WIDTH;
        CCSpriteFrame center = (CCSpriteFrame) CCSpriteFrame.frameWithTexture(artUnit, new CGRect(pointX, origin.y, w, size.height), false, new CGPoint(0, spriteFrame.OffsetInPixels.y), new CGSize(@global.MIDDLE_AREA_WIDTH, spriteFrame.OriginalSizeInPixels.height));
        string centerIdentifier = NSString.stringWithFormat("%@%@", _imgName, "_center.png");

        CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFrame(center, centerIdentifier);

        // The rest of the trimmed pixels are taken to sit on the right. Example: 10 - 5 = 5, so a
        // right cap of 20 gives a 15-pixel rect with x offset -2.5.
        float adjustedRightWidthDiff = widthDiff - xPadding;
        pointX += w;
        w = _rightWidth - adjustedRightWidthDiff;
        CCSpriteFrame right = (CCSpriteFrame) CCSpriteFrame.frameWithTexture(artUnit, new CGRect(pointX, origin.y, w, size.height), false, new CGPoint(-adjustedRightWidthDiff / 2.0f, spriteFrame.OffsetInPixels.y), new CGSize(_rightWidth, spriteFrame.OriginalSizeInPixels.height));
        string rightIdentifier = NSString.stringWithFormat("%@%@", _imgName, "_right.png");

        CCSpriteFrameCache.sharedSpriteFrameCache().addSpriteFrame(right, rightIdentifier);
    }

    public virtual object initWithDic(NSDictionary dic, float leftWidth, float rightWidth)
    {
        // If base init fails, the widths are not stored, no frames are added, and this is still
        // returned.
        if (base.initFromDic(dic) != null)
        {
            _leftWidth = leftWidth;
            _rightWidth = rightWidth;

            splitAreaImageIntoSpriteFrames();
        }
        return this;
    }
}
