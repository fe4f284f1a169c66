// Stand-in for the Flurry analytics SDK for Windows Phone 8 (FlurryWP8SDK). Plain: every call is
// accepted and nothing is sent or kept.
using System;
using System.Collections.Generic;
using FlurryWP8SDK.Models;

namespace FlurryWP8SDK
{
	public static class Api
	{
		public static void StartSession(string apiKey) { }
		public static void EndSession() { }
		public static void SetVersion(string version) { }
		public static void LogEvent(string eventId) { }
		public static void LogEvent(string eventId, bool timed) { }
		public static void LogEvent(string eventId, List<Parameter> parameters) { }
		public static void LogEvent(string eventId, List<Parameter> parameters, bool timed) { }
		public static void EndTimedEvent(string eventId) { }
		public static void EndTimedEvent(string eventId, List<Parameter> parameters) { }
		public static void LogError(string message, Exception exception) { }
	}
}

namespace FlurryWP8SDK.Models
{
	public class Parameter
	{
		public Parameter(string name, string value)
		{
		}
	}
}
