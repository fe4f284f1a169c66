/*
 * Tracks named pause requests, each with three flags: input, time and looped sounds. The effective
 * pause state is the logical OR of all active requests. Each request is added or replaced by
 * pause, removed by unpause, and every change recomputes the combined state. When a combined flag
 * changes, a notification is posted, and input changes are also pushed to the game layer. A
 * request can carry a callback that runs when that request is removed by unpause.
 */
using cocos2d;
using System.Runtime.CompilerServices;

public class PauseSystemEntry : NSObject
{
	protected string _name;
	
	protected bool _input;
	
	protected bool _time;
	
	protected bool _loopedSounds;
	
	public string EntryName
	{
		get 
		{ 
			return entryName(); 
		}
	}

	public string entryName()
	{
		return _name;
	}

	public bool Input
	{
		get
		{ 
			return input(); 
		}
		set  
		{ 
			setInput(value); 
		}
	}

	public bool input()
	{
		return _input;
	}

	public void setInput(bool input)
	{
		_input = input;
	}

	public bool Time
	{
		get
		{ 
			return time(); 
		}
		set  
		{ 
			setTime(value); 
		}
	}

	public bool time()
	{
		return _time;
	}

	public void setTime(bool time)
	{
		_time = time;
	}

	public bool LoopedSounds
	{
		get
		{ 
			return loopedSounds(); 
		}
		set  
		{ 
			setLoopedSounds(value); 
		}
	}

	public bool loopedSounds()
	{
		return _loopedSounds;
	}

	public void setLoopedSounds(bool loopedSounds)
	{
		_loopedSounds = loopedSounds;
	}
	
	/// <summary>
	/// The returned entry is autoreleased, so a caller that keeps it must hold its own reference,
	/// as the dictionary in PauseSystem does.
	/// </summary>
	public static object pauseSystemEntryWithName(string name, bool input, bool time, bool loopedSounds)
	{
		return new PauseSystemEntry().initWithName(name, input, time, loopedSounds).autorelease();
	}

	public virtual  object initWithName(string name, bool input, bool time, bool loopedSounds)
	{
		if (null != base.init())
		{
			// The name is copied, so later changes to the caller's string do not affect the entry.
			_name = NSString.stringWithString(name).retain();
			Input = input;
			Time = time;
			LoopedSounds = loopedSounds;
		}
		return this;
	}
	
	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR<string>(ref _name, false);
		base.dealloc();
	}

	/// <summary>
	/// ORs the other entry's flags into this one. A flag set here is never cleared by a merge.
	/// </summary>
	public void mergeWithEntry(PauseSystemEntry entry)
	{
		Input |= entry.Input;
		Time |= entry.Time;
		LoopedSounds |= entry.LoopedSounds;
	}

	public void clear()
	{
		Input = false;
		Time = false;
		LoopedSounds = false;
	}
	
	public void dump()
	{
	}
}

public class PauseSystem : NSObject
{
	/// <summary>
	/// Holds the combined state, rebuilt in updatePauseSate. The two dictionaries below are both
	/// keyed by request name.
	/// </summary>
	protected PauseSystemEntry _pauseState;
	
	protected NSMutableDictionary _pauseEntries;
	
	protected NSMutableDictionary _invocations;
	
	public override  object init()
	{
		if (null != base.init())
		{
			_pauseState = (PauseSystemEntry)new PauseSystemEntry().initWithName("__InternalPauseGlobalEntry__", false, false, false);
			_pauseEntries = new NSMutableDictionary().initWithCapacity(4);
			_invocations = new NSMutableDictionary().init();
		}
		return this;
	}
	
	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR<PauseSystemEntry>(ref _pauseState, false);
		@global.SAFE_RELEASE_VAR<NSMutableDictionary>(ref _pauseEntries, false);
		@global.SAFE_RELEASE_VAR<NSMutableDictionary>(ref _invocations, false);
		base.dealloc();
	}
	
	public bool isInputPaused()
	{
		return _pauseState.Input;
	}
	
	public bool IsTimePaused
	{
		get
		{ 
			return isTimePaused(); 
		}
	}

	public bool isTimePaused()
	{
		return _pauseState.Time;
	}

	public bool isLoopedSoundsPaused()
	{
		return _pauseState.LoopedSounds;
	}
	
	/// <summary>
	/// The old flags are kept first so only real transitions are announced. Example: with requests
	/// A(input) and B(time), unpausing A turns input from true to false. That posts
	/// InputPauseChanged and calls setInputPause(false), while time stays paused and posts nothing.
	/// </summary>
	public void updatePauseSate()
	{
		bool oldInputState = _pauseState.Input;
		bool oldTimeState = _pauseState.Time;
		bool oldLoopedSoundsState = _pauseState.LoopedSounds;
		_pauseState.clear();
		foreach (PauseSystemEntry item in (NSArray<object>)((NSDictionary)_pauseEntries).allValues() )
		{
			_pauseState.mergeWithEntry(item);
		}
		if (oldInputState != _pauseState.Input)
		{
			NSNotificationCenter.defaultCenter().postNotificationName("InputPauseChanged", this);
			// This needs the shared manager's game layer to be set whenever the input flag
			// changes.
			Manager.sharedManager().GameLayer.setInputPause(_pauseState.Input);
		}
		if (oldTimeState != _pauseState.Time)
		{
			NSNotificationCenter.defaultCenter().postNotificationName("TimePauseChanged", this);
		}
		if (oldLoopedSoundsState != _pauseState.LoopedSounds)
		{
			NSNotificationCenter.defaultCenter().postNotificationName("LoopedSoundsPauseChanged", this);
		}
		dumpPauseStates();
	}
	
	/// <summary>
	/// The stored invocation runs only on unpause of the same name. If the delegate or selector is
	/// null, an invocation already stored for that name is left in place.
	/// </summary>
	public void pause(string name, bool input, bool time, bool loopedSounds, NSObject @delegate, SEL selector)
	{
		NSMethodSignature signature = null;
		if (null != @delegate && null != selector)
		{
			signature = @delegate.methodSignatureForSelector(selector);
			NSInvocation inv = null;
			inv = NSInvocation.invocationWithMethodSignature(signature);
			inv.setTarget(@delegate);
			inv.setSelector(selector);
			_invocations.setObject(inv, name);
		}
		pause(name, input, time, loopedSounds);
	}

	/// <summary>
	/// Calling pause again with a name already in use replaces that request's flags rather than
	/// merging them.
	/// </summary>
	public void pause(string name, bool input, bool time, bool loopedSounds)
	{
		var entry = (PauseSystemEntry)_pauseEntries.objectForKey(name);
		if (null == entry)
		{
			entry = (PauseSystemEntry)PauseSystemEntry.pauseSystemEntryWithName(name, input, time, loopedSounds);
			_pauseEntries.setObject(entry, name);
		}
		entry.Input = input;
		entry.Time = time;
		entry.LoopedSounds = loopedSounds;
		updatePauseSate();
	}
	
	/// <summary>
	/// Unknown names are ignored. The callback runs before the request is removed and before the
	/// state is recomputed, so it still sees the old pause state.
	/// </summary>
	public void unpause(string name)
	{
		var entry = (PauseSystemEntry)_pauseEntries.objectForKey(name);
		if (null == entry)
		{
			return;
		}
		var invocation = (NSInvocation)_invocations.objectForKey(name);
		if (null != invocation)
		{
			invocation.invoke();
		}
		_pauseEntries.removeObjectForKey(name);
		_invocations.removeObjectForKey(name);
		updatePauseSate();
	}

	public bool isPauseIdActive(string name)
	{
		return null != _pauseEntries.objectForKey(name);
	}
	
	/// <summary>
	/// Removes every request without running any stored callbacks, then recomputes the state.
	/// </summary>
	public void clearAllPauseEntries()
	{
		_pauseEntries.removeAllObjects();
		_invocations.removeAllObjects();
		updatePauseSate();
	}
	
	public void dumpPauseStates()
	{
		_pauseState.dump();
		foreach (PauseSystemEntry item in (NSArray<object>)((NSDictionary)_pauseEntries).allValues() )
		{
			item.dump();
		}
	}
}
