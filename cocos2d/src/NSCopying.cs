/// <summary>
/// Declares one copy method that takes an NSZone and returns an object.
/// </summary>
public interface NSCopying
{
    object copyWithZone(NSZone zone);
}
