/// <summary>
/// Stores and reads back bool, int and object values by string key, with a presence check.
/// </summary>
public interface NSCoder
{
    void encodeBool(bool value, string name);
    void encodeInt(int value, string name);
    void encodeObject(object value, string name);
    bool containsValueForKey(string name);
    bool decodeBoolForKey(string name);
    int decodeIntForKey(string name);
    object decodeObjectForKey(string name);
}
