/*
 * Shared singleton that holds global game state: the current game layer, menu objects, the bank,
 * font aliases, device scale factors and the grid flag. It also drives Game Center sign-in. Its
 * init measures the screen, sets the static scale factors, builds the font map and starts
 * authentication before it creates the menu manager and bank. Other code reaches it through
 * sharedManager(), and most state is held behind paired property and method accessors.
 */
using cocos2d;
using System.Runtime.CompilerServices;

public class Manager : NSObject, GKGameCenterSubmitterDataSource
{
	/// <summary>
	/// Static scale factors set during init from the device type and display. Their starting value
	/// 1 is left unchanged on a non-retina iPad.
	/// </summary>
	public static float __iPadToLocal__ = 1;
	
	public static float __game_iPadToLocal__ = 1;
	
	protected GameLayer _gameLayer;
	
	protected CGSize _playArea;
	
	protected NSDictionary _fontNames;
	
	protected MenuManager _menuManager;
	
	protected MenuMasterScene _menuMaster;
	
	protected string _levelToLoadInTransition;
	
	protected Bank _bank;
	
	protected NSURL _manifestURL;
	
	protected NSArray _levelManifest;

	protected NSDate _lastManifestLoad;

	protected bool _isLowEndDevice;
	
	protected bool _isLocalPlayerAuthenticated;
   
	protected bool _isGameCenterPossible;

	protected bool _waitingForAuthentication;

	protected int _levelPlayCount;

	protected float _dpiFactor;

	protected bool _gridEnabled;

	protected ConsumablesManager _consumablesManager;

	/// <summary>
	/// On iPad, 81 points of height are taken off the window size. On other devices the full window
	/// size is the play area.
	/// </summary>
	public CGSize calcPlayArea()
	{
		CGSize res = Utils.winSize();
		if (Utils.isIPad())
		{
			res.height -= 81f;
		}

		return res;
	}
	
	public GameLayer GameLayer
	{
		get
		{ 
			return gameLayer(); 
		}
		set  
		{ 
			setGameLayer(value); 
		}
	}

	public GameLayer gameLayer()
	{
		return _gameLayer;
	}

	public void setGameLayer(GameLayer gameLayer)
	{
		_gameLayer = gameLayer;
	}

	public CGSize PlayArea
	{
		get
		{ 
			return _playArea; 
		}
	}

	public MenuManager MenuManager
	{
		get
		{ 
			return menuManager(); 
		}
	}

	public MenuManager menuManager()
	{
		return _menuManager;
	}

	public MenuMasterScene MenuMaster
	{
		get
		{ 
			return menuMaster(); 
		}
		set  
		{ 
			setMenuMaster(value); 
		}
	}

	public MenuMasterScene menuMaster()
	{
		return _menuMaster;
	}

	public void setMenuMaster(MenuMasterScene menuMaster)
	{
		_menuMaster = menuMaster;
	}

	public string LevelToLoadInTransition
	{
		get
		{ 
			return levelToLoadInTransition(); 
		}
		set  
		{ 
			setLevelToLoadInTransition(value); 
		}
	}

	public string levelToLoadInTransition()
	{
		return _levelToLoadInTransition;
	}

	public void setLevelToLoadInTransition(string levelToLoadInTransition)
	{
		_levelToLoadInTransition = levelToLoadInTransition;
	}

	public Bank Bank
	{
		get
		{ 
			return bank(); 
		}
		set  
		{ 
			setBank(value); 
		}
	}

	public Bank bank()
	{
		return _bank;
	}

	public void setBank(Bank bank)
	{
		_bank = bank;
	}

	public float DpiFactor
	{
		get
		{ 
			return dpiFactor(); 
		}
		set  
		{ 
			setDpiFactor(value); 
		}
	}

	public float dpiFactor()
	{
		return _dpiFactor;
	}

	public void setDpiFactor(float dpiFactor)
	{
		_dpiFactor = dpiFactor;
	}

	public bool GridEnabled
	{
		get
		{ 
			return gridEnabled(); 
		}
		set  
		{ 
			setGridEnabled(value); 
		}
	}

	public bool gridEnabled()
	{
		return _gridEnabled;
	}

	public void setGridEnabled(bool gridEnabled)
	{
		_gridEnabled = gridEnabled;
	}

	public ConsumablesManager ConsumablesManager
	{
		get
		{ 
			return consumablesManager(); 
		}

		set  
		{ 
			setConsumablesManager(value); 
		}
	}

	public ConsumablesManager consumablesManager()
	{
		return _consumablesManager;
	}

	public void setConsumablesManager(ConsumablesManager consumablesManager)
	{
		_consumablesManager = consumablesManager;
	}
	
	public int LevelPlayCount
	{
		get
		{ 
			return levelPlayCount(); 
		}
		set  
		{ 
			setLevelPlayCount(value); 
		}
	}

	/// <summary>
	/// The play count is not stored here; it is read from and written to the shared Savegame.
	/// </summary>
	public int levelPlayCount()
	{
		return Savegame.sharedSavegame().LevelPlayCount;
	}
	
	public void setLevelPlayCount(int c)
	{
		Savegame.sharedSavegame().LevelPlayCount = c;
	}
	
	/// <summary>
	/// Flushes the standard user defaults to storage. terminateManager calls this.
	/// </summary>
	public void save()
	{
		var sUserDefaults = NSUserDefaults.standardUserDefaults();
		sUserDefaults.synchronize();
	}
	
	public override  object init()
	{
		if (null != base.init())
		{
			_playArea = calcPlayArea();
			// Worked values: a retina iPad gives 2 and 2. A retina non-iPad gives 0.9375 and
			// 0.8695652. A non-retina non-iPad halves those to 0.46875 and about 0.4347826. The
			// game factor is multiplied, not assigned, in the iPad branch.
			if (Utils.isIPad() && Utils.isRetinaDisplay())
			{
				// we don't have an ipad hd resolution, so we assume that all hd ipads have a resolution of 2048 x 1536
				__iPadToLocal__ = 2f;
				__game_iPadToLocal__ *= 2f;
			}
			if (!Utils.isIPad())
			{
				// with an ipad resolution of 1024 x 768 as base for our calculations all the other devices get smaller (in physics units)
				__iPadToLocal__ = 0.9375f;
				__game_iPadToLocal__ = 0.8695652f;
				if (!Utils.isRetinaDisplay())
				{
					__iPadToLocal__ *= 0.5f;
					__game_iPadToLocal__ *= 0.5f;
				}
			}
			// The DPI factor is 2 on retina displays and 1 on all others.
			_dpiFactor = 1f;
			if (Utils.isRetinaDisplay())
			{
				_dpiFactor = 2f;
			}
			// Each font is stored both under its file name and under a short alias, so either name
			// resolves to the file.
			NSMutableDictionary fontNames = NSMutableDictionary.dictionaryWithCapacity(2);
			fontNames.setObject("cooperblackstd.ttf", "cooperblackstd.ttf");
			fontNames.setObject("cooperblackstd.ttf", "default");
			fontNames.setObject("prometheanbe.ttf", "prometheanbe.ttf");
			fontNames.setObject("prometheanbe.ttf", "hudfont");
			fontNames.setObject("BlairITC-Bold.ttf", "BlairITC-Bold.ttf");
			fontNames.setObject("BlairITC-Bold.ttf", "textfont");
			_fontNames = new NSDictionary().initWithDictionary(fontNames);
			// The static isLowEndDevice shown always returns false, so this flag ends up false.
			_isLowEndDevice = false;
			_isLowEndDevice = isLowEndDevice();
			// Game Center setup runs before the menu manager and bank exist. Code that reacts to
			// its notifications should not assume those are already created.
			initGameCenter();
			_menuManager = (MenuManager)new MenuManager().init();
			Bank b = (Bank)new Bank().init();
			Bank = b;
			b.release();
		}
		return this;
	}
	
	public override void dealloc()
	{
		MenuMaster = null;
		@global.SAFE_RELEASE_VAR<NSDictionary>(ref _fontNames, false);
		@global.SAFE_RELEASE_VAR<MenuManager>(ref _menuManager, false);
		@global.SAFE_RELEASE_VAR<Bank>(ref _bank, false);
		@global.SAFE_RELEASE_VAR<NSURL>(ref _manifestURL, false);
		@global.SAFE_RELEASE_VAR<NSArray>(ref _levelManifest, false);
		@global.SAFE_RELEASE_VAR<NSDate>(ref _lastManifestLoad, false);
		base.dealloc();
	}

	/// <summary>
	/// Idempotent: a consumables manager that already exists is kept and no new one is made.
	/// </summary>
	public virtual void initConsumablesManager()
	{
		if (null != ConsumablesManager)
		{
			return;
		}
		ConsumablesManager consumablesManager = (ConsumablesManager)new ConsumablesManager().init();
		ConsumablesManager = consumablesManager;
		consumablesManager.release();
	}
	
	public bool IsPlayMode
	{
		get
		{
			return isPlayMode(); 
		}
	}

	/// <summary>
	/// Reads the play-mode flag from the current game layer, so a game layer must be set first.
	/// </summary>
	public bool isPlayMode()
	{
		return _gameLayer.IsPlayMode;
	}
	
	public static CGSize playArea()
	{
		return sharedManager().PlayArea;
	}
	
	public static void terminateManager()
	{
		sharedManager().save();
	}
	
	/// <summary>
	/// Unknown names fall back to the default font file, so a font name is always returned.
	/// </summary>
	public string getRealFontName(string fontName)
	{
		var realName = (string)_fontNames.objectForKey(fontName);
		if (null == realName)
		{
			realName = "cooperblackstd.ttf";
		}

		return realName;
	}

	/// <summary>
	/// Returns the path of the next level in the manifest, wrapping to the first. Example: a
	/// manifest of [a, b, c] with current "levels/c" gives index 2, then 3, which wraps to 0,
	/// returning "levels/a". It returns null when there is no manifest or the file is not listed.
	/// </summary>
	public string nextDebugLevel(string currentLevel)
	{
		if (null != _levelManifest)
		{
			string c = NSString.lastPathComponent(currentLevel);
			// Every occurrence of the file name in the path is removed, not only the trailing one.
			string root = NSString.stringByReplacingOccurrencesOfString(currentLevel, c, "");
			uint indexOfFile = (uint)_levelManifest.indexOfObject(c);
			// A not-found index cast to uint arrives as uint.MaxValue, which this check rejects.
			if (indexOfFile != uint.MaxValue)
			{
				indexOfFile++;
				if (indexOfFile >= (uint)_levelManifest.count())
				{
					indexOfFile = 0;
				}
				return NSString.stringByAppendingString(root, (string)_levelManifest.objectAtIndex((int)indexOfFile));
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the flag cached by init; the static method below is the one that computes it.
	/// </summary>
	public bool mIsLowEndDevice()
	{
		return _isLowEndDevice;
	}
	
	public static bool isLowEndDevice()
	{
		return false;
	}
	
	public bool IsLocalPlayerAuthenticated
	{
		get
		{ 
			return isLocalPlayerAuthenticated(); 
		}
		set  
		{ 
			setIsLocalPlayerAuthenticated(value); 
		}
	}

	public bool isLocalPlayerAuthenticated()
	{
		return _isLocalPlayerAuthenticated;
	}

	public void setIsLocalPlayerAuthenticated(bool isLocalPlayerAuthenticated)
	{
		_isLocalPlayerAuthenticated = isLocalPlayerAuthenticated;
	}

	/// <summary>
	/// This always returns true, so initGameCenter always takes the authentication path.
	/// </summary>
	public bool checkGameCenterCalls()
	{
		return true;
	}

	public bool IsGameCenterPossible
	{
		get
		{ 
			return isGameCenterPossible(); 
		}
	}

	public bool isGameCenterPossible()
	{
		return _isGameCenterPossible;
	}
	
	/// <summary>
	/// Touches the submitter singleton so it exists, then posts START_MENUS to let the menus start.
	/// </summary>
	public virtual void initGameCenterCapabilities()
	{
		GKGameCenterSubmitter.sharedGKGameCenterSubmitter();
		NSNotificationCenter.defaultCenter().postNotificationName("START_MENUS", this);
	}

	/// <summary>
	/// The completion handler sets state that the rest of the code reads. On success it marks the
	/// player authenticated, posts GKPlayerAuthenticated, clears the waiting flag and then posts
	/// START_MENUS through initGameCenterCapabilities.
	/// </summary>
	public void authenticateLocalPlayer()
	{
		_waitingForAuthentication = true;
		GKLocalPlayer.localPlayer().authenticateWithCompletionHandler( error =>
			{	
				if (null == error)
				{
					// log player in
					_isLocalPlayerAuthenticated = true;
					NSNotificationCenter.defaultCenter().postNotificationName("GKPlayerAuthenticated", this);
					_waitingForAuthentication = false;
					initGameCenterCapabilities();
				}
				else
				{
					// Only this one error code turns Game Center off. Any other error changes
					// nothing: the waiting flag stays set and START_MENUS is not posted from here.
					if (error.code == 1478959105)
					{
						// Game play is restricted, stop attempting to use Game Center features
						_isGameCenterPossible = false;
						_isLocalPlayerAuthenticated = false;
					}
				}
			
			});
		
	}
	
	public virtual void initGameCenter()
	{
		_isGameCenterPossible = checkGameCenterCalls();
		if (_isGameCenterPossible)
		{
			authenticateLocalPlayer();
		}
		else
		{
			initGameCenterCapabilities();
		}
	}

	public bool areAchievementsEnabled()
	{
		return true;
	}
	
	public virtual bool initAchievementPopup()
	{
		GKGameCenterSubmitter.sharedGKGameCenterSubmitter().initAchievementPopup();	
		return true;
	}
	
	/// <summary>
	/// Loads the animation definitions into the shared animation cache. unloadPlayerAnimations
	/// empties it again.
	/// </summary>
	public bool loadPlayerAnimations()
	{
		RENRETIXAnimationCache cache = RENRETIXAnimationCache.sharedRENRETIXAnimationCache();
		cache.loadAnimationsFromFile("animations.plist");
		return true;
	}
	
	public bool unloadPlayerAnimations()
	{
		RENRETIXAnimationCache cache = RENRETIXAnimationCache.sharedRENRETIXAnimationCache();
		cache.unloadAnimations();
		return true;
	}
	
	public bool splitFrames()
	{
		// Each image is split at two horizontal positions given in base units and scaled by
		// @global.IPTL(), so the split points follow the device scale.
		HorizontalStrechFrame.splitFrame("LiftHazardOFF.png", 64f * @global.IPTL(), 108f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("LiftHazardON.png", 64f * @global.IPTL(), 108f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericButton.png", 121f * @global.IPTL(), 167f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericButtonDisabled.png", 121f * @global.IPTL(), 167f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericButtonHL.png", 121f * @global.IPTL(), 167f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericHexagonButton.png", 82f * @global.IPTL(), 136f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericHexagonButtonDisabled.png", 82f * @global.IPTL(), 136f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericHexagonButtonHL.png", 82f * @global.IPTL(), 136f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericBlueButton.png", 101f * @global.IPTL(), 195f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericBlueButtonDisabled.png", 101f * @global.IPTL(), 195f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericBlueButtonHL.png", 101f * @global.IPTL(), 195f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("PerfectLandingBase.png", 25f * @global.IPTL(), 27f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("EletrocutionBase.png", 26f * @global.IPTL(), 80f * @global.IPTL());
		HorizontalStrechFrame.splitFrame("GenericScoreFrame.png", 21f * @global.IPTL(), 31f * @global.IPTL());
		return true;
	}
	
	private static Manager sharedManager_ = null;
	
	[System.Diagnostics.DebuggerStepThrough]
	public static Manager sharedManager()
	{
		// Lazily creates the single instance under a lock on the type. Its init runs Game Center
		// setup, so the first call has side effects.
		lock (typeof(Manager))
		{
			if (sharedManager_ == null)
			{
				sharedManager_ = (Manager)new Manager().init();
			}
		}
		
		return sharedManager_;
	}
	
	/// <summary>
	/// Allocation succeeds only once; any later call returns null.
	/// </summary>
	public new static object allocWithZone(NSZone zone)
	{
		lock (typeof(Manager))
		{
			if (sharedManager_ == null)
			{
				sharedManager_ = NSObject.allocWithZone<Manager>(zone);
				return sharedManager_;
			}
		}
		
		return null;
	}
	
	public override  object copyWithZone(NSZone zone)
	{
		return this;
	}
	
	/// <summary>
	/// Retain, release and autorelease do nothing, and retainCount reports int.MaxValue, so the
	/// manager lives for the whole process.
	/// </summary>
	public new object retain()
	{
		return this;
	}
	
	public override int retainCount()
	{
		return int.MaxValue;
	}
	
	public new  void release()
	{
		//do nothing
	}
	
	public new object autorelease()
	{
		return this;
	}
}
