/*
 * Singleton holding the folder paths, the window size captured at init and a decimal number
 * formatter, plus small point and interpolation helpers. sharedUtils creates the instance lazily
 * with double-checked locking. allocWithZone, copyWithZone and the retain and release overrides
 * stop a second instance from being made or freed. winSize and the folder-path getters go through
 * sharedUtils, so the first call also captures the CCDirector window size.
 */
using System;
using Microsoft.Xna.Framework;

public partial class Utils : NSObject
{
	protected string _documentsFolderPath;
	protected string _cachesFolderPath;
	protected CGSize _realWinSize;
	protected NSNumberFormatter _decimalNumberFormatter;
	
	private static Utils sharedUtils_ = null;
	
	/// <summary>
	/// The window size is read from CCDirector only here, so winSize() keeps returning the size
	/// from the first sharedUtils call.
	/// </summary>
	public override Object init()
	{
		if(base.init() != null)
		{
			_documentsFolderPath = "";
			_cachesFolderPath = null;
			
			_decimalNumberFormatter = new NSNumberFormatter().init();
			_decimalNumberFormatter.setNumberStyle(NSNumberFormatterStyle.NSNumberFormatterDecimalStyle);
			
			CCDirector director = CCDirector.sharedDirector();
			_realWinSize = director.winSize();
		}
		return this;
	}
	
	public override void dealloc()
	{
		
		@global.SAFE_RELEASE_VAR(ref _documentsFolderPath, false);
		@global.SAFE_RELEASE_VAR(ref _cachesFolderPath, false);
		@global.SAFE_RELEASE_VAR(ref _decimalNumberFormatter, false);
		
		base.dealloc();
	}
	
	public static Utils sharedUtils()
	{
		if(sharedUtils_ == null)
		{
			lock(typeof(Utils))
			{
				if(sharedUtils_ == null)
					sharedUtils_ = (Utils)new Utils().init();
			}
		}
		return sharedUtils_;
	}
	
	/// <summary>
	/// Returns a new allocation only while no instance exists; every later call returns null.
	/// </summary>
	public static object allocWithZone(NSZone zone)
	{
		lock(typeof(Utils))
		{
			if(sharedUtils_ == null)
			{
				sharedUtils_ = NSObject.allocWithZone<Utils>(zone);
				return sharedUtils_;
			}
		}
		return null;
	}
	
	public override object copyWithZone(NSZone zone)
	{
		return this;
	}
	
	public object retain()
	{
		return this;
	}
	
	public override int retainCount()
	{
		return int.MaxValue;
	}
	
	public void release()
	{
	}
	
	public object autorelease()
	{
		return this;
	}
	
	public string formattedNumberStringFromString(string numberString)
	{
		NSNumber number = _decimalNumberFormatter.numberFromString(numberString);
		string result = _decimalNumberFormatter.stringFromNumber(number);
		return result;
	}
	
	public string formattedNumberStringFromInt(int number)
	{
		string result = _decimalNumberFormatter.stringFromNumber(NSNumber.numberWithInt(number));
		return result;
	}
	
	public string formattedNumberStringFromFloat(float number)
	{
		string result = _decimalNumberFormatter.stringFromNumber(NSNumber.numberWithFloat(number));
		return result;
	}
	
	public int intFromFormattedString(string numberString)
	{
		NSNumber number = _decimalNumberFormatter.numberFromString(numberString);
		return number.intValue();
	}
	
	#region Static methods
	
	public static CGSize winSize()
	{
		return sharedUtils()._realWinSize;
	}
	
	public static CGPoint ccpMin(CGPoint p1, CGPoint p2)
	{
		return new CGPoint(@global.MIN(p1.x, p2.x), @global.MIN(p1.y, p2.y));
	}
	
	public static CGPoint ccpMax(CGPoint p1, CGPoint p2)
	{
		return new CGPoint(@global.MAX(p1.x, p2.x), @global.MAX(p1.y, p2.y));
	}


	const string POINT_X = "x";
	const string POINT_Y = "y";
	
	public static float lerp(float start, float end, float factor) {
		return (end - start) * factor + start;
	}

	/// <summary>
	/// Clamps factor to [0, 1] first: start 10, end 20, factor 1.5 gives 20.
	/// </summary>
	public static float containedLerp(float start, float end, float factor) {
		if (factor < 0)
			return start;
		if (factor > 1)
			return end;

		return (end - start) * factor + start;
	}
	
	public static CGPoint lerpPointFrom(CGPoint start, CGPoint end, float factor) {
		return new CGPoint((end.x - start.x) * factor + start.x, (end.y - start.y) * factor + start.y);
	}
	
	/// <summary>
	/// Truncates each coordinate toward zero at two decimals (3.149 becomes 3.14, -1.239 becomes
	/// -1.23); cgPointFromDictionaryRepresentation reads the same "x" and "y" keys back.
	/// </summary>
	public static NSDictionary cgPointMakeDictionaryRepresentation(CGPoint point)
	{
			object[] objects = { NSNumber.numberWithFloat((int)(point.x * 100) / 100.0f), POINT_X, NSNumber.numberWithFloat((int)(point.y * 100)/100.0f), POINT_Y, null };
			return NSDictionary.dictionaryWithObjectsAndKeys(objects);
	}
	
	public static CGPoint cgPointFromDictionaryRepresentation(NSDictionary dictionary)
	{		
		CGPoint point = new CGPoint();
		point.x = dictionary.objectForKey(POINT_X).floatValue();
		point.y = dictionary.objectForKey(POINT_Y).floatValue();
		
		return point;
	}

	
	const string PASSWORD = @"PASSWORD_PLACEHOLDER";
	
	#endregion
}
