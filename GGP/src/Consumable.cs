/// <summary>
/// Tracks one purchasable consumable. Its cost, icon and per-level values come from a game-info
/// dictionary, while its level and stock are loaded from and saved to the shared savegame entry
/// keyed by its lowercased name. Activation posts a USE_CONSUMABLE notification, runs the subclass
/// hook doActivation, marks the item active and takes one from stock. Subclasses supply
/// notificationName and may override readableValue to change how level values appear in the text
/// helpers. Level and stock changes call doSave, which writes the whole savegame.
/// </summary>
public class Consumable: NSObject
{
	protected string _iconName;
	protected int _cost;
	protected NSMutableArray _levels;
	protected string _name;
	/// <summary>
	/// Level read from the savegame; levelUp stops at 4, and level N reads entry N-1 of _levels.
	/// </summary>
	protected int _currentLevel;
	protected int _stock;
	protected bool _active;
	/// <summary>
	/// Set by delayedDecreaseStock and cleared by activate and itemWasRemoved; when set,
	/// itemWasRemoved skips its own stock decrease and coin refund.
	/// </summary>
	protected bool _stockDecreased;

	public int Stock
	{
		get { return stock(); }
	}
	public int stock()
	{
		return _stock;
	}

	public string IconName
	{
		get { return iconName(); }
		set { setIconName(value); }
	}
	public string iconName()
	{
		return _iconName;
	}
	public void setIconName(string iconName)
	{
		_iconName = iconName;
	}
	
	public string Name
	{
		get { return name(); }
		set { setName(value); }
	}
	public string name()
	{
		return _name;
	}
	public void setName(string name)
	{
		_name = name;
	}

	public bool Active
	{
		get { return active(); }
	}
	public bool active()
	{
		return _active;
	}

	public int Cost
	{
		get { return cost(); }
	}
	public int cost()
	{
		return _cost;
	}
	
	public int CurrentLevel
	{
		get { return currentLevel(); }
	}
	public int currentLevel()
	{
		return _currentLevel;
	}

	public static string textForConsumableLevel(Consumable c)
	{
		// Level 4 is the cap kept by levelUp; it shows as MAX only when the current language is
		// English, otherwise as the number.
		if (c.CurrentLevel == 4)
		{
			if (NSObject.CurrentLanguage != "en")
			    return NSString.stringWithFormat("%d", c.CurrentLevel);
			else 
				return "MAX";
		}
		else
		{
			return NSString.stringWithFormat("%d", c.CurrentLevel);
		}
	}

	public virtual object initWithName(string name, NSDictionary info)
	{
		if (init() != null)
		{
			// Must be set before loadPlayerInfo, since doLoad looks up the savegame entry by
			// _name.
			Name = name.lowercaseString();
			loadGameInfo(info);
			loadPlayerInfo();
			
			_active = false;
			_stockDecreased = false;
		}
			
		return this;
		
	}

	public override void dealloc()
	{
		IconName = null;
		
		base.dealloc();
	}

	public void loadGameInfo(NSDictionary info)
	{
		_cost = ((NSObject)info.objectForKey("cost")).intValue();
		IconName = (string)info.objectForKey("icon");
		
		// Values keep their listed order; a missing levels key leaves the list empty.
		_levels = new NSMutableArray().initWithCapacity(4);
		NSArray array = (NSArray)info.objectForKey("levels");
		if (array != null)
		{
			foreach (NSNumber val in array)
			{
				_levels.addObject((object)val);
			}
		}
	}
	
	public void loadPlayerInfo()
	{
		doLoad();
	}

	public void levelUp()
	{
		if (_currentLevel < 4)
		{
			_currentLevel++;
			doSave();
		}
	}

	public void setActive()
	{
		_active = true;
	}

	public void activate()
	{
		NSDictionary userInfo = NSDictionary.dictionaryWithObject(notificationName(), "consumable");
		NSNotificationCenter.defaultCenter().postNotificationName("USE_CONSUMABLE",null,userInfo);
		
		doActivation();
		
		setActive();

		// The flag is cleared here, and decreaseStock below still runs whether or not it was set.
		if (_stockDecreased)
		{
			_stockDecreased = false;
		}
		decreaseStock();
	}

	public virtual void doActivation()
	{
		
	}

	/// <summary>
	/// Level N reads entry N-1, so level 1 maps to index 0. With 3 entries, level 5 is clamped to
	/// the last entry. Level 0 has no entry and gives 0.
	/// </summary>
	public float valueForLevel(int level)
	{
		if (level >= 1 && level <= _levels.count())
		{
			return ((NSObject)_levels.objectAtIndex((uint)(level-1))).floatValue();
		}
		else if (level > _levels.count())
		{
			return ((NSObject)_levels.objectAtIndex((uint)(_levels.count()-1))).floatValue();
		}
		return 0.0f;
	}

	public float valueForCurrentLevel()
	{
		return valueForLevel(_currentLevel);
	}
	
	public bool hasStock()
	{
		return _stock > 0;
	}

	public void increaseStock()
	{
		this._stock++;
	    doSave();
	}
	public void delayedDecreaseStock()
	{
		hasStock();
		_stockDecreased = true;
	}
	public void decreaseStock()
	{
		hasStock();
	    this._stock--;
		
	    doSave();
	}
	
	public bool stockDecreased()
	{
		return _stockDecreased;
	}

	public virtual float readableValue(float realValue)
	{
		return realValue;
	}
	
	public float upgradeIncrementValue()
	{
		// With levels [10, 15, 20] at level 1 the increment is 15 - 10 = 5; at level 3 the next
		// level clamps to 20, giving 0.
		float increment = valueForLevel(_currentLevel + 1) - valueForLevel(_currentLevel);
		return readableValue(increment);
	}

	public string nameText()
	{
		return @global.GET_TEXT(NSString.stringByAppendingString(this._name.lowercaseString(), "_text"));
	}
	public string genericDescriptionText()
	{
		return @global.GET_TEXT(NSString.stringByAppendingString(this._name.lowercaseString(), "_desc"));
	}
	
	public string valueDescritionTextForLevel(int level)
	{
		return NSString.stringWithFormat(@global.GET_TEXT(NSString.stringByAppendingString(this._name.lowercaseString(), "_value")), Utils.sharedUtils().formattedNumberStringFromFloat(readableValue(valueForLevel(level))));
	}
	
	public string valueDescritionText()
	{
		return valueDescritionTextForLevel(_currentLevel);
	}
	
	public string upgradeIncrementText()
	{
		return NSString.stringWithFormat(@global.GET_TEXT(NSString.stringByAppendingString(this._name.lowercaseString(), "_upgrade")), Utils.sharedUtils().formattedNumberStringFromFloat(upgradeIncrementValue()));
	}
	
	public int price()
	{
		return _cost;
	}

	public void itemWasRemoved()
	{
		NSDictionary extraInfo = null;

		// When a delayed decrease is pending, only the flag is reset and the notification carries
		// no extra info; otherwise stock drops by one, is saved, and _cost goes out under the
		// coins key.
		if (_stockDecreased)
		{
			_stockDecreased = false;
		}
		else
		{
			decreaseStock();
			doSave();
			
			extraInfo = NSDictionary.dictionaryWithObject(NSNumber.numberWithInt(_cost), "coins");
		}
		
		NSNotificationCenter.defaultCenter().postNotificationName("consumableReturned", this, extraInfo);
	}

	public void doSave()
	{
		// Copies level and stock into this consumable's savegame entry, then writes the whole
		// savegame.
		SavegameConsumableInfo info = Savegame.sharedSavegame().getInfoForConsumableWithName(_name);
		info.CurrentLevel = _currentLevel;
		info.CurrentCount = _stock;
		Savegame.sharedSavegame().writeSavegameInfo();
	}
	
	public void doLoad()
	{
		SavegameConsumableInfo info = Savegame.sharedSavegame().getInfoForConsumableWithName(_name);
        _currentLevel = info.CurrentLevel;
		_stock = info.CurrentCount;
	}
	
	public void reset()
	{
		_active = false;
	}

	public virtual string notificationName()
	{
		// Empty by default; subclasses return the value placed under the consumable key of the
		// notifications posted on activation.
		return "";
	}
}
