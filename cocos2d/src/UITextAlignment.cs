public enum UITextAlignment
{
    /// <summary>
    /// Left is zero, so uninitialized alignment values lay text out left-aligned.
    /// </summary>
    UITextAlignmentLeft = 0,
    UITextAlignmentCenter = 1,
    UITextAlignmentRight = 2,
    // Other spellings the callers use, celLeft included.
    Left = 0,
    Center = 1,
    Right = 2,
    kUITextAlignmentCenter = 1,
    kCCTextAlignmentRight = 2,
    celLeft = 0,
}
