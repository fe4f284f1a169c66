/// <summary>
/// Three-way comparison result where each of -1, 0 and 1 has two names.
/// </summary>
public enum NSComparisonResult
{
    NSOrderedSame = 0,
    NSOrderedAscending = -1,
    NSOrderedDescending = 1,
    OrderedAscending = -1,
    OrderedSame = 0,
    OrderedDescending = 1,
}
