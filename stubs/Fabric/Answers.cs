// Stand-in for Fabric Answers (Fabric.Answers): custom events are recorded in memory and written
// to the console; nothing is sent.
using System;
using System.Collections.Generic;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            string line = eventName + (customAttributes == null ? "" : " " + string.Join(", ", customAttributes));
            lock (LoggedEvents) LoggedEvents.Add(line);
            Console.WriteLine("[Answers] " + line);
        }
    }
}
