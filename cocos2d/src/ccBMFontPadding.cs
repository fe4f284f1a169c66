/// <summary>
/// Padding on each of the four sides, as integers.
/// </summary>
public struct ccBMFontPadding
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}
