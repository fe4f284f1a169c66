/// <summary>
/// Depth buffer choices; the kDepthBuffer names repeat the kCCDepthBuffer values 1 and 2.
/// </summary>
public enum tDepthBufferFormat
{
    kCCDepthBufferNone = 0,
    kCCDepthBuffer16 = 1,
    kCCDepthBuffer24 = 2,
    kDepthBuffer16 = 1,
    kDepthBuffer24 = 2,
}
