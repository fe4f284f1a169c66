/*
 * Public enum giving node tags one named value, kCCNodeTagInvalid, of -1.
 */
namespace Cocos2D
{
    public enum CCNode_enum0
    {
        kCCNodeTagInvalid = -1,
    }
}
