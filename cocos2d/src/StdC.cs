/*
 * C standard library style math, random and time functions as static wrappers over System.Math,
 * System.Random and DateTime, mostly taking and returning float. Two independent random generators
 * are kept, one behind srandom/random and one behind srand/rand/arc4random, so seeding one leaves
 * the other's sequence alone. Time values are local wall-clock time built from UTC plus a
 * time-zone offset captured once when the type initializes.
 */
using System;
using System.Diagnostics;

public class StdC
{
    public const int RAND_MAX = 2147483647;

    /// <summary>
    /// Generator used by random and replaced by srandom.
    /// </summary>
    private static Random randomGenerator = new Random();
    /// <summary>
    /// Generator used by rand and arc4random, so reseeding with srand also changes arc4random's
    /// sequence.
    /// </summary>
    private static Random randGenerator = new Random();
    /// <summary>
    /// Captured once at type initialization; later daylight-saving or time-zone changes during the
    /// run are not picked up.
    /// </summary>
    private static TimeSpan timeZoneOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);

    private static string GetCurrentFunctionInfo(int stackLevel = 1)
    {
        return "(Function name not available in release builds or on WP7)";
    }

    [Conditional("TRACE")]
    public static void _NYI()
    {
    }

    [Conditional("TRACE")]
    public static void _NYI(string message)
    {
    }

    [Conditional("TRACE")]
    public static void _TESTTHIS_()
    {
    }

    [Conditional("DEBUG")]
    public static void assert(bool condition)
    {
    }

    public static int abs(int a)
    {
        return Math.Abs(a);
    }

    public static float abs(float a)
    {
        return Math.Abs(a);
    }

    public static float atan2(float y, float x)
    {
        return (float)Math.Atan2(y, x);
    }

    public static float atan2f(float y, float x)
    {
        return (float)Math.Atan2(y, x);
    }

    public static float atan(float x)
    {
        return (float)Math.Atan(x);
    }

    public static float atanf(float x)
    {
        return (float)Math.Atan(x);
    }

    public static float asinf(float a)
    {
        return (float)Math.Asin(a);
    }

    public static float acosf(float a)
    {
        return (float)Math.Acos(a);
    }

    public static float sqrt(float a)
    {
        return (float)Math.Sqrt(a);
    }

    public static float sqrtf(float a)
    {
        return (float)Math.Sqrt(a);
    }

    public static float sin(float a)
    {
        return (float)Math.Sin(a);
    }

    public static float sinf(float a)
    {
        return (float)Math.Sin(a);
    }

    public static float cos(float a)
    {
        return (float)Math.Cos(a);
    }

    public static float cosf(float a)
    {
        return (float)Math.Cos(a);
    }

    /// <summary>
    /// Exponents 2 and 3 use direct multiplication instead of Math.Pow; powf(3, 2) returns 9 from
    /// 3*3.
    /// </summary>
    public static float powf(float x, float y)
    {
        if (y == 2f)
        {
            return x * x;
        }
        if (y == 3f)
        {
            return x * x * x;
        }
        return (float)Math.Pow(x, y);
    }

    public static float ceil(float a)
    {
        return (float)Math.Ceiling(a);
    }

    public static float ceilf(float a)
    {
        return (float)Math.Ceiling(a);
    }

    /// <summary>
    /// Returns int, unlike ceil; floor(-1.5) gives -2.
    /// </summary>
    public static int floor(float a)
    {
        return (int)Math.Floor(a);
    }

    public static int floorf(float a)
    {
        return (int)Math.Floor(a);
    }

    /// <summary>
    /// A NaN argument is returned as is; a zero divisor or an infinite x makes the % result NaN,
    /// which is returned.
    /// </summary>
    public static float fmodf(float x, float y)
    {
        if (float.IsNaN(x))
        {
            return x;
        }
        if (float.IsNaN(y))
        {
            return y;
        }
        float remainder = x % y;
        if (float.IsNaN(remainder))
        {
            return float.NaN;
        }
        if (x > 0f && remainder < 0f)
        {
            remainder += Math.Abs(y);
        }
        else if (x < 0f && remainder > 0f)
        {
            remainder -= Math.Abs(y);
        }
        return remainder;
    }

    /// <summary>
    /// Splits x into a whole part truncated toward zero and a fraction with x's sign: -2.75 gives
    /// intPart -2 and returns -0.75.
    /// </summary>
    public static float modff(float x, out float intPart)
    {
        float truncated = x > 0f ? (float)Math.Floor(x) : (float)Math.Ceiling(x);
        intPart = (int)truncated;
        return x - intPart;
    }

    public static float fabsf(float a)
    {
        return Math.Abs(a);
    }

    public static float fabs(float a)
    {
        return Math.Abs(a);
    }

    public static float fmaxf(float a, float b)
    {
        return a > b ? a : b;
    }

    public static float fminf(float a, float b)
    {
        return a < b ? a : b;
    }

    public static bool isnan(float a)
    {
        return float.IsNaN(a);
    }

    /// <summary>
    /// Reversed bounds are swapped first, so clampf(15, 10, 0) returns 10; a NaN value fails both
    /// comparisons and comes back unchanged.
    /// </summary>
    public static float clampf(float value, float min, float max)
    {
        if (min > max)
        {
            float swap = min;
            min = max;
            max = swap;
        }
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }

    public static void srandom(int seed)
    {
        randomGenerator = new Random(seed);
    }

    public static void srand(int seed)
    {
        randGenerator = new Random(seed);
    }

    public static int random()
    {
        return randomGenerator.Next();
    }

    public static int rand()
    {
        return randGenerator.Next();
    }

    /// <summary>
    /// XORs two draws, the second shifted left one bit, and reinterprets the int as uint; draws of
    /// 1 and 2 give 1 ^ 4 = 5.
    /// </summary>
    public static uint arc4random()
    {
        return (uint)(randGenerator.Next() ^ (randGenerator.Next() << 1));
    }

    /// <summary>
    /// Seconds since 1970-01-01 counted in local time, that is UTC plus the captured offset,
    /// truncated to int.
    /// </summary>
    public static int time(object timeZone)
    {
        return (int)(DateTime.UtcNow + timeZoneOffset - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// Writes the same local time into time and always returns 0.
    /// </summary>
    public static int gettimeofday(ref DateTime time, object timeZone)
    {
        time = DateTime.UtcNow + timeZoneOffset;
        return 0;
    }
}
