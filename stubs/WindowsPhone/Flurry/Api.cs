// Stand-in of the Flurry analytics SDK for Windows Phone: records nothing and sends nothing.
using System;
using System.Collections.Generic;
using FlurryWP7SDK.Models;

namespace FlurryWP7SDK
{
    /// <summary>
    /// Every method here has an empty body; Parameter only holds the name and value it is given.
    /// </summary>
    public static class Api
    {
        public static void SetVersion(string version) { }
        public static void StartSession(string apiKey) { }
        public static void LogPageView() { }
        public static void LogEvent(string eventName) { }
        public static void LogEvent(string eventName, bool timed) { }
        public static void LogEvent(string eventName, List<Parameter> parameters) { }
        public static void EndTimedEvent(string eventName) { }
        public static void LogError(string message, Exception exception) { }
    }
}

namespace FlurryWP7SDK.Models
{
    public class Parameter
    {
        public Parameter(string name, string value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
