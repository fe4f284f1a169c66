/*
 * Holds two object references as a copyable value whose equality compares both elements with
 * ObjectExtensions.isEqual.
 */
using System.Linq;

public class Pair : NSObject, NSCopying
{
	protected object _first;
	protected object _second;

	public object First
	{
		get {return first(); }
		set {setFirst(value); }
	}

	public object first() { return _first; }

	public void setFirst(object first) { _first = (first); }

	public object Second
	{
		get {return second(); }
		set {setSecond(value); }
	}

	public object second() { return _second; }

	public void setSecond(object second) { _second = (second); }

	/// <summary>
	/// A pair with both elements null.
	/// </summary>
	public static object pair() { return Pair.pairWithFirst(null, null); }

	public static object pairWithFirst(object first, object second) { return ObjectExtensions.autorelease(new Pair().initWithFirst(first, second)); }

	public virtual object initWithFirst(object first, object second)
	{
		if(base.init() != null)
		{
			First = first;
			Second = second;
		}

		return this;
	}

	public override object copyWithZone(NSZone zone) {
		// The copy is returned without autorelease, and it shares the same two element objects
		// rather than copying them.
		return new Pair().initWithFirst(First, Second);
	}

	public override void dealloc()
	{
		First = null;
		Second = null;

		base.dealloc();
	}

	public override bool isEqual(object that)
	{
		// Anything that is not a Pair, including null, is unequal.
		if(that is Pair)
		{
			Pair p = (Pair)that;
			return ObjectExtensions.isEqual(p.First, First) && ObjectExtensions.isEqual(p.Second, Second);
		}

		return false;
	}
};
