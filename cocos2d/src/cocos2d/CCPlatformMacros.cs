/*
 * Static helpers that map Objective-C-style string, character-set and mutable-string calls onto
 * .NET strings, char arrays and StringBuilder. Most members are extension methods on string that
 * forward to one .NET call, and the comments above them give the selector each one stands for.
 * stringWithFormat is the only member with state: it rewrites printf-style specifiers into
 * composite-format placeholders and keeps the rewritten text in a static cache keyed by the
 * original format. The path helpers mix Path methods with plain string splitting, so separator
 * handling differs from one member to the next.
 */
using System;
using System.IO;
using System.Linq;

namespace cocos2d
{
    public static class NSString
    {
        private const string formattingExpression = @"%(?<width>(-?0?)(?<decimals>\d*(\.\d*)?))(?<type>(l?(@|p|d|D|d|i|u|U|x|X|f|e|d|c|C|s)))";
        /// <summary>
        /// Matches one printf-style specifier. "width" captures an optional '-' and '0' flag plus
        /// the digits and precision, "decimals" captures the digits and precision alone, and "type"
        /// captures the conversion letter with an optional 'l'. For "%02d" width is "02"; for
        /// "%.0f" decimals is ".0".
        /// </summary>
        private static System.Text.RegularExpressions.Regex formattingRegex = new System.Text.RegularExpressions.Regex(@"%(?<width>(-?0?)(?<decimals>\d*(\.\d*)?))(?<type>(l?(@|p|d|D|d|i|u|U|x|X|f|e|d|c|C|s)))");
        /// <summary>
        /// Maps an original format to its rewritten composite form. An entry is added only when no
        /// NSObject argument met a non-%@ specifier during the rewrite.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> formatCache = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Rewrites each specifier into a numbered placeholder in match order, then formats with
        /// string.Format. Only two cases change the output: width "02" adds ":00" and precision
        /// ".0" adds ":0"; every other width and precision is dropped. Example: "Lv %02d, %.0f pts"
        /// with (7, 3.6) becomes "Lv {0:00}, {1:0} pts" and then "Lv 07, 4 pts".
        /// </summary>
        public static string stringWithFormat(string format, params object[] args)
        {
            int argNum = 0;
            bool isSimpleFormat = true;
            // A cache hit reuses the rewritten text and skips the per-argument checks inside the
            // replacement callback.
            if (formatCache.ContainsKey(format))
            {
                format = formatCache[format];
            }
            else
            {
                string originalFormat = format;
                format = formattingRegex.Replace(format, m =>
                {
                    // Each match reads the argument at its own position, so there must be at least
                    // as many arguments as specifiers. An NSObject given for any specifier other
                    // than %@ is replaced in args by 0 and keeps this format out of the cache.
                    if (args[argNum] is NSObject && m.Value != "%@")
                    {
                        isSimpleFormat = false;
                        args[argNum] = 0;
                    }

                    // argNum advances once per specifier, so the nth specifier binds to the nth
                    // argument whatever its type letter.
                    string arg = "{" + (argNum++);
                    if (m.Groups["width"].Value == "02")
                    {
                        arg += ":00";
                    }
                    if (m.Groups["decimals"].Value == ".0")
                    {
                        arg += ":0";
                    }
                    return arg + "}";
                });

                if (isSimpleFormat)
                {
                    formatCache[originalFormat] = format;
                }
            }

            for (int i = 0; i < args.Length; i++)
            {
                // Enum arguments become their int value so they print as numbers instead of member
                // names; the unboxing cast succeeds only for int-based enums.
                if (args[i] is Enum)
                {
                    args[i] = (int)(object)args[i];
                }
            }

            // Runs after the rewrite and turns each "%%" into a single percent sign in the
            // composite text.
            format = format.Replace("%%", "%");

            // If string.Format throws, for example on literal braces in the format or on a
            // placeholder index beyond args, the rewritten but unformatted text is returned
            // instead.
            try
            {
                // The invariant culture keeps '.' as the decimal separator whatever the device
                // culture is.
                format = string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
            }
            catch (Exception)
            {
            }
            return format;
        }

        public static string stringWithString(string str)
        {
            return str;
        }

        public static string pathWithComponents(NSArray components)
        {
            // Every item must be a string, or Cast throws while the array is built. An empty array
            // gives an empty string, and items are joined with the platform separator.
            var arr = components.items.Cast<string>().ToArray();
            if (arr.Length == 0)
            {
                return "";
            }
            return String.Join(Path.DirectorySeparatorChar.ToString(), arr);
        }

        // Instance
        //-(NSUInteger)length;
        public static int length(this string a)
        {
            return a.Length;
        }

        // -(unichar)characterAtIndex:(NSUInteger)index;
        public static char characterAtIndex(this string a, int i)
        {
            return a[i];
        }

        // -(BOOL)isEqualToString:(NSString *)aString;
        public static bool isEqualToString(this string a, string b)
        {
            return a == b;
        }

        // -(BOOL)isEqual:(id)anObject;
        public static bool isEqual(this string a, string b)
        {
            return a == b;
        }

        // -(NSString*)stringByAppendingString:(NSString*)str;
        public static string stringByAppendingString(this string a, string b)
        {
            return a + b;
        }

        // -(NSString*)stringByAppendingFormat:(NSString*)format, ...;
        public static string stringByAppendingFormat(this string a, string format, params object[] args)
        {
            return a + stringWithFormat(format, args);
        }

        // -(NSString*)stringByTrimmingCharactersInSet:(NSCharacterSet*)set;
        public static string stringByTrimmingCharactersInSet(this string a, char[] characters)
        {
            return a.Trim(characters);
        }

        // -(NSArray*)componentsSeparatedByCharactersInSet:(NSCharacterSet*)separator;
        public static string[] componentsSeparatedByCharactersInSet(this string a, char[] characters)
        {
            return a.Split(characters);
        }

        // -(BOOL)hasPrefix:(NSString*)prefix;
        public static bool hasPrefix(this string value, string prefix)
        {
            return value.StartsWith(prefix);
        }

        // -(BOOL)hasSuffix:(NSString*)suffix;
        public static bool hasSuffix(this string value, string suffix)
        {
            return value.EndsWith(suffix);
        }

        // -(NSString*)pathExtension;
        public static string pathExtension(this string a)
        {
            // Path.GetExtension returns the extension with its dot, and the dot is removed here:
            // "hero.png" gives "png", and a name with no extension gives an empty string.
            var ext = Path.GetExtension(a);
            if (ext.StartsWith("."))
            {
                ext = ext.Substring(1);
            }
            return ext;
        }

        // -(NSString*)lastPathComponent;
        public static string lastPathComponent(this string a)
        {
            // Package paths use '\' (as on the phone) whatever the host's separator.
            return Path.GetFileName(a.Replace('\\', '/'));
        }

        // -(NSArray*)pathComponents;
        public static NSArray pathComponents(this string a)
        {
            // Splits on both the primary and the alternate separator, so a leading or doubled
            // separator yields empty components.
            return new NSArray(a.Split(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));
        }

        // -(NSString*)stringByDeletingPathExtension;
        public static string stringByDeletingPathExtension(this string a)
        {
            // Cuts at the last dot: "hero.png" gives "hero", and a string with no dot is returned
            // unchanged.
            var index = a.LastIndexOf('.');
            if (index < 0)
                return a;
            return a.Substring(0, index);
        }

        // -(NSString*)stringByAppendingPathExtension:(NSString*)ext;
        public static string stringByAppendingPathExtension(this string a, string extension)
        {
            // The dot is added here, so extension is expected without one.
            return a + "." + extension;
        }

        // -(NSString*)stringByAppendingPathComponent:(NSString*)ext;
        public static string stringByAppendingPathComponent(this string a, string b)
        {
            return Path.Combine(a, b);
        }

        // -(NSString*)stringByDeletingLastPathComponent;
        public static string stringByDeletingLastPathComponent(this string a)
        {
            return Path.GetDirectoryName(a);
        }

        // -(NSString*)stringByReplacingOccurrencesOfString:(NSString*)target withString:(NSString*)replacement;
        public static string stringByReplacingOccurrencesOfString(this string self, string target, string replacement)
        {
            return self.Replace(target, replacement);
        }

        // -(NSArray*)componentsSeparatedByString:(NSString*)separator;
        public static NSArray componentsSeparatedByString(this string a, string separator)
        {
            // StringSplitOptions.None keeps empty entries, so "a,,b" split on "," gives three
            // components.
            return new NSArray(a.Split(new string[] { separator }, StringSplitOptions.None));
        }

        // capitalizedString
        public static string capitalizedString(this string a)
        {
            // Uppercases the first character and each character that follows whitespace, and
            // leaves all others as they are: "hELLO world" becomes "HELLO World".
            var sb = new System.Text.StringBuilder(a);
            for (int i = 0; i < sb.Length; i++)
            {
                if (i == 0 || char.IsWhiteSpace(sb[i - 1]))
                    sb[i] = char.ToUpper(sb[i]);
            }
            return sb.ToString();
        }

        public static string lowercaseString(this string a)
        {
            return a.ToLower();
        }

        public static string uppercaseString(this string a)
        {
            return a.ToUpper();
        }

        public static string substringToIndex(this string a, int i)
        {
            return a.Substring(0, i);
        }

        public static string substringFromIndex(this string a, int i)
        {
            return a.Substring(i);
        }

        // -(NSRange)rangeOfString:(NSString *)aString;
        public static int indexOfString(this string a, string substr)
        {
            return a.IndexOf(substr);
        }

        // @property(readonly) NSUInteger hash;
        public static int hash(this string a)
        {
            return a.GetHashCode();
        }

        public static NSComparisonResult compare(this string a, string b)
        {
            return a.compare(b, NSSearchOptions.NSLiteralSearch);
        }

        // -(NSComparisonResult)compare:(NSString *)aString;
        public static NSComparisonResult compare(this string a, string b, NSSearchOptions options)
        {
            // No option and unknown options both use culture-sensitive comparison; only
            // NSNumericSearch compares ordinally, with digit runs compared by numeric value.
            int result = 0;
            if (options == 0)
            {
                result = string.Compare(a, b);
            }
            else if (options == NSSearchOptions.NSNumericSearch)
            {
                result = compareNumeric(a, b);
            }
            else
            {
                result = string.Compare(a, b);
            }

            // Only the sign of result matters; it is mapped to the three ordering values.
            if (result < 0)
            {
                return NSComparisonResult.NSOrderedAscending;
            }
            if (result > 0)
            {
                return NSComparisonResult.NSOrderedDescending;
            }
            return NSComparisonResult.NSOrderedSame;
        }

        /// <summary>
        /// Walks both strings together. Non-digit characters are compared by code unit, and each
        /// pair of aligned digit runs is compared by numeric value without parsing, so long runs
        /// cannot overflow. Example: "file9" vs "file10" matches "file", then the runs "9" and "10"
        /// differ in length, giving -1 (ascending).
        /// </summary>
        private static int compareNumeric(string a, string b)
        {
            // When an argument is null, CompareOrdinal orders null before any string and equal to
            // another null.
            if (a == null || b == null)
            {
                return string.CompareOrdinal(a, b);
            }
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                bool da = a[i] >= '0' && a[i] <= '9';
                bool db = b[j] >= '0' && b[j] <= '9';
                if (da && db)
                {
                    int si = i, sj = j;
                    while (i < a.Length && a[i] >= '0' && a[i] <= '9') i++;
                    while (j < b.Length && b[j] >= '0' && b[j] <= '9') j++;
                    // Leading zeros are stripped, so "007" and "7" count as equal and scanning
                    // continues after both runs.
                    string na = a.Substring(si, i - si).TrimStart('0');
                    string nb = b.Substring(sj, j - sj).TrimStart('0');
                    // After trimming, the longer run is the larger number. Runs of equal length
                    // compare ordinally, which matches numeric order for ASCII digits.
                    if (na.Length != nb.Length)
                    {
                        return na.Length - nb.Length;
                    }
                    int c = string.CompareOrdinal(na, nb);
                    if (c != 0)
                    {
                        return c;
                    }
                }
                else
                {
                    if (a[i] != b[j])
                    {
                        // Differing non-digit characters decide the result by their code-unit
                        // difference, and so does a digit that faces a non-digit.
                        return a[i] - b[j];
                    }
                    i++;
                    j++;
                }
            }
            // When one side runs out, the string with more characters left sorts later: "a1" vs
            // "a1b" ends with 0 vs 1 remaining, giving -1.
            return (a.Length - i) - (b.Length - j);
        }

        public static NSComparisonResult caseInsensitiveCompare(this string a, string b)
        {
            // Ignores case under invariant culture rules, so the result does not depend on the
            // device culture.
            int result = string.Compare(a, b, StringComparison.InvariantCultureIgnoreCase);
            if (result < 0)
            {
                return NSComparisonResult.NSOrderedAscending;
            }
            if (result > 0)
            {
                return NSComparisonResult.NSOrderedDescending;
            }
            return NSComparisonResult.NSOrderedSame;
        }

        // + (id)stringWithContentsOfFile:(NSString *)path encoding:(NSStringEncoding)enc error:(NSError **)error
        public static string stringWithContentsOfFile(string path, NSStringEncoding encoding, NSError error)
        {
            // encoding and error are not used; the text comes from
            // NSFileManager._readFileAsString.
            return NSFileManager.defaultManager()._readFileAsString(path);
        }

        public static bool characterIsMember(this char[] characterSet, char character)
        {
            // A linear search of the array through LINQ Contains.
            return characterSet.Contains(character);
        }
    }

    /// <summary>
    /// Each accessor returns the same shared array instance, so a caller that writes into it
    /// changes the set for every later caller.
    /// </summary>
    public static class NSCharacterSet
    {
        private static char[] _newlineCharacterSet = new[] { '\r', '\n' };
        private static char[] _whitespaceCharacterSet = new[] { ' ', '\t', '\r', '\n' };

        public static char[] newlineCharacterSet()
        {
            return _newlineCharacterSet;
        }

        public static char[] whitespaceCharacterSet()
        {
            return _whitespaceCharacterSet;
        }
    }

    /// <summary>
    /// Mutable strings are StringBuilder instances, so any work on them uses StringBuilder members.
    /// </summary>
    public static class NSMutableString
    {
        // StringBuilder

        //+(id)stringWithString:(NSString*)string;
        public static System.Text.StringBuilder stringWithString(string @string)
        {
            return new System.Text.StringBuilder(@string);
        }

        public static System.Text.StringBuilder @new()
        {
            return new System.Text.StringBuilder();
        }
    }
}
