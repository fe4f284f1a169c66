using System;

/// <summary>
/// Counts the distance travelled while the player travels as "travelType" says (0 on a lift or
/// surface, 1 in the air, -1 any way), from the distance the game layer gives each tick.
/// </summary>
public class TravelMission : CountMission
{
	protected int _travelType;
	protected bool _counting;
	protected int _countAtStart;
	protected float _distanceAtStart;
	protected float _distance;
	protected GameLayer _gameLayer;

	public override void setupLevelsWithDictionary(NSDictionary d)
	{
		base.setupLevelsWithDictionary(d);
		_travelType = ObjectExtensions.intValue(d.objectForKey("travelType"));
	}

	/// <summary>
	/// The game layer keeps its list while it lives, so the mission registers once per layer. A
	/// run starts on the surface: the player sets that travel type when it is built.
	/// </summary>
	public override void prepareForGameStart()
	{
		GameLayer layer = Manager.sharedManager().GameLayer;
		if (_gameLayer != layer)
		{
			_gameLayer = layer;
			layer.registerTravelMission(this);
		}
		_distance = 0;
		startStretch(TravelType.kTravelTypeInSurface);
	}

	public void startStretch(TravelType type)
	{
		_counting = _travelType < 0 || _travelType == (int)type;
		_countAtStart = _count;
		_distanceAtStart = _distance;
	}

	public void travelTypeChangedTo(TravelType type, float distance)
	{
		_distance = distance;
		startStretch(type);
	}

	/// <summary>
	/// A mission that left its slot stays in the layer's list, so only active ones count.
	/// </summary>
	public void updateDistanceTravelled(float distance)
	{
		_distance = distance;
		if (_counting && _isActive)
		{
			_count = _countAtStart + (int)(_distance - _distanceAtStart);
			checkForCompletion();
		}
	}

	/// <summary>
	/// The distance comes from the game layer; the start event, which doActivate needs, adds nothing.
	/// </summary>
	public override void count(NSNotification notification)
	{
	}

	public void stopCounting()
	{
		_counting = false;
	}

	public override void reset(NSNotification notification)
	{
		base.reset(notification);
		_countAtStart = _count;
		_distanceAtStart = _distance;
	}
}
