/// <summary>
/// Search options with literal as 0 and numeric as 1; not marked as flags.
/// </summary>
public enum NSSearchOptions
{
    NSLiteralSearch = 0,
    NSNumericSearch = 1,
}
