/*
 * Looks up localized strings in a case-insensitive table parsed once from a bundled Strings.txt
 * resource. The table is static and shared by every instance. The first GetString call fills it
 * through ReadLocalizations. Neither the constructor arguments nor the culture affect the lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;

public class LegacyResourceManager
{
    /// <summary>
    /// Null until the first GetString call; after that it is never null, even when the resource
    /// file is missing.
    /// </summary>
    static Dictionary<string, string> localizations;
	
	public LegacyResourceManager(string resourcesName, Assembly assembly)
	{
	}
	
    public string GetString(string text, CultureInfo culture)
	{
		if (localizations == null)
		{
            ReadLocalizations();
		}
		// Keys are stored lowercased, so "Title" and "TITLE" find the same entry; an unknown key
		// yields null.
		text = text.ToLowerInvariant();
		if (localizations.ContainsKey(text))
		{
			return localizations[text];
		}
		return null;
	}

    private static void ReadLocalizations ()
    {
        if (localizations == null)
        {
            var str = NSFileManager.defaultManager()._readFileAsString(
                NSBundle.mainBundle().pathForResource("Strings", "txt", null)
                );
            if (str == null)
            {
                localizations = new Dictionary<string, string>();
            }
            else
            {
                // Empty lines drop out of the split; lines that begin with a backslash-asterisk
                // pair or have no '=' are skipped.
                var strSubs = str.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                localizations = new Dictionary<string, string>(strSubs.Length);
                foreach (var line in strSubs)
                {
                    if (!line.StartsWith(@"\*"))
                    {
                        int index = line.IndexOf('=');
                        if (index >= 0)
                        {
                            string keyRaw = line.Substring(0, index);
                            keyRaw = keyRaw.Trim();
                            if (keyRaw.StartsWith("\"") && keyRaw.EndsWith("\""))
                            {
                                keyRaw = keyRaw.Substring(1, keyRaw.Length - 2);
                            }
                            if (keyRaw == "")
                            {
                                continue;
                            }
                            // Example: the line "Play" = "Jouer"; gives key play and value Jouer.
                            // Only the first '=' splits the line, so any later '=' stays in the
                            // value.
                            var value = line.Substring(index + 1);
                            value = value.Trim();
                            if (value.EndsWith(";"))
                            {
                                value = value.Substring(0, value.Length - 1); // Remove ";"
                            }
                            value = value.Trim();
                            if (value.StartsWith("\"") && value.EndsWith("\""))
                            {
                                value = value.Substring(1, value.Length - 2);
                            }

                            keyRaw = keyRaw.ToLowerInvariant();
                            // A repeated key keeps the value from its last line.
                            localizations[keyRaw] = value;
                        }
                    }
                }
            }
        }
    }
}
