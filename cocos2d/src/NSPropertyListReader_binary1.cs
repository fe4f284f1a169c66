/*
 * Parses property-list bytes with plist-cil and converts the resulting tree into Foundation
 * objects. propertyListFromData passes the parsed root to convert, which recurses into
 * dictionaries and arrays and maps each leaf to its Foundation type. StringFromAscii decodes bytes
 * one character per byte.
 */
using System.Text;
using Plist = Claunia.PropertyList;

/// <summary>
/// Reads a property list (binary, or XML) into the Foundation shapes: NSMutableDictionary,
/// NSMutableArray, NSNumber, string, NSData and NSDate. The parsing is plist-cil's.
/// </summary>
public static class NSPropertyListReader_binary1
{
    public static object propertyListFromData(NSData data)
    {
        return convert(Plist.PropertyListParser.Parse(data.bytes()));
    }

    static object convert(Plist.NSObject o)
    {
        if (o is Plist.NSDictionary)
        {
            var dict = new NSMutableDictionary();
            // Keys stay strings. Values convert recursively, so nested containers come out mutable
            // too.
            foreach (var kv in (Plist.NSDictionary)o) dict.setObject(convert(kv.Value), kv.Key);
            return dict;
        }
        if (o is Plist.NSArray)
        {
            var array = new NSMutableArray();
            foreach (var item in (Plist.NSArray)o) array.addObject(convert(item));
            return array;
        }
        if (o is Plist.NSNumber)
        {
            var n = (Plist.NSNumber)o;
            // Booleans are checked first, so they become bool NSNumbers rather than integers.
            if (n.isBoolean()) return NSNumber.numberWithBool(n.ToBool());
            // Integers that fit in an int become int NSNumbers, and larger ones become long. For
            // example, 5 gives numberWithInt and 3000000000 gives numberWithLong.
            if (n.isInteger()) return n.ToLong() == (int)n.ToLong() ? NSNumber.numberWithInt((int)n.ToLong()) : NSNumber.numberWithLong(n.ToLong());
            return NSNumber.numberWithDouble(n.ToDouble());
        }
        if (o is Plist.NSString) return ((Plist.NSString)o).Content;
        if (o is Plist.NSData)
        {
            var bytes = ((Plist.NSData)o).Bytes;
            return new NSData().initWithBytes(bytes, bytes.Length);
        }
        if (o is Plist.NSDate)
        {
            // Plist dates count from 2001-01-01 UTC, as NSDate does.
            var since = ((Plist.NSDate)o).Date.ToUniversalTime() - new System.DateTime(2001, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return new NSDate().initWithTimeIntervalSinceReferenceDate(since.TotalSeconds);
        }
        // Any plist type not handled above converts to null.
        return null;
    }

    /// <summary>
    /// One character per byte.
    /// </summary>
    public static string StringFromAscii(byte[] bytes, uint offset, uint length)
    {
        // Latin-1 maps each byte 0 to 255 to the character with the same code, so length counts
        // both bytes and characters.
        return Encoding.Latin1.GetString(bytes, (int)offset, (int)length);
    }
}
