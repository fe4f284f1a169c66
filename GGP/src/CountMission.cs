using System;

/// <summary>
/// Counts its start event up to "maxCount"; a reset event sets the count back to zero, unless the
/// mission is done. The count is its saved progress, so a mission counted to the end loads as done.
/// </summary>
public class CountMission : MYMission
{
	protected int _count;
	protected int _maxCount;

	public override void setupLevelsWithDictionary(NSDictionary d)
	{
		_maxCount = ObjectExtensions.intValue(d.objectForKey("maxCount"));
	}

	public override void count(NSNotification notification)
	{
		_count++;
		checkForCompletion();
	}

	public override void reset(NSNotification notification)
	{
		if (!isDone())
		{
			_count = 0;
		}
	}

	public override void checkForCompletion()
	{
		if (_count >= _maxCount)
		{
			markAsCompleted();
		}
	}

	/// <summary>
	/// Back to the pool one level higher, with the same target, as the mission's text names it.
	/// </summary>
	public override void levelUp()
	{
		_currentLevel++;
		_count = 0;
		_isCompleted = false;
		_wasSkipped = false;
	}

	public override string description()
	{
		return _description;
	}

	public override string completedDescription()
	{
		return _completedDescription;
	}

	public override void saveIntoInfo(SavegameMissionInfo info)
	{
		// A skipped mission is saved as counted to the end, so it loads as done.
		info.CurrentCount = _wasSkipped ? _maxCount : _count;
		info.MaxCount = _maxCount;
	}

	public override void loadWithInfo(SavegameMissionInfo info)
	{
		_count = info.CurrentCount;
	}
}
