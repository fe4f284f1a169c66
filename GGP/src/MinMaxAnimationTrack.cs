/*
 * Wraps two AnimationTracks, built from the "min" and "max" lists of one dictionary, and picks a
 * value between them at each x. Both inner tracks are built without game units, and rounding is
 * applied only here using this track's own flag.
 */
using cocos2d;

public class MinMaxAnimationTrack : AnimationTrack
{
	protected AnimationTrack _minTrack;

	protected AnimationTrack _maxTrack;

	public override object initWithDictionary(NSDictionary dic, bool gameUnits)
	{
		if (base.init() != null)
		{
			_minTrack = (AnimationTrack)new AnimationTrack().initWithDictionary(dic, "min", false);
			_maxTrack = (AnimationTrack)new AnimationTrack().initWithDictionary(dic, "max", false);
			_useGameUnits = gameUnits;
		}
		return this;
	}

	public override object initWithDictionary(NSDictionary dic)
	{
		return initWithDictionary(dic, false);
	}

	public override object initWithFile(string filename)
	{
		if (base.init() != null)
		{
			string filePath = CCFileUtils.fullPathFromRelativePath(filename);
			NSDictionary dic = NSDictionary.dictionaryWithContentsOfFile(filePath);
			return initWithDictionary(dic);
		}
		return this;
	}

	public override void dealloc()
	{
		ObjectExtensions.release(_minTrack);
		ObjectExtensions.release(_maxTrack);
		base.dealloc();
	}

	public override float valueForX(float xVal)
	{
		float pMin = _minTrack.valueForX(xVal);
		float pMax = _maxTrack.valueForX(xVal);
		// A new random pick is made on every call, so two calls with the same x can return
		// different values.
		float val = Utils.randomBetweenMin(pMin, pMax);
		return round(val);
	}

	public override float minValueForX(float xVal)
	{
		return round(_minTrack.valueForX(xVal));
	}

	public override float maxValueForX(float xVal)
	{
		return round(_maxTrack.valueForX(xVal));
	}
}
