/*
 * Converts values between plain .NET types and NS collection types, and supplies generic NS array
 * and dictionary classes backed by .NET collections. UnconvertValue and ConvertValue recurse
 * through the helper methods: dictionaries and arrays are walked element by element, and each
 * element goes back through the same entry point. The .NET side has only dictionaries for
 * structured data, so ConvertValue encodes arrays, sets and achievements as dictionaries carrying
 * a marker key, and UnconvertValue looks for those markers to rebuild the original type. The
 * remaining types are debugger views, a reverse enumerator and enumerator helpers that return null
 * at the end.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

//-----------------------//
//----- Collection Converter -----//
//--------------------------------//

 	/// <summary>
    /// _NSCollectionConverter converts between plain .NET values and Cocos collection types.
    /// </summary>
	public class _NSCollectionConverter
	{
        
        #region Convert
        
        /// <summary>
        /// Convert value from Windows Phone type to Cocos property
        /// </summary>
        internal static object UnconvertValue(object value)
		{
            // Null stays null, so null entries inside nested collections pass through unchanged.
            if (value == null) return null;

            // Numbers and bools are boxed into NSNumber; strings and any type not listed are
            // returned as given.
            if (value is int)
                value = NSNumber.numberWithInt((int)value);
            else if (value is float)
				value = NSNumber.numberWithFloat((float)value);
            else if (value is long)
                value = NSNumber.numberWithLong((long)value);
            else if (value is bool)
                value = NSNumber.numberWithBool((bool)value);

            // DateTime -> NSDate
            else if (value is DateTime)
                return new NSDate() { dateTime = (DateTime)value };
            
            else if (value is string)
			    value = (string)value;

			else if (value is Dictionary<string,object>)
			{
				var d = (Dictionary<string,object>)value;
                // Marker keys written by ConvertValue are checked in the order set, array,
                // achievement; a dictionary with none of them becomes an NSMutableDictionary.
                if (d.ContainsKey("__ns_hack_set__"))
                {
                    // The whole dictionary, marker included, is converted first; the marker entry
                    // is then removed so only the real elements go into the result.
                    var r = NSDictionaryWithDictionary((Dictionary<string,object>)value);
                    r.removeObjectForKey("__ns_hack_set__");
                    var ns = NSMutableSet.setWithCapacity(r.count());
                    foreach (var v in r.Values)
                        ns.addObject (v);
                    return ns;
                }
                // Array?
                else if (d.ContainsKey("__ns_hack_array__"))
                {
                    var r = NSDictionaryWithDictionary((Dictionary<string,object>)value);
                    r.removeObjectForKey("__ns_hack_array__");
                    var ns = NSMutableArray.arrayWithCapacity(r.count());
                    foreach (var v in r.Values)
                        ns.addObject(v);
                    return ns;
                }
                
                // GKAchievement?
                else if (d.ContainsKey("__ns_hack_type__") && (string)d["__ns_hack_type__"] == "GKAchievement")
                {
                    // Rebuilds the achievement from the id and percentComplete entries that
                    // ConvertValue writes; percentComplete must unbox exactly as float.
                    GKAchievement dest = new GKAchievement().initWithIdentifier ((string)d ["id"]);
                    dest.percentComplete = (float)d["percentComplete"];
                    return dest;
                }
                else
				    value = NSDictionaryWithDictionary((Dictionary<string,object>)value);
			}
			else if (value is double)
				value = NSNumber.numberWithDouble((double)value);
			
			return value;
		}
		
		/// <summary>
        /// Convert value from Cocos type to Windows Phone property.
        /// </summary>
        internal static object ConvertValue(object value)
		{
            // Reverse of UnconvertValue: NS types become .NET values, and collections are
            // converted recursively element by element.
            if (value == null) return null;

			if (value is NSNumber)
				value = ((NSNumber)value)._rawNumber;
			
            // NSDate -> DateTime
            else if (value is NSDate)
                value = ((NSDate)value).dateTime;
			
			else if (value is string)
				value = (string)value;
			
			else if (value is NSDictionary)
				value = DictionaryWithNSDictionary((NSDictionary)value);
            else if (value is NSArray)
            {
                // Elements are stored under six-digit zero-padded index keys, for example index 7
                // becomes "000007", and the marker key is added last with a null value; the
                // capacity of Count + 1 leaves room for that extra entry.
                var data = ArrayWithNSArray((NSArray)value);
                var d = new Dictionary<string, object>(data.Count + 1);
                for (var i = 0; i < data.Count; i++)
                    d.Add(i.ToString("000000"), data[i]);
                d.Add("__ns_hack_array__", null);
                value = d;
            }
            else if(value is NSSet)
            {
                // A set is flattened through allObjects and encoded like an array, but carries the
                // set marker instead.
                var data = ArrayWithNSArray( ((NSSet)value).allObjects());
                var d = new Dictionary<string, object>(data.Count + 1);
                for (var i = 0; i < data.Count; i++)
                    d.Add(i.ToString("000000"), data[i]);
                d.Add("__ns_hack_set__", null);
                value = d;
            }
            // Serialize GKAchievement
            else if (value is GKAchievement)
            {
                // Returned at once, so the three entries are not passed through any further
                // conversion.
                var ach = (GKAchievement)value;
                var d = new Dictionary<string, object>();
                d[  "__ns_hack_type__"] = "GKAchievement";
                d["id"] = ach.Identifier;
                d["percentComplete"] = ach.PercentComplete;
                return d;
            }
			
			return value;
		}
		
		/// <summary>
        /// Helper method to convert a Dictionary to a Cocos NSMutableDictionary.
        /// </summary>
		internal static NSMutableDictionary NSDictionaryWithDictionary(Dictionary<string,object> data)
		{
			// Each value is unconverted before it is stored, so nested dictionaries and
			// marker-encoded collections come back as NS types.
			var dict = NSMutableDictionary.dictionaryWithCapacity(data.Count);
			foreach (var key in data.Keys)
			{
				var value = data[key];
				value = UnconvertValue(value);
				dict.setObject(value, key);
			}
			return dict;
		}

        /// <summary>
        /// Helper method to convert a Cocos NSDictionary to a Dictionary.
        /// </summary>
        internal static Dictionary<string, object> DictionaryWithNSDictionary(NSDictionary data)
		{
			var dict = new Dictionary<string,object>();
			// Every key is cast to string in the foreach, so a key of another type throws
			// InvalidCastException.
			foreach (string key in data.allKeys())
			{
				var value = (object)data.objectForKey<object>(key);
				value = ConvertValue(value);
				dict[key] = value;
            }
            return dict;
		}
		
        /// <summary>
        /// Helper method to convert a List to a Cocos NSMutableArray.
        /// </summary>
		internal static NSMutableArray NSArrayWithArray(List<object> data)
		{
            // Element order is kept: item i of the input becomes item i of the result after
            // UnconvertValue.
            var list = NSMutableArray.arrayWithCapacity(data.Count);
			foreach (var item in data)
			{
				var value = item;
				value = UnconvertValue(value);
                list.addObject(value);
			}
            return list;
		}

        /// <summary>
        /// Helper method to convert a Cocos NSArray to a List.
        /// </summary>
		internal static List<object> ArrayWithNSArray(NSArray data)
		{
			// Elements are converted in enumeration order through ConvertValue, so nested NS
			// arrays become marker dictionaries.
			var list = new List<object>();
			foreach (object obj in data)
			{
                var value=obj;
				value = ConvertValue(value);
				list.Add(value);
			}
			return list;
        }
            #endregion

    }

//-----------------------//
//----- NSMutableArray<,> -----//
//-----------------------------//

/// <summary>
/// NSMutableArray replication
/// </summary>
[DebuggerDisplay("{GetType()} Count={items.Count}")]
[DebuggerTypeProxy (typeof(_ArrayDebugView))]
[DebuggerStepThrough]
public class NSMutableArray<T> : NSArray<T> where T: class
{

	public NSMutableArray<T> init()
	{ return this;}

	public NSMutableArray() : base()
	{ 
  	} 
	protected NSMutableArray(int capacity) : base(capacity) 
	{}
	
    internal NSMutableArray(IEnumerable<T> it) : base(it)
    {
    }	

	public NSMutableArray<T> initWithCapacity (int capacity)
	{ 
		// Only ever grows the capacity; a smaller request leaves it as it is.
		if (items.Capacity < capacity)
			items.Capacity = capacity;
		
		return this;
	}
	public static NSMutableArray<T> arrayWithArray (NSArray<T> a)
	{
		return new NSMutableArray<T> (a.items);
	}

    public static NSMutableArray<T> arrayWithCapacity(int capacity)
	{
        return new NSMutableArray<T>(capacity);
	}	

	public static new NSMutableArray<T> alloc()
	{
        return new  NSMutableArray<T>();
	}
	
	public static new NSMutableArray<T> array()
	{
        return new NSMutableArray<T>();
	}

	public int capacity ()
	{ 
		return items.Capacity;
	}

	public void addObject (T value)
	{
		items.Add (value);
	}

	public void addObjectsFromArray (NSArray<T> array)
	{
		foreach (T o in array.items)
			items.Add (o); 	
	}

	public void insertObject (T value, int index)
	{
		items.Insert (index, value);
	}

	public void removeObject (T value)
	{
		items.Remove (value);
	}

	public void removeAllObjects ()
	{
		items.Clear ();
	}

	public void removeLastObject ()
	{
		// Does nothing on an empty array, whereas removeObjectAtIndex needs a valid index.
		if (items.Count > 0)
			items.RemoveAt (items.Count - 1);	
	}

	public void removeObjectAtIndex (int index)
	{
		items.RemoveAt (index);
	}

	public void replaceObjectAtIndex (int index, T withObject)
	{
		items [index] = withObject;
	}

	public void exchangeObjectAtIndex (int index, int withIndex)
	{
		// Swaps through a temporary; equal indices leave the array unchanged.
		T tmp = items [index];
		items [index] = items [withIndex];
		items [withIndex] = tmp;	
	}

	/// <summary>
	/// Forwards to the comparer last stored by sortUsingFunction, passing it the stored data
	/// argument.
	/// </summary>
	static int SortFuncIMP (T a, T b)
	{
		return cachedComparer (a, b, cachedComparerData);
	}
	static Comparison<T> SortFunc = new Comparison<T> (SortFuncIMP);
	/// <summary>
	/// Static fields of a generic class exist once per closed type. Every NSMutableArray&lt;T&gt;
	/// with the same T shares this comparer and data, and they stay set after the sort returns.
	/// </summary>
	static Func<T,T,object,int> cachedComparer;
	static object cachedComparerData;
	
	/// <summary>
	/// The comparer and data must be stored before Sort runs, because SortFunc reads them during
	/// the sort.
	/// </summary>
	public void sortUsingFunction (Func<T,T,object,int> comparer, object data)
	{
		cachedComparer = comparer;
		cachedComparerData = data;
		items.Sort (SortFunc);
	}
	
}

//-----------------------//
//----- ReverseEnum<>

public class ReverseEnum<T> : IEnumerable<T>
{
	protected IList<T> list;
	public ReverseEnum(IList<T> list)
	{
		this.list = list;
	}

	public IEnumerator<T> GetEnumerator()
	{
		// Count is read once, when enumeration starts. For [a, b, c] this yields c, b, a, and an
		// empty list yields nothing.
		for (int i = this.list.Count - 1; i >= 0;i--)
			yield return this.list[i];
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		for (int i = this.list.Count - 1; i >= 0;i--)
			yield return this.list[i];
	}
}

/// <summary>
/// Non-generic form for lists of object.
/// </summary>
public class ReverseEnum : ReverseEnum <object>
{
	public ReverseEnum(IList<object> list) : base (list) {}
}

//-----------------------//
//----- _ArrayDebugView<>

internal class _ArrayDebugView
{
    /// <summary>
    /// Debugger type proxy named on the collection classes; RootHidden shows the values directly
    /// instead of under a Values node.
    /// </summary>
    private IArrayDebugValues array;

    public _ArrayDebugView (IArrayDebugValues array)
    {
        this.array = array;
    }

    [DebuggerBrowsable (DebuggerBrowsableState.RootHidden)]
    public object[] Values
    {
        get { return array.__DebugProxyValues; }
    }
}
    //-----------------------//
    //----- _DictionaryDebugView

    internal class _DictionaryDebugView
    {
        private IDictionaryDebugValues dictionary;
        
        public _DictionaryDebugView (IDictionaryDebugValues dictionary)
        {
            this.dictionary = dictionary;
        }
        
        [DebuggerBrowsable (DebuggerBrowsableState.RootHidden)]
        public KeyValuePair<object, object>[] Values
        {
            get { return dictionary.__DebugProxyValues; }
        }
    }

//-----------------------//
//----- IEnumeratorExtensions

public static class IEnumeratorExtensions
{
	static public object nextObject (this IEnumerator e)
	{
		// Returns null at the end, so a null element cannot be told apart from the end of the
		// sequence.
		if (e.MoveNext ())
			return e.Current;
		else
			return null;
	}
	static public T nextObject<T> (this IEnumerator<T> e) where T : class
	{
		if (e.MoveNext ())
			return e.Current;
		else
			return null;
	}
	/// <summary>
	/// The struct enumerator is taken by ref so that MoveNext advances the caller's copy; passed by
	/// value, each call would return the same first key.
	/// </summary>
	static public K nextObject<K, T> (ref Dictionary<K, T>.KeyCollection.Enumerator e) where K : class
	{
		if (e.MoveNext ())
			return e.Current;
		else
			return null;
	}
}
//-----------------------//
//----- NSDictionary extensions

public static class NSDictionary_Extentions
{
	public static T objectForKey<T> (this NSDictionary<T> dict, string key) where T : class
	{
		// A null dictionary or null key gives null without attempting a lookup.
		if (dict == null || key == null)
			return default (T);

		return dict.__objectForKey (key);
	}
}

//-----------------------//
//----- NSMutableDictionary<,>

[DebuggerDisplay("{GetType()} Count={items.Count}")]
[DebuggerTypeProxy (typeof(_DictionaryDebugView))]
[DebuggerStepThrough]
public class NSMutableDictionary<T> : NSDictionary<T> where T: class
{
	public NSMutableDictionary<T> init()
	{ return this;}

	public NSMutableDictionary<T> initWithCapacity(int capacity)
	{
		return this; 
	}
	
	
	public static NSMutableDictionary<T> dictionary()
	{
		return new NSMutableDictionary<T>();
	}
	
	public static NSMutableDictionary<T> dictionaryWithCapacity (int capacity)
	{
		return new NSMutableDictionary<T>();
	}
	
	public void setObject(T value, string key)
	{
		// Assigning through the indexer replaces any existing value for the key.
		items [key] = value;
	}

	public void setValue(T value, string key)
	{
		// A null value removes the key instead of storing null.
		if (value == null)
		{
			removeObjectForKey (key);
			return;
		}
		else
			setObject (value,key);
    }
    public void removeObjectForKey(string key)
    {
        items.Remove(key);
    }
    public void removeAllObjects()
	{
		items.Clear();
	}
}





    //-----------------------//
    //----- NSDictionary<,>

    [DebuggerDisplay("{GetType()} Count={items.Count}")]
    [DebuggerTypeProxy (typeof(_DictionaryDebugView))]
    [DebuggerStepThrough]
    public class NSDictionary<K, T> : NSObject, IDictionaryDebugValues where T : class
    {
        /// <summary>
        /// Holds every entry; the mutable subclasses and the extension methods read and change it
        /// directly.
        /// </summary>
        internal Dictionary<K, T> items = new Dictionary<K, T>();

        public static NSDictionary<K, T> dictionary()
        {
            return new NSDictionary<K, T>();
        }

        public static NSDictionary<K, T> dictionaryWithObject(T value, K key)
        {
            return new NSDictionary<K, T>().initWithObject(value, key);
        }

        public static NSDictionary<K, T> dictionaryWithObjects(NSArray values, NSArray keys)
        {
            return new NSDictionary<K, T>().initWithObjects(values, keys);
        }

        public static NSDictionary<K, T> dictionaryWithObjectsAndKeys(params object[] objects)
        {
            return new NSDictionary<K, T>().initWithObjectsAndKeys(objects);
        }

        public NSDictionary<K, T> initWithObject(T value, K key)
        {
            items[key] = value;
            return this;
        }

        public NSDictionary<K, T> initWithDictionary(NSDictionary<K, T> a)
        {
            // Copies a's entries into a new Dictionary, so later changes to a are not seen here;
            // any earlier entries of this object are dropped.
            items = new Dictionary<K, T>(a.items);
            return this;
        }

        public NSDictionary<K, T> initWithObjects(NSArray values, NSArray keys)
        {
            // Keys and values are paired by index up to keys.count(); each is cast to K and T, and
            // a repeated key keeps the later value.
            for (int i = 0; i < keys.count(); ++i)
                items[(K)keys.objectAtIndex(i)] = (T)values.objectAtIndex(i);
            return this;
        }

        /// <summary>
        /// With three arguments of matching types, C# picks this overload over the params one. It
        /// replaces all contents with that single pair and never reads the third argument.
        /// </summary>
        public NSDictionary<K, T> initWithObjectsAndKeys(T value, K key, object nullTerminator)
        {
            items = new Dictionary<K, T>();
            items[key] = value;

            return this;
        }

        public NSDictionary<K, T> initWithObjectsAndKeys(params object[] data)
        {
            if (data == null)
                return this;

            // Arguments come in value, key order. The loop stops before a lone trailing element:
            // with 5 items, pairs (0,1) and (2,3) are stored and item 4 is skipped.
            for (int i = 0; i < data.Length - 1; i += 2)
            {
                var value = (T)data[i];
                var key = (K)data[i + 1];
                items[key] = value;
            }

            return this;
        }

        /// <summary>
        /// Enumerating the dictionary yields its keys, not its values or pairs.
        /// </summary>
        public Dictionary<K, T>.KeyCollection.Enumerator GetEnumerator()
        {
            return items.Keys.GetEnumerator();
        }

        public Dictionary<K, T>.KeyCollection.Enumerator keyEnumerator()
        {
            return GetEnumerator();
        }

        public int count()
        {
            return items.Count;
        }

        public T objectForKey(K key)
        {
            // A missing key returns null instead of throwing.
            return items.ContainsKey(key) ? items[key] : null;
        }

        public T valueForKey(K key)
        {
            return objectForKey(key);
        }

        public NSArray<T> allValues()
        {
            return new NSArray<T>(items.Values);
        }

        public KeyValuePair<object, object>[] __DebugProxyValues
        {
            get
            {
                // Copies the entries into boxed key-value pairs for the debugger proxy.
                var obj = new KeyValuePair<object, object>[items.Count];
                int j = 0;
                foreach (var keyvalue in items)
                    obj[j++] = new KeyValuePair<object, object>((object)keyvalue.Key, (object)keyvalue.Value);
                return obj;
            }
        }

    }

//-----------------------//
//----- NSDictionaryExtensions

public static class NSDictionaryExtensions
{
	public static NSArray<K> allKeys<K,T> (this NSDictionary<K,T> dict) where K: class where T: class
    {
        // Builds a new NSArray from the current keys; callable only when both K and T are
        // reference types.
        return new NSArray<K>(dict.items.Keys);
    }

}





//-----------------------//
//----- NSMutableDictionary<,>

[DebuggerStepThrough]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
[DebuggerTypeProxy (typeof(_DictionaryDebugView))]
public class NSMutableDictionary<K,T> : NSDictionary<K,T> where T: class
{
	public NSMutableDictionary<K,T> init()
	{ return this;}

	public NSMutableDictionary<K,T> initWithCapacity(int capacity)
	{
		return this; 
	}
	
	
	public static NSMutableDictionary<K,T> dictionary()
	{
		return new NSMutableDictionary<K,T>();
	}
	
	public static NSMutableDictionary<K,T> dictionaryWithCapacity (int capacity)
	{
		return new NSMutableDictionary<K,T>();
	}
	
	public void setObject(T value, K key)
	{
		// Same rules as the string-keyed NSMutableDictionary<T>: the indexer overwrites an
		// existing key.
		items [key] = value;
	}

	public void setValue(T value, K key)
	{
		// A null value removes the key instead of storing null.
		if (value == null)
		{
			removeObjectForKey (key);
			return;
		}
		else
			setObject (value,key);
    }
    public void removeObjectForKey(K key)
    {
        items.Remove(key);
    }
    public void removeAllObjects()
	{
		items.Clear();
	}
}
