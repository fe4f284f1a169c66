/*
 * Exposes one shared screen whose bounds come from XNAGlue.ScreenSize on each call and whose scale
 * is always 1.
 */
using Microsoft.Xna.Framework;

/// <summary>
/// A class that wraps XNA iPhone objects
/// </summary>
public class UIScreen : NSObject {
    private UIScreen() {
    }

    private static UIScreen _mainScreen = new UIScreen();
    
    public CGSize Bounds { get { return bounds(); } }

    public CGSize bounds()
    {
        return XNAGlue.ScreenSize;
    }

    public float scale()
    {
        return 1;
    }

    public static UIScreen mainScreen()
    {
        return _mainScreen;
    }
}
