/*
 * An empty CCNode subclass that adds no members or behaviour of its own.
 */
using cocos2d;

public class WorldNode : CCNode
{
}
