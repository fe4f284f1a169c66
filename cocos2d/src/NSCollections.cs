/*
 * Wraps .NET lists and dictionaries in Objective-C style collection classes. NSArray<T> keeps its
 * elements in an internal List<T> named items, which the subclasses, NSSet and NSDictionary read
 * directly. Each init method replaces or fills that storage and returns this so it can follow a
 * constructor, and the static factories build new instances the same way. NSSet<T> stores members
 * as the keys of a Dictionary<T,bool>, and NSDictionary<T> maps string keys to values. The mutable
 * subclasses edit this storage in place, and the file loaders read binary property lists, giving
 * null on any failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Diagnostics;

/// <summary>
/// A class that wraps XNA iPhone objects
/// </summary>
[DebuggerTypeProxy(typeof(_ArrayDebugView))]
[DebuggerStepThrough]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
public class NSArray<T> : NSObject, IArrayDebugValues where T: class
{
    #region constructors
    public NSArray()
    {
        items = new List<T>();
    }

    protected NSArray(int capacity)
    {
        items = new List<T>(capacity);
    }

    internal NSArray(IEnumerable<T> it)
    {
        items = new List<T>(it);
    }

    /// <summary>
    /// Replaces the current list with a new list holding a's elements in order. Later edits to
    /// either list do not affect the other, but the elements themselves are shared. A null a
    /// throws.
    /// </summary>
    public NSArray<T> initWithArray(NSArray<T> a)
    {
        items = new List<T>(a.items);
        return this;
    }
    /// <summary>
    /// Replaces the contents with a copy of the arguments. Unlike NSArray.initWithObjects, a
    /// trailing null is kept here.
    /// </summary>
    public NSArray<T> initWithObjects(params T[] a)
    {
        items = new List<T>(a);
        return this;

    }

    public static NSArray<T> arrayWithArray(NSArray<T> a)
    {
        return new NSArray<T>(a.items);
    }

    public static NSArray<T> arrayWithObjects(params T[] a)
    {
        return new NSArray<T>(a);
    }

    #endregion

    /// <summary>
    /// Backing list, read directly by NSSet, NSDictionary and NSMutableArray. The init methods
    /// replace this reference rather than clearing it.
    /// </summary>
    internal List<T> items;

    /// <summary>
    /// Returning the List struct enumerator lets foreach run without boxing. As with any List
    /// enumerator, changing the list during the loop throws.
    /// </summary>
    public List<T>.Enumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public IEnumerable<T> objectEnumerator()
    {
        return items.AsEnumerable();
    }

    public IEnumerable<T> reverseObjectEnumerator()
    {
        return new ReverseEnum<T>(items);
    }


    /// <summary>
    /// Calls performSelector(sel) on each element that is an NSObject, in list order. Other
    /// elements, including nulls, are skipped.
    /// </summary>
    public void makeObjectsPerformSelector(SEL sel)
    {    
        NSObject no;
        object obj;    
        foreach (T t in items) {
            obj = t;
            no = obj as NSObject;
            if (no != null) no.performSelector(sel);
        }
    }

    #region members
    /// <summary>
    /// LINQ Count() on a List returns its Count property, so this costs no more than reading it.
    /// </summary>
    public int count()
    {
        return items.Count();
    }

    public int Count { get { return items.Count(); } }

    /// <summary>
    /// An index below 0, or at or beyond count(), throws ArgumentOutOfRangeException rather than
    /// returning null.
    /// </summary>
    public T objectAtIndex(int index)
    {
        return (items[(int)index]);
    }

    public T objectAtIndex(uint index)
    {
        return (items[(int)index]);
    }

    /// <summary>
    /// Returns null on an empty array instead of throwing, unlike objectAtIndex.
    /// </summary>
    public T lastObject()
    {
        if (items.Count <= 0) return null;
        return items[(int)items.Count - 1];
    }

    /// <summary>
    /// Uses default equality. Returns -1 when obj is absent, and the first index when obj appears
    /// more than once.
    /// </summary>
    public int indexOfObject(T obj)
    {
        return items.IndexOf(obj);
    }

    public bool containsObject(T obj)
    {
        return items.Contains(obj);
    }
    #endregion

    #region IArrayDebugValues Members
    /// <summary>
    /// Supplies the elements as an object array to _ArrayDebugView, which the class attributes
    /// name.
    /// </summary>
    public object[] __DebugProxyValues
    {
        get { return items.Cast<object>().ToArray(); }
    }
    #endregion
}

[DebuggerStepThrough]
[DebuggerTypeProxy(typeof(_ArrayDebugView))]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
public class NSArray : NSArray<object>
{
    #region constructors
    public NSArray()
        : base()
    {
    }

    /// <summary>
    /// The base parameterless constructor has already created an empty list. This replaces it with
    /// one that has the requested capacity.
    /// </summary>
    protected NSArray(int capacity)
    {
        items = new List<object>(capacity);
    }

    internal NSArray(IEnumerable<object> enumerable)
        : base(enumerable)
    {
    }

	/// <summary>
	/// Accepts a non-generic sequence and copies its elements, each cast to object.
	/// </summary>
	internal NSArray(IEnumerable enumerable)
		: base(enumerable.Cast<object>())
    {
	}

    public NSArray init()
    {
        return this;
    }

    public NSArray initWithArray(NSArray<object> array)
    {
        items = new List<object>(array.items);
        return this;
    }
    /// <summary>
    /// One trailing null is dropped, so nil-terminated calls such as initWithObjects(a, b, null)
    /// give [a, b]. (a, null, null) gives [a, null]. Passing a lone null binds to a null array and
    /// throws.
    /// </summary>
    public NSArray initWithObjects(params object[] objects)
    {
        items = new List<object>(objects);
        if (items.Count > 0 && items[items.Count - 1] == null) items.RemoveAt(items.Count - 1);
        return this;
    }

    public static NSArray arrayWithArray(NSArray<object> array)
    {
        return new NSArray(array.items);
    }

    /// <summary>
    /// Goes through initWithObjects, so the trailing-null rule applies here, unlike arrayWithArray.
    /// </summary>
    public static NSArray arrayWithObjects(params object[] objects)
    {
        return new NSArray().initWithObjects(objects);
    }
    public static NSArray arrayWithObject(object @object)
    {
        // The collection initializer adds to the list made by the capacity constructor. The object
        // is added even when it is null.
        return new NSArray(1) { items = { @object } };
    }

    public NSArray initWithObjects(object[] array, int length)
    {
        items = new List<object>(array);
        return this;
    }

    #endregion

    #region static/readfile
    public static NSArray arrayWithContentsOfFile(string path)
    {
        return ((NSArray)new NSArray().initWithContentsOfFile(path));
    }
    /// <summary>
    /// Returns null when the file is missing, the data does not parse, or the root of the property
    /// list is not an array.
    /// </summary>
    public NSArray initWithContentsOfFile(string path)
    {
        // On success the parsed array is returned, not this, so the instance this is called on
        // stays empty. Any exception from reading or parsing becomes null.
        try {
            var data = NSData.dataWithContentsOfFile(path);
            if (data == null) return null;
            object obj = "";
            // Uses the binary property list reader, so the file must be in that format.
            obj = NSPropertyListReader_binary1.propertyListFromData(data) as NSArray;
            return obj as NSArray;
        }
        catch (Exception e) { return null; }
    }
    #endregion
}

[DebuggerStepThrough]
[DebuggerTypeProxy(typeof(_ArrayDebugView))]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
public class NSMutableArray : NSArray, NSCopying
{
    #region constructors
    public NSMutableArray()
        : base()
    {
    }

    protected NSMutableArray(int capacity)
        : base(capacity)
    {
    }

    internal NSMutableArray(IEnumerable<object> it)
        : base(it)
    {
    }

    public new NSMutableArray init()
    {
        return this;
    }

    /// <summary>
    /// Only ever grows the list's capacity and leaves the elements alone. For example, 10 on a list
    /// with capacity 4 raises it to 10, while 2 changes nothing.
    /// </summary>
    public NSMutableArray initWithCapacity(int capacity)
    {
        if (items.Capacity < capacity) items.Capacity = capacity;
        return this;
    }
    /// <summary>
    /// The cast holds because base.initWithArray returns this, which is already an NSMutableArray.
    /// </summary>
    public new NSMutableArray initWithArray(NSArray<object> array)
    {
        return (NSMutableArray)base.initWithArray(array);
    }
    public new NSMutableArray initWithObjects(params object[] objects)
    {
        return (NSMutableArray)base.initWithObjects(objects);
    }

    public static NSMutableArray array()
    {
        return new NSMutableArray();
    }

    public static NSMutableArray arrayWithArray(NSArray<object> array)
    {
        // Copies the source list as it is. The trailing-null rule of initWithObjects does not
        // apply.
        return new NSMutableArray(array.items);
    }

    public static NSMutableArray arrayWithObjects(params object[] objects)
    {
        return new NSMutableArray().initWithObjects(objects);
    }

    public static NSMutableArray arrayWithObject(object @object)
    {
        NSMutableArray array = NSMutableArray.array();
        array.addObject(@object);
        return array;
    }

    public static NSMutableArray arrayWithCapacity(int capacity)
    {
        return new NSMutableArray(capacity);
    }
    #endregion

    #region members
    public void addObject(object value)
    {
        items.Add(value);
    }

    /// <summary>
    /// Appends in source order. A null array throws.
    /// </summary>
    public void addObjectsFromArray(NSArray array)
    {
        foreach (object obj in array.items)
        {
            items.Add(obj);
        }
    }

    /// <summary>
    /// index may equal the count, which appends. Any index outside 0 to count throws.
    /// </summary>
    public void insertObject(object value, int index)
    {
        items.Insert(index, value);
    }

    /// <summary>
    /// Removes only the first equal element, and does nothing if none matches.
    /// </summary>
    public void removeObject(object value)
    {
        items.Remove(value);
    }

    public void removeAllObjects()
    {
        items.Clear();
    }

    /// <summary>
    /// Does nothing on an empty array, whereas removeObjectAtIndex throws on an invalid index.
    /// </summary>
    public void removeLastObject()
    {
        if (items.Count > 0)
        {
            items.RemoveAt(items.Count - 1);
        }
    }

    public void removeObjectAtIndex(int index)
    {
        items.RemoveAt(index);
    }

    public void replaceObjectAtIndex(int index, object withObject)
    {
        items[index]=(object)withObject;
    }

    /// <summary>
    /// sortUsingFunction stores the comparer and its data in these static fields before sorting,
    /// and SortFuncIMP reads them during the sort. This state is therefore shared by every
    /// NSMutableArray.
    /// </summary>
    static Comparison<object> SortFunc = new Comparison<object>(SortFuncIMP);
    static Func<object, object, object, NSComparisonResult> cachedComparer;
    static object cachedComparerData;

    static int SortFuncIMP(object a, object b)
    {
        // The NSComparisonResult is cast to int for List.Sort. Negative puts a first, zero means
        // equal, and positive puts b first.
        return (int) cachedComparer(a, b, cachedComparerData);
    }

    public void sortUsingFunction(Func<object, object, object, NSComparisonResult> comparer, object data)
    {
        cachedComparer = comparer;
        cachedComparerData = data;
        // List.Sort is not stable, so elements that compare equal may change their relative order.
        this.items.Sort(SortFunc);
    }

    /// <summary>
    /// Hides the generic versions with non-generic IEnumerable over the same live list.
    /// </summary>
    public new IEnumerable objectEnumerator()
    {
        return this.items.AsEnumerable();
    }

    public new IEnumerable reverseObjectEnumerator()
    {
        return new ReverseEnum<object>(this.items);
    }

    /// <summary>
    /// The new array gets its own list, but the elements are shared. zone is not used.
    /// </summary>
    public override object copyWithZone(NSZone zone)
    {
        return new NSMutableArray(items);
    }

    #endregion
}

[DebuggerTypeProxy(typeof(_ArrayDebugView))]
[DebuggerStepThrough]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
public class NSSet<T>: NSObject where T: class
{
    /// <summary>
    /// Members are the keys; each value is true and only the keys matter. Duplicates collapse under
    /// the key type's equality.
    /// </summary>
    internal Dictionary<T,bool> items = new Dictionary<T, bool>();

    internal NSSet()
    {
    }

    /// <summary>
    /// Nulls are skipped because a Dictionary key cannot be null. For example, (a, null, a) gives a
    /// set with one member.
    /// </summary>
    protected NSSet(IEnumerable<T> objects)
    {
        this.items = new Dictionary<T, bool>();
        foreach (var o in objects) {
            if (o != null) items[o] = true;
        }
    }

    public static NSSet<T> setWithObjects(params T[] objects)
    {
        return new NSSet<T>(objects);
    }

    public Dictionary<T, bool>.KeyCollection.Enumerator GetEnumerator()
    {
        return items.Keys.GetEnumerator();
    }
    public IEnumerable<T> objectEnumerator()
    {
        return items.Keys.AsEnumerable();
    }

    /// <summary>
    /// Returns the first key the dictionary enumerates, or null when the set is empty.
    /// </summary>
    public object anyObject()
    {
        var e = items.GetEnumerator();
        if (!e.MoveNext()) return null;
        return e.Current.Key;
    }

    /// <summary>
    /// A null argument throws from the dictionary.
    /// </summary>
    public bool containsObject(T o)
    {
        return items.ContainsKey(o);
    }

    public int count()
    {
        return items.Count;
    }

    /// <summary>
    /// Returns a snapshot, so later changes to the set do not affect the array.
    /// </summary>
    public NSArray allObjects()
    {
        return new NSArray(items.Keys);
    }
}

[DebuggerTypeProxy(typeof(_ArrayDebugView))]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
[DebuggerStepThrough]
public class NSSet : NSSet<object>
{
    internal NSSet()
        : base()
    {
    }

    internal NSSet(IEnumerable<object> enumerable)
        : base(enumerable)
    {
    }

    public static NSSet setWithArray(NSArray<object> array)
    {
        return new NSSet(array.items);
    }

    public static NSSet setWithObjects(params object[] objects)
    {
        return new NSSet(objects);
    }

    public static NSSet setWithObject(object @object)
    {
        // A null object gives an empty set because the base constructor skips nulls.
        return new NSSet(new object[] {@object});
    }

    /// <summary>
    /// The copy has its own dictionary, but the members are shared.
    /// </summary>
    public NSMutableSet mutableCopy()
    {
        return new NSMutableSet(objectEnumerator());
    }
}

[DebuggerTypeProxy(typeof(_ArrayDebugView))]
[DebuggerStepThrough]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
public class NSMutableSet : NSSet
{
    public NSMutableSet()
        : base()
    { }

    internal NSMutableSet(IEnumerable<object> enumerable)
        : base(enumerable)
    {
    }
    public static NSMutableSet set()
    {
        return new NSMutableSet();
    }

    public static NSMutableSet setWithCapacity(int capacity)
    {
        return new NSMutableSet().initWithCapacity(capacity);
    }

    public static NSMutableSet setWithArray(NSArray<object> array)
    {
        return new NSMutableSet(array.items);
    }

    public NSMutableSet initWithCapacity(int capacity)
    {
        return this;
    }

    public void addObject(object value)
    {
        // Indexer assignment makes adding an existing member a no-op. A null value throws.
        items[value] = true;
    }

    public void addObjectsFromArray(NSArray array)
    {
        // Unlike the constructors, this does not skip nulls, and a null element throws.
        foreach (var o in array.items) {
            items[o] = true;
        }
    }

    public void removeObject(object value)
    {
        // Removing a non-member does nothing.
        items.Remove(value);
    }

    public void removeAllObjects()
    {
        items.Clear();
    }

    /// <summary>
    /// Members of set that are not present are ignored. set must be a different instance, because
    /// removing from the dictionary being enumerated throws.
    /// </summary>
    public void minusSet(NSSet set)
    {
        foreach (var o in set)
            items.Remove(o);
    }
}

[DebuggerStepThrough]
[DebuggerTypeProxy(typeof(_DictionaryDebugView))]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
public class NSDictionary<T>: NSObject, IDictionaryDebugValues where T: class
{
    #region constructors/initWith

    public NSDictionary()
    {
    }

    /// <summary>
    /// Copies a's entries into a new dictionary. A null a throws here, whereas
    /// NSDictionary.initWithDictionary treats null as empty.
    /// </summary>
    public NSDictionary<T> initWithDictionary(NSDictionary<T> a)
    {
        items = new Dictionary<string, T>(a.items);
        return this;
    }

    /// <summary>
    /// Discards any existing entries and leaves exactly one pair, key to value. A null key throws.
    /// </summary>
    public NSDictionary<T> initWithObjectsAndKeys(T value, string key, object nullTerminator)
    {
        items = new Dictionary<string, T>();
        items[key] = value;
        return this;
    }

    /// <summary>
    /// Keys use the default string comparer, which is ordinal and case-sensitive.
    /// </summary>
    internal Dictionary<string,T> items = new Dictionary<string, T>();
	
    #endregion

    public Dictionary<string, T>.KeyCollection.Enumerator GetEnumerator()
    {
        return items.Keys.GetEnumerator();
    }

    public Dictionary<string, T>.ValueCollection Values
    {
        get {
            return items.Values;
        }
    }
    public Dictionary<string, T>.KeyCollection Keys {
        get {
            return items.Keys;
        }
    }
    // for objective-C emulation
    public Dictionary<string, T>.KeyCollection.Enumerator keyEnumerator()
    {
        return GetEnumerator();
    }

    #region members
    public int count()
    {
        return items.Count();
    }

    public int Count { get { return items.Count(); } }

    /// <summary>
    /// Returns null for a null or missing key instead of throwing. Because null values can be
    /// stored, a null result does not show whether the key is present.
    /// </summary>
    public T __objectForKey(string key)
    {
        if (key == null) return null;
        if (!items.ContainsKey(key)) return null;
        return items[key];
    }

    /// <summary>
    /// Returns what __objectForKey returns, but a null key throws NullReferenceException here
    /// before that check.
    /// </summary>
    public T valueForKey(string key)
    {
        key.StartsWith("@");
        return __objectForKey(key);
    }

    public NSArray<string> allKeys()
    {
        return new NSArray<string>(items.Keys);
    }

    public NSArray<T> allValues()
    {
        return new NSArray<T>(items.Values);
    }

    /// <summary>
    /// Fills both arrays in enumeration order, so keys[i] pairs with values[i]. Each array needs at
    /// least count() slots, or IndexOutOfRangeException is thrown.
    /// </summary>
    public void getObjects(object[] values, object[] keys)
    {
        int i = 0;
        foreach (var kvp in items)
        {
            keys[i] = kvp.Key;
            values[i] = kvp.Value;
            i++;
        }
    }
    #endregion

    #region IDictionaryDebugValues Members

    public KeyValuePair<object, object>[] __DebugProxyValues
    {
        get
        {
            KeyValuePair<object, object>[] pairs = new KeyValuePair<object, object>[items.Count];
            int i = 0;
            foreach (var kvp in items)
            {
                pairs[i++] = new KeyValuePair<object, object>(kvp.Key, kvp.Value);
            }
            return pairs;
        }
    }

    #endregion
}

[DebuggerTypeProxy(typeof(_DictionaryDebugView))]
[DebuggerStepThrough]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
public class NSDictionary: NSDictionary<object>
{
    #region constructors/initWith
    public NSDictionary init()
    {
        return this;
    }

    /// <summary>
    /// Treats a null argument as empty, which lets initWithContentsOfFile leave an empty dictionary
    /// after a failed load.
    /// </summary>
    public NSDictionary initWithDictionary(NSDictionary<object> a)
    {
        if (a == null) items = new Dictionary<string, object>();
        else items = new Dictionary<string, object>(a.items);
        return this;
    }

    /// <summary>
    /// Adds to the existing entries instead of replacing them, overwriting the value of an existing
    /// key.
    /// </summary>
    public NSDictionary initWithObject(object value, string key)
    {
        items[key] = value;
        return this;
    }

    /// <summary>
    /// Pairs by index up to keys.count(). Each key must be a string or the cast throws, and values
    /// must be at least as long. For duplicate keys the last value wins.
    /// </summary>
    public NSDictionary initWithObjects(NSArray values, NSArray keys)
    {
        for (int i = 0; i < keys.count(); ++i)
        {
            items[(string)keys.objectAtIndex(i)] = values.objectAtIndex(i);
        }
        return this;
    }

    /// <summary>
    /// Loops to keys.Length, so values must have at least that many elements.
    /// </summary>
    public NSDictionary initWithObjects(object[] values, string[] keys, int length)
    {
        for (int i = 0; i < keys.Length; ++i)
        {
            items[(string)keys[i]]=(object)values[i];
        }
        return this;
    }

    /// <summary>
    /// Reads data as value, key pairs: (v1, "a", v2, "b") stores a→v1 and b→v2. Pairs whose key is
    /// not a string are skipped. An odd trailing element, such as a closing null, is ignored
    /// because the loop stops before Length-1.
    /// </summary>
    public NSDictionary initWithObjectsAndKeys(params object[] data)
    {
        if (data == null) return this;
        for (int i=0; i<data.Length-1; i+=2) {
            var entry = data[i];
            var e2 = data[i+1];
            var key = e2 as string;
            if (key != null) this.items[key] = entry;
        }
        return this;
    }

    public static NSDictionary dictionary()
    {
        return new NSDictionary();
    }
    public static NSDictionary dictionaryWithObject(object value, string key)
    {
        return new NSDictionary().initWithObject(value, key);
    }
    public static NSDictionary dictionaryWithDictionary(NSDictionary<object> a)
    {
        return new NSDictionary().initWithDictionary(a);
    }
    public static NSDictionary dictionaryWithObjects(NSArray values, NSArray keys)
    {
        return new NSDictionary().initWithObjects(values, keys);
    }
    public static NSDictionary dictionaryWithObjectsAndKeys(params object[] objectsAndKeys)
    {
        return new NSDictionary().initWithObjectsAndKeys(objectsAndKeys);
    }
    #endregion

    #region members

    public NSArray allKeys()
    {
        return new NSArray(items.Keys);
    }

    public NSArray allValues()
    {
        return new NSArray(items.Values);
    }
    #endregion

    /// <summary>
    /// A missing file, any exception, or a root that is not a dictionary all give null.
    /// </summary>
    public static NSDictionary dictionaryWithContentsOfFile(string path)
    {
        try {
            var data = NSData.dataWithContentsOfFile(path);
            if (data == null) return null;
            object obj = "";
            obj = NSPropertyListReader_binary1.propertyListFromData(data) as NSDictionary;
            return obj as NSDictionary;
        }
        catch (Exception e) { return null; }
    }
    /// <summary>
    /// Replaces this instance's dictionary with the loaded entries. A failed load leaves the
    /// dictionary empty rather than returning null.
    /// </summary>
    public NSDictionary initWithContentsOfFile(string path)
    {
        var dict = NSDictionary.dictionaryWithContentsOfFile(path);
        initWithDictionary(dict);
        return this;
    }
}

[DebuggerStepThrough]
[DebuggerTypeProxy(typeof(_DictionaryDebugView))]
[DebuggerDisplay("{GetType()} Count={items.Count}")]
public class NSMutableDictionary : NSDictionary
{
    #region constructors/initWith
    public new NSMutableDictionary init()
    {
        return this;
    }

    public NSMutableDictionary initWithCapacity(int capacity)
    {
        return this;
    }

    /// <summary>
    /// Uses the base version's null-as-empty copy, then returns this typed as NSMutableDictionary.
    /// </summary>
    public new NSMutableDictionary initWithDictionary(NSDictionary<object> a)
    {
        base.initWithDictionary(a);
        return this;
    }

    public static NSMutableDictionary dictionary()
    {
        return new NSMutableDictionary();
    }

    public static new NSMutableDictionary dictionaryWithObject(object value, string key)
    {
        // The cast holds because initWithObject returns this.
        return ((NSMutableDictionary)new NSMutableDictionary().initWithObject(value, key));
    }

    public static NSMutableDictionary dictionaryWithDictionary(NSDictionary<object> a)
    {
        return new NSMutableDictionary().initWithDictionary(a);
    }

    public static new NSMutableDictionary dictionaryWithObjects(NSArray values, NSArray keys)
    {
        return ((NSMutableDictionary)new NSMutableDictionary().initWithObjects(values, keys));
    }

    public static new NSMutableDictionary dictionaryWithObjectsAndKeys(params object[] objectsAndKeys)
    {
        return ((NSMutableDictionary)new NSMutableDictionary().initWithObjectsAndKeys(objectsAndKeys));
    }

    public static NSMutableDictionary dictionaryWithCapacity(int capacity)
    {
        return new NSMutableDictionary().initWithCapacity(capacity);
    }
    #endregion

    #region members

    /// <summary>
    /// Adds or overwrites the entry. A null key throws, while a null value is stored.
    /// </summary>
    public void setObject(object value, string key)
    {
        items[key] = value;
    }

    // this is needed for CocosDenshion
    public override void setValue(object value, string key)
    {
        // A null value removes the key instead of storing null, so __objectForKey returns null in
        // both cases.
        if (value == null) removeObjectForKey(key);
        else setObject(value, key);
    }

    public void removeObjectForKey(string key)
    {
        // A missing key is ignored.
        items.Remove((string) key);
    }

    public void removeAllObjects()
    {
        items.Clear();
    }

    #endregion
    
    /// <summary>
    /// Hides the base version only to return NSMutableDictionary; loading and the null-as-empty
    /// rule are unchanged.
    /// </summary>
    public new NSMutableDictionary initWithContentsOfFile(string path)
    {
		var dict = NSDictionary.dictionaryWithContentsOfFile(path);
		initWithDictionary(dict);
		return this;
    }
	public static new NSMutableDictionary dictionaryWithContentsOfFile(String path)
	{
		var d = new NSMutableDictionary();
		return d.initWithContentsOfFile(path);
	}
}
