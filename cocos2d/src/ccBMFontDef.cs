/// <summary>
/// Bitmap-font glyph metrics: character id, source rectangle, drawing offsets and horizontal
/// advance.
/// </summary>
public struct ccBMFontDef
{
    public uint charID;
    public CGRect rect;
    public int xOffset;
    public int yOffset;
    public int xAdvance;
}
