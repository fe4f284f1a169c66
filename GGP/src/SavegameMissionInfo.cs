/// <summary>
/// Keeps one mission's saved progress (count, level, unlocking player level, name, maximum count
/// and the consumable that completes it) and converts it to and from a dictionary. Either init()
/// sets defaults or initWithDictionary loads a saved record, and writeToDictionary writes those
/// same keys back. Each field has a getter/setter method pair plus a property that wraps them.
/// Subclasses override the init, write and validate steps.
/// </summary>
public class SavegameMissionInfo : NSObject
{
	protected string _currentName;

	protected int _currentLevel;

	protected int _currentCount;

	protected int _nextAllowedPlayerLevel;

	/// <summary>
	/// Set true on every load, and validateData also only sets it; only setValidData can make it
	/// false.
	/// </summary>
	protected bool _validData;

	/// <summary>
	/// -1 after init(); a loaded record takes whatever "maxCount" holds.
	/// </summary>
	protected int _maxCount;

	protected string _consumableToComplete;

	public int CurrentCount
	{
		get { return currentCount(); }
		set { setCurrentCount(value); }
	}

	public int currentCount()
	{
		return _currentCount;
	}

	public void setCurrentCount(int currentCount)
	{
		_currentCount = currentCount;
	}

	public int CurrentLevel
	{
		get { return currentLevel(); }
		set { setCurrentLevel(value); }
	}

	public int currentLevel()
	{
		return _currentLevel;
	}

	public void setCurrentLevel(int currentLevel)
	{
		_currentLevel = currentLevel;
	}

	public int NextAllowedPlayerLevel
	{
		get { return nextAllowedPlayerLevel(); }
		set { setNextAllowedPlayerLevel(value); }
	}

	public int nextAllowedPlayerLevel()
	{
		return _nextAllowedPlayerLevel;
	}

	public void setNextAllowedPlayerLevel(int nextAllowedPlayerLevel)
	{
		_nextAllowedPlayerLevel = nextAllowedPlayerLevel;
	}

	public string CurrentName
	{
		get { return currentName(); }
		set { setCurrentName(value); }
	}

	public string currentName()
	{
		return _currentName;
	}

	public void setCurrentName(string currentName)
	{
		_currentName = currentName;
	}

	public bool ValidData
	{
		get { return validData(); }
		set { setValidData(value); }
	}

	public bool validData()
	{
		return _validData;
	}

	public void setValidData(bool validData)
	{
		_validData = validData;
	}

	public string ConsumableToComplete
	{
		get { return consumableToComplete(); }
		set { setConsumableToComplete(value); }
	}

	public string consumableToComplete()
	{
		return _consumableToComplete;
	}

	public void setConsumableToComplete(string consumableToComplete)
	{
		_consumableToComplete = consumableToComplete;
	}

	public int MaxCount
	{
		get { return maxCount(); }
		set { setMaxCount(value); }
	}

	public int maxCount()
	{
		return _maxCount;
	}

	public void setMaxCount(int maxCount)
	{
		_maxCount = maxCount;
	}

	public virtual object initWithDictionary(NSDictionary dic)
	{
		// base.init() here is NSObject's, so init()'s defaults such as maxCount -1 are not
		// applied; every field is read from the dictionary instead.
		if (base.init() != null)
		{
			_currentCount = ObjectExtensions.intValue(dic.objectForKey("currentCount"));
			_currentLevel = ObjectExtensions.intValue(dic.objectForKey("currentLevel"));
			_nextAllowedPlayerLevel = ObjectExtensions.intValue(dic.objectForKey("nextAllowedPlayerLevel"));
			CurrentName = (string)dic.objectForKey("currentName");
			_validData = true;
			_maxCount = ObjectExtensions.intValue(dic.objectForKey("maxCount"));
			// Falls back to "consumable", the same default init() uses, whenever the stored value
			// is not a string.
			if (ObjectRTTID.isKindOfClass(dic.objectForKey("consumableName"), typeof(string)))
			{
				ConsumableToComplete = (string)dic.objectForKey("consumableName");
			}
			else
			{
				ConsumableToComplete = "consumable";
			}
		}
		return this;
	}

	public override object init()
	{
		if (base.init() != null)
		{
			_currentCount = 0;
			_currentLevel = 0;
			_maxCount = -1;
			ConsumableToComplete = "consumable";
		}
		return this;
	}

	public override void dealloc()
	{
		// Releases the two string references before the base teardown.
		CurrentName = null;
		ConsumableToComplete = null;
		base.dealloc();
	}

	public virtual void writeToDictionary(NSDictionary dic)
	{
		dic.setValue(NSNumber.numberWithInt(_currentCount), "currentCount");
		dic.setValue(NSNumber.numberWithInt(_currentLevel), "currentLevel");
		dic.setValue(NSNumber.numberWithInt(_nextAllowedPlayerLevel), "nextAllowedPlayerLevel");
		dic.setValue(CurrentName, "currentName");
		dic.setValue(NSNumber.numberWithInt(_maxCount), "maxCount");
		// Saved under "consumableName", the key initWithDictionary reads it back from; _validData
		// is not saved.
		dic.setValue(ConsumableToComplete, "consumableName");
	}

	/// <summary>
	/// Overridable hook; here it only marks the data valid without checking any field.
	/// </summary>
	public virtual void validateData()
	{
		_validData = true;
	}
}
