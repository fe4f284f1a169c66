/// <summary>
/// Holds a single number-formatter style, decimal, with value 0.
/// </summary>
public enum NSNumberFormatterStyle
{
    NSNumberFormatterDecimalStyle = 0,
}
