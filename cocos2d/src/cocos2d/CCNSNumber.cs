/*
 * NSNumber holds one boxed bool, int, long, float or double, and the factory or constructor that
 * creates it picks which type is stored. Equality and hashing then work across the numeric types
 * by value, so an int 1 and a double 1.0 match, while a bool only ever matches another bool. The
 * compare extension orders two numbers by their double values. initWithFloat and replaceValue
 * overwrite the stored value in place, and the stored type changes to the argument's type.
 */
using System.Diagnostics;
using System;

namespace cocos2d
{
    [DebuggerDisplay("(NSNumber) {_rawNumber}")]
    public class NSNumber : NSValue
    {
        /// <summary>
        /// Holds a boxed bool, int, long, float or double, or null from the parameterless
        /// constructor.
        /// </summary>
        internal object _rawNumber;

        /// <summary>
        /// Leaves no value: such a number hashes to 0, prints as an empty string, and is unequal to
        /// every NSNumber, including another empty one.
        /// </summary>
        public NSNumber()
        {
            _rawNumber = null;
        }

        protected NSNumber(bool a)
        {
            _rawNumber = a;
        }

        protected NSNumber(int a)
        {
            _rawNumber = a;
        }

        protected NSNumber(long a)
        {
            _rawNumber = a;
        }

        protected NSNumber(float a)
        {
            _rawNumber = a;
        }

        protected NSNumber(double a)
        {
            _rawNumber = a;
        }

        /// <summary>
        /// Returns the same instance so it can be chained after the parameterless constructor; any
        /// previously held value and its type are replaced by a float.
        /// </summary>
        public NSNumber initWithFloat(float a)
        {
            _rawNumber = a;
            return this;
        }

        //+(NSNumber*)numberWithBool:(BOOL)value;

        public static NSNumber numberWithBool(bool a)
        {
            return new NSNumber(a);
        }

        /// <summary>
        /// Any nonzero int becomes true, e.g. 5 gives true and 0 gives false; the value is stored
        /// as a bool, so it equals only other bools.
        /// </summary>
        public static NSNumber numberWithBool(int a)
        {
            return new NSNumber(a != 0);
        }

        //+(NSNumber*)numberWithInt:(int)value;

        public static NSNumber numberWithInt(int a)
        {
            return new NSNumber(a);
        }

        public static NSNumber numberWithInteger(int a)
        {
            return numberWithInt(a);
        }

        /// <summary>
        /// Stores int 1 or 0, so the result equals numberWithInt(1) or numberWithDouble(1.0) but
        /// not numberWithBool(true).
        /// </summary>
        public static NSNumber numberWithInt(bool a)
        {
            return new NSNumber(a ? 1 : 0);
        }

        /// <summary>
        /// Values above int.MaxValue are stored as long so they don't wrap negative, e.g.
        /// 3000000000 stays positive.
        /// </summary>
        public static NSNumber numberWithUnsignedInt(uint a)
        {
            // int.MaxValue itself still fits the int branch; only larger values take the long
            // branch.
            if (a <= int.MaxValue)
            {
                return new NSNumber((int)a);
            }
            else
            {
                return new NSNumber((long)a);
            }
        }

        public static NSNumber numberWithUnsignedInteger(uint a)
        {
            return numberWithUnsignedInt(a);
        }

        //+(NSNumber*)numberWithLong:(long)value;

        public static NSNumber numberWithLong(long a)
        {
            return new NSNumber(a);
        }

        //+(NSNumber*)numberWithFloat:(float)value;

        public static NSNumber numberWithFloat(float a)
        {
            return new NSNumber(a);
        }

        //+(NSNumber*)numberWithDouble:(double)value;

        public static NSNumber numberWithDouble(double a)
        {
            return new NSNumber(a);
        }

        /// <summary>
        /// The stored type becomes float even if a double, long or int was held before.
        /// </summary>
        public void replaceValue(float a)
        {
            _rawNumber = a;
        }

        public void replaceValue(int a)
        {
            _rawNumber = a;
        }

        public string stringValue()
        {
            // Invariant culture keeps the decimal point fixed, e.g. 1.5f prints "1.5" under any
            // locale; bools print "True" or "False".
            return Convert.ToString(_rawNumber, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string description()
        {
            return stringValue();
        }

        public override int GetHashCode()
        {
            // A number never given a value hashes to 0. Numeric values hash through float so that
            // mixed-type equal values such as 1 and 1.0f share a hash code.
            if (_rawNumber == null)
            {
                return 0;
            }
            if (_rawNumber is bool)
            {
                return _rawNumber.GetHashCode();
            }
            // Equal values of different types land on the same float, e.g. int 1, long 1 and
            // double 1.0 all become 1.0f.
            float f = Convert.ToSingle(_rawNumber);
            // Zero and negative zero compare equal, so both are pinned to hash 0.
            var result = (f == 0) ? 0 : f.GetHashCode();
            return result;
        }

        /// <summary>
        /// Compares across int, long, float and double by numeric value, so 1 equals 1.0f. A bool
        /// only equals another bool.
        /// </summary>
        public override bool Equals(object obj)
        {
            var n = obj as NSNumber;
            if (n == null)
            {
                return false;
            }
            // When only one side is a bool, no numeric branch below matches the bool, so the call
            // ends in false.
            if (_rawNumber is bool && n._rawNumber is bool)
            {
                return (((bool)_rawNumber) == ((bool)n._rawNumber));
            }
            if (_rawNumber is int)
            {
                if (n._rawNumber is int) { return (((int)_rawNumber) == ((int)n._rawNumber)); }
                // Mixed pairs use C#'s numeric promotion: int with float compares as float, int
                // with long as long, and anything with double as double.
                if (n._rawNumber is float) { return (((int)_rawNumber) == ((float)n._rawNumber)); }
                if (n._rawNumber is long) { return (((int)_rawNumber) == ((long)n._rawNumber)); }
                if (n._rawNumber is double) { return (((int)_rawNumber) == ((double)n._rawNumber)); }
            }
            else if (_rawNumber is long)
            {
                if (n._rawNumber is int) { return (((long)_rawNumber) == ((int)n._rawNumber)); }
                if (n._rawNumber is float) { return (((long)_rawNumber) == ((float)n._rawNumber)); }
                if (n._rawNumber is long) { return (((long)_rawNumber) == ((long)n._rawNumber)); }
                if (n._rawNumber is double) { return (((long)_rawNumber) == ((double)n._rawNumber)); }
            }
            else if (_rawNumber is float)
            {
                if (n._rawNumber is int) { return (((float)_rawNumber) == ((int)n._rawNumber)); }
                if (n._rawNumber is float) { return (((float)_rawNumber) == ((float)n._rawNumber)); }
                if (n._rawNumber is long) { return (((float)_rawNumber) == ((long)n._rawNumber)); }
                if (n._rawNumber is double) { return (((float)_rawNumber) == ((double)n._rawNumber)); }
            }
            else if (_rawNumber is double)
            {
                if (n._rawNumber is int) { return (((double)_rawNumber) == ((int)n._rawNumber)); }
                if (n._rawNumber is float) { return (((double)_rawNumber) == ((float)n._rawNumber)); }
                if (n._rawNumber is long) { return (((double)_rawNumber) == ((long)n._rawNumber)); }
                if (n._rawNumber is double) { return (((double)_rawNumber) == ((double)n._rawNumber)); }
            }
            // Reached when either side holds null, or when a bool meets a number.
            return false;
        }
    }


    public static class NSNumberExtensions
    {
        /// <summary>
        /// Both sides are compared as doubles, so longs beyond 2^53 may compare as equal.
        /// </summary>
        public static NSComparisonResult compare(this NSNumber a, NSNumber b)
        {
            // Both operands go through doubleValue, so their original stored types play no part in
            // the ordering.
            var aa = a.doubleValue();
            var bb = b.doubleValue();
            if (aa < bb)
            {
                return NSComparisonResult.NSOrderedAscending;
            }
            if (aa > bb)
            {
                return NSComparisonResult.NSOrderedDescending;
            }
            // Equal values end here, and so does any comparison involving NaN, because both < and
            // > are false for NaN.
            return NSComparisonResult.NSOrderedSame;
        }
    }
}
