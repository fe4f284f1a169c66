/*
 * Gives every object Objective-C style number conversions, memory-management calls and runtime
 * queries as extension methods. The numeric getters turn null into zero or false, unwrap NSNumber
 * to its raw value, and cut a string at the first character that cannot belong to a number before
 * passing it to Convert with the invariant culture. retain, release, autorelease and init only
 * hand back their input, and the selector and class queries forward to ObjectRTTID.
 */
using System;
using System.Globalization;

public static class ObjectExtensions
{
    /// <summary>
    /// Prepares input for Convert: NSNumber yields its raw number, and a string is cut before the
    /// first character other than a digit, '-', '.', 'e' or 'E'. For example, "12px" becomes "12"
    /// while "3.5" stays whole; every other value is returned unchanged.
    /// </summary>
    private static object fixup(object o)
    {
        if (o is NSNumber) return (o as NSNumber)._rawNumber;
        if (o is string)
        {
            var s = o as string;
            if (s.Length > 0)
            {
                var firstNonNumber = 0;
                for (
                    ;
                    firstNonNumber < s.Length &&
                    (Char.IsDigit(s[firstNonNumber]) ||
                     s[firstNonNumber] == '-' ||
                     s[firstNonNumber] == '.' ||
                     s[firstNonNumber] == 'e' ||
                     s[firstNonNumber] == 'E');
                    firstNonNumber += 1) { }
                // A string made only of number characters, like an empty one, is returned as it
                // is.
                if (firstNonNumber < s.Length)
                    return s.Substring(0, firstNonNumber);
            }
        }
        return o;

    }

    public static int intValue(this object o)
    {
        if (o == null) return 0;
        return Convert.ToInt32(fixup(o), CultureInfo.InvariantCulture);
    }
    public static uint uintValue(this object o)
    {
        if (o == null) return 0U;
        return Convert.ToUInt32(fixup(o), CultureInfo.InvariantCulture);
    }
    public static uint unsignedIntegerValue(this object o) { return o.uintValue(); }
    public static long longValue(this object o)
    {
        if (o == null) return 0L;
        return Convert.ToInt64(fixup(o), CultureInfo.InvariantCulture);
    }
    public static ulong ulongValue(this object o)
    {
        if (o == null) return 0UL;
        return Convert.ToUInt64(fixup(o), CultureInfo.InvariantCulture);
    }
    public static bool boolValue(this object o)
    {
        if (o == null) return false;
        // "yes" and "no" in any letter case map to true and false; other strings skip fixup and go
        // to Convert.ToBoolean unchanged, so "true" and "false" also work.
        if (o is string && (o as string).ToLowerInvariant() == "no") return false;
        if (o is string && (o as string).ToLowerInvariant() == "yes") return true;
        return Convert.ToBoolean(o is string ? o : fixup(o), CultureInfo.InvariantCulture);
    }
    public static float floatValue(this object o)
    {
        if (o == null) return 0F;
        return Convert.ToSingle(fixup(o), CultureInfo.InvariantCulture);
    }
    public static double doubleValue(this object o)
    {
        if (o == null) return 0.0;
        return Convert.ToDouble(fixup(o), CultureInfo.InvariantCulture);
    }
    public static object pointerValue(this object o) { return o; }

    // These are super fast NOP's that let the compiler optimize ideally
    public static T init<T>(this T o) { return o; }
    public static void release<T>(this T o) { }
    public static T retain<T>(this T o) { return o; }
    public static T retain<T>(this object o) { return (T)o; }
    public static T retain<T>(this object o, T value) { return value; }
    public static T autorelease<T>(this T o) { return o; }
    /// <summary>
    /// Unlike the other copy calls, this one duplicates the object through copyWithZone, passing a
    /// null zone.
    /// </summary>
    public static T copy<T>(this T o) where T : NSCopying { return (T)o.copyWithZone(null); }
    public static string copy(this string o) { return o; } // because it's immutable anyway
    /// <summary>
    /// Returns the same object; no copy is made.
    /// </summary>
    public static T copyWithZone<T>(this T o, object zone) { return o; }

    public static bool respondsToSelector(this object o, SEL sel) { return ObjectRTTID.respondsToSelector(o, sel); }
    public static object performSelector(this object o, SEL sel, params object[] args) { return ObjectRTTID.performSelector(o, sel, args); }
    public static bool isKindOfClass(this object o, Type type) { return ObjectRTTID.isKindOfClass(o, type); }
    public static Type @class(this object o) { return ObjectRTTID.@class(o); }
    public static object alloc(this Type type) { return ObjectRTTID.alloc(type); }
    public static NSMethodSignature instanceMethodSignatureForSelector(this Type type, SEL sel) { return ObjectRTTID.instanceMethodSignatureForSelector(type, sel); }

    public static bool isEqual(this object o, object other)
    {
        // Calls Equals on o, so a null receiver throws.
        return o.Equals(other);
    }
}
