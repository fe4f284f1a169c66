/*
 * Provides one shared application object. It records the status bar orientation, opens URLs in the
 * phone's web browser, and exits through the game stored in a static field.
 */
using System;
using Microsoft.Phone.Tasks;

/// <summary>
/// A class that uses XNA to create iPhone objects
/// </summary>
public class UIApplication : NSObject
{
    private static UIApplication instance = new UIApplication();
    internal static Microsoft.Xna.Framework.Game _game = null;
    internal static UIApplicationDelegate _delegate = null;

    UIInterfaceOrientation statusBarOrientation_;

    public UIApplicationDelegate @delegate()
    {
        return _delegate;
    }

    public UIApplicationDelegate Delegate
    {
        get { return _delegate; }
    }

    public static UIApplication sharedApplication()
    {
        return instance;
    }

    public UIInterfaceOrientation statusBarOrientation
    {
        get
        {
            return statusBarOrientation_;
        }
    }

    public void setStatusBarOrientation(UIInterfaceOrientation deviceOrientation, bool animated = false)
    {
        statusBarOrientation_ = deviceOrientation;
    }
    
    /// <summary>
    /// Casts by numeric value, so each ccDeviceOrientation must have the same number as the
    /// matching UIInterfaceOrientation.
    /// </summary>
    public void setStatusBarOrientation(ccDeviceOrientation deviceOrientation, bool animated = false)
    {
        setStatusBarOrientation((UIInterfaceOrientation)deviceOrientation, animated);
    }


    public void setIdleTimerDisabled(bool disabled)
    {
    }

    /// <summary>
    /// Returns true once the browser task has been shown, without checking the address.
    /// </summary>
    public bool openURL(NSURL nsurl)
    {
        var u = nsurl.url;

        var webBrowserTask = new WebBrowserTask { URL = u };
        webBrowserTask.Show();

        return true;
    }

    internal CGRect statusBarFrame()
    {
        return new CGRect();
    }

    public void exitApplication()
    {
        // _game must be set first; while it is null this call throws.
        _game.Exit();
    }

    public void registerForRemoteNotificationTypes(UIRemoteNotificationType type)
    {
    }
}
