/*
 * Holds byte buffers and stores objects in user defaults. NSData wraps one array, filled either by
 * copying it (initWithBytes) or by adopting the caller's array (initWithBytesNoCopy), and loads
 * files through the shared NSFileManager. Archiving works only for paths with the
 * "NSUserDefaults:" prefix. The archiver has the root object write its fields into a _NSKeyedCoder
 * dictionary and saves that dictionary under the rest of the path. The unarchiver loads the
 * dictionary back and has a new object read its fields from it.
 */
using System;
using System.Collections.Generic;

public class NSData : NSObject, NSCopying
{
    /// <summary>
    /// Every size and byte accessor reads _bytes directly, so each one throws until an init method
    /// has run.
    /// </summary>
    public int length() { return _bytes.Length; }
    public int Length { get { return _bytes.Length; } }
    public byte[] bytes() { return _bytes; }
    public byte[] Bytes { get { return _bytes; } }

    /// <summary>
    /// Produces an independent copy of the bytes; the zone argument is not used.
    /// </summary>
    public override object copyWithZone(NSZone unused)
    {
        return new NSData().initWithBytes(_bytes, Length);
    }

    internal byte[] _bytes;

    /// <summary>
    /// Copies the first length bytes; a length larger than bytes.Length makes Array.Copy throw.
    /// </summary>
    public object initWithBytes(byte[] bytes, int length)
    {
        _bytes = new byte[length];
        Array.Copy(bytes, _bytes, length);
        return this;
    }
    /// <summary>
    /// When the lengths differ, this falls back to copying, so the array kept always has exactly
    /// length elements.
    /// </summary>
    public object initWithBytesNoCopy(byte[] bytes, int length)
    {
        // This might be dangerous in inheritance
        if (bytes.Length != length)
            return initWithBytes(bytes, length);

        _bytes = bytes;
        return this;
    }

    /// <summary>
    /// Returns null when the file cannot be read.
    /// </summary>
    public static NSData dataWithContentsOfFile(string path)
    {
        NSData data = NSFileManager.defaultManager().contentsAtPath(path);
        return data;
    }

    /// <summary>
    /// Only a missing file sets error, with code 1; on success error stays as passed, and options
    /// are not read.
    /// </summary>
    public static NSData dataWithContentsOfFile(string path, NSDataReadingOptions options, ref NSError error)
    {
        NSData data = NSFileManager.defaultManager().contentsAtPath(path);
        if (data == null)
        {
            error = NSError.errorWithDomain("NSData.dataWithContentsOfFile.FileNotFound", 1, null);
        }
        return data;
    }
}

/// <summary>
/// Keeps every encoded value in plist under its name; objects pass through _NSCollectionConverter
/// when written and read.
/// </summary>
internal class _NSKeyedCoder : NSObject, NSCoder
{
    public void encodeBool(bool value, string name)
    {
        plist[name] = value;
    }
    public void encodeInt(int value, string name)
    {
        plist[name] = value;
    }
    public void encodeFloat(float value, string name)
    {
        plist[name] = value;
    }
    public void encodeObject(object value, string name)
    {
        plist[name] = _NSCollectionConverter.ConvertValue(value);
    }

    public bool containsValueForKey(string name)
    {
        return plist.ContainsKey(name);
    }
    public bool decodeBoolForKey(string name)
    {
        // Each cast expects the type that was encoded under that name, and a missing name throws
        // KeyNotFoundException.
        return (bool)plist[name];
    }
    public int decodeIntForKey(string name)
    {
        return (int)plist[name];
    }
    public float decodeFloatForKey(string name)
    {
        return (float)plist[name];
    }
    public object decodeObjectForKey(string name)
    {
        return _NSCollectionConverter.UnconvertValue(plist[name]);
    }

    internal System.Collections.Generic.Dictionary<string, object> plist = new System.Collections.Generic.Dictionary<string, object>();
}

public static class NSKeyedArchiver
{
    public static NSData archivedDataWithRootObject(NSDictionary root)
    {
        return null;
    }

    public static void archiveRootObject(NSCoding root, string path)
    {
        // Paths without the prefix are skipped without any error.
        if (!path.StartsWith("NSUserDefaults:")) return;

        path = path.Substring("NSUserDefaults:".Length);

        var coder = new _NSKeyedCoder();
        root.encodeWithCoder(coder);

        // Saves under the text after the prefix, so "NSUserDefaults:scores" uses the key "scores",
        // then synchronizes.
        NSUserDefaults.standardUserDefaults().setObject(coder.plist, path);
        NSUserDefaults.standardUserDefaults().synchronize();
    }
}

public static class NSKeyedUnarchiver
{
    public static Type unarchiveObjectWithFile<Type>(string path) where Type : class, NSCoding, new()
    {
        if (!path.StartsWith("NSUserDefaults:")) return null;

        path = path.Substring("NSUserDefaults:".Length);

        var coder = new _NSKeyedCoder();
        coder.plist = NSUserDefaults.standardUserDefaults().objectForKey<Dictionary<string, object>>(path);

        // No dictionary stored under that key means there is no object to return.
        if (coder.plist == null) return null;

        // The new() constraint lets the object be created empty before initWithCoder fills it.
        var result = new Type();
        result.initWithCoder(coder);
        return result;
    }
}

public class NSZone { public NSZone() { } }
public class NSAutoreleasePool { public NSAutoreleasePool() { } }
