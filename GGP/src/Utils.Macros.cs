/// <summary>
/// The @global macros that CCTable calls through Utils.
/// </summary>
public partial class Utils
{
    public static int ABS(int a) { return @global.ABS(a); }
    public static float ABS(float a) { return @global.ABS(a); }
    /// <summary>
    /// The value to clamp comes first, then min and max.
    /// </summary>
    public static int CLAMP(int x, int min, int max) { return @global.CLAMP(x, min, max); }
    public static float CLAMP(float x, float min, float max) { return @global.CLAMP(x, min, max); }
    public static float MAX(float a, float b) { return @global.MAX(a, b); }
    public static float LERP(float start, float end, float factor) { return @global.LERP(start, end, factor); }
    public static CGSize ccsz(float width, float height) { return @global.ccsz(width, height); }
    public static float IPTL() { return @global.IPTL(); }
}
