/*
 * Shows short text messages one at a time over a parent node. A message that arrives while another
 * is animating is wrapped in a MessageEntry and queued. When the running label finishes,
 * nextMessage clears busy and starts the oldest queued entry. disable drops the queue and ignores
 * new messages until enable is called.
 */
using System;
using cocos2d;
using Microsoft.Phone.Info;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using Microsoft.Devices.Sensors;

public class PopupMessageQueue : NSObject
{
    /// <summary>
    /// Lazily creates the single instance under a lock; alloc takes the same lock again, which
    /// works because C# locks are re-entrant.
    /// </summary>
    public static PopupMessageQueue @global()
    {
        lock (typeof(PopupMessageQueue))
        {
            // to assure the creation of global var
            if (_global == null)
            {
                alloc();
            }
            return _global;
        }
    }

    protected NSMutableArray queue;
    /// <summary>
    /// True from the start of a message until its nextMessage callback, and decides between running
    /// a message now and queueing it.
    /// </summary>
    protected bool busy;
    protected bool enabled;

    private static PopupMessageQueue _global;
    public static Object alloc()
    {
        lock (typeof(PopupMessageQueue))
        {
            if (_global == null)
            {
                _global = (PopupMessageQueue)((PopupMessageQueue)new PopupMessageQueue().init()).retain();
            }

            return _global;
        }
    }

    public override void dealloc()
    {
        ((NSMutableArray)(queue)).release();
        base.dealloc();
    }

    public override object init()
    {
        if (base.init() != null)
        {
            queue = ((NSMutableArray)(NSMutableArray.arrayWithCapacity(10))).retain();
            busy = false;
            enabled = true;
        }
        return this;
    }

    /// <summary>
    /// Acts only when disabled, and re-enabling also clears busy so the next message runs at once.
    /// </summary>
    public void enable()
    {
        if (!enabled)
        {
            enabled = true;
            busy = false;
        }
    }

    /// <summary>
    /// A label already on screen still finishes and calls nextMessage, which then finds the queue
    /// empty.
    /// </summary>
    public void disable()
    {
        enabled = false;
        busy = false;
        queue.removeAllObjects();
    }

    /// <summary>
    /// Centers a label that grows from scale 0.1 to 2.0 over 1 s while it fades in for 0.5 s and
    /// out for 0.5 s. After the fade sequence's 1 s it removes itself and triggers nextMessage.
    /// </summary>
    public void runMessageWithParent(CCNode parent, string text)
    {
        busy = true;
        CGSize winSize = Utils.winSize();
        // The font size scales with the device factor from IPTL.
        var l = CCLabelTTF.labelWithString(text, "cooperblackstd.ttf", 30.0f * (global::@global.IPTL()));
        ((CCSprite)l).texture().setAntiAliasTexParameters();
        ((CCNode)(l)).Position = new CGPoint(winSize.width * 0.5f, winSize.height * 0.5f);
        ((CCSprite)l).Opacity = 0;
        ((CCNode)(l)).Scale = 0.1f;
        CCActionInterval sequence = (CCActionInterval)CCSequence.actionOne(CCFadeIn.actionWithDuration(0.5f), CCFadeOut.actionWithDuration(0.5f));
        CCActionInterval scale = (CCActionInterval)CCScaleTo.actionWithDuration(1.0f, 2.0f);
        ((CCNode)(l)).runAction((CCAction)sequence);
        ((CCNode)(l)).runAction((CCAction)scale);
        parent.addChild(l, (int)global::@global.Z_TOPMOST);
        ((CCNode)(l)).runAction((CCAction)CCSequence.actions(CCDelayTime.actionWithDuration(((CCFiniteTimeAction)sequence).Duration), RemoveFromParentAction.action(), CCCallFunc.actionWithTarget(this, new SEL("nextMessage")), null));
    }

    /// <summary>
    /// Starts the oldest queued message, reading the entry before removing it from the front of the
    /// queue.
    /// </summary>
    public void nextMessage()
    {
        busy = false;
        if (((NSArray<object>)queue).count() > 0)
        {
            MessageEntry m = (MessageEntry)((NSArray<object>)queue).objectAtIndex(0);
            this.runMessageWithParent(m.Parent, m.Text);
            queue.removeObjectAtIndex(0);
        }
    }

    /// <summary>
    /// Messages sent while disabled are dropped rather than queued.
    /// </summary>
    public void showMessageWithParent(CCNode parent, string text)
    {
        if (!enabled)
        {
            return;
        }
        if (busy)
        {
            queue.addObject(MessageEntry.messageWithParent(parent, text));
        }
        else
        {
            this.runMessageWithParent(parent, text);
        }
    }
}
