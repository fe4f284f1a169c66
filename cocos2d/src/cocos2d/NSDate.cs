/*
 * Wraps a DateTime taken from the local clock when init runs, and converts it to and from seconds
 * counted from referenceDate.
 */
using System;

namespace cocos2d
{
    public class NSDate : NSObject
    {
        internal DateTime dateTime;

        public static NSDate date()
        {
            return (NSDate)new NSDate().init();
        }

        /// <summary>
        /// Tick 0 is DateTime.MinValue, the earliest time a DateTime can hold.
        /// </summary>
        public static NSDate distantPast()
        {
            var result = NSDate.date();
            result.dateTime = new DateTime(0);
            return result;
        }

        public override object init()
        {
            dateTime = DateTime.Now;
            return this;

        }

        /// <summary>
        /// Seconds become 100-nanosecond ticks, and any fraction of a tick is truncated: 1.5 gives
        /// 15,000,000 ticks.
        /// </summary>
        public NSDate initWithTimeIntervalSinceReferenceDate(double interval)
        {
            const long TicksPerSecond = 10000000;
            var ticks = (long)(interval * TicksPerSecond);
            dateTime = referenceDate + new TimeSpan(ticks);
            return this;
        }

        public double timeIntervalSinceReferenceDate()
        {
            return (dateTime - referenceDate).TotalSeconds;
        }

        public static double sTimeIntervalSinceReferenceDate()
        {
            return (DateTime.Now - referenceDate).TotalSeconds;
        }

        /// <summary>
        /// Positive when this date is later than otherDate; a null otherDate gives 0.
        /// </summary>
        public double timeIntervalSinceDate(NSDate otherDate)
        {
            if (otherDate == null)
            {
                return 0;
            }
            return (dateTime - otherDate.dateTime).TotalSeconds;
        }

        private static DateTime referenceDate = new DateTime(2001, 1, 1);

    }
}
