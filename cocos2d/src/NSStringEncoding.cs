/// <summary>
/// Single string encoding member, UTF-8, with value 0.
/// </summary>
public enum NSStringEncoding
{
    NSUTF8StringEncoding = 0,
}
