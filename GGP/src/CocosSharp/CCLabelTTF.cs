/*
 * Adds static factories to CCLabelTTF that mirror the three initWithString overloads. Each builds
 * a new label, runs the matching initializer with the given text, font, size and optional layout,
 * and casts the result back to CCLabelTTF.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CocosSharp;

namespace CocosSharp
{
    public class CCLabelTTF : CCLabel
    {
        public static CCLabelTTF labelWithString(string text,string fontName, float fontSize)
        {
            return (CCLabelTTF)new CCLabelTTF().initWithString(text, fontName, fontSize);
        }

        public static CCLabelTTF labelWithString(string text, CGSize dimensions, UITextAlignment alignment,
                                                 string fontName, float fontSize)
        {
            return (CCLabelTTF)new CCLabelTTF().initWithString(text, dimensions, alignment,
                                                   fontName, fontSize);
        }

        /// <summary>
        /// Same as the previous overload, plus an explicit line-break mode.
        /// </summary>
        public static CCLabelTTF labelWithString(string text, CGSize dimensions, UITextAlignment alignment, UILineBreakMode lineBreakMode,
                                                 string fontName, float fontSize)
        {
            return (CCLabelTTF)new CCLabelTTF().initWithString(text, dimensions, alignment, lineBreakMode,
                                                   fontName, fontSize);
        }
    }
}
