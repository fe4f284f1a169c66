
/*
 * Converts between text and NSNumber. Parsing always produces a double, and formatting picks a
 * pattern from the runtime type of the number's raw value. setNumberStyle ignores its argument, so
 * the output never depends on a chosen style.
 */
namespace cocos2d
{
    public class NSNumberFormatter
    {
        // - (id)init;
        public NSNumberFormatter init()
        {
            return this;
        }

        // - (void)setNumberStyle:(NSNumberFormatterStyle)style;
        public void setNumberStyle(NSNumberFormatterStyle style)
        {
        }

        // - (NSNumber *)numberFromString:(NSString *)string;
        public NSNumber numberFromString(string text)
        {
            double value;
            // TryParse uses the current culture and leaves value at 0 on failure, so unparseable
            // text becomes the number 0.
            double.TryParse(text, out value);
            return NSNumber.numberWithDouble(value);
        }

        // - (NSString *)stringFromNumber:(NSNumber *)number;
        public string stringFromNumber(NSNumber number)
        {
            if (number._rawNumber is float)
            {
                // Float and double raw values use the general format under the current culture.
                return string.Format("{0:G}", number.floatValue());
            }
            else if (number._rawNumber is double)
            {
                return string.Format("{0:G}", number.doubleValue());
            }
            // Any raw value other than float or double is formatted from intValue with group
            // separators and no decimals, for example 12345 as "12,345" under a culture that
            // groups with commas.
            return string.Format("{0:N0}", number.intValue());
        }
    }
}
