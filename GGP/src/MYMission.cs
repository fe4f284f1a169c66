/*
 * Base class for missions driven by named notifications. missionWithDictionary creates the
 * subclass named in the dictionary's "type" field, which reads its event names, the mission id and
 * per-level settings. doActivate subscribes count to the start event and reset to up to two reset
 * events, then calls the activate and checkForCompletion hooks; deactivate resets and
 * unsubscribes. markAsCompleted runs once: it saves progress and, unless the mission manager is
 * loading, shows a popup and posts MISSION_COMPLETE for missions that were not skipped. State is
 * saved and loaded through a savegame record keyed by the numeric identifier, and subclasses add
 * their own fields through saveIntoInfo and loadWithInfo.
 */
using System;

public class MYMission : NSObject
{
        
    protected string _identifier;
    protected string _description;
    protected string _completedDescription;
    protected bool _isActive;
    protected bool _isCompleted;
    protected bool _wasSkipped;
    protected bool _wasDisplayed;
        
    protected string _eventStart;
    protected string _eventReset1;
    protected string _eventReset2;
    
    /// <summary>
    /// Level within this mission, restored by doLoad and compared in isOfLevel; nothing in this
    /// base class changes it.
    /// </summary>
    protected int _currentLevel;
    /// <summary>
    /// Player level from which the mission may be shown again; 0 means no limit, as canBeSeen
    /// treats it.
    /// </summary>
    protected int _nextAllowedPlayerLevel;
    
        /// <summary>
        /// Set only by initWithDictionary.
        /// </summary>
        protected  bool _done;
        
        //other stuff
    	protected bool _initialized;
    	protected bool _changedLevel;
        
    	public string Identifier 
    	{ 
    		get 
    		{ 
    			return identifier (); 
    		}
    		set 
    		{
				setIdentifier(value); 
			}
		}
		
		public string identifier () 
		{
        	return _identifier;
		}
		
		public void setIdentifier (String identifier) 
		{
			_identifier = identifier;
		}
		
		public bool IsActive 
    	{ 
    		get 
    		{ 
    			return isActive (); 
    		}
		}
		
		public bool isActive () 
		{
        	return _isActive;
    	}
    	public bool IsCompleted 
    	{ 
    		get 
    		{ 
    			return isCompleted (); 
    		}
		}
		
		public bool isCompleted () 
		{
        return _isCompleted;
    }
    	public bool WasSkipped 
    	{ 
    		get 
    		{ 
    			return wasSkipped (); 
    		}
		}
		
		public bool wasSkipped () 
		{
        return _wasSkipped;
    }
	    public bool WasDisplayed 
    	{ 
    		get 
    		{ 
    			return wasDisplayed (); 
    		}
		}
		
		public bool wasDisplayed () 
		{
        return _wasDisplayed;
    }
    	public string Description 
    	{ 
    		get 
    		{ 
    			return description (); 
    		}
		}
		
    	public string CompletedDescription 
    	{ 
    		get 
    		{ 
    			return completedDescription (); 
    		}
		}
		
    	public string EventStart 
    	{ 
    		get 
    		{ 
    			return eventStart (); 
    		}
    		set 
    		{
				setEventStart(value); 
			}
		}
		
		public string eventStart () 
		{
        	return _eventStart;
		}
		
		public void setEventStart (String eventStart) 
		{
			_eventStart = eventStart;
		}
		
    	public string EventReset1 
    	{ 
    		get 
    		{ 
    			return eventReset1 (); 
    		}
    		set 
    		{
				setEventReset1(value); 
			}
		}
		
		public string eventReset1 () 
		{
        	return _eventReset1;
		}
		
		public void setEventReset1 (String eventReset1) 
		{
			_eventReset1 = eventReset1;
		}
		
    	public string EventReset2 
    	{ 
    		get 
    		{ 
    			return eventReset2 (); 
    		}
    		set 
    		{
				setEventReset2(value); 
			}
		}
		
		public string eventReset2 () 
		{
        	return _eventReset2;
		}
		
		public void setEventReset2 (String eventReset2) 
		{
			_eventReset2 = eventReset2;
		}
		
    	public bool Done 
    	{ 
    		get 
    		{ 
    			return done (); 
    		}
		}
		public bool done () 
		{
        return _done;
    }
    
    	public int CurrentLevel 
    	{ 
    		get 
    		{ 
    			return currentLevel (); 
    		}
		}
		
		public int currentLevel () 
		{
        	return _currentLevel;
    	}
        
        /// <summary>
        /// With two arguments the description doubles as the completed text.
        /// </summary>
        public  virtual  object initWithIdentifier (string identifier, string description) 
    {
         base.init();
        if (this != null) 
        {
            Identifier = identifier;
            _isActive = false;
            _isCompleted = false;
            _wasSkipped = false;
            _wasDisplayed = false;
            _description = description.retain<string>();
            _completedDescription = description.retain<string>();
            _initialized = false;
            _changedLevel = false;
        }
        return this;
    }
    
    public  virtual  object initWithIdentifier (String identifier, String description, String compText) 
    {
        base.init();
        if (this != null) 
        {
             Identifier = identifier;
            _isActive = false;
            _isCompleted = false;
            _wasSkipped = false;
            _wasDisplayed = false;
            _description = description.retain<string>();
            _completedDescription = compText.retain<string>();
            _initialized = false;
            _changedLevel = false;
        }
        return this;
    }
        
        /// <summary>
        /// Maps "" to null, so an empty reset event name is not subscribed in doActivate; any
        /// non-empty string is returned as is.
        /// </summary>
        public object handleEmptyString(string str)
        {
            if(!NSString.isEqualToString(str, ""))
                return str;
            return null;
        }
    public virtual object initWithDictionary(NSDictionary d)
    {
        _done = true;
        string str;
        str = (string)d.objectForKey( "event_start");
        str = (string)handleEmptyString(str);
        string str2;
        str2 = (string)d.objectForKey("event_reset_1");
        str2 = (string)handleEmptyString(str2);
        string str3;
        str3 = (string)d.objectForKey("event_reset_2");
        str3 = (string)handleEmptyString(str3);
        int num;
        num = ObjectExtensions.intValue(d.objectForKey("mission_id"));
        // The numeric id becomes the identifier string and indexes the description texts; for
        // example, mission_id 7 gives identifier "7", which doSave and doLoad parse back to 7.
        initWithIdentifier(NSString.stringWithFormat("%d", num),
        MissionManager.sharedMissionManager().getDescriptionTextWithIndex((uint)num),
        MissionManager.sharedMissionManager().getCompletedTextWithIndex((uint)num));
        setupEventsWithEventStart(str, str2, str3);
        // Subclasses read their per-level settings here; the base version does nothing.
        setupLevelsWithDictionary(d);
        return this;
    }
        
        /// <summary>
        /// The "type" value must name a MYMission subclass. That class is looked up by name,
        /// allocated and built from the same dictionary.
        /// </summary>
        public static  object  missionWithDictionary (NSDictionary d) 
        {
            var missionType = (string)d.objectForKey("type");
            var typeClass = NSClassFromString(missionType);
            var m = (MYMission)((MYMission)typeClass.alloc()).initWithDictionary(d);
            
            return m.autorelease<MYMission>();
        }
        
        public override void dealloc()
        {
            NSNotificationCenter.defaultCenter().removeObserver(this);
            _description.release<string>();
            _completedDescription.release<string>();
            this.EventStart = null;
            this.EventReset1 = null;
            this.EventReset2 = null;
            this.Identifier = null;
            base.dealloc();
        }
        
        public virtual void count(NSNotification notification)
        {
        }
        
        public  virtual  void reset (NSNotification notification) 
        {
        }
        
        public  virtual  bool isOfLevel (int level) 
        {
            return CurrentLevel == level;
        }
        
        public   void setupEventsWithEventStart (String eventStart, String eventReset1, String eventReset2) 
        {
            EventStart = eventStart;
            EventReset1 = eventReset1;
            EventReset2 = eventReset2;
        }
        
        public virtual void setupLevelsWithDictionary(NSDictionary d)
        {
        }
        
        public   void doActivate () 
        {
            _isActive = true;
            // Subscribes with no sender filter. Both reset events use the same selector, so either
            // one calls reset.
            NSNotificationCenter.defaultCenter().addObserver(this, new SEL("count"), EventStart, null);
            if ( EventReset1 != null)
            {
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("reset"), EventReset1, null);
            }
            if (EventReset2 != null)
            {
                NSNotificationCenter.defaultCenter().addObserver(this, new SEL("reset"), EventReset2, null);
            }
            this.activate();
            // Checked straight away, so a mission whose condition is already met completes on
            // activation.
            this.checkForCompletion();
        }
        
        public virtual void activate() { }
        
        public  virtual  void deactivate () 
        {
            _isActive = false;
            // Gives subclasses the chance to clear their counters before the observers go; the
            // base reset is empty.
            reset (null);
            NSNotificationCenter.defaultCenter ().removeObserver (this);
        }
        
        public virtual  void skip () 
        {
            _wasSkipped = true;
            // markAsCompleted sees _wasSkipped, so it still shows the popup but does not post
            // MISSION_COMPLETE.
            markAsCompleted();
        }
        
        public   void markAsCompleted () 
        {
            // Repeat calls return early, so saving and the popup happen once per mission object.
            if (_isCompleted)
            {
                return;
            }
            _isCompleted = true;
            // doSave fills the mission's savegame record, and writeSavegameInfo then writes the
            // savegame out.
            doSave ();
            Savegame.sharedSavegame().writeSavegameInfo();
            if (!MissionManager.sharedMissionManager().IsLoading)
            {
                MissionManager.sharedMissionManager().showPopup(this);
                if (!_wasSkipped)
                {
                  NSNotificationCenter.defaultCenter().postNotificationName("MISSION_COMPLETE", null);  
                }
                
            }
        }
        
        public virtual void levelUp() { }
        
        public   void seen () 
        {
            // After being seen, the mission is hidden until the player gains a level: seen at
            // player level 4, it shows again from level 5.
            _nextAllowedPlayerLevel = Savegame.sharedSavegame().PlayerLevel+1;
        }
        
        
        public   bool canBeSeen () 
        {
            var playerLevel = Savegame.sharedSavegame().PlayerLevel;
            // A stored 0 means the mission was never marked as seen, so it is visible at any
            // player level.
            return _nextAllowedPlayerLevel <= playerLevel || _nextAllowedPlayerLevel == 0;
        }
        
        public override  String description () 
        {
            return "";
        }
        
        public  virtual  String completedDescription () 
        {
            return "";
        }
        
        public  virtual  void prepareForGameStart () 
        {
            //need to override in classes where there is something to count in the new game
            
        }
        public virtual void saveIntoInfo(SavegameMissionInfo info)
        {
        }

        
        public   void doSave () {
            // The identifier is parsed back to the mission id. The base fields are written first,
            // then the subclass adds its own.
            var info = Savegame.sharedSavegame().getInfoForMissionWithId (ObjectExtensions.intValue(_identifier));
            info.CurrentLevel =_currentLevel;
            info.NextAllowedPlayerLevel = _nextAllowedPlayerLevel;
            this.saveIntoInfo (info);
        }
        
        public virtual void loadWithInfo(SavegameMissionInfo info)
        {
        }
        
        public   void doLoad () 
        {
            var info = Savegame.sharedSavegame().getInfoForMissionWithId (ObjectExtensions.intValue (_identifier));
            _currentLevel = info.CurrentLevel;
            _nextAllowedPlayerLevel = info.NextAllowedPlayerLevel;
            this.loadWithInfo (info);
        }
        
        public  virtual  void checkForCompletion () 
        {
            
        }
        public bool isLevel4Empty(NSArray levelArray)
        {
            return levelArray.count() == 0;
        }
        
        public   bool isDone () 
        {
            // Skipped missions count as done; skip also sets _isCompleted through markAsCompleted.
            return IsCompleted||WasSkipped;
        }
    }
