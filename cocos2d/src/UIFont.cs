/*
 * Loads sprite fonts through the content manager and wraps them for measuring text. GetFont builds
 * a cache key from the name and the rounded size and loads each font only once. It applies any
 * registered spacing overrides and falls back to a debug font when loading fails. The font, and
 * whether it is the fallback, are cached under that key. fontWithName and MeasureString go through
 * GetFont, and FontExists reports false for names that resolved to the fallback.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// A class that wraps XNA iPhone objects
/// </summary>
public class UIFont : NSObject
{
    // keep cache of loaded fonts
    // why we need to keep the cache: even if we store the strings in the dictionary used for measurements, there's no RemoveFont in XNA.
    static Dictionary<string, SpriteFont> fontCache = new Dictionary<string, SpriteFont>();
    /// <summary>
    /// Keyed like fontCache; records whether the cached font is the fallback.
    /// </summary>
    static Dictionary<string, bool> fontIsDebugFont = new Dictionary<string, bool>();

    /// <summary>
    /// These override tables are keyed by the name as passed in, including any .ttf extension, not
    /// by the cache key.
    /// </summary>
    public static readonly Dictionary<string, Func<int, int>> __FontLineSpacingOverride = new Dictionary<string, Func<int, int>>();
    public static readonly Dictionary<string, Func<float, float>> __FontCharacterSpacingOverride = new Dictionary<string, Func<float, float>>();
    public static readonly Dictionary<string, Func<float, float>> __FontVerticalOffset = new Dictionary<string, Func<float, float>>();
    public static Func<string, float, string> FontFileNameOverride = null;

    private SpriteFont sprite = null;
    internal string name = null;
    internal float size = 0;
    internal float hack_y_offs = 0;

    public SpriteFont _SpriteFont
    {
        get { return sprite; }
    }

    /// <summary>
    /// Check if font with a given name exists
    /// </summary>
    private static bool FontExists(String name, float size)
    {
        string modName = name.Replace(".ttf", "").Replace(".TTF", "");
        if (size > 0)
        {
            modName = modName + (int)Math.Round(size) + "pt";
        }

        if (!fontCache.ContainsKey(modName))
        {
            GetFont(name, size);
        }

        if (!fontCache.ContainsKey(modName))
        {
            return false;
        }
        return !fontIsDebugFont[modName];
    }

    private static SpriteFont GetFont(string name,float size)
    {
        // Key example: "Arial.ttf" at 12.4 becomes "Arial12pt". Math.Round rounds halves to even,
        // so 12.5 also gives "Arial12pt". A size of 0 or less gives just "Arial".
        string modName = name.Replace(".ttf", "").Replace(".TTF", "");
        if (size > 0)
        {
            modName = modName + (int)Math.Round(size) + "pt";
        }
        if (fontCache.ContainsKey(modName)) {
        	return fontCache[modName];
        }


        SpriteFont retval = null;
		bool debugFont = false;

		try {

            string actualFontName = modName;
            if (FontFileNameOverride != null) {
                actualFontName = FontFileNameOverride(name, size);
            }

            // FontFileNameOverride, when set, chooses the asset name from the unmodified name and
            // size. The result is still cached under the computed key.
            retval = XNAGlue.contentManager.Load<SpriteFont>(actualFontName + ".tkfnt");
            retval.DefaultCharacter = '*';
            
            if (__FontLineSpacingOverride.ContainsKey(name)) {
                retval.LineSpacing = __FontLineSpacingOverride[name](retval.LineSpacing);
            }
            if (__FontCharacterSpacingOverride.ContainsKey(name)) {
                retval.Spacing = __FontCharacterSpacingOverride[name](retval.Spacing);
            }
 		} catch (Exception) {
			// Any failure, including one thrown by an override delegate, caches the debug font
			// under this key, so the real font is not tried again.
			retval = XNAGlue.contentManager.Load<SpriteFont>("DebugFont.tkfnt");
			debugFont = true;
        }
        
		fontCache[modName] = retval;
		fontIsDebugFont[modName] = debugFont;
        
        return retval;
    }

    public static CGSize MeasureString(string text, String fontName, float fontSize)
    {
        SpriteFont font = GetFont(fontName, fontSize);
        var ret = new CGSize(font.MeasureString(text));
        return ret;
    }

    public static UIFont fontWithName(String name, float size) {

        SpriteFont sf = GetFont(name, size);
        UIFont ret = new UIFont();
        ret.sprite = sf;
        ret.name = name;
        ret.size = size;

        if (__FontVerticalOffset.ContainsKey(name)) {
            // Computed from the line spacing after any line spacing override has been applied.
            ret.hack_y_offs = __FontVerticalOffset[name](sf.LineSpacing);
        }

        return ret;
    }

    public CGSize sizeWithText(string text)
    {
        CGSize measure = new CGSize(sprite.MeasureString(text));
        return measure;
    }
}

public static class UIFontExtensions {
    public static CGSize sizeWithFont(this string text, UIFont font) {
        return font.sizeWithText(text);
    }
}
