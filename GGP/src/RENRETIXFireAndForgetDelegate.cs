using Cocos2D;

/* This delegate can be used if the animation
 * is needed to be removed after the animation
 * has been ended. It is actually a very usefull
 * thing to do, just in case you forget about memory etc
 * If your delegate when created has a retain count of 1,
 * its a good idea to use this delegate, otherwise, use your
 * others !
 */
public class RENRETIXFireAndForgetDelegate : NSObject, RENRETIXAnimationProtocol
{
    public static object @delegate()
    {
        return new RENRETIXFireAndForgetDelegate().init().autorelease();
    }

    public void renretixAnimationEnded(RENRETIXAnimationNode node)
    {
        node.stop();
        node.runAction((CCAction)RemoveFromParentAction.action());
        this.autorelease();
    }
    public void setToNode(RENRETIXAnimationNode node)
    {
        this.retain();
    }
}
