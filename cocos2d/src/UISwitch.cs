/// <summary>
/// A class that wraps XNA iPhone objects
/// </summary>
public class UISwitch : NSObject
{
}
