/// <summary>
/// Extends UIViewController with only a protected integer autorotation field.
/// </summary>
public class RootViewController : UIViewController
{
	// MARK:members

	protected int _autorotation;
}
