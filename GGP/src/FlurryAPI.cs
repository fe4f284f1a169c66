/*
 * Static front for the Flurry WP8 SDK that cleans every string before handing it on. Null ids,
 * keys, values and error parts become "<null>", and anything over 255 characters is cut to its
 * first 255. Dictionary parameters become at most ten SDK Parameter objects. setAppVersion also
 * stores the version so that startSession can apply it again once the session has started.
 */
using System;
using System.Collections.Generic;

public class FlurryAPI: NSObject
{
	const int FLURRYWP7_MAX_PARAMETERS = 10;
	const int FLURRYWP7_MAX_STRING_LENGTH = 255;

	static string cachedVersion;

	static List<FlurryWP8SDK.Models.Parameter> NSDictionaryToParameterList(NSDictionary dict)
	{
		// A null dictionary gives capacity zero and yields an empty list.
		List<FlurryWP8SDK.Models.Parameter> list = new List<FlurryWP8SDK.Models.Parameter> (dict == null ? 0 : dict.count ());
		if (dict != null) {
			foreach (string key in dict.allKeys()) {
				string k = key;
				// Values that are not strings come back null from the as cast and are sent as
				// "<null>".
				string v = dict.objectForKey (k) as string;
				if(k == null) k = "<null>";
				if(v == null) v = "<null>";
				if(k.Length > FLURRYWP7_MAX_STRING_LENGTH)
					k = k.Substring(0,FLURRYWP7_MAX_STRING_LENGTH);
				if(v.Length > FLURRYWP7_MAX_STRING_LENGTH)
					v = v.Substring(0,FLURRYWP7_MAX_STRING_LENGTH);
				list.Add (new FlurryWP8SDK.Models.Parameter (k, v));
				// Stops after the tenth pair; with 12 keys, the two that come last in enumeration
				// order are dropped.
				if (list.Count >= FLURRYWP7_MAX_PARAMETERS)
					break;
			}
		}
		return list;
	}

    public static void logEvent(string eventId)
    {
		if(eventId == null)
			eventId = "<null>";
		if(eventId.Length > FLURRYWP7_MAX_STRING_LENGTH)
			eventId = eventId.Substring(0,FLURRYWP7_MAX_STRING_LENGTH);
		FlurryWP8SDK.Api.LogEvent (eventId);
	}
	
	public static void logEvent(string eventId, bool timed)
    {
		if(eventId == null)
			eventId = "<null>";
		if(eventId.Length > FLURRYWP7_MAX_STRING_LENGTH)
			eventId = eventId.Substring(0,FLURRYWP7_MAX_STRING_LENGTH);
		FlurryWP8SDK.Api.LogEvent (eventId, timed);
	}
	
	public static void logEvent(string eventId, NSDictionary parameters)
    {
		if(eventId == null)
			eventId = "<null>";
		if(eventId.Length > FLURRYWP7_MAX_STRING_LENGTH)
			eventId = eventId.Substring(0,FLURRYWP7_MAX_STRING_LENGTH);
		FlurryWP8SDK.Api.LogEvent (eventId, NSDictionaryToParameterList(parameters));
	}
	
	public static void logEvent(string eventId, NSDictionary parameters, bool timed)
    {
		if(eventId == null)
			eventId = "<null>";
		if(eventId.Length > FLURRYWP7_MAX_STRING_LENGTH)
			eventId = eventId.Substring(0,FLURRYWP7_MAX_STRING_LENGTH);
		FlurryWP8SDK.Api.LogEvent (eventId, NSDictionaryToParameterList(parameters), timed);
	}
	
	public static void endTimedEvent(string eventId, NSDictionary parameters)
    {
		if(eventId == null)
			eventId = "<null>";
		if(eventId.Length > FLURRYWP7_MAX_STRING_LENGTH)
			eventId = eventId.Substring(0,FLURRYWP7_MAX_STRING_LENGTH);
		// A null dictionary picks the overload without parameters, whereas the other calls pass an
		// empty list instead.
		if(parameters == null)
        {
			FlurryWP8SDK.Api.EndTimedEvent (eventId);
		} else {
			FlurryWP8SDK.Api.EndTimedEvent (eventId, NSDictionaryToParameterList(parameters));
		}
	}
	
	public static void setAppVersion(string version)
    {
        cachedVersion = version;
		FlurryWP8SDK.Api.SetVersion (version);
	}

	public static void startSession(string apiKey)
    {
		FlurryWP8SDK.Api.StartSession (apiKey);

        // Re-sends a version that was set earlier; an unset or empty version is skipped.
        if (!string.IsNullOrEmpty(cachedVersion))
        {
            FlurryWP8SDK.Api.SetVersion(cachedVersion);
        }
	}

    public static void endSession()
    {
        FlurryWP8SDK.Api.EndSession();
    }
    
    public static void logError(string error, string message, System.Exception exception)
    {
		if(error == null)
			error = "<null>";
		if(message == null)
			message = "<null>";
		// The two parts are joined with one space and trimmed: a null error with message "Timeout"
		// becomes "<null> Timeout", and an empty part leaves no stray space.
		message = error + " " + message;
		message = message.Trim ();
		if(message.Length > FLURRYWP7_MAX_STRING_LENGTH)
			message = message.Substring (0, FLURRYWP7_MAX_STRING_LENGTH);
		FlurryWP8SDK.Api.LogError (message, exception);
	}
}
