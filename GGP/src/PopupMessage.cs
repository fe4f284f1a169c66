/*
 * Static shortcut that passes a message to the shared PopupMessageQueue.
 */
using cocos2d;

public class PopupMessage : NSObject
{
    public static void messageWithParent(CCNode parent, string text)
    {
        PopupMessageQueue.@global().showMessageWithParent(parent, text);
    }

}
