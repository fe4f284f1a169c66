/// <summary>
/// Word wrap under four names, all sharing the value 0.
/// </summary>
public enum UILineBreakMode
{
    UILineBreakModeWordWrap = 0,
    WordWrap = 0,
    kUILineBreakModeWordWrap = 0,
    kCCLineBreakModeWordWrap = 0,
}
