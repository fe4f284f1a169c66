/// <summary>
/// Horizontal alignment of the lines of a CCLabelBMFontMultiline.
/// </summary>
public enum CCLabelBMFontMultilineAlignment
{
    LeftAlignment = 0,
    CenterAlignment,
    RightAlignment,
}
