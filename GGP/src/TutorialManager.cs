/*
 * Loads an ordered list of tutorial screens from tutorials.plist once and walks the player through
 * them in the game layer's world node, as a process-wide singleton whose retain, release and copy
 * calls keep the same instance. startTutorialOnDelegate records the game layer, subscribes to
 * tutorial notifications and shows screen 0. Each "tutorialEnd" notification posted by a finished
 * screen advances to the next one. Once the last screen is shown, endTutorial is scheduled five
 * seconds later to mark the tutorial finished and return to the play menu. reset and
 * unregisterNotifications undo the subscriptions and any pending delayed call.
 */
using System;
using System.Linq;
using cocos2d;


public class TutorialManager : NSObject
{
	protected NSMutableArray _tutorials;
	
	protected GameLayer _delegate;
	
	protected int _currentTutorial;
	
	protected bool _finishedTutorial;
	
	protected bool _isReplaying;
	
	public bool FinishedTutorial
	{
		get
		{ 
			return finishedTutorial();
		}
	}
	
	
	public bool finishedTutorial()
	{
		return _finishedTutorial;
	}
	
	
	public bool IsReplaying
	{
		get
		{ 
			return isReplaying();
		}
		set
		{ 
			setIsReplaying(value);
		}
	}
	
	public bool isReplaying()
	{
		return _isReplaying;
	}
	
	public void setIsReplaying(bool isReplaying)
	{
		_isReplaying = isReplaying;
	}
	
	
	
	
	public override object init()
	{
		if (base.init()!=null)
		{
			var tutorialList = NSArray.arrayWithContentsOfFile(Utils.sharedResourcePath("tutorials.plist"));
			_tutorials = new NSMutableArray().init();
			
			if (tutorialList!=null)
			{
				foreach (NSDictionary dic in tutorialList )
				{
					// release balances the creation, leaving the array's reference to keep each
					// screen alive.
					TutorialScreen screen = (TutorialScreen)new TutorialScreen().initFromDictionary(dic);
					_tutorials.addObject(screen);
					screen.release<TutorialScreen>();
				}
				
			}
			
			_isReplaying=false;
			// Seeded from the save game, so a player who already saw the tutorial starts as
			// finished.
			_finishedTutorial=Savegame.sharedSavegame().ShowedTutorial;
			
		}
		return this;
	}
	
	public void unregisterNotifications()
	{
		// Also cancels a pending delayed endTutorial.
		NSObject.cancelPreviousPerformRequestsWithTarget(this);
		NSNotificationCenter.defaultCenter().removeObserver(this);
	}
	
	public override void dealloc()
	{
		unregisterNotifications();
		@global.SAFE_RELEASE_VAR(ref _tutorials, false);
		base.dealloc();
	}
	
	public void reset()
	{
		unregisterNotifications();
		
		for (int i = 0; i<_tutorials.count();i++ )
		{
			var screen = (TutorialScreen)_tutorials.objectAtIndex((uint)i);
			screen.reset();
			
			if (_delegate!=null)
			{
				_delegate.worldNode().removeChild(screen, true);
			}
		}
		_currentTutorial = 0;
	}
	
	public void registerForNotifications()
	{
		NSNotificationCenter.defaultCenter().addObserver(this, new SEL( "nextTutorial:"), "tutorialEnd", null);
		NSNotificationCenter.defaultCenter().addObserver(this, new SEL("createNextDynamicTower:"), "BREAK_DYNAMIC_TOWER", null);
		NSNotificationCenter.defaultCenter().addObserver(this, new SEL("playerDied:"), "DIE_ANY", null);
	}
	
	public void addTutorial()
	{
		var screen = (TutorialScreen)_tutorials.objectAtIndex((uint)_currentTutorial);
		_delegate.worldNode().addChild(screen, 1000);
		screen.start();
	}
	
	public void startTutorialOnDelegate(GameLayer @delegate)
	{
		_delegate = @delegate;
		registerForNotifications();
		// Cleared so a replay runs again even when the save game marked it finished.
		_finishedTutorial=false;
		_currentTutorial = 0;
		addTutorial();
	}
	
	public void endTutorial()
	{
		NSObject.cancelPreviousPerformRequestsWithTarget(this);
		NSNotificationCenter.defaultCenter().postNotificationName("FINISHED_TUTORIAL", null);
		var lastScreen = (TutorialScreen)_tutorials.objectAtIndex((uint)_currentTutorial);
		lastScreen.reset();
		
		_finishedTutorial=true;
		_isReplaying=false;
		
		// Calls enableAll on the control manager that screens configure through their controls
		// selector.
		@global.CONTROL_MGR.enableAll();
		
		string mainScreenUrl="standard.plist";
		BackCallbackManager.sharedManager().removeCallback(Manager.sharedManager().GameLayer.GameHud, null);
		Manager.sharedManager().MenuManager.switchToPlayMenuFromURL(mainScreenUrl);
		NSNotificationCenter.defaultCenter().removeObserver(this);
	}
	
	public void nextTutorial(NSNotification notification)
	{
		// Guards against a tutorialEnd arriving after the list is exhausted; it only unsubscribes.
		if ((uint)_currentTutorial>=_tutorials.count())
		{
			NSNotificationCenter.defaultCenter().removeObserver(this);
			return;
		}
		
		var screen = (TutorialScreen)_tutorials.objectAtIndex((uint)_currentTutorial);
		// Does nothing if the screen has no text or a fade is pending; the screen then resets
		// itself from its own update.
		screen.resetWhenDone();
		
		_currentTutorial++;
		
		if ((uint)_currentTutorial<_tutorials.count())
		{
			addTutorial();
			// Example: with 4 screens, finishing screen 2 moves to index 3 = count-1, so screen 3
			// gets the upper text position and endTutorial fires 5 s later. The flag is set after
			// start() but before the screen's first update reaches Entering, so its enter text
			// already uses it.
			if ((uint)_currentTutorial==_tutorials.count()-1)
			{
				var lastScreen = (TutorialScreen)_tutorials.objectAtIndex((uint)_currentTutorial);
				lastScreen.setupTextAsLastTutorial();
				
				ObjectRTTID.performSelectorWithObjectAfterDelay(this, new SEL("endTutorial"), null, 5.0f);
			}
		}
		
	}
	
	
	// Call this function with "notification" to signal spawner to create next dynamic tower
	// after player broke dynamic tower and travalled "gapToNextTower" units, 0 = right after tower break
	public void createNextDynamicTower(NSNotification notification)
	{
		// get distance from the notification
		float gapToNextTower = ObjectExtensions.floatValue(notification.UserInfo.objectForKey("gapToNextTower")) * @global.GUTL(); //ui to gu
		GameLayer gamelayer = Manager.sharedManager().GameLayer;
		gamelayer.signalDynamicTowerCreationAfterXUnits(gapToNextTower);
	}
	
	// Call this function with "notification" when dying happens to stop tutorial faster!!!
	public void playerDied(NSNotification notification)
	{
		// Schedules the game layer's notifyReviveEndTutorial selector 1.5 s after any death.
		Manager.sharedManager().GameLayer.schedule(new SEL("notifyReviveEndTutorial"), 1.5f);
	}
	
	private static TutorialManager sharedTutorialManager_;
	
	public static TutorialManager sharedTutorialManager()
	{
		if (sharedTutorialManager_ == null)
		{
			// Double-checked lock: the outer test skips locking once the instance exists.
			lock (typeof(TutorialManager))
			{
				if (sharedTutorialManager_ == null)
				{
					sharedTutorialManager_ = (TutorialManager)new TutorialManager().init();
				}
			}
		}
		return sharedTutorialManager_;
	}
	
	/// <summary>
	/// Hands out storage only for the first allocation; any later allocation gets null, so the
	/// instance stays unique.
	/// </summary>
	public static new object allocWithZone(NSZone zone)
	{
		lock (typeof(TutorialManager))
		{
			if (sharedTutorialManager_ == null)
			{
				sharedTutorialManager_ = NSObject.allocWithZone<TutorialManager>(zone);
				return sharedTutorialManager_;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Copying yields the same instance.
	/// </summary>
	public override object copyWithZone(NSZone zone)
	{
		return this;
	}
	
	/// <summary>
	/// Retain and autorelease return the instance, release does nothing and the count reads as
	/// Int32.MaxValue. Being declared new, these hide rather than override the base members, so
	/// they apply to calls made through a TutorialManager-typed reference.
	/// </summary>
	public new object retain()
	{
		return this;
	}
	
	public override int retainCount()
	{
		return Int32.MaxValue;
	}
	
	public new void release()
	{
	}
	
	public new object autorelease()
	{
		return this;
	}
}
