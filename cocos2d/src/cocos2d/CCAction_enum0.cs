/*
 * Defines one action tag constant, kCCActionTagInvalid, with value -1.
 */
using Microsoft.Xna.Framework;

namespace Cocos2D
{
    public enum CCAction_enum0
    {
        kCCActionTagInvalid		= -1,
    }

}
