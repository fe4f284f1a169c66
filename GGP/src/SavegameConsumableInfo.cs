/// <summary>
/// Holds a consumable's saved count and level, reusing the mission record but loading and saving
/// only those two keys.
/// </summary>
public class SavegameConsumableInfo : SavegameMissionInfo
{
	public override object initWithDictionary(NSDictionary dic)
	{
		if (base.init() != null)
		{
			// base.init() runs the mission defaults first, so maxCount stays -1 and the consumable
			// name stays "consumable".
			_currentCount = ObjectExtensions.intValue(dic.objectForKey("currentCount"));
			_currentLevel = ObjectExtensions.intValue(dic.objectForKey("currentLevel"));
			_currentName = null;
			_validData = true;
		}
		return this;
	}

	public override object init()
	{
		if (base.init() != null)
		{
			_currentCount = 0;
			// Fresh consumables start at level 1, while the mission default is 0.
			_currentLevel = 1;
		}
		return this;
	}

	public override void writeToDictionary(NSDictionary dic)
	{
		dic.setValue(NSNumber.numberWithInt(_currentCount), "currentCount");
		dic.setValue(NSNumber.numberWithInt(_currentLevel), "currentLevel");
	}

	public override void validateData()
	{
		_validData = true;
	}
}
