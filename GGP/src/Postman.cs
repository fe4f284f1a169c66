/// <summary>
/// Static methods taking sandbox, launch-option, badge, remote-notification, delegate and token
/// inputs; each returns without acting, and showUrgentBoard always reports false.
/// </summary>
public class Postman
{
    internal static void setSandBox(bool p)
    {
    }

    internal static void setLaunchOptions(NSDictionary launchOptions)
    {
    }

    internal static void setShowBadge(bool p)
    {
    }

    internal static void didReceiveRemoteNotification(NSDictionary userInfo)
    {
    }

    internal static void startWithDelegate(PostmanDelegate @delegate)
    {
    }

    internal static void setRemoteNotificationToken(NSData deviceToken)
    {
    }

    internal static void dismissBoard()
    {
    }

    internal static bool showUrgentBoard()
    {
        return false;
    }
}
