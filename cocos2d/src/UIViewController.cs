/// <summary>
/// A class that wraps XNA iPhone objects
/// </summary>
public class UIViewController : NSObject
{
    /// <summary>
    /// Left null by this class; whoever builds the controller assigns the view it owns.
    /// </summary>
    public UIView view;
}

/// <summary>
/// A class that wraps XNA iPhone objects
/// </summary>
public class UINavigationController : NSObject
{
}
