public enum UILineBreakMode
{
    /// <summary>
    /// Only word wrap is defined; zero makes it the default value.
    /// </summary>
    UILineBreakModeWordWrap = 0,
}
