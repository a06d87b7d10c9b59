// Stand-in for Firebase Analytics and Stan's Assets' Android Firebase analytics. A plain stand-in,
// no real service: events are kept in memory (FirebaseAnalytics.Events) and printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name, Value;
        /// <summary>
        /// Takes only string values here, unlike Firebase's Parameter, which also has long and
        /// double constructors.
        /// </summary>
        public Parameter(string name, string value) { Name = name; Value = value; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";
        public static readonly List<(string Name, Parameter[] Parameters)> Events = new List<(string, Parameter[])>();

        public static void LogEvent(string name) => LogEvent(name, new Parameter[0]);

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Events.Add((name, parameters));
            Console.WriteLine("[Analytics] " + name + string.Concat(parameters.Select(p => " " + p.Name + "=" + p.Value)));
        }
    }
}

namespace SA.AndroidNative.Firebase
{
    public static class Analytics
    {
        public static void LogEvent(string name, Dictionary<string, object> data) =>
            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(name, (data ?? new Dictionary<string, object>())
                .Select(d => new global::Firebase.Analytics.Parameter(d.Key, d.Value?.ToString())).ToArray());
    }
}
