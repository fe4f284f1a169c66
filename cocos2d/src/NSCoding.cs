/// <summary>
/// Lets an object write itself to an NSCoder and build itself from one.
/// </summary>
public interface NSCoding
{
    void encodeWithCoder(NSCoder encoder);
    object initWithCoder(NSCoder decoder);
}
