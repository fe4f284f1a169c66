/// <summary>
/// Data-reading flags; each member is a distinct power of two, so they combine with bitwise OR.
/// </summary>
[System.FlagsAttribute]
public enum NSDataReadingOptions
{
    NSDataReadingMappedIfSafe = 1,
    NSDataReadingUncached = 2,
    NSDataReadingCoordinated = 4,
    NSDataReadingMappedAlways = 8,
}
