/*
 * Shows a floating "+value" label that fades in, rises and fades out, then removes its own node.
 * Before animating, it measures where the label and its rise would land, and if they fall partly
 * off screen it first slides the label back inside. The three factory overloads differ only in
 * where the position and size come from.
 */
using System;
using cocos2d;

public class ScoreTip : CCNode
{
    // convenience constructor
    public static Object scoreTipWithValue(int value, CCNode n)
    {
        // Places the tip above the node, using the node's position and content size.
        return scoreTipWithValue(value, n.Position, n.ContentSize);
    }

    public static Object scoreTipWithValue(int value, CGPoint position)
    {
        // A zero size puts the label just 5 units above position.
        return ((ScoreTip)(new ScoreTip().initWithValue(value, position, CGSize.Zero))).autorelease();
    }

    public static Object scoreTipWithValue(int value, CGPoint position, CGSize contentSize)
    {
        return ((ScoreTip)(new ScoreTip().initWithValue(value, position, contentSize))).autorelease();
    }

    public virtual object initWithValue(int value, CGPoint position, CGSize contentSize)
    {
        if (this.init() != null)
        {
            // Distance the label rises during the fade-out, scaled by IPTL.
            float shiftY = (80.0f * @global.IPTL());
            float fadeInTime = 0.5f;
            float fadeOutTime = 1.5f;
            string fontName = ResourceManager.sharedResourceManager().CustomBundle.processResourceName("PopupFont", "fnt");
            CCLabelBMFont tip = (CCLabelBMFont)CCLabelBMFont.labelWithString(NSString.stringWithFormat("+%d", value), fontName);
            ((CCNode)(tip)).Position = new CGPoint(position.x, position.y + contentSize.height / 2.0f + 5);
            tip.Opacity = 0;
            CGSize winSize = Utils.winSize();
            float width = ((CCNode)(tip)).ContentSize.width;
            // The height includes the rise, so the clamp below keeps the label on screen at the
            // top of its travel.
            float height = ((CCNode)(tip)).ContentSize.height + (shiftY);
            // Bottom-left corner of the label, derived from its anchor point and size.
            float x = ((CCNode)(tip)).Position.x - ((CCNode)(tip)).AnchorPoint.x * (((CCNode)(tip)).ContentSize.width);
            float y = ((CCNode)(tip)).Position.y - ((CCNode)(tip)).AnchorPoint.y * (((CCNode)(tip)).ContentSize.height);
            // Example: with a 480-wide screen and a 60-wide label at x = -10, correctedX is 0 and
            // the correction is (10, 0).
            float correctedX = StdC.clampf(x, 0.0f, winSize.width - width);
            float correctedY = StdC.clampf(y, 0.0f, winSize.height - height);
            CGPoint correction = new CGPoint(correctedX - x, correctedY - y);
            if (correction.x != 0 || correction.y != 0)
            {
                CCActionInterval fadeIn2 = CCFadeIn.actionWithDuration(fadeInTime);
                // The slide back on screen takes half the fade-in time, 0.25 s, and the rise
                // happens only during the 1.5 s fade-out.
                Object moveIn = CCMoveBy.actionWithDuration(fadeIn2.Duration * 0.5f, correction);
                CCActionInterval fadeOut2 = CCFadeOut.actionWithDuration(fadeOutTime);
                Object shiftUp = CCMoveBy.actionWithDuration(fadeOut2.Duration, new CGPoint(0, (shiftY)));
                ((CCNode)(tip)).runAction((CCAction)CCSequence.actionOne(CCSpawn.actionOne(fadeIn2, (CCActionInterval)moveIn), CCSpawn.actionOne(fadeOut2, (CCActionInterval)shiftUp)));
            }
            else
            {
                CCActionInterval fadeIn = CCFadeIn.actionWithDuration(fadeInTime);
                CCActionInterval fadeOut = CCFadeOut.actionWithDuration(fadeOutTime);
                CCActionInterval sequence = (CCActionInterval)CCSequence.actionOne(fadeIn, fadeOut);
                // Without a correction, the rise spans the whole 2 s of fade-in and fade-out.
                Object shiftUp = CCMoveBy.actionWithDuration(sequence.Duration, new CGPoint(0, (shiftY)));
                ((CCNode)(tip)).runAction((CCAction)CCSpawn.actionOne(sequence, (CCActionInterval)shiftUp));
            }
            base.addChild(tip, (int)@global.Z_TOPMOST);
            // The ScoreTip node removes itself after fadeInTime + fadeOutTime, 2 s, by which point
            // both animation paths have ended.
            base.runAction((CCAction)CCSequence.actionOne(CCDelayTime.actionWithDuration(fadeInTime + fadeOutTime), RemoveFromParentAction.action()));
        }
        return this;
    }

}
