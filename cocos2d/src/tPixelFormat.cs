/// <summary>
/// Pixel formats under several aliases; default equals RGB565 at 0, and RGBA8888 is 1.
/// </summary>
public enum tPixelFormat
{
    kCCPixelFormatRGB565 = 0,
    kCCPixelFormatRGBA8888 = 1,
    kCCPixelFormatDefault = 0,
    kPixelFormatRGB565 = 0,
    kRGB565 = 0,
    kPixelFormatRGBA8888 = 1,
    kRGBA8 = 1,
}
