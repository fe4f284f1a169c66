/*
 * Hosts the game on the page's drawing surface and starts the platform sign-in alongside it. It
 * also passes back-key presses and the upside-down portrait orientation to the game layer.
 */
using Microsoft.Phone.Controls;
using ZaldaVo;
using System.Windows.Controls;
using System;
using System.Windows;

namespace SharpDXApp
{
    public partial class MainPage : PhoneApplicationPage
    {
        private Cocos2DGame game;

        public static bool ExitOnBackKeyPress = false;

        public MainPage()
        {
            InitializeComponent();

            Loaded += (o, e) => { Microsoft.Phone.Shell.SystemTray.IsVisible = false; };

            // Sign-in runs asynchronously; its completion stores the error code and a done flag on
            // GKLocalPlayer for the game to read.
            Windows.Foundation.IAsyncAction task = GKLocalPlayer.localPlayer().TriggerSigninAsync().AsAsyncAction();
            task.Completed = new Windows.Foundation.AsyncActionCompletedHandler((e, r) => {
                GKLocalPlayer._SignInErrorCode = e.ErrorCode;
                GKLocalPlayer._DidSignInComplete = true;
            });

            XNAGlue.UIDispatcher = Dispatcher;
            // Set the window bounds in pixel and create the Starter object.
            XNAGlue.SetWindow(DrawingSurface);

            game = new ZaldaVoGame();
            game.Run(DrawingSurface);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // The key press is cancelled unless ExitOnBackKeyPress is set, and also whenever more
            // than one back callback is registered. Either way, the app delegate receives
            // applicationBackButton on the game's main thread if it responds to it.
            if (!ExitOnBackKeyPress) e.Cancel = true;
            if (BackCallbackManager.sharedManager().callbackCount() > 1)
                e.Cancel = true;

            XnaTaskQueue.RunOnMainThread(() => {
                SEL sel = new SEL("applicationBackButton");
                if (game.AppDelegate.respondsToSelector(sel))
                {
                    game.AppDelegate.performSelector(sel, UIApplication.sharedApplication());
                } 
            });
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Store whether the page is turned upside down in portrait.
        /// </summary>
        protected override void OnOrientationChanged(Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
            // Records for XNAGlue whether the page is in upside-down portrait.
            XNAGlue.hackPortrait180 = (e.Orientation == PageOrientation.PortraitDown);
        }
    }
}
