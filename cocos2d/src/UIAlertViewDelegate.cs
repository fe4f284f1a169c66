/// <summary>
/// Callback contract that receives the alert view and a button index.
/// </summary>
public interface UIAlertViewDelegate
{
    void alertView(UIAlertView alertView, int buttonIndex);
}
