public enum UITextAlignment
{
    /// <summary>
    /// Left is zero, so uninitialized alignment values lay text out left-aligned.
    /// </summary>
    UITextAlignmentLeft = 0,
    UITextAlignmentCenter = 1,
    UITextAlignmentRight = 2,
}
