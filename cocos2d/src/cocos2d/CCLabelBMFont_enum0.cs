/*
 * Holds one constant, kCCBMFontMaxChars, whose value is 2048.
 */
using Microsoft.Xna.Framework;

namespace Cocos2D
{
    public enum CCLabelBMFont_enum0
    {
        kCCBMFontMaxChars = 2048,
    };
}
