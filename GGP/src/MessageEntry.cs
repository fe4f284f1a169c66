/*
 * Holds a parent node and a text so a popup message can be shown later; PopupMessageQueue stores
 * these while another message is on screen.
 */
using System;
using cocos2d;

public class MessageEntry : NSObject
{
    protected CCNode parent_;
    public CCNode Parent
    {
        get
        {
            return this.parent();
        }
    }

    public CCNode parent()
    {
        return parent_;
    }

    protected string text_;
    public string Text
    {
        get
        {
            return this.text();
        }
    }

    public string text()
    {
        return text_;
    }

    public static Object messageWithParent(CCNode p, string t)
    {
        return ((MessageEntry)(new MessageEntry().initWithParent(p, t))).autorelease();
    }

    public virtual object initWithParent(CCNode p, string t)
    {
        if (base.init() != null)
        {
            // The parent is kept without a retain, while the text is retained here and released in
            // dealloc.
            parent_ = p;
            text_ = (string)(t).retain();
        }
        return this;
    }

    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR(ref text_);
        base.dealloc();
    }
}
