/// <summary>
/// A class that uses XNA to create iPhone objects
/// </summary>
public class UIWindow: UIView
{
    /// <summary>
    /// Always reads false, and assignments are discarded.
    /// </summary>
    public bool hidden
    {
        get
        {
            return false;
        }
        set
        {
        }
    }
    /// <summary>
    /// The argument is a size, not a rectangle; it becomes bounds with its origin at zero, e.g.
    /// 800x480 gives (0,0,800,480).
    /// </summary>
    public UIWindow initWithFrame(CGSize frame)
    {
        this.bounds_ = new CGRect(CGPoint.Zero, frame);
        return this;
    }
    /// <summary>
    /// Views are not tracked, so this does nothing.
    /// </summary>
    public void addSubview(UIView view)
    {
    }

    public void makeKeyAndVisible()
    {

    }
}
