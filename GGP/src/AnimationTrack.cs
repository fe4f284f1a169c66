/*
 * Builds a piecewise lookup from an ordered list of points, read from a property-list file or a
 * dictionary, and answers the value at a given x. Loading turns each entry into a TrackPoint and
 * pairs neighbouring points into TrackArea segments. Lookups clamp outside the first and last area
 * and otherwise ask the first area that claims x. Both lists are owned here and deleted by
 * destroyTrack, which dealloc and newTrackLoaded call before anything is rebuilt.
 */
using cocos2d;

public class AnimationTrack : GameObject
{
	protected string _fullPath;
	/// <summary>
	/// Cached area count, used as the upper bound by every lookup and set at the end of
	/// loadPointsFromDictionary.
	/// </summary>
	protected uint _numAreas;
	protected bool _useGameUnits;

	private std.vector<TrackPoint> _trackPoints = new std.vector<TrackPoint>();
	private std.vector<TrackArea> _trackAreas = new std.vector<TrackArea>();

	public bool UsesGameUnits
	{
		get { return usesGameUnits(); }
	}

	public bool usesGameUnits()
	{
		return _useGameUnits;
	}

	public virtual object initWithFile(string filename)
	{
		if (base.init() != null)
		{
			_fullPath = ObjectExtensions.retain(Utils.sharedResourcePath(filename));
			// A missing or unreadable file makes the initializer return null instead of a
			// half-built track.
			if (!loadPoints())
			{
				return null;
			}
			_useGameUnits = false;
		}
		return this;
	}

	public virtual object initWithDictionary(NSDictionary dic, bool gameUnits)
	{
		if (base.init() != null)
		{
			if (dic == null)
			{
				return null;
			}
			loadPointsFromDictionary(dic, "points");
			_useGameUnits = gameUnits;
		}
		return this;
	}

	public virtual object initWithDictionary(NSDictionary dic)
	{
		return initWithDictionary(dic, false);
	}

	/// <summary>
	/// This overload does not reject a null dictionary.
	/// </summary>
	public virtual object initWithDictionary(NSDictionary dic, string name, bool gameUnits)
	{
		if (base.init() != null)
		{
			loadPointsFromDictionary(dic, name);
			_useGameUnits = gameUnits;
		}
		return this;
	}

	public virtual object initWithDictionary(NSDictionary dic, string name)
	{
		return initWithDictionary(dic, name, false);
	}

	public void destroyTrack()
	{
		uint num = (uint)_trackPoints.size();
		for (uint i = 0u; i < num; i++)
		{
			@global.delete<TrackPoint>(_trackPoints[(int)i]);
		}
		_trackPoints.clear();
		num = (uint)_trackAreas.size();
		for (uint j = 0u; j < num; j++)
		{
			@global.delete<TrackArea>(_trackAreas[(int)j]);
		}
		_trackAreas.clear();
	}

	public override void dealloc()
	{
		ObjectExtensions.release(_fullPath);
		destroyTrack();
		base.dealloc();
	}

	/// <summary>
	/// Rebuilds the track from the file path stored by initWithFile, deleting the current points
	/// and areas first.
	/// </summary>
	public void newTrackLoaded(NSNotification notification)
	{
		destroyTrack();
		loadPoints();
	}

	/// <summary>
	/// Parses like the loop in loadPointsFromDictionary: a missing nextY falls back to y, so {x 5,
	/// y 2} gives a point with y 2 and nextY 2.
	/// </summary>
	public TrackPoint createTrackPointFromDictionary(NSDictionary d)
	{
		float xVal = ObjectExtensions.floatValue(d.objectForKey("x"));
		float pY = ObjectExtensions.floatValue(d.objectForKey("y"));
		bool cont = ObjectExtensions.boolValue(d.objectForKey("continuous"));
		NSNumber pNextY = (NSNumber)d.objectForKey("nextY");
		float nextY = pY;
		if (pNextY != null)
		{
			nextY = ObjectExtensions.floatValue(pNextY);
		}
		return new TrackPoint(xVal, pY, cont, nextY);
	}

	public void loadPointsFromDictionary(NSDictionary dic, string name)
	{
		NSArray array = (NSArray)dic.objectForKey(name);
		uint count = (uint)array.count();
		if (array != null)
		{
			foreach (NSDictionary d in array)
			{
				float xVal = ObjectExtensions.floatValue(d.objectForKey("x"));
				float pY = ObjectExtensions.floatValue(d.objectForKey("y"));
				bool cont = ObjectExtensions.boolValue(d.objectForKey("continuous"));
				float nextY = ObjectExtensions.floatValue(d.objectForKey("nextY"));
				// Tested on the raw key because a missing nextY must default to this point's own
				// y.
				if (d.objectForKey("nextY") == null)
				{
					nextY = pY;
				}
                TrackPoint pt = new TrackPoint(xVal, pY, cont, nextY);
                _trackPoints.push_back(pt);
			}
		}
		count = (uint)_trackPoints.size();
		// Each area spans two neighbouring points, so points at x 0, 10 and 20 give the areas 0-10
		// and 10-20.
		for (uint j = 0u; j < count - 1u; j++)
		{
            TrackArea ta = new TrackArea(_trackPoints[(int)j], _trackPoints[(int)j + 1]);
            _trackAreas.push_back(ta);
		}
		// A last point that is not continuous gets an extra area from itself to itself, so the
		// example above ends with three areas, the last spanning 20-20.
		if (!_trackPoints[(int)count - 1].continuous)
		{
            TrackArea ta2 = new TrackArea(_trackPoints[(int)count - 1], _trackPoints[(int)count - 1]);
            _trackAreas.push_back(ta2);
		}
		_numAreas = (uint)_trackAreas.size();
	}

	public bool loadPoints()
	{
		NSDictionary dictionaryWithContentsOfFile = NSDictionary.dictionaryWithContentsOfFile(_fullPath);
		if (dictionaryWithContentsOfFile == null)
		{
			return false;
		}
		loadPointsFromDictionary(dictionaryWithContentsOfFile, "points");
		return true;
	}

	/// <summary>
	/// Below the first area's startX this returns that area's startY, and above the last area's
	/// endX it returns that area's endY. Otherwise the first area whose isXInTrack accepts x
	/// answers; if none accepts it, the loop finishes on the last area and that area's valueForX is
	/// used.
	/// </summary>
	public float calcValueForX(float xVal)
	{
		TrackArea trackArea = null;
		TrackArea trackArea2 = _trackAreas[0];
		if (xVal < trackArea2.startX)
		{
			return trackArea2.startY;
		}
		TrackArea trackArea3 = _trackAreas[(int)_numAreas - 1];
		if (xVal > trackArea3.endX)
		{
			return trackArea3.endY;
		}
		for (uint i = 0u; i < _numAreas; i++)
		{
			trackArea = _trackAreas[(int)i];
			if (trackArea.isXInTrack(xVal))
			{
				break;
			}
		}
		if (trackArea != null)
		{
			return trackArea.valueForX(xVal);
		}
		return -1f;
	}

	public virtual float valueForX(float xVal)
	{
		float val = calcValueForX(xVal);
		return round(val);
	}

	/// <summary>
	/// Here min and max equal the plain value; MinMaxAnimationTrack overrides both to read its two
	/// bounding tracks.
	/// </summary>
	public virtual float minValueForX(float xVal)
	{
		return valueForX(xVal);
	}
	public virtual float maxValueForX(float xVal)
	{
		return valueForX(xVal);
	}

	/// <summary>
	/// Same clamping and search as calcValueForX, but returns the area index: 0 below the start,
	/// and _numAreas - 1 above the end or when no area accepts x, because the loop then leaves i
	/// equal to _numAreas.
	/// </summary>
	public int areaNumberForX(float xVal)
	{
		TrackArea trackArea = null;
		TrackArea trackArea2 = _trackAreas[0];
		if (xVal < trackArea2.startX)
		{
            return 0;
		}
		TrackArea trackArea3 = _trackAreas[(int)_numAreas - 1];
		if (xVal > trackArea3.endX)
		{
            return (int)_numAreas - 1;
		}
		uint i = 0u;
		for (; i < _numAreas; i++)
		{
			trackArea = _trackAreas[(int)i];
			if (trackArea.isXInTrack(xVal))
			{
                    break;
			}
		}
		if (trackArea != null)
		{
			if (i <= _numAreas - 1u)
			{
                return (int)i;
			}
			else
			{
				return (int)_numAreas - 1;
			}
		}
		return -1;
	}

    public void setDimensions(CGSize size)
    {
        ContentSize = size;
    }

    public float trackDuration()
    {
        TrackArea lta = _trackAreas[(int) _numAreas - 1];
        return lta.endX;
    }

    /// <summary>
    /// The cast binds to val alone, so the value is truncated toward zero before scaling: 3.7
    /// becomes 3 * GUTL() and -2.5 becomes -2 * GUTL().
    /// </summary>
    public float round(float val)
    {
        if(_useGameUnits)
        {
            return(float) ((int) val*@global.GUTL());
        }
        return val;
    }
}
