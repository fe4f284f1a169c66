/*
 * The iOS-style application delegate. On launch it creates the window and sets up the cocos2d
 * director with its GL view. It then starts services and the menus. Lifecycle callbacks pause,
 * resume, save or shut down the director and the savegame. The Android-style back button is routed
 * to BackCallbackManager.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Phone.Controls;
using SharpDX.Toolkit;


public partial class GameIOSAppDelegate : NSObject, UIApplicationDelegate
{
    /// <summary>
    /// Prefix that ConstructDLC looks for in the SessionID launch parameter.
    /// </summary>
    const string rehydrate_token = "rehydrate";

	protected UIWindow window_;
	protected RootViewController viewController_;

	public UIWindow Window {
		get {
			return window();
		}
		set {
			setWindow(value);
		}
	}
	public UIWindow window()
	{
		return window_;
	}

	public void setWindow(UIWindow  window_)
	{
		this.window_ =  window_;
	}

	public RootViewController ViewController {
		get {
			return viewController();
		}
		set {
			setViewController(value);
		}
	}
	public RootViewController viewController()
	{
		return viewController_;
	}

	public void setViewController(RootViewController  viewController_)
	{
		this.viewController_ =  viewController_;
	}

	// implement methods from UIApplicationDelegate
	public void removeStartupFlicker()
	{
		@global.CC_ENABLE_DEFAULT_GL_STATES();
	}

	public static void uncaughtExceptionHandler(Exception exception)
	{
		FlurryAPI.logError("Uncaught","",exception);
	}

	public bool application(UIApplication application, NSDictionary launchOptions)
	{
		// Create a full-screen window
        window_ = new UIWindow().initWithFrame(UIScreen.mainScreen().bounds());

		// Prefers the display-link director and falls back to the default type if it cannot be
		// set.
		if (!CCDirector.setDirectorType(ccDirectorType.kCCDirectorTypeDisplayLink))
		{
			CCDirector.setDirectorType(ccDirectorType.kCCDirectorTypeDefault);
		}

		var director = CCDirector.sharedDirector();

		// RGB565 GL view sized to the full window, with multi-touch enabled.
		var glView = EAGLView.viewWithFrame(window_.bounds(), "kEAGLColorFormatRGB565", 0, false);
		glView.setMultipleTouchEnabled(true);
		
		director.setOpenGLView(glView);
		
		if(Utils.isRetinaDisplay())
		{
			director.setContentScaleFactor(2);
		}
		
		// A frame interval of 1/60 s, which is 60 frames per second.
		director.setAnimationInterval(0.016666666666666666);
		
		director.NotificationNode = (CCNode)CCScene.node();
		// The notification node belongs to no scene, so it is entered by hand to make its children
		// run.
		director.NotificationNode.onEnter();
		
		Postman.setSandBox(false);
		Postman.setLaunchOptions(launchOptions);
		Postman.setShowBadge(true);
        
		Utils.initResourceManager();
		
		GlobalVariables.sharedGlobalVariables().readConfiguration();
		
		Savegame.sharedSavegame().setIsInit(false);
        NSUserDefaults.standardUserDefaults().removeObjectForKey("LevelBeforeStore");
		
		removeStartupFlicker();
				
		NSObject.NSSetUncaughtExceptionHandler(uncaughtExceptionHandler);
		 
		Manager.sharedManager().MenuManager.startMenus();

        //init transaction manager to send the transaction to the delegate
		TransactionManager.sharedTransactionManager();

		TestFlight.takeOff("YOUR_TESTFLIGHT_TEAM_TOKEN");

		UIApplication.sharedApplication().registerForRemoteNotificationTypes(UIRemoteNotificationType.None);
		
		// Keeps the device from dimming or sleeping during play.
		UIApplication.sharedApplication().setIdleTimerDisabled(true);
			
		return true;
	}

	public void applicationDidReceiveRemoteNotification(UIApplication application, NSDictionary userInfo)
	{
		Postman.didReceiveRemoteNotification(userInfo);
	}

	public void applicationDidFailToRegisterForRemoteNotificationsWithError(UIApplication application, NSError error)
	{
	}	

	public void applicationDidRegisterForRemoteNotificationsWithDeviceToken(UIApplication application, NSData deviceToken)
	{
		Postman.setRemoteNotificationToken(deviceToken);
	}

	public void applicationWillResignActive(UIApplication application)
	{
		GameLayer gameLayer = Manager.sharedManager().GameLayer;
		// Shows the pause screen only during play, when pausing is allowed and time is not already
		// paused. The manager is terminated and the director paused in every case.
		if (gameLayer != null && gameLayer.GameHud != null && gameLayer.canPauseGame() && gameLayer.isPlayMode() && !gameLayer.PauseSystem.IsTimePaused)
		{
			gameLayer.GameHud.pauseGame();
		}
		Manager.terminateManager();
		CCDirector.sharedDirector().pause();
	}

	public void applicationDidBecomeActive(UIApplication application)
	{
		Utils.notifyCheckForPurchase();
		FlurryAPI.startSession(@global.FLURRY_API_KEY);
		Postman.dismissBoard();
        CCDirector.sharedDirector().resume();
		// Background music resumes only when the user is not playing music from outside the game.
		if (!Utils.isPlayingExternalMusic())
		{
			// must be done here, when the app reload from background, the music must restart
			SimpleAudioEngine.sharedEngine().resumeBackgroundMusic();
		}
	}

	public void applicationDidReceiveMemoryWarning(UIApplication application)
	{
		CCDirector.sharedDirector().purgeCachedData();
	}

	public void applicationDidEnterBackground(UIApplication application)
	{
        // Progress is written before animation stops.
        Savegame.sharedSavegame().writeSavegameInfo();

        CCDirector.sharedDirector().stopAnimation();
	}

	public void applicationWillEnterForeground(UIApplication application)
	{
		CCDirector.sharedDirector().startAnimation();
	}

	public void applicationWillTerminate(UIApplication application)
	{
		// Saves first, then tears down the manager, the GL view, the controller and the window.
		// director.end comes last.
		Savegame.sharedSavegame().writeSavegameInfo();
		
		Manager.terminateManager();
		var director = CCDirector.sharedDirector();
		director.openGLView().removeFromSuperview();
        viewController_.release();
        window_.release();
		
		director.end();
	}

	public void applicationSignificantTimeChange(UIApplication application)
	{
		// 'timestep' should not accumulate unrealistic values after a device time change
		CCDirector.sharedDirector().setNextDeltaTimeZero(true);
	}

	public override void dealloc()
	{
		CCDirector.sharedDirector().release();
		window_.release();
		
		base.dealloc();
	}


	#region Overriden methods for Back Button

	// Handle back button
	public void applicationBackButton(UIApplication application)
	{
		// Back presses are ignored while a screen transition is running.
		if( CCDirector.sharedDirector().RunningScene is ScreenTransition)
			return;
		
		BackCallbackManager.sharedManager().performCallback();
	}
	

	#endregion
}
