/*
 * Runs one tutorial step as a per-frame state machine: it sets which tap area is active, shows
 * instruction and counter text over a dark frame, and counts notifications until the step is done.
 * All behaviour comes from a plist dictionary read in initFromDictionary: message ids, the
 * notification names that start, fail, restart and complete the step, an event count, a button
 * index and coin settings. start enters kTutorialBeginning, which subscribes to those
 * notifications; update then advances by elapsed time and by flags the notification handlers set.
 * On kTutorialComplete it posts "tutorialEnd" for the manager and, once fades have finished, reset
 * unsubscribes and detaches the node.
 */
using cocos2d;


public class TutorialScreen : CCNode, CCSchedulerUpdatable
{
	protected string _enterMsgId;
	
	protected string _leaveMsgId;
	
	protected string _retryMsgId;
	
	protected string _failMsgId;
	
	protected string _setupEvent;
	
	protected NSDictionary _setupDictionary;
	
	protected string _startEvent;
	
	protected string _failEvent;
	
	protected string _restartEvent;
	
	protected string _completeEvent;
	
	protected string _countMsgId;
	
	protected string _runningMsgId;
	
	protected string _controlsSelector;
	
	/// <summary>
	/// Index into the game layer's tap areas to highlight; -1 fades all of them out.
	/// </summary>
	protected int _buttonId;
	
	/// <summary>
	/// -1 when numberOfEvents is absent, so the first completion event finishes the step.
	/// </summary>
	protected int _totalEventsToComplete;
	
	protected int _numEventsCompleted;
	
	/// <summary>
	/// -1 disables coin spawning; otherwise passed with _coinHeight to createCoinsWithPatternIndex.
	/// </summary>
	protected int _coinPatternId;
	
	protected int _coinHeight;
	
	protected CCLabelTTF _text;
	
	protected TutorialState _state;
	
	/// <summary>
	/// Seconds since the last state change or the last counter or reminder refresh.
	/// </summary>
	protected float _timePassed;
	
	/// <summary>
	/// True once the step may run: set by the start event, or on entry when none is configured;
	/// cleared on fail and restart.
	/// </summary>
	protected bool _started;
	
	/// <summary>
	/// While counting, toggles between the count text and a reminder showing the enter text.
	/// </summary>
	protected bool _reminding;
	
	protected CCSprite _textBackground;
	
	/// <summary>
	/// Moves the text up to 432*IPTL instead of 45*IPTL.
	/// </summary>
	protected bool _lastTutorialText;
	
	protected bool _shouldShowArrow;
	
	protected bool _shouldSpawnCoinsAtEnd;
	
	/// <summary>
	/// True while a fade-out runs before removeNode detaches the faded node; it blocks
	/// resetWhenDone and the reset in kTutorialComplete.
	/// </summary>
	protected bool _waitingForFade;
	
	public string EnterMsgId
	{
		get
		{ 
			return enterMsgId();
		}
		set
		{ 
			setEnterMsgId(value);
		}
	}
	
	public string enterMsgId()
	{
		return _enterMsgId;
	}
	
	public void setEnterMsgId(string enterMsgId)
	{
		_enterMsgId = enterMsgId;
	}
	
	public string LeaveMsgId
	{
		get
		{ 
			return leaveMsgId();
		}
		set
		{ 
			setLeaveMsgId(value);
		}
	}
	
	public string leaveMsgId()
	{
		return _leaveMsgId;
	}
	
	public void setLeaveMsgId(string leaveMsgId)
	{
		_leaveMsgId = leaveMsgId;
	}
	
	public string RetryMsgId
	{
		get
		{ 
			return retryMsgId();
		}
		set
		{ 
			setRetryMsgId(value);
		}
	}
	
	public string retryMsgId()
	{
		return _retryMsgId;
	}
	
	public void setRetryMsgId(string retryMsgId)
	{
		_retryMsgId = retryMsgId;
	}
	
	public string FailMsgId
	{
		get
		{ 
			return failMsgId();
		}
		set
		{ 
			setFailMsgId(value);
		}
	}
	
	public string failMsgId()
	{
		return _failMsgId;
	}
	
	public void setFailMsgId(string failMsgId)
	{
		_failMsgId = failMsgId;
	}
	
	public string SetupEvent
	{
		get
		{ 
			return setupEvent();
		}
		set
		{ 
			setSetupEvent(value);
		}
	}
	
	public string setupEvent()
	{
		return _setupEvent;
	}
	
	public void setSetupEvent(string setupEvent)
	{
		_setupEvent = setupEvent;
	}
	
	public NSDictionary SetupDictionary
	{
		get
		{ 
			return setupDictionary();
		}
		set
		{ 
			setSetupDictionary(value);
		}
	}
	
	public NSDictionary setupDictionary()
	{
		return _setupDictionary;
	}
	
	public void setSetupDictionary(NSDictionary setupDictionary)
	{
		_setupDictionary = setupDictionary;
	}
	
	public string StartEvent
	{
		get
		{ 
			return startEvent();
		}
		set
		{ 
			setStartEvent(value);
		}
	}
	
	public string startEvent()
	{
		return _startEvent;
	}
	
	public void setStartEvent(string startEvent)
	{
		_startEvent = startEvent;
	}
	
	public string FailEvent
	{
		get
		{ 
			return failEvent();
		}
		set
		{ 
			setFailEvent(value);
		}
	}
	
	public string failEvent()
	{
		return _failEvent;
	}
	
	public void setFailEvent(string failEvent)
	{
		_failEvent = failEvent;
	}
	
	public string RestartEvent
	{
		get
		{ 
			return restartEvent();
		}
		set
		{ 
			setRestartEvent(value);
		}
	}
	
	public string restartEvent()
	{
		return _restartEvent;
	}
	
	public void setRestartEvent(string restartEvent)
	{
		_restartEvent = restartEvent;
	}
	
	public string CompleteEvent
	{
		get
		{ 
			return completeEvent();
		}
		set
		{ 
			setCompleteEvent(value);
		}
	}
	
	public string completeEvent()
	{
		return _completeEvent;
	}
	
	public void setCompleteEvent(string completeEvent)
	{
		_completeEvent = completeEvent;
	}
	
	public string CountMsgId
	{
		get
		{ 
			return countMsgId();
		}
		set
		{ 
			setCountMsgId(value);
		}
	}
	
	public string countMsgId()
	{
		return _countMsgId;
	}
	
	public void setCountMsgId(string countMsgId)
	{
		_countMsgId = countMsgId;
	}
	
	public string RunningMsgId
	{
		get
		{ 
			return runningMsgId();
		}
		set
		{ 
			setRunningMsgId(value);
		}
	}
	
	public string runningMsgId()
	{
		return _runningMsgId;
	}
	
	public void setRunningMsgId(string runningMsgId)
	{
		_runningMsgId = runningMsgId;
	}
	
	public string ControlsSelector
	{
		get
		{ 
			return controlsSelector();
		}
		set
		{ 
			setControlsSelector(value);
		}
	}
	
	public string controlsSelector()
	{
		return _controlsSelector;
	}
	
	public void setControlsSelector(string controlsSelector)
	{
		_controlsSelector = controlsSelector;
	}
	
	public virtual object initFromDictionary(NSDictionary dic)
	{
		if (base.init()!=null)
		{
			// Missing keys leave these null; a null start, fail or restart event just skips that
			// subscription.
			EnterMsgId=(string)dic.objectForKey(@"enterMsg");
			LeaveMsgId=(string)dic.objectForKey(@"leaveMsg");
			RetryMsgId=(string)dic.objectForKey(@"retryMsg");
			FailMsgId=(string)dic.objectForKey(@"failMsg");
			CountMsgId=(string)dic.objectForKey(@"countMsg");
			
			SetupEvent=(string)dic.objectForKey(@"setupEvent");
			SetupDictionary=(NSDictionary)dic.objectForKey(@"setupDictionary");
			StartEvent=(string)dic.objectForKey(@"startEvent");
			FailEvent=(string)dic.objectForKey(@"failEvent");
			RestartEvent=(string)dic.objectForKey(@"restartEvent");
			CompleteEvent=(string)dic.objectForKey(@"completeEvent");
			RunningMsgId=(string)dic.objectForKey(@"runningMsg");
			
			ControlsSelector=(string)dic.objectForKey(@"controlsSelector");
			
			object tmp = dic.objectForKey("numberOfEvents");
			if (tmp!=null)
				_totalEventsToComplete = ObjectExtensions.intValue(tmp);
			else
			{
				// -1 makes the step finish on the first completion event, since 1 >= -1.
				_totalEventsToComplete = -1;
			}
			_numEventsCompleted = 0;
			
			tmp = dic.objectForKey("buttonId");
			if (tmp!=null)
			{
				_buttonId = ObjectExtensions.intValue(tmp);
			}
			else
			{
				_buttonId = -1;
			}
			
			tmp = dic.objectForKey("coinPatternId");
			if (tmp!=null)
			{
				_coinPatternId = ObjectExtensions.intValue(tmp);
			}
			else
			{
				_coinPatternId = -1;
			}
			
			tmp = dic.objectForKey("coinHeight");
			if (tmp!=null)
			{
				_coinHeight = ObjectExtensions.intValue(tmp);
			}
			else
			{
				_coinHeight = -1;
			}
			
			
			_reminding = false;
			
			_lastTutorialText=false;
			_shouldShowArrow = ObjectExtensions.boolValue(dic.objectForKey("showArrow"));
			_shouldSpawnCoinsAtEnd = ObjectExtensions.boolValue(dic.objectForKey("spawnCoinOnLeave"));
			
			_waitingForFade=false;
			
			hackDisableDeallocOnCleanup = true;
			
		}
		return this;
	}
	
	/// <summary>
	/// Called by the manager, by resetWhenDone and from the kTutorialComplete state; every path
	/// ends with the node detached and unsubscribed.
	/// </summary>
	public void reset()
	{
		NSObject.cancelPreviousPerformRequestsWithTarget(this);
		NSNotificationCenter.defaultCenter().removeObserver(this);
		hideText();
		hideBackground();
		_numEventsCompleted=0;
		_reminding=false;
		// Cleared after the hide calls set it, so a reset screen never counts as waiting for a
		// fade.
		_waitingForFade=false;
		
		{
			removeAllChildrenWithCleanup(false);
			this.removeFromParentAndCleanup(true);
		}
	}
	
	public void resetWhenDone()
	{
		// Only resets while text is still shown and no fade is running; otherwise the
		// kTutorialComplete branch of update can do it after removeNode clears the flag.
		if (_text!=null && _waitingForFade==false)
		{
			reset();
		}
	}
	
	public override void dealloc()
	{
		reset();
		EnterMsgId=null;
		LeaveMsgId=null;
		RetryMsgId=null;
		FailMsgId=null;
		SetupEvent=null;
		SetupDictionary=null;
		StartEvent=null;
		FailEvent=null;
		RestartEvent=null;
		CompleteEvent=null;
		CountMsgId=null;
		RunningMsgId=null;
		ControlsSelector=null;
		base.dealloc();
	}
	
	/// <summary>
	/// Callback target of the fade sequences in hideText and hideBackground; clearing
	/// _waitingForFade after the first removal lets a waiting reset proceed.
	/// </summary>
	public void removeNode(CCNode node)
	{
		if (node!=null)
		{
			node.removeFromParentAndCleanup(true);
			_waitingForFade=false;
		}
	}
	
	public void hideText()
	{
		if (_text!=null)
		{
			_text.runAction(CCSequence.actions(CCFadeOut.actionWithDuration(@global.FADEOUT_TIME),
              CCCallFuncN.actionWithTarget(this, new SEL("removeNode")), null));
			_waitingForFade=true;
			// Cleared at once so a new label can be assigned while the old one fades; the running
			// sequence still hands the old label to removeNode.
			_text=null;
		}
	}
	
	public void hideBackground()
	{
		if (_textBackground!=null)
		{
			_textBackground.runAction(CCSequence.actions(CCFadeOut.actionWithDuration(@global.FADEOUT_TIME),
			                                             CCCallFuncN.actionWithTarget(this, new SEL("removeNode")), null));
			_waitingForFade=true;
			_textBackground=null;
		}
	}
	
	public void showTextWithId(string strId)
	{
		// Replaces the current text with a fading-in label and rebuilds the dark frame behind it
		// while the previous label and frame fade out.
		hideText();
		
		var winSize = Utils.winSize();
		_text = CCLabelTTF.labelWithString(@global.GET_TEXT(strId), 
		                                   new CGSize(600*@global.IPTL(), 70*@global.IPTL()), 
		                                   UITextAlignment.UITextAlignmentCenter, 
		                                   UILineBreakMode.UILineBreakModeWordWrap, 
		                                   "BlairITC-Bold.ttf", 
		                                   30*@global.IPTL());
		if (_lastTutorialText)
		{
			// Last tutorial text sits higher: y = 432*IPTL instead of 45*IPTL, x at screen centre.
			_text.Position=new CGPoint(winSize.width*0.5f, 432*@global.IPTL());
		}
		else
		{
			_text.Position=new CGPoint(winSize.width*0.5f, 45*@global.IPTL());
		}
		_text.Opacity=0;
		addChild(_text);
		_text.runAction(CCFadeIn.actionWithDuration(0.3f));
		
		// add black copy of frame sprite in background of text
		hideBackground();
		
		var winSizeSprite=Utils.winSize();
		_textBackground = (CCSprite)CCSprite.spriteWithSpriteFrameName("darkFrame.png");
		// Scaling turns the frame's native size into 1010 x 160 times IPTL; e.g. a 202-wide frame
		// gets ScaleX 5 * IPTL.
		_textBackground.ScaleX = (1010 * @global.IPTL()) / (_textBackground.ContentSize.width);
		_textBackground.ScaleY = (160 * @global.IPTL()) / (_textBackground.ContentSize.height);
		_textBackground.AnchorPoint=new CGPoint(0.5f,0.5f);
		_textBackground.Position = new CGPoint(winSizeSprite.width*0.5f, _text.Position.y);
		_textBackground.Opacity=0;
		// One z below the text so the frame is drawn behind it.
		addChild(_textBackground, _text.ZOrder-1);
		_textBackground.runAction(CCFadeIn.actionWithDuration(0.3f));
	}
	
	public void showCountTextWithId(string strId, bool fadeIn)
	{
		// With fadeIn the old text and frame fade out and the new ones fade in; without it they
		// are swapped at once, so each counted event updates the number immediately.
		if (_text!=null)
		{
			if (fadeIn)
			{
				hideText();
			}
			else
			{
				removeChild(_text, false);
				_text=null;
			}
		}
		var winSize = Utils.winSize();
		// The message is a format string filled with the completed count and then the total, e.g.
		// 2 and 5 after the second of five events.
		_text = CCLabelTTF.labelWithString(NSString.stringWithFormat(@global.GET_TEXT(strId), _numEventsCompleted, _totalEventsToComplete), 
		                                   new CGSize(600*@global.IPTL(), 70*@global.IPTL()), 
		                                   UITextAlignment.UITextAlignmentCenter, 
		                                   UILineBreakMode.UILineBreakModeWordWrap, 
		                                   "BlairITC-Bold.ttf", 
		                                   30*@global.IPTL());
		// Always at the lower position; _lastTutorialText is not applied to count text.
		_text.Position=new CGPoint(winSize.width*0.5f, 45*@global.IPTL());
		addChild(_text);
		if (fadeIn)
		{
			_text.Opacity=0;
			_text.runAction(CCFadeIn.actionWithDuration(0.3f));
		}
		
		// The frame is rebuilt only if one already exists, so count text shown while no frame
		// exists gets none.
		if (_textBackground!=null)
		{
			if (fadeIn)
			{
				hideBackground();
			}
			else
			{
				removeChild(_textBackground, false);
				_textBackground=null;
			}
			
			var winSizeSprite = Utils.winSize();
			_textBackground = CCSprite.spriteWithSpriteFrameName("darkFrame.png");
			_textBackground.ScaleX = (1010 * @global.IPTL()) / (_textBackground.ContentSize.width);
			_textBackground.ScaleY = (160 * @global.IPTL()) / (_textBackground.ContentSize.height);
			_textBackground.AnchorPoint=new CGPoint(0.5f,0.5f);
			_textBackground.Position = new CGPoint(winSizeSprite.width*0.5f, _text.Position.y);
			addChild(_textBackground, _text.ZOrder-1);
			if (fadeIn)
			{
				_textBackground.Opacity=0;
				_textBackground.runAction(CCFadeIn.actionWithDuration(0.3f));
			}
		}
	}
	
	public void showCountTextWithId(string strId)
	{
		showCountTextWithId(strId, false);
	}
	
	public string stateToString(TutorialState state)
	{
		// Debug names for the states; any value outside the listed ones yields the fallback
		// string.
		switch (state)
		{
			case TutorialState.kTutorialBeginning:
				return "kTutorialBeginning";
			case TutorialState.kTutorialEntering:
				return "kTutorialEntering";
			case TutorialState.kTutorialRunning:
				return "kTutorialRunning";
			case TutorialState.kTutorialCounting:
				return "kTutorialCounting";
			case TutorialState.kTutorialFailing:
				return "kTutorialFailing";
			case TutorialState.kTutorialRestarting:
				return "kTutorialRestarting";
			case TutorialState.kTutorialCompleting:
				return "kTutorialCompleting";
			case TutorialState.kTutorialComplete:
				return "kTutorialComplete";
		}
		return "UNKNOWN STATE!!!";
	}
	
	public void registerForNotifications()
	{
		// The complete event is always subscribed; start, fail and restart events only when
		// configured.
		NSNotificationCenter.defaultCenter().addObserver(this, new SEL("checkCompletion"), _completeEvent, null);
		if (_startEvent!=null)
		{
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("startCounting"), _startEvent, null);
		}
		if (_failEvent!=null)
		{
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("failAndRetry"), _failEvent, null);
		}
		if (_restartEvent!=null)
		{
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("retry"), _restartEvent, null);
		}
		
	}
	
	public void changeStateTo(TutorialState state)
	{
		// Runs the entry actions of the new state, then resets _timePassed and stores the state;
		// during the switch _state still holds the previous state.
		switch (state)
		{
			case TutorialState.kTutorialBeginning:	// pre phase
			{
				// Per-frame updates start here, so the state machine begins ticking only after
				// start().
				scheduleUpdate();
				var tutorialTapAreas = Manager.sharedManager().GameLayer.tapAreas();
				// set tap area active for given button DONE
				if (_buttonId!=-1)
				{
					// Example: _buttonId 1 with three tap areas fades in area 1, with or without
					// its arrow per showArrow, and fades out areas 0 and 2.
					for (int i = 0; i<tutorialTapAreas.count();i++)
					{
						var tapArea=(TutorialTapArea)tutorialTapAreas.objectAtIndex(i);
						// enable only certain buttons for given tutorial
						if (i==_buttonId)
						{
							tapArea.fadeIn();
							if (!_shouldShowArrow)
								tapArea.hideArrow();
							else
								tapArea.showArrow();
						}
						else
						{
							tapArea.fadeOut();
						}
					}
				}
				else
				{
					for (int i = 0; i<tutorialTapAreas.count();i++)
					{
						var tapArea=(TutorialTapArea)tutorialTapAreas.objectAtIndex(i);
						tapArea.fadeOut();
					}
				}
				
				registerForNotifications();
				
				// set buttons to correct state
				if (_controlsSelector!=null)
				{
					// Invokes on CONTROL_MGR the method whose name the plist supplies as
					// controlsSelector.
					ObjectRTTID.performSelector(@global.CONTROL_MGR, NSObject.NSSelectorFromString(_controlsSelector));
				}
				break;
			}

			case TutorialState.kTutorialEntering:
				_numEventsCompleted=0;
				// post notification to change setup of gamelayer to tutorial setup
				if (_setupEvent!=null)
				{
					// The setup dictionary travels as the notification's userInfo.
					NSNotificationCenter.defaultCenter().postNotificationName(_setupEvent, null, _setupDictionary);
				}
				
				showTextWithId(_enterMsgId);
				// Without a start event the step counts as started on entry; otherwise
				// startCounting sets _started when that event arrives.
				if (_startEvent==null)
				{
					_started=true;
				}
				break;

			case TutorialState.kTutorialCounting:
				showCountTextWithId(_countMsgId, true);
				// set tap area active for given button DONE
				if (_buttonId!=-1)
				{
					var tutorialTapAreas = Manager.sharedManager().GameLayer.tapAreas();
					for (int i = 0; i<tutorialTapAreas.count();i++)
					{
						var tapArea=(TutorialTapArea)tutorialTapAreas.objectAtIndex(i);
						// enable only certain buttons for given tutorial
						if (i==_buttonId)
						{
							// Once counting begins, the arrow on the active button is hidden.
							tapArea.hideArrow();
						}
					}
				}
				break;

			case TutorialState.kTutorialRunning:
				if (_runningMsgId!=null)
					showTextWithId(_runningMsgId);
				break;

			case TutorialState.kTutorialFailing:
				// Clearing _started makes a re-entry wait for the start event again, if one is
				// configured.
				_started=false;
				showTextWithId(_failMsgId);
				break;

			case TutorialState.kTutorialRestarting:
				_started=false;
				showTextWithId(_retryMsgId);
				break;

			case TutorialState.kTutorialCompleting:
				hideText();
				hideBackground();
				// set tap area active for given button DONE
				if (_buttonId!=-1)
				{
					var tutorialTapAreas = Manager.sharedManager().GameLayer.tapAreas();
					for (int i = 0; i<tutorialTapAreas.count();i++)
					{
						var tapArea=(TutorialTapArea)tutorialTapAreas.objectAtIndex(i);
						// enable only certain buttons for given tutorial
						if (i==_buttonId)
						{
							tapArea.hideArrow();
						}
					}
				}
				break;

			case TutorialState.kTutorialComplete:
				// TutorialManager.nextTutorial listens for this and advances to the next screen.
				NSNotificationCenter.defaultCenter().postNotificationName("tutorialEnd", null);
				break;
		}
		
		_timePassed=0;
		_state=state;
	}
	
	// selectors needed to switch states of tutorial by notifications
	public void startCounting(NSNotification notification)
	{
		_started=true;
	}
	
	public void failAndRetry(NSNotification notification)
	{
		// The guard keeps repeated fail events from re-showing the fail text and resetting
		// _timePassed.
		if (_state!=TutorialState.kTutorialFailing)
		{
			changeStateTo(TutorialState.kTutorialFailing);
		}
	}
	
	public void retry(NSNotification notification)
	{
		if (_state!=TutorialState.kTutorialRestarting)
		{
			// If the player is in kPlayerBoostEnd when the retry happens, PLAYER_DIED_TUTORIAL is
			// posted before the restart text.
			if (Manager.sharedManager().GameLayer.Player.State == PlayerState.kPlayerBoostEnd)
			{
				NSNotificationCenter.defaultCenter().postNotificationName("PLAYER_DIED_TUTORIAL", null);
			}
			changeStateTo(TutorialState.kTutorialRestarting);
		}
	}
	
	public void update(float dt)
	{
		// Timed transitions below compare this against thresholds; changeStateTo resets it to
		// zero.
		_timePassed+=dt;
		switch (_state)
		{
			case TutorialState.kTutorialBeginning:
				// Entering is deferred to the first frame after start, so flags set right after
				// start, such as setupTextAsLastTutorial, apply to the enter text.
				changeStateTo(TutorialState.kTutorialEntering);
				break;
			case TutorialState.kTutorialEntering:
				// With a count message, Entering switches to Counting after 2.5 s.
				if (_countMsgId!=null && _timePassed>2.5f)
				{
					changeStateTo(TutorialState.kTutorialCounting);
				}
				else if (_countMsgId==null)
				{
					// Without one, the step moves to Running only once _started is true: after 2.5
					// s when no start event exists, or on the first frame after the start event
					// arrives.
					if (_timePassed>2.5f || (_started && StartEvent!=null))
					{
						if (_started==true)
							changeStateTo(TutorialState.kTutorialRunning);
					}
				}
				// spawn coins at give height
				if (_coinPatternId!=-1 && NSString.isEqualToString(CompleteEvent, "COLLECT_COIN"))
					Manager.sharedManager().GameLayer.createCoinsWithPatternIndex(_coinPatternId, _coinHeight);
				break;
			case TutorialState.kTutorialCounting:
				// spawn coins at give height
				if (_coinPatternId!=-1)
				{
					Manager.sharedManager().GameLayer.createCoinsWithPatternIndex(_coinPatternId, _coinHeight);
					// Reminder cycle: after 5 s without a counted event the enter text returns,
					// then after 2.5 s the count text; checkCompletion resets _timePassed on each
					// event. This runs only when a coin pattern is set.
					if (!_reminding)
					{
						if (_timePassed>5.0f)
						{
							showTextWithId(_enterMsgId);
							_reminding=true;
							_timePassed=0.0f;
						}
					}
					else if (_timePassed>2.5f)
					{
						// show text again
						_timePassed=0.0f;
						showCountTextWithId(_countMsgId, true);
						_reminding=false;
					}
				}
				break;
			case TutorialState.kTutorialFailing:
				// Auto-retry after 2.5 s applies only without a restart event; with one, the step
				// waits for it.
				if (_timePassed>2.5f && _restartEvent==null)	// this case should not happen, but be sure everything works proper
				{	
					retry(null);
				}
				break;
			case TutorialState.kTutorialRestarting:
				// A step without a retry message goes back to Entering on the next frame.
				if (_timePassed>2.5f || _retryMsgId==null)
				{
					changeStateTo(TutorialState.kTutorialEntering);
				}
				break;
			case TutorialState.kTutorialCompleting:
				// The tutorialEnd notification is posted inside this call, before the coins below
				// are requested.
				changeStateTo(TutorialState.kTutorialComplete);
				// spawn coins at give height
				if (_coinPatternId!=-1)
					Manager.sharedManager().GameLayer.createCoinsWithPatternIndex(_coinPatternId, _coinHeight);
				break;
			case TutorialState.kTutorialComplete:
				// make the tutorial manager delete this
				if (_waitingForFade==false)
				{
					reset();
				}
				break;
		}
	}
	
	public void start()
	{
		_started=false;
		changeStateTo(TutorialState.kTutorialBeginning);
	}
	
	public void checkCompletion(NSNotification notification)
	{
		// Example: numberOfEvents 3: events one and two refresh the count text while Counting and
		// restart its timer, the third moves to kTutorialCompleting and zeroes the counter. The
		// cast comparison admits completion only while the state's numeric value is below
		// kTutorialCompleting.
		_numEventsCompleted++;
		if (_numEventsCompleted >= _totalEventsToComplete && (int)_state<(int)TutorialState.kTutorialCompleting)
		{
			if (_shouldSpawnCoinsAtEnd)
			{
				// spawnCoinOnLeave triggers forceDistanceToSpawnNewCoinsTutorial on the game layer
				// before completing.
				Manager.sharedManager().GameLayer.forceDistanceToSpawnNewCoinsTutorial();
			}
			
			changeStateTo(TutorialState.kTutorialCompleting);
			_numEventsCompleted=0;
		}
		else if (_state==TutorialState.kTutorialCounting)
		{
			showCountTextWithId(_countMsgId);
			_timePassed=0;
		}
	}
	
	public void setupTextAsLastTutorial()
	{
		_lastTutorialText=true;
	}
}
