/*
 * A splash screen with a loading bar. The first time it is made visible, it runs the stored
 * invocation, adds the splash and bar sprites, estimates the total work and schedules preload
 * every frame. Each preload tick calls stepForward, which widens the bar by _workDone /
 * _totalWork. A successful load call advances _stage. The last stage unschedules preload and
 * switches to the main menu.
 */
using Cocos2D;

public  class SplashLoader : MonstersMenu
{
	public enum LoadingStages
	{
		kLoadGlobalState = 0,
		kLoadMenuState,
		kStageCount
	}
	protected CGRect _fullBarRect;
	protected CCSprite _loadingBar;
	protected int _totalWork;
	protected int _workDone;
	/// <summary>
	/// Index into LoadingStages that selects which preload branch runs on each tick.
	/// </summary>
	protected int _stage;
	protected NSInvocation _onEnterInvocation;
	protected bool _isLoaded;
	
    #region Properties

    public NSInvocation OnEnterInvocation
    { 
    	get{ return onEnterInvocation(); }
    	set{ setOnEnterInvocation(value); }
    }
    #endregion Properties
    #region Methods

    public NSInvocation onEnterInvocation()
    { 
    	return _onEnterInvocation;
    }
    
    public  void setOnEnterInvocation(NSInvocation onEnterInvocation)
    { 
    	_onEnterInvocation = onEnterInvocation;
    }
    
    public void stepForward()
    {
    	_workDone++;
    	updateProgress();
    }
	
	public void updateProgress()
	{
		// A zero total would divide by zero, so the bar is left unchanged.
		if(_totalWork == 0)
			return;
		CGRect rect = _fullBarRect;
		// Example: full width 400 with 25 of 100 units done gives 400 * 25 / 100 = 100, truncated
		// to an integer.
		rect.size.width = (int)(rect.size.width * _workDone / _totalWork);
		_loadingBar.setTextureRect(rect);
	} 
		
	public void preload(float dt)
	{
		ResourceManager resourceManager = ResourceManager.sharedResourceManager();
		switch(_stage)
		{
		// Tries the global load up to twice per tick, stepping the bar each time, and moves to the
		// menu stage once a call returns true.
		case (int)LoadingStages.kLoadGlobalState:
			stepForward();
			if(resourceManager.loadGlobalResource()) 
			{
				_stage++;
				return;
			}
			
			stepForward();
			if(resourceManager.loadGlobalResource()) 
			{
				_stage++;
				return;
			}
			break;
		case (int)LoadingStages.kLoadMenuState:
			stepForward();
			if(resourceManager.changeResource("Main_Menu"))
			{
				_stage++;
				return;
			}
			break;
		// The stage count is also the final stage: it runs once, stops the scheduled preload and
		// leaves for the main menu.
		case (int)LoadingStages.kStageCount:
			stepForward();
			this.unschedule(new SEL("preload"));
			Manager.sharedManager().MenuManager.switchToMainMenu();
			break;
		}
	}
	
	public override object init()
	{
		if(base.init() != null)
		{
			_onEnterInvocation = null;
			_isLoaded = false;
			this.Visible = true;
		}
		return this;
	}
	
	public override void dealloc ()
	{
		base.dealloc ();
	}
		public override void setVisible (bool vis)
		{
			// Only the first call with vis true builds the screen; _isLoaded makes later calls go
			// straight to base.setVisible.
			if(vis && !_isLoaded)
			{
				_isLoaded = true;
				if(_onEnterInvocation != null)
				{
					_onEnterInvocation.invoke();
				}
				
				string splashPath = ResourceManager.sharedResourceManager().sharedResourcePath("Default-wp8.png");
				CCSprite splashSprite = CCSprite.spriteWithFile(splashPath);
				splashSprite.Texture.setAliasTexParameters();
				
				CGSize size = Utils.winSize();
				
				float IPTL = @global.IPTL();
				
				string loadingFramePath = ResourceManager.sharedResourceManager().sharedResourcePath("loadingframe.png");
				CCSprite loadingFrame = CCSprite.spriteWithFile(loadingFramePath);
				loadingFrame.Position = new CGPoint(size.width * 0.5f, size.height * 0.5f - 150 * IPTL);
				addChild(loadingFrame,5);
				
				string loadingBarPath = ResourceManager.sharedResourceManager().sharedResourcePath("loadingbar.png");
				_loadingBar = CCSprite.spriteWithFile(loadingBarPath);
				_loadingBar.Position = new CGPoint(loadingFrame.Position.x - _loadingBar.ContentSize.width * 0.5f,
				                                         loadingFrame.Position.y);
				_loadingBar.AnchorPoint = new CGPoint(0.0f, 0.5f);
				addChild(_loadingBar,10);
				
				_fullBarRect = _loadingBar.TextureRect;
				
				// With these values the bar is drawn at zero width before
				// estimateTotalWorkForState sets the real total.
				_totalWork = 100;
				_workDone = 0;
				updateProgress();
				
				splashSprite.Position = new CGPoint(size.width * 0.5f, size.height * 0.5f);
				addChild(splashSprite);
				
				_totalWork = ResourceManager.sharedResourceManager().estimateTotalWorkForState("Main_Menu", true);
				_stage = (int)LoadingStages.kLoadGlobalState;
				this.schedule(new SEL("preload"));
				// The invocation is cleared after its single use.
				_onEnterInvocation = null;
			}
			base.setVisible(vis);
		}
	#endregion Methods
	#region Static methods

	public static SplashLoader node()
	{
		return((SplashLoader)(new SplashLoader()).init());
	}
	#endregion Static methods
}
